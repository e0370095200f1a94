// Stand-in for DevExpress WinForms controls (DevExpress.XtraSplashScreen): only the members the setup wizard uses.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    /// <summary>
    /// Shows a wait form (a new instance of the form type it was given, which needs a public parameterless
    /// constructor) over the parent form, and closes it. Showing while shown, or closing while closed, does nothing.
    /// The wait form is shown on the caller's thread and painted once before the caller's work blocks it.
    /// </summary>
    public class SplashScreenManager
    {
        private readonly Form _parentForm;
        private readonly Type _waitFormType;
        private Form _waitForm;

        public SplashScreenManager(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            _parentForm = parentForm;
            _waitFormType = waitFormType;
        }

        public void ShowWaitForm()
        {
            if (_waitForm != null)
            {
                return;
            }

            _waitForm = (Form)Activator.CreateInstance(_waitFormType);
            if (_parentForm != null && _parentForm.Visible)
            {
                _waitForm.StartPosition = FormStartPosition.Manual;
                _waitForm.Location = new System.Drawing.Point(
                    _parentForm.Left + (_parentForm.Width - _waitForm.Width) / 2,
                    _parentForm.Top + (_parentForm.Height - _waitForm.Height) / 2);
                _waitForm.Show(_parentForm);
            }
            else
            {
                _waitForm.StartPosition = FormStartPosition.CenterScreen;
                _waitForm.Show();
            }

            Application.DoEvents();
        }

        public void CloseWaitForm()
        {
            if (_waitForm == null)
            {
                return;
            }

            _waitForm.Close();
            _waitForm.Dispose();
            _waitForm = null;
        }
    }
}
