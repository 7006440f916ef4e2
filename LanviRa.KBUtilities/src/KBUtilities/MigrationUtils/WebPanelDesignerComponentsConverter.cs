// The converter ConvertWebPanelDesignerComponentsTask and TextblocksFromNonRWDConverterTask call. A non-responsive form
// labels an attribute with a text block of its own, named TextBlock<attribute> (as 008's
// TabularWebFormHelper.GetDescriptionTextBlockControlId names it); in the web panel designer that label is a control of
// the attribute's node (TextBlock_var_<internal name>). In each web panel of the web panel designer, the events' and
// rules' references to such a text block that no node of the panel is named after are pointed at the label of the
// attribute's node, and the panel is saved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace LanviRa.KBUtilities.MigrationUtils
{
    public static class WebPanelDesignerComponentsConverter
    {
        public static void ConvertAttributesReferences(KBModel model)
        {
            foreach (WebPanel panel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model).OfType<WebPanel>().ToList())
            {
                var nodes = panel.Parts.Get<FormDesignerPart>().GetNodesCollection(true).Cast<BaseDesignerNode>().ToList();
                var names = new HashSet<string>(nodes.Select(n => n.InternalName), StringComparer.OrdinalIgnoreCase);
                bool changed = false;
                foreach (AttributeNode node in nodes.OfType<AttributeNode>().Where(n => n.GetAttribute() != null))
                {
                    string textBlock = TabularWebFormHelper.GetDescriptionTextBlockControlId(node.GetAttribute().Name);
                    if (names.Contains(textBlock))
                        continue;
                    var reference = new Regex($@"\b{Regex.Escape(textBlock)}\.", RegexOptions.IgnoreCase);
                    foreach (SourcePart source in new SourcePart[] { panel.Events, panel.Rules }.Where(s => s?.Source != null && reference.IsMatch(s.Source)))
                    {
                        source.Source = reference.Replace(source.Source, node.GetLabelControlName() + ".");
                        changed = true;
                    }
                }
                if (changed)
                {
                    panel.Save();
                    SELDAZOOutput.Message($"{panel.QualifiedName}: the references to attribute labels now name the labels of the attribute nodes");
                }
            }
        }
    }
}
