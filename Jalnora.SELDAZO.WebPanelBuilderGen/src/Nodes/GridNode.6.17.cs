/*
 * Generates the event and subroutine source text for a grid node in a web panel designer,
 * including column show/hide logic, the column-selection popup, the line-activate hooks and the
 * grid-view switch. The class attributes declare the controls, variables and methods the grid
 * owns. Each generator method is tied to one declared method by name and returns a code string, or
 * null when its conditions fail. GetMethod routes SwitchToGridView to this class and hands every
 * other method to the base class. Shared names such as GridColumn and GridConfiguration come from
 * the knowledge base's WebFormNode, so the generated code for different grids uses the same
 * configuration variables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Core.UI;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.UI.Generator;
using Jalnora.SELDAZO.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.UI.Generator.Layout;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.DataProvider;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Node;
using Jalnora.SELDAZO.Common.UI;
using Artech.WebPanelBuilder.Editors.Services;
using Artech.Architecture.Common.Exceptions;
using LanviRa.Utils.UI;
using Artech.GXplorer.Common.Interop;
using Artech.Packages.Editors.UI;
using Artech.Core.UI.Services;
using Jalnora.SELDAZO.Common.DataProvider.Data.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every declared control, variable and method name template embeds {InternalName}, which keeps
    // the generated names of two grids on the same form apart, for example
    // GridOrder_{InternalName} and 'Export_{InternalName}'.
    [ControlDef("SelectColumns", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "ExportToCsv_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "ColumnFilterSections_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "ExtendedGridUC_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "ExtendedGridUC_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.User, "GridMetadataColumnGroup_{InternalName}", DeclareVar = true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.User, "SelectedColumnOrder_{InternalName}", DeclareVar = true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.User, "GridMetadataColumn_{InternalName}", DeclareVar = true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.User, "GridMetadataActionGroup_{InternalName}", DeclareVar = true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.User, "GridMetadata_{InternalName}", DeclareVar = true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.User, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.User, "GridOrders_{InternalName}", DeclareVar = true)]
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.User, "GridOrder_{InternalName}", DeclareVar = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.User, "ExcelErr_{InternalName}", DeclareVar = true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.User, "FreezeColumnTitles_{InternalName}", DeclareVar = true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.User, "SelectedOrderBy_{InternalName}", DeclareVar = true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.User, "ExcelFileName_{InternalName}", DeclareVar = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.System | MethodVisibilityType_Enum.User, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'E_ApplyGridConfiguration({InternalName})'", UseCompletePath = true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'E_ApplyFreezeColumnTitles({InternalName})'", UseCompletePath = true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_OnLineActivate({InternalName})'", UseCompletePath = true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "{InternalName}.OnLineActivate", UseCompletePath = true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'E_HideShowColumns({InternalName})'", UseCompletePath = true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "ExtendedGridUC_{InternalName}.OrderByChanged", UseCompletePath = true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'Export_{InternalName}'", UseCompletePath = true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.User, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", UseCompletePath = true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.User, @"'E_SelectColumns({InternalName})'", UseCompletePath = true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'ImportFromCsv_{InternalName}'", UseCompletePath = true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'ExportToCsv_{InternalName}'", UseCompletePath = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region IMethodsGenerator members
        // Builds two buffers: code makes every candidate column visible, while ifCode gathers Case
        // branches that hide a column. Both are emitted after the configuration call, inside a
        // loop over the saved columns whose ShowAttribute is False.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // Nothing is generated unless runtime column selection is allowed for this grid.
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;

            // The out parameters return the attribute, variable and SDT variable columns that take
            // part, handled separately below because each kind is named differently in the
            // generated code.
            if (!ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> atts, out IEnumerable<VariableNode> vars, out IEnumerable<SDTVariableNode> sdtvars))
                return null;

            StringBuilder code = new StringBuilder();
            // The WebFormNode supplies the GridColumn and GridConfiguration variable names that
            // the emitted loop uses.
            WebFormNode webFormNode = WebFormNode.Get(KnowledgeBase);

            // Snyc columns (important if the program changed from the last time the columns were saved)
            code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
            // The branches are held back so they can be placed inside the Do Case block. Reset
            // lines come first, so a column shown again since the last save becomes visible.
            StringBuilder ifCode = new StringBuilder();

            foreach (AttributeNode att in atts)
            {
                // The control name is built with the complement of MasterSourceControl, so the
                // Visible assignment targets the column control inside this grid.
                code.AppendLine(att.GetUiNameVar(webFormNode.GetInternalMasterSourceControlComplement(MasterSourceControl)) + ".Visible = true");
                // With the extended grid user control, each column's IsVisible variable is kept in
                // step with the control's Visible property.
                if (UseExtendedGridUC)
                    code.AppendLine("&" + att.GetObjectVariable("IsVisibleVariable") + " = true");
                // Attributes are matched by their plain name. A column named CustomerId yields
                // Case &<GridColumn>.AttributeName =!"CustomerId".
                ifCode.AppendLine("Case &" + webFormNode.GetObjectVariable("GridColumn") + ".AttributeName =!\"" + att.Name + "\"");
                ifCode.AppendLine(att.GetUiNameVar(webFormNode.GetInternalMasterSourceControlComplement(MasterSourceControl)) + ".Visible = False");
                if (UseExtendedGridUC)
                    ifCode.AppendLine("&" + att.GetObjectVariable("IsVisibleVariable") + " = false");
            }

            foreach (VariableNode var in vars)
            {
                // Variable columns are addressed through their own master-source complement, not
                // through the form's complement used for attributes.
                code.AppendLine("&" + var.GetInternalMasterSourceControlComplement() + ".Visible = true");
                if (UseExtendedGridUC)
                    code.AppendLine("&" + var.GetObjectVariable("IsVisibleVariable") + " = true");
                // Variable columns are keyed with a leading &, so a variable Total matches the
                // saved name "&Total" and cannot collide with an attribute named Total.
                ifCode.AppendLine("Case &" + webFormNode.GetObjectVariable("GridColumn") + ".AttributeName =!\"&" + var.Name + "\"");
                ifCode.AppendLine("&" + var.GetInternalMasterSourceControlComplement() + ".Visible = False");
                if (UseExtendedGridUC)
                    ifCode.AppendLine("&" + var.GetObjectVariable("IsVisibleVariable") + " = false");
            }

            foreach (SDTVariableNode sdtvar in sdtvars)
            {
                // SDT columns use IsVisibleSDTVariable rather than the IsVisibleVariable used by
                // attributes and variables.
                string isVisibleVar = sdtvar.GetObjectVariable("IsVisibleSDTVariable");
                code.AppendLine(sdtvar.GetObjectControl("Variable") + ".Visible = true");
                if (UseExtendedGridUC)
                    code.AppendLine("&" + isVisibleVar + " = true");
                // SDT columns are keyed as "SDT:" plus the name, so a column Items matches the
                // saved name "SDT:Items".
                ifCode.AppendLine("Case &" + webFormNode.GetObjectVariable("GridColumn") + ".AttributeName =!\"" + "SDT:" + sdtvar.Name + "\"");
                ifCode.AppendLine(sdtvar.GetObjectControl("Variable") + ".Visible = False");
                if (UseExtendedGridUC)
                    ifCode.AppendLine("&" + isVisibleVar + " = false");
            }

            // The call gets the program name, this grid's InternalName, the configuration variable
            // and false. It is emitted before the loop, so the loop reads GridConfiguration after
            // that call.
            code.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + InternalName + "\",&" + webFormNode.GetObjectVariable("GridConfiguration") + ", false)");
            // Only columns whose ShowAttribute is False reach the Do Case, so a saved column that
            // is shown keeps the visibility set above.
            code.AppendLine("For &" + webFormNode.GetObjectVariable("GridColumn") + " in &" + webFormNode.GetObjectVariable("GridConfiguration") + ".GridColumns");
            code.AppendLine("If &" + webFormNode.GetObjectVariable("GridColumn") + ".ShowAttribute = False");
            code.AppendLine("Do Case");
            code.AppendLine(ifCode.ToString());
            code.AppendLine("EndCase");
            code.AppendLine("EndIf");
            code.AppendLine("EndFor");

            return code.ToString();
        }

        // Emits a popup call and a refresh only when runtime column selection is allowed, the
        // extended grid user control is not in use and the selection is worth generating.
        // Otherwise it returns null.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (GetAllowRuntimeColumnSelectionValue() && !UseExtendedGridUC && ShouldGenerateAllowRuntimeColumnSelection())
            {
                StringBuilder code = new StringBuilder();
                // The popup is keyed by &Pgmname and this grid's InternalName, the same pair
                // passed to SELDAZOSaveGridConfiguration.
                code.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + InternalName + "\")");
                code.AppendLine("refresh");
                return code.ToString();
            }
            return null;
        }

        // Returns an empty string instead of null when selection and the OnLineActivate event are
        // both enabled. The subroutine is still generated, with no body, for the user to fill in.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;
            else
                return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // Uses the same condition as the subroutine generator, so the event's Do call is
            // emitted only when the subroutine it names is also generated.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return "Do " + this.GetMethodCode("OnLineActivateSubroutine");
            else
                return null;
        }

        // Intercepts SwitchToGridView. All other declared methods fall through to the base
        // implementation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.Row == "SwitchToGridView")
            {
                // Without a grid control the event gets no code, and null is returned instead of
                // text.
                if (HasGridControl)
                    return GenerateSwitchGridViewCode();
                else
                    return null;
            }
            return base.GetMethod(method);
        }

        // Delegates to the GridColumnsNode child, passing the GridConfiguration variable name and
        // the content view options available to this grid. The child appends the code to the
        // shared StringBuilder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode gridcolumns = base.GetChildByType<GridColumnsNode>();

            // With no GridColumnsNode child there are no columns to switch, so null is returned.
            if (gridcolumns != null)
            {
                StringBuilder sb = new StringBuilder();
                gridcolumns.AddSwitchGridViewCode(GetObjectVariable("GridConfiguration"), this.GetAvailableContentViewOptions(), sb);

                return sb.ToString();
            }
            else
                return null;
        }
        #endregion
    }
}
