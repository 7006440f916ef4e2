// Stand-in for the host IDE SDK: the dialog that edits the responsive sizes of a table (a plain form: the sizes as text, OK / Cancel).
using System.Windows.Forms;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Packages.Patterns.WorkWithDevices.Custom
{
    public class ResponsiveSizesEditorControl : Form
    {
        private readonly TextBox m_text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
        private readonly ResponsiveSizes m_initial;

        /// <param name="rowsCells">The cells of each row of the table, shown as the dialog's caption.</param>
        public ResponsiveSizesEditorControl(ResponsiveSizes value, string[][] rowsCells)
        {
            m_initial = value;
            Text = "Responsive Sizes";
            if (rowsCells != null)
                Text += ": " + string.Join(" | ", System.Array.ConvertAll(rowsCells, r => r == null ? string.Empty : string.Join(", ", r)));
            m_text.Text = value == null ? string.Empty : new ResponsiveSizesConverter().ConvertToInvariantString(value);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(m_text);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The sizes as edited (the text read back); the given value when the text is empty.</summary>
        public ResponsiveSizes Value =>
            string.IsNullOrWhiteSpace(m_text.Text) ? m_initial : (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFromInvariantString(m_text.Text);
    }
}
