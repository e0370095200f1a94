using System.Drawing;
using System.Windows.Forms;

namespace ServerComponent.Wizard.View
{
    /// <summary>
    /// The wait form the wizard shows (through its SplashScreenManager) while it works.
    /// </summary>
    public class PleaseWait : Form
    {
        public PleaseWait()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(200, 60);
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
