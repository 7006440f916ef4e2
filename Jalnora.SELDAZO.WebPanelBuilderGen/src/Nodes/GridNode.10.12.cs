/*
 * Part of the grid node that sets which controls, events, subroutines and variables a grid
 * generates, and adds two members. The class attributes pair each logical key with a name template
 * built on {InternalName}. The column enumerator yields the grid's customizable columns: when
 * runtime column selection is enabled it filters the columns child against the selected sets, and
 * otherwise it yields the defaults. The variables-definition method reads the form's variable text
 * and passes it through one InsertVariable call per enabled feature. Each call takes the previous
 * call's result, and one SetCodePartVariables call at the end saves the final text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonValidationHelpers;
using Jalnora.SELDAZO.Common.Generation;
using Jalnora.SELDAZO.Common.HelpersGeneration;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generation;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{   
    // Each template holds {InternalName}, so two grids on one form get different generated names
    // for the same key. The keys ExtendedGridUC and OrderByUC use the same template,
    // ExtendedGridUC_{InternalName}, so both resolve to the same control name.
    [ControlDefAttribute("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = ("InternalName"), ManagesChildrenSet = true)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDefAttribute("ImportFromCsv", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDefAttribute("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Control, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
        
        // This is an iterator, so nothing runs until the caller enumerates it. When runtime
        // selection is enabled but ShouldGenerateRuntimeColumnSelection returns false, it yields
        // an empty sequence and does not fall back to the defaults.
        private IEnumerable<ICustomizableColumn> GetAllCustomizableColumns()
        {
            if (this.GetAllowRuntimeColumnSelectionValue())
            {
                IEnumerable<AttributeNode> runtimeSelectedAttributes;
                IEnumerable<VariableNode> runtimeSelectedVariables;
                IEnumerable<SDTVariableNode> runtimeSelectedSdtVariables;
                // The three out sets are read only inside this branch, after the call has returned
                // true.
                if (this.ShouldGenerateRuntimeColumnSelection(out runtimeSelectedAttributes, out runtimeSelectedVariables, out runtimeSelectedSdtVariables))
                {
                    foreach (var customizableColumn in this.GetChildByType<GridColumnsNode>().Children)
                    {
                        // && binds tighter than ||, so each line is a type test paired with a
                        // membership test in the set for that type. A column is yielded once, in
                        // its order among the columns children, if any pair matches. Children of
                        // other node types are skipped.
                        if ((customizableColumn is AttributeNode) && runtimeSelectedAttributes.Contains(customizableColumn as AttributeNode) ||
                            (customizableColumn is SDTVariableNode) && runtimeSelectedSdtVariables.Contains(customizableColumn as SDTVariableNode) ||
                            (customizableColumn is VariableNode) && runtimeSelectedVariables.Contains(customizableColumn as VariableNode))
                            yield return customizableColumn as ICustomizableColumn;
                    }
                }
            }
            else
            {
                // When runtime selection is off, the default customizable columns are passed
                // through unchanged.
                foreach (var variable in this.GetDefaultCustomizableColumns())
                {
                    yield return variable;
                }
            }
        }

        // This is an explicit interface implementation, so it can be called only through
        // IVariablesDefinitionGenerator. Each block adds a declaration only when its feature flag
        // is on. Its FormVariable is inserted into the running text, and the updated text replaces
        // codePartVariables.
        void IVariablesDefinitionGenerator.GenerateVariablesDefinition()
        {
            // This snapshot is the base for every insertion below. Nothing reaches the form part
            // until the final SetCodePartVariables call.
            string codePartVariables = this.FormDesignerPart.GetCodePartVariables(false);
            if (this.IncludeFreezeColumnTitlesUI)
            {
                // The name comes from the configured freeze value wrapped in a
                // BooleanVariableDefinition and prefixed with '&'. The type argument is an empty
                // string.
                FormVariable frozenColumnVariable = new FormVariable("&" + new BooleanVariableDefinition(this.FreezeColumnTitlesVariable.Value).Name, string.Empty);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, frozenColumnVariable);
            }
            VariableDefinition variableDefinition;
            // Because && short-circuits, the order-by text is parsed only when ordering is
            // allowed. If it does not parse, no variable is added. The same variableDefinition
            // local is reused and overwritten by the dynamic-order check below.
            if (this.GetAllowOrderByValue() && this.OrderbyVariable.TryParse(out variableDefinition))
            {
                FormVariable orderByVariable = new FormVariable("&" + variableDefinition.NameNoAmp, String.Empty);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, orderByVariable);
            }

            if (this.GetAllowDynamicOrderValue() && this.DynamicOrderVariable.TryParse(out variableDefinition))
            {
                FormVariable dynamicOrderVariable = new FormVariable("&" + variableDefinition.NameNoAmp, String.Empty);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, dynamicOrderVariable);
            }

            // Either export flag enters this block. If only the grid actions export flag is set,
            // hasStaticFilter is false, so the else branch runs.
            if (this.GetS_GridExportsColumnSelectionValue() || this.GetGX_GridActionsExportValue())
            {
                // All three conditions must hold: exports with column selection, a CSV export
                // control, and a filter value that IsDynamicValue reports as dynamic.
                var hasStaticFilter = this.GetS_GridExportsColumnSelectionValue() &&
                                      this.ShouldGenerateExportToCsvControl() &&
                                      this.GetExportToCsvFilterValue().IsDynamicValue();

                if (hasStaticFilter)
                {
                    // The filter value is resolved from its internal-name form before it is used
                    // as a variable name for the lookup and the declaration.
                    var exportToCsvFilter = this.GetExportToCsvFilterValue();
                    exportToCsvFilter = exportToCsvFilter.ResolveInternalName();
                    // The ?? chain sets the lookup order: function parameters first, then local
                    // and global variables, then all variables. The first name match wins, so a
                    // parameter hides a same-named local.
                    var location =
                        this.AllFunctionParameterVariables.FirstOrDefault(p => p.Name == exportToCsvFilter) ??
                        this.GetAllLocalAndGlobalVariables(false).FirstOrDefault(p => p.Name == exportToCsvFilter) ??
                        this.AllVariables.FirstOrDefault(p => p.Name == exportToCsvFilter);
                    // If no variable matches, nothing is declared for the filter, and
                    // &S_MainFilterSelected is not added either.
                    if (location != null)
                    {
                        // The temporary Variable is used only as a target for DataType.ParseInto,
                        // which checks that the found variable's type name parses in its model.
                        var variable = new Variable(((KBObjectPart)location.Parent).Model);
                        if (DataType.ParseInto(variable.Model, location.AttTypeName, variable))
                        {
                            // The declaration uses the resolved name with '&' and the found
                            // variable's type name.
                            FormVariable filterVariable = new FormVariable("&" + exportToCsvFilter, location.AttTypeName);
                            codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, filterVariable);
                        }
                    }
                }
                else
                {
                    // Fallback used when there is no dynamic CSV filter: a fixed 255-character
                    // varchar filter variable.
                    FormVariable filterVariable = new FormVariable("&S_MainFilterSelected", "varchar(255)");
                    codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, filterVariable);
                }
            }

            // Column customization needs the order, metadata and selected-order variables declared
            // here, and the export variables inside when CSV export applies.
            if (this.ShouldGenerateColumnCustomization())
            {
                // Both the generate-CSV flag and at least one import/export generator whose
                // ShouldBeGenerated is true are required before the error-message and file-name
                // variables are added.
                if (this.GetGenerateExportToCsvValue() && this.ImportExportGenerators
                    .Where(o => o.ShouldBeGenerated).Any(impGenarator => impGenarator.ShouldBeGenerated))
                {
                    // The error-message and file-name variables both use varchar(2048) and take
                    // their names from the VariableName of their generated-variable definitions.
                    FormVariable errorMessage = new FormVariable("&" + this.ErrorMesasge.VariableName, "varchar(2048)");
                    codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, errorMessage);

                    FormVariable fileName = new FormVariable("&" + this.ExcelFileName.VariableName, "varchar(2048)");
                    codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, fileName);
                }

                // The collection variable uses the type CollOrder, and the single variable below
                // uses Order.
                FormVariable gridOrders = new FormVariable("&" + this.GridOrdersVariable.Value, "CollOrder");
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridOrders);

                FormVariable gridOrder = new FormVariable("&" + this.GridOrderVariable.Value, "Order");
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridOrder);

                // The four metadata variables are declared with a full type name, its
                // assembly-qualified name from RuntimeTypeAssemblyHelper, and
                // FormVariableUsage.Declare.
                FormVariable gridMetadata = new FormVariable("&" + this.GridMetadataVariable.Value, "GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeMetadata", RuntimeTypeAssemblyHelper.GetAssemblyQualifiedName("GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeMetadata"), FormVariableUsage.Declare);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridMetadata);

                FormVariable gridColumnMetadata = new FormVariable("&" + this.GridMetadataColumnVariable.Value, "GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeColumnMetadata", RuntimeTypeAssemblyHelper.GetAssemblyQualifiedName("GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeColumnMetadata"), FormVariableUsage.Declare);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridColumnMetadata);

                FormVariable gridColumnMetadataGroup = new FormVariable("&" + this.GridMetadataColumnGroupVariable.Value, "GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeColumnGroupMetadata", RuntimeTypeAssemblyHelper.GetAssemblyQualifiedName("GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeColumnGroupMetadata"), FormVariableUsage.Declare);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridColumnMetadataGroup);

                FormVariable gridActionMetadata = new FormVariable("&" + this.GridMetadataActionGroupVariable.Value, "GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeActionGroupMetadata", RuntimeTypeAssemblyHelper.GetAssemblyQualifiedName("GeneXus.K2B.Framework.DataProvider.ExtendedGridRuntimeActionGroupMetadata"), FormVariableUsage.Declare);
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, gridActionMetadata);

                // The selected-order index is an Int16 whose last argument sets its initial value
                // to "0".
                FormVariable selectedColumnOrder = new FormVariable("&" + this.SelectedOrderVariable.Value, "Int16", RuntimeTypeAssemblyHelper.GetAssemblyQualifiedName("System.Int16"), FormVariableUsage.Declare, "0");
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, selectedColumnOrder);

                // The selected column order uses the same CollOrder type as the grid orders
                // collection.
                FormVariable columnOrder = new FormVariable("&" + this.SelectedColumnOrderVariable.Value, "CollOrder");
                codePartVariables = FormVariableCodeCompletionHelper.InsertVariable(codePartVariables, columnOrder);
            }

            // The text is saved only here. If any step above throws, none of the insertions are
            // saved.
            this.FormDesignerPart.SetCodePartVariables(codePartVariables);
        }
	}
}
