/*
 * Represents a free-style section in the web panel designer tree. It offers a fixed set of
 * commands for adding grids, attributes, SDTs and multiple selection. Given candidate attributes,
 * it adds one attributes container and fills it with one child node per candidate. The kind of
 * child depends on the parent grid node's SDT, transaction and data provider, so the code expects
 * Parent to be a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection",
                    false,
                    "LanviRa.Resources.Icons, Layout",
                    typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// Each enumeration yields new command instances, in this order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromDataProvider();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddSDT();
            yield return new Commands.CommandAddMultipleSelection();
        }

        internal void InferGridContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, not even an empty attributes container.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attsVars =
                    new AttributesNode(this, FormDesignerPart);
                // The container is attached to this section before its children are created, so
                // each child is built against a node that is already in the tree.
                AddNewChild(attsVars);

                foreach (ObjectDesigner.AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attsVars, useAttributes);
                }
            }
        }

        private void AddAttribute(ObjectDesigner.AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtVar = null;
            VariableNode varNode = null;
            AttributeNode attNode = null;

            // A grid SDT takes precedence over useAttributes: every candidate becomes an SDT field
            // node and the flag is ignored.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVar.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                atts.AddNewChild(sdtVar);
            }
            else
            {
                if (useAttributes)
                {
                    // Candidates not based on an attribute are skipped here, so the container can
                    // end up with fewer children than there are candidates.
                    if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        attNode = new AttributeNode(atts, atts.FormDesignerPart);
                        attNode.CandidateInternalName = att.CandidateInternalName;
                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attNode.Visible = att.VisibleDefault;
                        atts.AddNewChild(attNode);
                    }
                }
                else
                {
                    varNode = new VariableNode(atts, atts.FormDesignerPart);
                    varNode.CandidateInternalName = att.CandidateInternalName;
                    varNode.BasedOn = att.BasedOn;
                    varNode.Visible = att.VisibleDefault;

                    // These checks are independent, so a grid with both a transaction and a data
                    // provider sets both load flags on the variable.
                    if ((this.Parent as BaseGridNode).BaseTrn != null)
                    {
                        varNode.LoadFromAttribute = true;
                    }
                    if ((this.Parent as BaseGridNode).DataProvider != null)
                    {
                        varNode.LoadFromDataProvider = true;
                    }
                    atts.AddNewChild(varNode);
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
