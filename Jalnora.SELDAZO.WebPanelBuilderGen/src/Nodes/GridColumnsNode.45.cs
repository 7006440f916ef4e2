/*
 * Builds and manages the column children of a grid in a designer tree, and relies on its parent
 * being a GridNode. Its grid-element answers are taken from the parent grid's name, paging,
 * settings and action regions. Web form text is made by joining each child's output in child
 * order. Which child node types may be added depends on the grandparent node and on whether the
 * grid has an SDT. Children can also be created from a list of candidate attributes.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Web;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		#region IGridElementContent providers
		/// <summary>
		/// The cast assumes Parent is a GridNode; any other parent throws InvalidCastException the
		/// first time this is used.
		/// </summary>
		private GridNode GridNode => (GridNode)Parent;

		#region Code
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}
		#endregion

		#region Security
		bool IGridElementContent.HasSecurity()
		{
			return false;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}
		#endregion

		#region Container name
		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}
		#endregion

        #region GetControls related to gridview

        /// <summary>
        /// Lazily yields names in a fixed order: paging, settings, then the left and right action
        /// regions. It stops after settings when the grid has no actions container.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			//Pagination
			if (GridNode.ShouldGeneratePaging())
				yield return(Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName));

			// Pagination settings
			if (GridNode.ShouldGenerateGridSettings())
				yield return (Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName));

			if (GridNode.IWebFormActionsContainer == null)
				yield break;

			// The cast assumes the actions container is an ActionsNode.
			if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
				yield return (GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)")));

			if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
				yield return (GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)")));
        }

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion

		#region Button image
		Image IGridElementContent.GetButtonImage()
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
		}
		#endregion

		#endregion

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The foreach casts each child to IWebFormGenerator, so a child that does not
			// implement it throws InvalidCastException.
			foreach (IWebFormGenerator child in Children)
				sb.Append(child.GetWebForm(webFormPart));

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in Children)
				sb.Append(child.GetAbstractWebForm(webFormPart));

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}

		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			// The grandparent is checked: a grid under a MultipleSelectionNode gets a fixed set of
			// types with no attribute or SDT columns.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}

			// An SDT-based grid offers SDT field columns instead of attribute columns, so only one
			// of the two kinds is allowed.
			if (GridNode.GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}
		#endregion

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no children.
			if (candidateAttributes == null || candidateAttributes.Count == 0)
				return;

			foreach(AbstractAttribute att in candidateAttributes)
				AddAttribute(att, useAttributes);
		}

		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode sdtNode;
			VariableNode varNode;
			AttributeNode attNode;

			// The SDT check runs before useAttributes, so an SDT grid gets an SDT field node for
			// every candidate.
			if (GridNode.GridSDT != null)
			{
				sdtNode = new SDTVariableNode(this, FormDesignerPart);
				sdtNode.SDT = GridNode.GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				AddNewChild(sdtNode);
				return;
			}

			if (useAttributes)
			{
				// When useAttributes is true, only candidates based on a KB attribute become
				// columns. Other candidates are skipped without a node.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attNode = new AttributeNode(this, FormDesignerPart);
					attNode.Attribute = new Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					AddNewChild(attNode);
				}
				return;
			}

			varNode = new VariableNode(this, FormDesignerPart);
			varNode.BasedOn = att.BasedOn;
			varNode.Visible = att.VisibleDefault;
			varNode.CandidateInternalName = att.Name;

			// The BaseTrn and DataProvider checks are independent, so a variable can have both
			// load flags set.
			if (GridNode.BaseTrn != null)
				varNode.LoadFromAttribute = true;

			if (GridNode.DataProvider != null)
				varNode.LoadFromDataProvider = true;

			AddNewChild(varNode);
		}
	}
}
