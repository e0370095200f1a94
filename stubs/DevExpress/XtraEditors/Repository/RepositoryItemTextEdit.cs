// Stand-in for DevExpress WinForms controls (DevExpress.XtraEditors.Repository): only the members the setup wizard uses.
namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// A text editor for grid cells; with a <see cref="PasswordChar"/> the cell shows and edits masked text.
    /// </summary>
    public class RepositoryItemTextEdit : RepositoryItem
    {
        public char PasswordChar { get; set; }
    }
}
