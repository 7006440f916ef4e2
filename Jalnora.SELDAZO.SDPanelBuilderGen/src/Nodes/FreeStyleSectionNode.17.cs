/*
 * Holds a free-style grid's content in the designer. Its layout is taken from its AttributesNode
 * child. InferGridContentFromAttributes builds that child from candidate attributes, one node per
 * candidate. A candidate becomes an SDT variable node if the parent grid has an SDT. Otherwise it
 * becomes a variable node if useAttributes is false. Otherwise it becomes an attribute node, but
 * only when it is based on an attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Util;
using Jalnora.Common.Controls;
using Jalnora.Architecture.UI.Framework.Menus;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Architecture.UI.Framework.Environment;
using Jalnora.Architecture.BL.Framework.EventHandlers;
using Jalnora.Architecture.Common.EventArg;
using Jalnora.Common.Messages;
using Jalnora.Architecture.Common.Services.Refactoring;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons),InternalNameVisible = false)]
    class FreeStyleSectionNode :BaseDesignerNode
    {
        /// <summary>
        /// Returns null rather than an empty string when there is no AttributesNode child.
        /// </summary>
        internal string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            AttributesNode a = this.GetChildByType<AttributesNode>();
            if (a != null)
            {
                return a.GetLayout(s, layoutRoot);
            }
            return null;
        }

        public void InferGridContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {

            // With a null or empty list, no AttributesNode is created or added, and the section
            // stays as it was.
            if (candidateAttributes == null || candidateAttributes.Count <= 0)
            {
                return;
            }
           
            //New node for attributes section
            AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
            // Children are filled in before the AttributesNode is attached to this section.
            foreach (var att in candidateAttributes)
            {
                AddAttribute(att, attributesNode, useAttributes);
            }
            this.AddNewChild(attributesNode);        
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // Expects Parent to be a BaseGridNode. The SDT check runs before useAttributes, so an
            // SDT grid always gets SDT variable nodes whatever that flag says.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                // SDT nodes copy the SDT and the field from the candidate, and no Visible value is
                // set here.
                sdtNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtNode.CandidateInternalName = att.CandidateInternalName;
                sdtNode.Field = att.Field;
                atts.AddNewChild(sdtNode);
                return;
            }

            // With useAttributes false, every candidate becomes a variable based on the same
            // BasedOn, whatever kind of source it has.
            if (!useAttributes)
            {
                VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
                variableNode.BasedOn = att.BasedOn;
                variableNode.Visible = att.VisibleDefault;
                variableNode.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(variableNode);
                return;
            }

            // With useAttributes true, a candidate not based on an attribute gets no node at all
            // and is skipped without notice.
            if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                AttributeNode attributeNode = new AttributeNode(atts,atts.FormDesignerPart);
                attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attributeNode.Visible = att.VisibleDefault;
                attributeNode.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(attributeNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
           
    }
}
