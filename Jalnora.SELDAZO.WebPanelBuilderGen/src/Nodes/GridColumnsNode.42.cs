/*
 * Acts as the designer node for a grid's column list, whose parent is expected to be a grid node.
 * It decides which kinds of child nodes may be added, creates column children from candidate
 * attributes, and concatenates the children's web form output. Through IGridElementContent it also
 * reports the grid-view code, container name and related control names, all derived from the
 * parent grid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// Direct cast of Parent, so reading this throws if the parent is not a GridNode.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)Parent; }
		}

		/// <summary>
		/// Under a multiple-selection grid no attribute or SDT columns are offered; otherwise
		/// exactly one of SDTVariableNode or AttributeNode is offered, chosen by whether the grid
		/// has an SDT.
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
				// The `as` cast yields null for a non-GridNode parent, so this line would then
				// throw a NullReferenceException.
				if ((Parent as GridNode).GridSDT != null)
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
			// A null or empty list adds nothing; otherwise each attribute becomes at most one
			// child, in list order.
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
			VariableNode varNode;
			AttributeNode attNode;
            SDTVariableNode sdtNode;
			// Branch order matters: an SDT grid always gets SDT fields, even when useAttributes is
			// true. When useAttributes is true and the attribute is not based on an Attribute, no
			// child is added.
			BaseGridNode gridNode = Parent as BaseGridNode;
			if (gridNode.GridSDT != null)
			{
				sdtNode = new SDTVariableNode(this, FormDesignerPart);
				sdtNode.SDT = gridNode.GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
                this.AddNewChild(sdtNode);
			}
			else if (!useAttributes)
			{
				varNode = new VariableNode(this, FormDesignerPart);
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				varNode.CandidateInternalName = att.Name;
				// Both load flags can be set together if the grid has both a base transaction and
				// a data provider.
				if (gridNode.BaseTrn != null)
					varNode.LoadFromAttribute = true;
				if (gridNode.DataProvider != null)
					varNode.LoadFromDataProvider = true;
				this.AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attNode = new AttributeNode(this, FormDesignerPart);
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				this.AddNewChild(attNode);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
            		StringBuilder sb = new StringBuilder();
			// Every child must implement IWebFormGenerator, or the foreach cast throws; the output
			// follows Children order.
			foreach (IWebFormGenerator elem in this.Children)
			{
				sb.Append(elem.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Same concatenation as GetWebForm, but every child must implement
            // IAbstractWebFormGenerator.
            foreach (IAbstractWebFormGenerator elem in this.Children)
            {
                sb.Append(elem.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

		public override int GetHelpPageId()
		{
			return 19994;
		}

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

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Names are yielded in a fixed order: paging, settings, left actions, then right
			// actions, each only when its condition holds.
			if (this.GridNode.ShouldGeneratePaging())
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
		/// Intentionally appends nothing; columns add no code when the view is activated.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
	}
}
