using System;

namespace RenvaTix
{
    /// <summary>
    /// Bootloader 用户系统数据操作 (SKELETON, merged into CBootLoader.cs at the end)
    /// </summary>
    public partial class CBootLoader
    {
        public int GetUserSystemData() { return 0; }
        public int SetUserSystemData() { return 0; }
        public int SaveUserSystemDatatoFile(string strFile) { return 0; }
        public int LoadUserSystemDataFromFile(string strFile) { return 0; }
    }
}
