// Its caller is CommandCreateWizardStep, which builds the step's form from the SDT items chosen here.
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Lists every level and item of the wizard's SDT to pick the ones the step shows, and whether
    /// the step edits them. SelectedItems keeps the SDT's own order; it may be empty.
    /// </summary>
    public class SelectSDTItemsForWizardStep : Form
    {
        private readonly CheckedListBox m_items = new CheckedListBox { CheckOnClick = true };
        private readonly CheckBox m_editable = new CheckBox { Text = "Editable step", Checked = true };
        private readonly ISDTStructureItem[] m_all;

        public SelectSDTItemsForWizardStep(KBModel model, SDT sdt)
        {
            Text = "Select the step's SDT items";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 360;

            SDTLevel root = sdt?.SDTStructure?.Root;
            m_all = root == null ? new ISDTStructureItem[0] : root.GetAllItems<ISDTStructureItem>().ToArray();
            m_items.Items.AddRange(m_all.Select(i => (object)((i as Artech.Common.Helpers.Structure.StructureItem)?.FullName ?? i.ToString())).ToArray());
            m_items.SetBounds(10, 10, 325, 230);
            m_editable.SetBounds(10, 248, 200, 22);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(175, 280, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(260, 280, 75, 25);
            Controls.AddRange(new Control[] { m_items, m_editable, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public BaseCollection<ISDTStructureItem> SelectedItems
        {
            get
            {
                BaseCollection<ISDTStructureItem> selected = new BaseCollection<ISDTStructureItem>();
                foreach (int index in m_items.CheckedIndices)
                    selected.Add(m_all[index]);
                return selected;
            }
        }

        public bool IsEditableStep
        {
            get { return m_editable.Checked; }
        }
    }
}
