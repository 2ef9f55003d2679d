/*
 * Drives the connection page as a user would. Each start builds a FormMain in a fresh temporary
 * working folder and finds the FormConnection inside panel1, while HTBLLIB_PORTS decides which
 * ports and chips the HTBLLIB library reports. Start always ends the previous form first and then
 * sets the variable and the folder, so each start reads its own config.xml and sees the port
 * layout it was given. Stop and Field reach private state, the page's refresh thread and the
 * selected link, which must be ended without Close. Dispose restores the folder, the cultures and
 * the variable, and resets the interface type. One test instead runs the program as a separate
 * process and clicks it with xdotool.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ElroNex;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// The connection page as a user drives it: a FormMain in a temp folder, its FormConnection in
    /// panel1, over the HTBLLIB stand-in (HTBLLIB_PORTS, read again by the stand-in when changed).
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// Entries are number:chip pairs. Port 4 has "-" and acts as a port without a chip: Next on
        /// COM4 fails with CANT_INIT_BL, and the DFU list shows only two devices.
        /// </summary>
        private const string PORTS = "1:AT32F403A,3:AT32F435,4:-";
        // No port at all. An empty value can't be set from .NET: it unsets the variable, which the
        // stand-in reads as one port with a chip.
        private const string NO_PORTS = ",";
        /// <summary>
        /// Uses the same resource base name as the program, so the expected texts come from the
        /// resources rather than literals and stay in step with the translations.
        /// </summary>
        private static readonly ResourceManager m_obRes = new ResourceManager("ElroNex.MainResource", typeof(MainResource).Assembly);
        /// <summary>
        /// These three are captured when the instance is built, before the constructor changes the
        /// culture, so Dispose can put the originals back.
        /// </summary>
        private readonly string m_strOldDir = Environment.CurrentDirectory;
        private readonly CultureInfo m_obOldCulture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo m_obOldUICulture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no dashes. It gives each test instance its
        /// own folder, so no test sees another's config.xml.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "elronex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds the form of the latest Start. It is null until the first Start, and Stop accepts
        /// null.
        /// </summary>
        private FormMain m_obForm;

        /// <summary>
        /// The culture is fixed to en-US so the defaults and number texts are predictable. Tests
        /// that need another culture set it again before Start. The UI culture is not set here but
        /// is restored in Dispose.
        /// </summary>
        public ConnectionTests()
        {
            Directory.CreateDirectory(m_strDir);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            // Stop runs first, while the form and the port layout are still in place. Only then
            // are the folder and the cultures restored.
            Stop(m_obForm);
            Environment.CurrentDirectory = m_strOldDir;
            Thread.CurrentThread.CurrentCulture = m_obOldCulture;
            Thread.CurrentThread.CurrentUICulture = m_obOldUICulture;
            // A new value makes the stand-in rebuild its chips, so no port stays held by a link.
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", null);
            // Runs after the variable is cleared, so the library notices the changed value and
            // rebuilds its ports before the next test.
            CComManager.SetInterfaceType(0);
        }

        /// <summary>
        /// Ends a FormMain without Close (its FormClosing ends the process): the page's refresh
        /// thread is stopped, the connected link closed, the window disposed.
        /// </summary>
        internal static void Stop(FormMain obForm)
        {
            // The value is null when no Start ran yet, and also at the first Start of a test.
            if (obForm == null)
            {
                return;
            }
            // Only a connection page still in panel1 is found. Once the form has moved to another
            // page, this loop does nothing.
            foreach (FormConnection obPage in obForm.Controls["panel1"].Controls.OfType<FormConnection>())
            {
                Thread t = (Thread)Field(obPage, "RefreshComPortThread");
                // The thread is resumed first so that it can run on and reach the abort.
                if ((t.ThreadState & (System.Threading.ThreadState.Suspended | System.Threading.ThreadState.SuspendRequested)) != 0)
                {
#pragma warning disable CS0618   // the page suspends it (Thread.Suspend) for the DFU type
                    t.Resume();
#pragma warning restore CS0618
                }
                if (t.IsAlive)
                {
                    t.Abort();
                    // The join is bounded at 2000 ms so a thread stuck in a native call cannot
                    // hang the test. Its result is not checked.
                    t.Join(2000);
                }
            }
            // Closing the selected link releases its port, so the next start's listing can open
            // that port again.
            CCom obCCom = (CCom)Field(obForm, "m_obSelectedCCom");
            if (obCCom != null)
            {
                obCCom.Close();
            }
            obForm.Hide();
            obForm.Dispose();
            // Pumps the messages left by hiding and disposing, so the next form starts on an empty
            // queue.
            Application.DoEvents();
        }

        private static object Field(object ob, string strName)
        {
            // GetField returns null for an unknown name. A renamed private field therefore makes
            // this throw, and the test fails loudly instead of reading nothing.
            return ob.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ob);
        }

        /// A start in the test's folder.
        private FormConnection Start(string strPorts)
        {
            // The old form is stopped before the new port layout is set, so its refresh thread and
            // link no longer hold ports.
            Stop(m_obForm);
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", strPorts);
            // config.xml is read and written in the working directory; FirstStartShowsTheDefaults
            // checks for it in m_strDir.
            Environment.CurrentDirectory = m_strDir;
            m_obForm = new FormMain();
            m_obForm.Show();
            // Lets the form's load and show handlers run before the page is looked up.
            Application.DoEvents();
            return Page();
        }

        private FormConnection Page()
        {
            // Single throws unless exactly one connection page is in panel1, for example after
            // Next has moved on to another page.
            return m_obForm.Controls["panel1"].Controls.OfType<FormConnection>().Single();
        }

        private static T Get<T>(Form obPage, string strName) where T : Control
        {
            // The search is recursive so controls inside group boxes are found, and Single makes a
            // duplicate name fail the test.
            return (T)obPage.Controls.Find(strName, true).Single();
        }

        /// As a user picks an item: the selection, then the event the designer wires.
        private static void Pick(Form obPage, string strCombo, int nIndex)
        {
            ComboBox combo = Get<ComboBox>(obPage, strCombo);
            combo.SelectedIndex = nIndex;
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which comes
            // only from user action. Invoking the protected raiser fires the handler the page
            // relies on.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private static void Until(Func<bool> cond, int nMs = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond())
            {
                // The timeout is checked before each wait. DoEvents keeps the page's events and
                // timer running while the condition is polled every 20 ms.
                Assert.True(sw.ElapsedMilliseconds < nMs, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// Pumps messages, so the page's timer ticks meanwhile.
        private static void Pump(int nMs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // The extra 1000 ms keeps Until's own timeout from firing before the time condition
            // becomes true.
            Until(() => sw.ElapsedMilliseconds > nMs, nMs + 1000);
        }

        /// The title of the operation page, built as FormMain builds it.
        private string OperationTitle()
        {
            // A throwaway FormOperation is built only to read its group box text in the current
            // language, then disposed at once.
            using (FormOperation obPage = new FormOperation(m_obForm, new CCom()))
            {
                return Get<GroupBox>(obPage, "groupBox1").Text;
            }
        }

        private static string Text(string strKey, string strCulture)
        {
            // Looks up the text for an explicit culture, independent of the thread's culture, so
            // both languages can be checked in one test.
            return m_obRes.GetString(strKey, new CultureInfo(strCulture));
        }

        private static string[] Ports(Form obPage)
        {
            return Get<ComboBox>(obPage, "comboBoxPortName").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void FirstStartShowsTheDefaults()
        {
            FormConnection obPage = Start(PORTS);

            // Starting with no config.xml in the folder writes a new config.xml and shows the
            // defaults.
            Assert.True(File.Exists(Path.Combine(m_strDir, "config.xml")));
            Assert.Equal("UART", Get<ComboBox>(obPage, "comboBox_PortType").Text);
            Assert.Equal("115200", Get<ComboBox>(obPage, "comboBoxBaudRate").Text);
            Assert.Equal("8", Get<ComboBox>(obPage, "comboBoxDataBits").Text);
            // Parity and the boot combos are checked by index rather than by their localized
            // texts.
            Assert.Equal(2, Get<ComboBox>(obPage, "comboBoxParity").SelectedIndex);
            Assert.Equal("1", Get<ComboBox>(obPage, "comboBoxTimeout").Text);
            Assert.Equal(0, Get<ComboBox>(obPage, "comboBoxBootSwitch").SelectedIndex);
            Assert.Equal(0, Get<ComboBox>(obPage, "comboBoxBootOption").SelectedIndex);
            Assert.Equal("English", Get<ComboBox>(obPage, "comboBoxLanguage").Text);
            Assert.Equal(Text("Info_OPEN_COM_DEVICE", "en-US"), Get<Label>(obPage, "label1").Text);
        }

        [Fact]
        public void SettingsSavedByNextAreShownAtTheNextStart()
        {
            // With no ports, Next cannot connect, yet the settings it saves still come back at the
            // next start. Indexes are looked up in CCom's lists so the test follows their order.
            FormConnection obPage = Start(NO_PORTS);
            Pick(obPage, "comboBoxBaudRate", CCom.m_LsSupSpeedInBaud.IndexOf(57600));
            Pick(obPage, "comboBoxDataBits", CCom.m_LsSupiBit.IndexOf(7));
            Pick(obPage, "comboBoxParity", 1);
            Pick(obPage, "comboBoxTimeout", CCom.m_LsSupiTimeOut.IndexOf(3));
            Pick(obPage, "comboBoxBootSwitch", 1);
            Pick(obPage, "comboBoxBootOption", 4);
            Get<Button>(obPage, "buttonNext").PerformClick();

            obPage = Start(NO_PORTS);
            Assert.Equal("57600", Get<ComboBox>(obPage, "comboBoxBaudRate").Text);
            Assert.Equal("7", Get<ComboBox>(obPage, "comboBoxDataBits").Text);
            Assert.Equal(1, Get<ComboBox>(obPage, "comboBoxParity").SelectedIndex);
            Assert.Equal("3", Get<ComboBox>(obPage, "comboBoxTimeout").Text);
            Assert.Equal(1, Get<ComboBox>(obPage, "comboBoxBootSwitch").SelectedIndex);
            Assert.Equal(4, Get<ComboBox>(obPage, "comboBoxBootOption").SelectedIndex);
            Assert.True(Get<ComboBox>(obPage, "comboBoxBootOption").Enabled);
        }

        [Fact]
        public void LanguageSwitchRebuildsThePageInChineseAndBack()
        {
            // No saved language: the system culture decides, any "zh-" culture meaning zh-CN.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-TW");
            FormConnection obPage = Start(NO_PORTS);
            Assert.Equal("简体中文", Get<ComboBox>(obPage, "comboBoxLanguage").Text);
            Assert.Equal(Text("Info_OPEN_COM_DEVICE", "zh-CN"), Get<Label>(obPage, "label1").Text);
            // The designer's texts and the title from the zh-CN resources, the added pages' from
            // MainResource.
            Assert.Equal("端口设置", Get<GroupBox>(obPage, "groupBox1").Text);
            Assert.StartsWith("ElroNex 下载工具 (V", m_obForm.Text);
            Assert.Equal("操作", OperationTitle());

            Pick(obPage, "comboBoxLanguage", 0);
            // Arguments are evaluated left to right, so the old page is compared with the page
            // fetched after the switch. This proves the page was rebuilt and leaves obPage
            // pointing at the new one.
            Assert.NotSame(obPage, obPage = Page());
            Assert.Equal(Text("Info_OPEN_COM_DEVICE", "en-US"), Get<Label>(obPage, "label1").Text);
            Assert.Equal("Port Settings", Get<GroupBox>(obPage, "groupBox1").Text);
            Assert.StartsWith("ElroNex (V", m_obForm.Text);
            Assert.Equal("Operation", OperationTitle());

            Pick(obPage, "comboBoxLanguage", 1);
            obPage = Page();
            Assert.Equal(Text("Info_OPEN_COM_DEVICE", "zh-CN"), Get<Label>(obPage, "label1").Text);
            // With no ports Next fails, and its message is in Chinese, so the switch reaches
            // runtime messages as well as the designer's texts.
            Get<Button>(obPage, "buttonNext").PerformClick();
            Assert.Equal(Text("Info_Com_CantOpen", "zh-CN"), Get<TextBox>(obPage, "textBoxInfo").Text);
        }

        /// <summary>
        /// Close ends the process (Environment.Exit), so this runs the program itself, under the
        /// test's DISPLAY, and clicks its Close button with xdotool.
        /// </summary>
        [Fact]
        public void CloseEndsTheProgramAndWritesTheConfig()
        {
            // Runs the built ElroNex.exe from the test output folder with the temp folder as
            // working directory. LANG decides the culture the program saves at close.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElroNex.exe") + "\"");
            psi.WorkingDirectory = m_strDir;
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            psi.EnvironmentVariables["HTBLLIB_PORTS"] = PORTS;
            // xdotool search exits nonzero when nothing matches. Checking that first ensures a
            // Close window found later belongs to this program.
            Assert.True(Xdotool("search --onlyvisible --name ^Close$") != 0, "stray window before start");
            Process p = Process.Start(psi);
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                // Polls every 500 ms for up to 30 s until the program's window with the Close
                // button appears.
                while (Xdotool("search --onlyvisible --name ^Close$") != 0)
                {
                    Assert.True(sw.ElapsedMilliseconds < 30000, "Close button not found");
                    Thread.Sleep(500);
                }
                // Written at the first start with no language; the culture's choice is saved at close.
                string strFile = Path.Combine(m_strDir, "config.xml");
                Assert.Equal("", XDocument.Load(strFile).Root.Element("Language").Value);
                // %1 is the first window the search found; the pointer moves 10,10 into it and
                // clicks, and exit code 0 means the chain ran.
                Assert.Equal(0, Xdotool("search --onlyvisible --name ^Close$ mousemove --window %1 10 10 click 1"));

                Assert.True(p.WaitForExit(15000), "the program did not end");
                Assert.Equal("en-US", XDocument.Load(strFile).Root.Element("Language").Value);
                Assert.Equal("True", XDocument.Load(strFile).Root.Element("FAPMessageShow").Value);
            }
            finally
            {
                // Kills the program in the finally block so a failed assertion does not leave its
                // window open for later runs.
                if (!p.HasExited)
                {
                    p.Kill();
                }
            }
        }

        private static int Xdotool(string strArgs)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", strArgs) { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is drained before WaitForExit so a full pipe cannot block xdotool.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }

        [Fact]
        public void SerialListShowsThePortsWithTheSavedOneSelected()
        {
            FormConnection obPage = Start(PORTS);
            // The list is filled by the page's refresh, not at once, so the test waits for all
            // three ports.
            Until(() => Ports(obPage).Length == 3);
            Assert.Equal(new[] { "COM1", "COM3", "COM4" }, Ports(obPage));
            // Index 1 is COM3. Picking it saves it, and the next start shows it selected again.
            Pick(obPage, "comboBoxPortName", 1);

            obPage = Start(PORTS);
            Until(() => Ports(obPage).Length == 3);
            Assert.Equal("COM3", Get<ComboBox>(obPage, "comboBoxPortName").Text);
        }

        [Fact]
        public void DfuListShowsTheDevicesAndTheCheckedRowIsCheckedAfterARestart()
        {
            FormConnection obPage = Start(PORTS);
            // Type index 1 shows the DFU list. Only the two ports with chips appear; row 1 holds
            // the index, VID, PID and then the serial.
            Pick(obPage, "comboBox_PortType", 1);
            ListView list = Get<ListView>(obPage, "listView_DFUDevice");
            Assert.Equal(2, list.Items.Count);
            Assert.Equal(new[] { "2", "2E3C", "DF11" }, list.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(s => s.Text));
            Assert.Matches("^303132333435363738393A3B", list.Items[1].SubItems[3].Text);
            list.Items[1].Checked = true;
            Assert.False(list.Items[0].Checked);

            obPage = Start(PORTS);
            Pick(obPage, "comboBox_PortType", 1);
            list = Get<ListView>(obPage, "listView_DFUDevice");
            Assert.True(list.Items[1].Checked);
            Assert.False(list.Items[0].Checked);

            // The devices come back in another order: the saved one is found by VID, PID, serial.
            obPage = Start("3:AT32F435,1:AT32F403A");
            Pick(obPage, "comboBox_PortType", 1);
            list = Get<ListView>(obPage, "listView_DFUDevice");
            Assert.True(list.Items[0].Checked);
            Assert.Matches("^303132333435363738393A3B", list.Items[0].SubItems[3].Text);
        }

        [Fact]
        public void ConnectMovesToFlashStatus_AChiplessPortShowsTheErrorAndStaysSelected()
        {
            FormConnection obPage = Start(PORTS);
            Until(() => Ports(obPage).Length == 3);
            // Index 2 is COM4, which has no chip. The error text is shown and Next stays enabled
            // so the user can try again.
            Pick(obPage, "comboBoxPortName", 2);
            Button next = Get<Button>(obPage, "buttonNext");
            next.PerformClick();
            Assert.Equal(Text(CResult.GetInfoStringName(ATBLLIB.CANT_INIT_BL), "en-US"), Get<TextBox>(obPage, "textBoxInfo").Text);
            Assert.True(next.Enabled);

            // The failed link holds COM4 until the next Next; a listing made before the page's
            // timer refills the combo still offers it.
            Thread.Sleep(3500);
            // The sleep does not pump messages, so the refresh thread lists first. Pumping
            // afterwards lets the timer refill the combo, which must keep all three ports and the
            // COM4 selection.
            Pump(2500);
            Assert.Equal(3, Ports(obPage).Length);
            Assert.Equal("COM4", Get<ComboBox>(obPage, "comboBoxPortName").Text);

            // COM3 has a chip, so Next moves on and the flash status page replaces the connection
            // page.
            Pick(obPage, "comboBoxPortName", 1);
            next.PerformClick();
            Until(() => m_obForm.Controls["panel1"].Controls.OfType<FormFlashStatus>().Any());
            Assert.Empty(m_obForm.Controls["panel1"].Controls.OfType<FormConnection>());
        }

        [Fact]
        public void NextWithAnEmptyPortListShowsCantOpen()
        {
            FormConnection obPage = Start(NO_PORTS);
            Button next = Get<Button>(obPage, "buttonNext");
            // With no port at all, Next shows the can't-open message, the list stays empty and
            // Next stays enabled.
            next.PerformClick();
            Assert.Empty(Ports(obPage));
            Assert.Equal(Text("Info_Com_CantOpen", "en-US"), Get<TextBox>(obPage, "textBoxInfo").Text);
            Assert.True(next.Enabled);
        }
    }
}
