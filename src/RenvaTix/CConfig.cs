using System;

namespace RenvaTix
{
    /// <summary>
    /// 配置文件 config.xml 读写  (SKELETON)
    /// </summary>
    public static class CConfig
    {
        public static bool hasFile() { return true; }
        public static string GetLanguage() { return ""; }
        public static void SetLanguage(string value, bool bSave) { }
        public static string GetPortType() { return ""; }
        public static void SetPortType(string value, bool bSave) { }
        public static string GetPortName() { return ""; }
        public static void SetPortName(string value, bool bSave) { }
        public static int GetParity() { return 2; }
        public static void SetParity(int value, bool bSave) { }
        public static int GetBaudRate() { return 115200; }
        public static void SetBaudRate(int value, bool bSave) { }
        public static int GetDataBits() { return 8; }
        public static void SetDataBits(int value, bool bSave) { }
        public static int GetTimeOut() { return 1; }
        public static void SetTimeOut(int value, bool bSave) { }
        public static int GetBootSwitch() { return 0; }
        public static void SetBootSwitch(int value, bool bSave) { }
        public static int GetBootOption() { return 0; }
        public static void SetBootOption(int value, bool bSave) { }
        public static int GetI2CAddr() { return 0; }
        public static void SetI2CAddr(int value, bool bSave) { }
        public static ulong GetI2CRate() { return 0; }
        public static void SetI2Rate(ulong value, bool bSave) { }
        public static byte GetI2CDutyCycle() { return 0; }
        public static void SetI2DutyCycle(byte value, bool bSave) { }
        public static string GetDFUVid() { return ""; }
        public static void SetDFUVid(string value, bool bSave) { }
        public static string GetDFUPid() { return ""; }
        public static void SetDFUPid(string value, bool bSave) { }
        public static string GetDFUSN() { return ""; }
        public static void SetDFUSN(string value, bool bSave) { }
        public static string GetDFUCheckItem() { return ""; }
        public static void SetDFUCheckItem(string value, bool bSave) { }
        public static string GetDownloadPath() { return ""; }
        public static void SetDownloadPath(string value, bool bSave) { }
        public static int GetMaxPortNums() { return 32; }
        public static void SetFAPMessageShow(bool value, bool bSave) { }
        public static void Save() { }
    }
}
