/*
 * Holds the content of a free-style grid through an AttributesNode child. Layout requests are
 * passed on to that child. InferGridContentFromAttributes fills a new AttributesNode from
 * candidate attributes. For each candidate, the parent grid's state and a flag decide which kind
 * of node is created.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Entities.Expressions;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null, not an empty string, when there is no AttributesNode child.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode att = GetChildByType<AttributesNode>();
            if (att != null)
                return att.GetLayout(s, layoutRoot);
            return null;
        }

        /// <summary>
        /// A null or empty list leaves the section unchanged, so no empty AttributesNode is added.
        /// Every child is built before the AttributesNode is attached to the section.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
                AddNewChild(atts);
            }
        }

        /// <summary>
        /// The parent is cast to BaseGridNode. An SDT on that grid takes priority over
        /// useAttributes. For example, with no SDT and useAttributes true, a candidate based on a
        /// variable is dropped rather than turned into a VariableNode. With no SDT and
        /// useAttributes false, every candidate becomes a VariableNode.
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
                VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
                var.BasedOn = att.BasedOn;
                var.Visible = att.VisibleDefault;
                var.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(var);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
