/*
 * Holds a fixed table of the chips the tool knows. Each row is built by Row from its ID, name,
 * series, flash size, sector size, bank 3 size and user system data location. GetDevice looks up
 * the ID a chip reports. It returns its own copy of the row, so callers can change fields such as
 * the flash size without touching the table.
 */
using System;

namespace RenvaTix
{
    /// <summary>
    /// 芯片型号信息: one row of the table of the parts the tool knows, keyed by the ID the chip
    /// reports (ATBL_GET_ID, 32 bits, high byte first).
    /// </summary>
    public class CDevice
    {
        public const uint FLASH_BASE = 0x08000000;

        /// <summary>
        /// Private, so only Row sets it; GetDevice compares against it.
        /// </summary>
        private uint m_nID = 0;
        public string m_StrName = string.Empty;
        public ShareParameter.MCUSERIALS m_MCUSerials;
        public uint m_IFlashSize = 0;        //KB
        public uint m_ISectorSize = 0;       //Bytes
        public bool m_haveBank3 = false;
        public uint m_Bank3Szie = 0;         //KB
        public uint m_UserSystemDataAddr = 0;
        /// <summary>
        /// The rows use either 48 or 512 here, a length in bytes.
        /// </summary>
        public int m_UserSystemDataLength = 0;

        /// <summary>
        /// Row arguments in order: ID, name, series, flash KB, sector bytes, bank 3 KB, user system
        /// data address and length. For example, 4032 KB with 4096-byte sectors gives 4032 * 1024 /
        /// 4096 = 1008 sectors. Several rows can share a series, and the lookup is linear.
        /// </summary>
        private static readonly CDevice[] m_ObTable =
        {
            Row(0x70010240, "AT32F403ZGT6", ShareParameter.MCUSERIALS.AT32F403_1, 1024, 2048, 16384, 0x1FFFF800, 48),
            Row(0x70010241, "AT32F403CBT6", ShareParameter.MCUSERIALS.AT32F403_2, 128, 1024, 0, 0x1FFFF800, 48),
            Row(0x70020240, "AT32F413RCT7", ShareParameter.MCUSERIALS.AT32F413, 256, 2048, 16384, 0x1FFFF800, 48),
            Row(0x70020241, "AT32F413C8T7", ShareParameter.MCUSERIALS.AT32F413, 64, 1024, 0, 0x1FFFF800, 48),
            Row(0x70030240, "AT32F415RCT7", ShareParameter.MCUSERIALS.AT32F415, 256, 2048, 0, 0x1FFFF800, 48),
            Row(0x70040240, "AT32WB415CCU7-7", ShareParameter.MCUSERIALS.AT32WB415, 256, 2048, 0, 0x1FFFF800, 48),
            Row(0x70050240, "AT32F407VGT7", ShareParameter.MCUSERIALS.AT32F407, 1024, 2048, 16384, 0x1FFFF800, 512),
            Row(0x70060240, "AT32F403AVGT7", ShareParameter.MCUSERIALS.AT32F403A, 1024, 2048, 16384, 0x1FFFF800, 512),
            Row(0x70070240, "AT32F421C8T7", ShareParameter.MCUSERIALS.AT32F421, 64, 1024, 0, 0x1FFFF800, 48),
            Row(0x70080240, "AT32F435ZMT7", ShareParameter.MCUSERIALS.AT32F435, 4032, 4096, 0, 0x1FFFC000, 512),
            Row(0x70080241, "AT32F435CCT7", ShareParameter.MCUSERIALS.AT32F435, 256, 2048, 0, 0x1FFFC000, 512),
            Row(0x70090240, "AT32F437ZMT7", ShareParameter.MCUSERIALS.AT32F437, 4032, 4096, 0, 0x1FFFC000, 512),
            Row(0x700A0240, "AT32F425R8T7", ShareParameter.MCUSERIALS.AT32F425, 64, 1024, 0, 0x1FFFF800, 48),
            Row(0x700B0240, "AT32L021C8T7", ShareParameter.MCUSERIALS.AT32L021, 64, 1024, 0, 0x1FFFF800, 48),
            Row(0x700C0240, "AT32F423VCT7", ShareParameter.MCUSERIALS.AT32F423, 256, 2048, 0, 0x1FFFF800, 512),
            Row(0x700D0240, "AT32F405RCT7", ShareParameter.MCUSERIALS.AT32F405, 256, 2048, 0, 0x1FFFF800, 512),
        };

        /// <summary>
        /// A bank 3 size of 0 means the part has no bank 3.
        /// </summary>
        private static CDevice Row(uint nID, string strName, ShareParameter.MCUSERIALS serials, uint nFlashSize, uint nSectorSize, uint nBank3Size, uint nUSDAddr, int nUSDLength)
        {
            CDevice obDevice = new CDevice();
            obDevice.m_nID = nID;
            obDevice.m_StrName = strName;
            obDevice.m_MCUSerials = serials;
            obDevice.m_IFlashSize = nFlashSize;
            obDevice.m_ISectorSize = nSectorSize;
            // Derived from the size, so for every row built here the flag and the size always
            // agree.
            obDevice.m_haveBank3 = nBank3Size > 0;
            obDevice.m_Bank3Szie = nBank3Size;
            obDevice.m_UserSystemDataAddr = nUSDAddr;
            obDevice.m_UserSystemDataLength = nUSDLength;
            return obDevice;
        }

        /// <summary>
        /// A copy of the row for this ID (Connect sets its flash size from the chip), or null for
        /// an ID the table does not hold.
        /// </summary>
        public static CDevice GetDevice(uint nID)
        {
            foreach (CDevice obDevice in m_ObTable)
            {
                if (obDevice.m_nID == nID)
                {
                    // MemberwiseClone is shallow. Every field is a number, an enum or a string, so
                    // the copy shares nothing that can be changed with the table.
                    return (CDevice)obDevice.MemberwiseClone();
                }
            }
            // Callers must handle null for a chip ID that no row matches.
            return null;
        }
    }
}
