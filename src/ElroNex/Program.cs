/*
 * Starts the WinForms application with visual styles enabled and runs FormMain as the main window.
 */
using System;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// 程序入口
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
