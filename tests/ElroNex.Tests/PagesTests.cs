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
    /// The wizard pages in a FormMain started in an empty folder, over the HTBLLIB stand-in.
    /// </summary>
    public class PagesTests : IDisposable
    {
        private readonly string m_strOldDir = Environment.CurrentDirectory;
        internal readonly string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        internal FormMain m_obMain;

        /// With strPortType "USB DFU" the connection page lists the chips as DFU devices.
        internal void Start(string strPorts, string strPortType)
        {
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", strPorts);
            Directory.CreateDirectory(m_strDir);
            Environment.CurrentDirectory = m_strDir;
            ShareParameter.ConfigFilePath = Path.Combine(m_strDir, "config.xml");
            OperateXML.CreateXMLFile();
            CConfig.SetPortType(strPortType, true);
            Application.ThreadException += (s, e) => Console.WriteLine("THREADEX " + e.Exception);
            m_obMain = new FormMain();
            m_obMain.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_obMain.SetChildForm(FormMain.ChildFormType.NONE);
            m_obMain.Hide();
            Environment.CurrentDirectory = m_strOldDir;
            CComManager.SetInterfaceType(0);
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

        internal static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            while (!done() && DateTime.Now < end);
            Application.DoEvents();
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

        private void Connect()
        {
            Start("33:AT32F403A", "USB DFU");
            Click("buttonNext");
            foreach (Control c in ((Panel)m_obMain.Controls["panel1"]).Controls) Console.WriteLine("CTRL " + c.GetType() + " " + c.Visible);
            Console.WriteLine("CHILD " + typeof(FormMain).GetField("m_obChildForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_obMain));
            Console.WriteLine("INFO " + Get<TextBox>("textBoxInfo").Text);
            Pump(() => Page() is FormFlashStatus);
        }

        [Fact]
        public void WalkThePagesForwardAndBack()
        {
            Connect();
            Assert.IsType<FormFlashStatus>(Page());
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
            // Back to the connection page closes the link, so connecting again works.
            Assert.IsType<FormConnection>(Page());
            Click("buttonNext");
            Pump(() => Page() is FormFlashStatus);
            Assert.IsType<FormFlashStatus>(Page());
        }
    }
}
