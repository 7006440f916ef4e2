/*
 * Describes an attribute node in the designer. The class-level attributes register its named
 * controls, variables and icons. The variables method yields the form variables this node needs,
 * depending on its own flags and on the parent grid it sits in. The commands property offers order
 * and filter commands inside a grid, one for each kind the attribute does not already have.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PluginImplementation;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control and variable template embeds the {InternalName} placeholder, so every attribute
    // node is given its own set of control and variable names. The keys such as "GridKey" or
    // "AggregationVariable" are the same strings the variables method passes to FormVariable.
    [NodeDefinition("Attribute",
            false,
            "LanviRa.Resources.Icons, Attribute",
            typeof(Icons),
            InternalNameVisible = true,
            InternalNameReadonly = true,
            CaptionProperties = "Attribute",
            ImageProperties = "ElementRelativePosition: Visible:Required"
    ),

    ControlDef("Label", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "TextBlock_var_{InternalName}", true),

    ControlDef("RightText", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "{InternalName}_var_RightText", true),
    ControlDef("LeftText", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "{InternalName}_var_LeftText", true),
    ControlDef("RequiredTextBlock", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "TextBlock_var_Required_{InternalName}", true),
    ControlDef("GridSettingsContainer", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "{InternalName}_GridSettingsContainer", true),

    ControlDef("ContextHelpImage", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "{InternalName}_att_ContextHelpImage", true),

    ControlDef("ColumnsFilterSection", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "{InternalName}_ColumnsFilterSection", true),
    ControlDef("TableContainer", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "Table_Container_{InternalName}", true),
    ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Shared, ControlVisibilityType_Enum.WhenFormGenerationOnly, "RunTimeSelection_TextBlock_{InternalName}", true),

    VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.WhenWindowGenerationOnly, "IsVisible_{InternalName}", true),
    VariableDef("AggregationVariable", VariableVisibilityType_Enum.WhenWindowGenerationOnly, "Aggregation_{InternalName}", true),
    VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WhenWindowGenerationOnly, "SelectionSummary_{InternalName}", true),
    VariableDef("GridKey", VariableVisibilityType_Enum.WhenWindowGenerationOnly, "GridKey_{InternalName}", true),
    VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WhenWindowGenerationOnly, "S_{InternalName}", true),

    IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons)),
    IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region CSharp Generation

        // This is a lazy iterator, so nothing is created until the caller enumerates it. Each
        // yielded FormVariable pairs a new variable in varParts with one of the VariableDef keys
        // declared on the class. Variables come out in a fixed order: grid key, visibility, row
        // selection, selection summary, aggregation.
        IEnumerable<FormVariable> IVariablesGenerator.GetExtraWebFormVariables(VariablesPart varParts)
        {
            // The grid key variable is created only when both flags are set. It is based on the
            // node's attribute, so it takes that attribute's type.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable var = new Variable(varParts);
                var.AttributeBasedOn = Attribute.GetAttribute(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(var, "GridKey");
            }

            if (Visible && NeedsIsVisibleVariable())
            {
                // The visibility flag is a plain bit variable, not tied to any attribute, and has
                // an empty description.
                Variable isVisibleVar = new Variable(varParts);
                isVisibleVar.Type = eDBType.BIT;
                isVisibleVar.Description = string.Empty;
                yield return new FormVariable(isVisibleVar, "IsVisibleVariable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable varRuntime = new Variable(varParts);
                varRuntime.AttributeBasedOn = Attribute.GetAttribute(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(varRuntime, "RowSelectionVariable");
            }

            // Returning here stops only the summary and aggregation variables. The three earlier
            // variables have already been yielded by this point, so a node with no grid parent can
            // still produce those.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid == null)
                yield break;

            if (grid.ShowsSelectionSummary(this))
            {
                Variable summaryVar = new Variable(varParts);
                summaryVar.AttributeBasedOn = Attribute.GetAttribute(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
            }

            // The aggregation variable is numeric. It copies the attribute's decimals and sign,
            // and takes its picture from the attribute's domain when there is one, otherwise from
            // the attribute itself. Its length is not copied; it is set to the data type's
            // MAX_NUMERIC_LEN value, so the total is not limited to the attribute's own length.
            if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.No)
            {
                Jalnora.Genexus.Common.Objects.Attribute varAux = Attribute.GetAttribute(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable aggregationVar = new Variable(varParts);
                aggregationVar.Type = eDBType.NUMERIC;
                aggregationVar.Decimals = varAux.Decimals;
                aggregationVar.Signed = varAux.Signed;
                if (varAux.DomainBasedOn == null)
                    aggregationVar.Picture = varAux.Picture;
                else
                    aggregationVar.Picture = varAux.DomainBasedOn.Picture;
                // The data type comes from GetAttribute(), which is a different call from the
                // Attribute.GetAttribute(KBObject.Model) used for varAux above.
                aggregationVar.Length = ((PropertiesObject)GetAttribute().DataType.Instance).GetPropertyValue<int>("MAX_NUMERIC_LEN");

                yield return new FormVariable(aggregationVar, "AggregationVariable");
            }
        }

        #endregion

        #region Utils
        // Yields nothing unless the node has a BaseGridNode ancestor. Each of the three commands
        // is offered only when its order or filter is missing, so the result holds between zero
        // and three commands. For example, an attribute that already has a column filter but no
        // column-title order and no detailed-section filter yields the add-order and add-filter
        // commands.
        private IEnumerable<IBaseDesignerNodeCommand> _Commands
        {
            get
            {
                if (!this.IsInsideParentType<BaseGridNode>())
                    yield break;

                if (!ShouldGenerateOrderOnColumnTitle())
                    yield return new AddOrderFromAttributeCommand();

                if (!DetailedSectionFilterExistsForAttribute())
                    yield return new AddFilterFromAttributeCommand();

                if (!ColumnFilterExistsForAttribute())
                    yield return new AddColumnFilterFromAttributeCommand();
            }
        }

        #endregion
    }
}
