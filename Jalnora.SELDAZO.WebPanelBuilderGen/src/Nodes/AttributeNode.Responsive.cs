using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Label", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Other, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute",
					ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{

		#region Overrides

		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// Only an attribute inside grid columns is laid out as a grid column. Under any other
			// ColumnsNode, or with none, it is laid out as a labelled field.
			if (GetParent<ColumnsNode>() is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}

			return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		#endregion

		#region Methods


		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

			// The theme falls back to an empty string when unset. A null Attribute passes a null
			// name through.
			return WebLayoutHelper.Attribute(Attribute?.Name, Theme?.ToString() ?? string.Empty, Description, null, properties);
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();

			// The sort icon class is requested only when a simple grid has an order on this
			// attribute and the settings use a header order icon other than None. The ShowIn flags
			// decide which screen sizes keep the column.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsDataSelectorGrid(),
				ShouldGenerateOrderOnColumnTitle()
				&& ((FormDesignerPart)this.FormPart).GetSettingsProperties<WebPanelDesignerSettings>()
				.ColumnHeaderOrderIconType != ColumnHeaderOrderIconType_Enum.None
				, ShowInExtraSmall,
				ShowInSmall,
				ShowInMedium,
				ShowInLarge));

			// Column visibility is passed separately from the classes, so a column hidden here
			// stays hidden on every screen size.
			properties["ColVisible"] = Visible;

			return WebLayoutHelper.SimpleGridAttribute(Attribute?.Name, Theme?.ToString() ?? string.Empty, Description, null, properties);
		}

		/// <summary>
		/// Gets a value indicating whether detailed section filter exists for attribute.
		/// </summary>
		/// <returns>
		///   <c>true</c> if detailed section filter exists for attribute; otherwise, <c>false</c>.
		/// </returns>
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			FiltersNode filterNode = grid != null ? grid.GetChildByType<FiltersNode>() : null;
			// Matches filters by the attribute's qualified name, at any depth under the grid's
			// filters node, and only those shown in the detailed section. Attribute is
			// dereferenced inside the predicate, so a null Attribute throws only when there is at
			// least one variable to test.
			return filterNode != null && filterNode.SelectElements<VariableNode>(".//Variable").FirstOrDefault(v => v.AttributeName == this.Attribute.QualifiedName && v.FilterDisplayIn == FilterDisplayIn_Enum.DetailedSection) != null;
		}

		/// <summary>
		/// Gets a value indicating whether column filter exists for attribute.
		/// </summary>
		/// <returns>
		///   <c>true</c> if column filter exists for attribute; otherwise, <c>false</c>.
		/// </returns>
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			FiltersNode filterNode = grid != null ? grid.GetChildByType<FiltersNode>() : null;
			// Casts each selected element to VariableNode. A non-Variable element would produce a
			// null and throw on the property access.
			return filterNode != null && filterNode.SelectElements(".//Variable").FirstOrDefault(v => ((v as VariableNode).AttributeName == this.Attribute.QualifiedName && (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.Column)) != null;
		}

		internal bool OrderExistsForAttribute()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			OrdersNode orderNode = grid != null ? grid.GetChildByType<OrdersNode>() : null;
			// Only direct SimpleOrderNode children of the grid's orders node are checked.
			return orderNode != null && orderNode.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => (s.AttributeName == this.Attribute.QualifiedName)) != null;
		}

		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = GetParent<GridNode>();
			// Orders show on column titles only in simple grids. Every other grid kind, or no
			// GridNode parent, returns false.
			if (grid != null && grid.IsSimpleGrid())
			{
				return this.OrderExistsForAttribute();
			}
			return false;
		}


		/// <summary>
		/// Generates the variables.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Variables are produced only for attributes that are columns of a grid directly under
			// a MultipleSelectionNode. Other attributes yield an empty sequence.
			if (this.IsMultirowGridData)
			{
				yield return new FormVariable(this.AttributeName, this.Description);

				// No aggregation variable is emitted when the next row already sums automatically,
				// or when the effective aggregation is None.
				if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None && !this.HasNextRowAutomaticSum)
				{
					yield return new FormVariable(this.AggregationVariableName, "* " + this.Description);
				}

				// The IsVisible variable's description is the parent show variable's description
				// followed directly by this attribute's description, with no separator.
				VariableNode parentIsShowVariable = this.ParentIsShowVariable(this.IsLockedAttributeAtCurrentLevel);
				if (parentIsShowVariable != null)
				{ // Generates IsVisible variable
					yield return new FormVariable(this.IsVisibleVariableName, parentIsShowVariable.Description + this.Description);
				}

				if (this.NeedsIsVisibleVariable())
				{
					yield return new FormVariable(this.GetColumnIsVisibleVariableName(), "* " + this.Description);
				}
			}
		}

		#endregion

		#region Properties

		public string DescriptionLayout => (string)this.GetPropertyValue(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode.PropertiesNames.DescriptionLayout);

		/// <summary>
		/// Gets a value that indicates whether this attribute is data related to the multirow grid.
		/// </summary>
		private bool IsMultirowGridData
		{
			get
			{
				// Only the first BaseGridNode child of the nearest MultipleSelectionNode counts.
				// This attribute must be among that grid's GridAttributes.
				MultipleSelectionNode multipleSelectionNode = GetParentOfType<MultipleSelectionNode>(this);
				BaseGridNode parentGrid = multipleSelectionNode != null ? multipleSelectionNode.GetChildByType<BaseGridNode>() : null;
				return parentGrid != null && parentGrid.GridAttributes.Contains(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether GridKey should be shown.
		/// </summary>
		/// <value>
		///   <c>true</c> if GridKey should be displayed; otherwise, <c>false</c>.
		/// </value>
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				return parentGrid != null
					&& parentGrid.GridAttributes.Contains(this)
					&& parentGrid.GenerateGridKeyVariable;
			}
		}

		/// <summary>
		/// Gets the name of Grid Key variable.
		/// </summary>
		/// <value>
		/// The name of the Grid Key variable.
		/// </value>
		public string GridKeyVariableName => (string)this.GetVariable("GridKey");

		/// <summary>
		/// Gets the name of Aggregation variable.
		/// </summary>
		/// <value>
		/// The name of the Aggregation variable.
		/// </value>
		public string AggregationVariableName => (string)this.GetVariable("AggregationVariable");

		/// <summary>
		/// Gets the effective <see cref="IncludeAggregation"/> value, which considers this property and its position in the object.
		/// This means that an attribute that is not a numeric type will never be aggregatable.
		/// </summary>
		/// <returns></returns>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Aggregation applies only to grid columns. Attributes in any other section always
			// report None.
			if (!(this.GetParent<ColumnsNode>() is GridColumnsNode))
			{
				return IncludeAggregation_Enum.None;
			}

			KBObjectReference attributeRelation = this.Attribute;
			Artech.Genexus.Common.Objects.Attribute effectiveAttribute = (attributeRelation != null ? attributeRelation.GetKBObject(this.Model) : null) as Artech.Genexus.Common.Objects.Attribute;

			// A reference that does not resolve to an Attribute in the model, or that is not
			// NUMERIC, forces None whatever the IncludeAggregation property says.
			return effectiveAttribute == null
				|| effectiveAttribute.DataType != eDBType.NUMERIC
				? IncludeAggregation_Enum.None
				: this.IncludeAggregation;
		}

		/// <summary>
		/// Gets the name of grid control row selection variable.
		/// </summary>
		/// <value>
		/// The name of grid control row selection variable.
		/// </value>
		public string GridRowSelectionVariableName => (string)this.GetVariable("RowSelectionVariable");


		/// <summary>
		/// Gets the name of SelectionSummary variable. This variable is not generated automatically.
		/// </summary>
		/// <value>
		/// The name of SelectionSummary variable.
		/// </value>
		public string SelectionSummaryVariableName => (string)this.GetVariable("SelectionSummaryVariable");

		/// <summary>
		/// Gets the properties for a grid column.
		/// </summary>
		/// <returns>A dictionary that contains the grid column properties</returns>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		/// <summary>
		/// Gets a value indicating whether row selection variable should be generated.
		/// </summary>
		/// <value>
		///   <c>true</c> if row selection variable should be generated; otherwise, <c>false</c>.
		/// </value>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				// Multimedia attributes never get a row selection variable. Attribute is
				// dereferenced here, so it must be non-null once the grid checks pass.
				return parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.GenerateRowSelectionVariable && !this.Attribute.QualifiedName.IsMultimediaType(FormPart);
			}
		}

		/// <summary>
		/// Determines whether [needs is visible variable].
		/// </summary>
		/// <returns>
		///   <c>true</c> if [needs is visible variable]; otherwise, <c>false</c>.
		/// </returns>
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			// Requires the grid to generate IsVisible variables on columns and this column to
			// allow runtime selection.
			return grid != null
				&& grid.GenerateIsVisibleVarOnColumns()
				&& this.AllowRuntimeColumnSelection;
		}

		#endregion

		/// <summary>
		/// Determines whether the Attribute is a SelectedKey or not.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the Attribute is a SelectedKey; otherwise, false.
		/// </returns>
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return (string)this.GetControl("ColumnsFilterSection");
		}

		// Appends one statement that assigns the column header class list to this attribute's
		// column. The class set depends on whether the root web form uses the responsive
		// generator.
		internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
		{
			// A null Attribute gives a null name. The statement is then emitted with no column
			// name in front of ".ColumnHeaderClass".
			string attName = Attribute?.Name;

            IList<string> classes;

            if ((this.FormPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
            {
                // The HTML generator only adds the sort icon class when the designer settings show
                // a header order icon. The responsive branch below passes the bare order check
                // instead, so the two generators can disagree for the same column.
                bool includeSortIcon = ShouldGenerateOrderOnColumnTitle()
                    && ((FormDesignerPart)this.FormPart).GetSettingsProperties<WebPanelDesignerSettings>().ColumnHeaderOrderIconType != ColumnHeaderOrderIconType_Enum.None;

                classes = WebLayoutHelper.GetHTMLColumnClasses(includeSortIcon);
            }
            else
            {
                bool isDataSelectorGrid;

                // The null-conditional makes a missing GridNode parent count as not a data
                // selector grid, instead of throwing.
                if (this.GetParent<GridNode>()?.IsDataSelectorGrid() == true)
                {
                    isDataSelectorGrid = true;
                }
                else
                {
                    isDataSelectorGrid = false;
                }

                classes = WebLayoutHelper.GetResponsiveColumnClasses(
                    isDataSelectorGrid: isDataSelectorGrid,
                    includeSortIcon: this.ShouldGenerateOrderOnColumnTitle(),
                    showInExtraSmallColumn: this.ShowInExtraSmall,
                    showInSmallColumn: this.ShowInSmall,
                    showInMediumColumn: this.ShowInMedium,
                    showInLargeColumn: this.ShowInLarge);
            }

            // Each class is wrapped in double quotes and the pieces are joined with + !" " +, so
            // the emitted right-hand side is a string concatenation in the generated code. For
            // classes A and B it reads "A" + !" " + "B". An empty class list yields an empty
            // right-hand side.
            string columnHeaderClass = string.Join(" + !\" \" + ", classes.Select(@class => '"' + @class + '"').ToArray());

            sb.AppendLine(attName + ".ColumnHeaderClass = " + columnHeaderClass);

            return;
        }
	}
}
