/*
 * Supplies an attribute node's designer commands and the form variables it needs when its web form
 * is generated. GetCommands offers the add-order, add-filter and add-column-filter commands only
 * when the node is inside a BaseGridNode and the matching feature is not already there.
 * GetVariables yields variable definitions tagged with the logical names declared in the class's
 * VariableDef attributes. Whether grid key, visibility and row-selection variables appear depends
 * only on the node's own settings, while selection-summary and aggregation variables also require
 * a parent grid. Both methods are iterators, so their conditions are checked only when a caller
 * enumerates the result.
 */
using System.Collections.Generic;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a logical name with a name template built from
	// InternalName; for a node whose InternalName is CustomerName, "GridKey" yields
	// GridKey_CustomerName and "Label" yields TextBlock_var_CustomerName.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute", ImageProperties="ElementRelativePosition: Visible:Required")]
	[ControlDef("RightText", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AlwaysVisible, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.AlwaysVisible, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysVisible, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.AlwaysVisible, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.GxLabel, ControlVisibilityType_Enum.AlwaysVisible, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// The commands are offered independently, so a grid column may get zero to three of them
		// depending on which features already exist for its attribute.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
            // Outside a grid none of these commands apply, and yield break ends the sequence
            // empty.
            if (!this.IsInsideParentType<BaseGridNode>())
            {
                yield break;
            }

            // The order command is offered only when the column-title ordering check returns
            // false.
            if (!ShouldGenerateOrderOnColumnTitle())
            {
                yield return new AddOrderFromAttributeCommand();
            }

            if (!DetailedSectionFilterExistsForAttribute())
            {
                yield return new AddFilterFromAttributeCommand();
            }

            if (!ColumnFilterExistsForAttribute())
            {
                yield return new AddColumnFilterFromAttributeCommand();
            }
        }


        // The second argument of each FormVariable must match a logical name from a VariableDef
        // attribute, because the generated variable name comes from that attribute's template.
        IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
            // The grid key variable is based on the node's attribute, so it takes that attribute's
            // definition instead of setting its type by hand.
            if (SelectedKey && NeedShowGridKey)
            {
                Jalnora.Genexus.Common.Variable gridKeyVariable = new Jalnora.Genexus.Common.Variable(varParts);
                gridKeyVariable.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(gridKeyVariable, "GridKey");
            }

            // A hidden node never gets an IsVisible variable, even if NeedsIsVisibleVariable
            // returns true.
            if (Visible && NeedsIsVisibleVariable())
            {
                Jalnora.Genexus.Common.Variable isVisibleVariable = new Jalnora.Genexus.Common.Variable(varParts);
                // The visibility flag is a plain Boolean with an empty description, not tied to
                // any attribute.
                isVisibleVariable.Type = eDBType.Boolean;
                isVisibleVariable.Description = string.Empty;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // Variables before this point do not need a grid. If there is no parent grid,
            // enumeration stops here, and any variables already yielded remain in the sequence.
            BaseGridNode baseGrid = GetParent<BaseGridNode>();
            if (baseGrid == null)
                yield break;

            // The grid decides whether this column takes part in the selection summary, so the
            // check is delegated to it with the node itself as the argument.
            if (baseGrid.HasSelectionSummary(this))
            {
                Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectionSummaryVariable.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }

            // Any aggregation mode other than DoNotIncludeAggregation needs a numeric variable to
            // hold the aggregated value.
            if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.DoNotIncludeAggregation)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Variable aggregationVariable = new Jalnora.Genexus.Common.Variable(varParts);
                aggregationVariable.Type = eDBType.NUMERIC;
                // Decimals and sign are copied from the attribute so the aggregate keeps the same
                // scale and sign handling as the column values.
                aggregationVariable.Decimals = attribute.Decimals;
                aggregationVariable.Signed = attribute.Signed;
                // When the attribute has a super type, the picture comes from the super type and
                // not from the attribute itself.
                if (attribute.SuperType == null)
                    aggregationVariable.Picture = attribute.Picture;
                else
                    aggregationVariable.Picture = attribute.SuperType.Picture;
                // The length is the model's MAX_NUMERIC_LEN property, not the attribute's own
                // length, so it is as wide as the model allows for a numeric value.
                int precision = ((PropertiesObject)KBObject.Model.GetPropertiesObject()).GetPropertyValue<int>("MAX_NUMERIC_LEN");
                aggregationVariable.Length = precision;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(aggregationVariable, "AggregationVariable");
            }
		}
	}
}
