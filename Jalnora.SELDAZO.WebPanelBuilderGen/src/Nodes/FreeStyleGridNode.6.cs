/*
 * Designer node for a free-style grid, which produces web form markup and code for the panel being
 * generated. It gathers the variables, SDT variables, attributes and actions placed under its
 * FreeStyleSectionNode child. It leaves out any that sit inside a standard Grid or belong to a
 * different free-style grid, and uses the rest for refresh, load, selection-summary and grid-key
 * decisions. Its two renderers, GridWebForm and GetGridAbstractWebForm, share
 * GetPropertiesForGridControl for drag/drop, data source and row-selection settings. Each then
 * wraps every child's own markup in grid and table elements. Several base hooks are overridden to
 * return false, null or an empty string, or to emit nothing.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Verticals;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Abstractions;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.Common.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The grid's contents live under one FreeStyleSectionNode child. The member lookups below fall
	/// back to empty results when that child is absent, but both web form renderers read its
	/// Columns and Children and so expect it to exist.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
			{}

		/// <summary>
		/// Looked up among the children on every read rather than kept in a field, so it follows
		/// later changes to the child set.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			get
			{
				return GetChildByType<ActionsNode>();
			}
		}

		/// <summary>
		/// No standard actions subroutine is generated for this grid, which matches
		/// StandardActionSubroutineCode returning null.
		/// </summary>
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty; a node named
		/// "Products" shows "Products".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty((string)InternalName) ? (string) base.InternalCaption : (string) InternalName;
			}
		}

		/// <summary>
		/// Written with SetPropertyValue and read back with GetClassType under the same "Theme"
		/// key, so the two strings must stay identical.
		/// </summary>
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.Base)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Content page settings, such as those read for paging, come from the section child, which
		/// serves as the IContentPageProperties source.
		/// </summary>
		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// For a grid named "Orders", the candidate name is "Orders_SelectionSummary", and
		/// SetNewInternalName then assigns the final name. The summary gets one field per GridItems
		/// entry, matched by internal name. It is returned without being added to this node's
		/// Children.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			summaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			((FormDesignerPart)this.FormDesignerPart).SetNewInternalName(summaryNode);

			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem variable in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(summaryNode, (FormDesignerPart)this.FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = variable.InternalName;
				summaryNode.Children.Add(selectionSummaryFieldNode);
			}

			return summaryNode;
		}

		/// <summary>
		/// Variables under a nested standard Grid are skipped. A variable is kept only when this
		/// node is the last result of its FreeStyleGrid ancestor query, so a variable inside a
		/// free-style grid nested within this one is counted by just one of them. This is the same
		/// test as PertainsToThisFreestyle.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// An empty list by default, so without a section child the loop does nothing and
				// an empty collection is returned.
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> items = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleContainer = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleContainer != null)
				{
					variables = freeStyleContainer.SelectElements<VariableNode>(".//Variable");
				}
				foreach (VariableNode variableNode in variables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") != null)
					{
						continue;
					}
					if (variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this)
					{
						continue;
					}
					items.Add(variableNode);
				}
				return items;
			}
		}

		/// <summary>
		/// Applies the same ancestor filtering as GridVariables, but to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> items = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleContainer = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleContainer != null)
				{
					variables = freeStyleContainer.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode variableNode in variables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") != null)
					{
						continue;
					}
					if (variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this)
					{
						continue;
					}
					items.Add(variableNode);
				}
				return items;
			}
		}

		/// <summary>
		/// Applies the same ancestor filtering as GridVariables, but to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> items = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode freeStyleContainer = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleContainer != null)
				{
					attributes = freeStyleContainer.SelectElements<AttributeNode>(".//Attribute");
				}
				foreach (AttributeNode attributeNode in attributes)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") != null)
					{
						continue;
					}
					if (attributeNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this)
					{
						continue;
					}
					items.Add(attributeNode);
				}
				return items;
			}
		}

		/// <summary>
		/// The selector returns both Action and ActionGroup elements. An action whose parent is an
		/// ActionGroupNode is skipped, so a group is listed once and its members are not listed
		/// separately. Each item is kept only when its GetGridIfIsInRowGridAction resolves to this
		/// node.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> items = new BaseCollection<IInitialize>();
				FreeStyleSectionNode freeStyleContainer = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleContainer != null)
				{
					foreach (var action in freeStyleContainer.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
					{
						if (action is ActionNode)
						{
							if (action.IParent is ActionGroupNode)
							{
								continue;
							}
							ActionNode actionNode = action as ActionNode;
							if (this != (actionNode).GetGridIfIsInRowGridAction)
							{
								continue;
							}
							items.Add(action);
						}
						else
						{
							// Any element that is not an ActionNode is handled here as an action
							// group, since the selector yields only those two kinds.
							ActionGroupNode actionGroupNode = action as ActionGroupNode;
							if (this != ((ActionGroupNode)actionGroupNode).GetGridIfIsInRowGridAction)
							{
								continue;
							}
							items.Add(action);
						}
					}
				}
				return items;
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
		/// Visibility initialization for all variables is appended before the free-style refresh
		/// code of all attributes. SDT variables contribute nothing here.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode gridVariable in GridVariables)
			{
				gridVariable.AppendVisibilityInitializationCode(sb);
			}

			foreach (AttributeNode gridAttribute in GridAttributes)
			{
				gridAttribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// The section's Columns value sets the column count of the free-style grid. When row
		/// selection is on, the ItemSelected variable gets its own leading cell. All children that
		/// implement IWebFormGenerator are then rendered together into a single cell, and other
		/// children are skipped.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> props;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			FreeStyleSectionNode freestyleSection = GetChildByType<FreeStyleSectionNode>();
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"),
					Theme != null ? Theme.ToString() : string.Empty,
					maxRows,
					freestyleSection.Columns,
					conditions,
					orders,
					1,
					0,
					props));
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}
			foreach (var item in freestyleSection.Children)
			{
				if (item is IWebFormGenerator)
				{
					sb.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
				}
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// When multiple-selection drag and drop applies, both AllowDrag and AllowDrop are forced
		/// to true whatever the individual flags say. Otherwise each key is added only when its
		/// flag is set, so an off flag means the key is absent rather than false. SDT grids get
		/// their collection, while base-table grids get the table's fully qualified name, and only
		/// when BaseTrn is set.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props,
			out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();

			if (HasMultipleSelectionDragAndDrop())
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

			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}
			else if (GridType == GridType_Enum.WithBaseTable && BaseTrn != null)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(((FormDesignerPart)this.FormDesignerPart).Model));
			}

			addCheckVariable = this.ShouldIncludeRowSelection();
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Starts from the shared control properties and then sets the responsive keys by indexer,
		/// which overwrites any existing entry. MaxCols and the four per-breakpoint column counts
		/// come from the section, for example ColumnsSmall maps to multi_columns_sm. Paging
		/// properties are added after that, and the Unique property is added only for base-table
		/// grids.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new System.Text.StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> props;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode freestyleSection = GetChildByType<FreeStyleSectionNode>();
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = freestyleSection.Columns;
			props["multi_columns_xs"] = freestyleSection.ColumnsExtraSmall;
			props["multi_columns_sm"] = freestyleSection.ColumnsSmall;
			props["multi_columns_md"] = freestyleSection.ColumnsMedium;
			props["multi_columns_lg"] = freestyleSection.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

			if (GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
			}

			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),
					Theme != null ? Theme.ToString() : string.Empty,
					maxRows,
					conditions,
					orders,
					props
					 )
			 );
			// The nesting is grid, then table, then row, then an optional checkbox cell, then the
			// content cell holding the responsive table, then an optional pop-over row. Each Begin
			// call below must be matched by its End call in reverse order.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The checkbox cell takes its class from the designer settings, and labelPosition
				// "None" renders the ItemSelected variable without a label.
				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				var responsiveSizeProperties = new Dictionary<string, object>();
				responsiveSizeProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), (string)null, (string)null, (ControlInfo)null, responsiveSizeProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each child that implements IAbstractWebFormGenerator gets its own row and cell
			// inside the responsive table, unlike GridWebForm, which puts all children in one
			// cell.
			foreach (var item in freestyleSection.Children)
			{
				if (item is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator)item).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls go in an extra row, inside a section that uses the
			// LanviRaTable_Invisible class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, ((FormDesignerPart)this.FormDesignerPart).Model));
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

		/// <summary>
		/// Only action groups among the in-grid actions emit initialization code for the Load
		/// event. Plain actions add nothing here.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (var action in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load));
			}
		}

		/// <summary>
		/// This is an iterator, so GridVariables is recomputed on every enumeration. A variable is
		/// yielded when it is a selected key or is shown in the selected grid.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode gridVariable in this.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					yield return gridVariable;
				}
			}
		}

		/// <summary>
		/// The checks run in order. A nested grid never needs a key, even when ForceMultirow is
		/// set, and ForceMultirow alone is enough otherwise. Next, any Action descendant of this
		/// node with Confirm set to "Conditional" that belongs to this free-style grid is enough.
		/// The search here covers all descendants, not just the section child. Failing all of
		/// these, the result comes from ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (this.IsNestedGrid)
				{
					return false;
				}
				if (this.ForceMultirow)
				{
					return true;
				}
				foreach (ActionNode actionNode in base.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (this.PertainsToThisFreestyle(actionNode))
					{
						return true;
					}
				}
				return this.ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Applies the same membership rule as the grid member filters: the node must not be under
		/// a standard Grid, and this node must be the last result of its FreeStyleGrid ancestor
		/// query.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			return node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this;
		}
	}
}
