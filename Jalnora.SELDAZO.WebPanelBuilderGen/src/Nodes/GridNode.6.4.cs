/*
 * Produces the source text for the events, subroutines and declarations of a grid on a generated
 * web panel. The class attributes declare the grid's methods, controls and variables, with names
 * built from a template around {InternalName}. Each method tagged
 * BaseDesignerNodeMethodImplementer builds the body for the definition it names, returning null
 * when its conditions are not met. GetMethod handles SwitchToGridView itself and passes every
 * other definition to the base class. The column show/hide body is assembled from two buffers: a
 * reset part and a set of Case branches inserted into a loop over the saved configuration.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The name templates all contain {InternalName}, so two grids on the same form get distinct
    // control, method and variable names.
    [NodeDefinition("Grid", false, typeof(LanviRa.Resources.Icons), "Grid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientSide, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ServerSide, "'U_OnLineActivate({InternalName})'", true)]    
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Local, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Local, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator
    {
        #region Code
        #region Subroutine
        // Builds the body of E_HideShowColumns. It returns null unless runtime column selection is
        // allowed and the helper below produces the three column sets (attributes, plain variables
        // and SDT variables).
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {            
            IEnumerable<AttributeNode> runtimeSelectableColumns = null;
            IEnumerable<VariableNode> allowedVariables = null;
            IEnumerable<SDTVariableNode> sdtVariables = null;

            // Checked first so the column sets are only computed when the feature is switched on.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            // The out parameters fill the three collections used by the loops below.
            if (!ShouldGenerateRuntimeColumnSelection(out runtimeSelectableColumns, out allowedVariables, out sdtVariables))
                return null;

            // Holds the full output: first a reset making every selectable column visible, then
            // the save call and the loop over saved columns.
            StringBuilder hiddenColumnsCode = new StringBuilder();

            // The form supplies the names of the GridColumn and GridConfiguration variables that
            // the generated code refers to.
            WebFormNode form = GetMyWebForm() as WebFormNode;

            hiddenColumnsCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

            // Holds only the Case branches. It is inserted between Do Case and EndCase at the end,
            // so each branch hides one column when the saved configuration marks it hidden.
            StringBuilder hideColumnsCode = new StringBuilder();

            // Each attribute column gets a Visible = true line in the reset part and a Case branch
            // keyed on the attribute's text that sets Visible = False.
            foreach(AttributeNode att in runtimeSelectableColumns)
            {
                hiddenColumnsCode.AppendLine(string.Format("{0}.Visible = true", GetGridColumnVariable(att)));
                // When per-column visibility variables are in use, each change to Visible is
                // mirrored into that column's IsVisible variable so the two never disagree.
                if (UseIsVisibleVariables)
                {
                    hiddenColumnsCode.AppendLine(string.Format("&{0} = true", att.IsVisibleVariable));
                }
                hideColumnsCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"{1}\"", form.GridColumn, att));
                hideColumnsCode.AppendLine(string.Format("{0}.Visible = False", GetGridColumnVariable(att)));
                if (UseIsVisibleVariables)
                {
                    hideColumnsCode.AppendLine(string.Format("&{0} = false", att.IsVisibleVariable));
                }
            }                    
                    
            // Variable columns follow the same pattern as attribute columns. Their Case key is
            // prefixed with & so they cannot collide with an attribute of the same text.
            foreach (VariableNode var in allowedVariables)
            {
                hiddenColumnsCode.AppendLine(string.Format("&{0}.Visible = true", var.Name));
                if (UseIsVisibleVariables)
                {
                    hiddenColumnsCode.AppendLine(string.Format("&{0} = true", var.IsVisibleVariable));
                }
                // For a variable whose text is Total, the branch becomes Case
                // &<GridColumn>.AttributeName = "&Total".
                hideColumnsCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"&{1}\"", form.GridColumn, var.ToString()));
                hideColumnsCode.AppendLine(string.Format("&{0}.Visible = False", var.Name));
                if (UseIsVisibleVariables)
                {
                    string codeSnippet = string.Format("&{0} = false", var.IsVisibleVariable);
                    hideColumnsCode.AppendLine(codeSnippet);
                }
            }

            // SDT columns use an "SDT:" prefix in their Case key. Their Visible lines are written
            // against sdt.Variable as it stands, without an added &.
            foreach(SDTVariableNode sdt in sdtVariables)
            {
                hiddenColumnsCode.AppendLine(string.Format("{0}.Visible = true", sdt.Variable));
                if (UseIsVisibleVariables)
                {
                    hiddenColumnsCode.AppendLine(string.Format("&{0} = true", sdt.IsVisibleSDTVariable));
                }
                hideColumnsCode.AppendLine(string.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", form.GridColumn, sdt.ToString()));
                hideColumnsCode.AppendLine(string.Format("{0}.Visible = False", sdt.Variable));
                if (UseIsVisibleVariables)
                {
                    hideColumnsCode.AppendLine(string.Format("&{0} = false", sdt.IsVisibleSDTVariable));
                }
            }
            // The save call follows the reset block, and the comment emitted above describes it as
            // syncing columns with program changes since the last save. It passes the grid's
            // InternalName as a literal together with the form's configuration variable.
            hiddenColumnsCode.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{0}\",&{1}, false)", InternalName, form.GridConfiguration));
            // Every column starts out visible from the reset. This loop then hides only the
            // columns whose ShowAttribute is False, so a column that has been switched back on
            // does not stay hidden from an earlier pass.
            hiddenColumnsCode.AppendLine(string.Format("For &{0} in &{1}.GridColumns", form.GridColumn, form.GridConfiguration));
            hiddenColumnsCode.AppendLine(string.Format("If &{0}.ShowAttribute = False", form.GridColumn));
            hiddenColumnsCode.AppendLine("Do Case");
            hiddenColumnsCode.AppendLine(hideColumnsCode.ToString());
            hiddenColumnsCode.AppendLine("EndCase");
            hiddenColumnsCode.AppendLine("EndIf");
            hiddenColumnsCode.AppendLine("EndFor");
            return hiddenColumnsCode.ToString();
        }

        // Emits the column-picker popup call for this grid, followed by refresh. It only applies
        // when runtime selection is allowed and per-column IsVisible variables are not in use.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() && !UseIsVisibleVariables && ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder res = new StringBuilder();
                res.AppendLine(string.Format("SELDAZOSelectColumns.Popup(&Pgmname,!\"{0}\")", InternalName));
                res.AppendLine("refresh");
                return res.ToString();
            }
            return null;
        }

        // Returns an empty body rather than null when selection is allowed and line activation is
        // requested. It uses the same condition as the event below, so the subroutine and the
        // event are either both produced or both skipped.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;
            else
                return null;
        }
        #endregion

        // The event body is a Do of whatever the indexer returns for the OnLineActivateSubroutine
        // definition, which links the event to the subroutine above.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Format("Do {0}", this["OnLineActivateSubroutine"]);
            else
                return null;
        }

        // SwitchToGridView carries no implementer attribute, so it is resolved here. It yields
        // null when content view is disabled for this grid, and every other definition goes to the
        // base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.MethodName.Equals("SwitchToGridView"))
            {
                if (!this.IsContentViewEnabled())
                    return null;

                return GenerateSwitchGridViewCode();
            }
            else
            {
                return base.GetMethod(method);
            }
        }

        // Delegates to the GridColumnsNode child, which appends the switching code into the
        // buffer. It passes the normalized event form of InternalName and the content-view options
        // available to this grid. Without that child, the result is null.
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode columns = GetChildByType<GridColumnsNode>();
            if (columns != null)
            {
                StringBuilder res = new StringBuilder();
                columns.AddSwitchGridViewCode(KBObjectUtilities.GetNormalizedEventInternalName(InternalName), this.GetAvailableContentViewOptions(), res);
                return res.ToString();
            }
            return null;
        }

        #endregion
    }
}
