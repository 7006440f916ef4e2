// Its callers are the add-attributes, generate-detail, change-layout and layout-content creation commands (as in the SD panel generator, 014, for web panels).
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Asks how attributes are rendered: the standard attributes node, or one of the model's web
    /// panel detail dynamic layouts. After OK, SelectedLayout is never null; the standard choice
    /// carries a definition without a layout object.
    /// </summary>
    public class SelectAttributesRenderDialog : Form
    {
        private readonly ListBox m_choices = new ListBox();
        private readonly List<DynamicLayoutDefinition> m_layouts = new List<DynamicLayoutDefinition>();
        private readonly bool m_showStandardAttributes;

        public SelectAttributesRenderDialog(KBModel model, WebFormGenerators_Enum webFormGenerator)
            : this(model, webFormGenerator, string.Empty, true)
        {
        }

        /// <summary>
        /// layoutNamePattern filters the layouts by title or category (e.g. "ROOT_NODE"); without
        /// the standard attributes entry only layouts are offered.
        /// </summary>
        public SelectAttributesRenderDialog(KBModel model, WebFormGenerators_Enum webFormGenerator, string layoutNamePattern, bool showStandardAttributes)
        {
            Model = model;
            WebFormGenerator = webFormGenerator;
            m_showStandardAttributes = showStandardAttributes;
            Text = "Select attributes layout";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Width = 360;
            Height = 320;

            // The first entry is the standard attributes node when offered; the model's detail
            // layouts follow.
            if (showStandardAttributes)
                m_layouts.Add(new DynamicLayoutDefinition("Standard attributes", string.Empty, string.Empty, null, null, DynamicLayoutTypeEnum.Detail, new List<string>()));
            m_layouts.AddRange(GetLayouts(model, layoutNamePattern ?? string.Empty, DynamicLayoutTypeEnum.Detail));

            m_choices.SetBounds(10, 10, 325, 220);
            m_choices.Items.AddRange(m_layouts.Select(l => (object)l.Title).ToArray());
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
        /// The web form generator of the panel the attributes go to.
        /// </summary>
        public WebFormGenerators_Enum WebFormGenerator { get; set; }

        public bool UseStandardAttributes
        {
            get { return m_showStandardAttributes && m_choices.SelectedIndex <= 0; }
        }

        /// <summary>
        /// Null only when no layout at all could be offered.
        /// </summary>
        public DynamicLayoutDefinition SelectedLayout
        {
            get { return m_layouts.Count == 0 ? null : m_layouts[Math.Max(m_choices.SelectedIndex, 0)]; }
        }

        /// <summary>
        /// Refreshes the web panel dynamic layout generators for the model, so layouts saved since
        /// the knowledge base was opened are offered too.
        /// </summary>
        internal static List<DynamicLayoutDefinition> GetLayouts(KBModel model, string layoutNamePattern, DynamicLayoutTypeEnum layoutType)
        {
            foreach (IGeneratorManager manager in Package.GetPackage.GetIGeneratorsManagers().GetGenerators()
                .Where(g => g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator && g.GetGeneratedObjectGuid() == ObjClass.WebPanel))
            {
                manager.RefreshDynamicLayoutCache(model);
            }
            return DynamicLayoutFinderHelper.GetDynamicLayouts(layoutNamePattern, ObjClass.WebPanel, layoutType);
        }
    }
}
