/*
 * AttributeNode is a designer node that places a knowledge-base attribute either as a grid column
 * or in an attributes section, and it branches on whether its parent is a GridColumnsNode. For
 * each case it builds classic web form markup through WebForm helpers and responsive markup
 * through WebLayoutHelper. GetVariables embeds the classic markup in each form variable it
 * declares. The filter, order, grid-key and row-selection checks all look up the enclosing grid,
 * so their results change as the node moves in the tree. Variable and control names are declared
 * as {InternalName} templates on the class and read back through GetComputedProperty.
 */
using LanviRa.ResourcesUtils;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForm;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Udm.Framework.References;
using LanviRa.ResourcesUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the same string used as a FormVariable Id in
	// GetVariables and as the key passed to GetComputedProperty, so renaming one without the
	// others breaks the lookup.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleControl, "{InternalName}_var_LeftText", true)]

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleVariable, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleVariable, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.VisibleVariable, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleVariable, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleVariable, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
		, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		// GetVariables calls this with null to get the markup stored on every variable it yields.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (GetParent() is GridColumnsNode)
			{
				Dictionary<string, object> gridPropertiesForAttributeData = GetPropertiesForGridAttribute();
				// ColumnClass is a space-joined class list; the ordering flag is true only when
				// the grid supports order, a SimpleOrderNode exists for this attribute, and the
				// designer settings use relative positioning.
				gridPropertiesForAttributeData["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().UseRelativePositioning));

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(Attribute.GetProperty(Jalnora.Genexus.Common.Properties.ATT.NAME).ToString(),
					Theme != null ? Theme.ToString() : string.Empty,
					Description,
					Visible,
					null, gridPropertiesForAttributeData));
			}
			else
			{
				string webFormAttributeName = Attribute.GetProperty(Jalnora.Genexus.Common.Properties.ATT.NAME).ToString();
				Dictionary<string, object> propertiesForAttributesSectionAttribute = GetPropertiesForAttributesSectionAttribute();

				// Left and right texts become separate attribute elements named from the internal
				// name, for example "{InternalName}_att_LeftText". Each is emitted only when its
				// text is non-empty, and they are appended before and after the main attribute.
				if (!String.IsNullOrEmpty(LeftText))
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute("{0}_att_LeftText".FormatWithInvariantCulture(this.GetNodeInternalName()), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(webFormAttributeName,
					Theme != null ? Theme.ToString() : string.Empty,
					null, propertiesForAttributesSectionAttribute));

				if (!String.IsNullOrEmpty(RightText))
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute("{0}_att_RightText".FormatWithInvariantCulture(this.GetNodeInternalName()), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
			}

			return sb.ToString();
		}

		#region IAbstractWebFormGenerator Implementation

		// Gives the responsive counterpart of GetWebForm, choosing the layout from the same parent
		// check.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetParent() is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			else
				return GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Attribute(Attribute.GetProperty(Jalnora.Genexus.Common.Properties.ATT.NAME).ToString(),
				Theme != null ? Theme.ToString() : string.Empty,
				Description,
				null, properties);
		}

		// Sets labelPosition to "None" when there is no description or WebFormHelper generates the
		// description separately, so the attribute does not carry its own label in either case.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> gridPropertiesForAttributeData = GetPropertiesForGridAttribute();

			GridNode grid = base.GetParent<GridNode>();
			// Unlike the classic path, the responsive classes also take the grid and the four
			// ShowIn* breakpoint flags.
			gridPropertiesForAttributeData["ColumnClass"] = String.Join(" ",
				WebLayoutHelper.GetResponsiveColumnClasses(grid, ShouldGenerateOrderOnColumnTitle() && GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().UseRelativePositioning, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			// The column's Visible setting travels as ColVisible here, whereas the classic
			// GridAttribute call receives it as a direct argument.
			gridPropertiesForAttributeData["ColVisible"] = this.Visible;

			return WebLayoutHelper.SimpleGridAttribute(Attribute.GetProperty(Jalnora.Genexus.Common.Properties.ATT.NAME).ToString(),
				Theme != null ? Theme.ToString() : string.Empty,
				Description,
				null, gridPropertiesForAttributeData);
		}

		#endregion

		// Returns false when there is no enclosing grid or it has no FiltersNode. Otherwise it
		// searches every Variable element under the filters for one bound to the same attribute
		// name with DisplayInType Detailed.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null || grid.GetChildByType<FiltersNode>() == null)
				return false;

			BaseDesignerNode filterVariable = grid.GetChildByType<FiltersNode>()
				.SelectElements(".//Variable")
				.FirstOrDefault(v => (v as VariableNode).DynamicVariable.AttributeReference.Name == Attribute.Name && (v as VariableNode).DisplayInType == FilterDisplayIn_Enum.Detailed);

			return filterVariable != null;
		}

		// Same search as DetailedSectionFilterExistsForAttribute, but it matches filters displayed
		// in the column (FilterDisplayIn_Enum.Column).
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null || grid.GetChildByType<FiltersNode>() == null)
				return false;

			BaseDesignerNode filterVariable = grid.GetChildByType<FiltersNode>()
				.SelectElements(".//Variable")
				.FirstOrDefault(v => (v as VariableNode).DynamicVariable.AttributeReference.Name == Attribute.Name && (v as VariableNode).DisplayInType == FilterDisplayIn_Enum.Column);

			return filterVariable != null;
		}

		// Only direct SimpleOrderNode children of the grid's OrdersNode are checked, and they are
		// matched by attribute or variable name.
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null)
				return false;

			OrdersNode orders = grid.GetChildByType<OrdersNode>();
			if (orders == null)
				return false;

			SimpleOrderNode simpleOrderNode = orders.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.AttributeOrVariable.Name == Attribute.Name);
			return simpleOrderNode != null;
		}

		// This needs a GridNode ancestor, not just a BaseGridNode, and that grid must report
		// SupportsOrder through IWebGridExtension before existing orders are considered.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null && ((IWebGridExtension)grid).SupportsOrder)
				return OrderExistsForAttribute();
			return false;
		}

		#region IVariablesGenerator Implementation

		// This is an iterator, so the body runs only as the result is enumerated. Variables come
		// out in a fixed order: aggregation, IsVisible, row selection, selection summary and grid
		// key, each under its own condition.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			string variableType;
			string webForm = GetWebForm(null);
			// Numeric attributes are mapped by length. N(6.0) gives 10, and any numeric length
			// below 6, such as N(4.0), gives 5. Anything else, such as N(8.2), uses its own
			// decimals, here 2.
			int sdTtDecimal = Attribute.TypeName == ATT.NUMERIC && Attribute.Length == 6 && Attribute.Decimals == 0 ? 10 : Attribute.TypeName == ATT.NUMERIC && Attribute.Length < 6 ? 5 : Attribute.Decimals;
			if (GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.Yes)
			{
				// The aggregation variable's type is the return type of the function built from
				// this attribute and the listed aggregate names.
				FunctionStructureNode fs = new FunctionStructureNode(Attribute, true, new string[] { "count", "max", "min", "avg", "sum", "stddevpop", "stddevsamp", "var_pop", "var_samp" });
				Function function = fs.GetFunction();
				variableType = base.GetAttributeType(function.Return, sdTtDecimal);
				string sDTReferencedName = GetSDTReferencedName();
				// The SDT-referenced name replaces the type only when the computed type is not a
				// GX type; the grid-key path below replaces it whenever the name is non-empty.
				if (!String.IsNullOrEmpty(sDTReferencedName) && !ParseHelper.IsGXType(variableType))
					variableType = sDTReferencedName;
				yield return new FormVariable(NodeName, variableType, FormVariable.VarScopes.None, webForm) { Id = "AggregationVariable" };
			}

			if (NeedsIsVisibleVariable())
			{
				yield return new FormVariable(NodeName, "Boolean", false, FormVariable.VarScopes.None, webForm) { Id = "IsVisibleVariable" };
			}

			string rowSelectionFormula;
			// The formula is wrapped by MakeQuestionDefault when it is non-blank or the control is
			// not the default node. It is then attached as the row-selection variable's Object.
			rowSelectionFormula = GetSpecificVariableFormula(BaseGridNode.RowSelectionID, DataSelectionNode.S_NODE_PROPERTY);
			if (!(string.IsNullOrWhiteSpace(rowSelectionFormula)) || !base.Control.IsDefaultNode)
				rowSelectionFormula = GenerateFormulaHelper.MakeQuestionDefault(rowSelectionFormula, varParts);

			if (GenerateRowSelectionVariable)
			{
				// Row selection passes a fixed 2 to GetAttributeType instead of the sdTtDecimal
				// value used for the other variables.
				variableType = base.GetAttributeType(Attribute, 2);
				yield return new FormVariable(NodeName, variableType, FormVariable.VarScopes.None, webForm) { Id = "RowSelectionVariable", Object = rowSelectionFormula };
			}

			// The selection summary variable is declared for any grid type once runtime column
			// selection is enabled and allowed. The IsVisible variable additionally requires a
			// simple grid.
			if (AllowRuntimeColumnSelection && GetParent<GridNode>().IsRuntimeColumnSelectionEnabled())
				yield return new FormVariable(NodeName, "Boolean", FormVariable.VarScopes.None, webForm) { Id = "SelectionSummaryVariable" };

			// This type is also used only for the GridKey variable, and it is computed even when
			// NeedShowGridKey turns out false.
			variableType = base.GetAttributeType(Attribute, sdTtDecimal);
			string referencedName1 = this.GetSDTReferencedName();
			if (!(String.IsNullOrEmpty(referencedName1)))
				variableType = referencedName1;
			if (NeedShowGridKey)
			{
				yield return new FormVariable(NodeName, variableType, FormVariable.VarScopes.None, webForm) { Id = "GridKey" };
			}
		}

		#endregion

		#region DX Controller Functions
		public string DescriptionLayout
		{
			get
			{
				return Helper.GetLayoutOf(this);
			}
		}

		#endregion

		// True only when the nearest MultipleSelectionNode ancestor has a BaseGridNode child whose
		// GridAttributes contain this node. Without such an ancestor or grid, the result is false.
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multiSelectionNode = BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
				BaseGridNode parentGrid = null;
				if (multiSelectionNode != null)
				{
					parentGrid = multiSelectionNode.GetChildByType<BaseGridNode>();
				}
				if (parentGrid != null)
					return parentGrid.GridAttributes.Contains(this);
				return false;
			}
		}
		// A grid key variable is needed only when this node is one of its grid's GridAttributes
		// and the grid allows updates.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid == null)
					return false;
				bool parentContainsAtt = parentGrid.GridAttributes.Contains(this);
				return (parentContainsAtt && parentGrid.UpdateAllowed);
			}
		}

		// Reads the computed name declared by the GridKey VariableDef on the class.
		public string GridKeyVariableName
		{
			get
			{
				return (string)this.GetComputedProperty("GridKey");
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return (string)this.GetComputedProperty("AggregationVariable");
			}
		}

		// Aggregation applies only to grid columns whose referenced attribute resolves to a
		// NUMERIC type. A missing reference, an unresolved object or a non-numeric type yields
		// None whatever IncludeAggregation says.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (!(GetParent() is GridColumnsNode))
				return IncludeAggregation_Enum.None;
			Jalnora.Architecture.Common.Objects.KBObjectReference attReference = Attribute;
			Jalnora.Genexus.Common.Objects.Attribute attRef = attReference == null ? null : attReference.GetObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attRef == null || attRef.Type != eDBType.NUMERIC)
				return IncludeAggregation_Enum.None;
			else
				return IncludeAggregation;
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return (string)this.GetComputedProperty("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return (string)this.GetComputedProperty("SelectionSummaryVariable");
			}
		}

		// Grid controls reuse the same property set built for grid attributes.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		// True only for a column listed in GridAttributes of a grid with checkboxes enabled, and
		// only when the attribute reference does not equal NodeName.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = base.GetParent<BaseGridNode>();
				return (grid != null && grid.GridAttributes.Contains(this) && grid.CheckBoxEnabled && !Attribute.Equals(NodeName));
			}
		}
		// All three conditions must hold: a GridNode parent, runtime column selection enabled on
		// it, and AllowRuntimeColumnSelection on this column. The final answer then depends on
		// IsSimpleGrid.
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = base.GetParent<GridNode>();
			if (grid != null && grid.IsRuntimeColumnSelectionEnabled() && AllowRuntimeColumnSelection)
			{
				return grid.IsSimpleGrid;
			}
			return false;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		// Resolves the name declared by the ColumnsFilterSection ControlDef on the class.
		public string GetColumnFiltersSectionControlName()
		{
			return (string)GetComputedProperty("ColumnsFilterSection");
		}
	}
}
