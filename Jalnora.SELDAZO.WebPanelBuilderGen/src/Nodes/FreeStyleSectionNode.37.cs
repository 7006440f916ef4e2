/*
 * Builds the design-time content of a free-style section inside a grid. It offers commands for
 * adding grids, attributes, SDTs and multiple selection. InferGridContentFromAttributes creates a
 * single attributes child and fills it with one node per candidate. AddAttribute picks the kind of
 * node from the parent grid's state, so the section's Parent is expected to be a BaseGridNode.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// The commands are yielded lazily, in this order, each time the sequence is enumerated.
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
            // A null or empty list adds nothing, not even the attributes container. Each non-empty
            // call adds a new container, so calling it twice gives two.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(atts);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // A grid SDT on the parent takes precedence: every candidate becomes an SDT variable,
            // whatever useAttributes says.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sn = new SDTVariableNode(atts, atts.FormDesignerPart);
                sn.SDT = (this.Parent as BaseGridNode).GridSDT;
                sn.CandidateInternalName = att.CandidateInternalName;
                sn.Field = att.Field;
                atts.AddNewChild(sn);
            }
            else if (useAttributes)
            {
                // In attribute mode, candidates not based on an attribute are skipped silently, so
                // the container can end up with fewer children than candidates.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode n = new AttributeNode(atts, atts.FormDesignerPart);
                    n.CandidateInternalName = att.CandidateInternalName;
                    n.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    n.Visible = att.VisibleDefault;
                    atts.AddNewChild(n);
                }
            }
            else
            {
                VariableNode n = new VariableNode(atts, atts.FormDesignerPart);
                n.CandidateInternalName = att.CandidateInternalName;
                n.BasedOn = att.BasedOn;
                n.Visible = att.VisibleDefault;
                // The two load flags are independent. A grid with both a base transaction and a
                // data provider sets both.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                {
                    n.LoadFromAttribute = true;
                }
                if ((this.Parent as BaseGridNode).DataProvider != null)
                {
                    n.LoadFromDataProvider = true;
                }
                atts.AddNewChild(n);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
