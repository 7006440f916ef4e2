/*
 * Builds the designer node for a free-style section, offering commands to add grids, attributes,
 * SDT members and multiple selection, and turning a list of candidate attributes into child nodes.
 * Inference creates one AttributesNode container under this node and adds one child per candidate.
 * The kind of child depends on the parent grid and the flag: an SDT field variable, an attribute
 * reference, or a plain variable.
 */
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection",
        false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// Commands are produced lazily, and in this fixed order, each time the sequence is
        /// enumerated.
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

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, not even the empty AttributesNode container.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(atts);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    this.AddAttribute(att, atts, useAttributes);
                }
            }
        }

        /// <summary>
        /// The parent must be a BaseGridNode, because each cast with as below yields null
        /// otherwise.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdtVariable = null;
            VariableNode variable = null;
            AttributeNode attribute = null;
            // An SDT on the parent grid takes precedence over useAttributes, so every candidate
            // then becomes an SDT field variable.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                sdtVariable.Field = att.Field;
                atts.AddNewChild(sdtVariable);
            }
            else if (useAttributes)
            {
                // With useAttributes set, a candidate not based on an attribute is skipped and
                // gets no node at all.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                // Both load flags are set when the parent grid has both a base transaction and a
                // data provider.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                {
                    variable.LoadFromAttribute = true;
                }
                if ((this.Parent as BaseGridNode).DataProvider != null)
                {
                    variable.LoadFromDataProvider = true;
                }
                atts.AddNewChild(variable);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
