/*
 * Builds the form-designer variables that a grid node contributes, as a lazily produced sequence.
 * It first passes through the variables the node itself declares. It then adds a text variable for
 * the selected order when an order-by user control is to be generated, plus two order-collection
 * variables when that control is generated under the Bootstrap web form generator. Next come the
 * caller variables of each export generator marked for generation, and last a Boolean for freezing
 * column titles when that UI is included. Each added variable is created against the given
 * variables part and gets a default description before its type is set.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The definition names embed the {InternalName} placeholder, while the first argument is the
    // key that code refers to, as GetFormDesignerVariables does with SelectedOrderBy, GridOrders,
    // GridOrder and FreezeColumnTitles; OrderByUC and ExtendedGridUC both map to the same
    // ExtendedGridUC_{InternalName} control name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
    typeof(Icons), InternalNameVisible = true,
    InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

    #region Methods declaration

    //Events
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]

    //Subroutines
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]

     //Variables
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]

    //Controls-Forms
    [ControlDef("ExportToCsvControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]

    #endregion
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // As an iterator, nothing here runs until the result is enumerated, and every enumeration
        // creates new Variable objects again; the order of the yielded variables follows the order
        // of the blocks below.
        public IEnumerable<FormVariable> GetFormDesignerVariables(VariablesPart varPart)
        {
            // Variables declared by the node come first, unchanged, before any conditional extras.
            foreach (FormVariable definedVariable in GetDefinedFormVariables(varPart))
                yield return definedVariable;

            // The same ShouldGenerateOrderByUserControl check also guards the Bootstrap block, so
            // GridOrders and GridOrder are never yielded without SelectedOrderBy.
            if (this.ShouldGenerateOrderByUserControl())
            {
                #region Fixed Variable

                Variable var = Variables.SetDefaultDescription(new Variable(varPart));
                // Only the type is set to VARCHAR; no length is given here.
                var.Type = eDBType.VARCHAR;
                // The key must match the SelectedOrderBy VariableDef declared on the class.
                FormVariable frmVarFixed = new FormVariable(var, "SelectedOrderBy");

                #endregion

                yield return frmVarFixed;
            }

            // Under any other web form generator only SelectedOrderBy is added for ordering.
            if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.Bootstrap && this.ShouldGenerateOrderByUserControl())
            {
                Variable var = Variables.SetDefaultDescription(new Variable(varPart));
                // The type is resolved by name from the form designer part's model rather than set
                // as a base type.
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", var);

                var controlGridOrders = new FormVariable(var, "GridOrders");
                yield return controlGridOrders;

                Variable gridOrder = Variables.SetDefaultDescription(new Variable(varPart));
                // GridOrder takes the item type of the K2BGridOrders collection, so it can hold a
                // single entry of GridOrders.
                DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
                yield return new FormVariable(gridOrder, "GridOrder");
            }

            #region Variables from children nodes

            // Generators whose ShouldBeGenerated is false contribute nothing, even if they define
            // caller variables.
            foreach (ImportExportGenerator exportGenerator in this.ExportGenerators.List)
            {
                if (exportGenerator.ShouldBeGenerated)
                {
                    // The Boolean in each tuple is passed through as the third FormVariable
                    // argument, and the variable is keyed by varDef.NameNoAmp.
                    foreach ((VariableDefinition varDef, bool generateVariable) in exportGenerator.CallerObjectVariables)
                    {
                        Variable variable = Variables.SetDefaultDescription(new Variable(varPart));
                        // The fresh variable gets its default description first and is then filled
                        // from the definition.
                        varDef.ToVariable(variable);
                        yield return new FormVariable(variable, varDef.NameNoAmp, generateVariable);
                    }
                }
            }

            #endregion

            // The flag only adds the FreezeColumnTitles variable; without it no Boolean is yielded
            // for frozen titles.
            if (this.IncludeFreezeColumnTitlesUI)
            {
                Variable frozen = Variables.SetDefaultDescription(new Variable(varPart));
                // A Boolean type is enough because the variable only has to hold whether column
                // titles are frozen.
                frozen.Type = eDBType.Boolean;
                FormVariable frf = new FormVariable(frozen, "FreezeColumnTitles");

                yield return frf;
            }
        }
    }
}
