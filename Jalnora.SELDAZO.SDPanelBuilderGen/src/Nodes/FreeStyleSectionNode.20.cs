/*
 * Represents the section inside a free-style grid that holds the grid's Attributes child node.
 * GetLayout hands layout generation to that child. InferGridContentFromAttributes builds a new
 * Attributes node from candidate attributes and then attaches it to the section. Each candidate
 * becomes an SDT variable, an attribute or a variable, depending on the parent grid and a flag.
 */
using System.Collections.Generic;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {

        /// <summary>
        /// Returns null when no Attributes child exists; the grid's Append then adds nothing.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode atts = GetChildByType<AttributesNode>();
            if (atts != null)
                return atts.GetLayout(s, layoutRoot);
            return null;
        }

        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list adds no Attributes node at all, so GetLayout later
            // returns null.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);

                foreach (AbstractAttribute candAttribute in candidateAttributes)
                {
                    this.AddAttribute(candAttribute, attributesNode, useAttributes);
                }

                // The Attributes node is attached only after all candidates have been added to it.
                this.AddNewChild(attributesNode);
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtVariableNode = null;
            VariableNode variableNode = null;

            // The parent must be a BaseGridNode. When the grid has an SDT, every candidate becomes
            // an SDT variable bound to that SDT and to the candidate's Field, whatever
            // useAttributes says.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                sdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                atts.AddNewChild(sdtVariableNode);
                return;
            }

            if (useAttributes)
            {
                // With useAttributes set, only candidates based on an attribute are added. All
                // others are dropped rather than turned into variables.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attributeNode.Visible = att.VisibleDefault;
                    attributeNode.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(attributeNode);
                }
                return;
            }

            // When there is no SDT and useAttributes is off, each candidate becomes a variable
            // with the same BasedOn and default visibility.
            variableNode = new VariableNode(atts, atts.FormDesignerPart);
            variableNode.BasedOn = att.BasedOn;
            variableNode.Visible = att.VisibleDefault;
            variableNode.CandidateInternalName = att.CandidateInternalName;
            atts.AddNewChild(variableNode);
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
