/*
 * Converts each MBOX file in srcMboxFiles by rebuilding its subfolder path from the source
 * directory under the output folder named in the text box, then passing that target folder to
 * ReadFolderStructure. After the loop it reports completion or cancellation, calls CleanUp, shows
 * the demo notice in demo mode, opens the output folder in Explorer and starts whatever
 * GetLaunchTarget returns.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mail;
using NReco.PdfGenerator;

namespace QuadeRio
{
	public partial class frmMainControl : System.Windows.Forms.Form
	{
		private void DoConversionWork()
	    {
	      try
	      {
	        // Skipping this length plus one separator turns "C:\mail\a\b.mbox" under source
	        // "C:\mail" into the relative path "a\b.mbox".
	        int iRemoveLen = strSourceDirectory.Length;

	        Aspose.Email.Outlook.Pst.FolderInfo folderInfo = null;
	        // These values are never changed inside the loop, so every ReadFolderStructure call
	        // gets saving type 3 and a null folderInfo.
	        int iSavingType = 3;
	        int iIndex = 0;
	        while (iIndex < srcMboxFiles.Count)
	        {
	          // When this flag is set, the remaining files are skipped, and the same flag selects
	          // the canceled message below.
	          if (c28442aa89e4a562f63a2c88170021e28)
	            break;

	          if (blDemo == true && iIndex >= 25) // restrict demo to 25 working MBOX files max
	          {
	            break;
	          }

	          string strFileName = string.Empty;
	          // This strips the directory and then the last extension, so "C:\mail\a\b.mbox" gives
	          // "b", while the field keeps "b.mbox".
	          int i = srcMboxFiles[iIndex].ToString().LastIndexOf('\\');
	          if (i != -1)
	          {
	            strFileName = srcMboxFiles[iIndex].ToString().Substring(i + 1);
              c25ec1c026ff4527d97a6b080eb65af36 = strFileName;

	            i = strFileName.ToString().LastIndexOf('.');
	            if (i != -1)
	              strFileName = strFileName.ToString().Substring(0, i);
	          }

	          string strShrtCurFolder = string.Empty;

	          string strOut = string.Empty;
	          string strFld = string.Empty;
	          // The output root is the text box path plus the last segment of the source
	          // directory, for example "D:\out\mail". Any failure while creating it is ignored.
	          i = strSourceDirectory.ToString().LastIndexOf('\\');
	          if (i != -1)
	          {
	            strFld = strSourceDirectory.ToString().Substring(i + 1);
	            strOut = strFld;
	            try
	            {
	              strOut = c4e49296105c170a7520e675ab68f8ea1.Text + @"\" + strOut;
	              if (!Directory.Exists(strOut))
	              {
	                Directory.CreateDirectory(strOut);
	              }
	            }
	            catch
	            {
	            }
	          }
	          else
	            strOut = c4e49296105c170a7520e675ab68f8ea1.Text;

	          string strRootSub = srcMboxFiles[iIndex].ToString().Substring(iRemoveLen + 1);
	          i = strSourceDirectory.ToString().LastIndexOf('\\');
	          if (i != -1)
	          {
	            // Each pass moves one folder segment from the relative path onto strOut and
	            // creates that folder if needed. For "a\b.mbox", strOut becomes "D:\out\mail\a",
	            // and the loop stops once only the file name is left.
	            while (i != -1)
	            {
	              i = strRootSub.IndexOf('\\');
	              if (i == -1)
	                break;
	              else
	              {
	                string str = strRootSub.Substring(0, i);
                if (!(Directory.Exists(strOut + @"\" + str)))
                {
                      strOut = strOut + @"\" + str;
                      Directory.CreateDirectory(strOut);
                    }
                    else                  
                      strOut = strOut + @"\" + str;

	                strRootSub = strRootSub.Remove(0, i + 1);
	              }
	            }
	          }

            ReadFolderStructure(iIndex, iSavingType, folderInfo, strOut, srcMboxFiles[iIndex].ToString(), strShrtCurFolder);

	          iIndex++;
	        }
	     
	        string messageBoxText;

	        if (c28442aa89e4a562f63a2c88170021e28)
	          messageBoxText = strkWasCanceled;
	        else
	          messageBoxText = strkWorkWasCompleted;

	        messageBoxText += '\n' + c4e49296105c170a7520e675ab68f8ea1.Text.Trim();

	        // The path is read before CleanUp runs.
	        string strOutputPath = c4e49296105c170a7520e675ab68f8ea1.Text;
	        CleanUp();

	        TopMostMessageBox.Show(messageBoxText, strMessageBoxCaption);

	        if (blDemo == true)
	        {
	          messageBoxText = strkDemoMessage;
	          TopMostMessageBox.Show(messageBoxText, strMessageBoxCaption);
	        }

	        if (Directory.Exists(strOutputPath))
	        {
	          Process.Start("explorer.exe", "\"" + strOutputPath + "\"");
	        }

	        try
	        {
	        // Any failure to start the launch target is ignored.
	        Process.Start(GetLaunchTarget(c4e49296105c170a7520e675ab68f8ea1.Text.Trim()));
	        }
	        catch
	        {
	        }
	      }
	      catch (Exception ex)
	      {
	        System.Windows.Forms.MessageBox.Show(ex.Message);
	      }
	    }
	}
}
