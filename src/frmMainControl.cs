/*
 * A Windows Forms window that collects every *.eml file under a chosen source folder and converts
 * them, on a worker thread, into the output picked in cboConvertOption, such as a Lotus Notes NSF
 * database through the Domino COM classes or an Outlook PST through Aspose.Email. On OK, the UI
 * thread rebuilds srcMboxFiles, records iConvertOption, disables the inputs and starts the
 * matching run method on ConversionThread. The run methods read the shared fields srcMboxFiles,
 * strSourceDirectory, blAbort and blDemo, and reset the window through CleanUp, which marshals to
 * the UI thread. They check blAbort before each file, so closing the window stops a run between
 * files. At the end each run shows a result message, opens the destination folder in Explorer and
 * asks the shell to open the output path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Threading;
using Aspose.Email.Outlook.Pst;
using System.Data.OleDb;
using System.Diagnostics;
using Aspose.Email.Formats.Mbox;
using Aspose.Email.Mail;
using Domino;

namespace QuadeRio
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// Set to true by the NSF run just before its file loop and left set afterwards.
        /// </summary>
        public bool blNsfURL = false;
        string strPDFPath = string.Empty;
        string strHtmlPath = string.Empty;
        string strRtfPath = string.Empty;
        string strGlobalFileName = string.Empty;
        /// <summary>
        /// The Notes session and destination database are held in fields for the length of an NSF
        /// run; ConvertMultiplePSTtoNSF creates them and sets them to null once its loop ends.
        /// </summary>
        NotesSession DominoSession = null;
        NotesDatabase target = null;
        NotesDatabase dest = null;
        NotesDatabase DestNSFDatabase = null;
        MboxrdStorageWriter mboxWriter = null;
        SautinSoft.UseOffice ulibAspose = null;

        /// <summary>
        /// Full paths of the *.eml files to convert, joined with backslashes by AddSourceFiles; the
        /// UI thread rebuilds it and the worker thread reads it by index, and the source inputs are
        /// disabled during a run so it is not rebuilt while being read.
        /// </summary>
        public ArrayList srcMboxFiles = new ArrayList();
        public List<string> ListSelectedPath;
        /// <summary>
        /// blProfessionalEd and blDemo must be set before the form loads, since Application_Load
        /// reads them once to trim the option list and to choose which control starts a run.
        /// </summary>
        public bool blProfessionalEd;
        public string strApplicationTitle;
        public string GlobalFolderName = string.Empty;
        public string strMessageBoxCaption;
        string strTag;
        public bool blDemo;
        /// <summary>
        /// Set by the UI thread when the window is closed during a run, read by the run loops
        /// before each file, and cleared by CleanUp.
        /// </summary>
        bool blAbort = false;
        Thread ConversionThread = null;
        /// <summary>
        /// Name of the file being converted, with its extension; the run methods set it and
        /// ProcessEmail shows it.
        /// </summary>
        string strFileStatus;
        ArrayList alFolderList = new ArrayList();
        int DuplicationTrack = 1;
        /// <summary>
        /// Picks the output-name layout in GetFileName, 0 through 10; Application_Load sets 0,
        /// which names output after the source file.
        /// </summary>
        int intForm;
        int intDateType;
        public string strSourceDirectory;
        ArrayList al = new ArrayList();

        private System.ComponentModel.IContainer components = null;
        private ProgressBar ProcessBar;
        private OpenFileDialog ofdMainControl;
        private TextBox txtEMCFilePath;
        private SaveFileDialog sfdMainControl;
        private RadioButton rdoSourceFolder;
        private TextBox txtSourcePath;
        private Label lblSourcePath;
        private Label lblDestinationPath;
        private Button btnBrowseSource;
        private FolderBrowserDialog fbdMainControl;
        private Label lblStatus;
        private ProgressBar pbFileProgress;
        private Label lblCurrentFolder;
        private Label lblCurrentMessage;
        private DataGridView dgvSourceFiles;
        private GroupBox grpOptions;
        private PictureBox picDemoInfo;
        private PictureBox picLogo;
        private Button cmdOK;
        private ComboBox cboMayiMessageType;
        private ComboBox cboConvertOption;
        private Label lblMessageType;
        private Label lblConvertOption;
        private Button btnBrowseDestination;
        private Label lblTitle;
        private PictureBox picHeader;
        private Button btnCancel;

        // The other parts of the form name the same fields differently.
        TextBox txtDestPath { get { return txtEMCFilePath; } }
        TextBox c4e49296105c170a7520e675ab68f8ea1 { get { return txtEMCFilePath; } }
        bool blCancel { get { return blAbort; } }
        bool c28442aa89e4a562f63a2c88170021e28 { get { return blAbort; } }
        /// <summary>
        /// Unlike the other aliases this one can also be written, and writes go straight to
        /// strFileStatus.
        /// </summary>
        string c25ec1c026ff4527d97a6b080eb65af36 { get { return strFileStatus; } set { strFileStatus = value; } }

        const string strkWasCanceled = "Conversion has been aborted because of a user choice.";
        const string strkWorkWasCompleted = "Conversion is complete.";
        const string strkDemoMessage = "Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version";

        // The chosen output option at the start of a run (cboConvertOption.SelectedIndex).
        int iConvertOption;

        public frmMainControl()
        {
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(frmMainControl_FormClosing);
        }
        /// <summary>
        /// Centers the caption by prefixing spaces. Example: a 400-pixel-wide form gives a center
        /// of 200, a 100-pixel title gives a start of 150, and with 4-pixel spaces the loop runs
        /// for w = 0, 4, …, 144, adding 37 spaces to the one already in sTmp, 38 in all.
        /// </summary>
        void AdjustTitleToCenter()
        {
            //Insert spaces for centering the title on our canvas:
            Graphics g = this.CreateGraphics();

            // this.Width / 2 is integer division, so an odd width such as 401 also gives 200.
            float WidthCenter = this.Width / 2;

            //Get a length of Title text:
            SizeF TextSize = g.MeasureString(this.Text.Trim(), this.Font);

            //Get a desired space for the centering process:
            double StartWidth = WidthCenter - (TextSize.Width / 2);

            //Get a length of space character into used font:
            TextSize = g.MeasureString(" ", this.Font);
            double wSpace = TextSize.Width;
            g.Dispose();

            //Centering:
            string sTmp = " ";
            // sTmp starts with one space, so at least one space is always prefixed, even when the
            // title is wider than half the form.
            for (double w = 0; w + wSpace < StartWidth; w = w + wSpace)
                sTmp = sTmp + " ";

            //Add spaces to the beginning :
            this.Text = sTmp + this.Text.Trim();
        }
        /// <summary>
        /// Designer disposal: the component container is only disposed on an explicit Dispose, not
        /// on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Application_Load must run before Application_Launch: the first sets up controls and
        /// default paths from blDemo and blProfessionalEd, the second puts strApplicationTitle in
        /// the caption and centers it, so that field must be set before the form is shown.
        /// </summary>
        private void frmMainControl_Load(object sender, EventArgs e)
        {
            Application_Load();
            Application_Launch();
        }
        #region "Application Methods..."
        Boolean Application_Load()
        {
            // The demo edition hides cmdOK, leaving picDemoInfo as the way to start a run; the
            // full edition shows cmdOK and disables the picture.
            if (blDemo == false)
            {
                cmdOK.Visible = true;
                picDemoInfo.Enabled = false;
            }
            else
            {
                cmdOK.Visible = false;
            }

            intForm = 0;

            cboMayiMessageType.SelectedIndex = 0;
            cboConvertOption.SelectedIndex = 0;
            intDateType = 0;
            cboMayiMessageType.Enabled = false;
            // The default destination is the desktop folder plus a time-stamped name, and the save
            // dialog starts in that desktop folder.
            txtEMCFilePath.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            sfdMainControl.InitialDirectory = txtEMCFilePath.Text;
            strGlobalFileName = "eMClient_Wizard_";

            DateTime dt = DateTime.Now;
            string strNowVal = string.Empty;
            string strTmpFileName = string.Empty;

            // The stamp uses a 12-hour clock with the AM/PM designator, so 14:05:09 appears as
            // yyyy-MM-dd-PM-02-05-09.
            strNowVal = dt.ToString("yyyy-MM-dd-tt-hh-mm-ss");
            strTmpFileName = "eMClient_Wizard_" + strNowVal;

            this.sfdMainControl.FileName = strTmpFileName;
            this.sfdMainControl.Filter = "em Client Server Profile (*.eml)|*.eml";

            // The text box gets the full default path ending in .nsf, which matches option 0,
            // while the save dialog keeps only the bare stamped name.
            txtEMCFilePath.Text = txtEMCFilePath.Text + Path.DirectorySeparatorChar + strTmpFileName + ".nsf";

            //For professional Edition 
            if (blProfessionalEd == false)
            {
                // Eight removals at position 4 drop the eight entries that follow the first four;
                // because removal starts at 4, positions 0–3 keep the SelectedIndex values that
                // cmdOK_Click uses to index its runs array.
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
                cboConvertOption.Items.RemoveAt(4);
            }

            return true;
        }
        void Application_Launch()
        {
            this.Text = strApplicationTitle;
            AdjustTitleToCenter();
        }
        /// <summary>
        /// -1 while a run is going: the inputs, OK and the demo picture are off and Cancel is on.
        /// Any other value puts them back as Application_Load left them.
        /// </summary>
        void setControlMethod(int iStatus)
        {
            if (InvokeRequired)
            {
                // Called from the worker thread, so it re-invokes itself on the UI thread and
                // returns; Invoke waits until the change is made.
                Invoke(new Action<int>(setControlMethod), iStatus);
                return;
            }
            bool blIdle = iStatus != -1;
            rdoSourceFolder.Enabled = txtSourcePath.Enabled = btnBrowseSource.Enabled = blIdle;
            txtEMCFilePath.Enabled = btnBrowseDestination.Enabled = cboConvertOption.Enabled = blIdle;
            cmdOK.Enabled = blIdle;
            // The demo picture is only re-enabled in the demo edition, matching Application_Load.
            picDemoInfo.Enabled = blIdle && blDemo;
            // Cancel stays enabled in both states because closing the window is how a run is
            // aborted.
            btnCancel.Enabled = true;
        }
        /// <summary>
        /// The reset after a run: controls back on, progress cleared, abort flag cleared.
        /// </summary>
        void CleanUp()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(CleanUp));
                return;
            }
            // Any value other than -1 restores the idle state.
            setControlMethod(0);
            ProcessBar.Value = 0;
            lblStatus.Text = lblCurrentFolder.Text = lblCurrentMessage.Text = string.Empty;
            // Because blAbort is cleared here, a run must choose its result message before calling
            // CleanUp, which both run methods do.
            blAbort = false;
        }
        /// <summary>
        /// Shows that file num of srcMboxFiles is being converted.
        /// </summary>
        void ProcessEmail(int num)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(ProcessEmail), num);
                return;
            }
            // Example: with three files and num 1, the bar gets maximum 3 and value 2, the status
            // reads "Converting 2 of 3", and for C:\in\x\b.eml the folder label shows C:\in\x.
            string strFile = srcMboxFiles[num].ToString();
            ProcessBar.Maximum = srcMboxFiles.Count;
            ProcessBar.Value = num + 1;
            lblStatus.Text = "Converting " + (num + 1) + " of " + srcMboxFiles.Count;
            // Math.Max turns a missing backslash (-1) into 0, so a path without one gives an empty
            // folder label instead of throwing.
            lblCurrentFolder.Text = strFile.Substring(0, Math.Max(strFile.LastIndexOf('\\'), 0));
            lblCurrentMessage.Text = strFileStatus;
        }
        /// <summary>
        /// The path to start after a run: the output as given.
        /// </summary>
        string GetLaunchTarget(string strOutputPath)
        {
            // Both run methods pass the trimmed destination text, and the result goes to
            // Process.Start, which opens it with its associated program.
            return strOutputPath;
        }
        /// <summary>
        /// Lists every *.eml file below the source folder, a folder's files before its subfolders'.
        /// </summary>
        void ListSourceFiles()
        {
            // Paths are kept in backslash form on every platform; on Windows this Replace changes
            // nothing.
            strSourceDirectory = txtSourcePath.Text.Replace(Path.DirectorySeparatorChar, '\\');
            // The list is cleared first, so a second browse or another OK click does not add
            // duplicates.
            srcMboxFiles.Clear();
            AddSourceFiles(strSourceDirectory);
            dgvSourceFiles.Rows.Clear();
            foreach (string strFile in srcMboxFiles)
                dgvSourceFiles.Rows.Add(strFile);
        }
        /// <summary>
        /// Recursive depth-first walk: the *.eml files of strFolder are added in sorted order, then
        /// each subfolder is walked in sorted order. Example: C:\in holding a.eml and subfolder x
        /// with b.eml yields C:\in\a.eml, then C:\in\x\b.eml.
        /// </summary>
        void AddSourceFiles(string strFolder)
        {
            // Mono resolves a relative path with '\\' in file names but not in folder look-ups.
            string strLookUp = strFolder.Replace('\\', Path.DirectorySeparatorChar);
            // A missing folder adds nothing and raises no error, so a wrong source path gives an
            // empty list.
            if (!Directory.Exists(strLookUp))
                return;
            string[] strFiles = Directory.GetFiles(strLookUp, "*.eml");
            string[] strFolders = Directory.GetDirectories(strLookUp);
            Array.Sort(strFiles);
            Array.Sort(strFolders);
            foreach (string strFile in strFiles)
                srcMboxFiles.Add(strFolder + @"\" + Path.GetFileName(strFile));
            foreach (string strSubFolder in strFolders)
                AddSourceFiles(strFolder + @"\" + Path.GetFileName(strSubFolder));
        }
        private void btnBrowseSource_Click(object sender, EventArgs e)
        {
            if (fbdMainControl.ShowDialog() == DialogResult.OK)
            {
                // The list is rebuilt at once so the grid shows what a run would convert.
                txtSourcePath.Text = fbdMainControl.SelectedPath.Replace(Path.DirectorySeparatorChar, '\\');
                ListSourceFiles();
            }
        }
        /// <summary>
        /// NSF and PST (options 0 and 1) are written to one file; the others to a folder.
        /// </summary>
        private void btnBrowseDestination_Click(object sender, EventArgs e)
        {
            if (cboConvertOption.SelectedIndex < 2)
            {
                if (sfdMainControl.ShowDialog() == DialogResult.OK)
                    txtEMCFilePath.Text = sfdMainControl.FileName;
            }
            else if (fbdMainControl.ShowDialog() == DialogResult.OK)
                txtEMCFilePath.Text = fbdMainControl.SelectedPath;
        }
        /// <summary>
        /// Starts the chosen option's conversion on the worker thread. The demo edition starts it
        /// from picDemoInfo, since it hides cmdOK.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Entries are in SelectedIndex order: positions 3 and 4 both run
            // ProcessMboxFilesToEML, and positions 5 and 8 both run DoConversionWork.
            ThreadStart[] runs = { ConvertMultiplePSTtoNSF, ConvertMultiplePSTtoPST, ProcessMboxFilesToMSG, ProcessMboxFilesToEML,
                ProcessMboxFilesToEML, DoConversionWork, ProcessMboxFilesToMBOX, ProcessMboxFilesToPDF, DoConversionWork,
                ProcessMboxFilesToTIFF, ProcessMboxFilesToDOC, ProcessMboxFilesToRTF };
            // The source list is rebuilt from the text box at start, so a path typed without
            // browsing is used as well.
            ListSourceFiles();
            // The option is copied before the thread starts, so the run keeps the choice made at
            // that moment.
            iConvertOption = cboConvertOption.SelectedIndex;
            // Controls are disabled before the thread is created, so a second click cannot start a
            // parallel run.
            setControlMethod(-1);
            ConversionThread = new Thread(runs[iConvertOption]);
            ConversionThread.Start();
        }
        /// <summary>
        /// Cancel closes the window; during a run, closing aborts the run instead.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which turns this into an abort while a run is alive.
            this.Close();
        }
        /// <summary>
        /// A close during a run aborts it and keeps the window open until the run ends.
        /// </summary>
        private void frmMainControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ConversionThread != null && ConversionThread.IsAlive)
            {
                // The run loops test blAbort only before each file, so the current file finishes
                // first; CleanUp later clears the flag and the cancelled close is not repeated, so
                // the window stays open until it is closed again.
                blAbort = true;
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Builds an output name without extension from the message's subject, sender and date, in
        /// the layout chosen by intForm. Date parts are not zero-padded, and an intForm outside
        /// 0–10 returns an empty string. Example with intForm 1: subject "Re: Hi", day 5, month 3,
        /// year 2021 gives "Re_ Hi_5_3_2021".
        /// </summary>
        string GetFileName(MailMessage msg, int intMessageCount, string strMboxFileName)
        {
            string strSubject = string.Empty;
            string strFrom = string.Empty;
            string strOutmsg = string.Empty;
            string strDay = string.Empty;
            string strMonth = string.Empty;
            string strYear = string.Empty;
            string strHour = string.Empty;
            string strMinute = string.Empty;
            string strSecond = string.Empty;

            // Each part is read in its own try block, so a failure such as a null Subject leaves
            // only that part empty and the name is still built.
            try
            {
                if (msg.Subject.ToString().Length > 0)
                {
                    strSubject = msg.Subject.ToString();

                    // Characters that Windows forbids in file names, plus tab and newline, become
                    // underscores.
                    strSubject = strSubject.Replace(@":", @"_");
                    strSubject = strSubject.Replace(@"*", @"_");
                    strSubject = strSubject.Replace(@"?", @"_");
                    strSubject = strSubject.Replace(@">", @"_");
                    strSubject = strSubject.Replace(@"<", @"_");
                    strSubject = strSubject.Replace(@"|", @"_");
                    strSubject = strSubject.Replace("\"", @"_");
                    strSubject = strSubject.Replace(@"\", @"_");
                    strSubject = strSubject.Replace(@"/", @"_");
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch
            {
            }

            try
            {
                if (msg.From.ToString().Length > 0)
                {
                    // The sender gets the same replacements as the subject.
                    strFrom = msg.From.ToString();
                    strFrom = strFrom.Replace(@":", @"_");
                    strFrom = strFrom.Replace(@"*", @"_");
                    strFrom = strFrom.Replace(@"?", @"_");
                    strFrom = strFrom.Replace(@">", @"_");
                    strFrom = strFrom.Replace(@"<", @"_");
                    strFrom = strFrom.Replace(@"|", @"_");
                    strFrom = strFrom.Replace("\"", @"_");
                    strFrom = strFrom.Replace(@"\", @"_");
                    strFrom = strFrom.Replace(@"/", @"_");
                    strFrom = strFrom.Replace('\t', '_');
                    strFrom = strFrom.Replace('\n', '_');
                }
            }
            catch
            {
            }

            try
            {
                // The date parts are plain integers, so day 5 gives "5", not "05".
                strDay = msg.Date.Day.ToString();
                strMonth = msg.Date.Month.ToString();
                strYear = msg.Date.Year.ToString();
                strHour = msg.Date.Hour.ToString();
                strMinute = msg.Date.Minute.ToString();
                strSecond = msg.Date.Second.ToString();
            }
            catch
            {
            }

            // Layout 0 ignores the message and uses the source file's name without extension:
            // C:\in\x\b.eml gives "b", and a path with no backslash gives an empty name.
            if (intForm == 0)
            {
                string foldName = string.Empty;
                int pos = strMboxFileName.LastIndexOf('\\');
                if (pos != -1)
                {
                    foldName = strMboxFileName.Substring(pos + 1);
                    pos = foldName.ToString().LastIndexOf('.');
                    if (pos != -1)
                        foldName = foldName.ToString().Substring(0, pos);
                }
                strOutmsg = foldName;
            }
            else if (intForm == 1)
            {
                strOutmsg = strSubject + @"_" + strDay + @"_" + strMonth + @"_" + strYear;
            }
            else if (intForm == 2)
            {
                strOutmsg = strFrom + @"_" + strSubject + @"_" + strYear + @"_" + strMonth + @"_" + strDay;
            }
            else if (intForm == 3)
            {
                strOutmsg = strFrom + @"_" + strSubject + @"_" + strDay + @"_" + strMonth + @"_" + strYear;
            }
            else if (intForm == 4)
            {
                strOutmsg = strDay + @"_" + strMonth + @"_" + strYear + @"_" + strFrom + @"_" + strSubject;
            }
            else if (intForm == 5)
            {
                // Only this layout puts a space between the date and the time.
                strOutmsg = strYear + @"_" + strMonth + @"_" + strDay + @" " + strHour + @"_" + strMinute + @"_" + strSecond + @"_" + strFrom + @"_" + strSubject;
            }
            else if (intForm == 6)
            {
                // Hour and minute are joined with no separator, so 9:05 gives "95".
                strOutmsg = strYear + @"_" + strMonth + @"_" + strDay + @"_" + strHour + strMinute;
            }
            else if (intForm == 7)
            {
                strOutmsg = strFrom + @"_" + strYear + @"_" + strMonth + @"_" + strDay + @"_" + strHour + strMinute;
            }
            else if (intForm == 8)
            {
                strOutmsg = strMonth + @"_" + strDay + @"_" + strYear + @"_" + strSubject + @"_" + strFrom;
            }
            else if (intForm == 9)
            {
                strOutmsg = strYear + @"_" + strMonth + @"_" + strDay + @"_" + strFrom + @"_" + strSubject;
            }
            else if (intForm == 10)
            {
                // Layout 10 is just the message number passed in.
                strOutmsg = intMessageCount.ToString();
            }
            return strOutmsg;
        }
        /// <summary>
        /// Worker-thread run for option 0: opens a Notes session, creates the destination NSF from
        /// a version-specific template, passes each source file with its relative folder to
        /// ReadFolderStructure, then reports and opens the result. A failure to start the session
        /// or to create the database shows a message, calls CleanUp and ends the run.
        /// </summary>
        void ConvertMultiplePSTtoNSF()
        {
            try
            {
                string strDestPath = string.Empty;
                string strfoldname = string.Empty;

                string DominoVersion = "";
                try
                {
                    setControlMethod(-1);
                    DominoSession = new NotesSessionClass();
                    DominoSession.Initialize("");
                    // Example: a NotesVersion of "Release 9.0.1" becomes "9.0.1", then "9.0", then
                    // "90", so the template opened is rwizard90.nsf. Any exception from creating
                    // the session to trimming the version shows the same "not installed" message.
                    DominoVersion = DominoSession.NotesVersion;
                    DominoVersion = DominoVersion.Replace(@"Release ", "");
                    DominoVersion = DominoVersion.Substring(0, 3);

                    if (DominoVersion.Length > 0)
                    {
                        DominoVersion = DominoVersion.Replace(".", "");
                        DominoVersion = DominoVersion.Replace(",", "");
                    }
                }
                catch
                {
                    string strMsg = "Lotus Notes client is not installed on this machine." + "\n" + "Convert to NSF option is not possible without having the client installed and a user id created.";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption, MessageBoxButtons.OK);
                    CleanUp();
                    return;
                }

                NotesDatabase target = null;
                try
                {
                    dest = null;
                    DestNSFDatabase = null;

                    strDestPath = txtEMCFilePath.Text;
                   
                    string strLotusServerName = "";
                    string strDominoNSFBlankFileName = "rwizard" + DominoVersion + "." + "nsf";
                    // The template is opened with an empty server name, the local machine, and
                    // CreateFromTemplate writes the new database at the destination path,
                    // inheriting the template's design.
                    target = DominoSession.GetDatabase(strLotusServerName, strDominoNSFBlankFileName, true);
                    DestNSFDatabase = target.CreateFromTemplate(strLotusServerName, strDestPath, true, 0);
                    // The new database then gets one reader-level ACL entry.
                    DestNSFDatabase.GrantAccess("ACL_ENTRY_NAME", ACLLEVEL.ACLLEVEL_READER);
                }
                catch
                {
                    string strMsg = "Conversion failed";
                    strMsg += "\n" + @"Error while trying to create very first NSF File";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption, MessageBoxButtons.OK);
                    CleanUp();
                    return;
                }

                int nsourceLength = strSourceDirectory.Length;

                blNsfURL = true;

                int intCount;
                for (intCount = 0; intCount < srcMboxFiles.Count; intCount++)
                {
                    try
                    {
                        // The abort flag is checked only here, at the start of each file.
                        if (blAbort == true)
                        {
                            break;
                        }
               
                        // The demo edition converts at most the first 25 files, indices 0–24.
                        if (blDemo == true)
                        {
                            if (intCount >= 25)
                            {
                                break;
                            }
                        }

                        strfoldname = string.Empty;
                        int fnpos = srcMboxFiles[intCount].ToString().LastIndexOf('\\');
                        if (fnpos != -1)
                        {
                            strfoldname = srcMboxFiles[intCount].ToString().Substring(fnpos + 1);

                            // strFileStatus takes the file name with extension; strfoldname is
                            // then cut down to the name without it.
                            strFileStatus = strfoldname;

                            fnpos = strfoldname.ToString().LastIndexOf('.');
                            if (fnpos != -1)
                                strfoldname = strfoldname.ToString().Substring(0, fnpos);
                        }
                        try
                        {
                            // nsourceLength becomes the index of the last backslash in the source
                            // folder, so the relative folder keeps the source folder's own name.
                            // Example: source C:\in and file C:\in\x\b.eml give index 2, then
                            // "in\x\b.eml", then "in\x"; a file directly in C:\in gives "in".
                            nsourceLength = strSourceDirectory.LastIndexOf('\\');

                            // This local hides the public GlobalFolderName field, which stays
                            // unchanged.
                            string GlobalFolderName = srcMboxFiles[intCount].ToString().Substring(nsourceLength + 1);
                            int fnIndex = GlobalFolderName.LastIndexOf('\\');
                            if (fnIndex != -1)
                                GlobalFolderName = GlobalFolderName.Substring(0, fnIndex);
                            else
                                GlobalFolderName = "";

                            // ReadFolderStructure gets the file index, the literal 10, no PST
                            // folder, an empty string, the full path and the relative folder; an
                            // exception from it skips only this file and the loop goes on.
                            ReadFolderStructure(intCount,10, null, "", srcMboxFiles[intCount].ToString(), GlobalFolderName);
                        }
                        catch
                        {
                        }
                    }


                    catch
                    {
                    }
                }
                try
                {
                    // The session and database references are dropped here; nothing is closed
                    // explicitly.
                    dest = null;
                    DestNSFDatabase = null;
                    target = null;
                    DominoSession = null;
                }
                catch
                {
                }

                string strMsg1;

                // The result text is chosen before CleanUp, which clears blAbort.
                if (blAbort == false)
                    strMsg1 = "Conversion Process Complete.";
                else
                    strMsg1 = "Conversion Process Aborted.";

                strMsg1 += "\n \n \n Directory Location:" + txtEMCFilePath.Text.Trim();

                string strOutputFilePath = string.Empty;
                // Everything up to and including the last backslash is the output's folder:
                // C:\Users\me\Desktop\out.nsf gives C:\Users\me\Desktop\.
                int sourcelength = txtEMCFilePath.Text.LastIndexOf('\\');
                if (sourcelength != -1)
                {
                    strOutputFilePath = txtEMCFilePath.Text.Remove(sourcelength + 1);
                }


                // CleanUp comes before the message boxes, so the controls are enabled again while
                // the boxes wait.
                CleanUp();
                TopMostMessageBox.Show(strMsg1, strMessageBoxCaption);
                if (blDemo == true)
                {
                    strMsg1 = "This is a DEMO Version";
                    TopMostMessageBox.Show(strMsg1, strMessageBoxCaption);
                }


                // Explorer is opened on the folder, then the shell is asked to open the output
                // itself; a failure of that second start is ignored.
                if (Directory.Exists(strOutputFilePath))
                {
                    Process.Start(@"explorer.exe", strOutputFilePath);
                }
                try
                {
                    Process.Start(GetLaunchTarget(txtEMCFilePath.Text.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught inside ends the run with its message and the usual
                // reset.
                MessageBox.Show(ex.Message);
                CleanUp();
            }
        }
        /// <summary>
        /// Worker-thread run for option 1: creates a Unicode PST at the destination, mirrors each
        /// source file's folder path as PST subfolders under a folder named after the source
        /// folder, and passes that folder to ReadFolderStructure. Files are not wrapped one by one,
        /// so any exception stops the whole run, disposes the PST and shows the message.
        /// </summary>
        void ConvertMultiplePSTtoPST()
        {
            Aspose.Email.Outlook.Pst.PersonalStorage pst = null;
            try
            {
                pst = PersonalStorage.Create(txtEMCFilePath.Text.Trim(), Aspose.Email.Outlook.Pst.FileFormatVersion.Unicode);
                // The display name comes from the save dialog's FileName, which holds the stamped
                // default name unless a file was picked there, not from the destination text box.
                pst.Store.ChangeDisplayName(sfdMainControl.FileName);
                // Here nsourceLength is the full length of the source folder, so relative paths
                // start below it, unlike in the NSF run.
                int nsourceLength = strSourceDirectory.Length;
                int intCount;
                for (intCount = 0; intCount < srcMboxFiles.Count; intCount++)
                {
                    if (blAbort == true)
                    {
                        break;
                    }
                    if (blDemo == true)
                    {
                        if (intCount >= 25)
                        {
                            break;
                        }
                    }
                    Aspose.Email.Outlook.Pst.FolderInfo fi = null;
                    string strFolderName = string.Empty;
                    // The top folder is named after the last segment of the source folder, so
                    // C:\in gives "in"; a source path with no backslash uses a fixed folder name
                    // instead.
                    int NIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                    if (NIndex != -1)
                    {
                        strFolderName = strSourceDirectory.ToString().Substring(NIndex + 1);
                        // This runs again for every file: the folder made for the first file is
                        // reused. When creating the named folder throws, the top of the personal
                        // folders is used instead.
                        try
                        {
                            fi = pst.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.TopOfPersonalFolder).GetSubFolder(strFolderName)
                                ?? pst.CreatePredefinedFolder(strFolderName, Aspose.Email.Outlook.Pst.StandardIpmFolder.TopOfPersonalFolder);
                        }
                        catch
                        {
                            fi = pst.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.TopOfPersonalFolder);
                        }
                    }
                    else
                    {
                        fi = pst.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.TopOfPersonalFolder).GetSubFolder("Lotus_" + "Outlook_PST")
                            ?? pst.CreatePredefinedFolder("Lotus_" + "Outlook_PST", Aspose.Email.Outlook.Pst.StandardIpmFolder.TopOfPersonalFolder);
                    }

                    // Example: source C:\in and file C:\in\x\y\b.eml give "x\y\b.eml"; the loop
                    // below finds or adds "x", then "y" under the "in" folder, stops when only
                    // "b.eml" is left, and fi ends at in\x\y. A file directly in C:\in keeps fi at
                    // "in".
                    string SubFolder = srcMboxFiles[intCount].ToString().Substring(nsourceLength + 1);
                    NIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                    // The subfolder walk only runs when the source path has a backslash; otherwise
                    // every file goes into the fixed folder.
                    if (NIndex != -1)
                    {
                        int nIndexVal = srcMboxFiles[intCount].ToString().LastIndexOf('\\');
                        if (nIndexVal != -1)
                        {
                            string strFolderFullPath = srcMboxFiles[intCount].ToString().Substring(nIndexVal + 1);
                            strFileStatus = strFolderFullPath;
                        }
                        while (true)
                        {
                            NIndex = SubFolder.IndexOf('\\');
                            if (NIndex == -1)
                            {
                                break;
                            }
                            string strWords = SubFolder.Substring(0, NIndex);
                            // An existing subfolder is reused, so files from the same source
                            // folder share one PST folder.
                            Aspose.Email.Outlook.Pst.FolderInfo tmpfi = fi.GetSubFolder(strWords);
                            if (tmpfi == null)
                                fi = fi.AddSubFolder(strWords);
                            else
                                fi = tmpfi;
                            SubFolder = SubFolder.Remove(0, NIndex + 1);
                        }
                    }
                    // ReadFolderStructure gets the file index, the literal 0, the PST folder, an
                    // empty string, the full path and an empty relative folder.
                    ReadFolderStructure(intCount,0, fi, "", srcMboxFiles[intCount].ToString(), "");
                }
                //Close the PST File.
                pst.Dispose();

                // The PST is disposed before the shell is asked to open it, so the file is closed
                // when another program reads it.
                string strMsg;

                if (blAbort == false)
                    strMsg = "Conversion Process Complete.";
                else
                    strMsg = "Conversion Process Aborted.";

                strMsg += "\n \n \n Directory Location:" + txtEMCFilePath.Text.Trim();

                string strOutputFilePath = string.Empty;
                int sourcelength = txtEMCFilePath.Text.LastIndexOf('\\');
                if (sourcelength != -1)
                {
                    strOutputFilePath = txtEMCFilePath.Text.Remove(sourcelength + 1);
                }

                CleanUp();
                TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                if (blDemo == true)
                {
                    strMsg = "This is a DEMO Version";
                    TopMostMessageBox.Show(strMsg, strMessageBoxCaption);
                }


                if (Directory.Exists(strOutputFilePath))
                {
                    Process.Start(@"explorer.exe", strOutputFilePath);
                }

                try
                {
                    Process.Start(GetLaunchTarget(txtEMCFilePath.Text.Trim()));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // The PST is disposed on failure as well, so a partly written file is released.
                if (pst != null) pst.Dispose();
                MessageBox.Show(ex.Message);
                CleanUp();
            }
        }
        #endregion
    }
}
