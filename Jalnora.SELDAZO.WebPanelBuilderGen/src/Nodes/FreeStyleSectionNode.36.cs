/*
 * Designer node for a free-style section that offers commands to add grids, attributes and SDTs,
 * and that fills a grid from a list of candidate attributes. InferGridContentFromAttributes adds
 * one AttributesNode container and sends each candidate to AddAttribute. AddAttribute reads the
 * parent grid's state to choose the kind of child node to create. The parent is expected to be a
 * BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// Because this is an iterator, a fresh set of command objects is created each time the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        /// <summary>
        /// A null or empty list returns without adding anything, not even the empty AttributesNode
        /// container.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {
                AttributesNode attributesNode = new AttributesNode(this, FormDesignerPart);
                AddNewChild(attributesNode);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attributesNode, useAttributes);
                }
            }
        }

        /// <summary>
        /// Creates at most one child under atts. The parent's GridSDT is checked first, so an
        /// SDT-backed grid always gets SDT field nodes whatever useAttributes is.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtNode = null;
            VariableNode varNode = null;
            AttributeNode attNode = null;

            if ((Parent as BaseGridNode).GridSDT != null)
            {
                sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtNode.SDT = (Parent as BaseGridNode).GridSDT;
                sdtNode.CandidateInternalName = att.CandidateInternalName;
                sdtNode.Field = att.Field;
                atts.AddNewChild(sdtNode);
            }
            else if (!useAttributes)
            {
                varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                // Both load flags are set when the parent grid has both a transaction and a data
                // provider.
                if ((Parent as BaseGridNode).BaseTrn != null)
                    varNode.LoadFromAttribute = true;
                if ((Parent as BaseGridNode).DataProvider != null)
                    varNode.LoadFromDataProvider = true;
                atts.AddNewChild(varNode);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                attNode = new AttributeNode(atts, atts.FormDesignerPart);
                attNode.CandidateInternalName = att.CandidateInternalName;
                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attNode.Visible = att.VisibleDefault;
                atts.AddNewChild(attNode);
            }
        }

        /// <summary>
        /// Returns a constant help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
