// Its callers are the add-grid, generate-list and change-grid-layout commands.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks how a grid is rendered: a free style grid, or one of the model's SD panel grid
    /// dynamic layouts. SelectedLayout is null for the free style grid.
    /// </summary>
    public class SelectGridRenderDialog : Form
    {
        private readonly ListBox m_choices = new ListBox();
        private readonly List<DynamicLayoutDefinition> m_layouts;

        public SelectGridRenderDialog(KBModel model)
        {
            Model = model;
            Text = "Select grid layout";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 320;

            // The first entry is the free style grid; the model's grid layouts follow it.
            m_layouts = SelectAttributesRenderDialog.GetLayouts(model, DynamicLayoutTypeEnum.Grid);

            m_choices.SetBounds(10, 10, 325, 220);
            m_choices.Items.Add("Free style grid");
            m_choices.Items.AddRange(m_layouts.Select(l => (object)l.Title).ToArray());
            m_choices.SelectedIndex = 0;
            m_choices.DoubleClick += (s, e) => { if (m_choices.SelectedIndex >= 0) DialogResult = DialogResult.OK; };

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(175, 240, 75, 25);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(260, 240, 75, 25);
            Controls.AddRange(new Control[] { m_choices, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public KBModel Model { get; private set; }

        public GridRenderEnum GridRender
        {
            get { return m_choices.SelectedIndex <= 0 ? GridRenderEnum.FreeStyleGrid : GridRenderEnum.DynamicLayout; }
        }

        public DynamicLayoutDefinition SelectedLayout
        {
            get { return m_choices.SelectedIndex <= 0 ? null : m_layouts[m_choices.SelectedIndex - 1]; }
        }
    }
}
