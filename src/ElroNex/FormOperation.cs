using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class FormOperation : Form
    {
        public FormOperation(FormMain obMainForm, CCom obCCom)
        {
        }
    }
}
