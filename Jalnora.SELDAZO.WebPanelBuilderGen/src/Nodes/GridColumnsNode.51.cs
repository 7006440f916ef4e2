/*
 * Represents the columns of a designer grid. It limits which child node kinds may be added, builds
 * column children from candidate attributes, and renders web form markup by joining its children's
 * output. The parent grid's GridSDT chooses the column kind: a field of that SDT, or an attribute
 * or variable. InferGridContentFromAttributes passes each candidate to AddAttribute, which adds
 * one child or none per candidate.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		#region Overrides
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a MultipleSelectionNode grandparent, only actions, combos and variables are
			// offered, and yield break keeps the other types out.
			if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// The parent must be a GridNode here, because any other parent makes the cast null
			// before GridSDT is read.
			if ((Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}
		#endregion

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes )
        {
            // A null or empty list adds no children.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            // An SDT grid takes precedence over useAttributes. Each candidate becomes an SDT field
            // column, and the return skips both other branches.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
                sdtVariableNode.SDT = (Parent as BaseGridNode).GridSDT;
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                this.AddNewChild(sdtVariableNode);
                return;
            }
            if (useAttributes)
            {
                // In attribute mode, a candidate not based on an attribute is skipped, so no child
                // is added for it.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attributeNode.Visible = att.VisibleDefault;
                    this.AddNewChild(attributeNode);
                }
            }
            else
            {
                VariableNode child = new VariableNode(this, this.FormDesignerPart);
                child.BasedOn = att.BasedOn;
                child.Visible = att.VisibleDefault;
                child.CandidateInternalName = att.Name;
                // Both load flags are set when the grid has a base transaction and a data
                // provider.
                if ((Parent as BaseGridNode).BaseTrn != null)
                    child.LoadFromAttribute = true;
                if ((Parent as BaseGridNode).DataProvider != null)
                    child.LoadFromDataProvider = true;
                this.AddNewChild(child);
            }
        }

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Each child is cast to IWebFormGenerator, and output keeps the Children order.
			foreach (IWebFormGenerator child in Children)
			{
				sb.Append(child.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Each child must implement IAbstractWebFormGenerator, or the foreach cast fails.
			foreach (IAbstractWebFormGenerator child in Children)
			{
				sb.Append(child.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

        #endregion

        #region Help
        public override int GetHelpPageId()
        {
            return 19994;
        }
        #endregion
    }
}
