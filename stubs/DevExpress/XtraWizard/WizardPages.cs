// Stand-in for DevExpress WinForms controls (DevExpress.XtraWizard): only the members the setup wizard uses.
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    /// <summary>
    /// A page of a <see cref="WizardControl"/>: a panel holding the page's controls; its Text is the page title.
    /// </summary>
    public class BaseWizardPage : Panel
    {
    }

    /// <summary>
    /// The first page of a wizard.
    /// </summary>
    public class WelcomeWizardPage : BaseWizardPage
    {
    }

    /// <summary>
    /// An inner page of a wizard, with a description under its title.
    /// </summary>
    public class WizardPage : BaseWizardPage
    {
        public string DescriptionText { get; set; }
    }

    /// <summary>
    /// The last page of a wizard.
    /// </summary>
    public class CompletionWizardPage : BaseWizardPage
    {
    }
}
