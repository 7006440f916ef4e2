/*
 * Generates source text that lets users pick a grid's visible columns at runtime.
 * GenerateLoadAvailableColumns emits code that rebuilds a collection with one entry per hideable
 * column: attributes first, then plain variables, then SDT variables. Each entry holds an
 * identifier, a title and a default visibility. GenerateHideShowColumnsMethod emits code that runs
 * that loader and calls K2BLoadGridColumns. It then makes every hideable column visible, calls
 * K2BSaveGridColumns, and hides each column whose entry says not to show it. Both return null when
 * runtime column selection is off, and the Case branches only match if both methods build
 * identifiers the same way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Design;

using Artech.Udm.Framework;
using Artech.Common.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Core.UI.Framework.Controls;
using Jalnora.SELDAZO.Common.ProcessorLoadingPatterns;
using LanviRa.Resources;
using Jalnora.SELDAZO.Packages.Editors.Model.Types;
using Artech.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Grid zone
	// Each name pattern below embeds {InternalName}, so the generated variables, controls and
	// methods carry this grid's internal name in their own names.
	[NodeDefinition("Grid", false,
		"LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.NoVisible, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.NoVisible, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.NoVisible, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.NoVisible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.NoVisible, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NoVisible, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.NoVisible, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NoVisible, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.NoVisible, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.NoVisible, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NoVisible, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.NoVisible, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NoVisible, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NoVisible, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoVisible, "K2BSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		#region Code Overrides Methods
        // Produces the body registered under the key "LoadAvailableColumns";
        // GenerateHideShowColumnsMethod emits a Do of that same method key, so the two are used
        // together.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // With runtime column selection turned off, no code is produced and null is returned
            // instead of an empty body.
            if (GetAllowRuntimeColumnSelectionValue())
            {
                StringBuilder subCode = new StringBuilder();
                IEnumerable<AttributeNode> hideableColumnsAttributes;
                IEnumerable<VariableNode> hideableColumnsVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;

                // The three groups come back separately because each kind of column needs a
                // different identifier format below.
                GetHideableColumns(out hideableColumnsAttributes, out hideableColumnsVariables, out hideableSDTVariables);
                WebFormNode webForm = Instance.Root as WebFormNode;

                // The collection is recreated before filling, so running the subroutine twice does
                // not duplicate entries.
                subCode.AppendLine("&" + webForm.Variable("GridColumns") + " = new()");
                foreach (AttributeNode attNode in hideableColumnsAttributes)
                {
                    // A new item is created for every column so that each Add stores a distinct
                    // entry.
                    subCode.AppendLine("&" + webForm.Variable("GridColumn") + " = new()");
                    // For an attribute the identifier is its bare name, e.g. an attribute
                    // CustomerName yields !"CustomerName".
                    subCode.AppendLine(String.Format("&{0}.AttributeName = !\"{1}\"", webForm.Variable("GridColumn"), attNode.Name));
                    // Quote() turns the designer title into a quoted literal for the generated
                    // assignment.
                    subCode.AppendLine(String.Format("&{0}.ColumnTitle = {1}", webForm.Variable("GridColumn"), attNode.ColumnTitle.Quote()));
                    // The designer's ShowAttribute flag becomes the column's default visibility,
                    // written as True or False.
                    subCode.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.Variable("GridColumn"), attNode.ShowAttribute ? "True" : "False"));
                    subCode.AppendLine("&" + webForm.Variable("GridColumns") + ".Add(&" + webForm.Variable("GridColumn") + ")");
                }
                foreach (VariableNode varNode in hideableColumnsVariables)
                {
                    subCode.AppendLine("&" + webForm.Variable("GridColumn") + " = new()");
                    // Variables get a leading & in the identifier, e.g. a variable Total yields
                    // !"&Total", so it cannot clash with an attribute named Total.
                    subCode.AppendLine(String.Format("&{0}.AttributeName = !\"&{1}\"", webForm.Variable("GridColumn"), varNode.Name));
                    subCode.AppendLine(String.Format("&{0}.ColumnTitle = {1}", webForm.Variable("GridColumn"), varNode.ColumnTitle.Quote()));
                    subCode.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.Variable("GridColumn"), varNode.ShowAttribute ? "True" : "False"));
                    subCode.AppendLine("&" + webForm.Variable("GridColumns") + ".Add(&" + webForm.Variable("GridColumn") + ")");
                }
                foreach (SDTVariableNode sdtVarNode in hideableSDTVariables)
                {
                    subCode.AppendLine("&" + webForm.Variable("GridColumn") + " = new()");
                    // SDT variables are prefixed with SDT:, giving a third identifier form
                    // distinct from attributes and plain variables.
                    subCode.AppendLine("&" + webForm.Variable("GridColumn") + ".AttributeName = !\"SDT:" + sdtVarNode.Name + "\"");
                    subCode.AppendLine(String.Format("&{0}.ColumnTitle = {1}", webForm.Variable("GridColumn"), sdtVarNode.ColumnTitle.Quote()));
                    subCode.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webForm.Variable("GridColumn"), sdtVarNode.ShowAttribute ? "True" : "False"));
                    subCode.AppendLine("&" + webForm.Variable("GridColumns") + ".Add(&" + webForm.Variable("GridColumn") + ")");
                }
                return subCode.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
            // Uses the same gate as the loader, so this subroutine exists only when column
            // selection is allowed.
            if (GetAllowRuntimeColumnSelectionValue())
            {
                StringBuilder subCode = new StringBuilder();
                StringBuilder subCode1 = new StringBuilder();
                IEnumerable<AttributeNode> hideableColumnsAttributes;
                IEnumerable<VariableNode> hideableColumnsVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;

                GetHideableColumns(out hideableColumnsAttributes, out hideableColumnsVariables, out hideableSDTVariables);

                // When no group has any hideable column there is nothing to show or hide, so no
                // subroutine is generated.
                if (Jalnora.Common.Collections.Enumerable.IsEmpty(hideableColumnsAttributes)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty(hideableColumnsVariables)
                    && Jalnora.Common.Collections.Enumerable.IsEmpty(hideableSDTVariables))
                    return null;

                WebFormNode webForm = Instance.Root as WebFormNode;

                // The emitted code fills the column list with defaults first, then passes it with
                // the program and grid names to K2BLoadGridColumns.
                subCode.AppendLine("Do " + Method("LoadAvailableColumns"));
                subCode.AppendLine("K2BLoadGridColumns.Call(&Pgmname,\"" + Name + "\",&" + webForm.Variable("GridColumns") + ")");
                subCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                // subCode receives the lines that make every column visible, while subCode1
                // collects the Case branches that are spliced into the loop at the end.
                foreach (AttributeNode attNode in hideableColumnsAttributes)
                {
                    // Every hideable column is made visible first, so the loop below only has to
                    // hide columns and never has to show one.
                    subCode.AppendLine(attNode.FullName.Variable(Instance.Object) + ".Visible = true");
                    // When visibility variables are in use, their value is kept in step with the
                    // control's Visible property in both the reset and the Case branch.
                    if (UsesVisibilityVariables)
                        subCode.AppendLine("&" + attNode.Variable("IsVisibleVariable") + " = true");

                    // The condition compares against the same !"Name" identifier that
                    // GenerateLoadAvailableColumns stored for attributes.
                    subCode1.AppendLine("Case &" + webForm.Variable("GridColumn") + ".AttributeName =!\"" + attNode.Name + "\"");
                    subCode1.AppendLine(attNode.FullName.Variable(Instance.Object) + ".Visible = False");
                    if (UsesVisibilityVariables)
                        subCode1.AppendLine("&" + attNode.Variable("IsVisibleVariable") + " = false");
                }
                foreach (VariableNode varNode in hideableColumnsVariables)
                {
                    // VariableName is used for the control reference, while the Case identifier
                    // below is built from Name.
                    subCode.AppendLine("&" + varNode.VariableName + ".Visible = true");
                    if (UsesVisibilityVariables)
                        subCode.AppendLine("&" + varNode.Variable("IsVisibleVariable") + " = true");

                    subCode1.AppendLine("Case &" + webForm.Variable("GridColumn") + ".AttributeName =!\"&" + varNode.Name + "\"");
                    subCode1.AppendLine("&" + varNode.VariableName + ".Visible = False");
                    if (UsesVisibilityVariables)
                        subCode1.AppendLine("&" + varNode.Variable("IsVisibleVariable") + " = false");
                }
                foreach (SDTVariableNode sdtVarNode in hideableSDTVariables)
                {
                    // SDT columns are reached through their "Variable" control, and their flag
                    // uses the IsVisibleSDTVariable key instead of IsVisibleVariable.
                    subCode.AppendLine(sdtVarNode.Control("Variable") + ".Visible = true");
                    if (UsesVisibilityVariables)
                        subCode.AppendLine("&" + sdtVarNode.Variable("IsVisibleSDTVariable") + " = true");

                    // Matches the SDT: prefixed identifier written by the loader.
                    subCode1.AppendLine("Case &" + webForm.Variable("GridColumn") + ".AttributeName =!\"SDT:" + sdtVarNode.Name + "\"");
                    subCode1.AppendLine(sdtVarNode.Control("Variable") + ".Visible = False");
                    if (UsesVisibilityVariables)
                        subCode1.AppendLine("&" + sdtVarNode.Variable("IsVisibleSDTVariable") + " = false");
                }

                // The list is saved before the hide loop runs.
                subCode.AppendLine("K2BSaveGridColumns.Call(&Pgmname,\"" + Name + "\",&" + webForm.Variable("GridColumns") + ", false)");
                // Example: with columns A shown and B not shown, both are first made visible; the
                // loop then skips A and hits B's Case branch, which hides B.
                subCode.AppendLine("For &" + webForm.Variable("GridColumn") + " in &" + webForm.Variable("GridColumns"));
                subCode.AppendLine("If &" + webForm.Variable("GridColumn") + ".ShowAttribute = False");
                subCode.AppendLine("Do Case");
                // The branches gathered in subCode1 are inserted here as the body of Do Case.
                subCode.AppendLine(subCode1.ToString());
                subCode.AppendLine("EndCase");
                subCode.AppendLine("EndIf");
                subCode.AppendLine("EndFor");

                return subCode.ToString();
            }
            // Reached only when column selection is off; the empty-list case already returned null
            // above.
            return null;
        }

		#endregion
	}
	# endregion
}
