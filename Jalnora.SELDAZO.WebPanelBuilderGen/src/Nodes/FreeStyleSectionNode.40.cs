/*
 * Adds a free-style section to the web panel designer. It offers eight commands: grids, attributes
 * and SDTs from different sources, and multiple selection. It can also build child nodes from a
 * list of candidate attributes. InferGridContentFromAttributes creates one AttributesNode and
 * fills it through AddAttribute. AddAttribute reads the parent as a BaseGridNode and chooses the
 * kind of node for each candidate from that grid's SDT, transaction and data provider and from the
 * useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible=false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// Commands are yielded lazily in this fixed order, so each enumeration creates fresh
        /// command instances.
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
            // A null or empty list adds nothing, not even an empty AttributesNode container.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                // The container is attached before it is filled, and each call with a non-empty
                // list adds one more AttributesNode to this section.
                AttributesNode attributes = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(attributes);

                foreach (AbstractAttribute candidateAttribute in candidateAttributes)
                {
                    AddAttribute(candidateAttribute, attributes, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {


            // When the parent grid has an SDT, every candidate becomes an SDT variable bound to
            // that SDT and the candidate's field, whatever useAttributes says.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = ((BaseGridNode)this.Parent).GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                sdt.Field = att.Field;

                atts.AddNewChild(sdt);

                return;
            }

            if (useAttributes)
            {
                // In attribute mode, a candidate whose BasedOn is not an attribute is skipped and
                // adds no child.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attdesc = new AttributeNode(atts, atts.FormDesignerPart);
                    attdesc.CandidateInternalName = att.CandidateInternalName;
                    attdesc.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attdesc.Visible = att.VisibleDefault;

                    atts.AddNewChild(attdesc);
                }
            }
            else
            {
                // In variable mode, every candidate becomes a variable with the same BasedOn, and
                // visibility is taken from the candidate's default.
                VariableNode varnode = new VariableNode(atts, atts.FormDesignerPart);
                varnode.CandidateInternalName = att.CandidateInternalName;
                varnode.BasedOn = att.BasedOn;

                varnode.Visible = att.VisibleDefault;;

                // The two load flags are independent, so both are set when the parent grid has a
                // transaction and a data provider.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                {
                    varnode.LoadFromAttribute = true;
                }

                //Created from a Data Provider
                if ((this.Parent as BaseGridNode).DataProvider != null)
                {
                    varnode.LoadFromDataProvider = true;
                }

                atts.AddNewChild(varnode);
            }
        }

        /// <summary>
        /// The help page id is a fixed constant for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

    } //class end
} //namespace end
