/*
 * Converts a list of source mailbox files into one chosen output format, with one method per
 * format that all run the same per-file loop. Each method walks srcMboxFiles in order and rebuilds
 * under txtDestPath the folder layout each file had below strSourceDirectory. It then hands the
 * file and that folder to ReadFolderStructure with a format code. The loop reads the shared
 * blCancel and blDemo flags and sets strFileStatus for each file, then ends with CleanUp, a
 * summary dialog, Explorer on the destination and a start of whatever GetLaunchTarget returns. The
 * DOC and RTF exports wrap the loop in Word setup and CloseWord through the ulibAspose field, and
 * the MBOX export releases the shared mboxWriter after the loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SautinSoft;

namespace QuadeRio
{
	/// <summary>
	/// Summary description for frmMainControl.
	/// </summary>
	public partial class frmMainControl : System.Windows.Forms.Form
	{
        #region Export to EML Format
        /// <summary>
        /// Exports every listed mailbox as EML by passing 2 to ReadFolderStructure; the other
        /// exports in this class follow this flow. An exception that escapes the loop, for example
        /// from CreateDirectory in the subfolder step or from ReadFolderStructure, ends the whole
        /// run at the outer catch, which shows only the message and skips CleanUp, the summary and
        /// both process starts.
        /// </summary>
        private void ProcessMboxFilesToEML()
		{
			try
			{
				// Length of the source root, used to cut that root and the backslash after it off
				// each file path. For a root of C:\Mail\Archive this is 15, so Substring(16)
				// further down yields only the part below the root.
				int intLength = this.strSourceDirectory.Length;

				int intMboxCnt = 0;
				// Files are handled strictly in list order, one per pass, and intMboxCnt is also
				// passed to ReadFolderStructure as the file's index.
				while (intMboxCnt < this.srcMboxFiles.Count)
				{
                    // Cancel is checked only here, before a file starts, so this loop never cuts
                    // short a file that ReadFolderStructure is already working on.
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        // In demo mode the loop stops once indices 0 to 24 are done, so at most 25
                        // files are converted and the rest of the list is skipped silently until
                        // the closing dialogs.
                        if (intMboxCnt >= 25)
                            break;
                    }

                    string strTemp = string.Empty;
					int intIdx;
					// Takes the text after the last backslash as the file name, e.g. inbox.mbox
					// from C:\Mail\Archive\Work\inbox.mbox, and then strips the extension from
					// strTemp to leave inbox. A path with no backslash leaves strTemp empty and
					// strFileStatus as it was.
					intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1) ;
                        // strFileStatus is a form field, not a local. It holds the current file's
                        // name with extension and is set before ReadFolderStructure runs for that
                        // file. It is left unchanged when the path has no backslash.
                        strFileStatus = strTemp;
						intIdx = strTemp.ToString().LastIndexOf('.');
						if (intIdx != -1)
							strTemp = strTemp.ToString().Substring(0, intIdx);
					}

					// Create Base Directory
					string strBaseDirectory;
					string strSubDirectory;   
            
					strBaseDirectory = string.Empty;
					strSubDirectory = string.Empty;

                    // The last segment of the source root becomes the top folder under the
                    // destination, so C:\Mail\Archive with destination D:\Out gives
                    // D:\Out\Archive. A root with no backslash takes the else branch and writes
                    // straight into the destination folder.
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
					{
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
						strBaseDirectory = strSubDirectory;
						// A failure to create the top folder is swallowed, and the run goes on
						// using that path as the base for the subfolders and for
						// ReadFolderStructure.
						try
						{
							strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
							if(!System.IO.Directory.Exists(strBaseDirectory))
							{
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
						}
						catch
						{
						}
					}
					else
					{
						strBaseDirectory = this.txtDestPath.Text;
					}

					// Create SubDirectory
					string strTempTwo;			
					// Precondition: every file path starts with strSourceDirectory followed by a
					// backslash. A path shorter than intLength + 1 makes Substring throw, which
					// jumps to the outer catch and ends the run. For
					// C:\Mail\Archive\Work\2019\inbox.mbox the result is Work\2019\inbox.mbox.
					strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						// intIdx only seeds the loop here; each pass takes the text before the
						// first backslash as one folder level, and the break on -1 is the real
						// exit once just the file name is left. Tracing Work\2019\inbox.mbox gives
						// D:\Out\Archive\Work, then D:\Out\Archive\Work\2019, then stops at
						// inbox.mbox.
						while (intIdx != -1)
						{
							intIdx = strTempTwo.IndexOf('\\');
							if (intIdx == -1)
								break;
							string strTmp;
							strTmp = strTempTwo.Substring(0, intIdx);
							// Both branches append the same level to strBaseDirectory, so the path
							// grows the same way either way; only a missing folder is created.
							// Unlike the top folder, a failure here is not swallowed and reaches
							// the outer catch.
							if(!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
							{
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
						
								// Create Directory
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
							else
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
							
							// Drops the level just handled and its backslash, so the next IndexOf
							// finds the following level.
							strTempTwo = strTempTwo.Remove(0, intIdx + 1);						
						}			
					}
				
					// Now build our subelements (of value)
					this.ReadFolderStructure(intMboxCnt, 2, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);
				
					// The counter only moves on after ReadFolderStructure returns, so one file is
					// finished before the next one's folders are built.
					intMboxCnt++;
				}

				string strMsg;
				// The demo cap ends the loop without setting blCancel, so a capped demo run still
				// reports that conversion is complete.
				if (blCancel)
					strMsg = "Conversion has been aborted because of a user choice.";
				else
					strMsg = "Conversion is complete.";

                // With destination D:\Out the final text is the status sentence, six spaces, then
                // Destination is: D:\Out.
                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                // Captured before CleanUp; the Explorer check uses this untrimmed text, while the
                // message and the launch step use the trimmed txtDestPath.Text.
                string strDestinationPath = this.txtDestPath.Text;

                // Reached on both the finished and the cancelled path, but never when an exception
                // has gone to the outer catch.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
				{
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                // Explorer opens only if the destination folder exists; nothing at this point
                // creates it.
                if (System.IO.Directory.Exists(strDestinationPath))
                {
                   System.Diagnostics.Process.Start("explorer.exe", strDestinationPath);
                }

                // Whatever GetLaunchTarget returns is started as a process. Any failure is
                // swallowed, so the run still ends without an error dialog.
                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
            }
			catch(Exception ex)
			{
				// Only the exception message is shown; the user gets no summary and no Explorer
				// window on this path.
				MessageBox.Show(ex.Message);
			}
		}
        #endregion

        #region Export to MSG Format
        /// <summary>
        /// Same flow as the EML export, but it passes 1 as the second argument to
        /// ReadFolderStructure.
        /// </summary>
        private void ProcessMboxFilesToMSG()
		{
			try
			{
				int intLength = this.strSourceDirectory.Length;

				int intMboxCnt = 0;
				// Same per-file loop as the EML export: cancel is checked before each file and
				// demo mode stops after 25 files.
				while (intMboxCnt < this.srcMboxFiles.Count)
				{
                    // Breaking here still runs the finish below, which then reports the run as
                    // aborted.
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }


					string strTemp = string.Empty;
					int intIdx;
					intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1) ;
                        strFileStatus = strTemp;
						intIdx = strTemp.ToString().LastIndexOf('.');
						if (intIdx != -1)
							strTemp = strTemp.ToString().Substring(0, intIdx);
					}

					// Create Base Directory
					string strBaseDirectory;
					string strSubDirectory;   
            
					strBaseDirectory = string.Empty;
					strSubDirectory = string.Empty;

                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
					{
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
						strBaseDirectory = strSubDirectory;
						try
						{
							strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
							if(!System.IO.Directory.Exists(strBaseDirectory))
							{
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
						}
						catch
						{
						}
					}
					else
					{
						strBaseDirectory = this.txtDestPath.Text;
					}

					// Create SubDirectory
					string strTempTwo;			
					// Same root-stripping rule as the EML export; a file not below
					// strSourceDirectory plus a backslash throws here and ends the run in the
					// outer catch.
					strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						// Builds one destination folder per level between the root and the file,
						// ending with strBaseDirectory pointing at the deepest one.
						while (intIdx != -1)
						{
							intIdx = strTempTwo.IndexOf('\\');
							if (intIdx == -1)
								break;
							string strTmp;
							strTmp = strTempTwo.Substring(0, intIdx);
							if(!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
							{
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
								
								// Create Directory
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
							else
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
							
							strTempTwo = strTempTwo.Remove(0, intIdx + 1);						
						}			
					}
				
					// Now build our subelements (of value)
					this.ReadFolderStructure(intMboxCnt, 1, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);
				
					intMboxCnt++;
				}

				string strMsg;
				if (blCancel)
					strMsg = "Conversion has been aborted because of a user choice.";
				else
					strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                string strDestinationPath = this.txtDestPath.Text;

                // The finish order is shared by every export: CleanUp, the summary, the demo note,
                // Explorer, then the launch target.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
				{
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(strDestinationPath))
                {
                    Process.Start("explorer.exe", strDestinationPath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
			}
			catch(Exception ex)
			{
                // Any exception from the loop or the finish lands here, skipping every remaining
                // finish step.
                MessageBox.Show(ex.Message);
			}
		}
        #endregion

        #region Export to DOC Format
        /// <summary>
        /// Exports every listed mailbox as DOC by passing 7 to ReadFolderStructure, bracketing the
        /// file loop with Word setup through ulibAspose and a CloseWord call afterwards. Word is
        /// set up once for the whole run, not once per file, and the setup steps swallow their own
        /// errors.
        /// </summary>
        private void ProcessMboxFilesToDOC()
		{
			try
			{
				try
				{
                    // ulibAspose is a form field, so each DOC or RTF run replaces it with a new
                    // instance. If construction or setting Serial throws, the error is swallowed
                    // and the field keeps whatever it held before.
                    ulibAspose = new UseOffice();
                    ulibAspose.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{
				}			

                try
                {
                    // Only a result of 4 stops the export, showing a message and returning before
                    // any file, CleanUp or summary. Any other result, or an exception from
                    // InitWord, which is swallowed, lets the loop go ahead.
                    int intInitResult = ulibAspose.InitWord();
                    if (intInitResult == 4)
                    {
                        string strInitMsg = "Initialization of Microsoft Word has failed. Outlook 2007 or higher is required for export to lotus notes.";
                        TopMostMessageBox.Show(strInitMsg, this.strMessageBoxCaption);
                        return;
                    }
                }
                catch
                {
                }

				int intLength = this.strSourceDirectory.Length;

				int intMboxCnt = 0;
				// From here on the loop matches the EML export step for step; only the format code
				// passed to ReadFolderStructure differs.
				while (intMboxCnt < this.srcMboxFiles.Count)
				{
                    if (blCancel)
                    {
                        break;
                    }

                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }


					string strTemp = string.Empty;
					int intIdx;
					intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1) ;
                        strFileStatus = strTemp;
						intIdx = strTemp.ToString().LastIndexOf('.');
						if (intIdx != -1)
							strTemp = strTemp.ToString().Substring(0, intIdx);
					}

					// Create Base Directory
					string strBaseDirectory;
					string strSubDirectory;   
            
					strBaseDirectory = string.Empty;
					strSubDirectory = string.Empty;
				
                    // Top folder under the destination comes from the source root's last segment,
                    // as in the other exports.
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
					{
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
						strBaseDirectory = strSubDirectory;
						try
						{
                            strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
							if(!System.IO.Directory.Exists(strBaseDirectory))
							{
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
						}
						catch
						{
						}
					}
					else
					{
                        strBaseDirectory = this.txtDestPath.Text;
					}

					// Create SubDirectory
					string strTempTwo;			
					// Relative path below the root; a path that does not start with the root plus
					// a backslash throws and ends the run.
					strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						while (intIdx != -1)
						{
							// Each backslash-delimited level becomes one folder, created only if
							// it is missing.
							intIdx = strTempTwo.IndexOf('\\');
							if (intIdx == -1)
								break;
							string strTmp;
							strTmp = strTempTwo.Substring(0, intIdx);
							if(!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
							{
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
						
								// Create Directory
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
							else
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
							
							strTempTwo = strTempTwo.Remove(0, intIdx + 1);						
						}			
					}
				
					// Now build our subelements (of value)
					this.ReadFolderStructure(intMboxCnt, 7, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);
				
					intMboxCnt++;
				}

				// CloseWord runs once after the loop, whether it finished, hit the demo cap or was
				// cancelled. Its failure is swallowed so the summary still appears. It is not
				// reached when an exception leaves the loop, since the outer catch does not call
				// it.
				try
				{
				    ulibAspose.CloseWord();
				}
				catch
				{
				}

				string strMsg;
				if (blCancel)
					strMsg = "Conversion has been aborted because of a user choice.";
				else
					strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                // Read before CleanUp for the Explorer check, as in the other exports.
                string strDestinationPath = this.txtDestPath.Text;

                // Word is closed before CleanUp runs, so CleanUp never runs while this run's Word
                // session is still open.
                CleanUp();
		
        		TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
				{
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                // Explorer opens only if the folder exists at this point.
                if (System.IO.Directory.Exists(strDestinationPath))
                {
                    Process.Start("explorer.exe", strDestinationPath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
			}
            catch (System.Exception ex)
			{
                // Exceptions from the loop skip CloseWord as well as the finish steps.
                System.Windows.Forms.MessageBox.Show(ex.Message);
			}
        }
        #endregion

        #region Export to RTF Format
        /// <summary>
        /// Same Word setup and teardown as the DOC export, but it passes 8 to
        /// ReadFolderStructure.
        /// </summary>
        private void ProcessMboxFilesToRTF()
		{
			try
			{
				try
				{
                    // Replaces ulibAspose with a fresh instance for this run, as the DOC export
                    // does; errors here are swallowed.
                    ulibAspose = new UseOffice();
                    ulibAspose.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{
				}			

                try
                {
                    // A result of 4 returns at once, before the loop, with no CleanUp and no
                    // summary; other results or an exception let the export continue.
                    int intInitResult = ulibAspose.InitWord();
                    if (intInitResult == 4)
                    {
                        string strInitMsg = "Initialization of Microsoft Word has failed. Outlook 2007 or higher is required for export to lotus notes.";
                        TopMostMessageBox.Show(strInitMsg, this.strMessageBoxCaption);
                        return;
                    }
                }
                catch
                {
                }

				int intLength = this.strSourceDirectory.Length;

				int intMboxCnt = 0;
				// Per-file loop identical to the DOC export apart from the format code 8.
				while (intMboxCnt < this.srcMboxFiles.Count)
				{
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }

					string strTemp = string.Empty;
					int intIdx;
					intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1);
                        strFileStatus = strTemp;
                        intIdx = strTemp.ToString().LastIndexOf('.');
						if (intIdx != -1)
							strTemp = strTemp.ToString().Substring(0, intIdx);
					}

					// Create Base Directory
					string strBaseDirectory;
					string strSubDirectory;   
            
					strBaseDirectory = string.Empty;
					strSubDirectory = string.Empty;
				
                    // Top folder is named after the last segment of strSourceDirectory, or the
                    // destination itself when the root has no backslash.
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
					{
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
						strBaseDirectory = strSubDirectory;
						try
						{
							strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
							if(!System.IO.Directory.Exists(strBaseDirectory))
							{
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
						}
						catch
						{
						}
					}
					else
					{
						strBaseDirectory = this.txtDestPath.Text;
					}

					// Create SubDirectory
					string strTempTwo;			
					// Expects each file below strSourceDirectory plus a backslash; otherwise
					// Substring throws and the outer catch ends the run.
					strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
					if (intIdx != -1)
					{
						while (intIdx != -1)
						{
							intIdx = strTempTwo.IndexOf('\\');
							if (intIdx == -1)
								break;
							string strTmp;
							strTmp = strTempTwo.Substring(0, intIdx);
							if(!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
							{
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
						
								// Create Directory
								System.IO.Directory.CreateDirectory(strBaseDirectory);
							}
							else
								strBaseDirectory = strBaseDirectory + "\\" + strTmp;
							
							strTempTwo = strTempTwo.Remove(0, intIdx + 1);						
						}			
					}
				
					// Now build our subelements (of value)
					this.ReadFolderStructure(intMboxCnt, 8, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);
				
					intMboxCnt++;
				}

				try
				{
				    // Same single CloseWord after the loop as the DOC export, with its failure
				    // swallowed.
				    ulibAspose.CloseWord();
				}
				catch
				{
				}

                string strMsg;
                if (blCancel)
                    strMsg = "Conversion has been aborted because of a user choice.";
                else
                    strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                string strDestinationPath = this.txtDestPath.Text;

                // CleanUp follows CloseWord and runs on both finished and cancelled paths.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
				{
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(strDestinationPath))
                {
                    Process.Start("explorer.exe", strDestinationPath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
			}
            catch (System.Exception ex)
			{
                // The outer catch reports the message only; Word is not closed on this path.
                System.Windows.Forms.MessageBox.Show(ex.Message);
			}
        }
        #endregion

        #region Export to PDF Format
        /// <summary>
        /// Same flow as the EML export, but it passes 5 to ReadFolderStructure.
        /// </summary>
        private void ProcessMboxFilesToPDF()
        {
            try
            {
                int intLength = this.strSourceDirectory.Length;

                int intMboxCnt = 0;
                // Same per-file loop as the EML export, with cancel checked before each file and a
                // 25-file cap in demo mode.
                while (intMboxCnt < this.srcMboxFiles.Count)
                {
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }

                    string strTemp = string.Empty;
                    int intIdx;
                    intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1);
                        strFileStatus = strTemp;
                        intIdx = strTemp.ToString().LastIndexOf('.');
                        if (intIdx != -1)
                            strTemp = strTemp.ToString().Substring(0, intIdx);
                    }

                    // Create Base Directory
                    string strBaseDirectory;
                    string strSubDirectory;

                    strBaseDirectory = string.Empty;
                    strSubDirectory = string.Empty;

                    // For C:\Mail\Archive and destination D:\Out, the base folder becomes
                    // D:\Out\Archive.
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
                        strBaseDirectory = strSubDirectory;
                        try
                        {
                            strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
                            if (!System.IO.Directory.Exists(strBaseDirectory))
                            {
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        strBaseDirectory = this.txtDestPath.Text;
                    }

                    // Create SubDirectory
                    string strTempTwo;
                    // Relative path below the root, e.g. Work\2019\inbox.mbox; a file outside the
                    // root makes this throw.
                    strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        while (intIdx != -1)
                        {
                            // The loop appends one level per pass and exits on the break once no
                            // backslash is left.
                            intIdx = strTempTwo.IndexOf('\\');
                            if (intIdx == -1)
                                break;
                            string strTmp;
                            strTmp = strTempTwo.Substring(0, intIdx);
                            if (!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
                            {
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                                // Create Directory
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                            else
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                            strTempTwo = strTempTwo.Remove(0, intIdx + 1);
                        }
                    }

                    // Now build our subelements (of value)
                    this.ReadFolderStructure(intMboxCnt, 5, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);

                    intMboxCnt++;
                }

                // A run that stopped at the demo cap without a cancel reports as complete.
                string strMsg;
                if (blCancel)
                    strMsg = "Conversion has been aborted because of a user choice.";
                else
                    strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                string strDestinationPath = this.txtDestPath.Text;

                // CleanUp and the dialogs run only when the loop ended without an exception.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
                {
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(strDestinationPath))
                {
                    Process.Start("explorer.exe", strDestinationPath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
            }
            catch (Exception ex)
            {
                // Exceptions from the loop or finish skip the remaining steps and show only their
                // message.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Export to TIFF Format
        /// <summary>
        /// Same flow as the EML export, but it passes 6 to ReadFolderStructure.
        /// </summary>
        private void ProcessMboxFilesToTIFF()
        {
            try
            {
                int intLength = this.strSourceDirectory.Length;

                int intMboxCnt = 0;
                // Same per-file loop as the EML export, passing 6 to ReadFolderStructure.
                while (intMboxCnt < this.srcMboxFiles.Count)
                {
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }

                    string strTemp = string.Empty;
                    int intIdx;
                    intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1);
                        strFileStatus = strTemp;
                        intIdx = strTemp.ToString().LastIndexOf('.');
                        if (intIdx != -1)
                            strTemp = strTemp.ToString().Substring(0, intIdx);
                    }

                    // Create Base Directory
                    string strBaseDirectory;
                    string strSubDirectory;

                    strBaseDirectory = string.Empty;
                    strSubDirectory = string.Empty;

                    // Top folder comes from the last segment of the source root; its creation
                    // errors are swallowed.
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
                        strBaseDirectory = strSubDirectory;
                        try
                        {
                            strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
                            if (!System.IO.Directory.Exists(strBaseDirectory))
                            {
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        strBaseDirectory = this.txtDestPath.Text;
                    }

                    // Create SubDirectory
                    string strTempTwo;
                    // Precondition as in the other exports: each file path starts with the root
                    // and a backslash.
                    strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        while (intIdx != -1)
                        {
                            intIdx = strTempTwo.IndexOf('\\');
                            if (intIdx == -1)
                                break;
                            string strTmp;
                            strTmp = strTempTwo.Substring(0, intIdx);
                            // Only missing folders are created, and a failure here is not
                            // swallowed.
                            if (!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
                            {
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                                // Create Directory
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                            else
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                            strTempTwo = strTempTwo.Remove(0, intIdx + 1);
                        }
                    }

                    // Now build our subelements (of value)
                    this.ReadFolderStructure(intMboxCnt, 6, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);

                    intMboxCnt++;
                }

                string strMsg;
                // blCancel picks between the aborted and complete wording of the summary.
                if (blCancel)
                    strMsg = "Conversion has been aborted because of a user choice.";
                else
                    strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                string strDestinationPath = this.txtDestPath.Text;

                // Reached only when the loop ended normally or through cancel or the demo cap.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
                {
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                if (System.IO.Directory.Exists(strDestinationPath))
                {
                    Process.Start("explorer.exe", strDestinationPath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
            }
            catch (Exception ex)
            {
                // On an exception only the message is shown; CleanUp and the summary are skipped.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Export to MBOX Format
        /// <summary>
        /// Same flow as the EML export, but it passes 4 to ReadFolderStructure. It also releases
        /// the shared mboxWriter once after the last file.
        /// </summary>
        private void ProcessMboxFilesToMBOX()
        {
            try
            {
                int intLength = this.strSourceDirectory.Length;

                int intMboxCnt = 0;
                // Same per-file loop as the EML export, passing 4 to ReadFolderStructure.
                while (intMboxCnt < this.srcMboxFiles.Count)
                {
                    if (blCancel)
                    {
                        break;
                    }
                    if (blDemo)
                    {
                        if (intMboxCnt >= 25)
                            break;
                    }

                    string strTemp = string.Empty;
                    int intIdx;
                    intIdx = this.srcMboxFiles[intMboxCnt].ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strTemp = this.srcMboxFiles[intMboxCnt].ToString().Substring(intIdx + 1);
                        strFileStatus = strTemp;
                        intIdx = strTemp.ToString().LastIndexOf('.');
                        if (intIdx != -1)
                            strTemp = strTemp.ToString().Substring(0, intIdx);
                    }

                    // Create Base Directory
                    string strBaseDirectory;
                    string strSubDirectory;

                    strBaseDirectory = string.Empty;
                    strSubDirectory = string.Empty;

                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        strSubDirectory = this.strSourceDirectory.ToString().Substring(intIdx + 1);
                        strBaseDirectory = strSubDirectory;
                        try
                        {
                            strBaseDirectory = this.txtDestPath.Text + "\\" + strBaseDirectory;
                            if (!System.IO.Directory.Exists(strBaseDirectory))
                            {
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        strBaseDirectory = this.txtDestPath.Text;
                    }

                    // Create SubDirectory
                    string strTempTwo;
                    // Relative path below the root; a file outside strSourceDirectory throws here
                    // and goes to the outer catch, which also releases mboxWriter.
                    strTempTwo = this.srcMboxFiles[intMboxCnt].ToString().Substring(intLength + 1);
                    intIdx = this.strSourceDirectory.ToString().LastIndexOf('\\');
                    if (intIdx != -1)
                    {
                        while (intIdx != -1)
                        {
                            intIdx = strTempTwo.IndexOf('\\');
                            if (intIdx == -1)
                                break;
                            string strTmp;
                            strTmp = strTempTwo.Substring(0, intIdx);
                            // The path grows by the same level whether or not the folder already
                            // existed; only a missing one is created.
                            if (!System.IO.Directory.Exists(strBaseDirectory + "\\" + strTmp))
                            {
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                                // Create Directory
                                System.IO.Directory.CreateDirectory(strBaseDirectory);
                            }
                            else
                                strBaseDirectory = strBaseDirectory + "\\" + strTmp;

                            strTempTwo = strTempTwo.Remove(0, intIdx + 1);
                        }
                    }

                    // Now build our subelements (of value)
                    this.ReadFolderStructure(intMboxCnt, 4, null, strBaseDirectory, this.srcMboxFiles[intMboxCnt].ToString(), string.Empty);

                    intMboxCnt++;
                }

                // Close the existing file handle
                if (mboxWriter != null)
                {
                    // mboxWriter is a form field, not a local. It is disposed once after all
                    // files, not per file, or in the outer catch when an exception reaches it.
                    mboxWriter.Dispose();
                    // Cleared after Dispose so that the outer catch, if a later step throws, sees
                    // no writer and does not dispose it again.
                    mboxWriter = null;
                }

                string strMsg;
                if (blCancel)
                    strMsg = "Conversion has been aborted because of a user choice.";
                else
                    strMsg = "Conversion is complete.";

                strMsg += "      Destination is: " + this.txtDestPath.Text.Trim();

                string strDestinationPath = this.txtDestPath.Text;

                // CleanUp runs after the writer has been released.
                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);

                if (blDemo)
                {
                    strMsg = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }

                // Explorer opens only if the destination exists; the launch step follows either
                // way.
                if (System.IO.Directory.Exists(strDestinationPath))
                    Process.Start("explorer.exe", strDestinationPath);

                try
                {
                    Process.Start(GetLaunchTarget(this.txtDestPath.Text.Trim()));
                } catch { }
            }
            catch (System.Exception ex)
            {
                // The writer is released; only the message is shown, and CleanUp and the summary
                // are left untouched on this path.
                if (mboxWriter != null) mboxWriter.Dispose();
                // Cleared so the field no longer refers to the disposed writer.
                mboxWriter = null;
                // Only the exception message is shown on this path.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
