// Its callers are the add-attributes, add-grid and generate commands for transactions (as in the SD panel generator, 014).
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks whether the generated fields are the transaction's attributes or variables based on
    /// them. Attributes are chosen unless the user picks variables.
    /// </summary>
    public class SelectGridFieldControl : Form
    {
        private readonly RadioButton m_attributes = new RadioButton { Text = "Attributes", Checked = true };
        private readonly RadioButton m_variables = new RadioButton { Text = "Variables" };

        public SelectGridFieldControl()
        {
            Text = "Select fields";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 280;
            Height = 170;

            m_attributes.SetBounds(15, 15, 200, 22);
            m_variables.SetBounds(15, 45, 200, 22);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(95, 95, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(180, 95, 75, 25);
            Controls.AddRange(new Control[] { m_attributes, m_variables, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool UseAttributes
        {
            get { return m_attributes.Checked; }
        }
    }
}
