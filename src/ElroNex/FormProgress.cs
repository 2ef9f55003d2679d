/*
 * Runs one hex-file download on a worker thread and reports it on this page. The file path comes
 * from CConfig, where the operation page stores it. The boot loader calls SetProgress as it works,
 * and both that callback and the final ShowResult are posted to the UI thread with BeginInvoke,
 * because the controls may only be touched there. Back returns to the operation page and is
 * blocked until the result arrives.
 */
using RenvaTix;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// Downloads the hex file chosen on the operation page to the device and shows the progress
    /// and the result.
    /// </summary>
    public class FormProgress : Form
    {
        private FormMain m_obMainForm = null;
        private CCom m_obCCom = null;

        private IContainer components = null;
        private GroupBox groupBox1;
        private Label labelFile;
        private ProgressBar progressBar1;
        private Label labelResult;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonClose;

        public FormProgress(FormMain obMainForm, CCom obCCom)
        {
            InitializeComponent();
            this.m_obMainForm = obMainForm;
            this.m_obCCom = obCCom;
            if (this.Height > this.m_obMainForm.PannelHeight)
            {
                this.Height = this.m_obMainForm.PannelHeight;
            }
        }

        /// <summary>
        /// Starts the download once the handle exists, so the worker thread can BeginInvoke.
        /// Back stays disabled until the result is shown.
        /// </summary>
        private void FormProgress_Load(object sender, EventArgs e)
        {
            string strFile = CConfig.GetDownloadPath();
            this.labelFile.Text = strFile;
            this.labelResult.Text = CInfoStringName.GetInfoString("MultiPort_DownLoading_Info");
            this.buttonBack.Enabled = false;
            Thread thread = new Thread(delegate()
            {
                int nRet = this.m_obCCom.m_ObBootLoader.DownloadHexFile(strFile, this.SetProgress);
                this.BeginInvoke(new Action<int>(this.ShowResult), nRet);
            });
            // A background thread does not keep the process alive, so closing the application
            // during a download does not wait for it.
            thread.IsBackground = true;
            thread.Start();
        }

        private void SetProgress(int iPercent)
        {
            // The progress bar keeps its default 0 to 100 range, so the percent is used as the
            // value directly; for example, 40 fills two fifths of the bar.
            this.BeginInvoke(new Action<int>(delegate(int i) { this.progressBar1.Value = i; }), iPercent);
        }

        private void ShowResult(int nRet)
        {
            // A zero code shows only its own message; any other code gets the download-failed text
            // in front of its message.
            if (nRet == 0)
            {
                this.labelResult.Text = CInfoStringName.GetInfoString(CResult.GetInfoStringName(nRet));
            }
            else
            {
                this.labelResult.Text = CInfoStringName.GetInfoString("ISP_Download_Failed_Info") + CInfoStringName.GetInfoString(CResult.GetInfoStringName(nRet));
            }
            this.buttonBack.Enabled = true;
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.OPERATION);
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
            this.labelFile = new Label();
            this.progressBar1 = new ProgressBar();
            this.labelResult = new Label();
            this.buttonBack = new Button();
            this.buttonNext = new Button();
            this.buttonClose = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelFile);
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Controls.Add(this.labelResult);
            this.groupBox1.Location = new Point(18, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(800, 180);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = CInfoStringName.GetInfoString("Operation_Download_Info");
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new Point(28, 40);
            this.labelFile.Name = "labelFile";
            this.labelFile.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new Point(28, 80);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(744, 30);
            this.progressBar1.TabIndex = 1;
            // 
            // labelResult
            // 
            this.labelResult.AutoSize = true;
            this.labelResult.Location = new Point(28, 130);
            this.labelResult.Name = "labelResult";
            this.labelResult.TabIndex = 2;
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
            this.buttonNext.Enabled = false;
            this.buttonNext.Location = new Point(570, 566);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(112, 34);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = CInfoStringName.GetInfoString("Page_Next_Info");
            this.buttonNext.UseVisualStyleBackColor = true;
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
            // FormProgress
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
            this.Name = "FormProgress";
            this.Text = "FormProgress";
            this.Load += new EventHandler(this.FormProgress_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
