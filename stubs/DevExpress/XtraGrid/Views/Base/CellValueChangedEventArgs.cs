// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid.Views.Base): only the members the setup wizard uses.
using System;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>
    /// The user has changed the value of the cell in row <see cref="RowHandle"/> (the index in the bound list)
    /// and <see cref="Column"/>.
    /// </summary>
    public class CellValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike DevExpress's args, these carry no Value.
        /// </summary>
        public CellValueChangedEventArgs(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }
    }
}
