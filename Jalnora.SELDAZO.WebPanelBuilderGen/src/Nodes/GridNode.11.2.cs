/*
 * The partial GridNode class yields the form variables that a grid node adds to its web panel's
 * variables part. Its attributes declare, by key, the events, subroutines, variables and controls
 * the node owns, with name templates built around the {InternalName} placeholder.
 * GenerateFormVariables is a lazy iterator. It first passes on the grid's own variables, then adds
 * an order-by variable, order collections for the GeneXus generator, variables from each active
 * import/export generator and a freeze-titles flag, each behind its own check.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels.Generators.CBC;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels.Controls.Component;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels.Controls.Html;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels.Generators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The "SelectedOrderBy", "GridOrders", "GridOrder" and "FreezeColumnTitles" keys in the
    // VariableDef attributes below are the same strings passed as the second argument to
    // FormVariable in GenerateFormVariables, so the two places must be kept in step.
    [NodeDefinition("Grid", false, "Grid",
        CaptionProperties = @"InternalName:GridSDT:LevelGridSDT",
        ManagesChildrenSet = true,
        InternalNameVisible = true,
        InternalNameDescription = "Name")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, @"GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, @"GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, @"GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, @"GridMetadataColumn_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, @"FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, @"SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, @"SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, @"GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, @"GridOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, @"ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, @"ExcelErr_{InternalName}", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"K2BSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, @"FreezeColumnTitlesContainer_{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"'ImportFromCsv_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        #region "Generators 'GenerateFormVariables' methods"

        /// <summary>
        /// Because this is an iterator, nothing runs until the result is enumerated, and each
        /// enumeration creates fresh Variable objects on varPart. Variables come out in a fixed
        /// order: grid variables, order-by, order collections, export/import variables, freeze
        /// flag.
        /// </summary>
        public IEnumerable<FormVariable> GenerateFormVariables(VariablesPart varPart)
        {
            // The grid's base variables come first and pass through unchanged.
            foreach (FormVariable formVariable in GenerateGridFormVariables(varPart))
                yield return formVariable;

            // SelectedOrderBy is added only when the order-by user control is generated. Otherwise
            // none of the order-related variables appear.
            if (ShouldGenerateOrderByUserControl())
            {
                // Orderby
                Variable varSelectedOrderBy = Variables.SetDefaultDescription(new Variable(varPart));
                // A VARCHAR type lets the variable hold the chosen order as text.
                varSelectedOrderBy.Type = eDBType.VARCHAR;
                yield return new FormVariable(varSelectedOrderBy, "SelectedOrderBy");
            }

            // This needs RootNode to be a WebFormNode. With any other root, the "as" cast gives
            // null and reading WebFormGenerator throws. The second test repeats the order-by
            // check, so the order collections appear only alongside SelectedOrderBy. With a
            // generator other than GeneXus, only SelectedOrderBy is added.
            if ((RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus && ShouldGenerateOrderByUserControl())
            {
                // Grid
                Variable varGridOrders = Variables.SetDefaultDescription(new Variable(varPart));
                // GridOrders is typed as the K2BGridOrders collection SDT.
                Variables.SetSDTType(KBObject.Model, "K2BGridOrders", varGridOrders);
                yield return new FormVariable(varGridOrders, "GridOrders");

                // Grid item
                Variable varGridOrder = Variables.SetDefaultDescription(new Variable(varPart));
                // GridOrder gets the collection's item type, K2BGridOrders.K2BGridOrdersItem, so
                // it can hold one element of GridOrders.
                Variables.SetSDTType(KBObject.Model, "K2BGridOrders.K2BGridOrdersItem", varGridOrder);
                yield return new FormVariable(varGridOrder, "GridOrder");
            }

            // Each generator in ExportGenerators.List is checked on its own, so any mix of them
            // can add variables. A generator whose ShouldGenerate returns false adds nothing.
            foreach (ImportExportGenerator exporter in ExportGenerators.List)
            {
                if (exporter.ShouldGenerate())
                {
                    // Each entry of CallerObjectVariables is a tuple, and only its first item, the
                    // variable definition, is read here.
                    foreach (var item in exporter.CallerObjectVariables)
                    {
                        VariableDefinition definition = item.Item1;
                        Variable varExport = Variables.SetDefaultDescription(new Variable(varPart));
                        // The definition's settings are applied to a fresh default variable.
                        // Unlike the variables above, the FormVariable is built without a key.
                        definition.ApplyTo(varExport);
                        yield return new FormVariable(varExport);
                    }
                }
            }

            // The freeze-titles flag comes last and only when ShouldGenerateFreezeColumnTitles
            // allows it. It is typed BOOLEAN because it only records whether column titles are
            // frozen.
            if (ShouldGenerateFreezeColumnTitles())
            {
                Variable varFreezeColumnTitles = Variables.SetDefaultDescription(new Variable(varPart));
                varFreezeColumnTitles.Type = eDBType.BOOLEAN;
                yield return new FormVariable(varFreezeColumnTitles, "FreezeColumnTitles");
            }
        }

        #endregion
    }
}
