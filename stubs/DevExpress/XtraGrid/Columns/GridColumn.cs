// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid.Columns): only the members the setup wizard uses.
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// A column of a grid view: the row property <see cref="FieldName"/>, shown (with that header) when
    /// <see cref="Visible"/>, in <see cref="VisibleIndex"/> order.
    /// </summary>
    public class GridColumn
    {
        public RepositoryItem ColumnEdit { get; set; }

        public string FieldName { get; set; }

        public int MinWidth { get; set; }

        public string Name { get; set; }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public bool Visible { get; set; }

        public int VisibleIndex { get; set; }

        public int Width { get; set; }
    }

    /// <summary>
    /// Whether the user may edit a column's cells (editable unless ReadOnly or not AllowEdit).
    /// </summary>
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool AllowFocus { get; set; } = true;

        public bool ReadOnly { get; set; }
    }
}
