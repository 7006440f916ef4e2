/*
 * Builds the generated-code text for a grid on a web panel. The class attributes declare the
 * grid's events, subroutines, controls and variables, each with a name pattern that embeds
 * {InternalName}. Each method marked BaseDesignerNodeMethodImplementer returns the body for the
 * declared method of the same name, or null when the grid's settings call for no code. GetMethod
 * handles SwitchToGridView itself and hands that body to the GridColumnsNode child, and it passes
 * every other method to the base class. OnLineActivateEvent and its subroutine use the same
 * condition, so both are produced or neither is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Resources;
using System.Collections;
using System.Text;
using Artech.Common.Helpers;
using Artech.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // OrderByUC and ExtendedGridUC declare the same pattern, ExtendedGridUC_{InternalName}, and
    // both OrderByUCClick and ColumnOrderChanged are events raised on that control.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]  //Select columns event - user defined columns order
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.CompositeControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Methods
        // Emits code that first makes every selectable column visible, then saves the grid
        // configuration, then hides each column that the configuration marks as not shown. Showing
        // all columns first means a column hidden earlier is restored before the saved choices are
        // applied.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // These three sequences are filled by ShouldGenerateRuntimeColumnSelection and are
            // read only inside the if block.
            IEnumerable<AttributeNode> grdColumnsAttributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> SDTvariables;
            // The && short-circuits, so the column lists are computed only when runtime column
            // selection is allowed.
            if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out grdColumnsAttributes, out variables, out SDTvariables))
            {
                StringBuilder sb = new StringBuilder();

                // The GridColumn and GridConfiguration variable names come from the web form node,
                // so the generated loop uses the form's own variables.
                WebFormNode webForm = Node.GetNode(Source.ID) as WebFormNode;
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                //Sync columns
                StringBuilder sbCases = new StringBuilder();
                foreach (AttributeNode grdColumnAttribute in grdColumnsAttributes)
                {
                    sb.AppendLine(GetVariableRef(grdColumnAttribute.QualifiedName, this.UniqueId) + ".Visible = true");
                    // With ExtendedGridUC, each column also has an IsVisible variable that is kept
                    // in step with the control's Visible property.
                    if (this.UsesExtendedGridUC)
                    {
                        sb.AppendLine("&" + grdColumnAttribute.GetVariableName("IsVisibleVariable") + " = true");
                    }
                    // Attribute columns are matched by their bare qualified name, variables by "&"
                    // plus the name, and SDT variables by "SDT:" plus the name; for a variable
                    // whose QualifiedName is Total, the branch compares AttributeName with
                    // "&Total".
                    sbCases.AppendLine(StringUtil.Format("Case &{0}.AttributeName =!\"{1}\"", webForm.GetVariableName("GridColumn"), grdColumnAttribute.QualifiedName));
                    sbCases.AppendLine(GetVariableRef(grdColumnAttribute.QualifiedName, this.UniqueId) + ".Visible = False");
                    if (this.UsesExtendedGridUC)
                    {
                        sbCases.AppendLine("&" + grdColumnAttribute.GetVariableName("IsVisibleVariable") + " = false");
                    }
                }

                foreach (VariableNode variable in variables)
                {
                    // Plain variables are addressed as &Name, while SDT variables below are
                    // addressed through the control name from GetControlName("Variable").
                    sb.AppendLine("&" + variable.Name + ".Visible = true");
                    if (this.UsesExtendedGridUC)
                    {
                        sb.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = true");
                    }
                    sbCases.AppendLine(StringUtil.Format("Case &{0}.AttributeName =!\"&{1}\"", webForm.GetVariableName("GridColumn"), variable.QualifiedName));
                    sbCases.AppendLine("&" + variable.Name + ".Visible = False");
                    if (this.UsesExtendedGridUC)
                    {
                        sbCases.AppendLine("&" + variable.GetVariableName("IsVisibleVariable") + " = false");
                    }
                }

                foreach (SDTVariableNode variable in SDTvariables)
                {
                    sb.AppendLine(variable.GetControlName("Variable") + ".Visible = true");
                    if (this.UsesExtendedGridUC)
                    {
                        // SDT variables use the IsVisibleSDTVariable name rather than
                        // IsVisibleVariable.
                        sb.AppendLine("&" + variable.GetVariableName("IsVisibleSDTVariable") + " = true");
                    }
                    sbCases.AppendLine(StringUtil.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", webForm.GetVariableName("GridColumn"), variable.QualifiedName));
                    sbCases.AppendLine(variable.GetControlName("Variable") + ".Visible = False");
                    if (this.UsesExtendedGridUC)
                    {
                        sbCases.AppendLine("&" + variable.GetVariableName("IsVisibleSDTVariable") + " = false");
                    }
                }
                // The configuration is saved before the loop, so the loop reads the columns as
                // just stored for this program and grid name.
                sb.AppendLine(StringUtil.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{0}\",&{1}, false)", this.InternalName, webForm.GetVariableName("GridConfiguration")));
                // For each stored column whose ShowAttribute is False, the matching Case branch
                // hides it; a column name that matches no branch leaves the grid unchanged.
                sb.AppendLine(StringUtil.Format(@"For &{0} in &{1}.GridColumns", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridConfiguration")));
                sb.AppendLine("If &" + webForm.GetVariableName("GridColumn") + ".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(sbCases.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            // null is returned when runtime column selection is off or
            // ShouldGenerateRuntimeColumnSelection returns false.
            return null;
        }

        // Used only without ExtendedGridUC; the generated code opens the K2BSelectColumns popup
        // for this program and grid, then issues refresh so the panel is refreshed after the
        // popup.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (this.GetAllowRuntimeColumnSelectionValue() && !this.UsesExtendedGridUC && this.ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(StringUtil.Format("K2BSelectColumns.Popup(&Pgmname,!\"{0}\")", InternalName));
                sb.AppendLine("refresh");
                return sb.ToString();
            }

            // null is returned when selection is disallowed, when ExtendedGridUC is in use, or
            // when ShouldGenerateAllowRuntimeColumnSelection returns false.
            return null;
        }
        #endregion

        #region Methods

        // Only SwitchToGridView is handled here; every other declared method falls through to the
        // base class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.Name == "SwitchToGridView")
            {
                // The switch code is produced only when AvailableOutputContents has a Grid entry
                // and that entry's normalized default value is also Grid; a missing key or any
                // other default yields null.
                if (!this.AvailableOutputContents.Keys.Contains(GridContent.Grid) ||
                    AvailableOutputContents[GridContent.Grid].NormalizeDefaultValue<GridContent>() != GridContent.Grid)
                {
                    return null;
                }
                return GenerateSwitchGridViewCode();
            }
            else
            {
                return base.GetMethod(method);
            }
        }

        // Delegates to the GridColumnsNode child, which writes into sb using the switch method
        // name and the available content view options; without that child the result is null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
            if (gridColumnsNode != null)
            {
                StringBuilder sb = new StringBuilder();
                gridColumnsNode.AddSwitchGridViewCode(
                    GetSwitchGridViewMethodName(this.InternalName),
                    this.GetAvailableContentViewOptions(),
                    sb);
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Returns an empty string rather than null when selection is allowed and the event is
            // enabled, so the subroutine is declared with no body while the event below calls it.
            if (this.AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            return null;
        }


        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (this.AllowSelection && GenerateOnLineActivateEvent)
            {
                // The event body is a single Do statement that calls the subroutine by its
                // generated name from GetMethodName.
                return string.Format("Do {0}", GetMethodName("OnLineActivateSubroutine"));
            }
            return null;
        }

        #endregion
    }
}
