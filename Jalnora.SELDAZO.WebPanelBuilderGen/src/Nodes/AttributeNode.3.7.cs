/*
 * Produces the web form markup for an attribute node and answers questions about the grid that
 * holds it. When the parent is a GridColumnsNode the attribute is rendered as a grid column;
 * otherwise it is rendered as a standalone attribute, with optional left and right text around it.
 * Other members inspect the enclosing grid's filters, orders, selection and editing settings to
 * decide which grid key, row selection and visibility variables are needed and which aggregation
 * applies. Variable and control names are looked up through GenerationUtilities by keys such as
 * "GridKey" and "ColumnsFilterSection", which match the names in the ControlDef and VariableDef
 * attributes above the class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.KBNodeExtender.PropertyFilters;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key, used by the GenerationUtilities name lookups in
	// this class, with a name pattern containing {InternalName}.
	[ControlDef("Label", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Server, ControlVisibilityType_Enum.Global, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Global, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Global, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Global, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, INodeGetDefaultValue, IStandardGridColumn, IVariablesGenerator, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		#region IWebFormGenerator Members

		// Takes one of two paths: a grid column when the parent is a GridColumnsNode, otherwise an
		// attribute with left and right text blocks that are added only when that text is
		// non-empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = null;

			if (Parent is GridColumnsNode)
			{
				properties = GetPropertiesForGridAttribute();
				// The && short-circuits, so the top-level WebFormNode settings are read only when
				// ShouldGenerateOrderOnColumnTitle is true; otherwise GetHTMLColumnClasses
				// receives false.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.GetTopLevelParent<WebFormNode>().GetSettingsProperties<WebPanelDesignerSettings>().ShowInputLabels));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(GetGeneXusWebColumnStyle(), ((Theme != null ? Theme.ToString() : string.Empty)), Description, Visible, null, properties));
			}
			else
			{
				string columnStyle = GetGeneXusWebColumnStyle();
				properties = GetPropertiesForAttributesSectionAttribute();

				// The text blocks are appended around the attribute, so the output order is left
				// text, attribute, right text, and each block is named from Name, for example
				// "Price_att_LeftText".
				if (LeftText.HasAny())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Text("{0}_att_LeftText".Fmt(Name),
						LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(columnStyle, ((Theme != null ? Theme.ToString() : string.Empty)), null, properties));

				if (RightText.HasAny())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Text("{0}_att_RightText".Fmt(Name),
						RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				}
			}

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator

		// The grid case ignores labelPosition and labelWidth; those two values only affect the
		// attributes-section output.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
		}

		// Delegates with null label position and width, which
		// WebFormHelper.SetLabelPositionProperty then receives as they are.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			// The label settings go into the same property dictionary before it is passed to
			// WebLayoutHelper.Attribute, so they reach the generated attribute.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			return WebLayoutHelper.Attribute(GetGeneXusWebColumnStyle(), ((Theme != null ? Theme.ToString() : string.Empty)), Description, null, properties);
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();
			bool showInputLabels = ShouldGenerateOrderOnColumnTitle() && this.GetTopLevelParent<WebFormNode>().GetSettingsProperties<WebPanelDesignerSettings>().ShowInputLabels;
			// Responsive classes also depend on the parent GridNode and the four per-size ShowIn
			// flags; visibility travels in the property bag as ColVisible, whereas GetWebForm
			// passes Visible as a separate argument.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), showInputLabels, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
			properties["ColVisible"] = Visible;
			return WebLayoutHelper.SimpleGridAttribute(GetGeneXusWebColumnStyle(), ((Theme != null ? Theme.ToString() : string.Empty)), Description, null, properties);
		}

		/// <summary>
		/// Returns true if the attribute has detailed section filter
		/// </summary>
		/// <returns>
		/// <c>true</c> if the attribute has a detailed section filter, <c>false</c> otherwise
		/// </returns>	
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			// Searches every descendant Variable element under the grid's FiltersNode. A variable
			// matches when its Attribute, parsed with this attribute's type descriptor, has a Name
			// equal to this node's Attribute and its filter type is DetailedSection. With no grid
			// or no FiltersNode the chain yields null, so the result is false.
			var grid = GetParent<BaseGridNode>();
			return grid?
				.GetChildByType<FiltersNode>()?
				.SelectElements<VariableNode>(".//Variable")?
				.FirstOrDefault(v => this.Attribute.GetTypeDescriptor().Parse(v.Attribute).Name.EqualsExt(Attribute) && v.Filtertype == FilterDisplayIn_Enum.DetailedSection) != null;
		}

		/// <summary>
		/// Returns true if the attribute has grid column filter
		/// </summary>
		/// <returns>
		/// <c>true</c> if the attribute has a grid column filter, <c>false</c> otherwise
		/// </returns>
		internal bool ColumnFilterExistsForAttribute()
		{
			var grid = GetParent<BaseGridNode>();
			// Same search as DetailedSectionFilterExistsForAttribute, except that elements are
			// cast with as and the required filter type is GridColumn.
			return grid?
				.GetChildByType<FiltersNode>()?
				.SelectElements(".//Variable")?
				.FirstOrDefault(v => this.Attribute.GetTypeDescriptor().Parse((v as VariableNode)?.Attribute).Name.EqualsExt(Attribute) && (v as VariableNode).Filtertype == FilterDisplayIn_Enum.GridColumn) != null;
		}

		/// <summary>
		/// Returns true if the attribute is included on a Order <see cref="SimpleOrderNode"/>
		/// </summary>
		/// <returns><c>true</c> if attribute is included in order <c>false</c> otherwise 
		/// </returns>
		internal bool OrderExistsForAttribute()
		{
			var grid = GetParent<BaseGridNode>();
			// Matches SimpleOrderNode children of the grid's OrdersNode by AttributeName; a
			// missing grid or OrdersNode gives false.
			return grid?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>()
				?.FirstOrDefault(s => s.AttributeName.EqualsExt(Attribute)) != null;
		}

		/// <summary>
		/// Returns true if the column class should be generated
		/// </summary>
		/// <returns>
		/// <c>true</c> if the used generator is Responsive Grid and the attribute is included in the order, <c>false</c> otherwise
		/// </returns>
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// True only when three things hold: the enclosing WebFormNode uses a responsive
			// generator, there is no GridNode ancestor or WebLayoutHelper reports it is not
			// Android, and a grid order references this attribute.
			if (GenerationUtilities.IsResponsiveGenerator(GetParentOfType<WebFormNode>(this)?.WebFormGenerator))
			{
				var GridNode = GetParentOfType<GridNode>(this);
				if (GridNode == null || !WebLayoutHelper.IsAndroid(GridNode))
				{
					return OrderExistsForAttribute();
				}
			}
			return false;
		}

		#endregion //IAbstractWebFormGenerator

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields at most one variable: for the Main part, and only when LeftText is non-empty,
			// a static public HTML image named by ContextHelpImageVariableName. Every other case
			// yields nothing.
			if (varPart == VariablesPart.Main && LeftText.HasAny())
			{
				yield return new FormVariable()
				{
					Name = ContextHelpImageVariableName,
					HasProperties = false,
					Properties = null,
					IsStatic = true,
					Type = Jalnora.Genexus.Common.Types.HTML_IMAGE,
					Visility = "Public"
				};
			}

		}

		#endregion

		#region IGridAttributeNode Members
		public string DescriptionLayout
		{
			get { return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetDescriptionLayout(this); }
		}
		#endregion

		#region IGridItem Members

		// True when the nearest MultipleSelectionNode ancestor has a BaseGridNode child whose
		// GridAttributes contain this node.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelectionNode = GetParentOfType<MultipleSelectionNode>(this);
				if (multipleSelectionNode != null)
				{
					BaseGridNode gridParent = multipleSelectionNode.GetChildByType<BaseGridNode>();
					if (gridParent != null)
					{
						return gridParent.GridAttributes.Contains(this);
					}
				}
				return false;
			}
		}

		// Needed only for attributes listed in the grid's GridAttributes.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode gridBaseNode = GetParent<BaseGridNode>();
				if (gridBaseNode != null && gridBaseNode.GridAttributes.Contains(this))
				{
					// Any one of multi-row selection, deleting, editing or runtime insert is
					// enough to require the grid key.
					var result = this.IsMultirowGridData || gridBaseNode.AllowDeleting || gridBaseNode.AllowEditing || gridBaseNode.AllowRuntimeInsert();
					return result;
				}
				return false;
			}
		}

		public string GridKeyVariableName
		{
			get
			{
				return GenerationUtilities.GetVariableName(this, "GridKey");
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return GenerationUtilities.GetVariableName(this, "AggregationVariable");
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Aggregation applies only to grid columns whose referenced object is a numeric
			// Genexus Attribute. A null Attribute leaves obj null, so the pattern fails and the
			// result is None. For example, a character attribute returns None whatever
			// IncludeAggregation is set to.
			if (!(Parent is GridColumnsNode))
			{
				return IncludeAggregation_Enum.None;
			}
			object obj = null;
			if (this.Attribute != null)
			{
				obj = this.Attribute.GetReferencedObject();
			}
			if (!(obj is Jalnora.Genexus.Common.Objects.Attribute attribute && attribute.Type == eDBType.NUMERIC))
			{
				return IncludeAggregation_Enum.None;
			}
			return this.IncludeAggregation;
		}


		public string GridRowSelectionVariableName
		{
			get
			{
				return GenerationUtilities.GetVariableName(this, "RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get { return GenerationUtilities.GetVariableName(this, "SelectionSummaryVariable"); }
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridBaseNode = GetParent<BaseGridNode>();
				// All four conditions must hold. The attribute must be listed in the grid, the
				// grid must need attribute variables according to NeedAttributeVariable, and the
				// attribute must not match KBKey_Id by name.
				if (gridBaseNode != null &&
					gridBaseNode.GridAttributes.Contains(this) &&
					GenerationUtilities.NeedAttributeVariable(gridBaseNode) &&
					!this.Attribute.EqulasByName(KBKey_Id))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns true if Attribute should have IsVisibleVariable. Basically if attribute can be visible or not on runtime.
		/// </summary> 
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = GetParent<GridNode>();
			// True when the node is inside a GridNode and either runtime column selection is
			// allowed or the grid supports preserving group-by columns, since in both cases
			// visibility can change at run time.
			if (gridNode != null && (this.AllowRuntimeColumnSelection || GridNode.SupportsPreservingGroupByColumns(gridNode)))
			{
				return true;
			}
			return false;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GenerationUtilities.GetControlName(this, "ColumnsFilterSection");
		}
		#endregion

		#region IGetAvailableColumnClasses Members

		// Writes one line that assigns a class expression to the column's ColumnHeaderClass, for
		// example Price.ColumnHeaderClass = "A" + !" " + "B".
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnName = this.Attribute;

			List<string> columnClasses;
			// In the responsive branch, ShouldGenerateOrderOnColumnTitle is passed on directly,
			// without being combined with the ShowInputLabels setting as it is in
			// GetResponsiveWebFormGrid.
			if (GenerationUtilities.IsResponsiveGenerator(this.GetTopLevelParent<WebFormNode>()?.WebFormGenerator))
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				// In the non-responsive branch ShouldGenerateOrderOnColumnTitle returns false,
				// because it requires a responsive generator, so wfShowInpuLabels ends up false
				// here.
				bool wfShowInpuLabels = ShouldGenerateOrderOnColumnTitle() ?
				this.GetTopLevelParent<WebFormNode>().GetSettingsProperties<WebPanelDesignerSettings>().ShowInputLabels : false;

				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(wfShowInpuLabels);
			}

			// Each class is quoted and the results are joined with + !" " +. For example, classes
			// A and B become "A" + !" " + "B", a single class becomes just "A", and an empty list
			// yields an empty expression.
			string columnClassesExpression = string.Join(" + !\" \" + ", columnClasses.Select(x => "\"{0}\"".Fmt(x)).ToArray());

			sb.AppendLine("{0}.ColumnHeaderClass = {1}".Fmt(columnName, columnClassesExpression));
		}

		#endregion
	}
}
