/*
 * Generates procedural code as text for a web panel grid and exposes the grid's column children to
 * the shared base-grid logic. The save-settings path depends on GetHideableColumns. It emits a
 * routine that loads the stored column list, copies each hideable column's visibility variable
 * into it, saves the list and then runs the hide/show routine. The load path wraps per-column
 * conditional class code in a Do Case over the grid's conditional row classes. The collection
 * properties rebuild their lists from the Columns children on every access, so the tree of child
 * nodes is the only state they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef pairs a key with a name pattern built on
    // {InternalName}; keys such as SelectedOrderBy and HideShowColumns are the same strings passed
    // to GetVariableName and GetCaseStatementCodeName below.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameDescription = "Name",
        InternalNameVisible = true,
        ManagesChildrenSet = true,
        CaptionProperties = "InternalName")]
    [ControlDef("ColumnFilterSections", ControlType.Method, ControlVisibilityType.Internal, "ColumnFilterSections_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Internal, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Internal, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Internal, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType.Method, ControlVisibilityType.Internal, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType.Method, ControlVisibilityType.Internal, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType.Method, ControlVisibilityType.Internal, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType.Method, ControlVisibilityType.Internal, "GridFiltersUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType.Internal, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType.Internal, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType.Internal, "GridTotals_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Internal, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Internal, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Internal, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Internal, "ExcelFileName_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Internal, "'Export_{InternalName}'", true)]
    [ControlDef("ExportControl", ControlType.Method, ControlVisibilityType.Internal, "Export_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Protected, "'ToggleContentView_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Appends the grid-specific part after the base code, in two independent parts: the
        // column-visibility save routine and the order-by restore line.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);
            if (GetAllowRuntimeColumnSelectionValue())
            {
                // The column list variable names (GridColumns, GridColumn) are resolved on the
                // source form node, not on the grid itself.
                WebFormNode source = FormUtil.GetSourceFormNode(this) as WebFormNode;
                IEnumerable<AttributeNode> hideableAtts;
                IEnumerable<VariableNode> hideableVars;
                IEnumerable<SDTVariableNode> hideableSDTVars;

                GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
                // When no column can be hidden, nothing is emitted here, so no
                // LoadAvailableColumns routine and no HideShowColumns call appear in the output.
                if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
                {
                    // The emitted block names a routine, loads the stored columns for &Pgmname and
                    // this grid's configuration name, loops over them and matches each column
                    // record by name.
                    sb.AppendLine("Do " + GetCaseStatementCodeName("LoadAvailableColumns"));
                    sb.AppendLine(String.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", source.GetVariableName("GridColumns"), FormUtil.GetVariableConfigurationName(this)));
                    sb.AppendLine(String.Format("For &{0} In &{1}", source.GetVariableName("GridColumn"), source.GetVariableName("GridColumns")));

                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in hideableAtts)
                    {
                        // Attribute columns are matched by their bare name: an attribute named
                        // CustomerName produces the key "CustomerName".
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.GetName(), source.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), source.GetVariableName("GridColumn")));
                    }
                    foreach (VariableNode var in hideableVars)
                    {
                        // Plain variable columns are matched with a leading "&": a variable named
                        // Total produces the key "&Total", which keeps it distinct from an
                        // attribute of the same name.
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.GetName(), source.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), source.GetVariableName("GridColumn")));
                    }
                    foreach (SDTVariableNode var in hideableSDTVars)
                    {
                        // SDT variable columns use the "SDT:" prefix and read their
                        // IsVisibleSDTVariable instead of IsVisibleVariable.
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.GetName(), source.GetVariableName("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), source.GetVariableName("GridColumn")));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    // The list is saved only after the loop has copied every visibility flag;
                    // HideShowColumns then runs last, so the grid is redrawn from the values just
                    // stored.
                    sb.AppendLine(String.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", source.GetVariableName("GridColumns"), FormUtil.GetVariableConfigurationName(this)));
                    sb.AppendLine(String.Format("Do {0}", GetCaseStatementCodeName("HideShowColumns")));
                }
            }
            // The selected order is restored only when both the order-by user control and its UI
            // are generated, because SelectedOrderBy belongs to that control.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                // Copies the order stored in the grid settings into the variable that drives the
                // order-by control.
                sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
            }
        }

        // A column counts as hideable only if it names a visibility variable and is not shown by
        // default. Variables and SDT variables must also have IsHideable set, while attributes
        // need only the first two conditions. The outputs are deferred Where queries, so they are
        // evaluated each time they are enumerated.
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(
                var => (!String.IsNullOrEmpty(var.IsVisibleVariable)
                && !var.ShowByDefault
                && var.IsHideable));

            hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(
                att => (!String.IsNullOrEmpty(att.IsVisibleVariable)
                && !att.ShowByDefault));

            hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(
                var => (!String.IsNullOrEmpty(var.IsVisibleSDTVariable)
                && !var.ShowByDefault
                && var.IsHideable));
        }


        // Adds each combo column's initialization code for the Load event, passing an empty string
        // and null as the other arguments.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize combo in SelectElements("Columns/Combo"))
            {
                sb.Append(combo.Initialize(String.Empty, Event_Type.Load, null));
            }
        }

        // Lazily yields only SDT columns that are both ReadOnly and AttributeMultiRow; all others
        // are skipped.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridSDTVariableNode node in this.GridSDTVariables)
            {
                if (node.ReadOnly && node.AttributeMultiRow)
                {
                    yield return node;
                }
            }
        }

        // Builds a new collection on every access from the Columns/Variable children, so changes
        // made to the returned collection do not persist on the node.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                foreach(VariableNode node in SelectElements("Columns/Variable"))
                {
                    variables.Add(node);
                }
                return variables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> sdtvariables = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode node in SelectElements("Columns/SDTVariable"))
                {
                    sdtvariables.Add(node);
                }
                return sdtvariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode node in SelectElements("Columns/Attribute"))
                {
                    attributes.Add(node);
                }
                return attributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> initializes = new BaseCollection<IInitialize>();
                // Gathers actions and combos together, because both take part in initialization.
                foreach (IInitialize node in SelectElements("Columns/Action | Columns/Combo"))
                {
                    initializes.Add(node);
                }
                return initializes;
            }
        }

        // This grid type always handles order selection itself.
        internal override bool HandlesOrderSelectionInGrid() 
        {
            return true; 
        }

        // Emits nothing unless the columns define conditional row or cell classes. Without row
        // classes, only the cell code is emitted, with a null row class, and the method returns.
        // With row classes, for example Odd when c1 and Even when c2, the output is Case c1, then
        // code using Odd, then Case c2, then code using Even, then Otherwise, then code using
        // null, then EndCase.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(gridColumnsNode))
            {
                if (!HasConditionalRowClasses())
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                    return;
                }

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + conditionalClass.Condition);
                    AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.Name);
                }
                sb.AppendLine("Otherwise");
                AppendChildConditionalClassCodeForRowClass(sb, null);
                sb.AppendLine("EndCase");
            }
        }

        // Emits the class code for one branch. rowClass is null for the Otherwise or no-row-class
        // case, and each child column type receives the same rowClass.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (ShouldIncludeRowSelection())
            {
                List<string> expressions = new List<string>();
                // The designer's selected-row class always comes first; the branch's row class is
                // appended only when it is non-empty.
                expressions.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowClass);
                if (!String.IsNullOrEmpty(rowClass))
                {
                    expressions.Add(rowClass);
                }

                // Combine vars
                string cellClassExpression = String.Join(" + !\" \" + ", expressions.Select(i => i).ToArray());
                // The expressions are joined with a space literal: SelectedRowClass Sel and
                // rowClass Odd give Sel + !" " + Odd, while a null rowClass leaves just Sel.
                sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + cellClassExpression);
            }

            // Children are visited in a fixed order: combos, actions, attributes, variables, then
            // SDT variables. This order sets the order of the generated statements.
            foreach (ComboNode comboNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                comboNode.AppendConditionalClassCodeForRowClass(sb, rowClass);
            }

            foreach (ActionNode actionNode in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                actionNode.AppendConditionalClassCodeForRowClass(sb, rowClass);
            }

            // Attributes, variables and SDT variables go through the collection properties, which
            // rebuild their lists from the Columns children on each call.
            foreach (AttributeNode gridAttNode in GridAttributes)
            {
                gridAttNode.AppendConditionalClassCodeForRowClass(sb, rowClass);
            }

            foreach (VariableNode gridVarNode in GridVariables)
            {
                gridVarNode.AppendConditionalClassCodeForRowClass(sb, rowClass);
            }

            foreach (SDTVariableNode gridSDTVarNode in GridSDTVariables)
            {
                gridSDTVarNode.AppendConditionalClassCodeForRowClass(sb, rowClass);
            }
        }
    }
}
