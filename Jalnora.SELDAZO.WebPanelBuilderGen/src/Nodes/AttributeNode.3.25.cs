/*
 * Produces the form markup and generated-code fragments for an attribute in a web panel designer
 * tree, either as a column under a GridColumnsNode or elsewhere as a field with optional left and
 * right labels. GetWebForm serves the HTML generator and GetAbstractWebForm the responsive one.
 * Both branch on the parent type, start from the dictionaries of GetPropertiesForGridAttribute or
 * GetPropertiesForAttributesSectionAttribute, and then add column classes, visibility or label
 * position. Column classes depend on ShouldGenerateOrderOnColumnTitle, which searches the
 * enclosing grid's orders by attribute name, as the filter checks search its filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ClientApp;

using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.Genexus.Common.Collections;
using System.ComponentModel;
using Jalnora.Architecture.Common.Design;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers.ClientApp;
using Jalnora.SELDAZO.Common.Services.ClientApp.ClientContext;
using static Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node Definition

	// The string keys later passed to GetVariableName and GetControlName, such as GridKey or
	// ColumnsFilterSection, are the first arguments of these declarations, and each name template
	// carries the {InternalName} placeholder.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Always, "IsVisible_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "{InternalName}_att_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AggregationVariable", VariableVisibilityType_Enum.Always, "Aggregation_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKey", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", ControlType_Enum.Custom, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
	 INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Builds HTML-generator markup in one StringBuilder: a grid column yields a single
		// GridAttribute element, while any other parent yields up to three pieces in order (left
		// label, attribute, right label).
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> parameters;

			if (Parent is GridColumnsNode)
			{
				parameters = GetPropertiesForGridAttribute();
				// The column's classes are joined with single spaces. The order-on-title flag is
				// true only when the node sits in a multi-row grid with a matching order and the
				// designer setting OrderOnColumnTitle is also on.
				parameters["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle));
				// A null Theme becomes an empty string here and in every other helper call of this
				// class, and Description is passed as the caption.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(((ReferenceProperty_Base<Jalnora.Architecture.Common.Objects.KBObjectReference>)Attribute).GetFriendlyName(), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, parameters));
			}
			else
			{
				// The attribute reference is cast to its KB object reference form to obtain the
				// friendly name used as the field name; each rendering path repeats this cast.
				var fieldName = ((ReferenceProperty_Base<Jalnora.Architecture.Common.Objects.KBObjectReference>)Attribute).GetFriendlyName();
				parameters = GetPropertiesForAttributesSectionAttribute();

				// Labels
				if (!string.IsNullOrEmpty(LeftText))
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Label($"{InternalName}_att_LeftText", LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

				// The attribute sits between the optional labels, so with LeftText and RightText
				// both empty only this markup is returned. Label names are interpolated, so a node
				// whose InternalName is Price gets Price_att_LeftText and Price_att_RightText.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(fieldName, Theme != null ? Theme.ToString() : string.Empty, null, parameters));

				if (!string.IsNullOrEmpty(RightText))
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Label($"{InternalName}_att_RightText", RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Responsive Abstract WebForm
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// This is the responsive counterpart of GetWebForm, and it uses the same parent test
			// to choose between grid column output and attributes-section output.
			if (Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			else
				return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> parameters = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(parameters);
			var fieldName = ((ReferenceProperty_Base<Jalnora.Architecture.Common.Objects.KBObjectReference>)Attribute).GetFriendlyName();
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(fieldName, Theme != null ? Theme.ToString() : string.Empty, Description, null, parameters);
		}

		// Sets labelPosition to None, overriding any value already in the dictionary, when the
		// description is null or empty or when WebFormHelper reports that the description is
		// generated separately. Otherwise the dictionary is left unchanged.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		// Unlike the HTML branch, column classes here also depend on the column that
		// FindSiblingAftafer returns for this node and on the four screen-size flags. Visibility
		// travels in the ColVisible entry instead of a separate argument.
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> parameters;

			parameters = GetPropertiesForGridAttribute();
			parameters["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().FindSiblingAftafer(this), ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle,
				ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			parameters["ColVisible"] = Visible;

			var fieldName = ((ReferenceProperty_Base<Jalnora.Architecture.Common.Objects.KBObjectReference>)Attribute).GetFriendlyName();
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(fieldName, Theme != null ? Theme.ToString() : string.Empty, Description, null, parameters);
		}

		// True only when the enclosing BaseGridNode has a FiltersNode with an element matching
		// .//Variable that is a VariableNode whose variable name equals this attribute's name and
		// whose FilterDisplayIn is Detailed. A missing grid or FiltersNode ends the
		// null-conditional chain, and null != null gives false.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			return GetParent<BaseGridNode>()
				?.GetChildByType<FiltersNode>()
				?.SelectElements(".//Variable")
				?.FirstOrDefault(v => (v as VariableNode)?.Variable?.Name == Attribute.Name && (v as VariableNode)?.FilterDisplayIn == FilterDisplayIn_Enum.Detailed) != null;
		}

		// Performs the same search as DetailedSectionFilterExistsForAttribute, but for filters
		// whose FilterDisplayIn is Column.
		internal bool ColumnFilterExistsForAttribute()
		{
			return GetParent<BaseGridNode>()
				?.GetChildByType<FiltersNode>()
				?.SelectElements(".//Variable")
				?.FirstOrDefault(v => (v as VariableNode)?.Variable?.Name == Attribute.Name && (v as VariableNode)?.FilterDisplayIn == FilterDisplayIn_Enum.Column) != null;
		}

		// True when the enclosing grid's OrdersNode has a SimpleOrderNode whose attribute name
		// equals this one's; a missing grid or OrdersNode gives false.
		internal bool OrderExistsForAttribute()
		{
			return GetParent<BaseGridNode>()
				?.GetChildByType<OrdersNode>()
				?.GetChildrenByType<SimpleOrderNode>()
				?.FirstOrDefault(s => s.Attribute.Name == Attribute.Name) != null;
		}

		// Ordering on the column title is considered only inside a GridNode marked IsMultiRowGrid.
		// Any other case, including no GridNode ancestor, returns false before any order is
		// searched.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			if (GetParent<GridNode>() is GridNode gridNode && gridNode.IsMultiRowGrid)
				return OrderExistsForAttribute();

			return false;
		}

		// Yields every variable from the base implementation unchanged and adds none of its own.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			foreach (var item in base.GetVariables(varParts))
				yield return item;
		}

		// True only when an ancestor MultipleSelectionNode has a BaseGridNode child that lists
		// this node in GridAttributes. The lookup goes through the selection node, not through
		// this node's own grid parent.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelection = GetParentOfType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
				{
					BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
					if (grid != null)
						return grid.GridAttributes.Contains(this);
				}

				return false;
			}
		}

        public string DescriptionLayout
        {
            get
            {
				return GetDescriptionLayout();
			}
        }

        // Calls IsKeyForGrid only when this node is listed in the GridAttributes of its enclosing
        // grid; a node outside a grid or not listed gives false.
        internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null && grid.GridAttributes.Contains(this))
					return IsKeyForGrid(grid);
				return false;
			}
		}

		// Each of these name properties resolves the VariableDef whose key matches the string
		// given and casts the returned object to string.
		public string GridKeyVariableName { get { return (string)GetVariableName("GridKey"); } }
		public string AggregationVariableName { get { return (string)GetVariableName("AggregationVariable"); } }

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Only grid columns whose attribute resolves to a NUMERIC type keep their configured
			// aggregation. Every other case, including a null attribute, reports None.
			if (Parent is GridColumnsNode &&
				(Attribute != null
					? Jalnora.Genexus.Common.Objects.Attribute.FromKey(this.KB, Attribute.Key)
					: null) is Jalnora.Genexus.Common.Objects.Attribute a &&
				a.Type == eDBType.NUMERIC)
				return IncludeAggregation;
			else
				return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName { get { return (string)GetVariableName("RowSelectionVariable"); } }
		public string SelectionSummaryVariableName { get { return (string)GetVariableName("SelectionSummaryVariable"); } }

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// All four conditions must hold: a BaseGridNode ancestor, membership in its
		// GridAttributes, not being a grid key, and a GridColumnsNode parent whose
		// ShouldUseRowSelection is true. A parent of any other type gives null through the as
		// cast, which == true turns into false, and key columns never get a row-selection
		// variable.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				return grid != null &&
					grid.GridAttributes.Contains(this) &&
					!IsKeyForGrid(grid) &&
					(Parent as GridColumnsNode)?.ShouldUseRowSelection == true;
			}
		}

		// The GridNode ancestor decides only when AllowRuntimeColumnSelection is on; without that
		// flag or without such an ancestor the answer is false.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null &&
				AllowRuntimeColumnSelection)
				return grid.NeedsIsVisibleVariable();

			return false;
		}


		public bool IsSelectedKey()
		{
			return SelectedKey;
		}




		#region IGetCommands Members

		// Returns the control declared as ColumnsFilterSection, whose template is
		// {InternalName}_ColumnsFilterSection.
		public string GetColumnFiltersSectionControlName()
		{
			return GetControlName("ColumnsFilterSection");
		}

		#endregion

		#region Responsive Column Headers and Filters 

		// Writes one line of generated code that sets ColumnHeaderClass for this column, named by
		// the attribute's friendly name. The root WebFormNode's generator chooses between
		// responsive and HTML classes.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnName;
			List<string> classes;
			string responsiveClasses;

			columnName = ((ReferenceProperty_Base<Jalnora.Architecture.Common.Objects.KBObjectReference>)Attribute).GetFriendlyName();

			// The Abstract generator takes responsive classes built from the next sibling column
			// and the screen-size flags. The OrderOnColumnTitle setting is consulted here,
			// as in the HTML branch and GetResponsiveWebFormGrid.
			if ((Part.RootNode as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Abstract)
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().FindSiblingAftafer(this), ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle,
					 ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle);

			// Each class is wrapped in single quotes, and the pieces are joined with the text + !"
			// " + between them. Classes x and y give 'x' + !" " + 'y', and a single class x gives
			// just 'x'.
			responsiveClasses = string.Join(" + !\" \" + ", classes.Select(c => "'" + c + "'").ToArray());
			// For a column named Price with classes x and y, this appends Price.ColumnHeaderClass
			// = 'x' + !" " + 'y' followed by a line break.
			sb.AppendLine(columnName + ".ColumnHeaderClass = " + responsiveClasses);
		}
		#endregion
	}
	#endregion
}
