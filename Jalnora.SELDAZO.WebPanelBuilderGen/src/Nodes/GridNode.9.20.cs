/*
 * Declares part of a designer node for a grid, whose class attributes register hidden variables,
 * user controls, events and subroutines, each by a key and a name template carrying an
 * {InternalName} placeholder. The static string fields repeat some of those templates and, for
 * controls and methods, some of the keys used as the attributes' first argument.
 * GetFlattenedCustomizableColumns yields the grid's fixed customizable columns first. It then adds
 * runtime-selectable columns, whose candidates are found by ShouldGenerateRuntimeColumnSelection.
 * The out lists that method fills act as a membership filter over the children of the grid's
 * columns node. GetVariables passes the base class's form variables through unchanged.
 */
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every definition here pairs a key, such as "GridOrders", with a generated-name template such
    // as "GridOrders_{InternalName}". A single grid class can therefore be placed more than once
    // on a panel, because each instance's names differ by its InternalName. OrderByUC and
    // ExtendedGridUC share the template "ExtendedGridUC_{InternalName}", and the ORDER_BY_UC field
    // below holds that same string.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible=true, InternalNameDescription="Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Hidden, "FreezeColumnTitles_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Hidden, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Hidden, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Hidden, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Hidden, "GridMetadataColumnGroup_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Variable names
        //-----------------------------------------------------------------------------
        public static string GRID_ORDER_VAR = "GridOrder_{InternalName}";
        // These strings match the templates in the VariableDef attributes above, placeholder
        // included. If one of them changes, the corresponding attribute template has to change
        // with it, or code that builds names from the field and code that builds them from the
        // attribute will disagree.
        public static string GRID_ORDERS_VAR = "GridOrders_{InternalName}";
        public static string SELECTED_ORDER_BY_VAR = "SelectedOrderBy_{InternalName}";
        public static string GRID_METADATA_VARIABLE_NAME = "GridMetadata_{InternalName}";
        public static string GRID_METADATA_COLUMN_VARIABLE_NAME = "GridMetadataColumn_{InternalName}";
        public static string SELECTED_COLUMN_ORDER_VAR = "SelectedColumnOrder_{InternalName}";
        public static string GRID_METADATA_COLUMN_GROUP_VARIABLE_NAME = "GridMetadataColumnGroup_{InternalName}";
        // Its VariableDef key is spelled "ErrorMesasge", and that exact spelling is what must be
        // used to look the definition up by key.
        public static string ERROR_MESSAGE_VAR = "ExcelErr_{InternalName}";
        public static string FREEZE_COLUMN_TITLES_VAR = "FreezeColumnTitles_{InternalName}";
        public static string EXCEL_FILE_NAME_VAR = "ExcelFileName_{InternalName}";
        #endregion


        #region Control and method names
        //-----------------------------------------------------------------------------
        public static string FREEZE_COLUMN_TITLES_CONTROL_CONTAINER = "FreezeColumnTitlesContainer_{InternalName}";
        //-----------------------------------------------------------------------------
        public static string ORDER_BY_UC = "ExtendedGridUC_{InternalName}";
        //-----------------------------------------------------------------------------
        public static string EXPORT_TO_EXCEL_BTN_NAME = "Export_{InternalName}";
        //-----------------------------------------------------------------------------
        public static string COLUMN_FILTER_SECTIONS_CONTROL_NAME = "ColumnFilterSections_{InternalName}";
        //-----------------------------------------------------------------------------
        public static string EXPORT_TO_EXCEL_CONTROL_NAME = "ExportControl";
        //-----------------------------------------------------------------------------                
        public static string K2BCONTROL_EXPORT_TO_CSV_NAME = "ExportToCsvControl";
        //-----------------------------------------------------------------------------                
        public static string K2BCONTROL_EXPORT_TO_CSV_METHOD = "ExportToCsvEvent";
        //-----------------------------------------------------------------------------                
        public static string K2BCONTROL_IMPORT_FROM_CSV_NAME = "ImportFromCsvCtl";
        //-----------------------------------------------------------------------------                
        public static string K2BCONTROL_IMPORT_FROM_CSV_METHOD = "ImportFromCsv";
        //-----------------------------------------------------------------------------
        public static string SWITCH_TO_GRID_VIEW_METHOD_NAME = "SwitchToGridView";
        //-----------------------------------------------------------------------------
        public static string COLUMN_ORDER_CHANGED_METHOD_NAME = "ColumnOrderChanged";
        //-----------------------------------------------------------------------------
        public static string SELECT_COLUMNS = "SelectColumns";
        //-----------------------------------------------------------------------------
        public static string ORDER_BY_CLICK_METHOD_NAME = "OrderByUCClick";
        //-----------------------------------------------------------------------------
        public static string EXPORT_TO_EXCEL_METHOD_NAME = "ExportEvent";
        //-----------------------------------------------------------------------------
        public static string ONLINE_ACTIVATE_EVENT_METHOD_NAME = "OnLineActivateEvent";
        //-----------------------------------------------------------------------------
        public static string ONLINE_ACTIVATE_SUB_METHOD_NAME = "OnLineActivateSubroutine";
        //-----------------------------------------------------------------------------
        public static string APPLY_GRID_CONFIGURATION_METHOD_NAME = "ApplyGridConfiguration";
        #endregion

        // This is a lazy iterator, so nothing is evaluated until a caller enumerates it, and the
        // grid's state is read at enumeration time. The fixed columns always come first. The
        // runtime-selectable ones are appended only when both runtime column selection is allowed
        // and ShouldGenerateRuntimeColumnSelection reports at least one candidate column.
        public IEnumerable<ICustomizableColumn> GetFlattenedCustomizableColumns()
        {
            foreach (var column in this.GetFixedCustomizableColumns()) { yield return column; }

            // Because of && short-circuiting, ShouldGenerateRuntimeColumnSelection is called only
            // when selection is allowed, and the three out lists are used only inside this branch.
            // Inside the branch that method has returned true, so all three lists are non-null,
            // although some of them may be empty.
            if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out List<AttributeNode> attributes, out List<VariableNode> additionalRuntimeColumns, out List<SDTVariableNode> sdtColumns))
            {
                // The walk runs over the Children of the grid's GridColumnsNode rather than over
                // the candidate lists. The yielded order therefore follows the columns node, and
                // the lists only decide which children are included.
                IEnumerator<BaseDesignerNode> enm = this.GetChildByType<GridColumnsNode>().Children.GetEnumerator();
                // The enumerator is disposed in finally. That step also runs when a consumer stops
                // iterating early, because disposing this iterator executes its pending finally
                // blocks.
                try
                {
                    while (enm.MoveNext())
                    {
                        var currentNode = enm.Current;
                        // Each child is tested against one type at a time, and continue skips the
                        // remaining tests once it has been yielded. A child that is in none of the
                        // three lists, or is of another node type, produces nothing.
                        if (currentNode is AttributeNode && attributes.Contains(currentNode as AttributeNode))
                        {
                            yield return currentNode as AttributeNode;
                            continue;
                        }

                        if (currentNode is VariableNode && additionalRuntimeColumns.Contains(currentNode as VariableNode))
                        {
                            yield return currentNode as VariableNode;
                            continue;
                        }

                        if (currentNode is SDTVariableNode && sdtColumns.Contains(currentNode as SDTVariableNode))
                        {
                            yield return currentNode as SDTVariableNode;
                            continue;
                        }
                    }
                }
                finally { if (enm != null) enm.Dispose(); }
            }
            
        }

        // The method reports whether any attribute, variable or SDT variable anywhere under this
        // grid has its own AllowRuntimeColumnSelection customizable value set. At the same time it
        // splits those matches by node type into the three out lists.
        public bool ShouldGenerateRuntimeColumnSelection(out List<AttributeNode> attributes, out List<VariableNode> additionalRuntimeColumns, out List<SDTVariableNode> sdtColumns)
        {
            // The outs start as null so that every path assigns them. A false result can therefore
            // come back with null lists, and callers must check the return value before using
            // them.
            attributes = null;
            additionalRuntimeColumns = null;
            sdtColumns = null;
            if (this.GetAllowRuntimeColumnSelectionValue())
            {
                // Each descendant is wrapped in the column adapter for its type,
                // AttributeColumnNode, VariableColumnNode or SDTVariableColumnNode. The adapter is
                // what exposes the customizable value being tested. Descendants of any other type
                // never match.
                var rtColumns = this.GetAllDescendantsByPredicate(e => (e is AttributeNode && (new AttributeColumnNode(e as AttributeNode)).GetCustomizableValue(CustomizableProps.AllowRuntimeColumnSelection))
                    || (e is VariableNode && (new VariableColumnNode(e as VariableNode)).GetCustomizableValue(CustomizableProps.AllowRuntimeColumnSelection))
                    || (e is SDTVariableNode && (new SDTVariableColumnNode(e as SDTVariableNode)).GetCustomizableValue(CustomizableProps.AllowRuntimeColumnSelection)));

                // The lists are assigned inside the expression, and only after the null check
                // passes. If rtColumns is null, all three outs stay null and the result is false.
                // Otherwise the result is true when the combined count is non-zero. For example, 2
                // attributes, 0 variables and 1 SDT variable give 2 + 0 + 1 = 3, so the method
                // returns true with an empty variable list.
                return rtColumns != null && (attributes = rtColumns.OfType<AttributeNode>().ToList()).Count + (additionalRuntimeColumns = rtColumns.OfType<VariableNode>().ToList()).Count + (sdtColumns = rtColumns.OfType<SDTVariableNode>().ToList()).Count != 0;

            }
            // This is reached when the grid itself does not allow runtime column selection, and
            // then the per-column settings are never inspected.
            return false;
        }


        #region IVariablesDefinitionGenerator Members

        // It adds no variables of its own. Each variable comes from base.GetVariables in the same
        // order, and it is produced lazily as the caller enumerates.
        public IEnumerable<FormVariable> GetVariables()
        {
            foreach (var fvar in base.GetVariables()) { yield return fvar; }
        }
        #endregion
    }
}
