/*
 * Generates the source text for two grid routines that let the end user choose which grid columns
 * are shown at runtime. Both methods produce text only when GetAllowRuntimeColumnSelectionValue is
 * true, and both gather the same hideable attributes, variables and SDT variables through
 * GetHideableColumns. The column-list routine fills a collection with one entry per hideable
 * column. The hide/show routine runs that list routine, loads the stored column choices, makes
 * every hideable control visible, saves the list and then hides each column whose entry is not
 * shown. Both routines must build identical AttributeName keys, or the Case branches will never
 * match the list entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridProperties.XmlDataSource;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tokenizer;
using Jalnora.SELDAZO.WebPanelBuilderGen.XML;
using Artech.Udm.Framework;
using static Jalnora.SELDAZO.Common.CodeParseHelper.CodeGenHelper;
using static Jalnora.SELDAZO.Common.CodeParseHelper.NamingConventionHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef declares a generated member under a key (its
    // first argument) with a name pattern holding an {InternalName} placeholder; the keys
    // "GridColumn", "GridColumns" and "LoadAvailableColumns" are the ones looked up by name
    // further down.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Subform, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Emits the body of the routine registered under the key "LoadAvailableColumns";
        // GenerateHideShowColumnsMethod calls it by that key. It rebuilds the columns collection
        // from scratch, then appends one item per hideable column in a fixed order: attributes,
        // then variables, then SDT variables. Unlike the hide/show method it does not check for an
        // empty column set, so with no hideable columns it still emits the single collection reset
        // line.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            if (GetAllowRuntimeColumnSelectionValue())
            {
                StringBuilder sb = new StringBuilder();

                IEnumerable<AttributeNode> hideableAttributes;
                IEnumerable<VariableNode> hideableVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;
                GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);

                // Variable names are resolved on the parent form rather than on the grid, so both
                // generator methods refer to the same form-level GridColumn and GridColumns
                // variables.
                WebFormNode form = Parent as WebFormNode;
                string gridColumn = form.GetVariableName("GridColumn");
                string gridColumns = form.GetVariableName("GridColumns");

                // The collection is reset first so that repeated runs of the routine do not append
                // duplicate entries.
                sb.AppendLine($"&{gridColumns} = new()");

                foreach (AttributeNode attribute in hideableAttributes)
                {
                    sb.AppendLine($"&{gridColumn} = new()");
                    // Attribute keys use the bare name; if GetAttributeName gives X, the key is
                    // "X". This must match the Case branch built for attributes in
                    // GenerateHideShowColumnsMethod.
                    sb.AppendLine($"&{gridColumn}.AttributeName = !\"{GetAttributeName(attribute)}\"");
                    sb.AppendLine($"&{gridColumn}.ColumnTitle = {GetTitle(attribute)}");
                    sb.AppendLine($"&{gridColumn}.ShowAttribute = {GetIsVisible(attribute)}");
                    sb.AppendLine($"&{gridColumns}.Add(&{gridColumn})");
                }

                foreach (VariableNode variable in hideableVariables)
                {
                    sb.AppendLine($"&{gridColumn} = new()");
                    // Variable keys get an "&" prefix, giving "&X" for a variable named X, so a
                    // variable and an attribute with the same name still produce different keys.
                    sb.AppendLine($"&{gridColumn}.AttributeName = !\"&{GetAttributeName(variable)}\"");
                    sb.AppendLine($"&{gridColumn}.ColumnTitle = {GetTitle(variable)}");
                    sb.AppendLine($"&{gridColumn}.ShowAttribute = {GetIsVisible(variable)}");
                    sb.AppendLine($"&{gridColumns}.Add(&{gridColumn})");
                }

                foreach (SDTVariableNode sdt in hideableSDTVariables)
                {
                    sb.AppendLine($"&{gridColumn} = new()");
                    // SDT keys get an "SDT:" prefix, giving "SDT:X", which keeps them distinct
                    // from attribute and variable keys with the same name.
                    sb.AppendLine($"&{gridColumn}.AttributeName = !\"SDT:{GetAttributeName(sdt)}\"");
                    sb.AppendLine($"&{gridColumn}.ColumnTitle = {GetTitle(sdt)}");
                    sb.AppendLine($"&{gridColumn}.ShowAttribute = {GetIsVisible(sdt)}");
                    sb.AppendLine($"&{gridColumns}.Add(&{gridColumn})");
                }

                return sb.ToString();
            }
            // With runtime column selection off, null is returned instead of an empty string.
            return null;
        }

        // Emits the "HideShowColumns" routine. It returns null when runtime selection is off or
        // when no hideable column exists. Otherwise the generated code fills the list, loads the
        // stored choices into it, shows every hideable control, saves the list and then hides each
        // column whose entry has ShowAttribute false.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue())
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableAttributes;
                IEnumerable<VariableNode> hideableVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;
                GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
                if (!hideableAttributes.IsEmpty<AttributeNode>() || !hideableVariables.IsEmpty<VariableNode>() ||
                    !hideableSDTVariables.IsEmpty<SDTVariableNode>())
                {
                    WebFormNode form = Parent as WebFormNode;
                    string gridColumn = form.GetVariableName("GridColumn");
                    string gridColumns = form.GetVariableName("GridColumns");

                    // The list must be built before the load call, because the load call receives
                    // the same collection variable.
                    sb.AppendLine($"Do {GetMethodReferenceName("LoadAvailableColumns")}");
                    // &Pgmname and the grid's internal name together identify which stored column
                    // set is loaded.
                    sb.AppendLine($"K2BLoadGridColumns.Call(&Pgmname,\"{GetInternalName()}\",&{gridColumns})");
                    sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                    // Case branches are gathered in a separate builder while the show-all lines go
                    // straight to the output, because the branches must be emitted later, inside
                    // the Do Case block inside the loop.
                    StringBuilder temp = new StringBuilder();

                    foreach (AttributeNode attribute in hideableAttributes)
                    {
                        sb.AppendLine($"{GetControlVariableName(attribute)}.Visible = true");
                        if (GenerateIsVisibleVariables())
                        {
                            sb.AppendLine($"&{attribute.GetVariableName("IsVisibleVariable")} = true");
                        }
                        temp.AppendLine($"Case &{gridColumn}.AttributeName =!\"{GetAttributeName(attribute)}\"");
                        temp.AppendLine($"{GetControlVariableName(attribute)}.Visible = False");
                        if (GenerateIsVisibleVariables())
                        {
                            temp.AppendLine($"&{attribute.GetVariableName("IsVisibleVariable")} = false");
                        }
                    }

                    foreach (VariableNode variable in hideableVariables)
                    {
                        // Variable controls are referenced with an "&" prefix, unlike attribute
                        // and SDT controls.
                        sb.AppendLine($"&{GetControlVariableName(variable)}.Visible = true");
                        if (GenerateIsVisibleVariables())
                        {
                            sb.AppendLine($"&{variable.GetVariableName("IsVisibleVariable")} = true");
                        }
                        temp.AppendLine($"Case &{gridColumn}.AttributeName =!\"&{GetAttributeName(variable)}\"");
                        temp.AppendLine($"&{GetControlVariableName(variable)}.Visible = False");
                        if (GenerateIsVisibleVariables())
                        {
                            temp.AppendLine($"&{variable.GetVariableName("IsVisibleVariable")} = false");
                        }
                    }

                    foreach (SDTVariableNode sdt in hideableSDTVariables)
                    {
                        sb.AppendLine($"{GetControlVariableName(sdt)}.Visible = true");
                        if (GenerateIsVisibleVariables())
                        {
                            // SDT columns use the "IsVisibleSDTVariable" key, whereas attributes
                            // and variables use "IsVisibleVariable".
                            sb.AppendLine($"&{sdt.GetVariableName("IsVisibleSDTVariable")} = true");
                        }
                        temp.AppendLine($"Case &{gridColumn}.AttributeName =!\"SDT:{GetAttributeName(sdt)}\"");
                        temp.AppendLine($"{GetControlVariableName(sdt)}.Visible = False");
                        if (GenerateIsVisibleVariables())
                        {
                            temp.AppendLine($"&{sdt.GetVariableName("IsVisibleSDTVariable")} = false");
                        }
                    }

                    // The collection is saved back before the hide loop runs.
                    sb.AppendLine($"K2BSaveGridColumns.Call(&Pgmname,\"{GetInternalName()}\",&{gridColumns}, false)");

                    // Only entries with ShowAttribute false reach the Case block. Each such entry
                    // hides the one control whose key matches, and keys with no matching branch
                    // fall through without effect.
                    sb.AppendLine($"For &{gridColumn} in &{gridColumns}");
                    sb.AppendLine($"If &{gridColumn}.ShowAttribute = False");
                    sb.AppendLine("Do Case");
                    sb.AppendLine(temp.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                    return sb.ToString();
                }
            }
            return null;
        }
    }
}
