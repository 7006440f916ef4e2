/*
 * Holds a grid's column nodes in the designer. It decides which child node types may be added from
 * its parent's context, turns candidate attributes into column children, and builds web form text
 * by joining each child's output in child order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode: BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
	{		
		protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
		{
			// When the grandparent is a MultipleSelectionNode, only action, combo and variable
			// columns are offered, and the parent grid's SDT is never checked.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			// Otherwise the parent is cast to GridNode; a set GridSDT swaps AttributeNode for
			// SDTVariableNode, and variable, action and combo columns are offered either way.
			if (((GridNode)this.Parent).GridSDT != null)
			{
				//Don't show attributes if the GridNode is on SDT as the format will fail.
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

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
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
			// An SDT-backed parent wins over useAttributes: every candidate becomes an SDT
			// variable column carrying the SDT, field and candidate name.
			if (((BaseGridNode)this.Parent).GridSDT != null)
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVarNode.SDT = ((BaseGridNode)this.Parent).GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				this.AddNewChild(sdtVarNode);
			}
			else if (useAttributes)
			{
				// With useAttributes, a candidate not based on an attribute is dropped, and no
				// variable column is made for it.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					this.AddNewChild(attNode);
				}
			}
			else
			{
				VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;

				// The transaction and data provider flags are set independently, so one variable
				// can have both.
				if (((BaseGridNode)this.Parent).BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}

				//If I can't use Attributes I may load from DataProvider
				if (((BaseGridNode)this.Parent).DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}
				this.AddNewChild(varNode);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();
			// The foreach casts each child, so a child that does not implement the interface
			// throws InvalidCastException here.
			foreach (IWebFormGenerator child in this.Children)
			{
				str.Append(child.GetWebForm(webFormPart));
			}
			return str.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in this.Children)
			{
				str.Append(child.GetAbstractWebForm(webFormPart));
			}
			return str.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}

	}
}
