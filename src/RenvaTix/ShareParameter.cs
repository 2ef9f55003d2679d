/*
 * Keeps process-wide values the program shares: the config file path, the current directory and
 * the language, which starts as "en-US". It also defines the MCU series list and a
 * string-to-integer helper that returns 0 instead of throwing.
 */
using System;

namespace RenvaTix
{
    /// <summary>
    /// 全局共享参数
    /// </summary>
    public static class ShareParameter
    {
        public static string ConfigFilePath = string.Empty;   //配置文件路径
        public static string strCurrentDir = string.Empty;    //当前目录
        public static string Language = "en-US";              //当前语言

        /// <summary>
        /// MCU系列
        /// </summary>
        public enum MCUSERIALS
        {
            AT32F403_1,
            AT32F403_2,
            AT32F413,
            AT32F415,
            AT32WB415,
            AT32F407,
            AT32F403A,
            AT32F421,
            AT32F435,
            AT32F437,
            AT32F425,
            AT32L021,
            AT32F423,
            AT32F405
        }

        /// <summary>
        /// 字符串转整数，无法转换时返回0
        /// </summary>
        public static int StringToInt32(string str, int fromBase)
        {
            try
            {
                // A null string gives 0 here. A malformed or overflowing string, or a base other
                // than 2, 8, 10 or 16, throws and lands in the catch, so ("1G", 16) also gives 0.
                // A genuine "0" cannot be told apart from a failure.
                return Convert.ToInt32(str, fromBase);
            }
            catch
            {
                return 0;
            }
        }
    }
}
