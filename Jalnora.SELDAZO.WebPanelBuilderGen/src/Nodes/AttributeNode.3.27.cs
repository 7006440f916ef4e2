/*
 * Builds the generated form output for one attribute node, choosing between a grid-column form and
 * an attributes-section form by checking whether the direct parent is a GridColumnsNode. The
 * classic path (GetWebForm) and the responsive path (GetAbstractWebForm) each start from a
 * property dictionary, add column classes or label settings, and pass it to a WebForm or
 * WebLayoutHelper builder. Queries over the parent grid's filters and orders decide whether a
 * column title gets ordering classes. GetVariables declares row-selection and aggregation
 * variables, using names resolved from the VariableDef keys declared on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control and variable names are patterns containing {InternalName}; the
	// GetStandardControlName and GetVariableNameProperty calls below look them up by the first
	// argument of a ControlDef or VariableDef, such as "GridKey" or "ColumnsFilterSection".
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required")]
	#region Designer generation control and variable declarations

	[ControlDef("Label", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]

	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]

	[ControlDef("TableContainer", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Readonly, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	#endregion
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Common.Report.IDataItem, ICustomizableColumn
	{
		#region Interface Implementations

		#region WebForm
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Both branches build a fresh builder and return its text, so nothing carries over
			// between calls.
			StringBuilder result = new StringBuilder();
			Dictionary<string, object> properties = null;
			if (GetParent() is GridColumnsNode)
			{
				properties = GetPropertiesForGridAttribute();
				// The ordering flag is true only when the column qualifies for ordering and the
				// designer setting OrderColumnTitles is also on; the resulting class list is
				// joined with single spaces.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().OrderColumnTitles));
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)Attribute.GetProperty(this.GetXpz()), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, properties));
				return result.ToString();
			}
			else
			{
				String attributeName = (String)Attribute.GetProperty(this.GetXpz());
				properties = GetPropertiesForAttributesSectionAttribute();
				// The output order is left text, attribute, right text, and each side block is
				// emitted only when its text is non-empty. With InternalName "Price", the left
				// block is named "Price_att_LeftText".
				if (!string.IsNullOrEmpty(LeftText))
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));
				if (!string.IsNullOrEmpty(RightText))
					result.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				return result.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The same parent test as GetWebForm picks the grid form or the attributes-section
			// form, keeping both generators consistent.
			if (GetParent() is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			return GetResponsiveWebFormAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection()
		{			
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			// The helper changes the dictionary in place, so it has to run after the base
			// properties are built and before they are handed to the layout helper.
			AppendAbstractSpecificProperties(properties);  
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute((string)Attribute.GetProperty(this.GetXpz()), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// The label is suppressed when there is no description, or when the description is
			// emitted as a separate element, so it does not appear twice.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}						
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = GetPropertiesForGridAttribute();
			// Responsive classes also depend on the grid and on the four per-breakpoint visibility
			// flags, unlike the classic path, which only takes the ordering flag.
			properties["ColumnClass"] = string.Join(" ",
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().OrderColumnTitles, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			properties["ColVisible"] = Visible;//We need to generate ColVisible and "Visible" has to have same value

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetProperty(this.GetXpz()), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			// Each link is null-conditional: with no enclosing grid or no FiltersNode, the chain
			// yields null and the comparison returns false. A variable matches only if its
			// filter's attribute equals this node's attribute and it is shown in the detail
			// section; a null Filter makes the match false.
			return GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?
						.SelectElements(".//Variable")
						.FirstOrDefault(v => ((v as VariableNode).Filter?.Attribute.Equals(Attribute) == true) && (v as VariableNode).FilterDisplayIn == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.FilterDetailSection) != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFilterExistsForAttribute()
		{
			// Same search as DetailedSectionFilterExistsForAttribute, but it matches filters that
			// are displayed in the column header.
			return GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?
			.SelectElements(".//Variable")
			.FirstOrDefault(v => ((v as VariableNode).Filter?.Attribute.Equals(Attribute) == true) && (v as VariableNode).FilterDisplayIn == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.FilterColumnHeader) != null;
		}
				

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool OrderExistsForAttribute()
		{
			// Orders are matched by comparing the attribute name strings taken through
			// GetProperty, not by object equality, and only SimpleOrderNode children are checked.
			return GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => (string)s.OrderAttribute.GetProperty(this.GetXpz()) == (string)Attribute.GetProperty(this.GetXpz())) != null;			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// Ordering on the title needs both conditions: the column is in band 1 or the upper
			// band, and it is ordered. If either fails, the grid's order list is never looked at.
			if (!(IsInBand1() || IsInUpperBand()) || !(IsOrdered()))
			{
				return false;
			}
			return OrderExistsForAttribute();
		}

		#endregion

		#region Variables

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// This is an iterator, so nothing runs until it is enumerated, and a node outside grid
			// columns yields no variables.
			if (GetParent() is GridColumnsNode)
			{
				if (GenerateRowSelectionVariable)
				{ 
					// The selection variable takes the attribute's effective DB type, while the
					// summary variable is always VARCHAR.
					yield return new FormVariable(GridRowSelectionVariableName, (Jalnora.Genexus.Common.eDBType)Attribute.GetEffectiveDBType(), true, true, Enabled, R: true);
					yield return new FormVariable(SelectionSummaryVariableName, (Jalnora.Genexus.Common.eDBType)eDBType.VARCHAR, true, true, Enabled, R: true);					
				}

				// The aggregation variable is declared only when the effective setting is not No
				// and the concrete attribute's summary type is Sum. Its type follows the
				// attribute's effective DB type.
				Jalnora.Genexus.Common.Objects.Attribute attribute = GetEffectiveIncludeAggregation() == Common.IncludeAggregation_Enum.No ? null : Attribute.GetConcreteObject(GetKB(), this) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null && attribute.SummaryType == Jalnora.Genexus.Common.Objects.Attribute.eSummaryType.Sum)
					yield return new FormVariable(this.AggregationVariableName, (Jalnora.Genexus.Common.eDBType)attribute.GetEffectiveDBType());
			}
		}				
		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)IClassNode_GetRTSelectorProperty(this);
			}
		}

		// True only when the nearest MultipleSelectionNode ancestor has a BaseGridNode child whose
		// GridAttributes list contains this node; every other case returns false.
		private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				MultipleSelectionNode multipleSelection = GetParentOfType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
				{
					BaseGridNode multirowGrid = multipleSelection.GetChildByType<BaseGridNode>();
					if (multirowGrid != null)
					{
						return multirowGrid.GridAttributes.Contains(this);
					}
				}
				return false;
			}
		}

		// Returns true exactly when an enclosing grid exists and lists this node among its
		// GridAttributes.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid == null)
				{
					return false;
				}

				bool gridAttribute = grid.GridAttributes.Contains(this);

				return grid != null && gridAttribute;
			}
		}

		public string GridKeyVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetVariableNameProperty(this, "GridKey");
			}
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetVariableNameProperty(this, "AggregationVariable");
			}
		}

		// The configured IncludeAggregation is returned only for a grid column whose concrete
		// attribute has Sum as its summary type. A null Attribute, a non-summing attribute, or any
		// other parent all give No.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (this.GetParent() is GridColumnsNode)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetConcreteObject(base.GetKB(), this) as Jalnora.Genexus.Common.Objects.Attribute;
				if ((att != null) && (att.SummaryType == Jalnora.Genexus.Common.Objects.Attribute.eSummaryType.Sum))
				{
					return this.IncludeAggregation;
				}
			}
			return IncludeAggregation_Enum.No;
		}
        public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetVariableNameProperty(this, "RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetVariableNameProperty(this, "SelectionSummaryVariable");
			}
		}

		#endregion
		#region IGridItem Members
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}
		#endregion

		// All three nested tests must pass: an enclosing grid exists, it lists this node in
		// GridAttributes, and Attribute does not compare equal to the value returned by GetXpz().
		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null)
					if (grid.GridAttributes.Contains(this))
						if (!Attribute.Equals(this.GetXpz()))
							return true;
				return false;
			}
		}

		// True only when the enclosing GridNode has QueryNameControl set and a non-null
		// CursorDefinition.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null && grid.QueryNameControl && grid.CursorDefinition != null)
				return true;
			return false;
		}
		#region INodeUpdateAppearance Members

		#endregion

		#region INodeIsSelectedKey
		// Exposes the SelectedKey property through the selected-key interface.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}
		#endregion

		#region IGetAvailableConditionalColumns Members

		#endregion

		#region IGetCommands

		#endregion
						
		#region IDataItem members
		#endregion
		#region ICustomizableColumn members
		// Resolves the control declared as "ColumnsFilterSection"; with InternalName "Price", that
		// is "Price_ColumnsFilterSection".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			return (string)GetStandardControlName(this, "ColumnsFilterSection");
		}
		#endregion

		#region IDataItem Members

		#endregion
		#endregion

		#region Local Implementations
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attrName = (string)Attribute.GetProperty(this.GetXpz());
			List<string> classes;
			// The non-responsive branch also requires OrderColumnTitles before adding ordering
			// classes, while the responsive branch passes ShouldGenerateOrderOnColumnTitle() by
			// itself.
			if ((this.GetParent<WebFormNode>() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().OrderColumnTitles);
			}
			else
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class is quoted and joined with + !" " +. With classes colA and colB and the
			// attribute Price, the emitted line is Price.ColumnHeaderClass = "colA" + !" " +
			// "colB". A single class gives just its quoted name, and an empty list leaves nothing
			// after the equals sign.
			string colTitleClass = string.Join(" + !\" \" + ", classes.Select(c => "\"" + c + "\"").ToArray());
			sb.AppendLine(attrName + ".ColumnHeaderClass = " + colTitleClass);
		}
		#endregion
	}
}
