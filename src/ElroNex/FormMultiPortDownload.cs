/*
 * Lists the serial ports from CComManager as check-box rows and downloads a chosen hex file to
 * each checked port that opened. InitCom builds the rows and opens the ports. DownloadToDevice
 * starts one background thread per checked, open port to connect its boot loader and run the
 * download. Progress and failures are posted back to the list view on the UI thread. The row order
 * must match the order of m_lsCCom, because rows are found by position. The file path is read from
 * CConfig and written back whenever a new file is picked.
 */
using RenvaTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElroNex
{
    public class FormMultiPortDownload : Form
    {
        /// <summary>
        /// Owning window, used by Cancel to switch pages.
        /// </summary>
        private FormMain m_obMainForm = null;
        /// <summary>
        /// Entry i corresponds to row i of listViewMain.
        /// </summary>
        private List<CCom> m_lsCCom = null;

        private IContainer components = null;
        private Button buttonCancel;
        private GroupBox groupBox1;
        private Button buttonFileOpen;
        private TextBox textBoxFile;
        private Label label1;
        private ListView listViewMain;
        private Button buttonOK;
        private ColumnHeader columnHeaderNo;
        private ColumnHeader columnHeaderPort;
        private ColumnHeader columnHeaderBaudRate;
        private ColumnHeader columnHeaderProgress;
        private ColumnHeader columnHeaderStatus;
        private Button buttonRefresh;
        private CheckBox checkBox1;

        /// <summary>
        /// Runs no Init, so m_lsCCom stays null and no rows are listed.
        /// </summary>
        public FormMultiPortDownload()
        {
            InitializeComponent();
        }

        public FormMultiPortDownload(FormMain obMainForm)
        {
            InitializeComponent();
            this.m_obMainForm = obMainForm;
            this.Init();
        }

        private void Init()
        {
            InitCom(false);
            this.textBoxFile.Text = CConfig.GetDownloadPath();
        }

        /// <summary>
        /// Fetches a new port list only when none exists yet or a refresh is asked for, then
        /// rebuilds every row. A row whose port opens gets only four sub-items: number, name, empty
        /// baud rate and "0%". Only a failed open adds a fifth, Status.
        /// </summary>
        private void InitCom(bool bRefreshCom)
        {
            if ((this.m_lsCCom == null) || bRefreshCom)
            {
                // The rows' own ports are released first, or the new listing can't open them.
                this.m_lsCCom?.ForEach(c => c.Close());
                this.m_lsCCom = CComManager.getCom(CConfig.GetMaxPortNums());
            }
            // Every port is closed so that Open below starts from a known state.
            foreach (CCom com in this.m_lsCCom)
            {
                if (com.IsOpen())
                {
                    com.Close();
                }
            }
            this.listViewMain.BeginUpdate();
            this.listViewMain.Items.Clear();
            int index = 1;
            foreach (CCom com in this.m_lsCCom)
            {
                ListViewItem itm = new ListViewItem();
                itm.SubItems.Add(com.m_StrPortName);
                itm.SubItems.Add("");
                itm.SubItems.Add("0%");
                if (com.Open() != 0)
                {
                    itm.SubItems.Add("Open COM failed");
                }
                // Sub-item 0 is the item's own text, the 1-based row number, so the third port
                // shows "3".
                itm.SubItems[0].Text = index.ToString();
                index++;
                this.listViewMain.Items.Add(itm);
            }
            this.listViewMain.EndUpdate();
        }

        /// <summary>
        /// Called from worker threads. It finds the row by name, so nPortNum 5 matches "COM5". The
        /// new percentage is then queued onto the UI thread.
        /// </summary>
        public void GetOperationInfo(int nPortNum, int iPercent)
        {
            int i;
            for (i = 0; i < this.m_lsCCom.Count; i++)
            {
                if (this.m_lsCCom.ElementAt(i).m_StrPortName == ("COM" + nPortNum.ToString()))
                {
                    break;
                }
            }
            Action<int> action = delegate(int j)
            {
                this.listViewMain.Items[i].SubItems[3].Text = j.ToString() + "%";
            };
            // BeginInvoke needs a window handle, so this spins until the form has one.
            while (!this.IsHandleCreated) { }
            this.listViewMain.BeginInvoke(action, iPercent);
        }

        public void OpenDownloadFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = CConfig.GetDownloadPath();
            openFileDialog.Filter = "hex File|*.hex";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.FilterIndex = 1;
            // The text box and the saved path change only when the user confirms a file.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = openFileDialog.FileName;
                this.textBoxFile.Text = fileName;
                CConfig.SetDownloadPath(fileName, true);
            }
            openFileDialog.Dispose();
        }

        private void DownloadToDevice(string strDownPathFile)
        {
            int index = 0;
            foreach (CCom com in this.m_lsCCom)
            {
                // The index advances before the skip test, so rows and ports stay in step.
                ListViewItem itm = this.listViewMain.Items[index++];
                if (!itm.Checked || !com.IsOpen())
                {
                    continue;
                }
                // Each checked port that opened connects and downloads on its own thread.
                System.Threading.Thread thread = new System.Threading.Thread(delegate()
                {
                    // "COM12" becomes 12 once the first three characters are dropped.
                    int nPortNum = Convert.ToInt32(com.m_StrPortName.Substring(3));
                    int nRet = com.m_ObBootLoader.Connect();
                    if (nRet == 0)
                    {
                        // The download runs only after Connect returns 0. A nonzero result from
                        // either step ends up in Status.
                        nRet = com.m_ObBootLoader.DownloadHexFile(strDownPathFile, p => this.GetOperationInfo(nPortNum, p));
                    }
                    if (nRet != 0)
                    {
                        // A worker thread can't touch the list view directly, so the update is
                        // queued on the UI thread.
                        this.listViewMain.BeginInvoke(new Action(delegate()
                        {
                            // A row that opened has no Status sub-item yet.
                            if (itm.SubItems.Count < 5)
                            {
                                itm.SubItems.Add("");
                            }
                            // Joins the generic failure text with the text looked up for the
                            // result code.
                            itm.SubItems[4].Text = CInfoStringName.GetInfoString("ISP_Download_Failed_Info") + CInfoStringName.GetInfoString(CResult.GetInfoStringName(nRet));
                        }));
                    }
                });
                // A background thread does not keep the process alive after the form's application
                // exits.
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void FormMultiPortDownload_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (CCom com in this.m_lsCCom)
            {
                if (com.IsOpen())
                {
                    com.Close();
                }
            }
        }

        private void buttonFileOpen_Click(object sender, EventArgs e)
        {
            this.OpenDownloadFileDialog();
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            this.InitCom(true);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DownloadToDevice(this.textBoxFile.Text);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closing this page releases its ports; the connection page connects again.
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.CONNECTION);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order here defines sub-item indices 0 to 4, which the code above writes by
        /// number. The file box is disabled, so its path changes only through the dialog or the
        /// saved configuration.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new Button();
            this.groupBox1 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.buttonFileOpen = new Button();
            this.textBoxFile = new TextBox();
            this.label1 = new Label();
            this.listViewMain = new ListView();
            this.columnHeaderNo = new ColumnHeader();
            this.columnHeaderPort = new ColumnHeader();
            this.columnHeaderBaudRate = new ColumnHeader();
            this.columnHeaderProgress = new ColumnHeader();
            this.columnHeaderStatus = new ColumnHeader();
            this.buttonOK = new Button();
            this.buttonRefresh = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(692, 566);
            this.buttonCancel.Margin = new Padding(4, 4, 4, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(112, 34);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.buttonFileOpen);
            this.groupBox1.Controls.Add(this.textBoxFile);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(18, 424);
            this.groupBox1.Margin = new Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(4, 4, 4, 4);
            this.groupBox1.Size = new Size(802, 106);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(32, 69);
            this.checkBox1.Margin = new Padding(4, 4, 4, 4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(102, 22);
            this.checkBox1.TabIndex = 4;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // buttonFileOpen
            // 
            this.buttonFileOpen.Location = new Point(674, 18);
            this.buttonFileOpen.Margin = new Padding(4, 4, 4, 4);
            this.buttonFileOpen.Name = "buttonFileOpen";
            this.buttonFileOpen.Size = new Size(112, 34);
            this.buttonFileOpen.TabIndex = 3;
            this.buttonFileOpen.Text = "Open";
            this.buttonFileOpen.UseVisualStyleBackColor = true;
            this.buttonFileOpen.Click += new EventHandler(this.buttonFileOpen_Click);
            // 
            // textBoxFile
            // 
            this.textBoxFile.Enabled = false;
            this.textBoxFile.Location = new Point(162, 21);
            this.textBoxFile.Margin = new Padding(4, 4, 4, 4);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new Size(500, 29);
            this.textBoxFile.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(28, 26);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(109, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "Download File";
            // 
            // listViewMain
            // 
            this.listViewMain.CheckBoxes = true;
            this.listViewMain.Columns.AddRange(new ColumnHeader[] {
            this.columnHeaderNo,
            this.columnHeaderPort,
            this.columnHeaderBaudRate,
            this.columnHeaderProgress,
            this.columnHeaderStatus});
            this.listViewMain.GridLines = true;
            this.listViewMain.HideSelection = false;
            this.listViewMain.Location = new Point(18, 18);
            this.listViewMain.Margin = new Padding(4, 4, 4, 4);
            this.listViewMain.Name = "listViewMain";
            this.listViewMain.Size = new Size(800, 396);
            this.listViewMain.TabIndex = 0;
            this.listViewMain.UseCompatibleStateImageBehavior = false;
            this.listViewMain.View = View.Details;
            // 
            // columnHeaderNo
            // 
            this.columnHeaderNo.Text = "No.";
            this.columnHeaderNo.Width = 48;
            // 
            // columnHeaderPort
            // 
            this.columnHeaderPort.Text = "Port";
            // 
            // columnHeaderBaudRate
            // 
            this.columnHeaderBaudRate.Text = "Baud Rate";
            this.columnHeaderBaudRate.Width = 78;
            // 
            // columnHeaderProgress
            // 
            this.columnHeaderProgress.Text = "Progress";
            this.columnHeaderProgress.Width = 105;
            // 
            // columnHeaderStatus
            // 
            this.columnHeaderStatus.Text = "Status";
            this.columnHeaderStatus.Width = 231;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new Point(570, 566);
            this.buttonOK.Margin = new Padding(4, 4, 4, 4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(112, 34);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new Point(448, 566);
            this.buttonRefresh.Margin = new Padding(4, 4, 4, 4);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size(112, 34);
            this.buttonRefresh.TabIndex = 21;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            // 
            // FormMultiPortDownload
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(831, 618);
            this.ControlBox = false;
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.listViewMain);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMultiPortDownload";
            this.Text = "FormFlashStatus";
            this.FormClosing += new FormClosingEventHandler(this.FormMultiPortDownload_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
