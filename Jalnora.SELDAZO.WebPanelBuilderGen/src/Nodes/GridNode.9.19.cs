/*
 * Builds the set of form variables a grid node contributes to its generated object, each paired
 * with a key that the class-level VariableDef attributes resolve to a name suffixed with the
 * node's InternalName. GetVariables is a lazy iterator. It first passes through the variables from
 * GetGridVariables, then adds order-by variables, then variables requested by enabled export
 * generators, then a freeze-titles flag. Every extra variable is created against the same
 * VariablesPart and given a default description before its type is set.
 */
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Context;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parser;
using LanviRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a key with a name template where {InternalName} is replaced per node,
    // so two grids in one object get distinct names. The keys passed to FormVariable below, such
    // as "SelectedOrderBy", "GridOrders", "GridOrder" and "FreezeColumnTitles", match VariableDef
    // keys here.
    [MethodDef("SwitchToGridView", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Outside, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Luw, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Luw, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Luw, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Luw, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(INamedNode.InternalName), ManagesChildrenSet = true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Deferred execution means nothing is built until the caller enumerates. Each enumeration
        // creates new Variable instances, so enumerating twice yields distinct objects for the
        // same keys.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Grid variables always come first and are re-yielded unchanged, ahead of any optional
            // variables.
            foreach (FormVariable formVariable in GetGridVariables(varPart))
            {
                yield return formVariable;
            }

            // SelectedOrderBy is a VARCHAR variable. It is produced whenever the order-by user
            // control is generated, whatever the web form generator.
            if (ShouldGenerateOrderByUserControl())
            {
                Jalnora.Genexus.Common.Variable Variable_SelectedOrderBy = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                Variable_SelectedOrderBy.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
                yield return new FormVariable(Variable_SelectedOrderBy, "SelectedOrderBy");
            }

            // ShouldGenerateOrderByUserControl is evaluated again here, so GridOrders and
            // GridOrder only appear alongside SelectedOrderBy, and only for the Responsive
            // generator. For a non-responsive form with order-by enabled, just SelectedOrderBy is
            // yielded.
            if (RootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive && ShouldGenerateOrderByUserControl())
            {
                Jalnora.Genexus.Common.Variable Variable_Order = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                // Type comes from an SDT looked up by name in the KB model. The collection uses
                // "K2BGridOrders" and the single item below uses its "K2BGridOrdersItem" member,
                // so the two variables hold a list and one element of it.
                Variables.SetSdtType(KBObject.Model, "K2BGridOrders", Variable_Order);
                yield return new FormVariable(Variable_Order, "GridOrders");

                Jalnora.Genexus.Common.Variable Variable_OrderStruct = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                Variables.SetSdtType(KBObject.Model, "K2BGridOrders.K2BGridOrdersItem", Variable_OrderStruct);
                yield return new FormVariable(Variable_OrderStruct, "GridOrder");
            }

            // Disabled generators are skipped entirely. An enabled generator with an empty
            // CallerObjectVariables list contributes nothing.
            foreach (ImportExportGenerator item in ExportGenerators.List)
            {
                if (item.IsEnabled)
                {
                    // Each tuple gives a definition, which supplies both the variable's shape and
                    // its key, plus a flag that is passed through unchanged as FormVariable's
                    // third argument.
                    foreach ((VariableDefinition definition, bool value) in item.CallerObjectVariables)
                    {
                        Jalnora.Genexus.Common.Variable variable = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                        // The definition is applied after the default description is set, so
                        // whatever it assigns takes precedence over the defaults.
                        definition.ApplyTo(variable);
                        yield return new FormVariable(variable, definition.Name, value);
                    }
                }
            }

            // The Boolean FreezeColumnTitles variable is emitted last and only when the node's
            // FreezeColumnTitles property is true.
            if (FreezeColumnTitles)
            {
                Jalnora.Genexus.Common.Variable Variable_FreezeColumnTitles = Variables.SetDefaultDescription(new Jalnora.Genexus.Common.Variable(varPart));
                Variable_FreezeColumnTitles.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(Variable_FreezeColumnTitles, "FreezeColumnTitles");
            }
        }

    }
}
