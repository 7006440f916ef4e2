/*
 * Describes, through the class attributes, the controls, variables and methods that each grid node
 * contributes to a generated web panel, and produces the source text for some of those methods.
 * Each generator method checks the node's flags and returns either the code text or null. The
 * hide/show columns generator first makes every extra column visible and saves the grid
 * configuration. It then emits a loop that hides the columns the saved configuration marks as not
 * shown. GetMethod is overridden so that SwitchToGridView is built here, gated by AllowToggle,
 * while every other method goes to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Persistence;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Nodes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Selection;
using Jalnora.SELDAZO.Common.CommandDispatcher;
using Jalnora.SELDAZO.Common.Interaction;
using Artech.Architecture.UI.Framework.CustomInteractionModel;
using Artech.Architecture.UI.Framework.Controllers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.IO;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Genexus.Common.Interfaces;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template carries {InternalName}, so each grid on the same panel gets its own
    // members; for a grid named Orders, the GridOrders variable becomes GridOrders_Orders and the
    // SelectColumns method becomes 'E_SelectColumns(Orders)'.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

    [ControlDef("ExtendedGridUC", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Data, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
    [MethodDef("HideShowColumns", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [ControlDef("SelectColumns", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'")]
    [ControlDef("ExportControl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {


        // Implements the HideShowColumns method declared on the class. It returns code only when
        // runtime column selection is allowed and ShouldGenerateRuntimeColumnSelection reports
        // extra columns; in every other case it returns null.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {

            if (GetAllowRuntimeColumnSelectionValue())
            {
                // These three sets are filled by ShouldGenerateRuntimeColumnSelection and are only
                // read after it returns true.
                IEnumerable<AttributeNode> extraAttributes;
                IEnumerable<VariableNode> extraVariables;
                IEnumerable<SDTVariableNode> extraSdtVariables;

                if (this.ShouldGenerateRuntimeColumnSelection(out extraAttributes, out extraVariables, out extraSdtVariables))
                {
                    //generate the method

                    StringBuilder methodCode = new StringBuilder();
                    // Supplies the names of the form-level GridColumn and GridConfiguration
                    // variables that the generated loop uses; all three loops below depend on it.
                    WebFormNode webForm = this.Instance.GetWebForm() as WebFormNode;
                    methodCode.AppendLine($"// Snyc columns (important if the program changed from the last time the columns were saved)");
                    // Collects one Case branch per extra column; the branches are spliced into the
                    // Do Case block after all columns are processed.
                    StringBuilder elseCode = new StringBuilder();


                    // For each attribute column, the main code forces its control visible, and the
                    // matching Case branch hides it again. The branch matches when the column's
                    // AttributeName equals the plain attribute name, for example "CustomerName".
                    foreach (AttributeNode extraAtt in extraAttributes)
                    {
                        methodCode.AppendLine($"{extraAtt.Attribute.GetControlName(this.Instance.KBObject)}.Visible = true");
                        // The IsVisibleVariable assignments are emitted only when
                        // GenerateHideShowColumns is set, keeping that per-column flag in step
                        // with the control's visibility.
                        if (this.GenerateHideShowColumns)
                            methodCode.AppendLine($"&{extraAtt.GetVariableName("IsVisibleVariable")} = true");

                        elseCode.AppendLine($"Case &{webForm.GetVariableName("GridColumn")}.AttributeName =!\"{extraAtt.Name}\"");
                        elseCode.AppendLine($"{extraAtt.Attribute.GetControlName(this.Instance.KBObject)}.Visible = False");
                        if (this.GenerateHideShowColumns)
                            elseCode.AppendLine($"&{extraAtt.GetVariableName("IsVisibleVariable")} = false");
                    }

                    // Variable columns are keyed with a leading ampersand, so a variable named
                    // Total matches AttributeName "&Total" and cannot clash with an attribute that
                    // is also named Total.
                    foreach (var extraVar in extraVariables)
                    {
                        methodCode.AppendLine($"&{extraVar.VariableName}.Visible = true");
                        if (this.GenerateHideShowColumns)
                            methodCode.AppendLine($"&{extraVar.GetVariableName("IsVisibleVariable")} = true");

                        elseCode.AppendLine($"Case &{webForm.GetVariableName("GridColumn")}.AttributeName =!\"&{extraVar.Name}\"");
                        elseCode.AppendLine($"&{extraVar.VariableName}.Visible = False");
                        if (this.GenerateHideShowColumns)
                            elseCode.AppendLine($"&{extraVar.GetVariableName("IsVisibleVariable")} = false");
                    }

                    // SDT columns are keyed with an "SDT:" prefix; for example, an SDT variable
                    // named Items matches "SDT:Items". Their visibility is set through the
                    // expression from GetVariableExpression rather than through a control name.
                    foreach (var sdtVariable in extraSdtVariables)
                    {
                        methodCode.AppendLine($"{sdtVariable.GetVariableExpression("Variable")}.Visible = true");
                        if (this.GenerateHideShowColumns)
                            methodCode.AppendLine($"&{sdtVariable.GetVariableName("IsVisibleSDTVariable")} = true");

                        elseCode.AppendLine($"Case &{webForm.GetVariableName("GridColumn")}.AttributeName =!\"SDT:{sdtVariable.Name}\"");
                        elseCode.AppendLine($"{sdtVariable.GetVariableExpression("Variable")}.Visible = False");
                        if (this.GenerateHideShowColumns)
                            elseCode.AppendLine($"&{sdtVariable.GetVariableName("IsVisibleSDTVariable")} = false");
                    }

                    // The order of the emitted steps matters. Every extra column is first set
                    // visible, then the configuration is saved, then the loop hides only the
                    // columns whose ShowAttribute is False. A column therefore ends up visible
                    // unless the saved configuration turns it off.
                    methodCode.AppendLine($"SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{this.InternalName}\",&{webForm.GetVariableName("GridConfiguration")}, false)");
                    methodCode.AppendLine($"For &{webForm.GetVariableName("GridColumn")} in &{webForm.GetVariableName("GridConfiguration")}.GridColumns");
                    methodCode.AppendLine($"If &{webForm.GetVariableName("GridColumn")}.ShowAttribute = False");
                    methodCode.AppendLine($"Do Case");
                    // When no extra columns exist, elseCode is empty and the Do Case block gets a
                    // blank line in place of branches.
                    methodCode.AppendLine($"{elseCode.ToString()}");
                    methodCode.AppendLine($"EndCase");
                    methodCode.AppendLine($"EndIf");
                    methodCode.AppendLine($"EndFor");

                    return methodCode.ToString();
                }
            }
            // Reached when column selection is not allowed or ShouldGenerateRuntimeColumnSelection
            // returns false.
            return null;
        }



        // Generates the SelectColumns event only when runtime column selection is allowed and
        // GenerateHideShowColumns is off, so with that flag on, this event is not produced by this
        // method.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() && !this.GenerateHideShowColumns)
            {
                if (this.ShouldGenerateAllowRuntimeColumnSelection())
                {
                    StringBuilder methodCode = new StringBuilder();
                    // The emitted code passes &Pgmname and this grid's InternalName to the popup
                    // call, then a refresh follows so the grid is redrawn after the popup.
                    methodCode.AppendLine($"SELDAZOSelectColumns.Popup(&Pgmname,!\"{this.InternalName}\")");
                    methodCode.AppendLine($"refresh");
                    return methodCode.ToString();
                }
            }
            return null;
        }

        // Returns an empty string rather than null when both flags hold, so the subroutine is
        // produced with an empty body. It uses the same condition as the OnLineActivate event
        // generator, so the subroutine exists whenever that event calls it.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return String.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // Builds a single Do statement around the name that GetMethod returns for the
            // subroutine; with the class template, a grid named Orders could give Do
            // 'U_OnLineActivate(Orders)'.
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
            }
            return null;
        }



        // Intercepts only SwitchToGridView. That method yields null while AllowToggle is false;
        // otherwise the code comes from GenerateSwitchGridViewCode. All other methods are resolved
        // by the base class.
        public override String GetMethod(MethodDefAttribute method)
        {
            if (method.Name == "SwitchToGridView")
            {
                if (!AllowToggle)
                {
                    return null;
                }

                return this.GenerateSwitchGridViewCode();
            }

            return base.GetMethod(method);
        }

        // Needs a GridColumnsNode child to build the toggle code and returns null when the grid
        // has none. Otherwise IGridExtensions writes the code into the builder, using this grid's
        // name and the content view options available to this grid.
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();



            if (gridColumnsNode != null)
            {
                StringBuilder methodCode = new StringBuilder();
                IGridExtensions.AddSwitchGridViewCode(gridColumnsNode, this.InternalName, IGridExtensions.GetAvailableContentViewOptions(this), methodCode);
                return methodCode.ToString();
            }
            return null;
        }
    }
}
