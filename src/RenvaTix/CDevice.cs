using System;

namespace RenvaTix
{
    /// <summary>
    /// 芯片型号信息 (SKELETON)
    /// </summary>
    public class CDevice
    {
        public string m_StrName = string.Empty;
        public ShareParameter.MCUSERIALS m_MCUSerials;
        public uint m_IFlashSize = 0;        //KB
        public uint m_ISectorSize = 0;       //Bytes
        public bool m_haveBank3 = false;
        public uint m_Bank3Szie = 0;
        public uint m_UserSystemDataAddr = 0;
        public int m_UserSystemDataLength = 0;
    }
}
