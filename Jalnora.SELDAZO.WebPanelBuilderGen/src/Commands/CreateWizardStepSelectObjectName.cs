// Its caller is CommandCreateWizardStep, which creates the step's web panel from the name given here.
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks for the name of the web panel of a new wizard step, in the module of the wizard's own
    /// object. After OK, WebPanelToCreate is a new, unsaved web panel with that name.
    /// </summary>
    public class CreateWizardStepSelectObjectName : Form
    {
        private readonly KBModel m_model;
        private readonly Module m_module;
        private readonly TextBox m_name = new TextBox();

        public CreateWizardStepSelectObjectName(KBModel model, Module module)
        {
            m_model = model;
            m_module = module;
            Text = "New wizard step";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 150;

            Label label = new Label { Text = "Name:", AutoSize = true };
            label.SetBounds(10, 18, 50, 20);
            m_name.SetBounds(70, 15, 265, 20);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(175, 70, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(260, 70, 75, 25);
            Controls.AddRange(new Control[] { label, m_name, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosing += OnClosing;
        }

        public WebPanel WebPanelToCreate { get; private set; }

        /// <summary>
        /// OK is accepted only with a name that no web panel of the module has yet.
        /// </summary>
        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;
            string name = m_name.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(this, "Enter the name of the step's web panel.", Text);
                e.Cancel = true;
                return;
            }
            if (KBObject.ResolveName(m_module, ObjClass.WebPanel, name) != null)
            {
                MessageBox.Show(this, string.Format("A web panel named '{0}' already exists.", name), Text);
                e.Cancel = true;
                return;
            }
            WebPanel webPanel = new WebPanel(m_model) { Name = name };
            if (m_module != null)
                webPanel.Module = m_module;
            WebPanelToCreate = webPanel;
        }
    }
}
