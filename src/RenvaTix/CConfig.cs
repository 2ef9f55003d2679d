/*
 * Keeps config.xml in memory as one XDocument that every Get and Set accessor reads or changes
 * through GetValue and SetValue, under one lock. GetRoot loads the document on first use, and
 * loads it again whenever ShareParameter.ConfigFilePath names a different path. A missing file
 * gives an empty Config root. A missing element reads as the OperateXML default. A Set with bSave
 * false only changes memory, until Save or a later saving Set writes out the whole document.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace RenvaTix
{
    /// <summary>
    /// 配置文件 config.xml 读写。文件在第一次使用时读入内存，ConfigFilePath 改变时重新读入；
    /// bSave 为 true 时立即写回文件，为 false 时等到下一次 Save()。
    /// 文件中没有的项读作 OperateXML.CreateXMLFile 写入的默认值。
    /// </summary>
    public static class CConfig
    {
        /// <summary>
        /// When the path changes, this is replaced rather than merged, so Sets not yet saved to the
        /// old path are dropped.
        /// </summary>
        private static XDocument m_obDoc;        //内存中的配置
        /// <summary>
        /// Checked against ShareParameter.ConfigFilePath on every access; Save and SetValue write
        /// back to this path, the one the document was read from.
        /// </summary>
        private static string m_strDocPath;      //m_obDoc 读自的路径
        /// <summary>
        /// Every read, write and save takes this lock, so the reload in GetRoot and the XDocument
        /// are never used by two threads at once.
        /// </summary>
        private static readonly object m_obLock = new object();   //刷新串口线程也会读取配置

        /// <summary>
        /// Looks at the disk, not the in-memory document, so it stays false after Sets with bSave
        /// false until something saves.
        /// </summary>
        public static bool hasFile()
        {
            return File.Exists(ShareParameter.ConfigFilePath);
        }

        public static string GetLanguage() { return GetValue("Language"); }
        public static void SetLanguage(string value, bool bSave) { SetValue("Language", value, bSave); }
        public static string GetPortType() { return GetValue("PortType"); }
        public static void SetPortType(string value, bool bSave) { SetValue("PortType", value, bSave); }
        public static string GetPortName() { return GetValue("PortName"); }
        public static void SetPortName(string value, bool bSave) { SetValue("PortName", value, bSave); }
        /// <summary>
        /// The numeric getters use Convert, which throws FormatException on text that is not a
        /// number; a missing element reads its default instead, for example "2" here.
        /// </summary>
        public static int GetParity() { return Convert.ToInt32(GetValue("Parity")); }
        public static void SetParity(int value, bool bSave) { SetValue("Parity", value.ToString(), bSave); }
        public static int GetBaudRate() { return Convert.ToInt32(GetValue("BaudRate")); }
        public static void SetBaudRate(int value, bool bSave) { SetValue("BaudRate", value.ToString(), bSave); }
        public static int GetDataBits() { return Convert.ToInt32(GetValue("DataBits")); }
        public static void SetDataBits(int value, bool bSave) { SetValue("DataBits", value.ToString(), bSave); }
        public static int GetTimeOut() { return Convert.ToInt32(GetValue("TimeOut")); }
        public static void SetTimeOut(int value, bool bSave) { SetValue("TimeOut", value.ToString(), bSave); }
        public static int GetBootSwitch() { return Convert.ToInt32(GetValue("BootSwitch")); }
        public static void SetBootSwitch(int value, bool bSave) { SetValue("BootSwitch", value.ToString(), bSave); }
        public static int GetBootOption() { return Convert.ToInt32(GetValue("BootOption")); }
        public static void SetBootOption(int value, bool bSave) { SetValue("BootOption", value.ToString(), bSave); }
        public static int GetI2CAddr() { return Convert.ToInt32(GetValue("I2CAddr")); }
        public static void SetI2CAddr(int value, bool bSave) { SetValue("I2CAddr", value.ToString(), bSave); }
        /// <summary>
        /// SetI2Rate writes the same "I2CRate" element that this reads.
        /// </summary>
        public static ulong GetI2CRate() { return Convert.ToUInt64(GetValue("I2CRate")); }
        public static void SetI2Rate(ulong value, bool bSave) { SetValue("I2CRate", value.ToString(), bSave); }
        public static byte GetI2CDutyCycle() { return Convert.ToByte(GetValue("I2CDutyCycle")); }
        public static void SetI2DutyCycle(byte value, bool bSave) { SetValue("I2CDutyCycle", value.ToString(), bSave); }
        public static string GetDFUVid() { return GetValue("DFUVid"); }
        public static void SetDFUVid(string value, bool bSave) { SetValue("DFUVid", value, bSave); }
        public static string GetDFUPid() { return GetValue("DFUPid"); }
        public static void SetDFUPid(string value, bool bSave) { SetValue("DFUPid", value, bSave); }
        public static string GetDFUSN() { return GetValue("DFUSN"); }
        public static void SetDFUSN(string value, bool bSave) { SetValue("DFUSN", value, bSave); }
        public static string GetDFUCheckItem() { return GetValue("DFUCheckItem"); }
        public static void SetDFUCheckItem(string value, bool bSave) { SetValue("DFUCheckItem", value, bSave); }
        public static string GetDownloadPath() { return GetValue("DownloadPath"); }
        public static void SetDownloadPath(string value, bool bSave) { SetValue("DownloadPath", value, bSave); }
        /// <summary>
        /// There is no setter for this item, so it changes only when the file itself is edited.
        /// </summary>
        public static int GetMaxPortNums() { return Convert.ToInt32(GetValue("MaxPortNums")); }
        /// <summary>
        /// bool.ToString() stores "True" or "False", the same form as the default "True".
        /// </summary>
        public static void SetFAPMessageShow(bool value, bool bSave) { SetValue("FAPMessageShow", value.ToString(), bSave); }

        /// <summary>
        /// 把内存中的配置写回文件
        /// </summary>
        public static void Save()
        {
            lock (m_obLock)
            {
                // Called first so that a Save before any read still loads the document (or makes
                // an empty one) and sets m_strDocPath, instead of using a null m_obDoc.
                GetRoot();
                m_obDoc.Save(m_strDocPath);
            }
        }

        /// <summary>
        /// 当前配置文件的根元素，必要时从文件读入（文件不存在时为空配置）
        /// </summary>
        private static XElement GetRoot()
        {
            // Reloads on first use, or when the configured path string differs at all. Even a
            // different spelling of the same file counts as a change.
            if (m_obDoc == null || m_strDocPath != ShareParameter.ConfigFilePath)
            {
                m_strDocPath = ShareParameter.ConfigFilePath;
                // XDocument.Load throws on malformed XML, and nothing here catches it. With no
                // file, the first saving Set creates one that holds only the items that were set.
                m_obDoc = File.Exists(m_strDocPath) ? XDocument.Load(m_strDocPath) : new XDocument(new XElement(OperateXML.CONFIG_ROOT));
            }
            return m_obDoc.Root;
        }

        private static string GetValue(string strName)
        {
            lock (m_obLock)
            {
                XElement element = GetRoot().Element(strName);
                // An element that is present but empty returns "", not the default.
                return element != null ? element.Value : OperateXML.GetDefault(strName);
            }
        }

        private static void SetValue(string strName, string strValue, bool bSave)
        {
            lock (m_obLock)
            {
                // SetElementValue updates the element, or adds it at the end of the root if it is
                // absent.
                GetRoot().SetElementValue(strName, strValue);
                if (bSave)
                {
                    // Writes the whole document, so any earlier Sets that had bSave false are
                    // saved here too.
                    m_obDoc.Save(m_strDocPath);
                }
            }
        }
    }
}
