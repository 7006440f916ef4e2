/*
 * Designer node that holds a grid's columns. It limits which child node kinds may be placed under
 * it, fills itself from a list of attributes by creating SDT, attribute or variable child nodes,
 * and renders web form markup by joining its children's output in child order. Through
 * IGridElementContent it answers grid-view questions by deferring to its parent grid node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PropertyConstraintsBuilder;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Serialize;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Attributes;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// Casts Parent directly, so a parent that is not a GridNode throws InvalidCastException on
		/// access.
		/// </summary>
		GridNode GridNode
		{
			get { return (GridNode)this.Parent; }
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple selection node (the grandparent), only action, combo and variable
			// columns are offered, with no attribute or SDT columns.
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// A grid bound to an SDT offers SDT variable columns in place of attribute
				// columns.
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);

				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		#region Methods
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
			// An SDT grid wins over useAttributes: every attribute becomes an SDT field column
			// carrying its candidate name and field.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode addedSDT = new SDTVariableNode(this, this.FormDesignerPart);
				addedSDT.SDT = (Parent as BaseGridNode).GridSDT;
				addedSDT.CandidateInternalName = att.CandidateInternalName;
				addedSDT.Field = att.Field;
				this.AddNewChild(addedSDT);
			}
			else
			{
				if (useAttributes)
				{
					// Attributes not based on a knowledge base attribute add no column in this
					// branch.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						AttributeNode addedAttribute = new AttributeNode(this, this.FormDesignerPart);
						addedAttribute.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
						addedAttribute.Visible = att.VisibleDefault;
						this.AddNewChild(addedAttribute); 
					}
				}
				else
				{
					//Its a variable
					VariableNode addedVariable = new VariableNode(this, this.FormDesignerPart);
					addedVariable.BasedOn = att.BasedOn;
					addedVariable.Visible = att.VisibleDefault;
					addedVariable.CandidateInternalName = att.Name;
					// Both flags can be set together when the grid has a base transaction and a
					// data provider.
					if ((Parent as BaseGridNode).BaseTrn != null)
						addedVariable.LoadFromAttribute = true;
					if ((Parent as BaseGridNode).DataProvider != null)
						addedVariable.LoadFromDataProvider = true;
					this.AddNewChild(addedVariable);
				}
			}
		}
		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Each child is cast to IWebFormGenerator, so a child lacking that interface throws
			// InvalidCastException. The markup follows child order.
			foreach (IWebFormGenerator webFormGenerator in this.Children)
			{
				sb.Append(webFormGenerator.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator abstractWebFormGenerator in this.Children)
			{
				sb.Append(abstractWebFormGenerator.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19994;
		}

		/// <summary>
		/// Columns carry no security, so no active-view condition is given.
		/// </summary>
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}

		/// <summary>
		/// Code and container name both come from the parent grid's internal name.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return this.GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Yields lazily: the paging container, then the settings container, each only when the
			// grid generates it, then the left and right action regions when actions hold those
			// positions.
			if (this.GridNode.ShouldGeneratePaging())
				yield return Grid.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Grid.SettingsControlContainerName(this.GridNode.InternalName);

			// The Actions of the Grid
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

		/// <summary>
		/// Adds nothing to the builder.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
	}
}
