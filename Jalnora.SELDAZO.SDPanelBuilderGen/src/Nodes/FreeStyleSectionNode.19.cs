/*
 * Models the section inside a free-style grid that holds the grid's AttributesNode. GetLayout
 * passes the call on to that AttributesNode and returns null when there is none.
 * InferGridContentFromAttributes builds a new AttributesNode, fills it with one child per
 * candidate that qualifies, and attaches it to the section only after the loop ends. The kind of
 * child depends on whether the parent grid has an SDT and on the useAttributes flag.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode atts = this.GetChildByType<AttributesNode>();
            if (atts != null)
            {
                return atts.GetLayout(s, layoutRoot);
            }
            return null;
        }

        /// <summary>
        /// A null or empty candidate list leaves the section unchanged, so no empty AttributesNode
        /// is ever added.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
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

        /// <summary>
        /// The branches are checked in order. An SDT on the parent grid takes priority and yields
        /// SDT variables. Otherwise, useAttributes false yields plain variables. Otherwise, only
        /// candidates based on an attribute become AttributeNodes.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            AttributeNode attribute;
            VariableNode variable;
            SDTVariableNode sdtVar;

            BaseGridNode gridNode = this.Parent as BaseGridNode;
            if (gridNode.GridSDT != null)
            {
                // Each SDT variable takes the grid's SDT and the candidate's field, so all of them
                // point into the same SDT.
                sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVar.SDT = gridNode.GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                atts.AddNewChild(sdtVar);
            }
            else if (!useAttributes)
            {
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                variable.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(variable);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                attribute = new AttributeNode(atts, atts.FormDesignerPart);
                // The attribute is referenced through the object key of what the candidate is
                // based on.
                attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attribute.Visible = att.VisibleDefault;
                attribute.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(attribute);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
