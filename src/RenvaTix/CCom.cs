using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// 一个端口（串口或DFU设备）: one link and its bootloader. Settings are kept until Open()
    /// hands them to the library. Results are ATBLLIB codes, 0 for success.
    /// </summary>
    public class CCom
    {
        /// <summary>
        /// MANUAL: the user sets BOOT0 and resets the chip; AUTO: Connect drives them through RTS
        /// and DTR as the boot option says (see CBootLoader.m_BootOptions).
        /// </summary>
        public enum BootSwitch
        {
            MANUAL,
            AUTO
        }

        public static List<int> m_LsSupSpeedInBaud = new List<int> { 1200, 2400, 4800, 9600, 14400, 19200, 38400, 57600, 115200, 128000, 230400, 256000, 460800, 921600 };
        public static List<int> m_LsSupiBit = new List<int> { 5, 6, 7, 8 };
        public static List<int> m_LsSupiTimeOut = new List<int> { 1, 2, 3, 4, 5, 10 };   //seconds
        public static List<ulong> m_LsSupiI2CRate = new List<ulong> { 100000, 400000, 1000000 };

        public string m_StrPortName = string.Empty;
        public CBootLoader m_ObBootLoader = null;
        public IntPtr m_hHandle = IntPtr.Zero;

        internal int m_nType = 0;          //interface type, as CComManager.SetInterfaceType
        internal int m_nPortNum = 0;       //COM number, or DFU device index
        internal int m_nSpeedInBaud = 115200;
        internal int m_nDataBits = 8;
        internal int m_nParity = 2;        //0 None, 1 Odd, 2 Even
        internal int m_nTimeOut = 1000;    //ms
        internal uint m_nI2CAddr = 0;
        internal ulong m_nI2CRate = 100000;
        internal byte m_nI2CDutyCycle = 0;
        internal BootSwitch m_BootSwitch = BootSwitch.MANUAL;
        internal int m_nBootOption = 0;
        internal bool m_bOpenedByCaller = false;   //Open() called (not only by a listing)

        public CCom()
        {
            m_ObBootLoader = new CBootLoader();
            m_ObBootLoader.m_ObCCom = this;
        }

        public int Open()
        {
            m_bOpenedByCaller = true;
            return OpenPort();
        }

        internal int OpenPort()
        {
            if (IsOpen())
            {
                return ATBLLIB.SUCCESS;
            }
            int nRet = ATBLLIB.SetCOMSettings(out m_hHandle, m_nPortNum, m_nSpeedInBaud, m_nDataBits, m_nParity, 1.0f);
            m_ObBootLoader.m_hHandle = m_hHandle;
            if (nRet == ATBLLIB.SUCCESS)
            {
                nRet = ATBLLIB.Interface_Open(m_hHandle);
            }
            if (nRet == ATBLLIB.SUCCESS)
            {
                nRet = ATBLLIB.SetTimeOut(m_hHandle, (uint)m_nTimeOut);
            }
            return nRet;
        }

        public int Close()
        {
            if (m_hHandle == IntPtr.Zero)
            {
                return ATBLLIB.SUCCESS;
            }
            return ATBLLIB.Interface_Close(m_hHandle);
        }

        public bool IsOpen()
        {
            return (m_hHandle != IntPtr.Zero) && (ATBLLIB.Interface_is_Open(m_hHandle) != 0);
        }

        /// <summary>
        /// Serial type: baud rate, data bits and parity 0..2. An open link is reopened with the
        /// new settings.
        /// </summary>
        public int SetSettings(int nSpeedInBaud, int nDataBits, int nParity)
        {
            m_nSpeedInBaud = nSpeedInBaud;
            m_nDataBits = nDataBits;
            m_nParity = nParity;
            if (IsOpen())
            {
                Close();
                return Open();
            }
            return ATBLLIB.SUCCESS;
        }

        /// <summary>
        /// In ms.
        /// </summary>
        public int SetTimeOut(int nTimeOut)
        {
            m_nTimeOut = nTimeOut;
            if (IsOpen())
            {
                return ATBLLIB.SetTimeOut(m_hHandle, (uint)nTimeOut);
            }
            return ATBLLIB.SUCCESS;
        }

        /// <summary>
        /// Passed to the handshake of the I2C types.
        /// </summary>
        public int SetI2CSettings(uint nAddr, ulong nRate, byte nDutyCycle)
        {
            m_nI2CAddr = nAddr;
            m_nI2CRate = nRate;
            m_nI2CDutyCycle = nDutyCycle;
            return ATBLLIB.SUCCESS;
        }

        public void SetBootSwitch(BootSwitch bootSwitch)
        {
            m_BootSwitch = bootSwitch;
        }

        public void SetBootOptionIndex(int nIndex)
        {
            m_nBootOption = nIndex;
        }
    }
}
