/*
 * Generates script text for a grid whose columns the end user can show or hide at runtime.
 * GenerateLoadAvailableColumns emits code that fills the parent form's column collection. It adds
 * one entry per hideable attribute, variable and SDT variable, each keyed by a name string and
 * carrying a title and a default visibility. GenerateHideShowColumnsMethod emits code that runs
 * that loader, calls SELDAZOLoadGridColumns, shows every column, saves the list and then hides
 * each column whose entry is marked not shown. Both methods take their columns from
 * GetHideableColumns and their variable names from the parent WebFormNode, and both return null
 * when runtime column selection is off.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using LanviRa.Resources;
    
    // The control, variable and method definitions below use name templates containing
    // {InternalName}, so each grid node on a form gets its own set of names.
    [NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDefAttribute("GridFiltersUC", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "GridFiltersUC_{InternalName}", false)]
    [ControlDefAttribute("GridTotalsUC", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "GridTotalsUC_{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "OrderByUC_{InternalName}", false)]
    [ControlDefAttribute("ExportControl", ControlType_Enum.Asp, ControlVisibilityType_Enum.SessionLess, "Export_{InternalName}", false)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.ProtectedNotPermanent, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.ProtectedNotPermanent, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridTotal_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridTotals_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridColumn_{InternalName}", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.ProtectedNotPermanent, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.ProtectedNotPermanent, "GridOrders_{InternalName}", true)]	
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedNotPermanent, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedNotPermanent, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedPermanent, "'U_OnLineActivate({InternalName})'", true)]	
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivatePermanent, "'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedNotPermanent, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedNotPermanent, "OrderByUC_{InternalName}.OrderByChanged", true)]	
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedNotPermanent, "'E_HideShowColumns({InternalName})'", true)]	
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject

    #pragma warning restore 1591
    {
        /// <summary>
        /// The HideShowColumns code calls the subroutine produced here through a Do statement, so
        /// the collection built here is the one that is later loaded and saved.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // When runtime selection is off, no code is produced and null is returned rather than
            // an empty string.
            if (AllowRuntimeColumnSelection)
            {
                var sb = new StringBuilder(); 
				
                IEnumerable<AttributeNode> atts;
                IEnumerable<VariableNode> vars;
                IEnumerable<SDTVariableNode> sdtvars;
                // The three sequences are returned through out parameters.
                // GenerateHideShowColumnsMethod makes the same call and builds its Case keys from
                // the same names, so its keys line up with the entries written here.
                GetHideableColumns(out atts, out vars, out sdtvars);

                // The names of the collection and item variables come from the parent form, which
                // is expected to be a WebFormNode.
                var wf = Parent as WebFormNode;
                // The collection is recreated before any entry is added, so no earlier entries are
                // kept. With no hideable columns, this line is the whole output.
                sb.AppendLine(@"&" + wf.GridColumns + @" = new()");
                // Attributes are keyed by their bare name, so an attribute Price gives
                // AttributeName "Price". HideShowColumns matches this exact string in its Case
                // clauses.
                foreach (var att in atts)
                {
                    sb.AppendLine("&" + wf.GridColumn + " = new()");
                    sb.AppendLine("&" + wf.GridColumn + ".AttributeName = !\"" + att.Name + "\"");
                    // The description is delimited by Strings.DelimitText: a quote character inside
                    // it closes the literal, is appended as '"' and the literal reopens.
                    sb.AppendLine("&" + wf.GridColumn + ".ColumnTitle = !" + LanviRa.Utils.Helpers.Strings.DelimitText(att.Description));
                    // ShowAttribute starts from the designer's Visible flag, and
                    // SELDAZOLoadGridColumns may then overwrite it with the user's saved choice.
                    sb.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", wf.GridColumn, att.Visible.AsConstant()));
                    sb.AppendLine("&" + wf.GridColumns + ".Add(&" + wf.GridColumn + ")");
                }
                // Variables are keyed with a leading ampersand, so a variable Qty becomes "&Qty"
                // and cannot collide with an attribute named Qty.
                foreach (var att in vars)
                {
                    sb.AppendLine("&" + wf.GridColumn + " = new()");
                    sb.AppendLine(@"&" + wf.GridColumn + @".AttributeName = !""&" + att.Name + @"""");
                    sb.AppendLine("&" + wf.GridColumn + ".ColumnTitle = !" + LanviRa.Utils.Helpers.Strings.DelimitText(att.Description));
                    sb.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", wf.GridColumn, att.Visible.AsConstant()));
                    sb.AppendLine("&" + wf.GridColumns + ".Add(&" + wf.GridColumn + ")");
                }
                // SDT variable nodes are keyed with an SDT: prefix, so a node named Lines gives
                // "SDT:Lines", which keeps them apart from attributes and plain variables.
                foreach (var sdt in sdtvars)
                {
                    sb.AppendLine("&" + wf.GridColumn + " = new()");
                    sb.AppendLine("&" + wf.GridColumn + ".AttributeName = !\"SDT:" + sdt.Name + "\"");
                    sb.AppendLine("&" + wf.GridColumn + ".ColumnTitle = !" + LanviRa.Utils.Helpers.Strings.DelimitText(sdt.Description));
                    sb.AppendLine(string.Format(@"&{0}.ShowAttribute = {1}", wf.GridColumn, sdt.Visible.AsConstant()));
                    sb.AppendLine("&" + wf.GridColumns + ".Add(&" + wf.GridColumn + ")");
                }
                // Returns the emitted statements, one per line, each ending in the newline that
                // AppendLine adds.
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// The name of the implemented method matches the HideShowColumns method definition on the
        /// class, whose template is E_HideShowColumns with the grid's InternalName.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                var sb = new StringBuilder(); 
                IEnumerable<AttributeNode> atts;
                IEnumerable<VariableNode> vars;
                IEnumerable<SDTVariableNode> sdtvars;
                GetHideableColumns(out atts, out vars, out sdtvars);

                // Unlike the loader, this method also returns null when there are no hideable
                // columns, so a grid without them gets no subroutine body.
                if (vars.IsEmpty() && sdtvars.IsEmpty() && atts.IsEmpty())
                {
                    return null;
                }

                var wf = Parent as WebFormNode;
                // Order matters here. The loader runs first, so the collection holds every current
                // column with its designer defaults before SELDAZOLoadGridColumns is called with
                // this program name and grid name.
                sb.AppendLine("Do " + InternalName.AsIdentifier().MethodName("LoadAvailableColumns"));
                sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + InternalName + "\",&" + wf.GridColumns + ")");
                sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                // Case branches are collected in a separate builder and inserted later inside the
                // For loop, while the main builder first receives the statements that make every
                // column visible.
                var sbElse = new StringBuilder();
                foreach (var att in atts)
                {
                    // Attribute controls are addressed by their table-prefixed name, but the Case
                    // key below still uses the bare att.Name so that it matches the loader's
                    // AttributeName.
                    sb.AppendLine(att.GetTablePrefixedFullName().AsIdentifier() + ".Visible = true");
                    // When UseVisibleVariables is set, each column's visibility is mirrored into
                    // its IsVisibleVariable, so the control and the variable are reset to true and
                    // set to false together.
                    if (UseVisibleVariables)
                    {
                        sb.AppendLine("&" + att.IsVisibleVariable + " = true");
                    }
                    sbElse.AppendLine("Case &" + wf.GridColumn + ".AttributeName =!\"" + att.Name + "\"");
                    sbElse.AppendLine(att.GetTablePrefixedFullName().AsIdentifier() + ".Visible = False");
                    if (UseVisibleVariables)
                    {
                        sbElse.AppendLine("&" + att.IsVisibleVariable + " = false");
                    }
                }
                foreach (var att in vars)
                {
                    sb.AppendLine(@"&" + att.Name.AsIdentifier() + @".Visible = true");
                    if (UseVisibleVariables)
                    {
                        sb.AppendLine("&" + att.IsVisibleVariable + " = true");
                    }
                    sbElse.AppendLine("Case &" + wf.GridColumn + ".AttributeName =!\"&" + att.Name + "\"");
                    sbElse.AppendLine(@"&" + att.Name.AsIdentifier() + ".Visible = False");
                    if (UseVisibleVariables)
                    {
                        sbElse.AppendLine("&" + att.IsVisibleVariable + " = false");
                    }
                }
                foreach (var sdt in sdtvars)
                {
                    // SDT columns show and hide the control of the underlying sdt.Variable, while
                    // their Case key uses the SDT node's own name.
                    sb.AppendLine(@"&" + sdt.Variable.Name.AsIdentifier() + ".Visible = true");
                    if (UseVisibleVariables)
                    {
                        sb.AppendLine(@"&" + sdt.IsVisibleSDTVariable + " = true");
                    }
                    sbElse.AppendLine(@"Case &" + wf.GridColumn + @".AttributeName =!""SDT:" + sdt.Name + @"""");
                    sbElse.AppendLine(@"&" + sdt.Variable.Name.AsIdentifier() + @".Visible = False");
                    if (UseVisibleVariables)
                    {
                        sbElse.AppendLine(@"&" + sdt.IsVisibleSDTVariable + " = false");
                    }
                }
                // The collection is saved after it has been loaded and every column made visible,
                // and before the loop below hides any column.
                sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname,\"" + InternalName + "\",&" + wf.GridColumns + ", false)");
                // The emitted loop visits each entry and runs the Case whose key equals the
                // entry's AttributeName when ShowAttribute is False. An entry whose key matches no
                // branch hides nothing.
                sb.AppendLine(string.Format("For &{0} in &{1}", wf.GridColumn, wf.GridColumns));
                sb.AppendLine(@"If &" + wf.GridColumn + @".ShowAttribute = False");
                sb.AppendLine("Do Case");
                sb.AppendLine(sbElse.ToString());
                sb.AppendLine("EndCase");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString(); 
            }
            else
            {
                // Null is returned again when runtime selection is off, as in
                // GenerateLoadAvailableColumns.
                return null;
            }
        }
    }
}
