using System;

namespace RenvaTix
{
    /// <summary>
    /// ATBLLIB 返回值 -> MainResource 字符串名 (SKELETON)
    /// </summary>
    public static class CResult
    {
        public static string GetInfoStringName(int nResult) { return ""; }
    }
}
