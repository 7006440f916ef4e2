/*
 * Defines the section node that sits under a free-style grid. Its layout is whatever its
 * AttributesNode child produces. InferGridContentFromAttributes builds that child from candidate
 * attributes. For each attribute, the kind of child node is chosen from the parent grid's SDT and
 * the useAttributes flag.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Xml;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode 
    {

        /// <summary>
        /// Returns null when there is no AttributesNode child; the grid appends the result either
        /// way.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode attNode = GetChildByType<AttributesNode>();
            if (attNode != null)
                    return attNode.GetLayout(s, layoutRoot);
            return null;

        }

        /// <summary>
        /// A null or empty list adds nothing, not even an empty AttributesNode. Children are filled
        /// in before the AttributesNode is attached to this section.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attsNode, useAttributes);
                }
                AddNewChild(attsNode);
            }
        }

        /// <summary>
        /// Parent must be a BaseGridNode. A grid SDT takes precedence over useAttributes. Without
        /// one, a false useAttributes gives a VariableNode. Otherwise only attributes based on an
        /// Attribute get a node, and any others are skipped.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                // The SDT variable takes the grid's SDT and the attribute's Field; visibility is
                // not set on this path.
                SDTVariableNode attNode = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                attNode.SDT = ((BaseGridNode)Parent).GridSDT;
                attNode.CandidateInternalName = att.CandidateInternalName;
                attNode.Field = att.Field;
                atts.AddNewChild(attNode);
            }
            else if (!useAttributes)
            {
                VariableNode varNode = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(varNode);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                AttributeNode attNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
                attNode.Attribute = new Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                attNode.Visible = att.VisibleDefault;
                attNode.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(attNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
