/*
 * Supports a designer node that places one attribute either in a responsive attributes section or
 * as a grid column. Its membership queries look upward from the node, to the nearest grid or
 * multiple-selection ancestor, and inspect that ancestor's filters, orders or attribute list. When
 * no such ancestor exists, those queries return false. The layout helpers first build property
 * dictionaries, adjust them with label and column settings, and then pass them to WebLayoutHelper
 * to produce markup. AppendColumnHeaderInitialization writes a generated-code line that assigns
 * the column's header classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Common.Util.Naming;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes.Filters;
using Jalnora.SELDAZO.Common.Nodes.GridColumns;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Classic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.CommonGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.ControlHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Search;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WorkWith;
using Artech.Udm.Framework;
using LanviRa.Resources;
using static Jalnora.SELDAZO.Common.OrmHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// GetSpecificVariableName and GetSpecificControlName below look up the VariableDef and
	// ControlDef entries by their first argument, such as GridKey or ColumnsFilterSection, so
	// renaming a key here requires the matching lookup to change too.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Both, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Both, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Both, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Both, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Both, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Value, ControlVisibilityType_Enum.Both, "{InternalName}_GridSettingsContainer", true)]
	public partial class AttributeNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridAttributeNode,
		IGetAvailableConditionalColumnClasses,
		IGetCommands,
		IDataItem,
		ICustomizableColumn,
		IStandardGridDataColumn
	{
		// Scans every descendant Variable element under the grid's FiltersNode. A filter with no
		// DisplayIn counts as ColumnTitle, so it never satisfies this detailed-section check.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			return GetParent<BaseGridNode>()?
					.GetChildByType<FiltersNode>()?
					.SelectElements(".//Variable")
					.FirstOrDefault(v => Attribute == (v as VariableNode)?.Attribute &&
									((v as VariableNode)?.DisplayIn ?? FilterDisplayIn_Enum.ColumnTitle) == FilterDisplayIn_Enum.DetailedSection) != null;
		}
		// This is the counterpart of the detailed-section check. A filter with no DisplayIn counts
		// as a column-title filter, and an attribute with one filter of each kind makes both
		// checks true.
		internal bool ColumnFilterExistsForAttribute()
		{
			return GetParent<BaseGridNode>()?
					.GetChildByType<FiltersNode>()?
					.SelectElements(".//Variable")
					.FirstOrDefault(v => Attribute == (v as VariableNode)?.Attribute &&
									((v as VariableNode)?.DisplayIn ?? FilterDisplayIn_Enum.ColumnTitle) == FilterDisplayIn_Enum.ColumnTitle) != null;
		}
		// Only direct SimpleOrderNode children of the OrdersNode are considered, so orders nested
		// deeper are not seen.
		internal bool OrderExistsForAttribute()
		{
			return GetParent<BaseGridNode>()?
					.GetChildByType<OrdersNode>()?
					.GetChildrenByType<SimpleOrderNode>()
					.FirstOrDefault(s => Attribute == (s as SimpleOrderNode)?.Attribute) != null;
		}
		// Both conditions must hold: the nearest GridNode must be a Columns grid, and the nearest
		// BaseGridNode must hold an order on this attribute.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = GetParent<GridNode>();
			return grid?.GridType == GridTypeOptions.Columns
					&& OrderExistsForAttribute();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			// The label position and width are applied after the base properties are built, so
			// they override any label settings already in the dictionary.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			// A null Theme is passed as an empty string, while a null Attribute is passed on as
			// null.
			return WebLayoutHelper.Attribute(Attribute?.ToString(), Theme == null ? string.Empty : Theme.ToString(), Description, null, properties);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();

			// The && short-circuits, so Context is cast to FormDesignerPart only when ordering on
			// the column title applies. The sortable-title classes are requested only when that
			// ordering applies and the settings also enable UseBootstrapGrid. The returned classes
			// are joined with single spaces into one class string.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Context).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapGrid,
																										ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

			// ColVisible carries the node's Visible value into the generated grid column.
			properties["ColVisible"] = Visible;
			return WebLayoutHelper.SimpleGridAttribute(Attribute?.ToString(), Theme == null ? string.Empty : Theme.ToString(), Description, null, properties);
		}
		public string DescriptionLayout => ToString();
		#region Variables
		// Checks only the grid that is a direct child of the nearest MultipleSelectionNode
		// ancestor, not just any enclosing grid.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multiSel = GetParentOfType<MultipleSelectionNode>(this);
				BaseGridNode grid = multiSel?.GetChildByType<BaseGridNode>();
				return grid != null && grid.GridAttributes.Contains(this);
			}
		}
		// True only when the nearest BaseGridNode ancestor lists this node among its
		// GridAttributes.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				bool gridContainsAttribute = grid?.GridAttributes.Contains(this) ?? false;
				return ((grid != null) && gridContainsAttribute);
			}
		}
		public string GridKeyVariableName => GetSpecificVariableName("GridKey");
		public string AggregationVariableName => GetSpecificVariableName("AggregationVariable");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Aggregation is offered only when the first ancestor is a GridColumnsNode and the
			// attribute resolves to a numeric attribute. In every other case the result is
			// NotIncluded, whatever IncludeAggregation holds. For example, a character attribute
			// with a stored aggregation still yields NotIncluded.
			if (!(GetFirstAncestor() is GridColumnsNode))
				return IncludeAggregation_Enum.NotIncluded;
			object resolvedObject = null;
			// Only a KBObjectReference is resolved. Any other Attribute value leaves
			// resolvedObject null, which makes the type test below fail.
			if (Attribute is KBObjectReference)
			{
				resolvedObject = ((KBObjectReference)Attribute).GetResolvedObject(design: true);
			}
			if (!(resolvedObject is Jalnora.Genexus.Common.Objects.Attribute att && att.Type == Jalnora.Genexus.Common.eDBType.NUMERIC))
				return IncludeAggregation_Enum.NotIncluded;
			return IncludeAggregation;
		}
		public string GridRowSelectionVariableName => GetSpecificVariableName("RowSelectionVariable");
		public string SelectionSummaryVariableName => GetSpecificVariableName("SelectionSummaryVariable");
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			// Grid controls reuse the grid-attribute properties unchanged.
			return GetPropertiesForGridAttribute();
		}
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				// Requires this node to be a column of the nearest grid and its attribute not to
				// be that grid's main filter. Without a grid, the == true comparison turns null
				// into false.
				return grid?.GridAttributes.Contains(this) == true && !grid.IsMainFilter(Attribute, ReferenceContext);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable() => (GetParent<GridNode>()?.IsRuntimeSelectionGridOwner == true || AllowRuntimeColumnSelection);
		#endregion

		#region Methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			return GetSpecificControlName("ColumnsFilterSection");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string propertyName;
			List<string> classes;
			propertyName = Attribute?.ToString();
			// If the root is not a WebFormNode, the generator defaults to GXWebPanel, so the
			// responsive class path is taken.
			if (((this.GetRoot() as WebFormNode)?.WebFormGenerator ?? WebFormGenerators_Enum.GXWebPanel) == WebFormGenerators_Enum.GXWebPanel)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// This condition is the same as in GetResponsiveWebFormGrid: HTML column classes
				// get the sortable variant only with title ordering plus UseBootstrapGrid.
				bool respFormGrid = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Context).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapGrid;
				classes = WebLayoutHelper.GetHTMLColumnClasses(respFormGrid);
			}

			// The classes become one generated expression joined by the separator + !" " +. For
			// example, the classes A and B give A + !" " + B, and the generated code concatenates
			// them with a space between.
			string classesConcatenated = string.Join(" + !\" \" + ", classes.Select(x => x).ToArray());
			// The emitted line has the form AttributeName.ColumnHeaderClass = A + !" " + B. If
			// Attribute is null, the name part is empty.
			sb.AppendLine($"{propertyName}.ColumnHeaderClass = {classesConcatenated}");
		}
		#endregion
	}
}
