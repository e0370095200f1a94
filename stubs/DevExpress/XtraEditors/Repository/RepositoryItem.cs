// Stand-in for DevExpress WinForms controls (DevExpress.XtraEditors.Repository): only the members the setup wizard uses.
using System.ComponentModel;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The editor settings of a grid column (<see cref="DevExpress.XtraGrid.Columns.GridColumn.ColumnEdit"/>).
    /// </summary>
    public class RepositoryItem : ISupportInitialize
    {
        public bool AutoHeight { get; set; }

        public string Name { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
