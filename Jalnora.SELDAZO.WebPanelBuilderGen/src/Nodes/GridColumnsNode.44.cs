/*
 * Models the column set of a grid in a form designer and turns it into web form output. Its parent
 * grid decides which child column kinds may be added and how candidate attributes become child
 * nodes: SDT field columns, variable columns, or attribute columns. Rendering asks each child for
 * its own markup and joins the results in child order. As grid content, it reports the grid's
 * code, its container and the names of the controls tied to the grid view, all derived from the
 * parent grid's internal name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)] 
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// This is a hard cast, so the interface members below throw InvalidCastException unless
		/// the parent is a GridNode. AddAttribute only needs a BaseGridNode parent.
		/// </summary>
		private GridNode GridNode { [MethodImpl(MethodImplOptions.NoInlining)] get { return (GridNode)Parent; } }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a multiple-selection grandparent, only actions, combos and variables are
			// offered. Otherwise a grid bound to an SDT offers SDTVariableNode in place of
			// AttributeNode, never both.
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				if ((Parent as GridNode).GridSDT != null)
					yield return typeof(SDTVariableNode);
				else
					yield return typeof(AttributeNode);
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing. Attributes are added in list order, so the child
			// columns keep that order.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			// An SDT on the grid takes precedence over useAttributes, so every attribute becomes
			// an SDT field column.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVariableNode = new SDTVariableNode(this, FormDesignerPart);
				sdtVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
				sdtVariableNode.Field = att.Field;
				AddNewChild(sdtVariableNode);
				return;
			}
			// With useAttributes false, each attribute becomes a variable based on it. Both load
			// flags can be set together when the grid has a base transaction and a data provider.
			if (!useAttributes)
			{
				VariableNode variableNode = new VariableNode(this, FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					variableNode.LoadFromAttribute = true;
				if((this.Parent as BaseGridNode).DataProvider != null)
				{					
					variableNode.LoadFromDataProvider = true;					
				}
				AddNewChild(variableNode);
				return;
			}
			// Only attributes whose BasedOn is an attribute yield a column here; any other kind is
			// dropped without adding a child.
			if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode attributeNode = new AttributeNode(this, FormDesignerPart);
				attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				AddNewChild(attributeNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The foreach casts each child, so every child must implement IWebFormGenerator or an
			// InvalidCastException is thrown. With no children the result is an empty string.
			foreach (IWebFormGenerator wfg in Children)
			{
				sb.Append(wfg.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The same cast rule applies here: every child must implement
			// IAbstractWebFormGenerator.
			foreach (IAbstractWebFormGenerator wfg in Children)
			{
				sb.Append(wfg.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19994;
		}

		#region IGridElementContent Members
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IGridElementContent.HasSecurity()
		{
			// The column set carries no security of its own, so it gives no active-view condition
			// (null) and appends no active-view code.
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetCode()
		{
			return GridNode.InternalName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		string IGridElementContent.GetContainerTableName()
		{
			// The container name is derived from the same grid internal name that GetCode returns.
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			// Names are yielded lazily in the order paging, settings, left actions, right actions.
			// The two action regions are checked only when the grid has an actions container, and
			// that container must be an ActionsNode or the cast throws.
			if (GridNode.ShouldGeneratePaging()) yield return Common.Grid.PagingControlContainerName(GridNode.InternalName);
			if (GridNode.ShouldGenerateGridSettings()) yield return Common.Grid.SettingsControlContainerName(GridNode.InternalName);
			if (GridNode.IWebFormActionsContainer != null)
			{
				if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}
		#endregion
	}
}
