/*
 * Defines a free-style section node in the web panel designer: it offers a fixed set of commands
 * for adding grids, attributes, SDTs and multiple selection, and builds grid content from a list
 * of candidate attributes. InferGridContentFromAttributes creates one AttributesNode and passes
 * each candidate to AddAttribute. AddAttribute reads the SDT, transaction and data provider
 * settings of the parent BaseGridNode to decide what kind of child node to add.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.PropertyGrid;
using System.Drawing.Design;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Triggers;
using Jalnora.SELDAZO.ObjectDesigner.Functions;
using Jalnora.SELDAZO.ObjectDesigner.UIFramework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Architecture.Common.Objects;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands 
    {
        /// <summary>
        /// An iterator: each enumeration creates eight new command instances, yielded in the order
        /// below.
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
        /// A null or empty list adds nothing, not even the AttributesNode container. Otherwise one
        /// container is added first and then one child per attribute, in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);
                this.AddNewChild(atts);
                    
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
              
            }
        }

        /// <summary>
        /// The parent must be a BaseGridNode; the `as` casts give null otherwise, and reading a
        /// member from that null throws. The branches are checked in order, so a grid SDT wins even
        /// when useAttributes is true.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                // is an attribute of a SDT
                SDTVariableNode att1 = new SDTVariableNode(atts, atts.FormDesignerPart);
                att1.SDT = (this.Parent as BaseGridNode).GridSDT;
                att1.CandidateInternalName = att.CandidateInternalName;
                att1.Field = att.Field;
                atts.AddNewChild(att1);
            }
            else if (!useAttributes)
            {
                VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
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
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                attNode.CandidateInternalName = att.CandidateInternalName;
                // The reference is built from the object key of the candidate's BasedOn, not from
                // the candidate itself.
                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attNode.Visible = att.VisibleDefault;
                atts.AddNewChild(attNode);
            }
        }

        public override int GetHelpPageId() { return 20120; }

    }
}
