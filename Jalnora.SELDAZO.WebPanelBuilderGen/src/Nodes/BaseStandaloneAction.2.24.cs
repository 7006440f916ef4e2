/*
 * Builds snippets of generated source text for a standalone action node: event bodies, subroutines
 * and help comments, each returned as a string, or null when the action's settings rule that
 * member out. Each public generator method is marked with BaseDesignerNodeMethodImplementer under
 * a member name; most of those names match the MethodDef attributes on the class. The methods walk
 * up the parent chain to find the enclosing grid or web form. They read generated variable names
 * from that node through GetProperty and append lines to a StringBuilder. The two static helpers
 * write multiple-selection loops into a builder the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Agent, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Metodo que genera el codigo de ConfirmNo

        /// <summary>
        /// Returns a single fixed comment line only when confirmation is Conditional and
        /// GenerateConfirmNoSubroutine is also set; any other combination yields null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoSubroutineCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
            {
                StringBuilder sbHelp = new StringBuilder();
                sbHelp.AppendLine(
                    "// This subrutine is executed when the user cancels the confirmation dialog");
                return sbHelp.ToString();
            }

            return null;
        }
        #endregion

        #region Metodo que genera el codigo de RequiredConfirm

        /// <summary>
        /// For Conditional confirmation, produces two commented-out sample assignments
        /// (confirmation flag and message), then one live line setting the confirmation flag to
        /// True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // The variable names come from the web form that owns this action, not from the
                // action itself, so renaming them on the form changes this output.
                WebFormNode webForm = this.Parent.GetWebForm() as WebFormNode;
                return String.Format("//&{0} = True\r\n//&{1} = \".........\"",
                        webForm.GetProperty("ConfirmationRequired"),
                        webForm.GetProperty("ConfirmMessage"))
                    + String.Format("\r\n&{0} = True", webForm.GetProperty("ConfirmationRequired"));
            }

            return null;
        }
        #endregion

        #region Metodo que genera el codigo de SetRowPosition
        /// <summary>
        /// Returns null when NeedSetRowPositionSubrutine is false. Otherwise it emits a loop over
        /// the grid's lines whose If condition joins the for-each names with " and ". For example,
        /// names A and B give "If A and B"; a grid with no matching items gives a bare "If".
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            if (!NeedSetRowPositionSubrutine)
                return null;

            BaseGridNode grid = this.GetParent<BaseGridNode>();

            // The grid type decides which collection supplies the condition names; only the
            // entries implementing the matching InFor_Each interface are kept.
            switch (grid.GetGridType())
            {
                // Base-table grids use attribute names. This is the only branch that writes Exit
                // after the user event, so the loop stops at the first matching line.
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    {
                        IEnumerable<string> variables =
                            from att in grid.GridAttributes
                            where att is IGridAttributeInFor_EachNode
                            select (att as IGridAttributeInFor_EachNode).ForEachAttributeName;

                        sbHelp.AppendLine("For Each line in " + grid.GetControlName("Grid"));
                        sbHelp.AppendLine("If " + String.Join(" and ", variables.ToArray()));
                        // DoUserEvent appends into the same builder, so its output must land
                        // between the If line and the closing lines written after it.
                        this.DoUserEvent(sbHelp);
                        sbHelp.AppendLine("Exit");
                        sbHelp.AppendLine("EndIf");
                        sbHelp.AppendLine("EndFor");

                    }
                    break;

                // SDT grids take names from GridSDTVariables. With no Exit here, the user event
                // code runs for every line that matches.
                case BaseGridNode.GridType_Enum.SDTGrid:
                    {
                        IEnumerable<string> variables =
                            from att in grid.GridSDTVariables
                            where att is IGridSDTVariableInFor_EachNode
                            select (att as IGridSDTVariableInFor_EachNode).ForEachVariableName;

                        sbHelp.AppendLine("For Each line in " + grid.GetControlName("Grid"));
                        sbHelp.AppendLine("If " + String.Join(" and ", variables.ToArray()));
                        this.DoUserEvent(sbHelp);
                        sbHelp.AppendLine("EndIf");
                        sbHelp.AppendLine("EndFor");

                    }
                    break;

                // Any other grid type falls back to GridVariables, again without Exit.
                default:
                    {
                        IEnumerable<string> variables =
                            from att in grid.GridVariables
                            where att is IGridVariableInFor_EachNode
                            select (att as IGridVariableInFor_EachNode).ForEachVariableName;

                        sbHelp.AppendLine("For Each line in " + grid.GetControlName("Grid"));
                        sbHelp.AppendLine("If " + String.Join(" and ", variables.ToArray()));
                        this.DoUserEvent(sbHelp);
                        sbHelp.AppendLine("EndIf");
                        sbHelp.AppendLine("EndFor");

                    }
                    break;
            }

            return sbHelp.ToString();
        }
        #endregion

        #region Métodos que generan el  código del subrutina "User"


        /// <summary>
        /// Metodo que crea un string con la documentación a incluir dentro
        /// de la subrutina de usuario de esta accion.
        /// <remarks>
        /// Contiene la documentación de la subrutina en GeneXus 
        /// </remarks>
        /// </summary>
        /// <returns></returns>		
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            // Unlike the other generators, this one returns an empty string rather than null when
            // nothing applies.
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode grid = null;

            // A grid is found only when the action sits in an ActionsNode directly under a grid,
            // or in an ActionGroupNode inside such an ActionsNode. Any other placement leaves grid
            // null, and no help text is produced.
            if ((this.GetParent() is ActionsNode) && (this.GetParent().GetParent() is BaseGridNode))
            {
                grid = this.GetParent().GetParent() as BaseGridNode;
            }
            else if ((this.GetParent() is ActionGroupNode) && (this.GetParent().GetParent() is ActionsNode)
                && (this.GetParent().GetParent().GetParent() is BaseGridNode))
            {
                grid = this.GetParent().GetParent().GetParent() as BaseGridNode;
            }

            // Single selection wraps one comment line in the grid's single-selection help.
            // Automatic multiple selection lists the selected variables. Any other multiple
            // selection falls back to the iterator-style help.
            if (grid != null && this.EffectiveRowSelection() != RowSelectionEnum.None)
            {
                if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    grid.AppendSingleSelectionHelpStart(sbHelp);
                    sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    grid.AppendSingleSelectionHelpEnd(sbHelp);
                }
                else if (grid.IsMultipleSelectionAutomatic())
                {
                    grid.AppendMultipleSelectionHelpStart(sbHelp);
                    sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                    // Lists the selected grid variables three per comment line.
                    this.PutSelectedHelpItemsInLine(sbHelp, grid, 3);
                    grid.AppendMultipleSelectionHelpEnd(sbHelp);
                }
                else
                {
                    this.GenerateDeprecatedUserSubHelperCode(sbHelp, grid);
                }
            }

            return sbHelp.ToString();

        }

        /// <summary>
        /// Writes a commented loop from the grid's iterator property names: reset, fetch the first
        /// item, loop while another item exists, user code, fetch the next item.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendLine("// Do " + baseGridNode.GetProperty("ResetMultirowIterator"));
            sbHelp.AppendLine("// Do " + baseGridNode.GetProperty("GetNextMultirowItem"));
            sbHelp.AppendLine("// Do While &" + baseGridNode.GetProperty("MultiRowHasNext") + " = True");
            sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetProperty("GetNextMultirowItem"));
            sbHelp.AppendLine("// EndDo");
        }

        #region help methods para GenerateUserSubHelperCode

        /// <summary>
        /// Coloca los items seleccionados en el momento de la llamada al boton en una linea y crea comentarios correspondientes
        /// </summary>
        /// <param name="sbHelp"></param>
        /// <param name="baseGridNode"></param>
        /// <param name="maxVariablesPerLine"></param>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            // Counts the selected items on the current output line. The first item on a line gets
            // the comment prefix; later ones get a comma separator.
            int varsInLine = 0;

            foreach (IGridItem item in baseGridNode.GridItems)
            {
                if (!item.Selected)
                    continue;

                varsInLine++;

                if (varsInLine == 1)
                    sbHelp.Append("////\t\t&" + item.VariableName);
                else
                    sbHelp.Append(", &" + item.VariableName);

                // When the line reaches the limit, it ends the line and resets the count. With
                // five selected items A to E and a limit of 3, this gives "&A, &B, &C" on one line
                // and "&D, &E" on the next.
                if (varsInLine == maxVariablesPerLine)
                {
                    varsInLine = 0;
                    sbHelp.AppendLine();
                }
            }

            // Closes a partly filled last line. When nothing is selected, nothing at all is
            // appended.
            if (varsInLine != 0)
                sbHelp.AppendLine();
        }


        #endregion

        #endregion

        #region Métodos que generan el codigo del método principal del evento de la acción

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            // Each check below returns null when it matches, and only an action passing all of
            // them gets content from GenerateMainMethodContentForAction. Enter-type events never
            // produce an event body here.
            if (this.EventType == EventTypeEnum.Enter)
            {
                return null;
            }

            // Grouped actions produce no body when the owning form generates HTMLJavaScript code.
            if (this.GetParent() is ActionGroupNode)
            {
                WebFormNode webForm = this.Parent.GetWebForm() as WebFormNode;
                if (webForm.GetCodeTypeToGenerate() == WebFormGenerators_Enum.HTMLJavaScript)
                {
                    return null;
                }
            }

            // Image and Text actions placed directly in layout content get no event body; other
            // action types there continue to the later checks.
            if (this.GetParent() is LayoutContentNode)
            {
                if ((this.ActionType == ActionTypeEnum.Image))
                {
                    return null;
                }

                if (this.ActionType == ActionTypeEnum.Text)
                {
                    return null;
                }
            }

            // Actions in an ActionsNode that reports IsPartControl are skipped as well.
            if ((this.GetParent() is ActionsNode) && (((ActionsNode)this.GetParent()).IsPartControl()))
            {
                return null;
            }

            return this.GenerateMainMethodContentForAction();
        }

        /// <summary>
        /// Genera el codigo que borra la marca de los items seleccionados en un grid tipo multAutomatica
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="baseGridNode"></param>
        /// <param name="rowSelectionScope"></param>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope)
        {
            // rowSelectionScope must not be null, because Equals is called on it, and the
            // comparison against "AllSelectedRows" is exact and case-sensitive.
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)baseGridNode;
            if (rowSelectionScope.Equals("AllSelectedRows"))
            {
                // For the all-rows scope, every item in the selected-items collection has
                // IsSelected cleared, with no grid scan.
                sb.AppendLine("For &" + baseDesignerNode.GetProperty("SelectedItem") + " in &" + baseDesignerNode.GetProperty("AllSelectedItems"));
                sb.AppendLine("&" + baseDesignerNode.GetProperty("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                // For other scopes, each selected item is cleared only when some grid line matches
                // its keys. The match condition is written by
                // GenerateSelectedKeysMatchSDTConditionInIf, and the EndIf appended afterwards
                // closes it.
                sb.AppendLine("For &" + baseDesignerNode.GetProperty("SelectedItem") + " in &" + baseDesignerNode.GetProperty("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (String)baseDesignerNode.GetProperty("SelectedItem"));
                sb.AppendLine("&" + baseDesignerNode.GetProperty("SelectedItem") + ".IsSelected = False");
                // Exit leaves the inner grid loop after the first matching line, so each item is
                // handled at most once.
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }
        /// <summary>
        /// genera el codigo de seleccion multiple en grid tipo multAutomatica
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="baseGridNode"></param>
        /// <param name="rowSelectionScope"></param>
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, String rowSelectionScope)
        {
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)baseGridNode;
            // With the all-rows scope, the whole selected-items collection is assigned in one
            // line, so no filtering takes place.
            if (rowSelectionScope.Equals("AllSelectedRows"))
            {
                sb.AppendLine("&" + baseDesignerNode.GetProperty("SelectedItems")
                    + " = &" + baseDesignerNode.GetProperty("AllSelectedItems"));
            }
            else
            {
                // Otherwise it starts from an empty collection and adds each selected item whose
                // keys match a line in the grid.
                sb.AppendLine("&" + baseDesignerNode.GetProperty("SelectedItems") + " = new()");

                sb.AppendLine("For &" + baseDesignerNode.GetProperty("SelectedItem") + " in &" + baseDesignerNode.GetProperty("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlName("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb,
                    baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(),
                    (String)baseDesignerNode.GetProperty("SelectedItem")
                );
                sb.AppendLine("&" + baseDesignerNode.GetProperty("SelectedItems")
                    + ".Add(&" + baseDesignerNode.GetProperty("SelectedItem") + ")");
                // Exit after Add stops the line scan, so an item matching several lines is still
                // added only once.
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }

        }
        #endregion

    }
}
