/*
 * Holds the column children of a grid in the designer: it decides which child node kinds are
 * allowed, seeds children from candidate attributes, and builds web form markup by joining each
 * child's output in order. Most members read the parent through GridNode, so this node has to sit
 * directly under a GridNode. Its IGridElementContent side reports the grid's internal name and
 * container table. It also lists the controls that belong to the grid view, such as paging,
 * settings and the grid-associated action regions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		#region IWebFormGenerator Members

		/// <summary>
		/// Allowed children depend on where the grid sits. Under a MultipleSelectionNode only
		/// actions, combos and variables are allowed. Otherwise a grid bound to an SDT takes
		/// SDTVariableNode instead of AttributeNode, followed by variables, actions and combos.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (GridNode.Parent != null && GridNode.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				if (GridNode.GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}

		/// <summary>
		/// Null when the parent is not a GridNode; the members below dereference it without
		/// checking.
		/// </summary>
		GridNode GridNode { get { return Parent as GridNode; } }

		/// <summary>
		/// A null or empty list adds nothing; otherwise each attribute becomes at most one child,
		/// in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
				foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, useAttributes);
			}
		}

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode newSDT;
            VariableNode newVariable;
            AttributeNode newAttribute;
            
            // An SDT on the grid takes priority over useAttributes. With useAttributes, only
            // attributes based on a KB attribute produce a child and the rest are skipped.
            // Otherwise a variable is always created.
            if (GridNode.GridSDT != null)
            {
                newSDT = new SDTVariableNode(this, FormDesignerPart);
                newSDT.SDT = GridNode.GridSDT;
                newSDT.CandidateInternalName = att.CandidateInternalName;
                newSDT.Field = att.Field;
                AddNewChild(newSDT);
            }
            else if (useAttributes)
            {
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    newAttribute = new AttributeNode(this, FormDesignerPart);
                    newAttribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    newAttribute.Visible = att.VisibleDefault;
                    AddNewChild(newAttribute);
                }
            }
            else
            {
                newVariable = new VariableNode(this, FormDesignerPart);
                newVariable.BasedOn = att.BasedOn;
                newVariable.Visible = att.VisibleDefault;
                newVariable.CandidateInternalName = att.Name;

                // Both load flags are set when the grid has a base transaction and also a data
                // provider.
                if (GridNode.BaseTrn != null)
                    newVariable.LoadFromAttribute = true;

                if (GridNode.DataProvider != null)
                    newVariable.LoadFromDataProvider = true;

                AddNewChild(newVariable);
            }
        }

		/// <summary>
		/// Every child has to implement IWebFormGenerator, since the foreach cast throws
		/// InvalidCastException for any child that does not. Outputs are joined in child order with
		/// no separator.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			foreach (IWebFormGenerator widget in this.Children)
				stringBuilder.Append(widget.GetWebForm(webFormPart));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Same joining as GetWebForm, but each child has to implement IAbstractWebFormGenerator.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			foreach (IAbstractWebFormGenerator widget in this.Children)
				stringBuilder.Append(widget.GetAbstractWebForm(webFormPart));
			return stringBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19994;
		}

		/// <summary>
		/// Columns add no security check of their own, so no condition string is given and no
		/// active-view code is appended.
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
			return this.GridNode.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
            return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
		}

		/// <summary>
		/// Yields names in a fixed order: paging container, settings container, then the left and
		/// right grid-associated action regions, each only when it applies.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Grid.PagingControlContainerName(this.GridNode.InternalName);
			
			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Grid.SettingsControlContainerName(this.GridNode.InternalName);
			
            string actionsRegionId;
            actionsRegionId = "Grid-Associated (Left)";
            // A region is listed only when the actions container exists and holds at least one
            // action whose position equals this exact id string.
            if ((this.GridNode.IWebFormActionsContainer != null) && (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(actionsRegionId)))
			    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion(actionsRegionId));

            actionsRegionId = "Grid-Associated (Right)";
            if ((this.GridNode.IWebFormActionsContainer != null) && (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(actionsRegionId)))
                yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion(actionsRegionId));

            yield break;
		}

		/// <summary>
		/// Intentionally empty, because columns need no extra code when the view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion
	}
}
