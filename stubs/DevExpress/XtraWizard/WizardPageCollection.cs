// Stand-in for DevExpress WinForms controls (DevExpress.XtraWizard): only the members the setup wizard uses.
using System.Collections.ObjectModel;

namespace DevExpress.XtraWizard
{
    /// <summary>
    /// The pages of a <see cref="WizardControl"/>, in the order the wizard walks them.
    /// </summary>
    public class WizardPageCollection : Collection<BaseWizardPage>
    {
        private readonly WizardControl _owner;

        internal WizardPageCollection(WizardControl owner)
        {
            _owner = owner;
        }

        public void AddRange(BaseWizardPage[] pages)
        {
            foreach (var page in pages)
            {
                Add(page);
            }
        }

        protected override void InsertItem(int index, BaseWizardPage item)
        {
            base.InsertItem(index, item);
            _owner.PageAdded(item);
        }
    }
}
