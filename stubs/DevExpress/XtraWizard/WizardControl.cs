// Stand-in for DevExpress WinForms controls (DevExpress.XtraWizard): only the members the setup wizard uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    /// <summary>
    /// Shows one of its <see cref="Pages"/> at a time, under a header with the page's title (and description),
    /// above Back, Next (Finish on the last page) and Cancel buttons. Moving to a page raises
    /// <see cref="SelectedPageChanging"/> (which may cancel) and then <see cref="SelectedPageChanged"/>;
    /// Finish raises <see cref="FinishClick"/> and Cancel raises <see cref="CancelClick"/>.
    /// </summary>
    public class WizardControl : Control, ISupportInitialize
    {
        private const int HeaderHeight = 64;
        private const int ButtonBarHeight = 48;
        private const int Spacing = 12;
        private const int ButtonWidth = 75;
        private const int ButtonHeight = 23;

        private readonly Button _backButton;
        private readonly Button _nextButton;
        private readonly Button _cancelButton;
        private BaseWizardPage _selectedPage;

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);
            _backButton = CreateButton("< Back", BackButtonClick);
            _nextButton = CreateButton("Next >", NextButtonClick);
            _cancelButton = CreateButton("Cancel", CancelButtonClick);
            Controls.AddRange(new Control[] { _backButton, _nextButton, _cancelButton });
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public event WizardPageChangingEventHandler SelectedPageChanging;

        public event WizardPageChangedEventHandler SelectedPageChanged;

        public event CancelEventHandler CancelClick;

        public event CancelEventHandler FinishClick;

        public WizardPageCollection Pages { get; }

        /// <summary>
        /// The stub only stores this value and draws the same header and buttons whatever it holds,
        /// while DevExpress changes the wizard's look with its style.
        /// </summary>
        public WizardStyle WizardStyle { get; set; }

        public void SetNextPage()
        {
            MoveTo(Pages.IndexOf(_selectedPage) + 1);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void PageAdded(BaseWizardPage page)
        {
            if (!Controls.Contains(page))
            {
                Controls.Add(page);
            }

            if (_selectedPage == null)
            {
                _selectedPage = page;
            }

            ShowSelectedPage();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            var pageBounds = new Rectangle(Spacing, HeaderHeight, Width - 2 * Spacing, Height - HeaderHeight - ButtonBarHeight);
            if (pageBounds.Width > 0 && pageBounds.Height > 0)
            {
                foreach (var page in Pages)
                {
                    page.Bounds = pageBounds;
                }
            }

            var top = Height - (ButtonBarHeight + ButtonHeight) / 2;
            _cancelButton.SetBounds(Width - Spacing - ButtonWidth, top, ButtonWidth, ButtonHeight);
            _nextButton.SetBounds(_cancelButton.Left - Spacing - ButtonWidth, top, ButtonWidth, ButtonHeight);
            _backButton.SetBounds(_nextButton.Left - ButtonWidth, top, ButtonWidth, ButtonHeight);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selectedPage == null)
            {
                return;
            }

            using (var titleFont = new Font(Font.FontFamily, Font.Size + 4, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, _selectedPage.Text, titleFont, new Point(Spacing, Spacing), ForeColor);
            }

            var wizardPage = _selectedPage as WizardPage;
            if (wizardPage != null && !string.IsNullOrEmpty(wizardPage.DescriptionText))
            {
                TextRenderer.DrawText(e.Graphics, wizardPage.DescriptionText, Font, new Point(2 * Spacing, 40), ForeColor);
            }

            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - Spacing / 2, Width, HeaderHeight - Spacing / 2);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - ButtonBarHeight, Width, Height - ButtonBarHeight);
        }

        private static Button CreateButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, UseVisualStyleBackColor = true };
            button.Click += click;
            return button;
        }

        private bool IsLastPage()
        {
            return Pages.IndexOf(_selectedPage) == Pages.Count - 1;
        }

        private void MoveTo(int index)
        {
            if (index < 0 || index >= Pages.Count)
            {
                return;
            }

            var page = Pages[index];
            var changing = new WizardPageChangingEventArgs(page);
            SelectedPageChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                return;
            }

            _selectedPage = page;
            ShowSelectedPage();
            SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(page));
        }

        private void ShowSelectedPage()
        {
            foreach (var page in Pages)
            {
                page.Visible = page == _selectedPage;
            }

            _backButton.Enabled = Pages.IndexOf(_selectedPage) > 0;
            _nextButton.Text = IsLastPage() ? "Finish" : "Next >";
            Invalidate();
        }

        private void BackButtonClick(object sender, EventArgs e)
        {
            MoveTo(Pages.IndexOf(_selectedPage) - 1);
        }

        private void NextButtonClick(object sender, EventArgs e)
        {
            if (IsLastPage())
            {
                FinishClick?.Invoke(this, new CancelEventArgs());
                return;
            }

            SetNextPage();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            CancelClick?.Invoke(this, new CancelEventArgs());
        }
    }
}
