using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ElroNex;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// A FormMain started in an empty folder, over the HTBLLIB stand-in (HTBLLIB_PORTS), with
    /// helpers to press the buttons of its current page.
    /// </summary>
    public abstract class MainFormTest : IDisposable
    {
        private readonly string m_strOldDir = Environment.CurrentDirectory;
        internal readonly string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        internal FormMain m_obMain;

        /// With strPortType "USB DFU" the connection page lists the chips as DFU devices.
        internal void Start(string strPorts, string strPortType)
        {
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", strPorts);
            Directory.CreateDirectory(m_strDir);
            // Mono's file dialogs fall back to the desktop when the folder they last used (an
            // earlier test's) is gone, and stop on a message box when that folder is missing too.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            Environment.CurrentDirectory = m_strDir;
            ShareParameter.ConfigFilePath = Path.Combine(m_strDir, "config.xml");
            OperateXML.CreateXMLFile();
            CConfig.SetPortType(strPortType, true);
            m_obMain = new FormMain();
            m_obMain.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_obMain.SetChildForm(FormMain.ChildFormType.NONE);
            m_obMain.Hide();
            if (Selected() != null)
            {
                Selected().Close();
            }
            m_obMain.Dispose();
            Environment.CurrentDirectory = m_strOldDir;
            // A changed HTBLLIB_PORTS rebuilds the stand-in's chips, so no test finds a port held.
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", null);
            CComManager.SetInterfaceType(0);
        }

        /// The link the connection page handed to the main form.
        internal CCom Selected()
        {
            return (CCom)typeof(FormMain).GetField("m_obSelectedCCom", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_obMain);
        }

        internal Form Page()
        {
            return ((Panel)m_obMain.Controls["panel1"]).Controls.OfType<Form>().Single();
        }

        internal T Get<T>(string strName) where T : Control
        {
            return (T)Page().Controls.Find(strName, true).Single();
        }

        /// Clicks a button of the current page and lets queued page switches run.
        internal void Click(string strButton)
        {
            Get<Button>(strButton).PerformClick();
            Pump(() => true);
        }

        internal static void Pump(Func<bool> done, double dSeconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(dSeconds);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            while (!done() && DateTime.Now < end);
            Application.DoEvents();
        }

        /// Runs open, which shows a file dialog, and picks strFile in that dialog.
        internal static void PickFile(string strFile, Action open)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    timer.Stop();
                    List<Control> lsCtrl = All(dialog).ToList();
                    lsCtrl.OfType<ComboBox>().First(c => c.Text == "").Text = strFile;
                    lsCtrl.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                }
            };
            timer.Start();
            open();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        internal static string Rec(int nType, int nAddr, params byte[] data)
        {
            byte[] bytes = new byte[] { (byte)data.Length, (byte)(nAddr >> 8), (byte)nAddr, (byte)nType }.Concat(data).ToArray();
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + ((byte)(0x100 - bytes.Sum(b => b))).ToString("X2") + "\r\n";
        }

        /// Four records at 0x08000000 and two at 0x08010000, filled from nSeed.
        internal string HexFile(string strName, byte nSeed)
        {
            string strText = Rec(4, 0, 0x08, 0x00);
            for (int i = 0; i < 4; i++)
            {
                strText += Rec(0, i * 16, Enumerable.Range(0, 16).Select(j => (byte)(nSeed + i * 16 + j)).ToArray());
            }
            strText += Rec(4, 0, 0x08, 0x01);
            for (int i = 0; i < 2; i++)
            {
                strText += Rec(0, 0x100 + i * 16, Enumerable.Range(0, 16).Select(j => (byte)(nSeed * 3 + i + j)).ToArray());
            }
            string strFile = Path.Combine(m_strDir, strName);
            File.WriteAllText(strFile, strText + Rec(1, 0));
            return strFile;
        }

        /// The bytes the file puts at 0x08000000 and at 0x08010100, read through the link.
        internal static byte[] ReadBack(CBootLoader obBootLoader)
        {
            byte[] data = new byte[96];
            IntPtr p = Marshal.AllocHGlobal(64);
            Assert.Equal(0, ATBLLIB.ATBL_UPLOAD(obBootLoader.m_hHandle, 0x08000000, p, 64));
            Marshal.Copy(p, data, 0, 64);
            Assert.Equal(0, ATBLLIB.ATBL_UPLOAD(obBootLoader.m_hHandle, 0x08010100, p, 32));
            Marshal.Copy(p, data, 64, 32);
            Marshal.FreeHGlobal(p);
            return data;
        }

        internal static byte[] Expected(byte nSeed)
        {
            return Enumerable.Range(0, 64).Select(j => (byte)(nSeed + j))
                .Concat(Enumerable.Range(0, 32).Select(j => (byte)(nSeed * 3 + j / 16 + j % 16))).ToArray();
        }

        /// Presses Next on the connection page and waits for the flash status page.
        internal void Connect()
        {
            // The refresh thread of another test's connection page may hold the serial ports for a
            // moment, as another program would: then Next is pressed again.
            for (int i = 0; (i < 20) && !(Page() is FormFlashStatus); i++)
            {
                Click("buttonNext");
                Pump(() => Page() is FormFlashStatus, 0.5);
            }
        }
    }

    public class PagesTests : MainFormTest
    {
        [Fact]
        public void WalkThePagesForwardAndBack()
        {
            Start("33:AT32F403A", "USB DFU");
            Connect();
            Assert.Contains("disabled", Get<Label>("labelFAP").Text);
            Click("buttonNext");
            Assert.Equal("Device: AT32F403AVGT7", Get<Label>("labelName").Text);
            Assert.Equal("Flash size: 1024 KB", Get<Label>("labelFlashSize").Text);
            Assert.Equal("Sector size: 2048 Bytes", Get<Label>("labelSectorSize").Text);
            Assert.Equal("UID: 10 11 12 13 14 15 16 17 18 19 1A 1B", Get<Label>("labelUID").Text);
            Click("buttonNext");
            Assert.IsType<FormOperation>(Page());
            Click("buttonBack");
            Assert.IsType<FormDeviceInfo>(Page());
            Click("buttonBack");
            Click("buttonBack");
            // Back to the connection page lets the link go, so connecting again works.
            Assert.IsType<FormConnection>(Page());
            Connect();
            Assert.IsType<FormFlashStatus>(Page());
        }

        /// From the operation page: download the file, read the result, go back.
        private string Download(string strFile)
        {
            PickFile(strFile, Get<Button>("buttonFileOpen").PerformClick);
            Assert.Equal(strFile, Get<TextBox>("textBoxFile").Text);
            Click("buttonNext");
            Pump(() => Get<Button>("buttonBack").Enabled);
            string strResult = Get<ProgressBar>("progressBar1").Value + "% " + Get<Label>("labelResult").Text;
            Click("buttonBack");
            return strResult;
        }

        [Fact]
        public void DownloadWritesEachFileAndRefusesABrokenOne()
        {
            Start("33:AT32F403A", "USB DFU");
            Connect();
            Click("buttonNext");
            Click("buttonNext");
            CBootLoader obBootLoader = Selected().m_ObBootLoader;

            Assert.Equal("100% Success.", Download(HexFile("a.hex", 1)));
            Assert.Equal(Expected(1), ReadBack(obBootLoader));
            Assert.Equal("100% Success.", Download(HexFile("b.hex", 0x40)));
            Assert.Equal(Expected(0x40), ReadBack(obBootLoader));

            // A checksum error: nothing is written.
            string strBad = Path.Combine(m_strDir, "bad.hex");
            File.WriteAllText(strBad, ":03000000010203F8\r\n:00000001FF\r\n");
            Assert.Equal("0% Download failed. Invalid input parameters.", Download(strBad));
            Assert.Equal(Expected(0x40), ReadBack(obBootLoader));
        }
    }
}
