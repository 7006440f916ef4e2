/*
 * Generates web form markup for a grid whose repeated row is a free-form section, not a set of
 * columns, and also builds the list of controls that belong to that grid. Ownership is settled by
 * scanning the FreeStyleSectionNode child: a variable, SDT variable, attribute or action counts
 * only if it is not under an ordinary Grid and the last result of its FreeStyleGrid ancestor query
 * is this node. Those lists feed the refresh code, the multirow SDT variables, the load-time
 * action group code and the grid key decision. Two renderers, a table-based one and a responsive
 * layout one, share GetPropertiesForGridControl for control properties and the row selection
 * checkbox flag. Several base hooks are switched off here by returning false, null or an empty
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Resources;
using Jalnora.Common.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Genexus.Common.Objects.SD;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extenders;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Visitor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Action;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attribute;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Grid node whose content lives in a FreeStyleSectionNode child; most properties below query
	/// that child, so it is expected to exist.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

        /// <summary>
        /// The actions container is the ActionsNode found among this node's own children, not one
        /// nested inside the free-style section.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
			get
			{
				return this.GetChildByType<ActionsNode>();
			}
        }


		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		/// <summary>
		/// Pairs with GenerateStandardActionsSubroutine returning false; the result is null, not an
		/// empty string.
		/// </summary>
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		/// <summary>
		/// Prefers the user-given name; when InternalName is null or empty the base caption is used
		/// instead.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}

				return base.InternalName;
			}
		}

		/// <summary>
		/// The default class is FreeStyleGrid_WPB; the visibility resolver links whether the
		/// property is shown to the Scroll property.
		/// </summary>
		[Category("Appearance"),
		Description("Class"),
		DefaultValue("FreeStyleGrid_WPB")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.ControlClass)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			return this.GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a summary with one field per grid item, in GridItems order. For a grid named
		/// Orders the candidate name is Orders_SelectionSummary, which SetNewInternalName may
		/// change to keep names unique. The summary is returned, not added to this node's children.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
			SelectionSummaryNode summary = new SelectionSummaryNode(this, this.FormDesignerPart);
			summary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(summary);
			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem gi in GridItems)
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(summary, this.FormDesignerPart);
				field.GridFieldName = gi.InternalName;
				summary.Children.Add(field);
			}

			return summary;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
				// Starts as an empty list so the loop below does nothing when there is no
				// free-style section.
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> list = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					variables = content.SelectElements<VariableNode>(".//Variable");
				}

				foreach (var node in variables)
				{
					// Skips variables inside an ordinary Grid, then keeps one only when this node
					// is the last FreeStyleGrid in its ancestor query. This way nested free-style
					// grids do not claim each other's variables.
					if (node.SelectSingleElement("ancestor::Grid") == null)
					{
						if (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						{
							list.Add((IGridVariableNode)node);
						}
					}
				}
				return list;
			}
        }

		/// <summary>
		/// Applies the same ownership rule as GridVariables, but to SDT variables.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> list = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					variables = content.SelectElements<SDTVariableNode>(".//SDTVariable");
				}

				foreach (var node in variables)
				{
					if (node.SelectSingleElement("ancestor::Grid") == null)
					{
						if (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						{
							list.Add((IGridSDTVariableNode)node);
						}
					}
				}

				return list;
			}
		}
		/// <summary>
		/// Applies the same ownership rule as GridVariables, but to attributes.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
            get
            {
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> list = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					attributes = content.SelectElements<AttributeNode>(".//Attribute");
				}
				
				foreach (var attributeNode in attributes)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
					{
						if (attributeNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						{
							list.Add((IGridAttributeNode)attributeNode);
						}
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Collects in-row actions and action groups whose GetGridIfIsInRowGridAction is this grid.
		/// An action whose direct parent is an action group is left out, because its group is
		/// listed instead.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					foreach (var item in content.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
					{

						if (item is ActionNode)
						{
							if (!(item.IParent is ActionGroupNode))
							{
								ActionNode node = item as ActionNode;
								if (this == node.GetGridIfIsInRowGridAction)
								{
									list.Add(item);
								}
							}
						}
						else
						{
							ActionGroupNode node = item as ActionGroupNode;
							if (this == node.GetGridIfIsInRowGridAction)
							{
								list.Add(item);
							}
						}
					}
				}

				return list;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

        /// <summary>
        /// Visibility initialization for the owned variables is written first, then the free-style
        /// refresh code for the owned attributes.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode node in this.GridVariables)
                node.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode node in this.GridAttributes)
				node.AppendFreeStyleRefreshCode(sb);
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}


        /// <summary>
        /// Renders one table row. When row selection is on, the ItemSelected checkbox gets its own
        /// left cell and the section content goes in a second cell; otherwise there is a single
        /// cell. Inside that cell, the markup of each IWebFormGenerator child of the section is
        /// joined with no wrapper between items.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> props;
			this.GetPropertiesForGridControl(out props, out addCheckVariable);

			// The column count comes from the section's Columns. A missing Theme becomes an empty
			// class string.
			sb.Append(WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, this.GetChildByType<FreeStyleSectionNode>().Columns, conditions, orders, 1, 0, props));
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));

				sb.Append("</TD><TD>");
				foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(node is IWebFormGenerator))
						continue;

					sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}
			else
			{
				sb.Append("<TR><TD>");
				foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(node is IWebFormGenerator))
						continue;

					sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}

			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

        /// <summary>
        /// Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each one
        /// is added only if its own flag is set. ControlBaseTable is added only for a base-table
        /// grid with a BaseTrn, and collection only for an SDT grid. The out flag says whether the
        /// renderers must emit the ItemSelected checkbox.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
			props = new Dictionary<string, object>();
			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					props.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			if ((BaseTrn != null) && (GridType == GridType_Enum.WithBaseTable))
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}

			addCheckVariable = ShouldIncludeRowSelection();
		}

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Responsive rendering: the shared properties are extended with layout settings before the
		/// grid is opened. Each child of the section gets its own row in a responsive table, unlike
		/// GridWebForm, which joins them in one cell.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> props;
			this.GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode contentSection = this.GetChildByType<FreeStyleSectionNode>();
			// The indexer assigns these keys, replacing any value already there. MaxCols and the
			// four breakpoint column counts are copied from the section.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = contentSection.Columns;
			props["multi_columns_xs"] = contentSection.ColumnsExtraSmall;
			props["multi_columns_sm"] = contentSection.ColumnsSmall;
			props["multi_columns_md"] = contentSection.ColumnsMedium;
			props["multi_columns_lg"] = contentSection.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
			// The unique-row property is considered only for grids with a base table.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
			}

			sb.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			// Outer full-width table: one row holds the optional checkbox cell and the content
			// cell. An optional second row holds the pop-over controls.
			sb.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> attPropsVars = new Dictionary<string, object>();
				attPropsVars["labelPosition"] = "None";
				// The checkbox label is hidden with labelPosition None, and the cell class comes
				// from the designer settings.
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, attPropsVars));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (!(node is IAbstractWebFormGenerator))
					continue;

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls are placed in a section with the LanviRaTable_Invisible class, in
			// a row of their own after the content.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());

			return sb.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Make sure the initialization of other action groups in order to refresh
			// controls on load in other action groups.
			foreach (IInitialize innerActionsFreeStyle in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(innerActionsFreeStyle.Initialize(string.Empty, Event_Type.Load));

			}
		}

        /// <summary>
        /// Lazily yields owned variables that are a selected key or shown in the selected grid.
        /// GridVariables is rebuilt each time the result is enumerated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode structuredVar in this.GridVariables)
			{
				if (structuredVar.IsSelectedKey() || structuredVar.ShouldShowInSelectedGrid())
                {
					yield return structuredVar;
				}
			}
			yield break;
        }

        /// <summary>
        /// The checks run in a fixed order. A nested grid never needs a key, even with
        /// ForceMultirow set. Next, ForceMultirow returns true. Next, any owned action with
        /// conditional confirmation returns true. Otherwise the answer is
        /// ShouldGenerateNewRowSelection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
			get
			{
				if (IsNestedGrid)
				{
					return false;
				}

				if (ForceMultirow)
				{
					return true;
				}

				// The query runs from this node, so it also finds actions in nested grids;
				// PertainsToThisFreestyle filters those out.
				foreach (ActionNode conditionalConfirmAction in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (this.PertainsToThisFreestyle(conditionalConfirmAction))
					{
						return true;
					}
				}

				return this.ShouldGenerateNewRowSelection();
			}
        }

        /// <summary>
        /// Same ownership rule the grid collections use: not under an ordinary Grid, and this node
        /// is the last result of the FreeStyleGrid ancestor query.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				if (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
				{
					return true;
				}
			}

			return false;
		}
	}
}
