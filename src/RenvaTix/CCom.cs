using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// 一个端口（串口或DFU设备）(SKELETON)
    /// </summary>
    public class CCom
    {
        public enum BootSwitch
        {
            MANUAL,
            AUTO
        }

        public static List<int> m_LsSupSpeedInBaud = new List<int> { 115200 };
        public static List<int> m_LsSupiBit = new List<int> { 8 };
        public static List<int> m_LsSupiTimeOut = new List<int> { 1 };
        public static List<ulong> m_LsSupiI2CRate = new List<ulong> { 100000 };

        public string m_StrPortName = string.Empty;
        public CBootLoader m_ObBootLoader = null;
        public IntPtr m_hHandle = IntPtr.Zero;

        public int Open() { return 0; }
        public int Close() { return 0; }
        public bool IsOpen() { return false; }
        public int SetSettings(int nSpeedInBaud, int nDataBits, int nParity) { return 0; }
        public int SetTimeOut(int nTimeOut) { return 0; }
        public int SetI2CSettings(uint nAddr, ulong nRate, byte nDutyCycle) { return 0; }
        public void SetBootSwitch(BootSwitch bootSwitch) { }
        public void SetBootOptionIndex(int nIndex) { }
    }
}
