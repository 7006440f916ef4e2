/*
 * Supplies an attribute node in the web panel designer with two things: the add-order and
 * add-filter commands it offers inside a grid, and the form variables generated for it. Both
 * members are lazy iterators, so every condition is evaluated only while the caller enumerates.
 * Each generated variable is yielded with a key string that matches one of the VariableDef
 * declarations on the class. The selection-summary and aggregation variables depend on a parent
 * BaseGridNode and are skipped when none exists.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef declarations name the generated controls and variables
	// through patterns containing {InternalName}. The first argument of each VariableDef, such as
	// "GridKey" or "AggregationVariable", is the exact key GetVariablesGenerated passes to
	// FormVariable, so renaming one requires renaming the other.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef ("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef ("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
	[ControlDef ("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[ControlDef ("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[ControlDef ("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef ("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef ("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef ("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	[VariableDef ("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[VariableDef ("AggregationVariable", VariableVisibilityType_Enum.Generated, "Aggregation_{InternalName}", true)]
	[VariableDef ("GridKey", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]
	[VariableDef ("IsVisibleVariable", VariableVisibilityType_Enum.Generated, "IsVisible_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // Offers each add command only when the matching order, detailed-section filter or column
        // filter does not already exist for this attribute, so the same element is not offered
        // twice.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // An attribute that is not inside any grid gets an empty sequence; none of the three
            // checks below is evaluated.
            if (!IsInsideParentType<BaseGridNode>())
            {
                yield break;
            }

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

		// Variables come out in a fixed order: GridKey, IsVisibleVariable, RowSelectionVariable,
		// then the grid-dependent SelectionSummaryVariable and AggregationVariable.
		public IEnumerable<FormVariable> GetVariablesGenerated(UDMWriter varParts)
        {
            // The grid key needs both flags; a selected key whose grid key is not shown produces
            // no variable.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable gridKey = new Variable(varParts);
                // Typing the variable after the model's attribute gives it the same data type as
                // the column it identifies.
                gridKey.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKey, "GridKey");
            }

            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Variable isVisibleVar = new Variable(varParts);
                // Only a true/false visibility flag is stored, so the variable is a plain boolean
                // rather than being based on the attribute.
                isVisibleVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(isVisibleVar, "IsVisibleVariable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVar = new Variable(varParts);
                rowSelectionVar.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
            }

            // Without a parent grid, enumeration ends here, after at most three variables.
            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
            if (parentGrid == null)
            {
                yield break;
            }

            // The summary variable exists only when the parent grid lists this item in its
            // selection summary.
            if (parentGrid.ContainsGridItemInSummary(this))
            {
                Variable selectionSummaryVar = new Variable(varParts);
                selectionSummaryVar.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
            }

            // Any effective aggregation other than None produces the numeric aggregation variable.
            if(this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable aggregationVar = new Variable(varParts);
                aggregationVar.Type = eDBType.NUMERIC;
                // Copying the decimals and sign keeps aggregated values in the attribute's numeric
                // format.
                aggregationVar.Decimals = attribute.Decimals;
                aggregationVar.Signed = attribute.Signed;
                // The thousand separator comes from the attribute's domain when it is based on
                // one, and otherwise from the attribute itself.
                if(attribute.DomainBasedOn == null)
                {
                    ATT.SetThousandSeparator(aggregationVar, ATT.GetThousandSeparator(attribute));
                }
                else
                {
                    ATT.SetThousandSeparator(aggregationVar, ATT.GetThousandSeparator(attribute.DomainBasedOn));
                }
                // The length is the KB's maximum numeric length rather than the attribute's own
                // length, so aggregated results have room to grow. For example, with a five-digit
                // attribute, 60000 + 50000 = 110000 already needs six digits.
                aggregationVar.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
                
                yield return new FormVariable(aggregationVar, "AggregationVariable");
            }
        }
    }
}
