/*
 * Builds a dialog that shows one DI API error as read-only text. The text holds the error code and
 * description, the info link, and then every possible solution, most likely first, separated by
 * blank lines. The window is 600 by 400, centred on its parent, and holds a scrolling text box and
 * a Close button.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SBO.DiApiErrorHelper.Model;

namespace SBO.DiApiErrorHelper.View
{
    /// <summary>
    /// Shows a DI API error from SAP with its possible reasons and solutions, most likely first.
    /// </summary>
    public class ShowDiApiErrorDetailsForm : Form
    {
        public ShowDiApiErrorDetailsForm(DiApiErrorException exception, string source, string database, string title)
        {
            var details = exception.Details;

            Text = title;
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;

            // Likelyhood is an enum, so the sort uses its underlying number and the text in
            // brackets is the member name. A solution with a higher likelihood value is listed
            // before one with a lower value.
            var text = "Error from SAP: " + details.ErrorCode + " - " + details.ErrorDescription + Environment.NewLine +
                       "More info: " + details.MoreInfoUrl + Environment.NewLine + Environment.NewLine +
                       string.Join(Environment.NewLine + Environment.NewLine, details.Solutions
                           .OrderByDescending(x => x.Likelyhood)
                           .Select(x => x.Title + " (" + x.Likelyhood + ")" + Environment.NewLine + x.Description + Environment.NewLine + x.Solution));

            // Setting DialogResult lets the button close a form shown with ShowDialog and return
            // OK.
            var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(new TextBox { Text = text, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill });
            Controls.Add(close);
            // Enter presses Close, and focus starts on the button rather than in the text box.
            AcceptButton = close;
            ActiveControl = close;
        }
    }
}
