/*
 * Represents a free-style grid in the web panel designer. Its rows are laid out from the controls
 * inside its FreeStyleSectionNode child instead of as columns. The node gathers the variables, SDT
 * variables, attributes and in-row actions that belong to this grid and not to a plain Grid or
 * another free-style grid below it. It uses them for refresh, load and key generation code, and
 * renders either classic web form markup or an abstract responsive layout. Both renderers share
 * GetPropertiesForGridControl and expect the section child to exist.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Range;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.ExtendProperties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The grid-ownership XPath filters below test "ancestor::FreeStyleGrid", the same name this
	/// node is registered under.
	/// </summary>
	[NodeDefinition("FreeStyleGrid",
		false,
		"LanviRa.Resources.Icons, FreeStyleGrid",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        public override ActionsNode IWebFormActionsContainer
		{
			get
			{
                return GetChildByType<ActionsNode>();
			}
		}

        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Free-style grids produce no standard actions subroutine, so the code accessor below
		/// returns null rather than text.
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
		/// Prefers InternalName as the caption, e.g. "Products" gives "Products"; a null or empty
		/// name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
                if(string.IsNullOrEmpty((string)InternalName))
                {
                    return (string)base.InternalCaption;
                }
                else
                {
                    return (string)InternalName;
                }
			}
		}

		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.@class)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			// Getter and setter must keep using the same "Theme" key, or a stored class would not
			// be read back.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Paging and column settings are kept on the section child, so it serves as this grid's
		/// content page properties.
		/// </summary>
		public override IContentPageProperties GetContentPageProperties()
		{
			FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
			return section;
		}

		#region Selection Summary

		/// <summary>
		/// Builds a summary named from this grid, e.g. "Products" gives the candidate
		/// "Products_SelectionSummary", which is handed to SetNewInternalName. It then adds one
		/// field per grid item.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
			selectionSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummary);

			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Each field references its grid item by InternalName; a grid with no items yields a
			// summary with no fields.
			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode node = new SelectionSummaryFieldNode(selectionSummary, this.FormDesignerPart);
				node.GridFieldName = item.InternalName;
				selectionSummary.Children.Add(node);
			}

			return selectionSummary;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Collects Variable elements anywhere under the section child. Those inside a plain Grid
		/// are dropped, and a variable is kept only when the last FreeStyleGrid in its ancestor
		/// list is this node. Last() always has an element to return, since every match lies under
		/// this node.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get 
			{
				// Starting from an empty list makes the loop a no-op when the section child is
				// missing, so the result is an empty collection.
				IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode container = this.GetChildByType<FreeStyleSectionNode>();
				
				if (container != null)
					variableNodes = container.SelectElements<VariableNode>(".//Variable");

				foreach (VariableNode var in variableNodes)
					if (var.SelectSingleElement("ancestor::Grid") == null && var.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						gridVariables.Add(var);
				return gridVariables;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get 
			{
				IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode container = this.GetChildByType<FreeStyleSectionNode>();
				
				if (container != null)
					variableNodes = container.SelectElements<SDTVariableNode>(".//SDTVariable");

				foreach (SDTVariableNode var in variableNodes)
					if (var.SelectSingleElement("ancestor::Grid") == null && var.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						gridSDTVariables.Add(var);
				return gridSDTVariables;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode container = this.GetChildByType<FreeStyleSectionNode>();

				if (container != null)
					variableNodes = container.SelectElements<AttributeNode>(".//Attribute");

				foreach (AttributeNode var in variableNodes)
					if (var.SelectSingleElement("ancestor::Grid") == null && var.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						gridAttributes.Add(var);
				return gridAttributes;
			}
		}

		/// <summary>
		/// Collects Action and ActionGroup elements whose GetGridIfIsInRowGridAction resolves to
		/// this grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get 
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode container = this.GetChildByType<FreeStyleSectionNode>();

				if (container != null)
				{
					foreach (IInitialize node in container.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
					{
						if (node is ActionNode)
						{
							// An action inside a group is skipped so it is not listed twice; the
							// enclosing group stands for it.
							if (!(node.IParent is ActionGroupNode))
							{
								ActionNode action = node as ActionNode;
								if (this == action.GetGridIfIsInRowGridAction)
								{
									actions.Add(node);
								}
							}
						}
						else
						{
							ActionGroupNode action = node as ActionGroupNode;
							if (this == action.GetGridIfIsInRowGridAction)
							{
								actions.Add(node);
							}
						}
					}
				}

				return actions;
			}
		}

		#endregion

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false; //this doesn't need to generate OMI stuff
		}

		/// <summary>
		/// Free-style grids add nothing extra to the load code.
		/// </summary>
		internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
		{
		}

		/// <summary>
		/// Own variables get visibility initialization, then own attributes get free-style refresh
		/// code. SDT variables get nothing here.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
		{
			foreach (VariableNode variable in GridVariables)
			{
				variable.AppendVisibilityInitializationCode(sb);
			}
			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		#region WebForm

		/// <summary>
		/// No runtime column selection markup exists for free-style grids.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Classic markup is one row: an optional check cell, then a single cell holding each
		/// IWebFormGenerator child's form in child order.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode container = GetChildByType<FreeStyleSectionNode>();
			sb.Append(WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, maxRows, container.Columns, conditions, orders, 1, 0, props));

			// With row selection the output is "<TR><TD
			// ...>&ItemSelected</TD><TD>children</TD></TR>"; without it,
			// "<TR><TD>children</TD></TR>". The shared closing below relies on the second TD being
			// opened here.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IWebFormGenerator)
				{
					sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}
		
		/// <summary>
		/// Builds the control properties shared by both renderers and reports through
		/// addCheckVariable whether a row selection check variable is needed.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{ 
			props = new Dictionary<string, object>();

			// Multiple-selection drag and drop turns both flags on regardless of the AllowDrag and
			// AllowDrop settings.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					props.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			// ControlBaseTable is added only when a base transaction is set and the grid type is
			// WithBaseTable.
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}

			// SDT grids bind to the collection returned by GetSDTCollection.
			if (this.GridType == GridType_Enum.SDTGrid)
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
		/// The layout nests grid, full-width table, row, optional check cell, then a cell holding a
		/// responsive table. That table gets one row and cell per IAbstractWebFormGenerator child,
		/// followed by an optional pop-over row.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode container = GetChildByType<FreeStyleSectionNode>();
			// The indexer is used here rather than Add, so these keys never raise duplicate-key
			// errors against entries already in props.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = container.Columns;
			// Per-breakpoint column counts come from the section, e.g. ColumnsExtraSmall 1 and
			// ColumnsLarge 4 give one item per row on phones and four on wide screens.
			props["multi_columns_xs"] = container.ColumnsExtraSmall;
			props["multi_columns_sm"] = container.ColumnsSmall;
			props["multi_columns_md"] = container.ColumnsMedium;
			props["multi_columns_lg"] = container.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

			// The Unique property is considered only for base-table grids.
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);
			}

			sb.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null)? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The check cell takes its class from the designer settings, and the variable is
				// rendered without a label.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), (string)null, (string)null, (ControlInfo)null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls go in their own row, wrapped in a section with the invisible table
			// class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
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

		#endregion

		/// <summary>
		/// Free-style grids do not use the newer check-all generation.
		/// </summary>
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Only action groups among the in-grid actions get Load initialization here, with an empty
		/// prefix and no extra arguments.
		/// </summary>
		internal override void LoadComboActions(System.Text.StringBuilder sb)
		{
			foreach (IInitialize action in this.InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		#region MultiRow generation

		/// <summary>
		/// Lazily yields own variables that are selected keys or are shown in the selected grid;
		/// nothing runs until the caller enumerates.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode gridVariable in this.GridVariables)
			{
				if (((IGridItem)gridVariable).IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					yield return gridVariable;
				}
			}
		}

		/// <summary>
		/// Nested grids need no key. ForceMultirow always needs one. Otherwise a key is needed when
		/// a conditional-confirm action belongs to this grid, or else when
		/// ShouldGenerateNewRowSelection says so.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				// If it is a nested grid, it does not need the key to open the subpanel
				if (this.IsNestedGrid)
					return false;

				if (!this.ForceMultirow)
				{
					// The search covers this node's whole subtree, so PertainsToThisFreestyle
					// drops actions owned by an inner grid.
					foreach (ActionNode action in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
					{
						if (this.PertainsToThisFreestyle(action))
						{
							return true;
						}
					}

					return this.ShouldGenerateNewRowSelection();
				}

				return true;
			}
		}
		#endregion

		/// <summary>
		/// Same ownership test as the grid collections: no Grid ancestor, and this node is the last
		/// FreeStyleGrid in the ancestor list.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
			{
				return true;
			}
			return false;
		}
    }
}
