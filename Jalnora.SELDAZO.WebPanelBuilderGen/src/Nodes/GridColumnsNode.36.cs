/*
 * Configures and generates the column set of a designer grid. The node chooses which child node
 * types may be added, depending on its grandparent and on whether the parent grid is based on an
 * SDT. It builds children from a list of candidate attributes. It renders its web form by joining
 * its children's output. Through IGridElementContent it exposes the parent grid's name and
 * container, and the names of the paging, settings and grid-associated action controls.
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
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		#region Private Properties

		/// <summary>
		/// Casts Parent directly, so every member that uses this property needs the parent to be a
		/// GridNode; any other parent type makes the cast throw InvalidCastException.
		/// </summary>
		private GridNode GridNode { get { return (GridNode)Parent; } } 

		#endregion

		#region Public Methods

		/// <summary>
		/// Lazy iterator: the allowed types are computed each time the sequence is enumerated, so
		/// they follow the grid's current SDT setting.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
			}
			else
			{
				GridNode gridNode = Parent as GridNode;
				// A grid bound to an SDT offers SDTVariableNode columns instead of AttributeNode
				// columns; VariableNode, ActionNode and ComboNode are allowed in both cases.
				if (gridNode.GridSDT != (KBObjectReference)null)
				{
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
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// A null or empty list adds nothing. Otherwise each item becomes at most one child, added
		/// in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute item in candidateAttributes)
				{
					AddAttribute(item, useAttributes);
				}
			}
		}

		/// <summary>
		/// The branches are checked in order. An SDT-based grid always gets an SDTVariableNode.
		/// Otherwise useAttributes false gives a VariableNode. useAttributes true gives an
		/// AttributeNode, but only when the attribute is based on an Attribute; any other case adds
		/// no child.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			SDTVariableNode sDTVariableNode = null;
			VariableNode variableNode = null;
			AttributeNode attributeNode = null;
			KBObjectReference gridSDT = (Parent as BaseGridNode).GridSDT;
			if (gridSDT != (KBObjectReference)null)
			{
				sDTVariableNode = new SDTVariableNode(this, (FormDesignerPart)base.FormDesignerPart);
				sDTVariableNode.SDT = gridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				AddNewChild(sDTVariableNode);
			}
			else if (!useAttributes)
			{
				variableNode = new VariableNode(this, (FormDesignerPart)base.FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.Name;
				// The load flags follow the parent grid's references: a transaction reference sets
				// LoadFromAttribute, a data provider sets LoadFromDataProvider, and both can be
				// set together.
				if ((Parent as BaseGridNode).BaseTrn != (KBObjectReference)null)
				{
					variableNode.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != (KBObjectReference)null)
				{
					variableNode.LoadFromDataProvider = true;
				}
				AddNewChild(variableNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attributeNode = new AttributeNode(this, (FormDesignerPart)base.FormDesignerPart);
				attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				AddNewChild(attributeNode);
			}
		}

		#endregion

		#region Interface IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The foreach casts each child to IWebFormGenerator, so any child that does not
			// implement it throws InvalidCastException. Output follows Children order with no
			// separators.
			foreach (IWebFormGenerator child in Children)
			{
				stringBuilder.Append(child.GetWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (IAbstractWebFormGenerator child in Children)
			{
				stringBuilder.Append(child.GetAbstractWebForm(webFormPart));
			}
			return stringBuilder.ToString();
		}

		#endregion

		#region Method From BaseDesignerNode

		public override int GetHelpPageId()
		{
			return 19994;
		}

		#endregion

		#region Interface IGridElementContent

		/// <summary>
		/// Columns carry no security of their own, so there is no active-view condition either.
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
			return GridNode.InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GridViewImage;
		}

		string IGridElementContent.GetContainerTableName()
		{
			return LanviRa.Utils.ControlNames.GetMainGridContainer(GridNode.InternalName);
		}

		/// <summary>
		/// Yields up to four names, in this order: paging container, settings container, then the
		/// left and right grid-associated action regions. Each one is included only when the grid
		/// reports it.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (GridNode.ShouldGeneratePaging())
			{
				yield return Grid.PagingControlContainerName(GridNode.InternalName);
			}
			if (GridNode.ShouldGenerateGridSettings())
			{
				yield return Grid.SettingsControlContainerName(GridNode.InternalName);
			}
			if (GridNode.IWebFormActionsContainer != null)
			{
				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
				}
				if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
				{
					yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
				}
			}
		}

		/// <summary>
		/// Columns add no code when the view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}

		#endregion
	}
}
