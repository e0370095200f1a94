// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid.Columns): only the members the setup wizard uses.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// The columns of a grid view; a column can be found by its field name.
    /// </summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        public GridColumn this[string fieldName]
        {
            get
            {
                return this.FirstOrDefault(column => column.FieldName == fieldName);
            }
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns)
            {
                Add(column);
            }
        }
    }
}
