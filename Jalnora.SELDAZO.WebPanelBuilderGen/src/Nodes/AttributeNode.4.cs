/*
 * Builds the designer node for one attribute placed either as a grid column or in an attributes
 * section, and turns its settings into abstract web form markup through WebLayoutHelper. The
 * markup path depends on the node's direct parent. Several checks read sibling Filters and Orders
 * nodes under the enclosing grid to decide sorting, filtering and multi-selection behaviour.
 * Generated variable and control names are looked up by the keys declared in the class attributes.
 * AppendColumnHeaderInitialization writes the source line that sets the column header classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableGenerator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework.References;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using KBProperty = Jalnora.Architecture.Common.Properties.Property;
using KBString = Jalnora.Architecture.Common.StringUtil;
using FormVariable = Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control template contains an {InternalName} placeholder.
	// GetColumnFiltersSectionControlName below looks up a control name by its first argument,
	// "ColumnsFilterSection".
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", AllowClone = true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", AllowClone = true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", AllowClone = true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", AllowClone = true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", AllowClone = true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", AllowClone = true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", AllowClone = true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", AllowClone = true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", AllowClone = true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Hidden, "Aggregations_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute",
		false,
		"Attribute",
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAtt")]
	[IconDef("NoSkipAtt")]

	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		public string DescriptionLayout { get { return Description; } }

		#region IWebFormGenerator impl.

		// A direct GridColumnsNode parent selects grid column markup, and in that case
		// labelPosition and labelWidth are not used. Any other parent produces attributes-section
		// markup with the label settings.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (this.GetParent() is GridColumnsNode)
			{
				return this.GetResponsiveWebFormGrid();
			}
			else
			{
				return this.GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		// Passes null label position and width, so the label-position helper gets no explicit
		// values.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return this.GetAbstractWebForm(webFormPart, null, null);
		}

		// The label position is written into controlInfo before the markup is built, so it travels
		// with the other control properties. A null Theme becomes an empty string.
		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> controlInfo = GetPropertiesForAttributesSectionAttribute();

			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, controlInfo);

			return WebLayoutHelper.Attribute(Attribute, Theme != null ? Theme.ToString() : string.Empty, this.Description, null, controlInfo);
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> controlInfo = GetPropertiesForGridAttribute();

			// The order flag passed to the responsive classes is true only when the column title
			// is sortable and UseBootstrapHidden is set. Because && short-circuits, the cast of
			// Parent to FormDesignerPart happens only when the first condition holds. The class
			// list is joined with spaces.
			controlInfo["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Parent).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapHidden, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			controlInfo["ColVisible"] = Visible;

			return WebLayoutHelper.SimpleGridAttribute(this.Attribute, Theme != null ? Theme.ToString() : string.Empty, this.Description, null, controlInfo);
		}

		internal bool DetailedSectionFilterExistsForAttribute()
		{
			var filters = this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();
			
			// Returns false when there is no grid ancestor or no FiltersNode, because the
			// null-conditional result collapses through the two ?? operators. Attributes are
			// compared with Equals.
			return filters?.SelectElements<VariableNode>(".//Variable").Any(x => this.Attribute.Equals(x.Attribute))
						?? default(bool?) ?? false;
		}

		internal bool ColumnFilterExistsForAttribute()
		{
			var filters = this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();
			
			// Unlike the method above, this uses EqualsIgnoreCase and casts each element to
			// VariableNode. A matched element of another type would throw InvalidCastException.
			return filters?.SelectElements(".//Variable").Any(x => this.Attribute.EqualsIgnoreCase(((VariableNode)x).Attribute))
						?? default(bool?) ?? false;
		}

		internal bool OrderExistsForAttribute()
		{
			var orderNode = this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>();

			// True when any SimpleOrderNode's Order equals this attribute. With no grid or no
			// OrdersNode, the comparison is null != null, which gives false.
			return orderNode?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Order.Equals(this.Attribute)) != null;
		}

		public bool ShouldGenerateOrderOnColumnTitle()
		{
			// This needs a GridNode ancestor specifically, while OrderExistsForAttribute searches
			// the nearest BaseGridNode.
			GridNode gridParent = this.GetParent<GridNode>();

			if (gridParent != null && gridParent.Sortable)
			{
				return this.OrderExistsForAttribute();
			}

			return false;
		}

		private bool IsMultirowGridData
		{
			get
			{
				// True only when this node is in GridAttributes of the first BaseGridNode child of
				// an enclosing MultipleSelectionNode.
				var multipleSelectionNode = BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
				if (multipleSelectionNode != null)
				{
					var gridNode = multipleSelectionNode.GetChildByType<BaseGridNode>();
					if (gridNode != null)
					{
						return gridNode.GridAttributes.Contains(this);
					}
				}
				return false;
			}
		}

		// This is a lazy iterator, so no bindings are read until the result is enumerated. The
		// cast requires varPart to implement ISelectVariablesPart.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (var binding in this.GetVariables((ISelectVariablesPart)varPart))
			{
				yield return FormVariable.FromKBObjectVariableBinding(binding);
			}
		}

		internal bool NeedShowGridKey
		{
			get
			{
				var gridNode = this.GetParent<BaseGridNode>();
				// True only for a node listed in GridAttributes of a grid that allows multiple
				// selection.
				return gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.MultipleSelection;
			}
		}

		public string GridKeyVariableName
		{
			// The name is resolved by the "GridKey" key and cast to string, so a non-string result
			// throws.
			get { return (string)((IVariablesGenerator)this).GetVariableName("GridKey"); }
		}

		public string AggregationVariableName
		{
			get { return (string)((IVariablesGenerator)this).GetVariableName("AggregationVariable"); }
		}

		public string AggregationCollectionVariableName
		{
			get { return (string)((IVariablesGenerator)this).GetVariableName("AggregationsCollectionVariable"); }
		}

		public string AggregationRelatedAttribute
		{
			get { return this.Attribute; }
		}

		// Returns null when aggregation is No or no AggregateBy reference is set. Otherwise the
		// reference is resolved against Attribute, and any result that is not an Attribute also
		// yields null.
		public Jalnora.Genexus.Common.Objects.Attribute GetEffectiveAggregateBy()
		{
			if (this.IncludeAggregation != IncludeAggregation_Enum.No)
			{
				KBObjectReference aggregate = this.AggregateByProperty;
				Jalnora.Genexus.Common.Objects.Attribute aggregateby = null;
				if (aggregate != null)
				{
					aggregateby = aggregate.GetValue(Attribute) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				return aggregateby;
			}
			return null;
		}

		public string GridRowSelectionVariableName
		{
			get { return (string)((IVariablesGenerator)this).GetVariableName("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return (string)((IVariablesGenerator)this).GetVariableName("SelectionSummaryVariable"); }
		}

		// Grid controls reuse the grid attribute properties unchanged.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				var gridNode = this.GetParent<BaseGridNode>();
				// The node must be one of the grid's own columns. The column that equals
				// ParentStructureAttributeName is excluded: with Attribute and structure attribute
				// both "X" the result is false, while with "X" and "Y" it follows
				// MultipleSelection.
				if (gridNode != null && gridNode.GridAttributes.Contains(this))
				{
					var attribute = this.Attribute;
					var structureAttribute = this.ParentStructureAttributeName;
					if (structureAttribute == null || !attribute.Equals(structureAttribute))
					{
						return gridNode.MultipleSelection;
					}
				}
				return false;
			}
		}
		#endregion

		#region Internal methods

		bool NeedsIsVisibleVariable()
		{
			// For attributes inside grids, we need the IsVisible variables to know whether their columns are visible or not
			GridNode gridNode = this.GetParent<GridNode>();
			// All four conditions must hold: a GridNode ancestor, CreateLoadMethod on it, and
			// runtime column selection allowed on both the column and the grid.
			return gridNode != null &&
				gridNode.CreateLoadMethod &&
				this.AllowRuntimeColumnSelection &&
				gridNode.AllowRuntimeColumnSelection;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}
		
		public string GetColumnFiltersSectionControlName()
		{
			// The "ColumnsFilterSection" control's name is resolved through a KB action on the
			// node part and cast to string.
			return (string)this.InvokeKBActionOnNodePart("ControlName", null, "ColumnsFilterSection");
		}

		#endregion

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string grdCol = this.Attribute;

			List<string> classes;
			// The legacy generator uses responsive classes with the plain order flag. Other
			// generators use HTML column classes, where the flag also requires UseBootstrapHidden.
			if (Parent.GetWebFormGenerator() == WebFormGenerators_Enum.Legacy)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(),
					this.ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.Parent).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapHidden);
			}
			// Each class becomes a quoted literal, and the literals are joined with a quoted
			// space. For classes "a" and "b" the result is !"a" + !" " + !"b", so the emitted line
			// reads Col.ColumnHeaderClass = !"a" + !" " + !"b". An empty list leaves the
			// right-hand side empty.
			string columnClasses = string.Join(" + !\" \" + ", classes.Select(c => "!\"" + c + "\"").ToArray());
			sb.AppendLine(grdCol + ".ColumnHeaderClass = " + columnClasses);
		}
	}
}
