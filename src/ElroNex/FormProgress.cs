using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class FormProgress : Form
    {
        public FormProgress(FormMain obMainForm, CCom obCCom)
        {
        }
    }
}
