/*
 * Holds the body of a free-style grid. Layout generation delegates to its AttributesNode child.
 * InferGridContentFromAttributes fills a new AttributesNode from candidate attributes, turning
 * each one into an SDT variable, a variable or an attribute node depending on the parent grid and
 * the useAttributes flag, and attaches that node only after it is filled.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using System.Xml.XPath;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Design.VisualDesignerTools.XmlSerializableNode;
using Jalnora.SELDAZO.ObjectDesigner.Design.VisualDesignerTools.XmlSerializableNode.BaseProperties.RelativeToParent;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection",
                    false,
                    "LanviRa.Resources.Icons, Layout",
                    typeof(Icons),
                    InternalNameVisible = false
                    )]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when there is no AttributesNode, and the grid caller then appends nothing
        /// for the body.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            if (attributesNode != null)
            {
                return attributesNode.GetLayout(s, layoutRoot);
            }

            return null;
        }

        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list creates nothing, so no empty AttributesNode is ever added.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attributes = new AttributesNode(this, FormDesignerPart);
                foreach (AbstractAttribute candidateAttribute in candidateAttributes)
                {
                    AddAttribute(candidateAttribute, attributes, useAttributes);
                }
                this.AddNewChild(attributes);
            }
        }

        /// <summary>
        /// The order of precedence matters. An SDT parent grid wins whatever useAttributes says;
        /// otherwise useAttributes false gives a variable; otherwise only object-based candidates
        /// become attributes. For example, useAttributes true with a non-object BasedOn adds
        /// nothing.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // A parent that is not a BaseGridNode counts as having no SDT, so the other branches
            // are used.
            if ((Parent as BaseGridNode)?.GridSDT != null)
            {
                SDTVariableNode newAtt = new SDTVariableNode(atts, atts.FormDesignerPart);
                newAtt.SDT = (Parent as BaseGridNode).GridSDT;
                newAtt.CandidateInternalName = att.CandidateInternalName;
                newAtt.Field = att.Field;
                atts.AddNewChild(newAtt);
            }
            else if (!useAttributes)
            {
                VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                variable.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(variable);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Object)
            {
                // Its an attribute.
                AttributeNode newAtt = new AttributeNode(atts, atts.FormDesignerPart);
                // The attribute is referenced by the candidate's object key, not by a copy of the
                // candidate.
                newAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                newAtt.Visible = att.VisibleDefault;
                newAtt.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(newAtt);
            }
        }

        /// <summary>
        /// Gives a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

    }

}
