/*
 * Holds the one table of config items and their defaults. That table both writes a fresh
 * config.xml and answers CConfig for items the file lacks. Other methods add an EXTFlash group to
 * the file, or read a Version or a grouped Item value from other XML files. Those readers go
 * through Load, which turns any read or parse failure into null, so they return "" instead of
 * throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RenvaTix
{
    /// <summary>
    /// XML 文件操作：默认配置文件 config.xml，以及在线升级下载的版本文件和资源文件
    /// </summary>
    public static class OperateXML
    {
        /// <summary>
        /// config.xml 的根元素名
        /// </summary>
        internal const string CONFIG_ROOT = "Config";

        /// <summary>
        /// 配置项及其默认值，按写入 config.xml 的顺序。CConfig 读不到某项时也取这里的值。
        /// </summary>
        private static readonly string[,] m_StrDefaults =
        {
            { "Language", "" },
            { "PortType", "UART" },
            { "PortName", "COM1" },
            { "Parity", "2" },
            { "BaudRate", "115200" },
            { "DataBits", "8" },
            { "TimeOut", "1" },
            { "BootSwitch", "0" },
            { "BootOption", "0" },
            { "I2CAddr", "80" },
            { "I2CRate", "100000" },
            { "I2CDutyCycle", "0" },
            { "DFUVid", "" },
            { "DFUPid", "" },
            { "DFUSN", "" },
            { "DFUCheckItem", "" },
            { "DownloadPath", "" },
            { "MaxPortNums", "32" },
            { "FAPMessageShow", "True" }
        };

        /// <summary>
        /// 配置项的默认值
        /// </summary>
        internal static string GetDefault(string strName)
        {
            // Linear scan over the rows; GetLength(0) is the row count. For example, "BaudRate"
            // returns "115200".
            for (int i = 0; i < m_StrDefaults.GetLength(0); i++)
            {
                // An ordinal, case-sensitive match, so "baudrate" finds nothing.
                if (m_StrDefaults[i, 0] == strName)
                {
                    return m_StrDefaults[i, 1];
                }
            }
            // An unknown name gives "", which the numeric getters in CConfig would then fail to
            // convert.
            return string.Empty;
        }

        /// <summary>
        /// 写入默认的 config.xml
        /// </summary>
        public static void CreateXMLFile()
        {
            XElement root = new XElement(CONFIG_ROOT);
            for (int i = 0; i < m_StrDefaults.GetLength(0); i++)
            {
                // One element per row, in table order, each holding its default text.
                root.Add(new XElement(m_StrDefaults[i, 0], m_StrDefaults[i, 1]));
            }
            // Overwrites any existing file. CConfig keeps its in-memory copy while the path is the
            // same, so its next saving Set writes that copy back over this file.
            new XDocument(root).Save(ShareParameter.ConfigFilePath);
        }

        /// <summary>
        /// 在 config.xml 中加入外部 Flash（Bank3）信息：ATBL_EnableBank3 的 FlashType、FlashSize（字节）、FlashDA
        /// </summary>
        public static void AddEXTFlashInfo()
        {
            // Reads the disk directly rather than through CConfig, and throws if the file is
            // missing or malformed.
            XDocument doc = XDocument.Load(ShareParameter.ConfigFilePath);
            // Add always appends, so calling this twice leaves two EXTFlash groups. 4194304 bytes
            // is 4096 KB.
            doc.Root.Add(new XElement("EXTFlash",
                new XElement("FlashType", "1"),
                new XElement("FlashSize", "4194304"),
                new XElement("FlashDA", "0")));
            // A later save from CConfig's in-memory copy, loaded before this call, would write the
            // file without this group.
            doc.Save(ShareParameter.ConfigFilePath);
        }

        /// <summary>
        /// 根元素下 Version 的文本，读不到时为空
        /// </summary>
        public static string GetXMLVersion(string strFile)
        {
            // A file that is missing or cannot be parsed reads as an empty version.
            XDocument doc = Load(strFile);
            if (doc == null)
            {
                return string.Empty;
            }
            // Takes the first Version child of the root; FirstOrDefault gives null when there is
            // none, and that becomes "".
            return doc.Root.Elements("Version").Select(e => e.Value).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// 根元素/strGroup/Item[@Name=strName]/strElement 的文本，读不到时为空
        /// </summary>
        public static string GetURLDownloadXMLElement(string strFile, string strGroup, string strName, string strElement)
        {
            XDocument doc = Load(strFile);
            if (doc == null)
            {
                return string.Empty;
            }
            // With strGroup "A", strName "B" and strElement "C", this matches <A><Item
            // Name="B"><C>text</C> under the root and returns "text". It returns the first match
            // in document order. An Item with no Name attribute casts to null and never matches a
            // non-null name.
            return doc.Root.Elements(strGroup).Elements("Item")
                .Where(e => (string)e.Attribute("Name") == strName)
                .Elements(strElement).Select(e => e.Value).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// 文件不存在或无法解析时返回 null
        /// </summary>
        private static XDocument Load(string strFile)
        {
            // Any exception, such as a missing file, bad XML or a denied access, becomes null. A
            // successful load always has a root element, so callers can use Root after the null
            // check.
            try
            {
                return XDocument.Load(strFile);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
