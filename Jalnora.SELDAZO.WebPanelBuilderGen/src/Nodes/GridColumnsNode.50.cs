/*
 * Represents the columns container of a grid in the web panel designer. It decides which child
 * node kinds may sit under it from where its grid is placed, builds column children from a list of
 * attributes, and produces its web form text by joining what each child generates. Column creation
 * reads the parent grid's SDT, base transaction and data provider, so the node must already be
 * under a BaseGridNode before InferGridContentFromAttributes is called.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
    {
        /// <summary>
        /// Under a MultipleSelectionNode grandparent, only actions, combos and variables are
        /// offered. Otherwise the parent is taken as a GridNode, and its GridSDT decides whether
        /// SDT field columns or attribute columns come first, followed by variables, actions and
        /// combos.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((Parent as GridNode).GridSDT != null)
                {
                    yield return typeof(SDTVariableNode);
                }
                else
                {
                    yield return typeof(AttributeNode);
                }
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
            }
        }
		
        /// <summary>
        /// A null or empty list adds nothing; otherwise there is one AddAttribute call per
        /// attribute, in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }

        /// <summary>
        /// Cases are checked in priority order: a grid bound to an SDT always gets an
        /// SDTVariableNode for the attribute's field, whatever useAttributes says. Otherwise
        /// useAttributes adds an AttributeNode only for attributes based on a KB attribute and adds
        /// nothing for the rest. With useAttributes false, a VariableNode with the same definition
        /// is added.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                // Pongo el SDT en el grid
                SDTVariableNode newSDTVariable = new SDTVariableNode(this, this.FormDesignerPart);
                newSDTVariable.SDT = (Parent as BaseGridNode).GridSDT;
                newSDTVariable.CandidateInternalName = att.CandidateInternalName;
                newSDTVariable.Field = att.Field;
                this.AddNewChild(newSDTVariable);
            }
            else if (useAttributes)
            {
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    // Pongo el Attribute en el Grilla
                    AttributeNode newAttribute = new AttributeNode(this, this.FormDesignerPart);
                    newAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    newAttribute.Visible = att.VisibleDefault;
                    this.AddNewChild(newAttribute);
                }
            }
            else
            {
                VariableNode newVariable = new VariableNode(this, this.FormDesignerPart);
                newVariable.BasedOn = att.BasedOn;
                newVariable.Visible = att.VisibleDefault;
                newVariable.CandidateInternalName = att.Name;
                // The two load flags are set independently, so a grid with both a base transaction
                // and a data provider gets a variable with both flags true.
                if ((Parent as BaseGridNode).BaseTrn != null)
                {
                    newVariable.LoadFromAttribute = true;
                }
                if ((Parent as BaseGridNode).DataProvider != null)
                {
                    newVariable.LoadFromDataProvider = true;
                }
                this.AddNewChild(newVariable);
            }
        }
        
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();
            // Each child is cast to IWebFormGenerator by the foreach, so a child that does not
            // implement it throws InvalidCastException. Fragments are appended in Children order
            // with no separator, and an empty Children list gives an empty string.
            foreach (IWebFormGenerator child in Children)
            {
                code.Append(child.GetWebForm(webFormPart));
            }
            return code.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();
            // The same pattern as GetWebForm, but cast through IAbstractWebFormGenerator.
            foreach (IAbstractWebFormGenerator child in Children)
            {
                code.Append(child.GetAbstractWebForm(webFormPart));
            }
            return code.ToString();
        }
        

        public override int GetHelpPageId()
        {
            return 19994;
        }

    }
}
