/*
 * Hosts the main window of a tool that talks to devices over serial ports, and checks online for a
 * newer version of itself. The constructor creates a missing config file, applies the saved or
 * system language and embeds the connection page in panel1; later pages replace it through
 * SetChildForm and reach the port chosen through SetSelectedCom. Once the window is shown, a
 * background thread downloads two resource XML files, compares their version entry with
 * FAP_APPVERSION and can download the newer package behind a progress dialog. Closing the window
 * deletes those downloaded files and ends the whole process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using RenvaTix;

/// <summary>
/// 升级代码 
/// </summary>

namespace ElroNex
{
    //主窗口
    public partial class FormMain : Form
    {
        private const int WM_SYSCOMMAND = 0x112;//点击菜单

        /// <summary>
        /// With MF_BYPOSITION, RemoveMenu reads its second argument as a zero-based index into the
        /// system menu rather than as a command ID.
        /// </summary>
        private const int MF_STRING = 0x0;
        private const int MF_SEPARATOR = 0x800;
        private const int MF_BYPOSITION = 0x400;

        private const int SYSMENU_ABOUT_ID = 0x1;//点击菜单ID

        /// <summary>
        /// Compared against the value packed by VersionString2Int from the online Version entry;
        /// only a strictly greater value offers the update.
        /// </summary>
        private const int FAP_APPVERSION = 0x020007;
 
        /// <summary>
        /// Modal progress dialog reused by every
        /// ShowProgressBar1/SetProgressStep1/CloseProgressBar1 call, and fed by m_URLDownload
        /// callbacks.
        /// </summary>
        private ProgressBarForm frm_Progress1;   

        /// <summary>
        /// Starts as NONE, the enum's default value, so the first SetChildForm call has nothing to
        /// close.
        /// </summary>
        private ChildFormType m_ChildFormType; //当前子窗口类型
        /// <summary>
        /// The page currently embedded in panel1; SetChildForm closes it before creating the next
        /// one.
        /// </summary>
        private Form m_obChildForm;            //当前子窗口      
        private List<CCom> m_lsCCom;           //保存当前本机串口
        /// <summary>
        /// Handed to each serial-port page when it is created; it stays null until SetSelectedCom
        /// is called.
        /// </summary>
        private CCom m_obSelectedCCom;         //当前选中串口

        /// <summary>
        /// 自己的顶部菜单
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="bRevert"></param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", EntryPoint = "AppendMenu", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", EntryPoint = "InsertMenu", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InsertMenu(IntPtr hMenu, int uPostion, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", EntryPoint = "RemoveMenu", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool RemoveMenu(IntPtr hMenu, int uPostion, int uFlags);

        /// <summary>
        /// Set to true in the constructor; only code in the same assembly can change it.
        /// </summary>
        public bool firstOpenFlag { get; internal set; }

        /// <summary>
        /// Height of panel1 as read in the constructor, after the window may already have been
        /// shrunk to fit the screen.
        /// </summary>
        public int PannelHeight { get; private set; }
       
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Passing false returns the window's own system menu for editing instead of restoring
            // the default one.
            IntPtr hMenu = GetSystemMenu(this.Handle, false);

            // Each removal shifts later items up one place, so these three calls take out the
            // items that stood at positions 0, 2 and 4 of the original menu.
            RemoveMenu(hMenu, 0, MF_BYPOSITION);
            RemoveMenu(hMenu, 1, MF_BYPOSITION);   
            RemoveMenu(hMenu, 2, MF_BYPOSITION);
            AppendMenu(hMenu, MF_SEPARATOR, 0, string.Empty);
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        // OnShown runs once, after the main window first appears: the update check starts then.
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Runs the update check on its own thread so network access and message boxes do not
            // freeze the window.
            Thread obUpdateThread = new Thread(new ThreadStart(ISPToolOnlineDownload_ThreadForRun));
            // The new thread would otherwise start with the default UI culture, and resource
            // strings it looks up could come out in a different language from the window.
            obUpdateThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // As a background thread it cannot keep the process alive once the window closes.
            obUpdateThread.IsBackground = true;
            // The apartment state can only be set before Start; the thread shows message boxes.
            obUpdateThread.SetApartmentState(ApartmentState.STA);
            obUpdateThread.Start();
        }

        private delegate void dShowForm();

        /// <summary>
        /// Downloader for both the resource XML files and the tool package; its progress and
        /// information callbacks go to the progress dialog.
        /// </summary>
        URLDownload m_URLDownload = new URLDownload();

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            // Stores the process working directory in strCurrentDir and builds the config path
            // from it, so a shortcut with another start folder changes where config.xml is looked
            // for.
            ShareParameter.ConfigFilePath = (ShareParameter.strCurrentDir = System.Environment.CurrentDirectory) + @"\" + "config.xml";

            if (!File.Exists(ShareParameter.ConfigFilePath))
            {
               OperateXML.CreateXMLFile();
               OperateXML.AddEXTFlashInfo();
            }

            // Caps the window at the primary screen's working area; the width grows by 12 pixels
            // when it is shrunk.
            int screenHeight = Screen.PrimaryScreen.WorkingArea.Height; //屏幕工作区的高度

            if (this.Height > screenHeight)
            {
                this.Height = screenHeight;
                this.Width += 12;
            }

            PannelHeight = panel1.Height;
            firstOpenFlag = true; //当前操作的是第一次

            // Init must run after InitializeComponent because it sets the title and embeds the
            // first page in panel1.
            Init();

            frm_Progress1 = new ProgressBarForm();

            //初始化委托
            m_URLDownload.SetShowProgressPersentEvent(null);
            // Clearing each event with null before setting the handler leaves exactly one handler
            // registered.
            m_URLDownload.SetShowProgressPersentEvent(new URLDownload.ShowProgressPersentDelegate(SetProgressStep1));
            m_URLDownload.SetShowProgressInformationEvent(null);
            m_URLDownload.SetShowProgressInformationEvent(new URLDownload.ShowProgressInformationDelegate(SetProgressBarInfo1));
        }

        private void ShowForm1()
        {
            if (this.InvokeRequired)
            {
                // Called from a worker thread, this posts the call back to the UI thread and
                // returns at once, so the modal loop of ShowDialog runs on the UI thread.
                this.BeginInvoke(new dShowForm(ShowForm1));
                return;
            }
            frm_Progress1.ShowDialog(this);
        }

        private void ShowProgressBar1(int mode)
        {
            // The short-lived thread only posts ShowForm1 to the UI thread, so this method returns
            // while the dialog is still opening.
            new System.Threading.Thread(new ThreadStart(ShowForm1)).Start();
            // Mode 0 is used when the package size is unknown (0); any other mode starts the bar
            // at 0 of 100.
            if (mode == 0)   //全部进度条
            {
                frm_Progress1.SetAllProgress();
            }
            else   //部分进度条
            {
                frm_Progress1.SetProgress(100, 0);
            }
            // The 10 ms pause gives the UI thread a moment to open the dialog before more progress
            // calls arrive.
            Thread.Sleep(10);
        }

        /// <summary>
        /// Registered as the URLDownload progress callback, so it runs on whatever thread performs
        /// the download.
        /// </summary>
        private void SetProgressStep1(int maxNo, int currentNo)
        {
            frm_Progress1.SetProgress(maxNo, currentNo);
            Thread.Sleep(10);
        }


        private void SetProgressBarInfo1(string info)
        {
            frm_Progress1.SetOprationInfo(info);
        }

        private void CloseProgressBar1()
        {
            frm_Progress1.CloseBar();
            Thread.Sleep(10);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Without the config file the process ends at once through Environment.Exit, so no
            // page is ever shown.
            if (!CConfig.hasFile())
            {
                MessageBox.Show("No configuration file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(0);
            }
            //加载语言
            string strLanguage = CConfig.GetLanguage();

            // A null or empty saved language falls back to the culture name of the current thread,
            // such as "zh-CN" or "en-GB".
            if (String.IsNullOrEmpty(strLanguage))
            {
                strLanguage = Thread.CurrentThread.CurrentCulture.Name;
            }
            SetLanguage(strLanguage);

            // Every start opens the connection page first; other pages are reached by later
            // SetChildForm calls.
            SetChildForm(ChildFormType.CONNECTION);
       }
        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="strLanguage"></param>
        /// <returns></returns>
        public bool SetLanguage(string strLanguage)
        {
            // The code is lower-cased so "EN-GB" matches the "en-" test too; only two UI languages
            // exist.
            strLanguage = strLanguage.ToLower();
            
            // For example "zh-TW" maps to "zh-CN", "en-AU" to "en-US", and "fr-FR" or a bare "en"
            // falls through to "en-US".
            if (strLanguage.IndexOf("en-") != -1)
            {
                strLanguage = "en-US";
            }
            else if (strLanguage.IndexOf("zh-") != -1)
            {
                strLanguage = "zh-CN";
            }
            else
            {
                strLanguage = "en-US";
            }

            ShareParameter.Language = strLanguage;
            // Only the UI thread's UI culture changes; the update thread copies it when OnShown
            // creates that thread.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strLanguage); //页面语言设置
            // The title is taken from resources in that language, with the product version and a
            // closing parenthesis appended.
            this.Text = new System.ComponentModel.ComponentResourceManager(typeof(FormMain)).GetString("$this.Text") + Application.ProductVersion.ToString() + ")";

            // The normalized code, not the raw input, is written back to the config file.
            CConfig.SetLanguage(strLanguage, false); //将选中语言写道配置文件

            // Always returns true; any unrecognized input still ends in a valid language.
            return true;
        }
        /// <summary>
        /// 获取语言
        /// </summary>
        /// <returns></returns>
        public string GetLanguage()
        {
            return CConfig.GetLanguage();
        }
        /// <summary>
        /// 设置子窗口
        /// </summary>
        /// <param name="type"></param>
        public void SetChildForm(ChildFormType type)
        {
            // A page is closed only when the current type is not NONE, so after SetChildForm(NONE)
            // a page already left in panel1 stays open.
            if (m_ChildFormType != ChildFormType.NONE && m_obChildForm != null)
            {
                m_obChildForm.Close();
                m_obChildForm = null;
            }
            m_ChildFormType = type;
            // NONE just clears the current page and leaves panel1 empty.
            if (type == ChildFormType.NONE) return;

            switch (type)
            {
                case ChildFormType.CONNECTION:
                    m_obChildForm = new FormConnection(this);
                    break;
                case ChildFormType.FLASHSTATUS:
                    // Pages that talk to the device get the currently selected port, which may
                    // still be null.
                    m_obChildForm = new FormFlashStatus(this, m_obSelectedCCom);
                    break;
                case ChildFormType.DEVICEINFO:
                    m_obChildForm = new FormDeviceInfo(this, m_obSelectedCCom);
                    break;
                case ChildFormType.OPERATION:
                    m_obChildForm = new FormOperation(this, m_obSelectedCCom);
                    break;
                case ChildFormType.PROGRESS:
                    m_obChildForm = new FormProgress(this, m_obSelectedCCom);
                    break;
                case ChildFormType.USERSYSTEMDATA:
                    m_obChildForm = new FormUserSystemData(this, m_obSelectedCCom);
                    break;
                case ChildFormType.MULTIPORTDOWNLOAD:
                    m_obChildForm = new FormMultiPortDownload(this);
                    break;
                case ChildFormType.NONE:
                    return;
                default:
                    return;
            }
            if (m_obChildForm != null)
            {
                // A form must stop being top-level before it can be given a control as parent;
                // setting Parent first would throw.
                m_obChildForm.TopLevel = false;
                m_obChildForm.Parent = this.panel1;
                m_obChildForm.Show();
            }
        }
        /// <summary>
        /// 设置串口
        /// </summary>
        /// <param name="lsCCom"></param>
        public void SetComList(List<CCom> lsCCom)
        {
            m_lsCCom = lsCCom;
        }
        /// <summary>
        /// 设置选中串口
        /// </summary>
        /// <param name="obCCom"></param>
        public void SetSelectedCom(CCom obCCom)
        {
            m_obSelectedCCom = obCCom;
        }
        /// <summary>
        /// 关闭程序
        /// </summary>
        public void CloseForm()
        {
            // Closes the selected port only when it is open, then closing the window ends the
            // process through FormMain_FormClosing.
            if (m_obSelectedCCom != null && m_obSelectedCCom.IsOpen()) //关闭打开的串口
            {
                m_obSelectedCCom.Close();
            }
            this.Close();
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            //关闭FAP提示
            string FAPXMLDir = ShareParameter.strCurrentDir + "\\zh-CN\\";

            // The same two paths the update thread downloads to; they always lie in the zh-CN
            // subfolder whatever the current language.
            string strXMLFileVersion = FAPXMLDir + "ResourceXmlVersion.xml";
            string strXMLResourceFile = FAPXMLDir + "WeldefenDownloadResource.xml";
            //删除下载下来的配置文件
            if (File.Exists(strXMLFileVersion))
            {
                File.Delete(strXMLFileVersion);
            }
            if (File.Exists(strXMLResourceFile))
            {
                File.Delete(strXMLResourceFile);
            }
            CConfig.SetFAPMessageShow(true, true);
            // Ends the process outright, which also stops the background update thread even in the
            // middle of a download.
            Environment.Exit(0);
        }

        /// <summary>
        /// 工具在线升级
        /// </summary>
        private void ISPToolOnlineDownload_ThreadForRun()
        {
            // The downloaded XML files are kept in the zh-CN subfolder of the working directory,
            // whatever language is selected.
            string FAPXMLDir = ShareParameter.strCurrentDir + "\\zh-CN\\";

            string strXMLFileVersion = FAPXMLDir + "ResourceXmlVersion.xml";
            string strXMLResourceFile = FAPXMLDir + "WeldefenDownloadResource.xml";

            string errString = string.Empty;
            //下载资源版本文件和最新资源文件
            if (OnlineResourceXMLDownload(strXMLFileVersion, strXMLResourceFile, out errString) == false)
            {
                // Any download failure ends the check silently; the error text is not shown.
                return;
            }

            string isptoollatestversion = OperateXML.GetURLDownloadXMLElement(strXMLResourceFile, "WeldefenTool", "ISP Tool", "Version");
            
            // An unparsable Version entry turns into 0, which is never greater than the constant,
            // so no prompt appears.
            if (VersionString2Int(isptoollatestversion, System.Globalization.NumberStyles.HexNumber) 
                > FAP_APPVERSION)
            {
                //版本更新弹出提示框，手动点击下载
                if (System.Windows.Forms.MessageBox.Show(CInfoStringName.GetInfoString("ISP_New_Version_Info"),
                      CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                      System.Windows.Forms.MessageBoxButtons.OKCancel,
                      System.Windows.Forms.MessageBoxIcon.Information,
                      System.Windows.Forms.MessageBoxDefaultButton.Button1,
                      System.Windows.Forms.MessageBoxOptions.ServiceNotification) == DialogResult.Cancel)
                {
                    return;
                }

                FolderBrowserDialog openfolder = new FolderBrowserDialog();
                //打开文件夹选择
                if ((DialogResult)this.Invoke(new Func<DialogResult>(() => openfolder.ShowDialog(this))) != DialogResult.OK)
                {
                    return;
                }

                //下载到文件夹中
                bool downret = false;
                string downloadTempFile = string.Empty;
                // The package goes into the chosen folder; Download_ResumeBreakPoint reports the
                // file it actually wrote through downloadTempFile.
                string downloadFile = openfolder.SelectedPath + @"\";
                string strISPToolLatestURL = string.Empty;
                //中英文判断下载链接
                if (ShareParameter.Language.IndexOf("en-") != -1)
                {
                    // English users get the URLEN link, or the plain URL link when URLEN is
                    // missing or empty.
                    strISPToolLatestURL = OperateXML.GetURLDownloadXMLElement(strXMLResourceFile,
                                                          "WeldefenTool",
                                                          "ISP Tool",
                                                          "URLEN");
                    if (string.IsNullOrEmpty(strISPToolLatestURL))
                    {
                        strISPToolLatestURL = OperateXML.GetURLDownloadXMLElement(strXMLResourceFile,
                                                                        "WeldefenTool",
                                                                        "ISP Tool",
                                                                        "URL");
                    }
                }
                else
                {
                    strISPToolLatestURL = OperateXML.GetURLDownloadXMLElement(strXMLResourceFile,
                                                                      "WeldefenTool",
                                                                      "ISP Tool",
                                                                      "URL");
                }

                // The Size entry is converted with ShareParameter.StringToInt32; 0 selects the
                // full progress mode below.
                int downlength = ShareParameter.StringToInt32(OperateXML.GetURLDownloadXMLElement(strXMLResourceFile,
                                                                    "WeldefenTool",
                                                                    "ISP Tool",
                                                                    "Size"),10);
                // With no URL the method returns before the progress dialog is ever opened.
                if (strISPToolLatestURL == string.Empty)
                {
                    return;
                }
                if (downlength == 0)
                {
                    ShowProgressBar1(0);
                }
                else
                {
                    ShowProgressBar1(1);
                }
                SetProgressBarInfo1(CInfoStringName.GetInfoString("MultiPort_DownLoading_Info"));
                // The length from the Size entry is passed with the URL so the downloader can
                // resume or track progress against it.
                if ((downret = m_URLDownload.Download_ResumeBreakPoint(
                                                                        strISPToolLatestURL,
                                                                        downloadFile,
                                                                        downlength,
                                                                        out downloadTempFile)))
                {
                    System.Windows.Forms.MessageBox.Show(
                                                          CInfoStringName.GetInfoString("ISP_Download_Success_Info") + downloadTempFile,
                                                          CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                                                          System.Windows.Forms.MessageBoxButtons.OK,
                                                          System.Windows.Forms.MessageBoxIcon.Information,
                                                          System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                          System.Windows.Forms.MessageBoxOptions.ServiceNotification
                                                        );
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                                          CInfoStringName.GetInfoString("ISP_Download_Failed_Info") + downloadTempFile,
                                          CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                                          System.Windows.Forms.MessageBoxButtons.OK,
                                          System.Windows.Forms.MessageBoxIcon.Error,
                                          System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                          System.Windows.Forms.MessageBoxOptions.ServiceNotification
                                    );
                }
                // The progress dialog is closed whether the download succeeded or failed.
                CloseProgressBar1();
            }
        }

        /// <summary>
        /// 下载在线资源文件
        /// </summary>
        /// <returns></returns>
        private bool OnlineResourceXMLDownload(
          string XmlVersionFile, //xml文件版本，
          string XmlResourceFile,//xml文件资源文件，用于更新多端口配置下载更新等
          out string errorInfo
            )
        {
            // Server-side file names; the caller chooses the local paths.
            string FAPResourceXMLVerFileName = @"ResourceXmlVersion.xml";
            string FAPResourceXMLFileName = @"WeldefenDownloadResource.xml";

            int localXmlversion = 0;
            int latestXmlversion = 0;
            errorInfo = string.Empty;

            //首先下载相应的资源文件的版本号
            if (!m_URLDownload.Download_ResourceFile(FAPResourceXMLVerFileName,
                                          XmlVersionFile,
                                          out errorInfo))
            {
                return false;
            }

            //判断资源文件是否存在
            string versionstring = OperateXML.GetXMLVersion(XmlVersionFile);
            localXmlversion = VersionString2Int(versionstring, System.Globalization.NumberStyles.HexNumber);

            // Closing the window deletes both files, so after a normal exit the next start takes
            // this download branch.
            if (!File.Exists(XmlResourceFile))
            {
                //下载资源文件
                if (!m_URLDownload.Download_ResourceFile(FAPResourceXMLFileName,
                                              XmlResourceFile,
                                              out errorInfo))
                {
                    return false;
                }
            }
            else
            {
                //比较版本从而决定是否需要下载资源文件
                versionstring = OperateXML.GetXMLVersion(XmlResourceFile);
                latestXmlversion = VersionString2Int(versionstring, System.Globalization.NumberStyles.HexNumber);
                // Any difference in the packed versions triggers a new download, not only a newer
                // one; for example 0x010002 against 0x010001.
                if (localXmlversion != latestXmlversion)
                {
                    if (!m_URLDownload.Download_ResourceFile(FAPResourceXMLFileName,
                                                  XmlResourceFile,
                                                  out errorInfo))
                    {
                        return false;
                    }
                }
            }
            // True means both files exist locally; errorInfo stays empty unless a download failed.
            return true;
        }

        /// <summary>
        /// Packs "a.b.c" into one integer, one byte per part; with HexNumber "1.A.3" becomes (1
        /// &lt;&lt; 16) + (10 &lt;&lt; 8) + 3 = 0x010A03.
        /// </summary>
        private int VersionString2Int(string strVersion, NumberStyles style)
        {
            try
            {
                string subver = strVersion.Substring(0, strVersion.IndexOf("."));
                string tempver = strVersion.Substring(strVersion.IndexOf(".") + 1);
                string sub1ver = tempver.Substring(tempver.IndexOf(".") + 1);
                tempver = tempver.Substring(0, tempver.IndexOf("."));
                // Each part must fit a byte, 0 to FF in hex, or byte.Parse throws.
                byte[] temp = new byte[3];

                temp[0] = byte.Parse(subver, style);
                temp[1] = byte.Parse(tempver, style);
                temp[2] = byte.Parse(sub1ver, style);
                return (temp[0] << 16) + (temp[1] << 8) + (temp[2]);
            }
            catch
            {
                // A null string, fewer than two dots, or a part that is out of range or not a
                // number all end here and give 0.
                return 0;
            }
        }

        /// <summary>
        /// NONE is the first member, so it is the default value of any uninitialized ChildFormType
        /// field.
        /// </summary>
        public enum ChildFormType
        {
           NONE,           //无子窗口
           CONNECTION,     //连接界面
           FLASHSTATUS,    //Flash状态界面
           DEVICEINFO,     //设备信息界面
           OPERATION,      //操作界面
           PROGRESS,       //进度界面
           USERSYSTEMDATA, //用户系统选项字节界面
           MULTIPORTDOWNLOAD //多端口升级
        }
    }
}
