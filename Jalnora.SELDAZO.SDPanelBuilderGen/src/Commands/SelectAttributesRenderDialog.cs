// Its callers are the add-attributes, generate-detail and change-layout commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks how attributes are rendered: the standard attributes node, or one of the model's SD
    /// panel detail dynamic layouts. After OK, SelectedLayout is never null; the standard choice
    /// carries a definition without a layout object.
    /// </summary>
    public class SelectAttributesRenderDialog : Form
    {
        private readonly ListBox m_choices = new ListBox();
        private readonly List<DynamicLayoutDefinition> m_layouts = new List<DynamicLayoutDefinition>();

        public SelectAttributesRenderDialog(KBModel model)
        {
            Model = model;
            Text = "Select attributes layout";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 320;

            // The first entry is the standard attributes node; the model's detail layouts follow.
            m_layouts.Add(new DynamicLayoutDefinition("Standard attributes", string.Empty, string.Empty, null, null, DynamicLayoutTypeEnum.Detail, new List<string>()));
            m_layouts.AddRange(GetLayouts(model, DynamicLayoutTypeEnum.Detail));

            m_choices.SetBounds(10, 10, 325, 220);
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

        public bool UseStandardAttributes
        {
            get { return m_choices.SelectedIndex <= 0; }
        }

        public DynamicLayoutDefinition SelectedLayout
        {
            get { return m_layouts[Math.Max(m_choices.SelectedIndex, 0)]; }
        }

        /// <summary>
        /// Refreshes the SD panel dynamic layout generators for the model, so layouts saved since
        /// the knowledge base was opened are offered too.
        /// </summary>
        internal static List<DynamicLayoutDefinition> GetLayouts(KBModel model, DynamicLayoutTypeEnum layoutType)
        {
            foreach (IGeneratorManager manager in Package.GetPackage.GetIGeneratorsManagers().GetGenerators()
                .Where(g => g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator && g.GetGeneratedObjectGuid() == ObjClass.SDPanel))
            {
                manager.RefreshDynamicLayoutCache(model);
            }
            return DynamicLayoutFinderHelper.GetDynamicLayouts(string.Empty, ObjClass.SDPanel, layoutType);
        }
    }
}
