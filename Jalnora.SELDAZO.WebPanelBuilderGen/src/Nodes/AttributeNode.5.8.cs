/*
 * Produces the form markup, generated-code lines and variable settings for an attribute placed in
 * a web panel design tree. GetWebForm and GetAbstractWebForm check whether the parent returned by
 * GetParent<BaseNode>() is a GridColumnsNode. If it is, they emit a grid column whose ColumnClass
 * is added to the dictionary from GetPropertiesForGridAttribute. Otherwise they emit an attribute
 * in a section. Several checks look in the enclosing grid's FiltersNode and OrdersNode for an
 * entry whose attribute name matches this node's, ignoring case. Variable and control names are
 * read through the keys declared in the class-level attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef and VariableDef declaration is the key that
	// GetControlName and GetPropertyWithPrefix receive below, such as "ColumnsFilterSection" or
	// "GridKey"; the fourth argument is its name template built from {InternalName}.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute", ImageProperties="ElementRelativePosition: Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "IsVisible_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectionTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AggregationVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "Aggregation_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "{InternalName}_att_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.View, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridAttributeNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, Jalnora.SELDAZO.Common.IStandardGridDataColumn, Jalnora.SELDAZO.Common.IStandardGridColumn
	{
		// Classic (non-responsive) markup, shaped by where the node sits: grid column when the
		// parent is a GridColumnsNode, otherwise an attribute with optional caption texts.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.Collections.Generic.Dictionary<string, object> properties = default(System.Collections.Generic.Dictionary<string, object>);
			string controlName = default(string);
			System.Collections.Generic.Dictionary<string, object> additionalData = default(System.Collections.Generic.Dictionary<string, object>);
			if (GetParent<BaseNode>() is GridColumnsNode)
			{
				properties = GetPropertiesForGridAttribute();
				// The ordering flag reaches the column classes only when ordering on the column
				// title applies and the designer settings enable WCAG compliance; if either is
				// false, false is passed.
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GetKBDoc()).GetSettingsProperties<WebPanelDesignerSettings>().EnableWCAGCompliance));
				// Description and Visible go to the grid column directly as arguments, alongside
				// the completed properties dictionary.
				sb.Append(WebForm.GridAttribute(Attribute.GetName(GetKBDoc().Model), Theme?.ToString() ?? string.Empty, Description, Visible, null, properties));
			}
			else
			{
				controlName = Attribute.GetName(GetKBDoc().Model);
				additionalData = GetPropertiesForAttributesSectionAttribute();
				// A left text block is written only for a non-null, non-empty LeftText; its
				// control name is this node's name followed by "_att_LeftText".
				if (!String.IsNullOrEmpty(LeftText))
				{
					sb.Append(WebForm.TextBlock($"{this.GetName()}_att_LeftText", LeftTextTheme?.ToString() ?? string.Empty, LeftText));
				}
				// Append order fixes the markup order: left text, then the attribute, then right
				// text.
				sb.Append(WebForm.Attribute(controlName, Theme?.ToString() ?? string.Empty, null, additionalData));
				if (!String.IsNullOrEmpty(RightText))
				{
					sb.Append(WebForm.TextBlock($"{this.GetName()}_att_RightText", RightTextTheme?.ToString() ?? string.Empty, RightText));
				}
			}
			return sb.ToString();
		}

		// Responsive counterpart of GetWebForm with the same parent test; labelPosition and
		// labelWidth only affect the attributes-section branch.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (GetParent<BaseNode>() is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Overload without label settings, forwarding null for both position and width.
			return GetAbstractWebForm(webFormPart, null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			System.Collections.Generic.Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			// Called for its effect on properties, so the label settings must be applied before
			// the dictionary is rendered below.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			return WebLayoutHelper.Attribute(Attribute.GetName(GetKBDoc().Model), Theme?.ToString() ?? string.Empty, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			System.Collections.Generic.Dictionary<string, object> properties = default(System.Collections.Generic.Dictionary<string, object>);
			properties = GetPropertiesForGridAttribute();
			// Responsive classes depend on the column's index in the parent GridNode, the
			// WCAG-gated ordering flag, and the four per-breakpoint Show flags.
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnIndex(this), this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GetKBDoc()).GetSettingsProperties<WebPanelDesignerSettings>().EnableWCAGCompliance, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
			// Visible travels inside the dictionary as ColVisible here, whereas the classic grid
			// call in GetWebForm passes it as its own argument.
			properties["ColVisible"] = this.Visible;
			return WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(GetKBDoc().Model), Theme?.ToString() ?? string.Empty, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			// A missing grid or FiltersNode makes the null-conditional chain yield null, so the
			// result is false.
			BaseGridNode gridParent = GetParent<BaseGridNode>();
			// ".//Variable" searches the filters subtree, and a match needs both the same
			// attribute name, compared case-insensitively, and display in the detailed section.
			VariableNode filter = gridParent?.GetChildByType<FiltersNode>()?.SelectElements<VariableNode>(".//Variable")
				.FirstOrDefault(v => v.Attribute.Name.EqualsIgnoreCase(this.Attribute.Name) && v.FilterDisplayIn == FilterDisplayIn_Enum.Detailed_Section);
			return filter != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode gridParent = GetParent<BaseGridNode>();
			// Same search as the detailed-section check, but elements come back untyped and are
			// cast to VariableNode, and only filters displayed in the column count.
			BaseDesignerNode filter = gridParent?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable")
				.FirstOrDefault(v => (v as VariableNode).Attribute.Name.EqualsIgnoreCase(this.Attribute.Name) && (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.Column);
			return filter != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			// Only SimpleOrderNode children of the grid's OrdersNode are considered; the first one
			// naming this attribute, ignoring case, is enough.
			SimpleOrderNode order = grid?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.Name.EqualsIgnoreCase(this.Attribute.Name));
			return order != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// Needs a GridNode specifically, not any BaseGridNode. Example: a grid allowing order
			// on column title with an order on CustomerName gives true for that column and false
			// for any column without an order.
			GridNode grid = GetParent<GridNode>();
			if (grid == null || !grid.AllowOrderOnColumnTitle)
			{
				return false;
			}
			return OrderExistsForAttribute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Variables come only when the parent is a MultipleSelectionNode whose grid child
			// lists this node among GridAttributes; otherwise the sequence is empty.
			if (GetParent<BaseNode>() is MultipleSelectionNode multselect)
			{
				BaseGridNode grid = multselect.GetChildByType<BaseGridNode>();
				if (grid?.GridAttributes.Contains(this) == true)
				{
					// Lazy iterator: each of the grid's variables is marked hidden, not added and
					// not unique as it is yielded, so the changes happen only when a caller
					// enumerates.
					foreach (var item in grid.GetVariables(varPart))
					{
						item.Visibility = VariableVisibilityType_Enum.False;
						item.Add = false;
						item.Unique = false;
						yield return item;
					}
				}
			}
		}

		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reads ElementRelativePosition through the explicit interface and casts it to
				// string.
				return (string)((this as IElementRelativePosition)).ElementRelativePosition;
			}
		}

		private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Uses the static GetParentOfType lookup, and gives false when there is no
				// MultipleSelectionNode or its grid child does not list this node.
				MultipleSelectionNode multipleSelection = BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
				if (multipleSelection == null)
				{
					return false;
				}
				BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
				return grid?.GridAttributes.Contains(this) == true;
			}
		}

		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				// Membership in GridAttributes alone is not enough; the grid must also have
				// GenerateGridKey set.
				bool needsGridKey = grid?.GridAttributes.Contains(this) == true;
				return grid != null && needsGridKey && grid.GenerateGridKey;
			}
		}

		public string GridKeyVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Keyed by "GridKey", matching the VariableDef whose template is
				// GridKey_{InternalName}.
				return (string)GetPropertyWithPrefix(this, "GridKey");
			}
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Keyed by "AggregationVariable", matching the declaration with template
				// Aggregation_{InternalName}.
				return (string)GetPropertyWithPrefix(this, "AggregationVariable");
			}
		}

		// The configured IncludeAggregation counts only for a grid column whose reference resolves
		// to a NUMERIC attribute. A character attribute, or a reference that resolves to nothing,
		// gives None whatever was set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			object attribute;
			if (GetParent<BaseNode>() is GridColumnsNode)
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference attributeReference = Attribute;
				attribute = attributeReference?.ResolveObject(this.KB);
				if (attribute is Jalnora.Genexus.Common.Objects.Attribute gxAttribute && gxAttribute.Type == eDBType.NUMERIC)
				{
					return IncludeAggregation;
				}
			}
			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Keyed by "RowSelectionVariable", whose declared template is S_{InternalName}.
				return (string)GetPropertyWithPrefix(this, "RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Keyed by "SelectionSummaryVariable", declared with template
				// SelectionSummary_{InternalName}.
				return (string)GetPropertyWithPrefix(this, "SelectionSummaryVariable");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public System.Collections.Generic.Dictionary<string, object> GetPropertiesForGridControl()
		{
			// Exposes the same dictionary the grid column markup uses.
			return GetPropertiesForGridAttribute();
		}

		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var grid = GetParent<BaseGridNode>();
				// Requires the grid to list this node and allow multiple selection.
				if (grid?.GridAttributes.Contains(this) == true
					&& grid.AllowMultipleSelection)
				{
					// Even then, no variable is generated when the attribute reference is a table
					// in the model.
					return !Attribute.IsTable(GetKBDoc().Model);
				}
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			// Both the grid and this column must allow runtime column selection; the answer is
			// then whatever PersistColumnSelection says.
			if (grid != null && grid.AllowRuntimeColumnSelection && AllowRuntimeColumnSelection)
			{
				return grid.PersistColumnSelection;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			// Exposes the SelectedKey setting as a method.
			return this.SelectedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			// Resolved through the "ColumnsFilterSection" control declaration, template
			// {InternalName}_ColumnsFilterSection.
			return (string)GetControlName(this, "ColumnsFilterSection");
		}

		// Writes one generated-code line assigning the column header's class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
		{
			string attributeName = Attribute.GetName(GetKBDoc().Model);
			List<string> classesForHeader;
			// If the generation provider is not a WebFormNode, the comparison is false and the
			// HTML branch is taken.
			if ((GetKBDoc().GenerationProvider as WebFormNode)?.Generator == WebFormGenerators_Enum.GeneXus)
			{
				// In this branch the ordering flag is passed without the WCAG setting.
				classesForHeader = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnIndex(this), this.ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classesForHeader = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GetKBDoc()).GetSettingsProperties<WebPanelDesignerSettings>().EnableWCAGCompliance);
			}
			// Each class is quoted and joined with  + !" " + . Example: attribute Amount with
			// classes c1 and c2 yields Amount.ColumnHeaderClass = "c1" + !" " + "c2". A single
			// class has no separator, and an empty list leaves nothing after the equals sign.
			string headerClass = $"{attributeName}.ColumnHeaderClass = " + String.Join(" + !\" \" + ", classesForHeader.Select(s => $"\"{s}\"").ToArray());
			sb.AppendLine(headerClass);
		}
	}//class
}//ns
