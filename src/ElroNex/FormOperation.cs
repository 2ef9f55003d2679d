/*
 * Lets the user pick the next job and, for a single-device download, the hex file to send. The
 * chosen file is kept in CConfig rather than in this form: the text box is filled from CConfig at
 * construction and written back to it after the file dialog, and the progress page reads it from
 * there. Next branches on whichever radio button is checked, and it closes the shared port first
 * only for the multi-port page.
 */
using RenvaTix;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// Chooses the job: download a hex file to the device, multi-port download, or user system data.
    /// </summary>
    public class FormOperation : Form
    {
        private FormMain m_obMainForm = null;
        private CCom m_obCCom = null;

        private IContainer components = null;
        private GroupBox groupBox1;
        private RadioButton radioButtonDownload;
        private RadioButton radioButtonMultiPort;
        private RadioButton radioButtonUserSystemData;
        private Label label1;
        private TextBox textBoxFile;
        private Button buttonFileOpen;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonClose;

        public FormOperation(FormMain obMainForm, CCom obCCom)
        {
            InitializeComponent();
            this.m_obMainForm = obMainForm;
            this.m_obCCom = obCCom;
            if (this.Height > this.m_obMainForm.PannelHeight)
            {
                this.Height = this.m_obMainForm.PannelHeight;
            }
            // The text box is disabled in the designer, so the path can only change through the
            // open dialog below.
            this.textBoxFile.Text = CConfig.GetDownloadPath();
            // The multi-port page lists and reports serial ports only.
            this.radioButtonMultiPort.Enabled = this.m_obCCom.m_StrPortName.StartsWith("COM");
        }

        private void buttonFileOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = CConfig.GetDownloadPath();
            openFileDialog.Filter = "hex File|*.hex";
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing does not change how relative paths resolve elsewhere.
            openFileDialog.RestoreDirectory = true;
            // On Cancel neither the text box nor the stored path changes, so a previous choice
            // survives.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxFile.Text = openFileDialog.FileName;
                // FormProgress reads the file to download back from the config.
                CConfig.SetDownloadPath(openFileDialog.FileName, true);
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.DEVICEINFO);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // The three radio buttons share one group box and Download starts checked, so the
            // final else is reached only when user system data is the choice.
            if (this.radioButtonDownload.Checked)
            {
                this.m_obMainForm.SetChildForm(FormMain.ChildFormType.PROGRESS);
            }
            else if (this.radioButtonMultiPort.Checked)
            {
                // The multi-port page opens every port itself, this one included.
                this.m_obCCom.Close();
                this.m_obMainForm.SetChildForm(FormMain.ChildFormType.MULTIPORTDOWNLOAD);
            }
            else
            {
                this.m_obMainForm.SetChildForm(FormMain.ChildFormType.USERSYSTEMDATA);
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.CloseForm();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.radioButtonDownload = new RadioButton();
            this.radioButtonMultiPort = new RadioButton();
            this.radioButtonUserSystemData = new RadioButton();
            this.label1 = new Label();
            this.textBoxFile = new TextBox();
            this.buttonFileOpen = new Button();
            this.buttonBack = new Button();
            this.buttonNext = new Button();
            this.buttonClose = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonDownload);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxFile);
            this.groupBox1.Controls.Add(this.buttonFileOpen);
            this.groupBox1.Controls.Add(this.radioButtonMultiPort);
            this.groupBox1.Controls.Add(this.radioButtonUserSystemData);
            this.groupBox1.Location = new Point(18, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(800, 230);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = CInfoStringName.GetInfoString("Operation_Title_Info");
            // 
            // radioButtonDownload
            // 
            this.radioButtonDownload.AutoSize = true;
            this.radioButtonDownload.Checked = true;
            this.radioButtonDownload.Location = new Point(28, 36);
            this.radioButtonDownload.Name = "radioButtonDownload";
            this.radioButtonDownload.TabIndex = 0;
            this.radioButtonDownload.TabStop = true;
            this.radioButtonDownload.Text = CInfoStringName.GetInfoString("Operation_Download_Info");
            this.radioButtonDownload.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(48, 76);
            this.label1.Name = "label1";
            this.label1.TabIndex = 1;
            this.label1.Text = CInfoStringName.GetInfoString("Operation_DownloadFile_Info");
            // 
            // textBoxFile
            // 
            this.textBoxFile.Enabled = false;
            this.textBoxFile.Location = new Point(180, 72);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new Size(480, 29);
            this.textBoxFile.TabIndex = 2;
            // 
            // buttonFileOpen
            // 
            this.buttonFileOpen.Location = new Point(674, 69);
            this.buttonFileOpen.Name = "buttonFileOpen";
            this.buttonFileOpen.Size = new Size(112, 34);
            this.buttonFileOpen.TabIndex = 3;
            this.buttonFileOpen.Text = CInfoStringName.GetInfoString("Page_Open_Info");
            this.buttonFileOpen.UseVisualStyleBackColor = true;
            this.buttonFileOpen.Click += new EventHandler(this.buttonFileOpen_Click);
            // 
            // radioButtonMultiPort
            // 
            this.radioButtonMultiPort.AutoSize = true;
            this.radioButtonMultiPort.Location = new Point(28, 130);
            this.radioButtonMultiPort.Name = "radioButtonMultiPort";
            this.radioButtonMultiPort.TabIndex = 4;
            this.radioButtonMultiPort.Text = CInfoStringName.GetInfoString("Operation_MultiPort_Info");
            this.radioButtonMultiPort.UseVisualStyleBackColor = true;
            // 
            // radioButtonUserSystemData
            // 
            this.radioButtonUserSystemData.AutoSize = true;
            this.radioButtonUserSystemData.Location = new Point(28, 175);
            this.radioButtonUserSystemData.Name = "radioButtonUserSystemData";
            this.radioButtonUserSystemData.TabIndex = 5;
            this.radioButtonUserSystemData.Text = CInfoStringName.GetInfoString("Operation_UserSystemData_Info");
            this.radioButtonUserSystemData.UseVisualStyleBackColor = true;
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new Point(448, 566);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(112, 34);
            this.buttonBack.TabIndex = 1;
            this.buttonBack.Text = CInfoStringName.GetInfoString("Page_Back_Info");
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new Point(570, 566);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(112, 34);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = CInfoStringName.GetInfoString("Page_Next_Info");
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new Point(692, 566);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(112, 34);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = CInfoStringName.GetInfoString("Page_Close_Info");
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // FormOperation
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(831, 618);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOperation";
            this.Text = "FormOperation";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
