/*
 * Describes an attribute column of a designer grid, and produces the form variables, responsive
 * column classes and generated code lines that the column needs. The class attributes bind logical
 * control and variable keys to name templates built from {InternalName]. GetVariables first finds
 * the owning grid, which is the grid under an enclosing MultipleSelectionNode for multirow grid
 * data and the nearest BaseGridNode otherwise. It then collects variables from several conditions.
 * The header and cell class writers both rely on ShouldGenerateOrderOnColumnTitle and the form
 * generator type. Both append text lines to a caller-supplied StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Stubs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridCommands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Collections;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Utils;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Improvements;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls
	// Each ControlDef and VariableDef pairs a logical key with a name template holding
	// {InternalName}; the name properties and GetColumnFiltersSectionControlName below look names
	// up by these keys, such as GridKey or ColumnsFilterSection, so renaming a key here breaks
	// those lookups.
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_Required_{InternalName}", true)]
	#endregion

	#region Variables
	[VariableDef("GridKey", VariableVisibilityType_Enum.Dynamic, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Dynamic, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Dynamic, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Dynamic, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Dynamic, "S_{InternalName}", true)]
	#endregion

	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute",
	ImageProperties = "ElementRelativePosition: Visible:Required")]

	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode: BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Responsive related code

		// Starts from the shared grid-attribute property bag and overwrites two entries.
		// ColumnClass is the space-joined list of responsive classes, so classes ["a", "b"] give
		// "a b". ColVisible is set to Visible. A null Theme is passed as an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			var uiDependentProperties = GetPropertiesForGridAttribute();

			// Order-related classes are requested only when an order applies to this column and
			// the designer settings enable GenerateHideWorkWithEmpty; without those settings the
			// flag is false.
			uiDependentProperties["ColumnClass"] = string.Join(" ", (this.GetParent<GridNode>(), this).GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.GetEditorSettings<WebPanelDesignerSettings>() is { GenerateHideWorkWithEmpty: true }, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

			uiDependentProperties["ColVisible"] = this.Visible;

			return WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetKBObjectName(this.GetKBModel()), Theme != null ? Theme.ToString() : String.Empty, this.Description, null, uiDependentProperties);
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            // Searches every descendant Variable element of the grid's FiltersNode for one whose
            // computed attribute has this attribute's Guid and whose display is Detailed. It
            // returns false when there is no grid or no FiltersNode, because the null-conditional
            // chain then yields null.
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).GetComputedAttribute().Guid == this.Attribute.Guid && (v as VariableNode).GetFilterDisplay() == FilterDisplayIn_Enum.Detailed) != null;
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFilterExistsForAttribute()
        {
            // Same search as the detailed case, but it matches filters shown in the column title.
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).GetComputedAttribute().Guid == this.Attribute.Guid && (v as VariableNode).GetFilterDisplay() == FilterDisplayIn_Enum.ColumnTitle) != null;
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal bool OrderExistsForAttribute()
        {
            // True when a SimpleOrderNode under the grid's OrdersNode orders by an attribute with
            // the same Guid; a missing grid or OrdersNode gives false.
            return this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.GetOrderAttribute().Guid == this.Attribute.Guid) != null;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = this.GetParent<GridNode>();
			// Short-circuit order means the orders search runs only for a GridNode whose grid type
			// uses ordering.
			return grid != null && EditorHelpers.GridTypeUsesOrder(grid) && OrderExistsForAttribute();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varParts)
		{
            BaseGridNode grid;

            // For multirow grid data, the relevant grid is the BaseGridNode child of the enclosing
            // MultipleSelectionNode, not this node's direct parent.
            if (this.IsMultirowGridData)
            {
				MultipleSelectionNode multipleSelection = GetParentOfType<MultipleSelectionNode>(this);
                grid = multipleSelection?.GetChildByType<BaseGridNode>();
            }
			else
            {
                grid = this.GetParent<BaseGridNode>();
            }

            // Without a grid, or when the grid does not list this node among its GridAttributes,
            // the sequence is empty.
            if (grid == null)
                yield break;

            if (!grid.GridAttributes.Contains(this))
                yield break;

            // Variables are buffered and yielded only in the final loop. If the aggregation check
            // below fails, yield break ends the sequence before anything is yielded, so variables
            // already added, such as the grid key, are not returned.
            List<FormVariable> variables = new List<FormVariable>();

			// Key attributes get a grid key variable typed like the attribute itself.
			if (AttributeHelper.IsKeyOfNode(this))
				variables.Add(new FormVariable("GridKeyVariableName", this.GridKeyVariableName, this.Attribute.Type));

			if (this.GetEffectiveIncludeAggregation().GeneratesOutput())
			{
				Jalnora.Genexus.Common.Objects.Attribute attrObj;
				// Aggregation variables are emitted only for attributes whose resolved target is a
				// NUMERIC Attribute.
				if (this.Attribute == null || (attrObj = this.Attribute.GetTarget() as Jalnora.Genexus.Common.Objects.Attribute) == null || attrObj.Type != eDBType.NUMERIC)
					yield break;
				variables.Add(new FormVariable("AggregationVariableName", this.AggregationVariableName, this.Attribute.Type));
			}

            // Row selection is a BOOLEAN per column, and the selection summary is CHARACTER.
            if (this.GenerateRowSelectionVariable)
                variables.Add(new FormVariable("GridRowSelectionVariableName", this.GridRowSelectionVariableName, eDBType.BOOLEAN));

			if (this.SelectionSummary)
				variables.Add(new FormVariable("SelectionSummaryVariableName", this.SelectionSummaryVariableName, eDBType.CHARACTER));

			// The visibility variable lets runtime column selection toggle this column.
			if (NeedsIsVisibleVariable())
				variables.Add(new FormVariable("IsVisibleVariable", IsVisibleVariableName, eDBType.BOOLEAN));

			foreach (FormVariable var in variables)
				yield return var;
		}

		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetDescriptionLayout(); }
		}

		#region IGridAttributeNode

		#region IGridItem

		
		// Resolves the name from the GridKey VariableDef template through the IGridAttributeNode
		// helper; the other name properties below work the same way with their own keys.
		public string GridKeyVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return ((IGridAttributeNode)this).GetVariableName("GridKey"); } }

		#endregion

        #region IGridAttributeNode
		public string AggregationVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return ((IGridAttributeNode)this).GetVariableName("AggregationVariable"); } }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            // Aggregation applies only to direct children of GridColumnsNode. The configured
            // IncludeAggregation is returned only when the attribute resolves in this.Model to a
            // NUMERIC Attribute. For example, a character attribute with an aggregation configured
            // still yields None.
            if (!(this.Parent is GridColumnsNode) || this.Attribute == null)
                return IncludeAggregation_Enum.None;

            object obj = this.Attribute.GetTarget(this.Model);
            Jalnora.Genexus.Common.Objects.Attribute attribute = obj as Jalnora.Genexus.Common.Objects.Attribute;
            return attribute == null || attribute.Type != eDBType.NUMERIC ? IncludeAggregation_Enum.None : this.IncludeAggregation;
        }

		public string GridRowSelectionVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return ((IGridAttributeNode)this).GetVariableName("RowSelectionVariable"); } }

		public string SelectionSummaryVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return ((IGridAttributeNode)this).GetVariableName("SelectionSummaryVariable"); } }
		#endregion
	
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            // Grid control properties are the same bag that GetResponsiveWebFormGrid starts from.
            return GetPropertiesForGridAttribute();
        }

		#endregion

		#region IGridAttributeNode

		/// <summary>
		/// Only Grid Data must generate 'GridRowSelection' variable
		/// </summary>
        public bool GenerateRowSelectionVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode grid = this.GetParent<BaseGridNode>();
                // Requires three things: the column belongs to the grid's attributes, the grid has
                // selection, and the attribute is not a key in the KB model. Key columns get the
                // GridKey variable instead.
                if (grid != null && grid.GridAttributes.Contains(this) && grid.HasSelection && !AttributeHelper.IsKeyOfNode(this.Attribute, this.GetKBModel()))
                    return true;

                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = this.GetParent<GridNode>();
			// The IsVisible variable is needed only for a multirow GridNode with runtime column
			// selection enabled and fixed or responsive columns.
			return grid != null && grid.IsMultirowGrid() && AllowRuntimeColumnSelection && grid.HasFixedOrResponsiveColumns();
		}
      
        #endregion

        #region Selected Row Key related code

        private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				MultipleSelectionNode multipleSelection = GetParentOfType<MultipleSelectionNode>(this);
				BaseGridNode grid = multipleSelection?.GetChildByType<BaseGridNode>();
				// True only when the enclosing MultipleSelectionNode has a BaseGridNode child that
				// lists this node; any missing link gives false.
				return grid?.GridAttributes.Contains(this) ?? false;
			}
		}

        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode grid = this.GetParent<BaseGridNode>();
                // The grid key is shown only for columns of a grid with multiple selection.
                if (grid?.GridAttributes.Contains(this) == true)
                    return grid.HasMultipleSelection;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

		#endregion

		#region Dynamic Column Visible Control Name

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            return ((IGridAttributeNode)this).GetControlName("ColumnsFilterSection");
        }

		#endregion

		#region Initial definitions related code

		// Writes one line of the form "Name.ColumnHeaderClass = expr". Each class is escaped by
		// ConditionHelper and joined with + !" " +, so two classes X and Y give esc(X) + !" " +
		// esc(Y). The responsive path passes the order flag alone, while the HTML path also
		// requires the GenerateHideWorkWithEmpty setting.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName, columnHeaderClassExpression;
			List<string> classes;
			{
				variableName = this.Attribute.GetKBObjectName(this.GetKBModel());

				if (this.GetFormGenerator() is WebFormNode { GeneratedWebForm: WebFormGenerators_Enum.ResponsiveBootstrap })
				{
                    classes = (this.GetParent<GridNode>(), this).GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                }
				else
				{
					classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.GetEditorSettings<WebPanelDesignerSettings>() is { GenerateHideWorkWithEmpty: true });
				}
				columnHeaderClassExpression = string.Join(" + !\" \" + ", classes.Select(ConditionHelper.EscapeConditionString).ToArray());
			}
			sb.AppendLine($"{variableName}.ColumnHeaderClass = {columnHeaderClassExpression}");
		}

		// Writes the ColumnClass assignment for grid cells. With conditional classes, it wraps the
		// assignment in Do Case: each Case sets the base classes plus StyleClass:<class>, and
		// Otherwise holds the plain assignment. For one condition C with class Hi, the output is
		// Do Case, Case C, Name.ColumnClass = base + !" " + StyleClass:Hi, Otherwise,
		// Name.ColumnClass = base, EndCase.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variableName, columnClassExpression;
			List<string> classes;
			{
				variableName = this.Attribute.GetKBObjectName(this.GetKBModel());

				if (this.GetFormGenerator() is WebFormNode { GeneratedWebForm: WebFormGenerators_Enum.ResponsiveBootstrap })
				{
                    classes = (this.GetParent<GridNode>(), this).GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
				}
				else
				{
					classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.GetEditorSettings<WebPanelDesignerSettings>() is { GenerateHideWorkWithEmpty: true });
				}
			}

			bool hasConditionalClasses = this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty();

			if (hasConditionalClasses)
			{
				string columnClassExpressionWithoutRowClass;
				{
					// The conditional branches are joined before rowClass is added, so only the
					// Otherwise or plain assignment carries the row class.
					columnClassExpressionWithoutRowClass = string.Join(" + !\" \" + ", classes.Select(ConditionHelper.EscapeConditionString).ToArray());
				}

				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {conditionalClass.Condition}");
					sb.AppendLine($"{variableName}.ColumnClass = {columnClassExpressionWithoutRowClass} + !\" \" + StyleClass:{conditionalClass.StyleClass}");
				}
				sb.AppendLine("Otherwise");
			}

			// A null or empty rowClass adds nothing; a non-empty one is appended to the classes
			// list before the final join.
			if (!String.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);

			columnClassExpression = string.Join(" + !\" \" + ", classes.Select(ConditionHelper.EscapeConditionString).ToArray());
			sb.AppendLine($"{variableName}.ColumnClass = {columnClassExpression}");
	
			// EndCase is written only when the Do Case block was opened above, which keeps the
			// generated block balanced.
			if (hasConditionalClasses)
				sb.AppendLine("EndCase");
		}
		#endregion
	}
}
