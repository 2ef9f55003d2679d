using System;

namespace RenvaTix
{
    /// <summary>
    /// XML 文件操作 (SKELETON)
    /// </summary>
    public static class OperateXML
    {
        public static void CreateXMLFile() { }
        public static void AddEXTFlashInfo() { }
        public static string GetXMLVersion(string strFile) { return ""; }
        public static string GetURLDownloadXMLElement(string strFile, string strGroup, string strName, string strElement) { return ""; }
    }
}
