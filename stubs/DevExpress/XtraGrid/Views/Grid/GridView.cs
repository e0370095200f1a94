// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid.Views.Grid): only the members the setup wizard uses.
using System.Collections;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// The table view of a <see cref="XtraGrid.GridControl"/>: its <see cref="Columns"/>, and the cells of the
    /// bound list read and written by row handle (the index in the list) and field name.
    /// </summary>
    public class GridView : BaseView
    {
        public event CellValueChangedEventHandler CellValueChanged;

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public object DataSource
        {
            get
            {
                return GridControl == null ? null : GridControl.DataSource;
            }
        }

        public int DetailHeight { get; set; }

        public GridControl GridControl { get; set; }

        public string Name { get; set; }

        public OptionsCustomization OptionsCustomization { get; } = new OptionsCustomization();

        public OptionsView OptionsView { get; } = new OptionsView();

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRowObject(rowHandle);
            return TypeDescriptor.GetProperties(row)[fieldName].GetValue(row);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRowObject(rowHandle);
            TypeDescriptor.GetProperties(row)[column.FieldName].SetValue(row, value);
            GridControl.RefreshRow(rowHandle);
        }

        internal void RaiseCellValueChanged(CellValueChangedEventArgs e)
        {
            CellValueChanged?.Invoke(this, e);
        }

        private object GetRowObject(int rowHandle)
        {
            return ((IList)DataSource)[rowHandle];
        }
    }

    /// <summary>
    /// Whether the user may group rows (the grid never groups).
    /// </summary>
    public class OptionsCustomization
    {
        public bool AllowGroup { get; set; }
    }

    /// <summary>
    /// Whether the group panel is shown (the grid has none).
    /// </summary>
    public class OptionsView
    {
        public bool ShowGroupPanel { get; set; }
    }
}
