/*
 * Represents a free-style section in the designer tree and supplies its list of commands for
 * adding grids, attributes, SDTs and multiple selection. InferGridContentFromAttributes turns
 * candidate attributes into a new AttributesNode child. AddAttribute picks each child node's kind
 * from the parent grid's GridSDT, BaseTrn and DataProvider settings and from the useAttributes
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Execute;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Upgrade;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Upgrade;



using LanviRa.Resources;

using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible=false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        #region Implementation of IGetCommands
        /// <summary>
        /// An iterator, so each enumeration creates fresh command instances, yielded in this fixed
        /// order.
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
        #endregion Implementation of IGetCommands

        /// <summary>
        /// Null or empty input adds nothing. Otherwise one AttributesNode is always added, even if
        /// every attribute is later skipped, and children follow the list's order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                AddNewChild(atts);
                foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, atts, useAttributes);
            }
        }
        /// <summary>
        /// Requires Parent to be a BaseGridNode, because each cast result is dereferenced directly.
        /// Precedence: a grid SDT wins, then useAttributes, then a plain variable. For example,
        /// with GridSDT set and useAttributes true, an SDTVariableNode is still created.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if (((this.Parent as BaseGridNode).GridSDT != null))
            {
                SDTVariableNode SDTVarNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                SDTVarNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                SDTVarNode.CandidateInternalName = att.CandidateInternalName;
                SDTVarNode.Field = att.Field;
                atts.AddNewChild(SDTVarNode);
            }
            else if (useAttributes)
            {
                // Under useAttributes, an attribute based on anything other than an Attribute is
                // skipped, so no node is created for it.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.CandidateInternalName = att.CandidateInternalName;
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attNode);
                }
            }
            else
            {
                VariableNode transVarNode = new VariableNode(atts, atts.FormDesignerPart);
                transVarNode.CandidateInternalName = att.CandidateInternalName;
                transVarNode.BasedOn = att.BasedOn;
                transVarNode.Visible = att.VisibleDefault;
                // The two load flags are set independently, so a grid with both BaseTrn and
                // DataProvider marks the variable with both.
                if (((this.Parent as BaseGridNode).BaseTrn != null))
                {
                    transVarNode.LoadFromAttribute = true;
                }
                if (((this.Parent as BaseGridNode).DataProvider != null))
                {
                    transVarNode.LoadFromDataProvider = true;
                }
                atts.AddNewChild(transVarNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
