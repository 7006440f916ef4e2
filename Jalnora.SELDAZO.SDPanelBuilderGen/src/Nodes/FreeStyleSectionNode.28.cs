/*
 * Holds a grid section's content and delegates its layout to its AttributesNode child. It can also
 * fill itself from a list of candidate attributes. InferGridContentFromAttributes builds one new
 * AttributesNode, fills it through AddAttribute, and only then attaches it as a child.
 * AddAttribute chooses the kind of node to create from the parent grid's GridSDT and the
 * useAttributes flag.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using System;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Serializable;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when there is no AttributesNode child, which the calling grid appends as
        /// nothing.
        /// </summary>
        internal string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            AttributesNode attributes = this.GetChildByType<AttributesNode>();
            if (attributes != null)
            {
                return attributes.GetLayout(s, layoutRoot);
            }
            return null;
        }

        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds no AttributesNode at all.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    this.AddAttribute(att, atts, useAttributes);
                }
                // The filled AttributesNode is attached last, after all its children have been
                // added.
                this.AddNewChild(atts);
            }
        }

        /// <summary>
        /// SDT takes precedence: when the parent grid has a GridSDT, an SDTVariableNode is always
        /// created and useAttributes is ignored. The parent must be a BaseGridNode, because the
        /// `as` cast is dereferenced without a null check.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                sdt.Field = att.Field;

                atts.AddNewChild(sdt);
            }
            else if (useAttributes)
            {
                // When useAttributes is true, candidates not based on an attribute are skipped.
                // For example, a candidate based on a variable adds nothing in that case.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    attNode.CandidateInternalName = att.CandidateInternalName;

                    atts.AddNewChild(attNode);
                }
            }
            else
            {
                // Reached only when the parent grid has no GridSDT and useAttributes is false. The
                // candidate then becomes a VariableNode that copies its BasedOn, visibility and
                // name.
                VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                variable.CandidateInternalName = att.CandidateInternalName;

                atts.AddNewChild(variable);
            }
        }

        /// <summary>
        /// Return the help page this node (or the node to be inserted) should redirect to
        /// </summary>
        /// <returns>The help page id to redirect to</returns>
        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
