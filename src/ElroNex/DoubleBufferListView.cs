/*
 * Turns on the control's double buffering so that repeated repaints draw off-screen first.
 */
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// 双缓冲 ListView，定时刷新时不闪烁
    /// </summary>
    public class DoubleBufferListView : ListView
    {
        public DoubleBufferListView()
        {
            this.DoubleBuffered = true;
        }
    }
}
