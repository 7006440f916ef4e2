/*
 * Designer node for a free-style grid, which repeats a free-form section per row instead of fixed
 * columns, and the code it contributes to the generated web panel. Per-screen-size column counts
 * fall back to Columns and are shown only when the root form uses the Builder generator.
 * Variables, SDT variables, attributes and in-row actions come from the FreeStyleSectionNode
 * child, keeping only nodes outside any Grid whose innermost free-style grid is this one, so
 * nested free-style grids keep their own. Those collections feed the refresh code, combo loading
 * and key generation. Both markup generators share GetPropertiesForGridControl, so they agree on
 * drag/drop, base table, collection and the row checkbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The FreeStyleGrid name here is the same element name that the ancestor::FreeStyleGrid
	/// selections below match against.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{

		}

		/// <summary>
		/// Looks up the ActionsNode child on every access instead of caching it, so it follows
		/// later changes to the children.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{ get { return GetChildByType<ActionsNode>(); } }

		/// <summary>
		/// Free-style grids contribute no standard actions subroutine, which is why
		/// StandardActionSubroutineCode below has no code to return.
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
		/// Falls back to the base caption only when no internal name is set; with InternalName
		/// "Products" the caption is "Products".
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// Base column count, default 1; through GetDefaultValue it is also the starting value of
		/// the four size-specific counts.
		/// </summary>
		[Category(Evaluation.Constant.Category.Appearance)]
		[NodePropertyDefinition]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>(PropertyName.Columns); }
			set { SetPropertyValue(PropertyName.Columns, value); }
		}

		/// <summary>
		/// Visibility of this and the next three counts is decided by IsVisibleProperty, and their
		/// default is resolved from Columns.
		/// </summary>
		[Category(Evaluation.Constant.Category.Appearance)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(PropertyName.Columns)]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(PropertyName.ColumnsExtraSmall); }
			set { SetPropertyValue(PropertyName.ColumnsExtraSmall, value); }
		}

		[Category(Evaluation.Constant.Category.Appearance)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(PropertyName.Columns)]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(PropertyName.ColumnsSmall); }
			set { SetPropertyValue(PropertyName.ColumnsSmall, value); }
		}

		[Category(Evaluation.Constant.Category.Appearance)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(PropertyName.Columns)]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(PropertyName.ColumnsMedium); }
			set { SetPropertyValue(PropertyName.ColumnsMedium, value); }
		}

		[Category(Evaluation.Constant.Category.Appearance)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(PropertyName.Columns)]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(PropertyName.ColumnsLarge); }
			set { SetPropertyValue(PropertyName.ColumnsLarge, value); }
		}

		/// <summary>
		/// Read through GetClassType; generators treat a null Theme as an empty class name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category(Evaluation.Constant.Category.Appearance)]
		[BaseClassType(BaseClassTypesEnum.Freestyle)]
		[Description(TypeConstant.Class)]
		[DefaultValue("FreeStyleGrid_WPB")]
		public override ClassType Theme
		{
			get { return (ClassType)GetClassType(this, PropertyName.Theme); }
			set { SetPropertyValue(PropertyName.Theme, value); }
		}

		/// <summary>
		/// For the four size-specific counts the default is the current Columns value, so with
		/// Columns 3 an unset ColumnsMedium reads 3. Because that boxed int is never null, those
		/// cases return true without reaching base; every other name leaves value null and lets
		/// base decide and set value.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case PropertyName.ColumnsMedium:
				case PropertyName.ColumnsLarge:
				case PropertyName.ColumnsSmall:
				case PropertyName.ColumnsExtraSmall:
					value = GetPropertyValue<int>(PropertyName.Columns);
					break;
				default:
					value = null;
					break;
			}
			return (value != null) || base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The four size-specific counts are shown only when the root element, taken as a
		/// WebFormNode, uses the Builder generator; other names go to base.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case PropertyName.ColumnsExtraSmall:
				case PropertyName.ColumnsSmall:
				case PropertyName.ColumnsMedium:
				case PropertyName.ColumnsLarge:
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Builder;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Builds a summary node named from this grid, e.g. "Products_SelectionSummary";
		/// SetNewInternalName runs after the candidate is set and before the rest of the setup.
		/// Each grid item in GridItems order gets one field node, linked by its internal name.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}

			return selectionSummaryNode;
		}

		#region IGridNode Members

		/// <summary>
		/// Method to get all the Grid variables.Used while enumerating variables with in the grid.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starting from an empty list means a grid without a free-style section yields an
				// empty collection.
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>() ;
				BaseCollection<IGridVariableNode> collection = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					variables = freeStyleSectionNode.SelectElements(".//Variable");
				}

				// Every element matched by .//Variable is cast to VariableNode here.
				foreach (VariableNode variableNode in variables)
				{
					// Don't include the ones that are in a Grid
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						// The last match of ancestor::FreeStyleGrid is treated as the innermost
						// grid, so a variable inside a nested free-style grid is kept only by that
						// nested grid.
						IBaseCollection<BaseDesignerNode> grids = variableNode.SelectElements("ancestor::FreeStyleGrid");
						// Use variables will be included in both grids. We take the one in the innermost Grid.
						if (grids[grids.Count - 1] == this)
						{
							collection.Add(variableNode);
						}
					}
				}
				return collection;
			}

		}

		/// <summary>
		/// Method to get all the Grid SDTvariables.Used while enumerating variables with in the grid.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			// Same selection rule as GridVariables, applied to SDTVariable elements.
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> collection = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					variables = freeStyleSectionNode.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode variableNode in variables)
				{
					// Don't include the ones that are in a Grid
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> grids = variableNode.SelectElements("ancestor::FreeStyleGrid");
						// Use variables will be included in both grids. We take the one in the innermost Grid.
						if (grids[grids.Count - 1] == this)
						{
							collection.Add(variableNode);
						}
					}
				}

				return collection;
			}
		}

		/// <summary>
		/// Method to get all the Grid attriutues.Used while enumerating variables with in the grid.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			// Same selection rule as GridVariables, applied to Attribute elements.
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> collection = new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					attributes = freeStyleSectionNode.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attributeNode in attributes)
				{
					// Don't include the ones that are in a Grid
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> grids = attributeNode.SelectElements("ancestor::FreeStyleGrid");
						// Use variables will be included in both grids. We take the one in the innermost Grid.
						if (grids[grids.Count - 1] == this)
						{
							collection.Add(attributeNode);
						}
					}
				}
				return collection;
			}

		}

		/// <summary>
		/// Actions and combos in the section count only when their GetGridIfIsInRowGridAction
		/// resolves to this grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					foreach (IInitialize node in freeStyleSectionNode.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							// An action whose parent is a combo is skipped; only the combo itself
							// is collected.
							if (!(node.IParent is ComboNode))
							{
								var actionNode = node as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									inGridActions.Add(node);
								}
							}
						}
						else
						{
							// The selection matches only Action and Combo, so anything that is not
							// an ActionNode is handled as a ComboNode.
							var comboNode = node as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
							{
								inGridActions.Add(node);
							}
						}
					}
				}
				return inGridActions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			// No nothing, since there is no Grid.Load() method (used to be Selection.Load())
		}

		/// <summary>
		/// Visibility initialization for every grid variable comes first, then the free-style
		/// refresh code for every grid attribute.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Initialize the variables (for example, to be invisible)
			foreach (VariableNode variableNode in GridVariables)
			{
				variableNode.AppendVisibilityInitializationCode(sb);
			}
			
			foreach (AttributeNode attributeNode in GridAttributes)
			{
				attributeNode.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{

		}
		#endregion

		/// <summary>
		/// Free-style grids have no runtime column selection, so no markup is produced.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(global::Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Classic markup: one table row inside the free-style grid control; an optional first cell
		/// holds the ItemSelected checkbox variable, and one cell concatenates the output of every
		/// section child that implements IWebFormGenerator.
		/// </summary>
		protected override string GridWebForm(global::Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// An absent Theme becomes an empty class name; maxRows, Columns, conditions and orders
			// are passed through with the fixed values 1 and 0.
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, Columns, conditions, orders, 1, 0, props));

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

			foreach (var child in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IWebFormGenerator)
				{
					sb.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
				}
			}
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Multiple-selection drag and drop forces both AllowDrag and AllowDrop; otherwise each is
		/// added only when its own property is set. ControlBaseTable is added only for a base-table
		/// grid with a BaseTrn, and collection only for an SDT grid.
		/// </summary>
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

			if (BaseTrn != null)
			{
				if (GridType == GridType_Enum.WithBaseTable)
				{
					props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}

			// Callers use this flag to add the ItemSelected checkbox cell before the content.
			addCheckVariable = ShouldIncludeRowSelection();
		}


		/// <summary>
		/// Free-style grids have no runtime column selection, so no markup is produced.
		/// </summary>
		protected override string GetRuntimeColumnSelectionAbstractWebForm(global::Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Nesting is grid, table, row, optional checkbox cell, then one cell holding a responsive
		/// table with a row and cell per section child that implements IAbstractWebFormGenerator,
		/// then an optional pop-over row; closing calls run in reverse order.
		/// </summary>
		protected override string GetGridAbstractWebForm(global::Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// The indexer sets these keys, which adds them or replaces values already present.
			// With Columns 2 and no size-specific values, all four multi_columns entries default
			// to 2.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;

			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The checkbox cell takes its class from the designer settings, and the label is
				// hidden with labelPosition None.
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> dictionaryProperties = new Dictionary<string, object>();
				dictionaryProperties["labelPosition"] = "None";
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, dictionaryProperties));
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			foreach (var child in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IAbstractWebFormGenerator)
				{
					sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				}
			}
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			// Pop-over controls go in an extra row of the same table, inside a section carrying
			// the LanviRaTable_Invisible class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
				sb.AppendLine(SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
				sb.AppendLine(SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
			return sb.ToString();
		}
        #region IGridNode Members

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

		/// <summary>
		/// Only the combos in InGridActions are initialized here, each for the Load event with an
		/// empty first argument.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (var item in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}
		#endregion

		#region IGeneratePersistentGridNode Members

		/// <summary>
		/// Lazily yields the grid variables that are a selected key or shown in the selected grid.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{

			foreach (var variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					yield return variable;
				}
			}
		}

		/// <summary>
		/// Checks run in order: a nested grid never needs a key, ForceMultirow always does, then
		/// any conditional-confirm action of this grid, and finally ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;


				// This selection also reaches actions inside nested grids, which is why each match
				// is checked with PertainsToThisFreestyle.
				var actions = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
				foreach (ActionNode action in actions)
				{
					// We have to check whether the action is enclosed within this grid.
					// It could be within another nested grid.

					if (PertainsToThisFreestyle(action))
					{
						return true;
					}
				}
				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Asserts whether the current node pertains to this grid or is within a nested grid.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> grids = node.SelectElements("ancestor::FreeStyleGrid");
				if (grids[grids.Count - 1] == this)
				{
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
