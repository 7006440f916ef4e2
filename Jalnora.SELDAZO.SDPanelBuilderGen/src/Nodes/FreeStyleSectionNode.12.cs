/*
 * Builds and renders the content of a free-style grid section. GetLayout passes rendering to the
 * section's AttributesNode child, if it has one. InferGridContentFromAttributes creates one
 * AttributesNode, fills it with a child for each candidate via AddAttribute, and attaches it only
 * after it has been filled. AddAttribute picks the child kind from the parent grid's GridSDT and
 * the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode att = GetChildByType<AttributesNode>();
            if (att != null)
                return att.GetLayout(s, layoutRoot);

            // A null result means there is nothing to render; the grid appends it through
            // StringBuilder.Append, which adds nothing for a null string.
            return null;
        }
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list adds no AttributesNode, so the section stays without
            // content.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
                AddNewChild(atts);
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdt;
            VariableNode var;
            AttributeNode attNode;

            // The parent is assumed to be a BaseGridNode. Whenever the grid has an SDT, every
            // candidate becomes an SDT variable, whatever the value of useAttributes.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = (Parent as BaseGridNode).GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                sdt.Field = att.Field;
                atts.AddNewChild(sdt);
                return;
            }
            if (useAttributes)
            {
                // In attribute mode, candidates not based on an attribute are skipped with no node
                // added, so the section can end up with fewer children than there were candidates.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    attNode.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(attNode);
                }
                return;
            }
            else
            {
                // When no SDT is set and attributes are not used, every candidate becomes a
                // variable that copies its BasedOn, so attribute-based and other candidates are
                // handled alike.
                var = new VariableNode(atts, atts.FormDesignerPart);
                var.BasedOn = att.BasedOn;
                var.Visible = att.VisibleDefault;
                var.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(var);
                return;
            }
        }
        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
