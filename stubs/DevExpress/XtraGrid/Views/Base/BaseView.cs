// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid.Views.Base): only the members the setup wizard uses.
using System.ComponentModel;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>
    /// A view of a <see cref="GridControl"/>: what it shows of the bound rows.
    /// </summary>
    public abstract class BaseView : ISupportInitialize
    {
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
