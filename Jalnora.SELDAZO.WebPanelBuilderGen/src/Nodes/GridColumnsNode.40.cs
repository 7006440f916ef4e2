/*
 * Defines the Columns node of a grid in the web panel designer. It limits which child nodes the
 * grid's columns may hold, turns candidate attributes into attribute, variable or SDT variable
 * children, and concatenates its children's web form markup in order. It also answers the grid
 * element content queries using the parent grid, which it reads through Parent, so it has to sit
 * directly under a grid node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Plugins.Common.Nodes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{

		/// <summary>
		/// Casts Parent directly, so this throws when the parent is not a GridNode.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)Parent; }
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple selection node, only actions, combos and variables are offered.
			// Attribute and SDT variable columns are left out.
			if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// A grid bound to an SDT offers SDT variable columns in place of attribute
				// columns.
				if ((this.Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing. Otherwise AddAttribute runs once per candidate,
			// so children are appended in list order.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
					AddAttribute(candidateAttribute, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode svar;
			VariableNode var;
			AttributeNode an;
			// An SDT-bound grid takes precedence: every candidate becomes an SDT variable column,
			// whatever useAttributes says.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				svar = new SDTVariableNode(this, this.FormDesignerPart);
				svar.SDT = (this.Parent as BaseGridNode).GridSDT;
				svar.CandidateInternalName = att.CandidateInternalName;
				svar.Field = att.Field;
				this.AddNewChild(svar);
			}
			else
			{
				if (useAttributes)
				{
					// In attribute mode, candidates not based on an attribute are dropped. For
					// example, three candidates with one based on a variable yield two children.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						an = new AttributeNode(this, this.FormDesignerPart);
						an.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						an.Visible = att.VisibleDefault;
						this.AddNewChild(an);
					}
				}
				else
				{
					var = new VariableNode(this, this.FormDesignerPart);
					var.BasedOn = att.BasedOn;
					var.Visible = att.VisibleDefault;
					var.CandidateInternalName = att.Name;
					// Both load flags end up set when the grid has a base transaction and also a
					// data provider.
					if ((this.Parent as BaseGridNode).BaseTrn != null)
						var.LoadFromAttribute = true;
					if ((this.Parent as BaseGridNode).DataProvider != null)
						var.LoadFromDataProvider = true;
					this.AddNewChild(var);
				}
			}

		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Each child's output is appended in Children order with no separator. With no
			// children the result is an empty string.
			foreach (IWebFormGenerator child in this.Children)
			{
				sb.Append(child.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{

			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in this.Children)
				sb.Append(child.GetAbstractWebForm(webFormPart));
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}


		/// <summary>
		/// Columns carry no security, which is why the security condition below is null.
		/// </summary>
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}
		string IGridElementContent.GetCode()
		{
			// The grid's internal name serves as this element's code and also keys the container
			// and control names below.
			return this.GridNode.InternalName;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		Image IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}
		/// <summary>
		/// Yields at most four names in a fixed order: paging, settings, then the left and right
		/// grid-associated action regions. Each is yielded only when the grid needs it, and action
		/// regions are checked only when an actions container exists.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.IWebFormActionsContainer != null)
			{
				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
	}
}
