// Stand-in for DevExpress WinForms controls (DevExpress.XtraEditors): only the members the setup wizard uses.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// The wizard's base form: a plain WinForms form.
    /// </summary>
    public class XtraForm : Form
    {
    }
}
