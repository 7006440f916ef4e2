/*
 * Holds the content of a free-style grid and hands its layout to the AttributesNode child. It can
 * also fill itself from a list of candidate attributes: it creates a new AttributesNode, turns
 * each candidate into a child node and then attaches the whole node to the section. The kind of
 * child depends first on whether the parent grid has an SDT, and otherwise on the useAttributes
 * flag.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Helpers;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Dom;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Returns null when the section has no AttributesNode, which the grid then appends as
            // nothing.
            var attsNode = GetChildByType<AttributesNode>();
            return attsNode?.GetLayout(s, layoutRoot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list adds no AttributesNode, so the section stays without
            // content.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                var atts = new AttributesNode((BaseDesignerNode)this, this.FormDesignerPart);
                foreach (var att in candidateAttributes)
                {
                    this.AddAttribute(att, atts, useAttributes);
                }
                // The AttributesNode is attached only after all candidates have been added to it.
                this.AddNewChild(atts);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // A grid SDT on the parent takes priority over useAttributes, so every candidate
            // becomes an SDT variable bound to that field.
            var gridSDT = (this.Parent as BaseGridNode)?.GridSDT;
            if (gridSDT != null)
            {
                var v = new SDTVariableNode(atts, atts.FormDesignerPart);
                v.SDT = gridSDT;
                v.CandidateInternalName = att.CandidateInternalName;
                v.Field = att.Field;
                atts.AddNewChild(v);
            }
            else if (useAttributes)
            {
                // With useAttributes true, a candidate not based on an attribute is skipped and
                // adds no node.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    var c = new AttributeNode(atts, atts.FormDesignerPart);
                    c.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    c.Visible = att.VisibleDefault;
                    c.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(c);
                }
            }
            else
            {
                // With no SDT and useAttributes false, every candidate becomes a variable with the
                // same BasedOn.
                var v = new VariableNode(atts, atts.FormDesignerPart);
                v.BasedOn = att.BasedOn;
                v.Visible = att.VisibleDefault;
                v.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(v);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20120;
        }
    }

}
