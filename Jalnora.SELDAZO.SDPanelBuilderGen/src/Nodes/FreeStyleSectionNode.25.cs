/*
 * Holds a free-style grid's content and produces it in two directions. GetLayout renders the
 * content by delegating to the Attributes child. InferGridContentFromAttributes builds that
 * content from candidate attributes: it fills one new AttributesNode with a child per usable
 * candidate, then attaches that node to the section. AddAttribute picks the child type for each
 * candidate from the parent grid's SDT and the useAttributes flag.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when there is no Attributes child. The grid's StringBuilder then appends
        /// nothing for the content.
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
            // A null or empty list adds nothing, not even an empty Attributes child.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);

                foreach (AbstractAttribute att in candidateAttributes)
                {

                    AddAttribute(att, atts, useAttributes);
                }

                // The container is attached once after it is filled, so each call adds at most one
                // Attributes child.
                AddNewChild(atts);
            }
        }


        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes) 
        {
            // Parent must be a BaseGridNode with a GridSDT for the SDT branch. Otherwise
            // useAttributes chooses between attribute and variable nodes.
            var parentNode = Parent as BaseGridNode;
            if (parentNode != null && parentNode.GridSDT != null)
            {
                SDTVariableNode sdt = new SDTVariableNode(atts, atts.FormDesignerPart)
                {
                    SDT = parentNode.GridSDT,
                    CandidateInternalName = att.CandidateInternalName,
                    Field = att.Field
                };

                atts.AddNewChild(sdt);
            }
            else if (useAttributes)
            {
                // Only candidates based on an attribute produce a node here. Any other BasedOn
                // kind is skipped, so it is dropped from the content.
                switch (att.BasedOn.BasedOn)
                {
                    case BasedOnType.Attribute:
                        AttributeNode newAtt = new AttributeNode(atts, atts.FormDesignerPart)
                        {
                            Attribute = new KBObjectReference(att.BasedOn.ObjKey),
                            Visible = att.VisibleDefault,
                            CandidateInternalName = att.CandidateInternalName
                        };
                        atts.AddNewChild(newAtt);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With useAttributes false, every candidate becomes a variable that keeps the
                // candidate's BasedOn.
                VariableNode newVar = new VariableNode(atts, atts.FormDesignerPart)
                {
                    BasedOn = att.BasedOn,
                    Visible = att.VisibleDefault,
                    CandidateInternalName = att.CandidateInternalName
                };
                atts.AddNewChild(newVar);
            }


        }


        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
