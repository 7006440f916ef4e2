/*
 * Builds and emits the content of a free-style grid section. GetLayout delegates to the section's
 * AttributesNode and returns null when there is none. InferGridContentFromAttributes creates one
 * AttributesNode and fills it with a child node for each usable candidate before attaching it to
 * the section. The kind of child depends on whether the parent grid has an SDT and on the
 * useAttributes flag.
 */
using System.Collections.Generic;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
    {
        internal string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            var editableAttributesNode = GetChildByType<AttributesNode>();
	        if (editableAttributesNode != null)
	        {
	            return editableAttributesNode.GetLayout(s, layoutRoot);
	        }
	        return null;
	    }

        /// <summary>
        /// A null or empty candidate list adds nothing, so no empty attributes node is created. The
        /// filled node is attached only after all candidates are processed.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attributesNode = new AttributesNode(this, FormDesignerPart);

                foreach (AbstractAttribute candidateattribute in candidateAttributes)
                {
                    AddAttribute(candidateattribute, attributesNode, useAttributes);
                }

                AddNewChild(attributesNode);
            }
        }

        /// <summary>
        /// Requires Parent to be a BaseGridNode. When the grid has an SDT, an SDTVariableNode is
        /// added for the candidate's field, whatever useAttributes says. Otherwise, with
        /// useAttributes true, only candidates based on an attribute produce an AttributeNode and
        /// the others are dropped. With useAttributes false, every candidate becomes a VariableNode
        /// that copies its BasedOn.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariableNode.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                atts.AddNewChild(sdtVariableNode);
                return;
            }

            if (useAttributes)
            {
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attributeNode.Visible = att.VisibleDefault;
                    attributeNode.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(attributeNode);
                }
            }
            else
            {
                VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
                variableNode.BasedOn = att.BasedOn;
                variableNode.Visible = att.VisibleDefault;
                variableNode.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(variableNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }


    }
}
