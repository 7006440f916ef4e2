/*
 * Generates text blocks of grid-configuration code for one grid, each returned as a string or as
 * null when its feature does not apply. ApplyGridConfiguration emits the main sequence: run the
 * available-columns routine, call K2BLoadGridConfiguration, then run the freeze-titles routine,
 * copy the saved column order and run the show/hide-columns routine, each step guarded by its own
 * condition. GenerateLoadAvailableColumns fills the configuration's column list before that load
 * call, and ApplyFreezeColumnTitles reads the freeze flag from the configuration after it. All
 * three write to the same configuration variable, whose name comes from the target web form.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlsHandling;
using Jalnora.SELDAZO.ObjectDesigner.Generator.FormParts;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Messages;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.WebPanelBuilderGen.Extensions;
using LanviRa.WebPanelBuilderGen.Predicates;
using LanviRa.WebPanelBuilderGen.Generators;
using LanviRa.Utils;
using Artech.Core.UI.Framework.Services;
using Artech.Architecture.Common.Properties;
using LanviRa.WebPanelBuilderGen.Extensions.ObjectExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names of these controls, variables and events contain {InternalName}, so each grid gets
    // its own set; a grid named Orders, for example, gets Export_Orders and
    // ExtendedGridUC_Orders.OrderByChanged.
    [NodeDefinitionAttribute(@"Grid", false, @"LanviRa.Resources.Icons, " + @"Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = @"Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDefAttribute(@"ExportControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"Export_{InternalName}", false)]
    [VariableDefAttribute(@"FreezeColumnTitles", VariableVisibilityType_Enum.Controltab, @"FreezeColumnTitles_{InternalName}", true)]
    [VariableDefAttribute(@"GridMetadata", VariableVisibilityType_Enum.Controltab, @"GridMetadata_{InternalName}", true)]
    [VariableDefAttribute(@"ExcelFileName", VariableVisibilityType_Enum.Controltab, @"ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute(@"ErrorMesasge", VariableVisibilityType_Enum.Controltab, @"ExcelErr_{InternalName}", true)]
    [VariableDefAttribute(@"GridMetadataColumnGroup", VariableVisibilityType_Enum.Controltab, @"GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDefAttribute(@"SelectedOrderBy", VariableVisibilityType_Enum.Controltab, @"SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute(@"GridOrder", VariableVisibilityType_Enum.Controltab, @"GridOrder_{InternalName}", true)]
    [VariableDefAttribute(@"GridOrders", VariableVisibilityType_Enum.Controltab, @"GridOrders_{InternalName}", true)]
    [VariableDefAttribute(@"SelectedColumnOrder", VariableVisibilityType_Enum.Controltab, @"SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute(@"GridMetadataColumn", VariableVisibilityType_Enum.Controltab, @"GridMetadataColumn_{InternalName}", true)]
    [VariableDefAttribute(@"GridMetadataActionGroup", VariableVisibilityType_Enum.Controltab, @"GridMetadataActionGroup_{InternalName}", true)]
    [MethodDefAttribute(@"ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"'Export_{InternalName}'", true)]
    [MethodDefAttribute(@"OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute(@"ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [ControlDefAttribute(@"ImportFromCsvCtl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"ImportFromCsvControl_{InternalName}", false)]
    [ControlDefAttribute(@"ExportToCsvControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"ExportToCsv_{InternalName}", false)]
    [MethodDefAttribute(@"ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"'ExportToCsv_{InternalName}'", true)]
    [ControlDefAttribute(@"SelectColumns", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"K2BSelectColumns{InternalName}", false)]
    [MethodDefAttribute(@"SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, @"'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute(@"ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"'ImportFromCsv_{InternalName}'", true)]
    [ControlDefAttribute(@"ColumnFilterSections", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute(@"FreezeColumnTitlesControlContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDefAttribute(@"OrderByUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDefAttribute(@"ExtendedGridUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Controltab, @"ExtendedGridUC_{InternalName}", false)]
    [MethodDefAttribute(@"ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebTransaction, @"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute(@"ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebTransaction, @"'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDefAttribute(@"SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute(@"HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebTransaction, @"'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute(@"OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, @"'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute(@"OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebTransaction, @"{InternalName}.OnLineActivate", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Builds the body of the LoadAvailableColumns routine, or returns null unless both the
        // generation check and the allow-runtime-column-selection value are true. Null and an
        // empty string are different results here.
        [BaseDesignerNodeMethodImplementerAttribute(@"LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            StringBuilder Code = new StringBuilder();
            // The target generator must be a WebFormNode, because a failed `as` cast gives null
            // and the first use of WebFormNode's members below would then throw.
            WebFormNode WebFormNode = TargetWebFormGenerator as WebFormNode;

            // The three out sequences are filled on every call but read only inside this branch.
            // Their order sets the column order: attributes first, then variables, then SDT
            // members.
            if (ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> unprotectedAttributesInList, out IEnumerable<VariableNode> unprotectedVariable, out IEnumerable<SDTVariableNode> sdtVariables))
            {
                if (GetAllowRuntimeColumnSelectionValue())
                {
                    // Recreates the collection so each run starts from an empty list instead of
                    // appending to columns loaded earlier.
                    Code.AppendLine(@"&" + WebFormNode.GridColumns + @" = new()");

                    foreach (AttributeNode attribute in unprotectedAttributesInList)
                    {
                        // The single &GridColumn variable is reused, and new() before each column
                        // gives every added entry its own item.
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @" = new()");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".AttributeName = !""" + Helper.GetUnqualifiedName(attribute)  + @"""");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".ColumnTitle = " + Helper.GetQuotedString(attribute.AttributeDescription));
                        // The visibility flag is the result of ShouldAttributeBeVisible, turned
                        // into generated-code text by Helper.GetTrueValue.
                        Code.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", WebFormNode.GridColumn, Helper.GetTrueValue(ShouldAttributeBeVisible(attribute))));
                        Code.AppendLine(@"&" + WebFormNode.GridColumns + @".Add(&" + WebFormNode.GridColumn + @")");
                    }
                    
                    foreach (VariableNode variable in unprotectedVariable)
                    {
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @" = new()");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".AttributeName = !""&" + Helper.GetUnqualifiedName(variable) + @"""");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".ColumnTitle = " + Helper.GetQuotedString(variable.Description));
                        Code.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", WebFormNode.GridColumn, Helper.GetTrueValue(ShouldAttributeBeVisible(variable))));
                        Code.AppendLine(@"&" + WebFormNode.GridColumns + @".Add(&" + WebFormNode.GridColumn + @")");
                    }
                    
                    // Unlike the two loops above, this loop takes the title from GetHeader and
                    // writes the IsVisible result straight into the format string, without
                    // Helper.GetTrueValue.
                    foreach (SDTVariableNode sdtVariable in sdtVariables)
                    {
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @" = new()");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".AttributeName = !""SDT:" + Helper.GetUnqualifiedName(sdtVariable) + @"""");
                        Code.AppendLine(@"&" + WebFormNode.GridColumn + @".ColumnTitle = " + Helper.GetQuotedString(sdtVariable.GetHeader()));
                        Code.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", WebFormNode.GridColumn, sdtVariable.IsVisible()));
                        Code.AppendLine(@"&" + WebFormNode.GridColumns + @".Add(&" + WebFormNode.GridColumn + @")");
                    }
                    
                    // Attaching the list to the configuration before the load call lets the loaded
                    // configuration start from these default columns and visibility flags.
                    Code.AppendLine(@"&" + WebFormNode.GridConfiguration + @".GridColumns = &" + WebFormNode.GridColumns);
                    return Code.ToString();
                }
            }
            return null;
        }
        
        // Builds the routine that loads and applies the saved grid configuration, or returns null
        // when ShouldGenerateGridConfiguration is false.
        [BaseDesignerNodeMethodImplementerAttribute(@"ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (this.ShouldGenerateGridConfiguration())
            {
                WebFormNode WebFormNode = TargetWebFormGenerator as WebFormNode;
                StringBuilder Code = new StringBuilder();

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    Code.AppendLine(@"Do " + this.LoadAvailableColumns);
                }

                // The grid's Name is passed as a literal. For a grid named Grid1 this emits
                // K2BLoadGridConfiguration.Call(&Pgmname,!"Grid1",&X), where X is the form's
                // configuration variable.
                Code.AppendLine(@"K2BLoadGridConfiguration.Call(&Pgmname,!""" + this.Name + @""",&" + WebFormNode.GridConfiguration + @")");

                // This is the same check that ApplyFreezeColumnTitles uses, so the Do is emitted
                // only when that routine produces a body.
                if (DoesFreezeColumnTitlesApply(this))
                {
                    Code.AppendLine(@"Do " + this.GetMethodName(@"ApplyFreezeColumnTitles"));
                }

                // The saved column order is copied only when the effective reorder setting is
                // Enabled. Any other value leaves SelectedColumnOrder unchanged.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Enabled)
                {
                    Code.AppendLine(@"&" + SelectedColumnOrder + @" = &" + WebFormNode.GridConfiguration + @".GridColumnsOrder");
                }

                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    Code.AppendLine(@"Do " + this.HideShowColumns);
                }

                return Code.ToString();
            }
            return null;
        }
        
        // Emits the routine that copies the saved freeze-titles flag into this grid's variable, or
        // returns null when freeze-titles does not apply.
        [BaseDesignerNodeMethodImplementerAttribute(@"ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            WebFormNode WebFormNode = TargetWebFormGenerator as WebFormNode;
            StringBuilder Code = new StringBuilder();
            // The check comes after the cast and builder are set up, so those two steps run even
            // when the method returns null.
            if(DoesFreezeColumnTitlesApply(this))
            {
                Code.AppendLine(@"&" + FreezeColumnTitles + @" = &" + WebFormNode.GridConfiguration + @".FreezeColumnTitles");
                // GenerateControlClass appends to the same builder, after the assignment, using
                // the FreezeColumnTitles variable and this node's ClassCollection.
                this.GenerateControlClass(Code, FreezeColumnTitles, ClassCollection);
                return Code.ToString();
            }
            
            return null;
        }
    }
}
