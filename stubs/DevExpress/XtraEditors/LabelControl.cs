// Stand-in for DevExpress WinForms controls (DevExpress.XtraEditors): only the members the setup wizard uses.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A WinForms label, sized to its text, whose text colour can be set through <see cref="Appearance"/>.
    /// </summary>
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }
    }

    /// <summary>
    /// The colour of a control; applied to it once <see cref="AppearanceOptions.UseForeColor"/> is set.
    /// </summary>
    public class AppearanceObject
    {
        private readonly Control _owner;
        private Color _foreColor;

        internal AppearanceObject(Control owner)
        {
            _owner = owner;
            Options = new AppearanceOptions(this);
        }

        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
                Apply();
            }
        }

        public AppearanceOptions Options { get; }

        internal void Apply()
        {
            if (Options.UseForeColor)
            {
                _owner.ForeColor = _foreColor;
            }
        }
    }

    /// <summary>
    /// Which colours of an <see cref="AppearanceObject"/> are used.
    /// </summary>
    public class AppearanceOptions
    {
        private readonly AppearanceObject _appearance;
        private bool _useForeColor;

        internal AppearanceOptions(AppearanceObject appearance)
        {
            _appearance = appearance;
        }

        public bool UseForeColor
        {
            get
            {
                return _useForeColor;
            }
            set
            {
                _useForeColor = value;
                _appearance.Apply();
            }
        }
    }
}
