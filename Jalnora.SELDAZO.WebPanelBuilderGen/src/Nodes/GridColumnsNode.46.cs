/*
 * Models a grid's column set in the web panel designer; it reads its parent grid node for the
 * grid's SDT, base transaction and data provider. GetSupportChildsTypes limits which column nodes
 * may be added, and InferGridContentFromAttributes turns candidate attributes into child columns
 * through AddAttribute. Web form output concatenates each child's output in child order. The
 * IGridElementContent members give grid view handling the grid's code, container and related
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Main;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
	{
		/// <summary>
		/// Casts the parent directly, so a parent that is not a GridNode raises
		/// InvalidCastException; the IGridElementContent members below rely on it.
		/// </summary>
		private GridNode GridNode
		{
			get { return (GridNode)this.Parent; }
		}

		/// <summary>
		/// Under a multiple-selection grid only actions, combos and variables are offered.
		/// Otherwise the first type is SDT field nodes for an SDT-based grid and attribute nodes
		/// for any other, followed by variables, actions and combos.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(VariableNode);
				yield break;
			}

			if ((this.Parent as GridNode).GridSDT != null)
				yield return typeof(SDTVariableNode);
			else
				yield return typeof(AttributeNode);

			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
		}

		/// <summary>
		/// Null or empty lists add nothing; otherwise each candidate is passed to AddAttribute in
		/// list order, so the columns keep the candidates' order.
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
		/// An SDT-based grid takes precedence over useAttributes: every candidate becomes an SDT
		/// field column.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode var = new SDTVariableNode(this, FormDesignerPart);
				var.SDT = (this.Parent as BaseGridNode).GridSDT;
				var.CandidateInternalName = att.CandidateInternalName;
				var.Field = att.Field;
				this.AddNewChild(var);
				return;
			}

			// With useAttributes, candidates not based on an attribute are skipped silently, so
			// there can be fewer columns than candidates.
			if (useAttributes)
			{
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
				// Each candidate becomes a variable named after it; the two load flags are set
				// independently, so a grid with both a base transaction and a data provider gets
				// both.
				VariableNode var = new VariableNode(this, this.FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.Name;

				if ((this.Parent as BaseGridNode).BaseTrn != null)
					var.LoadFromAttribute = true;

				if ((this.Parent as BaseGridNode).DataProvider != null)
					var.LoadFromDataProvider = true;

				this.AddNewChild(var);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			// The foreach casts each child to IWebFormGenerator, so a child without that interface
			// throws InvalidCastException.
			foreach (IWebFormGenerator nodeGenerator in this.Children)
			{
				result.Append(nodeGenerator.GetWebForm(webFormPart));
			}
			return result.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			foreach (IAbstractWebFormGenerator nodeGenerator in this.Children)
			{
				result.Append(nodeGenerator.GetAbstractWebForm(webFormPart));
			}
			return result.ToString();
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
		/// Yields zero to four names in this order: paging container, settings container, then the
		/// left and right grid-associated action regions, each only when the grid uses it.
		/// </summary>
		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			if (this.GridNode.ShouldGeneratePaging())
				yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);

			if (this.GridNode.ShouldGenerateGridSettings())
				yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);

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

		/// <summary>
		/// Leaves sb unchanged, so the columns add no code when this view becomes active.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(System.Text.StringBuilder sb)
		{
		}

		#endregion
	}
}
