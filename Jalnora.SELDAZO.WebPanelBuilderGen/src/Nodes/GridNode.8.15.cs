/*
 * Describes, through class attributes, the controls, events, subroutines and variables that a grid
 * adds to a generated web panel. GetVariables then yields the form variables the panel needs,
 * lazily and in a fixed order. Grid metadata variables come first. Order-by variables follow when
 * the order-by user control is generated. Next come variables declared by each active export
 * generator, and last a boolean for frozen column titles. Every variable is built against the
 * caller's VariablesPart, and its FormVariable name matches a VariableDef entry above, such as
 * "SelectedOrderBy".
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Types;
	using System.Collections.Generic;

    // Each template string embeds {InternalName}, so two grids on one panel get distinct names,
    // for example ExtendedGridUC_Grid1 and ExtendedGridUC_Grid2. OrderByUC and ExtendedGridUC
    // declare the same template, ExtendedGridUC_{InternalName}, so the OrderByUCClick event binds
    // to a member of that shared control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"ExtendedGridUC_{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"Export_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"'Export_{InternalName}'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"ColumnFilterSections_{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"K2BSelectColumns{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, @"'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ToolboxCategory, @"'ToggleContentView_{InternalName}'", true)]

    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PublicProperty, @"GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PublicProperty, @"SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PublicProperty, @"GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PublicProperty, @"GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PublicProperty, @"GridMetadata_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicProperty, @"GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicProperty, @"GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicProperty, @"ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PublicProperty, @"FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicProperty, @"SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicProperty, @"ExcelFileName_{InternalName}", true)]

    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicProperty, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateProperty, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.PublicProperty, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicProperty, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicProperty, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControlInclude, ControlVisibilityType_Enum.PublicProperty, @"FreezeColumnTitlesContainer_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, Common.IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Parameterless construction is left entirely to BaseGridNode.
        public GridNode() : base() { }

        #region IVariablesGenerator Members

        // As an iterator, this runs no code until it is enumerated, and each new enumeration
        // builds new Variable objects. Callers that enumerate twice therefore get two separate
        // sets, and every condition below is evaluated again each time.
        public virtual IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            GridNode node = this;

            // Metadata variables are passed through unchanged and always come before the ones
            // built here.
            foreach (FormVariable formVariable in node.GetGridMetadataVariables(varPart))
            {
                yield return formVariable;
            }

            // SelectedOrderBy is a plain VARCHAR and does not depend on the web form generator.
            // Only the collection variables below are limited to RAD.
            if (node.ShouldGenerateOrderByUserControl())
            {
                // Each variable gets the default description first, and its type is set
                // afterwards.
                Variable variableOrderByBD = new Variable(varPart);
                LanviRa.Utils.Variables.SetDefaultDescription(variableOrderByBD);
                variableOrderByBD.Type = eDBType.VARCHAR;
                yield return new FormVariable(variableOrderByBD, "SelectedOrderBy");
            }

            // Both this generator check and the repeated order-by check must pass, so a non-RAD
            // panel gets SelectedOrderBy but neither GridOrders nor GridOrder.
            if (node.RootNode.WebFormGenerator == WebFormGenerators_Enum.RAD)
            {
                if (node.ShouldGenerateOrderByUserControl())
                {
                    Variable variaoableGridOrders = new Variable(varPart);
                    LanviRa.Utils.Variables.SetDefaultDescription(variaoableGridOrders);
                    // ParseInto resolves the named type against the form designer part's model and
                    // assigns it to the variable, so that type must be resolvable in that model.
                    DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridOrders", variaoableGridOrders);
                    yield return new FormVariable(variaoableGridOrders, "GridOrders");

                    Variable variableGridOrder = new Variable(varPart);
                    LanviRa.Utils.Variables.SetDefaultDescription(variableGridOrder);
                    // GridOrder is typed with the nested item type, while GridOrders is typed with
                    // its parent type.
                    DataType.ParseInto(node.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variableGridOrder);
                    yield return new FormVariable(variableGridOrder, "GridOrder");
                }
            }

            // Generators whose ShouldBeGenerated is false add nothing. One that is generated adds
            // one variable for each entry in CallerObjectVariables, in list order.
            foreach (ImportExportGenerator generator in node.ExportGenerators.List)
            {
                if (generator.ShouldBeGenerated)
                {
                    // The shared flag from each tuple is handed unchanged to the FormVariable
                    // constructor.
                    foreach ((LanviRa.Utils.VariableDefinition variableDefinition, bool shared) in generator.CallerObjectVariables)
                    {
                        Variable variable = new Variable(varPart);
                        LanviRa.Utils.Variables.SetDefaultDescription(variable);

                        // The definition's settings are applied after the default description is
                        // set. The variable is then named with NameNoAmp, not with any other form
                        // of the definition's name.
                        variableDefinition.ToVariable(variable);
                        yield return new FormVariable(variable, variableDefinition.NameNoAmp, shared);
                    }
                }
            }

            // This reads the setting from BaseGridNode and pairs it with the FreezeColumnTitles
            // VariableDef and the FreezeColumnTitlesContainer control declared on the class.
            if (base.FreezeColumnTitles)
            {
                Variable variablFreezeColumnTitles = new Variable(varPart);
                LanviRa.Utils.Variables.SetDefaultDescription(variablFreezeColumnTitles);
                // BOOLEAN is used here, in contrast to the VARCHAR given to SelectedOrderBy.
                variablFreezeColumnTitles.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variablFreezeColumnTitles, "FreezeColumnTitles");
            }
        }

        #endregion
    }
}
