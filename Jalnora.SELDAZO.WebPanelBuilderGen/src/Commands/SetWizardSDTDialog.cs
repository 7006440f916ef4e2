// Its caller is CommandCreateWizardStep, which asks for the wizard's SDT when the main panel has none.
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks for the structured data type that holds the wizard's data, among the SDTs of the
    /// current model. SelectedSDT is null unless one is picked.
    /// </summary>
    public class SetWizardSDTDialog : Form
    {
        private readonly ListBox m_sdts = new ListBox();

        public SetWizardSDTDialog()
        {
            Text = "Select the wizard SDT";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 320;

            KBModel model = UIServices.KB.CurrentModel;
            if (model != null)
                m_sdts.Items.AddRange(KBObjectDescriptor.Get(ObjClass.SDT).GetObjects(model).OfType<SDT>().Cast<object>().ToArray());
            m_sdts.SetBounds(10, 10, 325, 220);
            m_sdts.DoubleClick += (s, e) => { if (SelectedSDT != null) DialogResult = DialogResult.OK; };

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(175, 240, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(260, 240, 75, 25);
            Controls.AddRange(new Control[] { m_sdts, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // OK with nothing picked is not accepted: there would be no SDT to build the steps on.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK && SelectedSDT == null) e.Cancel = true; };
        }

        public SDT SelectedSDT
        {
            get { return m_sdts.SelectedItem as SDT; }
        }
    }
}
