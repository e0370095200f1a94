// Stand-in for DevExpress WinForms controls (DevExpress.XtraWizard): only the members the setup wizard uses.
using System;
using System.ComponentModel;

namespace DevExpress.XtraWizard
{
    public enum WizardStyle
    {
        WizardAero
    }

    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

    /// <summary>
    /// Raised before the wizard shows <see cref="Page"/>; set Cancel to stay on the current page.
    /// </summary>
    public class WizardPageChangingEventArgs : CancelEventArgs
    {
        public WizardPageChangingEventArgs(BaseWizardPage page)
        {
            Page = page;
        }

        public BaseWizardPage Page { get; }
    }

    /// <summary>
    /// Raised after the wizard has shown <see cref="Page"/>.
    /// </summary>
    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(BaseWizardPage page)
        {
            Page = page;
        }

        public BaseWizardPage Page { get; }
    }
}
