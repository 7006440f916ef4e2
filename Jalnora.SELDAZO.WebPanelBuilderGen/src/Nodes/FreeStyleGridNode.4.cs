/*
 * Represents a free-style grid in the web panel designer and generates its form markup and grid
 * code fragments. The grid's content lives in a FreeStyleSectionNode child. The variable, SDT
 * variable, attribute and action collections are built by searching that section's descendants and
 * keeping only the nodes this grid owns. GridWebForm (classic table markup) and
 * GetGridAbstractWebForm (responsive layout) both get control properties from
 * GetPropertiesForGridControl, then wrap each generating child of the section in grid markup.
 * Refresh code, combo-action load code and the grid-key decision reuse those filtered collections,
 * while the standard-action subroutine, order selection, load code and deprecated check-all are
 * switched off or left empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.XPath;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers.Path.GenerationPath;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Architecture.UI.Framework.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node registered under the "FreeStyleGrid" element name; its caption is driven by
	/// InternalName, and it manages its own set of children.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}
		/// <summary>
		/// The actions container is the ActionsNode child returned by GetChildByType, so actions
		/// placed elsewhere in the tree are not reached through this property.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetChildByType<ActionsNode>(); }
		}

		/// <summary>
		/// Returning false together with the null code from StandardActionSubroutineCode means this
		/// grid type contributes no standard actions subroutine.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty InternalName falls back to the base caption, so the node is
				// never captioned with an empty string.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}

				return this.InternalName;
			}
		}


		/// <summary>
		/// The getter reads the class through GetClassType under the same "Theme" key the setter
		/// writes. Both markup methods pass it on as a string, or as an empty string when it is
		/// null.
		/// </summary>
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.ControlsAndWebObjects)]
		[Category("Appearance")]
		[NodePropertyDefinitionAttribute]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Content-page properties such as columns and paging are held by the FreeStyleSectionNode
		/// child rather than by the grid node itself.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IContentPageProperties GetContentPageProperties()
		{
			return this.GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a selection summary rendered as a grid, with one field per grid item, each field
		/// carrying the item's InternalName. For example, a grid named "Products" with items A and
		/// B proposes "Products_SelectionSummary" before SetNewInternalName settles the final name,
		/// and it gets two fields. With no grid items, the summary has no fields.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			SelectionSummaryFieldNode selectionSummaryFieldNode = null;
			foreach (IGridItem gridItem in this.GridItems)
			{
				selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}

			return selectionSummaryNode;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list, so a grid without a section child yields an empty
				// collection instead of skipping the loop with a null.
				IEnumerable<BaseDesignerNode> xFreeStyleVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xFreeStyleVariables = freeStyleSection.SelectElements<VariableNode>(".//Variable");

				foreach (VariableNode variable in xFreeStyleVariables)
				{
					// Ownership rule: a variable belongs to this grid only when it sits under no
					// Grid and the last FreeStyleGrid ancestor returned by the query is this node.
					// Variables owned by another grid are therefore left to that grid.
					if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						variables.Add(variable);
				}

				return variables;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> xFreeStyleVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xFreeStyleVariables = freeStyleSection.SelectElements<SDTVariableNode>(".//SDTVariable");

				foreach (SDTVariableNode variable in xFreeStyleVariables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						variables.Add(variable);
				}

				return variables;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to Attribute elements. The local names
		/// still say "variables", but the collection holds attribute nodes.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> xFreeStyleVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xFreeStyleVariables = freeStyleSection.SelectElements<AttributeNode>(".//Attribute");

				foreach (AttributeNode variable in xFreeStyleVariables)
				{

					if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
						variables.Add(variable);
				}

				return variables;
			}
		}

		/// <summary>
		/// Collects the row actions and action groups that GetGridIfIsInRowGridAction maps to this
		/// grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> initializers = new BaseCollection<IInitialize>();

				FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					foreach (IInitialize initialize in freeStyleSectionNode.SelectElements<IInitialize>(@".//Action | .//ActionGroup"))
					{
						if (initialize is ActionNode)
						{
							// An action whose parent is an ActionGroupNode is skipped, so grouped
							// actions are represented only by their group and are not initialized
							// twice.
							if (!(initialize.IParent is ActionGroupNode))
							{
								ActionNode actionNode = initialize as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
									initializers.Add(initialize);
							}
						}
						else
						{
							ActionGroupNode actionGroupNode = initialize as ActionGroupNode;
							if (this == actionGroupNode.GetGridIfIsInRowGridAction)
								initializers.Add(initialize);
						}
					}
				}

				return initializers;
			}
		}

		/// <summary>
		/// This grid type does not handle order selection itself.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// This grid type adds no grid-specific load code.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}
		/// <summary>
		/// Appends visibility initialization for every owned variable first, then free-style
		/// refresh code for every owned attribute. The casts hold because GridVariables and
		/// GridAttributes are filled only with VariableNode and AttributeNode instances.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (IGridVariableNode variable in this.GridVariables)
				((VariableNode)variable).AppendVisibilityInitializationCode(sb);

			foreach (IGridAttributeNode gridAttribute in this.GridAttributes)
				((AttributeNode)gridAttribute).AppendFreeStyleRefreshCode(sb);
		}
		/// <summary>
		/// Intentionally empty: no deprecated check-all code is generated for free-style grids.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{

		}

		/// <summary>
		/// Runtime column selection does not apply to free-style grids, so both the classic and the
		/// abstract variants return an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Classic markup: one row with an optional selection cell and a single content cell
		/// holding the web form of each section child that implements IWebFormGenerator, in child
		/// order; other children are skipped. It expects the FreeStyleSectionNode child to exist,
		/// because its Columns value is read directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);
			FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, freeStyleSection.Columns, conditions, orders, 1, 0, props));

			if (addCheckVariable)
			{
				// When row selection is on, an ItemSelected checkbox cell comes before the content
				// cell; otherwise the row opens straight into the content cell.
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
				sb.Append("<TR><TD>");

			foreach (BaseDesignerNode node in (GetChildByType<FreeStyleSectionNode>()).Children)
			{
				if (node is IWebFormGenerator)
					sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
			}

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Builds the control properties shared by both markup methods. Multiple-selection drag and
		/// drop forces both AllowDrag and AllowDrop; otherwise each key is added only if its own
		/// flag is set, so AllowDrag true with AllowDrop false yields just AllowDrag. Because the
		/// branches are exclusive, each Add key occurs at most once and Add never meets a
		/// duplicate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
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

			// The base table name is added only for grids with a base table whose BaseTrn is set,
			// and the SDT collection only for SDT grids, so at most one of these two keys is
			// present.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			if (GridType == GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());

			addCheckVariable = ShouldIncludeRowSelection();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Responsive markup, nested as Grid &gt; container table &gt; one row (optional checkbox
		/// cell plus a content cell holding a responsive table with one row per
		/// IAbstractWebFormGenerator child) &gt; optional popover row. Each Begin call is closed in
		/// reverse order.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			bool addCheckVariable;

			GetPropertiesForGridControl(out Dictionary<string, object> props, out addCheckVariable);

			FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
			// The indexer overwrites rather than throwing, so these rendering and per-screen-size
			// column values replace any entries of the same name.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = freeStyleSection.Columns;
			props["multi_columns_xs"] = freeStyleSection.ColumnsExtraSmall;
			props["multi_columns_sm"] = freeStyleSection.ColumnsSmall;
			props["multi_columns_md"] = freeStyleSection.ColumnsMedium;
			props["multi_columns_lg"] = freeStyleSection.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
			if (GridType == GridType_Enum.WithBaseTable)
				UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);

			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// The checkbox cell takes its CSS class from the designer settings, and the
				// ItemSelected variable is rendered with labelPosition None so that no caption is
				// shown next to it.
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, (ControlInfo)null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			foreach (BaseDesignerNode node in (GetChildByType<FreeStyleSectionNode>()).Children)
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

			// When popovers are needed, their controls are placed in an extra row inside a section
			// that carries the invisible table class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Returning false means this grid type never generates the new check-all.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}
		/// <summary>
		/// Only action groups from InGridActions are initialized here, for the Load event and with
		/// an empty string argument; plain actions are left out.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize initializer in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(initializer.Initialize(string.Empty, Event_Type.Load));
			}
		}
		/// <summary>
		/// Lazily yields the owned variables that are selected keys or are shown in the selected
		/// grid; filtering runs only as the caller enumerates.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variable in this.GridVariables)
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
		}

		/// <summary>
		/// Order matters: a nested grid never needs a key, even when ForceMultirow is set.
		/// Otherwise ForceMultirow forces one. Otherwise a conditional-confirm action owned by this
		/// grid forces one. Failing all of these, the result falls back to
		/// ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (IsNestedGrid)
					return false;
				if (ForceMultirow)
					return true;

				bool toReturn = false;
				// Unlike the collections, this query searches all of this node's descendants and
				// not just the section, so PertainsToThisFreestyle is needed to drop actions that
				// belong to other grids.
				foreach (ActionNode action in SelectElements<ActionNode>(@".//Action[@Confirm = ""Conditional""]"))
				{
					if (this.PertainsToThisFreestyle(action))
					{
						toReturn = true;
						break;
					}
				}

				if (toReturn)
					return true;
				else
					return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Applies the same ownership rule as the variable and attribute collections to any node.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
				return true;
			else
				return false;
		}
	}
}
