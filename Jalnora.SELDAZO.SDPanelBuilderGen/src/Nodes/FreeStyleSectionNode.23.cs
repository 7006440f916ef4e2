/*
 * Holds a free-style grid's content as an AttributesNode child, passing layout requests to that
 * child and able to create it from candidate attributes. Inferring content turns each candidate
 * into a child of a new AttributesNode. When the parent grid has an SDT, a candidate becomes an
 * SDTVariableNode. Otherwise, useAttributes selects a VariableNode or, for attribute-based
 * candidates only, an AttributeNode. The parent must be a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Collections;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null rather than an empty string when there is no AttributesNode child.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode atts = GetChildByType<AttributesNode>();
            if (atts != null)
            {
                return atts.GetLayout(s, layoutRoot);
            }

            return null;
        }

        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list leaves the section unchanged and does not even add an empty
            // AttributesNode.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                // The new attributes node is filled first and attached to this section only once,
                // after all candidates are processed.
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
                this.AddNewChild(atts);
            }
        }

        /// <summary>
        /// Adds the attribute to the attributes node.
        /// </summary>
        /// <param name="att">Atribute.</param>
        /// <param name="atts">Atributes.</param>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // Parent is cast with `as` and dereferenced, so a parent that is not a BaseGridNode
            // throws here. GridSDT is read again for each candidate.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode variable = new SDTVariableNode(atts, atts.FormDesignerPart);
                {
                    variable.SDT = (Parent as BaseGridNode).GridSDT;
                    variable.CandidateInternalName = att.CandidateInternalName;
                    variable.Field = att.Field;

                    atts.AddNewChild(variable);
                }
            }
            else
            {
                // With useAttributes false, every candidate becomes a variable, whatever its
                // BasedOn type.
                if (!useAttributes)
                {
                    VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
                    {
                        variable.BasedOn = att.BasedOn;
                        variable.Visible = att.VisibleDefault;
                        variable.CandidateInternalName = att.CandidateInternalName;

                        atts.AddNewChild(variable);
                    }
                }
                else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    // With useAttributes true, only candidates based on an Attribute are added,
                    // and any other candidate is dropped without a node.
                    AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    {
                        attribute.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                        attribute.Visible = att.VisibleDefault;
                        attribute.CandidateInternalName = att.CandidateInternalName;

                        atts.AddNewChild(attribute);
                    }
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
