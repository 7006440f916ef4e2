/*
 * Supplies the designer commands and the form variables for an attribute placed on a web panel
 * design. Commands are offered only while the node sits inside a grid node, and each one is
 * withheld once its order or filter already exists. Variables are produced lazily by an iterator.
 * The grid key, visibility and row selection variables depend only on the node's own settings. The
 * selection summary and aggregation variables also need a parent grid. The class attributes name
 * the icons, controls and variable roles the node can own.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each role key passed to FormVariable in GetVariables, such as "GridKey" or
	// "AggregationVariable", matches the name of one VariableDef declared here.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "TextBlock_var_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ToWork, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ToWork, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ToWork, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ToWork, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ToWork, "IsVisible_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "{InternalName}_var_LeftText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Field, ControlVisibilityType_Enum.ToWork, "RunTimeSelection_TextBlock_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
		IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		/// <summary>
		/// This is an iterator, so the checks run only when the caller enumerates. A node outside
		/// any grid yields no commands at all.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<BaseGridNode>())
			{
				// The add-order command appears only when ordering is not already generated on the
				// column title, which avoids offering a second order for the same attribute.
				if (!ShouldGenerateOrderOnColumnTitle())
					yield return new AddOrderFromAttributeCommand();
				if (!DetailedSectionFilterExistsForAttribute())
					yield return new AddFilterFromAttributeCommand();
				if (!ColumnFilterExistsForAttribute())
					yield return new AddColumnFilterFromAttributeCommand();
			}
		}

		/// <summary>
		/// Variables are yielded in a fixed order, and each one is tagged with the role key that
		/// ties it to its VariableDef.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKey = new Variable(varParts);
				// The grid key is typed from the attribute's KB object. The `as` cast leaves
				// AttributeBasedOn null if that object is not an Attribute.
				gridKey.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(gridKey, "GridKey");
			}

			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisible = new Variable(varParts);
				// The visibility flag is a plain Boolean variable, not one based on the attribute.
				isVisible.Type = eDBType.Boolean;
				yield return new FormVariable(isVisible, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelection = new Variable(varParts);
				rowSelection.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(rowSelection, "RowSelectionVariable");
			}

			// The remaining two variables depend on grid settings, so enumeration ends here when
			// the node has no grid ancestor.
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null)
				yield break;

			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummary = new Variable(varParts);
				selectionSummary.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
			}

			if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				// The attribute is dereferenced below without a null check, so this branch expects
				// the lookup to return an Attribute.
				Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				Variable aggregation = new Variable(varParts);
				aggregation.Type = eDBType.NUMERIC;
				// Decimals and sign are copied from the attribute, so the aggregate keeps the same
				// scale and sign rules as the values it sums.
				aggregation.Decimals = attribute.Decimals;
				aggregation.Signed = attribute.Signed;
				// A domain's description takes precedence over the attribute's own description.
				if (attribute.DomainBasedOn != null)
					aggregation.Description = attribute.DomainBasedOn.Description;
				else
					aggregation.Description = attribute.Description;
				// The length comes from the model's MAX_NUMERIC_LEN property rather than from the
				// attribute. This way a total over many rows is not capped at the attribute's own
				// length.
				aggregation.Length = ((PropertiesObject)KBObject.Model.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(aggregation, "AggregationVariable");
			}
		}
	}
}
