/*
 * Represents the column set of a grid in the designer tree, and builds its child column nodes from
 * candidate attributes. The allowed child kinds depend on whether the grid sits under a
 * multiple-selection node and whether it has an SDT. Web form output is each child's markup
 * concatenated in child order. The grid-view members give the grid's code, container table and
 * related controls, and declare that the view has no security condition.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// Hard cast, so it throws if Parent is not a GridNode; the IGridElementContent members all
		/// go through it.
		/// </summary>
		private GridNode GridNode => (GridNode)Parent;

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection node only actions, combos and variables are offered;
			// attribute and SDT columns are not.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				// Assumes Parent is a GridNode here, since the result is dereferenced on the next
				// line.
				GridNode gridNode = Parent as GridNode;
				if (gridNode.GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);

				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		/// <summary>
		/// A null or empty list adds nothing; otherwise each attribute yields at most one child, in
		/// list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					this.AddAttribute(att, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			VariableNode varNode = null;

			// An SDT-based grid takes precedence over useAttributes: the attribute only supplies
			// the internal name and field of a column bound to the grid's SDT.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
				sdtVarNode.SDT = (Parent as BaseGridNode).GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				this.AddNewChild(sdtVarNode);
				return;
			}

			if (useAttributes)
			{
				// With useAttributes set, only attributes based on a KB attribute produce a node;
				// any other BasedOn kind is skipped, with no variable fallback.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(this, FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					this.AddNewChild(attNode);
				}
				return;
			}
			else
			{
				varNode = new VariableNode(this, FormDesignerPart);
			}

			varNode.BasedOn = att.BasedOn;
			varNode.Visible = att.VisibleDefault;
			varNode.CandidateInternalName = att.Name;

			// The two load flags are set independently, so a grid with both a base transaction and
			// a data provider gets both.
			if (Parent as BaseGridNode != null && (Parent as BaseGridNode).BaseTrn != null)
				varNode.LoadFromAttribute = true;
			if (Parent as BaseGridNode != null && (Parent as BaseGridNode).DataProvider != null)
				varNode.LoadFromDataProvider = true;

			AddNewChild(varNode);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach(BaseDesignerNode node in this.Children)
			{
				// Every child must implement IWebFormGenerator or this cast throws; fragments are
				// joined with no separator.
				IWebFormGenerator gen = (IWebFormGenerator)node;
				sb.Append(gen.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode node in this.Children)
			{
				// Same rule as GetWebForm, but for the abstract form.
				IAbstractWebFormGenerator generatorNode = (IAbstractWebFormGenerator)node;
				sb.Append(generatorNode.GetAbstractWebForm(webFormPart));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}

		#region IGridElementContent Members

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
			// The view code is the owning grid's internal name.
			return GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Yields, in order, the paging container, the settings container, then the left and
			// right grid-associated action regions, each only when present.
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);

			if (this.GridNode?.IWebFormActionsContainer != null)
			{
				// The actions container is assumed to be an ActionsNode.
				if ((((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)")))
				{
					yield return GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}

				if ((((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)")))
				{
					yield return GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		/// <summary>
		/// Nothing is appended, in line with HasSecurity returning false.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion
	}
}
