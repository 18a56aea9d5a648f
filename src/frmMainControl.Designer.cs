using System.Drawing;
using System.Windows.Forms;

namespace QuadeRio
{
    public partial class frmMainControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picHeader = new PictureBox();
            this.lblTitle = new Label();
            this.picLogo = new PictureBox();
            this.lblSourcePath = new Label();
            this.rdoSourceFolder = new RadioButton();
            this.txtSourcePath = new TextBox();
            this.btnBrowseSource = new Button();
            this.lblDestinationPath = new Label();
            this.txtEMCFilePath = new TextBox();
            this.btnBrowseDestination = new Button();
            this.grpOptions = new GroupBox();
            this.lblMessageType = new Label();
            this.cboMayiMessageType = new ComboBox();
            this.lblConvertOption = new Label();
            this.cboConvertOption = new ComboBox();
            this.dgvSourceFiles = new DataGridView();
            this.lblCurrentFolder = new Label();
            this.lblCurrentMessage = new Label();
            this.ProcessBar = new ProgressBar();
            this.lblStatus = new Label();
            this.picDemoInfo = new PictureBox();
            this.cmdOK = new Button();
            this.btnCancel = new Button();
            this.fbdMainControl = new FolderBrowserDialog();
            this.sfdMainControl = new SaveFileDialog();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();

            this.picHeader.BackColor = Color.White;
            this.picHeader.SetBounds(0, 0, 640, 56);
            this.lblTitle.BackColor = Color.White;
            this.lblTitle.Font = new Font(this.Font.FontFamily, 14F, FontStyle.Bold);
            this.lblTitle.Text = "E-mail Conversion Wizard";
            this.lblTitle.SetBounds(16, 14, 400, 28);
            this.picLogo.BackColor = Color.White;
            this.picLogo.SetBounds(576, 4, 48, 48);

            this.lblSourcePath.Text = "Source folder:";
            this.lblSourcePath.SetBounds(16, 72, 110, 20);
            this.rdoSourceFolder.Text = "Folder";
            this.rdoSourceFolder.Checked = true;
            this.rdoSourceFolder.SetBounds(130, 70, 70, 22);
            this.txtSourcePath.SetBounds(204, 70, 320, 22);
            this.btnBrowseSource.Text = "Browse...";
            this.btnBrowseSource.SetBounds(532, 68, 92, 26);

            this.lblDestinationPath.Text = "Destination:";
            this.lblDestinationPath.SetBounds(16, 106, 110, 20);
            this.txtEMCFilePath.SetBounds(130, 104, 394, 22);
            this.btnBrowseDestination.Text = "Browse...";
            this.btnBrowseDestination.SetBounds(532, 102, 92, 26);

            this.grpOptions.Text = "Options";
            this.grpOptions.SetBounds(16, 138, 608, 60);
            this.lblMessageType.Text = "Message type:";
            this.lblMessageType.SetBounds(12, 26, 100, 20);
            this.cboMayiMessageType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboMayiMessageType.Items.Add("EML");
            this.cboMayiMessageType.SetBounds(114, 22, 140, 24);
            this.lblConvertOption.Text = "Convert to:";
            this.lblConvertOption.SetBounds(300, 26, 90, 20);
            this.cboConvertOption.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboConvertOption.Items.AddRange(new object[] { "Lotus Notes (NSF)", "Outlook (PST)", "MSG", "EML", "eM Client (EML)", "HTML", "MBOX", "PDF", "MHTML", "TIFF", "DOC", "RTF" });
            this.cboConvertOption.SetBounds(392, 22, 200, 24);
            this.grpOptions.Controls.AddRange(new Control[] { this.lblMessageType, this.cboMayiMessageType, this.lblConvertOption, this.cboConvertOption });

            this.dgvSourceFiles.AllowUserToAddRows = false;
            this.dgvSourceFiles.ReadOnly = true;
            this.dgvSourceFiles.RowHeadersVisible = false;
            this.dgvSourceFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvSourceFiles.Columns.Add("colFile", "File");
            this.dgvSourceFiles.SetBounds(16, 208, 608, 180);

            this.lblCurrentFolder.SetBounds(16, 396, 608, 20);
            this.lblCurrentMessage.SetBounds(16, 418, 608, 20);
            this.ProcessBar.SetBounds(16, 442, 608, 20);
            this.lblStatus.SetBounds(16, 468, 400, 20);

            this.picDemoInfo.BorderStyle = BorderStyle.FixedSingle;
            this.picDemoInfo.Cursor = Cursors.Hand;
            this.picDemoInfo.SetBounds(16, 496, 200, 30);
            this.cmdOK.Text = "Convert";
            this.cmdOK.SetBounds(432, 498, 92, 28);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.SetBounds(532, 498, 92, 28);

            this.ClientSize = new Size(640, 540);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Controls.AddRange(new Control[] { this.lblTitle, this.picLogo, this.picHeader, this.lblSourcePath, this.rdoSourceFolder, this.txtSourcePath, this.btnBrowseSource, this.lblDestinationPath, this.txtEMCFilePath, this.btnBrowseDestination, this.grpOptions, this.dgvSourceFiles, this.lblCurrentFolder, this.lblCurrentMessage, this.ProcessBar, this.lblStatus, this.picDemoInfo, this.cmdOK, this.btnCancel });
            this.Load += new System.EventHandler(this.frmMainControl_Load);
            this.btnBrowseSource.Click += new System.EventHandler(this.btnBrowseSource_Click);
            this.btnBrowseDestination.Click += new System.EventHandler(this.btnBrowseDestination_Click);
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            this.picDemoInfo.Click += new System.EventHandler(this.cmdOK_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.grpOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
