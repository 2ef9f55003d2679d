/*
 * Lets the user pick one of four link types by index in comboBox_PortType (0 COM, 1 DFU, 2 and 3
 * I2C), fills that type's controls from CConfig, and on Next saves the settings, sets up and opens
 * a CCom, runs its boot-loader handshake, hands the link to FormMain and switches to the
 * flash-status child form. A low-priority background thread replaces m_lsCCom with a fresh
 * CComManager.getCom list every three seconds under RefreshMutex. The two-second timer copies that
 * list into the port-name combo through InitComPort. The DFU type suspends that thread and lists
 * ATBLLIB devices in a checkbox list view. The static m_autoEvent keeps a handshake and a language
 * switch from overlapping.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using RenvaTix;
using System.Diagnostics;
using ThreadState = System.Threading.ThreadState;

#endregion

namespace ElroNex
{
    /// <summary>
    /// Description of FormConnection.
    /// </summary>
    public partial class FormConnection : Form
    {
        /// <summary>
        /// Host form: it supplies the panel height and language, receives the port list and the
        /// connected link, and switches child forms. After the constructor reads its panel height,
        /// each later use is null-checked.
        /// </summary>
        private FormMain m_obMainForm;
        /// <summary>
        /// Current link list. The refresh thread replaces it under RefreshMutex. The DFU branch of
        /// InitInterface clears and replaces it after suspending that thread. InitComPort and
        /// Connect read it.
        /// </summary>
        private List<CCom> m_lsCCom;
        /// <summary>
        /// Link chosen by the last Connect call. DisConnect closes it before the next attempt, and
        /// Connect(object) hands it to FormMain.
        /// </summary>
        private CCom m_obCCom;
        /// <summary>
        /// Created in the FormMain constructor but not started. InitInterface or timer1_Tick starts
        /// it, the DFU type suspends it, and a successful handshake or a language switch aborts it.
        /// </summary>
        private Thread RefreshComPortThread;
        /// <summary>
        /// Guards the swap of m_lsCCom. The refresh thread holds it only while fetching and
        /// assigning, while InitComPort holds it across the whole rebuild of the port-name combo.
        /// </summary>
        private Mutex RefreshMutex;

        /// <summary>
        /// Bundles the link to connect with the event that serializes handshakes, as the single
        /// object argument Connect(object) takes.
        /// </summary>
        public class CConnectionParameter
        {
            public CCom m_obCCom;
            public AutoResetEvent m_autoEvent;
            SerialPort port = new SerialPort();
            public CConnectionParameter(CCom obCCom, AutoResetEvent autoEvent)
            {
                m_obCCom = obCCom;
                m_autoEvent = autoEvent;
            }
        }

        private Object lockThis = new Object();   //创建线程锁（防止串口被多次打开）
        /// <summary>
        /// Static and created signaled, so every FormConnection instance shares it and the first
        /// WaitOne passes at once. Connect(object) and comboBoxLanguage_SelectionChangeCommitted
        /// take it with WaitOne and release it with Set after their work.
        /// </summary>
        private static AutoResetEvent m_autoEvent=new AutoResetEvent(true);

        /// <summary>
        /// Builds only the controls. The refresh thread, RefreshMutex and the Init call come from
        /// the FormMain constructor.
        /// </summary>
        public FormConnection()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

        }

        /// <summary>
        /// Body of the refresh thread; the argument is ignored. Each pass takes RefreshMutex only
        /// around the fetch and the assignment, so a reader holding the mutex sees either the old
        /// list or the new one. The loop has no exit: the thread ends by Abort, or with the process
        /// because it is a background thread.
        /// </summary>
        private void RefreshComPortName(Object ob)
        {
            while (true)
            {
                RefreshMutex.WaitOne();
                m_lsCCom = CComManager.getCom(CConfig.GetMaxPortNums());
                RefreshMutex.ReleaseMutex();
                // Sleeping after the release leaves the mutex free for InitComPort between passes.
                Thread.Sleep(3000);
            }
        }
        /// <summary>
        /// Constructor used with a host form. It sizes the form, prepares the refresh thread and
        /// mutex, then runs Init.
        /// </summary>
        public FormConnection(FormMain obMainForm)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            m_obMainForm = obMainForm;

            // A form taller than the main form's panel is shrunk to fit, so 600 against a 480
            // panel becomes 480, while a shorter form keeps its height.
            int nHeight = m_obMainForm.PannelHeight;
            if (Height > nHeight)
            {
                Height = nHeight;
            }
  
            // The thread copies the UI thread's cultures, runs at the lowest priority and is a
            // background thread, so it does not keep the process alive.
            RefreshComPortThread = new Thread(new ParameterizedThreadStart(RefreshComPortName));
            RefreshComPortThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            RefreshComPortThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            RefreshComPortThread.Priority = ThreadPriority.Lowest;
            RefreshComPortThread.IsBackground = true;
            // The mutex and thread must exist before Init, because InitInterface and InitComPort
            // use both.
            RefreshMutex = new Mutex();
            Init();
        }
        #region Init From Config
        /// <summary>
        /// Registers the resource that CInfoStringName reads and offers two languages: index 0 is
        /// English and index 1 Simplified Chinese, the same mapping the language handler reads
        /// back. Any code other than zh-CN selects English, and without a main form nothing is
        /// selected. Setting SelectedIndex here does not raise SelectionChangeCommitted, so the
        /// language handler does not run at start-up.
        /// </summary>
        private void InitLanguage()
        {
            CInfoStringName.SetResource("ElroNex.MainResource", typeof(MainResource));
            comboBoxLanguage.Items.AddRange(new object[] { "English", "简体中文" });
            if (m_obMainForm == null)
            {
                return;
            }
            switch (m_obMainForm.GetLanguage())
            {
                case "en-US":
                    comboBoxLanguage.SelectedIndex = 0;
                    break;
                case "zh-CN":
                    comboBoxLanguage.SelectedIndex = 1;
                    break;
                default:
                    comboBoxLanguage.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the port-name combo from m_lsCCom. It runs at start-up and on each timer tick
        /// for the COM and I2C types. Index 1 (DFU) sets no interface type here.
        /// </summary>
        private void InitComPort(bool bRefreshCom)
        {
            if (comboBox_PortType.SelectedIndex == 0)
            {
                CComManager.SetInterfaceType(0);
            }
            else if (comboBox_PortType.SelectedIndex == 2)
            {
                CComManager.SetInterfaceType(3);
            }
            else if (comboBox_PortType.SelectedIndex == 3)
            {
                CComManager.SetInterfaceType(4);
            }
            // The DFU type may have suspended the refresh thread while it held the mutex, so it
            // runs again before the wait.
            if ((RefreshComPortThread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                RefreshComPortThread.Resume();
            }
            RefreshMutex.WaitOne();

            // Clear also drops the selection. The user's pick survives a rebuild only through
            // CConfig.GetPortName, which comboBoxPortName_SelectionChangeCommitted keeps current.
            comboBoxPortName.Items.Clear();

            // When no list exists yet, or getCom gave null, the combo stays empty and the mutex is
            // released before returning.
            if (m_lsCCom == null)
            {
                RefreshMutex.ReleaseMutex();
                return;
            }

            CCom obCCom;
            string str = CConfig.GetPortName();
            for (int i = 0; i < m_lsCCom.Count; i++)
            {
                obCCom = m_lsCCom.ElementAt(i);
                // Any open link in the list is closed, so each pass leaves all listed links
                // closed. Connect opens its chosen link afterwards.
                if (obCCom.IsOpen())
                {
                    obCCom.Close();
                }
                // Entries without a name are not offered. When two entries share the saved name,
                // the later one ends up selected.
                if (string.IsNullOrEmpty(obCCom.m_StrPortName) == false)
                {
                    comboBoxPortName.Items.Add(obCCom.m_StrPortName);
                    if (str == obCCom.m_StrPortName)
                    {
                        comboBoxPortName.SelectedIndex = comboBoxPortName.Items.Count - 1;
                    }
                }
            }
            // If no entry matched the saved name, the first port is selected.
            if (comboBoxPortName.Items.Count > 0)
            {
                if (comboBoxPortName.SelectedIndex < 0)
                {
                    comboBoxPortName.SelectedIndex = 0;
                }
            }

            // The list goes to the main form while the mutex is still held.
            if (m_obMainForm != null)
            {
                m_obMainForm.SetComList(m_lsCCom);
            }
            RefreshMutex.ReleaseMutex();
        }

        /// <summary>
        /// The stored value is used directly as an index into the three parity items, so it must
        /// lie in 0–2. SaveConfigs stores SelectedIndex, so the value round-trips.
        /// </summary>
        private void InitParity()
        {
            comboBoxParity.SelectedIndex = CConfig.GetParity();
        }

        /// <summary>
        /// Fills the rate list once from CCom.m_LsSupSpeedInBaud and selects the entry equal to the
        /// saved rate. The early return stops later InitInterface calls from adding duplicates and
        /// keeps the user's current pick. If no supported rate equals the saved one, nothing is
        /// selected.
        /// </summary>
        private void InitBaudRate()
        {
            int nBaudRate = CConfig.GetBaudRate();
            List<int> lsBaudRate = CCom.m_LsSupSpeedInBaud;
            if (comboBoxBaudRate.Items.Count > 0)
            {
                return;
            }
            foreach (int baud in lsBaudRate)
            {
                comboBoxBaudRate.Items.Add(baud.ToString());
                if (baud == nBaudRate)
                {
                    comboBoxBaudRate.SelectedIndex = comboBoxBaudRate.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Same once-only fill as InitBaudRate, over CCom.m_LsSupiBit with the saved data-bit
        /// count.
        /// </summary>
        private void InitDataBits()
        {
            int nDataBits = CConfig.GetDataBits();
            List<int> lsDataBits = CCom.m_LsSupiBit;
            if (comboBoxDataBits.Items.Count > 0)
            {
                return;
            }
            foreach (int num in lsDataBits)
            {
                comboBoxDataBits.Items.Add(num.ToString());
                if (nDataBits == num)
                {
                    comboBoxDataBits.SelectedIndex = comboBoxDataBits.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Once-only fill of the timeout list. The values are seconds: Connect multiplies the pick
        /// by 1000 before SetTimeOut, so 5 becomes 5000.
        /// </summary>
        private void InitTimeOut()
        {
            int nTimeOut = CConfig.GetTimeOut();
            List<int> lsTimeOut = CCom.m_LsSupiTimeOut;
            if (comboBoxTimeout.Items.Count > 0)
            {
                return;
            }
            foreach (int time in lsTimeOut)
            {
                comboBoxTimeout.Items.Add(time.ToString());
                if (nTimeOut == time)
                {
                    comboBoxTimeout.SelectedIndex = comboBoxTimeout.Items.Count - 1;
                }
            }
        }
        /// <summary>
        /// Shows the saved address in hex with no prefix, so 80 becomes "50". SaveConfigs and
        /// Connect parse it back with base 16, so "50" returns to 80.
        /// </summary>
        private void InitI2CAddr()
        {
            int addr = CConfig.GetI2CAddr();
            textBox_addr.Text = addr.ToString("X");
        }

        /// <summary>
        /// Once-only fill from CCom.m_LsSupiI2CRate, selecting the saved rate. The values are ulong
        /// and are read back with UInt64.Parse.
        /// </summary>
        private void InitI2CRate()
        {
            ulong rate = CConfig.GetI2CRate();
            List<ulong> lsRate = CCom.m_LsSupiI2CRate;
            if (comboBox_rate.Items.Count > 0)
            {
                return;
            }
            foreach (ulong num in lsRate)
            {
                comboBox_rate.Items.Add(num.ToString());
                if (rate == num)
                {
                    comboBox_rate.SelectedIndex = comboBox_rate.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// The saved byte is the index into the two duty-cycle items, so only 0 and 1 are valid.
        /// </summary>
        private void InitI2CDutyCycle()
        {
            byte dutyCycle = CConfig.GetI2CDutyCycle();
            comboBox_dutyCycle.SelectedIndex = dutyCycle;
        }
        /// <summary>
        /// Setting the index raises SelectedIndexChanged, which enables or disables the boot-option
        /// combo to match.
        /// </summary>
        private void InitBootSwitch()
        {
            comboBoxBootSwitch.SelectedIndex = CConfig.GetBootSwitch();
        }

        /// <summary>
        /// Index into the thirteen boot-option items, which SaveConfigs stores as SelectedIndex.
        /// </summary>
        private void InitBootOption()
        {
            comboBoxBootOption.SelectedIndex = CConfig.GetBootOption();
        }

        #endregion

        /// <summary>
        /// Start-up order: language first, so the info strings below resolve through the registered
        /// resource. Then the saved port type, then the visible controls for that type, and last
        /// InitInterface loads the type's values.
        /// </summary>
        private void Init()
        {
            InitLanguage();

            // Index 0 is the default. The saved type is matched against each item's shown text,
            // which is what SaveConfigs stores, and an unmatched value keeps index 0.
            comboBox_PortType.SelectedIndex = 0;
            string str = CConfig.GetPortType();
            for (int i = 0; i < comboBox_PortType.Items.Count; i++)
            {
                if (str == comboBox_PortType.Items[i].ToString())
                {
                    comboBox_PortType.SelectedIndex = i;
                    break;
                }
            }
            // Same four-way layout as comboBox_PortType_SelectionChangeCommitted; types 2 and 3
            // share one layout and one message.
            if (comboBox_PortType.SelectedIndex == 0)
            {
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_COM_DEVICE");
                SetDFUPortDisp(false);
                SetComPortDisp(true);
                SetPortNameDisp(true);
                SetI2CPortDisp(false);
            }
            else if (comboBox_PortType.SelectedIndex == 1)
            {
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_DFU_DEVICE");
                SetDFUPortDisp(true);
                SetComPortDisp(false);
                SetPortNameDisp(false);
                SetI2CPortDisp(false);
            }
            else if (comboBox_PortType.SelectedIndex == 2)
            {
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_I2C_DEVICE");
                SetDFUPortDisp(false);
                SetComPortDisp(false);
                SetI2CPortDisp(true);
                SetPortNameDisp(true);
            }
            else if (comboBox_PortType.SelectedIndex == 3)
            {
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_I2C_DEVICE");
                SetDFUPortDisp(false);
                SetComPortDisp(false);
                SetI2CPortDisp(true);
                SetPortNameDisp(true);
            }
            InitInterface();

        }

        /// <summary>
        /// Loads the chosen type's values and puts the refresh thread in the state that type needs.
        /// It runs at start-up, on each port-type change and, for the DFU type, on every timer
        /// tick.
        /// </summary>
        private void InitInterface()
        {
            if (comboBox_PortType.SelectedIndex == 0)  //COM
            {
                // The state test is an exact match. IsBackground adds the Background flag, so an
                // unstarted thread reads Background | Unstarted, and a thread that is already
                // running fails the test and is left alone.
                if (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Unstarted))
                {
                    RefreshComPortThread.Start();
                }

                // Set before InitComPort, which sets the same type again for this index.
                CComManager.SetInterfaceType(0);
                InitComPort(false);
                InitParity();
                InitBaudRate();
                InitDataBits();
                InitTimeOut();
                InitBootSwitch();
                InitBootOption();
            }
            else if (comboBox_PortType.SelectedIndex == 1) //DFU
            {
                // The thread is suspended only when it is running or sleeping. A thread in any
                // other state is left as is, and InitComPort resumes a suspended one when a COM or
                // I2C type is chosen again.
                if (((RefreshComPortThread.ThreadState == ThreadState.Background) || (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin))))
                {
                    RefreshComPortThread.Suspend();
                }

                // The list is emptied so nothing stale is used before getCom replaces it. If the
                // device query fails, it stays empty.
                if (m_lsCCom != null)
                {
                    m_lsCCom.Clear();
                }

                CComManager.SetInterfaceType(2);
                byte DeviceNum = 99;
                ushort[] vid = new ushort[ATBLLIB.MAX_INTERFACE_NUMS];
                ushort[] pid = new ushort[ATBLLIB.MAX_INTERFACE_NUMS];
                // One block of 255 × 255 chars. That covers up to 255 devices, since DeviceNum is
                // a byte, each with a 255-char slot for its name.
                DeviceNameInfo dname = new DeviceNameInfo();
                dname.deviceInfo = new char[ATBLLIB.MAX_INTERFACE_NUMS * ATBLLIB.MAX_SERIALNAME_NUMS];
                string[] serialname = new string[ATBLLIB.MAX_INTERFACE_NUMS];

                // A non-zero result returns at once and leaves the previous rows in the list view.
                int result = ATBLLIB.ATBL_GetATDeviceList(out DeviceNum, vid, pid, out dname);
                if (result != 0)
                {
                    return;
                }

                // Copies device i's name from its slot, which starts at i × MAX_SERIALNAME_NUMS,
                // stopping at the first NUL or at the slot end. A name whose first char is NUL
                // leaves serialname[i] null.
                for (int i = 0; i < DeviceNum; i++)
                {
                    for (int j = 0; j < ATBLLIB.MAX_SERIALNAME_NUMS; j++)
                    {
                        if (dname.deviceInfo[(i * ATBLLIB.MAX_SERIALNAME_NUMS) + j] == '\0')
                        {
                            break;
                        }
                        serialname[i] += (dname.deviceInfo[(i * ATBLLIB.MAX_SERIALNAME_NUMS) + j]);
                    }
                }
               
                // Connect picks m_lsCCom element i for checked row i, so the rows and the list
                // must keep the same order.
                AddItems(DeviceNum, vid, pid, serialname);
                m_lsCCom = CComManager.getCom(DeviceNum);
            }
            else if (comboBox_PortType.SelectedIndex == 2)//I2C From COM
            {
                // I2C over the COM link: the same thread start and port list as type 0, then the
                // I2C address, rate and duty cycle instead of the serial settings.
                if (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Unstarted))
                {
                    RefreshComPortThread.Start();
                }

                CComManager.SetInterfaceType(3);
                InitComPort(false);
                InitI2CAddr();
                InitI2CRate();
                InitI2CDutyCycle();
            }
            else if (comboBox_PortType.SelectedIndex == 3)//I2C From SerialPort
            {
                // Differs from type 2 only in the interface type passed to CComManager.
                if (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Unstarted))
                {
                    RefreshComPortThread.Start();
                }

                CComManager.SetInterfaceType(4);
                InitComPort(false);
                InitI2CAddr();
                InitI2CRate();
                InitI2CDutyCycle();
            }
        }

        /// <summary>
        /// Rebuilds the DFU device list from the parallel arrays and checks one row. Only the first
        /// num entries of each array are read.
        /// </summary>
        public void AddItems(byte num, ushort[] vidlist, ushort[] pidlist, string[] serialname)
        {
            listView_DFUDevice.Items.Clear();
            // Column 0 gets a tenth of the width and the other three split the rest. At 400 px
            // that is 40, then (400 − 40) / 3 = 120 each.
            listView_DFUDevice.Columns[0].Width = listView_DFUDevice.Width / 10;
            listView_DFUDevice.Columns[1].Width = (listView_DFUDevice.Width - listView_DFUDevice.Columns[0].Width) / 3;
            listView_DFUDevice.Columns[2].Width = (listView_DFUDevice.Width - listView_DFUDevice.Columns[0].Width) / 3;
            listView_DFUDevice.Columns[3].Width = (listView_DFUDevice.Width - listView_DFUDevice.Columns[0].Width) / 3;
            for (int i = 0; i < num; i++)
            {
                ListViewItem item = new ListViewItem();
                item.UseItemStyleForSubItems = false;
          
                // VID and PID are shown as four hex digits, so 26 becomes "001A". The saved DFU
                // values are compared against this text.
                item.SubItems.Add(vidlist[i].ToString("X4"));
                item.SubItems.Add(pidlist[i].ToString("X4"));
                item.SubItems.Add(serialname[i]);
                // Column 0 shows the 1-based row number, while the saved check item is the 0-based
                // index.
                item.SubItems[0].Text = (i + 1).ToString();
                listView_DFUDevice.Items.Add(item);
            }
            // First choice is the row whose VID, PID, serial and 0-based index all match the saved
            // ones. Setting Checked raises ItemChecked, whose handler saves that row to CConfig
            // again.
            for (int j = 0; j < listView_DFUDevice.Items.Count; j++)
            {
                if (((((listView_DFUDevice.Items[j].SubItems[1].Text == CConfig.GetDFUVid()) &&
                        (listView_DFUDevice.Items[j].SubItems[2].Text == CConfig.GetDFUPid())) &&
                        (listView_DFUDevice.Items[j].SubItems[3].Text == CConfig.GetDFUSN())) &&
                        (j.ToString() == CConfig.GetDFUCheckItem())))
                {
                    listView_DFUDevice.Items[j].Checked = true;
                    break;
                }
            }
            // Second choice, when no row matched on the index as well: the first row with the same
            // VID, PID and serial at any position.
            if (((listView_DFUDevice.Items.Count > 0) && (listView_DFUDevice.CheckedItems.Count == 0)))
            {
                for (int m = 0; m < listView_DFUDevice.Items.Count; m++)
                {
                    if ((((listView_DFUDevice.Items[m].SubItems[1].Text == CConfig.GetDFUVid()) &&
                        (listView_DFUDevice.Items[m].SubItems[2].Text == CConfig.GetDFUPid())) &&
                        (listView_DFUDevice.Items[m].SubItems[3].Text == CConfig.GetDFUSN())))
                    {
                        listView_DFUDevice.Items[m].Checked = true;
                        break;
                    }
                }
            }
            // Last choice is row 0, so a non-empty list ends this method with one row checked.
            if (((listView_DFUDevice.Items.Count > 0) && (listView_DFUDevice.CheckedItems.Count == 0)))
            {
                listView_DFUDevice.Items[0].Checked = true;
            }
        }

        /// <summary>
        /// Writes the current type's controls into CConfig. Each setter gets false, and a single
        /// CConfig.Save() follows them all. The type is stored by its shown text, which Init
        /// matches on.
        /// </summary>
        private void SaveConfigs()
        {
            CConfig.SetPortType(comboBox_PortType.Text, false);
            if (comboBox_PortType.SelectedIndex == 0)
            {
                // The numeric combos are read with Convert.ToInt32 on their text, so each needs a
                // selected entry; empty text throws FormatException.
                CConfig.SetPortName(comboBoxPortName.Text, false);
                CConfig.SetParity(comboBoxParity.SelectedIndex, false);
                CConfig.SetBaudRate(Convert.ToInt32(comboBoxBaudRate.Text), false);
                CConfig.SetDataBits(Convert.ToInt32(comboBoxDataBits.Text), false);
                CConfig.SetTimeOut(Convert.ToInt32(comboBoxTimeout.Text), false);
                CConfig.SetBootSwitch(comboBoxBootSwitch.SelectedIndex, false);
                CConfig.SetBootOption(comboBoxBootOption.SelectedIndex, false);
            }
            else if (comboBox_PortType.SelectedIndex == 1)
            {
                // Only the first checked row is stored, with its 0-based index.
                for (int i = 0; i < listView_DFUDevice.Items.Count; i++)
                {
                    if (listView_DFUDevice.Items[i].Checked == true)
                    {
                        CConfig.SetDFUVid(listView_DFUDevice.Items[i].SubItems[1].Text, false);
                        CConfig.SetDFUPid(listView_DFUDevice.Items[i].SubItems[2].Text, false);
                        CConfig.SetDFUSN(listView_DFUDevice.Items[i].SubItems[3].Text, false);
                        CConfig.SetDFUCheckItem(i.ToString(), false);
                        break;
                    }
                }
            }
            else if (comboBox_PortType.SelectedIndex == 2)
            {
                CConfig.SetPortName(comboBoxPortName.Text, false);
                // Types 2 and 3 store the same fields, with the address parsed as base 16.
                CConfig.SetI2CAddr((Convert.ToInt32(textBox_addr.Text, 16)), false);
                CConfig.SetI2Rate(UInt64.Parse(comboBox_rate.Text), false);
                CConfig.SetI2DutyCycle(Convert.ToByte(comboBox_dutyCycle.SelectedIndex), false);
            }
            else if (comboBox_PortType.SelectedIndex == 3)
            {
                CConfig.SetPortName(comboBoxPortName.Text, false);
                CConfig.SetI2CAddr((Convert.ToInt32(textBox_addr.Text, 16)), false);
                CConfig.SetI2Rate(UInt64.Parse(comboBox_rate.Text), false);
                CConfig.SetI2DutyCycle(Convert.ToByte(comboBox_dutyCycle.SelectedIndex), false);
            }
            CConfig.Save();
        }

        /// <summary>
        /// Opens the link for the chosen type and starts the handshake. It returns false, after
        /// showing that step's message, when a step before the handshake fails. Next is disabled
        /// first, and buttonNext_Click enables it again on false. A failed handshake re-enables
        /// Next inside Connect(object), and Connect still returns true in that case.
        /// </summary>
        private bool Connect()
        {
            EnableNextButton(false, false);
            ShowInfo("Info_Wait", false);

            // Settings are saved before anything is opened, so they are kept even when the attempt
            // fails.
            SaveConfigs();

            if (comboBox_PortType.SelectedIndex == 0)
            {
                int nRet = 0;
                // With no port selected, for example when the combo is empty, nothing is opened.
                if (comboBoxPortName.SelectedIndex == -1)
                {
                    ShowInfo("Info_Com_CantOpen", false);
                    return false;
                }
                // The link is picked by the name the combo shows: the combo leaves out unnamed
                // entries, and the refresh thread may have replaced m_lsCCom since it was filled.
                m_obCCom = m_lsCCom.First(c => c.m_StrPortName == comboBoxPortName.Text);
                // Settings are applied before Open and the timeout after it. The arguments are
                // baud rate, data bits and the parity index. CResult turns each step's non-zero
                // code into a message name.
                nRet = m_obCCom.SetSettings(Convert.ToInt32(comboBoxBaudRate.Text), Convert.ToInt32(comboBoxDataBits.Text), comboBoxParity.SelectedIndex);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                nRet = m_obCCom.Open();
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                nRet = m_obCCom.SetTimeOut(Convert.ToInt32(comboBoxTimeout.Text) * 1000);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                // The boot-switch index is cast to CCom.BootSwitch, so the item order must follow
                // that enum.
                m_obCCom.SetBootSwitch((CCom.BootSwitch)comboBoxBootSwitch.SelectedIndex);
                m_obCCom.SetBootOptionIndex(comboBoxBootOption.SelectedIndex);
            }
            else if (comboBox_PortType.SelectedIndex == 1)
            {
                int nRet = 0;
                int i = 0;
                // i stops at the first checked row, or at Items.Count when no row is checked.
                for (i = 0; i < listView_DFUDevice.Items.Count; i++)
                {
                    if (listView_DFUDevice.Items[i].Checked == true)
                    {
                        break;
                    }
                }
                if (m_lsCCom == null)
                {
                    ShowInfo("Info_NO_DFU_DEVICE", false);
                    return false;
                }
                // With no checked row, i equals the row count: two rows and two links give i = 2,
                // which is past the list, so the no-device message shows. An empty list left by a
                // failed device query also lands here.
                if (m_lsCCom.Count <= i)
                {
                    ShowInfo("Info_NO_DFU_DEVICE", false);
                    return false;
                }
                m_obCCom = m_lsCCom.ElementAt(i);
                // Closed before Open, so a link left open by an earlier attempt is opened again
                // from the closed state.
                m_obCCom.Close();
                nRet = m_obCCom.Open();
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
            }
            else if (comboBox_PortType.SelectedIndex == 2)
            {
                int nRet = 0;
                if (comboBoxPortName.SelectedIndex == -1)
                {
                    ShowInfo("Info_Com_CantOpen", false);
                    return false;
                }
                // Type 2 passes the hex address, the rate and the duty-cycle index to the link. It
                // then uses fixed SetSettings values in place of the serial combos, and a 2000 ms
                // timeout.
                m_obCCom = m_lsCCom.First(c => c.m_StrPortName == comboBoxPortName.Text);
                m_obCCom.SetI2CSettings(Convert.ToUInt32(textBox_addr.Text, 16), UInt64.Parse(comboBox_rate.Text), (byte)comboBox_dutyCycle.SelectedIndex);
                nRet = m_obCCom.SetSettings(115200, 8, 2);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                nRet = m_obCCom.Open();
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                nRet = m_obCCom.SetTimeOut(2000);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
            }
            else if (comboBox_PortType.SelectedIndex == 3)
            {
                int nRet = 0;
                if (comboBoxPortName.SelectedIndex == -1)
                {
                    ShowInfo("Info_Com_CantOpen", false);
                    return false;
                }
                // Type 3 uses other fixed SetSettings values and does not call SetI2CSettings. Its
                // address, rate and duty cycle go only to CConfig through SaveConfigs.
                m_obCCom = m_lsCCom.First(c => c.m_StrPortName == comboBoxPortName.Text);
                nRet = m_obCCom.SetSettings(500, 8, 2);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }  
                nRet = m_obCCom.Open();
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
                nRet = m_obCCom.SetTimeOut(2000);
                if (nRet != 0)
                {
                    ShowInfo(CResult.GetInfoStringName(nRet), false);
                    return false;
                }
            }
            // Called directly on this thread, so the handshake finishes before Connect returns.
            Connect(new CConnectionParameter(m_obCCom, m_autoEvent));

            return true;
        }

        /// <summary>
        /// Runs the boot-loader handshake for the link in the parameter while holding m_autoEvent,
        /// then hands the link to FormMain and switches to the flash-status form. When the link has
        /// no boot loader, the handshake is skipped and the switch follows directly.
        /// </summary>
        private void Connect(object obj)
        {
            CConnectionParameter cp = obj as CConnectionParameter;
            CCom obCCom = cp.m_obCCom;
            // Blocks until a handshake or language switch in progress releases the event.
            cp.m_autoEvent.WaitOne();
            int nRet = 0;

            CBootLoader obBootLoader = obCCom.m_ObBootLoader;
            if (obBootLoader != null)
            {
                if (comboBox_PortType.SelectedIndex == 0)
                {
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        return;
                    }
                    // For type 0 the handshake comes first, then the combo timeout is applied
                    // again. Each failure shows its message, re-enables Next and releases the
                    // event.
                    nRet = obBootLoader.Connect();
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                    nRet = m_obCCom.SetTimeOut(Convert.ToInt32(comboBoxTimeout.Text) * 1000);
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                }
                else if (comboBox_PortType.SelectedIndex == 1)
                {
                    // The DFU type only runs the handshake; its timeout is not changed.
                    nRet = obBootLoader.Connect();
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                }
                else if (comboBox_PortType.SelectedIndex == 2)
                {
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        return;
                    }
                    // Types 2 and 3 apply the 2000 ms timeout again after the handshake.
                    nRet = obBootLoader.Connect();
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                    nRet = m_obCCom.SetTimeOut(2000);
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                }
                else if (comboBox_PortType.SelectedIndex == 3)
                {
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        return;
                    }
                    nRet = obBootLoader.Connect();
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                    nRet = m_obCCom.SetTimeOut(2000);
                    if (nRet != 0)
                    {
                        ShowInfo(CResult.GetInfoStringName(nRet), false);
                        EnableNextButton(true, false);
                        cp.m_autoEvent.Set();
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            // Success path: the main form gets the link, then the form switch is posted with
            // BeginInvoke, so it runs after this handler returns.
            if (m_obMainForm != null)
            {
                m_obMainForm.SetSelectedCom(m_obCCom);
            }
            SwitchForm(FormMain.ChildFormType.FLASHSTATUS, true);
            cp.m_autoEvent.Set();

            // The refresh thread is aborted only when it is running or sleeping; a suspended one
            // is left as it is.
            if (((RefreshComPortThread.ThreadState == ThreadState.Background) || (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin))))
            {
                RefreshComPortThread.Abort();
            }
        }

        /// <summary>
        /// Closes the previous link before a new attempt. FormMain's selection is cleared only when
        /// that link was open.
        /// </summary>
        private void DisConnect()
        {
            if (m_obCCom != null)
            {
                if (m_obCCom.IsOpen() == true)
                {
                    m_obCCom.Close();
                    if (m_obMainForm != null)
                    {
                        m_obMainForm.SetSelectedCom(null);
                    }
                }
            }
        }

        /// <summary>
        /// Switches the main form's child form, either directly or, with bCrossThread, posted to
        /// this form's UI thread.
        /// </summary>
        private void SwitchForm(FormMain.ChildFormType type, bool bCrossThread)
        {
            if (bCrossThread == false)
            {
                if (m_obMainForm != null)
                {
                    m_obMainForm.SetChildForm(type);
                }
                return;
            }
            // BeginInvoke
            Action<FormMain.ChildFormType> actionDelegate = (FormMain.ChildFormType Type) =>
            {
                if (m_obMainForm != null)
                {
                    m_obMainForm.SetChildForm(Type);
                }
                return;
            };

            // BeginInvoke needs a window handle, so this loop spins until the handle exists.
            while (!this.IsHandleCreated) { }

            this.BeginInvoke(actionDelegate, type);

        }

        /// <summary>
        /// Enables or disables Next, either directly or posted through BeginInvoke as in
        /// SwitchForm.
        /// </summary>
        private void EnableNextButton(bool bEnable, bool bCrossThread)
        {
            if (bCrossThread == false)
            {
                buttonNext.Enabled = bEnable;
                return;
            }
            // BeginInvoke
            Action<bool> actionDelegate = (bool bEn) =>
            {
                buttonNext.Enabled = bEn;
                return;
            };
            while (!this.IsHandleCreated) { }

            this.BeginInvoke(actionDelegate, bEnable);
        }

        /// <summary>
        /// Shows the localized text looked up by resource name, such as "Info_Wait", in the info
        /// box. With bCrossThread the update is posted as in SwitchForm.
        /// </summary>
        private void ShowInfo(string strName, bool bCrossThread)
        {
            if (bCrossThread == false)
            {
                textBoxInfo.Text = CInfoStringName.GetInfoString(strName);
                return;
            }
            // BeginInvoke
            Action<string> actionDelegate = (string StrName) =>
            {
                textBoxInfo.Text = CInfoStringName.GetInfoString(StrName);
                return;
            };
            while (!this.IsHandleCreated) { }

            this.BeginInvoke(actionDelegate, strName);
        }
        #region Event Handler
        /// <summary>
        /// Closes the old link, then connects, with the whole attempt under lockThis, which
        /// timer1_Tick also takes. Only a false result re-enables Next here; after a handshake,
        /// Connect(object) handles the button.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            lock (lockThis)   
            {
                DisConnect();
                if (Connect() == false)
                {
                    EnableNextButton(true, false);
                }
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (m_obMainForm != null)
            {
                m_obMainForm.CloseForm();
            }
        }

        /// <summary>
        /// Index 1 means zh-CN and any other index en-US, matching InitLanguage. Nothing happens
        /// without a main form or when the language is unchanged.
        /// </summary>
        private void comboBoxLanguage_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string strLanguage = "en-US";
            if ((sender as ComboBox).SelectedIndex == 1)
            {
                strLanguage = "zh-CN";
            }
            if (m_obMainForm == null)
            {
                return;
            }
            if (m_obMainForm.GetLanguage() == strLanguage)
            {
                return;
            }
       

            // The refresh thread is aborted when it is running or sleeping.
            if (((RefreshComPortThread.ThreadState == ThreadState.Background) || (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin))))
            {
                RefreshComPortThread.Abort();
            }

            // Waits for any handshake holding the event, asks FormMain to change the language and
            // show the connection form again, then releases the event.
            m_autoEvent.WaitOne();
            m_obMainForm.SetLanguage(strLanguage);
            m_obMainForm.SetChildForm(FormMain.ChildFormType.CONNECTION);

            m_autoEvent.Set();
        }

        /// <summary>
        /// Index 0 disables the boot-option combo; any other index enables it.
        /// </summary>
        private void comboBoxBootSwitch_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBoxBootOption.Enabled = !((comboBoxBootSwitch.SelectedIndex == 0));
        }

        /// <summary>
        /// Fires every 2000 ms, as set in the designer. For the COM and I2C types it brings the
        /// refresh thread back to running and rebuilds the port combo. For DFU it runs
        /// InitInterface again, which queries the devices and rebuilds the list view on each tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            lock (lockThis)
            {
                if (comboBox_PortType.SelectedIndex == 0 || comboBox_PortType.SelectedIndex == 2 || comboBox_PortType.SelectedIndex == 3)
                {
                    // The states are matched exactly: an aborted or unstarted thread is started
                    // and a suspended one resumed. Any other state, such as running or sleeping,
                    // is left alone.
                    if ((RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Aborted)) || (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Unstarted)))
                    {
                        // A thread that has ended can't be started again, so an aborted one is
                        // replaced.
                        if (RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Aborted))
                        {
                            // The new thread gets the lowest priority and the background flag,
                            // like the first one.
                            RefreshComPortThread = new Thread(new ParameterizedThreadStart(RefreshComPortName));
                            RefreshComPortThread.Priority = ThreadPriority.Lowest;
                            RefreshComPortThread.IsBackground = true;
                        }
                        RefreshComPortThread.Start(null);
                    }
                    else if ((RefreshComPortThread.ThreadState == (ThreadState.Background | ThreadState.Suspended)))
                    {
                        RefreshComPortThread.Resume();
                    }
                    InitComPort(false);
                }
                else
                {
                    // A DFU rebuild keeps the user's row through CConfig, which
                    // listView_DFUDevice_ItemChecked saves at once.
                    InitInterface();
                }
            }
        }

        /// <summary>
        /// Saves at once so the next InitComPort rebuild, which clears the combo and reselects from
        /// CConfig.GetPortName, keeps this choice.
        /// </summary>
        private void comboBoxPortName_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SaveConfigs();
        }

        /// <summary>
        /// Shows or hides the labels and combos used only by the COM type.
        /// </summary>
        private void SetComPortDisp(bool flag)
        {
            label3.Visible = flag;
            label4.Visible = flag;
            label5.Visible = flag;
            label6.Visible = flag;
            label7.Visible = flag;
            label9.Visible = flag;
            comboBoxParity.Visible = flag;
            comboBoxBaudRate.Visible = flag;
            comboBoxBootSwitch.Visible = flag;
            comboBoxDataBits.Visible = flag;
            comboBoxTimeout.Visible = flag;
            comboBoxBootOption.Visible = flag;
        }

        /// <summary>
        /// Shows or hides the I2C address, rate and duty-cycle controls.
        /// </summary>
        private void SetI2CPortDisp(bool flag)
        {
            label_addr.Visible = flag;
            label_dutyCycle.Visible = flag;
            label_rate.Visible = flag;
            label_addr1.Visible = flag;
            textBox_addr.Visible = flag;
            comboBox_rate.Visible = flag;
            comboBox_dutyCycle.Visible = flag;
        }

        /// <summary>
        /// Toggles the same controls as SetI2CPortDisp.
        /// </summary>
        private void SetCANPortDisp(bool flag)
        {
            label_addr.Visible = flag;
            label_dutyCycle.Visible = flag;
            label_rate.Visible = flag;
            label_addr1.Visible = flag;
            textBox_addr.Visible = flag;
            comboBox_rate.Visible = flag;
            comboBox_dutyCycle.Visible = flag;
        }

        private void SetDFUPortDisp(bool flag)
        {
            listView_DFUDevice.Visible = flag;
        }
        /// <summary>
        /// Hidden for the DFU type, which picks a device in the list view instead.
        /// </summary>
        private void SetPortNameDisp(bool flag)
        {
            label2.Visible = flag;
            comboBoxPortName.Visible = flag;
        }

        /// <summary>
        /// Keeps at most one row checked and saves it at once: checking row i stores its VID, PID,
        /// serial and 0-based index, then unchecks every other row. Those unchecks raise this event
        /// again with Checked false, which the test ignores.
        /// </summary>
        private void listView_DFUDevice_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.Checked == true)
            {
                for (int i = 0; i < listView_DFUDevice.Items.Count; i++)
                {
                    if (i == e.Item.Index)
                    {
                        CConfig.SetDFUVid(listView_DFUDevice.Items[i].SubItems[1].Text, false);
                        CConfig.SetDFUPid(listView_DFUDevice.Items[i].SubItems[2].Text, false);
                        CConfig.SetDFUSN(listView_DFUDevice.Items[i].SubItems[3].Text, false);
                        CConfig.SetDFUCheckItem(i.ToString(), false);
                        CConfig.Save();
                    }
                    else
                    {
                        listView_DFUDevice.Items[i].Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same layout switch as Init, then InitInterface loads the new type. Picking DFU suspends
        /// the refresh thread there, and picking a COM or I2C type starts it if it is unstarted.
        /// </summary>
        private void comboBox_PortType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_PortType.SelectedIndex == 0)//COM
            {
                SetComPortDisp(true);
                SetPortNameDisp(true);
                SetDFUPortDisp(false);
                SetI2CPortDisp(false);
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_COM_DEVICE");

            }
            else if (comboBox_PortType.SelectedIndex == 1)//DFU
            {
                SetComPortDisp(false);
                SetPortNameDisp(false);
                SetDFUPortDisp(true);
                SetI2CPortDisp(false);
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_DFU_DEVICE");
            }
            else if (comboBox_PortType.SelectedIndex == 2)//I2C
            {
                SetComPortDisp(false);
                SetDFUPortDisp(false);
                SetPortNameDisp(true);
                SetI2CPortDisp(true);
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_I2C_DEVICE");
            }
            else if (comboBox_PortType.SelectedIndex == 3)//I2C
            {
                SetComPortDisp(false);
                SetDFUPortDisp(false);
                SetPortNameDisp(true);
                SetI2CPortDisp(true);
                label1.Text = CInfoStringName.GetInfoString("Info_OPEN_I2C_DEVICE");
            }
            InitInterface();
        }

        /// <summary>
        /// Accepts hex digits of either case and backspace. Any other character is dropped by
        /// setting Handled.
        /// </summary>
        private void textBoxAddr_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ("0123456789ABCDEFabcdef".IndexOf(Char.ToUpper(e.KeyChar)) < 0 && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
            else
            {
                return;
            }
        }
        #endregion
    }
}
