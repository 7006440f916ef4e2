// Its callers are the add-grid, generate-list and change-grid-layout commands (as in the SD panel generator, 014, for web panels).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks how a grid is rendered: a standard grid, a free style grid, or one of the model's web
    /// panel grid dynamic layouts. SelectedLayout is null unless a dynamic layout is chosen.
    /// </summary>
    public class SelectGridRenderDialog : Form
    {
        private readonly ListBox m_choices = new ListBox();
        private readonly List<GridRenderEnum> m_renders = new List<GridRenderEnum>();
        private readonly List<DynamicLayoutDefinition> m_layouts = new List<DynamicLayoutDefinition>();

        public SelectGridRenderDialog(KBModel model, WebFormGenerators_Enum webFormGenerator)
            : this(model, webFormGenerator, true, true, true)
        {
        }

        /// <summary>
        /// The standard and free style grids are offered only when showGrid is set (a grid with a
        /// source); showFreeStyleGrid and showDynamicLayouts take each kind out of the list.
        /// </summary>
        public SelectGridRenderDialog(KBModel model, WebFormGenerators_Enum webFormGenerator, bool showFreeStyleGrid, bool showDynamicLayouts, bool showGrid)
        {
            Model = model;
            WebFormGenerator = webFormGenerator;
            Text = "Select grid layout";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 320;

            m_choices.SetBounds(10, 10, 325, 220);
            if (showGrid)
            {
                m_renders.Add(GridRenderEnum.Grid);
                m_layouts.Add(null);
                m_choices.Items.Add("Grid");
                if (showFreeStyleGrid)
                {
                    m_renders.Add(GridRenderEnum.FreeStyleGrid);
                    m_layouts.Add(null);
                    m_choices.Items.Add("Free style grid");
                }
            }
            if (showDynamicLayouts)
            {
                foreach (DynamicLayoutDefinition layout in SelectAttributesRenderDialog.GetLayouts(model, string.Empty, DynamicLayoutTypeEnum.Grid))
                {
                    m_renders.Add(GridRenderEnum.DynamicLayout);
                    m_layouts.Add(layout);
                    m_choices.Items.Add(layout.Title);
                }
            }
            if (m_choices.Items.Count > 0)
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

        /// <summary>
        /// The web form generator of the panel the grid goes to.
        /// </summary>
        public WebFormGenerators_Enum WebFormGenerator { get; set; }

        public GridRenderEnum GridRenderEnum
        {
            get { return m_choices.SelectedIndex < 0 ? GridRenderEnum.Grid : m_renders[m_choices.SelectedIndex]; }
        }

        public DynamicLayoutDefinition SelectedLayout
        {
            get { return m_choices.SelectedIndex < 0 ? null : m_layouts[m_choices.SelectedIndex]; }
        }
    }
}
