/*
 * Models the column container of a grid in the web panel designer. It decides which column node
 * types may be added, builds column children from candidate attributes, and renders its web form
 * and abstract web form by joining each child's output in child order. The parent grid drives
 * these choices: a grid with an SDT gets SDT variable columns, otherwise attribute or variable
 * columns, and a grid under a MultipleSelectionNode is offered only actions, combos and variables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{
		#region abstract implementation
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grandparent is a MultipleSelectionNode, attribute and SDT variable columns
			// are not offered at all.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// The grid's SDT picks exactly one of SDT variable or attribute columns;
				// variables, actions and combos are offered in both cases.
				if ((this.Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}
		#endregion
		#region metodos auxiliares
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no columns.
			if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// A grid SDT takes precedence over useAttributes, so every candidate becomes an SDT
			// variable bound to its field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVariable = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
				sdtVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;
				this.AddNewChild(sdtVariable);
			}
			else
			{
				if (useAttributes)
				{
					// With useAttributes, a candidate not based on an attribute is skipped and
					// adds no column.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						AttributeNode attNode = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
						attNode.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						this.AddNewChild(attNode);
					}
				}
				else
				{
					// Without useAttributes, each candidate becomes a variable with the same
					// BasedOn, named after the attribute.
					VariableNode variable = new VariableNode(this, (FormDesignerPart)FormDesignerPart);
					variable.BasedOn = att.BasedOn;
					variable.Visible = att.VisibleDefault;
					variable.CandidateInternalName = att.Name;
					// The two load flags are independent, so a grid with both a transaction and a
					// data provider sets both.
					if ((this.Parent as BaseGridNode).BaseTrn != null)
					{
						variable.LoadFromAttribute = true;
					}
					if ((this.Parent as BaseGridNode).DataProvider != null)
					{
						variable.LoadFromDataProvider = true;
					}
					this.AddNewChild(variable);
				}
			}
		}
		#endregion
		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// Each child must implement IWebFormGenerator, and the output follows child order.
			foreach (IWebFormGenerator generator in this.Children)
			{
				webForm.Append(generator.GetWebForm(webFormPart));
			}
			return webForm.ToString();
		}
		#endregion
		#region IAbstractWebFormGenerator
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder abstractWebForm = new StringBuilder();
			// Each child must implement IAbstractWebFormGenerator, and the output follows child
			// order.
			foreach (IAbstractWebFormGenerator generator in this.Children)
			{
				abstractWebForm.Append(generator.GetAbstractWebForm(webFormPart));
			}
			return abstractWebForm.ToString();
		}
		#endregion
		#region IDesignerNode Members
		public override int GetHelpPageId()
		{
			return 19994;
		}
		#endregion IDesignerNode
	}
}
