// Stand-in for DevExpress WinForms controls (DevExpress.XtraGrid): only the members the setup wizard uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// A grid bound to <see cref="DataSource"/> (a list, or a BindingSource), shown in a DataGridView with the
    /// visible columns of its <see cref="MainView"/>. The user edits cells in place; a committed edit raises the
    /// view's CellValueChanged. A column whose ColumnEdit is a <see cref="RepositoryItemTextEdit"/> with a
    /// PasswordChar shows and edits its text masked.
    /// </summary>
    public class GridControl : Control, ISupportInitialize
    {
        private readonly DataGridView _grid;
        private object _dataSource;
        private BaseView _mainView;

        public GridControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.CellValueChanged += GridCellValueChanged;
            _grid.CellPainting += GridCellPainting;
            _grid.EditingControlShowing += GridEditingControlShowing;
            Controls.Add(_grid);
        }

        public object DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
                Bind();
            }
        }

        public BaseView MainView
        {
            get
            {
                return _mainView;
            }
            set
            {
                _mainView = value;
                Bind();
            }
        }

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            Bind();
        }

        internal void RefreshRow(int rowHandle)
        {
            _grid.InvalidateRow(rowHandle);
        }

        private void Bind()
        {
            _grid.DataSource = null;
            _grid.Columns.Clear();

            var view = _mainView as GridView;
            if (view != null)
            {
                foreach (var column in view.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
                {
                    // The header shows the column's field name, because these columns carry no
                    // caption; DevExpress shows a column's Caption when one is set.
                    _grid.Columns.Add(new DataGridViewTextBoxColumn
                    {
                        Name = column.FieldName,
                        DataPropertyName = column.FieldName,
                        HeaderText = column.FieldName,
                        MinimumWidth = Math.Max(column.MinWidth, 2),
                        FillWeight = Math.Max(column.Width, 1),
                        ReadOnly = column.OptionsColumn.ReadOnly || !column.OptionsColumn.AllowEdit,
                        Tag = column
                    });
                }
            }

            _grid.DataSource = _dataSource;
        }

        private GridColumn ColumnAt(int columnIndex)
        {
            return columnIndex < 0 ? null : _grid.Columns[columnIndex].Tag as GridColumn;
        }

        private char PasswordCharAt(int columnIndex)
        {
            var column = ColumnAt(columnIndex);
            var textEdit = column == null ? null : column.ColumnEdit as RepositoryItemTextEdit;
            return textEdit == null ? '\0' : textEdit.PasswordChar;
        }

        private void GridCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var view = _mainView as GridView;
            var column = ColumnAt(e.ColumnIndex);
            if (view != null && column != null && e.RowIndex >= 0)
            {
                view.RaiseCellValueChanged(new CellValueChangedEventArgs(e.RowIndex, column));
            }
        }

        private void GridCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            var passwordChar = PasswordCharAt(e.ColumnIndex);
            if (e.RowIndex < 0 || passwordChar == '\0')
            {
                return;
            }

            e.PaintBackground(e.CellBounds, true);
            var text = new string(passwordChar, e.Value == null ? 0 : e.Value.ToString().Length);
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            if (selected)
            {
                // Mono's PaintBackground leaves out the selection colour; without it the selected mask is white on white
                using (var selection = new SolidBrush(e.CellStyle.SelectionBackColor))
                {
                    e.Graphics.FillRectangle(selection, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
                }
            }

            TextRenderer.DrawText(e.Graphics, text, e.CellStyle.Font, e.CellBounds,
                selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.Handled = true;
        }

        private void GridEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var textBox = e.Control as TextBox;
            if (textBox != null)
            {
                textBox.PasswordChar = PasswordCharAt(_grid.CurrentCell.ColumnIndex);
            }
        }
    }
}
