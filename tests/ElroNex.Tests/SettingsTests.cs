/*
 * Covers the configuration file kept through CConfig and OperateXML, the MainResource texts and
 * the update-XML readers, each checked through public calls. Every test gets a file path in a
 * folder of its own from NewConfigPath, so no test reads another's settings. Restart is called
 * after writes, so the values checked next are those read from the file at a new path. The culture
 * test puts the thread's UI culture back in a finally block, so later tests see the culture they
 * started with.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml.Linq;
using ElroNex;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// config.xml, the MainResource texts in both languages, the result-code texts and the update
    /// XML readers. ShareParameter.ConfigFilePath is global, hence the shared collection.
    /// </summary>
    [Collection("Config")]
    public class SettingsTests
    {
        /// <summary>
        /// The GUID in "N" form, with no hyphens, gives each call a new folder; only the folder is
        /// created, so the returned config.xml does not exist yet.
        /// </summary>
        private static string NewConfigPath()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "elronex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return Path.Combine(strDir, "config.xml");
        }

        /// <summary>
        /// A new start: the file as it is now, read by CConfig from another folder, so nothing
        /// held in memory carries over.
        /// </summary>
        private static void Restart()
        {
            string strPath = NewConfigPath();
            // File.Copy throws when the source is missing, so Restart needs a file already written
            // at the current path; the target folder is new, so the copy never meets an existing
            // file.
            File.Copy(ShareParameter.ConfigFilePath, strPath);
            ShareParameter.ConfigFilePath = strPath;
        }

        [Fact]
        public void FirstStart_WritesDefaultsAndExtFlashSection()
        {
            // A fresh path with no file yet, so hasFile has to report false until CreateXMLFile
            // runs.
            ShareParameter.ConfigFilePath = NewConfigPath();
            Assert.False(CConfig.hasFile());

            OperateXML.CreateXMLFile();
            // Adds the EXTFlash section whose three children are checked at the end of this test.
            OperateXML.AddEXTFlashInfo();

            Assert.True(CConfig.hasFile());
            Assert.Equal("", CConfig.GetLanguage());
            Assert.Equal("UART", CConfig.GetPortType());
            Assert.Equal("COM1", CConfig.GetPortName());
            Assert.Equal(2, CConfig.GetParity());
            Assert.Equal(115200, CConfig.GetBaudRate());
            Assert.Equal(8, CConfig.GetDataBits());
            Assert.Equal(1, CConfig.GetTimeOut());
            Assert.Equal(0, CConfig.GetBootSwitch());
            Assert.Equal(0, CConfig.GetBootOption());
            Assert.Equal(32, CConfig.GetMaxPortNums());
            // Root.Element gives null when the section is absent, so ext.Element would then throw
            // before any NotNull check runs.
            XElement ext = XDocument.Load(ShareParameter.ConfigFilePath).Root.Element("EXTFlash");
            Assert.NotNull(ext.Element("FlashType"));
            Assert.NotNull(ext.Element("FlashSize"));
            Assert.NotNull(ext.Element("FlashDA"));
        }

        [Fact]
        public void Settings_PersistOnlyWhenSaved_AndCloseWritesLanguage()
        {
            ShareParameter.ConfigFilePath = NewConfigPath();
            OperateXML.CreateXMLFile();
            OperateXML.AddEXTFlashInfo();

            // bSave false stays in memory.
            CConfig.SetBaudRate(57600, false);
            // The copied file still holds the 115200 written by CreateXMLFile, showing the 57600
            // never reached disk.
            Restart();
            Assert.Equal(115200, CConfig.GetBaudRate());

            // As SaveConfigs does on Next.
            CConfig.SetPortType("USB DFU", false);
            CConfig.SetBaudRate(57600, false);
            CConfig.SetDataBits(7, false);
            CConfig.SetTimeOut(3, false);
            CConfig.SetDFUCheckItem("1", false);
            // The four setters above passed false, so this single Save is what puts all of them in
            // the file.
            CConfig.Save();
            // As SetLanguage, then the close.
            CConfig.SetLanguage("zh-CN", false);
            // Passing true writes the file, and the zh-CN read back after Restart shows that this
            // write also stores the language that was set with false just before.
            CConfig.SetFAPMessageShow(true, true);
            Restart();

            Assert.Equal("USB DFU", CConfig.GetPortType());
            Assert.Equal(57600, CConfig.GetBaudRate());
            Assert.Equal(7, CConfig.GetDataBits());
            Assert.Equal(3, CConfig.GetTimeOut());
            Assert.Equal("1", CConfig.GetDFUCheckItem());
            Assert.Equal("zh-CN", CConfig.GetLanguage());
            // The section added at first start survives these saves, so saving settings keeps
            // parts of the file it does not set.
            Assert.NotNull(XDocument.Load(ShareParameter.ConfigFilePath).Root.Element("EXTFlash"));

            // A value missing from the file reads as its default.
            File.WriteAllText(ShareParameter.ConfigFilePath, "<Config><BaudRate>9600</BaudRate></Config>");
            Restart();
            Assert.Equal(9600, CConfig.GetBaudRate());
            // The hand-written file holds BaudRate but no DataBits: 9600 comes from the file and 8
            // from the defaults.
            Assert.Equal(8, CConfig.GetDataBits());
        }

        [Fact]
        public void InfoStrings_FollowUICulture()
        {
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Points CInfoStringName at the MainResource set of the application assembly
                // before any text is looked up.
                CInfoStringName.SetResource("ElroNex.MainResource", typeof(MainResource));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Please wait...", CInfoStringName.GetInfoString("Info_Wait"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                Assert.Equal("请稍候...", CInfoStringName.GetInfoString("Info_Wait"));
                // An unknown key comes back as its own name, not as an empty string or an
                // exception.
                Assert.Equal("No_Such_Key", CInfoStringName.GetInfoString("No_Such_Key"));
            }
            finally
            {
                // Restored even when an assertion throws, so the thread is not left in zh-CN.
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        [Fact]
        public void EveryResultCode_HasTextInBothLanguages()
        {
            ResourceManager rm = new ResourceManager("ElroNex.MainResource", typeof(MainResource).Assembly);
            // With tryParents false each set holds only the keys of exactly that culture; the
            // invariant set is the neutral one the others fall back to.
            ResourceSet en = rm.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            ResourceSet zh = rm.GetResourceSet(new CultureInfo("zh-CN"), true, false);

            // Every public constant of ATBLLIB is treated as a result code, except names ending in
            // OFFSET or starting with MAX_, which the filter leaves out.
            var codes = typeof(ATBLLIB).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && !f.Name.EndsWith("OFFSET") && !f.Name.StartsWith("MAX_"));
            foreach (FieldInfo f in codes)
            {
                // GetRawConstantValue returns the literal boxed as its declared type, so this cast
                // needs each remaining constant to be an int.
                string strKey = CResult.GetInfoStringName((int)f.GetRawConstantValue());
                Assert.NotEqual("Result_UNKNOWN_ERROR", strKey);
                Assert.False(string.IsNullOrEmpty(en.GetString(strKey)), f.Name);
                Assert.False(string.IsNullOrEmpty(zh.GetString(strKey)), f.Name);
            }
            // A value with no known code maps to the fallback key that the loop above rules out
            // for every real code.
            Assert.Equal("Result_UNKNOWN_ERROR", CResult.GetInfoStringName(0x7F));

            // Both languages hold the same keys, so no text falls back to English.
            var enKeys = en.Cast<DictionaryEntry>().Select(e => (string)e.Key).OrderBy(k => k);
            var zhKeys = zh.Cast<DictionaryEntry>().Select(e => (string)e.Key).OrderBy(k => k);
            // Both key lists are sorted, so Assert.Equal compares them element by element and a
            // key present in only one language fails at its position.
            Assert.Equal(enKeys, zhKeys);
        }

        [Fact]
        public void UpdateXmlReaders_ReadPresentValues_EmptyWhenAbsent()
        {
            // Only the folder of a fresh config path is used, as an empty place for the two XML
            // files.
            string strDir = Path.GetDirectoryName(NewConfigPath());
            string strVersion = Path.Combine(strDir, "ResourceXmlVersion.xml");
            string strResource = Path.Combine(strDir, "WeldefenDownloadResource.xml");
            File.WriteAllText(strVersion, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Resource><Version>1.0.1</Version></Resource>");
            // The first Item has another Name and Version 9.9.9, so the reader must choose the
            // item by its Name attribute, not by its place in the group.
            File.WriteAllText(strResource, "<Resource><Version>1.0.1</Version><WeldefenTool>"
                + "<Item Name=\"Other\"><Version>9.9.9</Version></Item>"
                + "<Item Name=\"ISP Tool\"><Version>2.0.8</Version><URL>https://cn/t.zip</URL><Size>12345</Size></Item>"
                + "</WeldefenTool></Resource>");

            Assert.Equal("1.0.1", OperateXML.GetXMLVersion(strVersion));
            Assert.Equal("2.0.8", OperateXML.GetURLDownloadXMLElement(strResource, "WeldefenTool", "ISP Tool", "Version"));
            Assert.Equal("https://cn/t.zip", OperateXML.GetURLDownloadXMLElement(strResource, "WeldefenTool", "ISP Tool", "URL"));

            // A missing child element, a missing item and a missing group each give an empty
            // string; so do a missing file and text that is not XML in GetXMLVersion, instead of
            // an exception.
            Assert.Equal("", OperateXML.GetURLDownloadXMLElement(strResource, "WeldefenTool", "ISP Tool", "URLEN"));
            Assert.Equal("", OperateXML.GetURLDownloadXMLElement(strResource, "WeldefenTool", "No Tool", "Version"));
            Assert.Equal("", OperateXML.GetURLDownloadXMLElement(strResource, "NoGroup", "ISP Tool", "Version"));
            Assert.Equal("", OperateXML.GetXMLVersion(Path.Combine(strDir, "missing.xml")));
            File.WriteAllText(strVersion, "not xml");
            Assert.Equal("", OperateXML.GetXMLVersion(strVersion));
        }
    }
}
