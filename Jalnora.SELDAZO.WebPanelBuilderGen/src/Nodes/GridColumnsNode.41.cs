/*
 * Acts as the designer node that holds a grid's columns. It limits which child node kinds may be
 * added, based on whether the grid sits under a MultipleSelectionNode and whether the grid has a
 * GridSDT. It fills itself from candidate attributes by creating one child per attribute. It
 * builds web form markup by joining each child's output in child order, and it answers grid-view
 * queries from the parent grid's name and settings.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Framework.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// This is a direct cast, so it throws InvalidCastException when the parent is not a
		/// GridNode. The interface members below depend on it.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)Parent; }
		}

		/// <summary>
		/// Under a multiple-selection parent, only actions, combos and variables are allowed.
		/// Otherwise the first type is SDT variable columns when GridSDT is set and attribute
		/// columns when it is not, never both, followed by variables, actions and combos.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}
			if ((Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}

		/// <summary>
		/// A null or empty list adds nothing. Otherwise children are added in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, useAttributes);
			}
		}

		/// <summary>
		/// A set GridSDT takes precedence over useAttributes.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode newVarNode = new SDTVariableNode(this, FormDesignerPart);
				newVarNode.SDT = (Parent as BaseGridNode).GridSDT;
				newVarNode.CandidateInternalName = att.CandidateInternalName;
				newVarNode.Field = att.Field;
				this.AddNewChild(newVarNode);
			}
			else if (useAttributes)
			{
				// In attribute mode, candidates not based on an attribute are skipped without
				// adding any child.
				if (att.BasedOn.BasedOn != BasedOnType.Attribute)
					return;

				AttributeNode att_node = new AttributeNode(this, FormDesignerPart);
				att_node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				att_node.Visible = att.VisibleDefault;
				this.AddNewChild(att_node);
			}
			else
			{
				VariableNode var = new VariableNode(this, FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.Name;
				// The transaction and data provider checks are independent, so both load flags can
				// end up true.
				if ((Parent as BaseGridNode).BaseTrn != null)
					var.LoadFromAttribute = true;
				if ((Parent as BaseGridNode).DataProvider != null)
					var.LoadFromDataProvider = true;

				this.AddNewChild(var);
			}
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// A child that does not implement IWebFormGenerator makes the cast throw.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			foreach (BaseDesignerNode bdn in Children)
			{
				IWebFormGenerator gen = (IWebFormGenerator)bdn;

				code.Append(gen.GetWebForm(webFormPart));
			}

			return code.ToString();

		}
		/// <summary>
		/// Works like GetWebForm, but through IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			foreach (BaseDesignerNode bdn in Children)
			{
				IAbstractWebFormGenerator gen = (IAbstractWebFormGenerator)bdn;

				code.Append(gen.GetAbstractWebForm(webFormPart));
			}

			return code.ToString();

		}
		public override int GetHelpPageId()
		{
			return 19994;
		}

		#endregion

		#region IGridElementContent Members

		/// <summary>
		/// This view has no security: HasSecurity is false and the security condition is null.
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
		/// The grid's internal name serves as this view's code.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(GridNode.InternalName);
		}


		/// <summary>
		/// Yields, in order, the paging container, the settings container, and then the left and
		/// right grid-associated action regions. Each appears only when the grid generates it or
		/// has an action at that position.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
				yield return Grid.PagingControlContainerName(GridNode.InternalName);
			if (GridNode.ShouldGenerateGridSettings())
				yield return Grid.SettingsControlContainerName(GridNode.InternalName);

			if (GridNode.IWebFormActionsContainer != null)
			{
				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
			}
		}

		/// <summary>
		/// This view adds no on-active-view code.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion

	}
}
