using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class ProgressBarForm : Form
    {
        public void SetProgress(int nMax, int nCurrent) { }
        public void SetAllProgress() { }
        public void SetOprationInfo(string strInfo) { }
        public void CloseBar() { }
    }
}
