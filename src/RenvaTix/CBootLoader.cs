using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// Bootloader 操作 (SKELETON)
    /// </summary>
    public partial class CBootLoader
    {
        public delegate void DownloadProgressDelegate(int iPercent);

        public IntPtr m_hHandle = IntPtr.Zero;
        public CDevice m_ObDevice = null;
        public CUserSystemData m_ObUserSystemData = null;
        public byte m_BID = 0;
        public bool m_bHasJumpToUserProgram = false;

        public int Connect() { return 0; }
        public bool IsNeedReeonnect() { return false; }
        public int GetUID(byte[] uid) { return 0; }
        public int DownloadHexFile(string strFile, DownloadProgressDelegate progress) { return 0; }
        /// Reads an Intel hex file into contiguous blocks keyed by start address; ATBLLIB.SUCCESS or ATBLLIB.INPUT_PARAMS_ERROR for a bad file.
        internal static int ReadHexFile(string strFile, SortedList<uint, byte[]> lsBlocks) { return 0; }
    }
}
