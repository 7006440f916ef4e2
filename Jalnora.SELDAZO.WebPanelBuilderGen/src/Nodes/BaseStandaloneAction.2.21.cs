/*
 * Generates code text (event handlers, subroutines and commented helper blocks) for a standalone
 * action node in a web panel design tree. Each tagged generator method looks at the node's
 * container (Matrix), its event type, action type and confirm setting. It then returns either a
 * fragment built in a StringBuilder, or null when no code applies. Grid-related fragments read
 * variable and subroutine names from the nearest BaseGridNode ancestor and emit loops over grid
 * lines matched by key values. The action body itself comes from
 * GenerateMainMethodContentForAction and DoUserEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.IO.Files;

using Jalnora.SELDAZO.Common.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

    [ControlDef("ActionControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]

    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty {   
    /// <summary>
    /// Click handler code is produced only for a text or image action placed in a
    /// LayoutContentNode. Enter-event actions and actions inside ActionsNode or ActionGroupNode get
    /// null, and any other container also gets null.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("ClickEvent")]
    public string GenerateClickEventCode() {
            // Enter-triggered actions never get a click handler.
            if (EventType == BaseStandaloneAction.EventTypeEnum.Enter) {
                return null;
            }
            // Actions in action bars or groups get their code from the Event generator instead.
            if (this.Matrix is ActionsNode || this.Matrix is ActionGroupNode) {
                return null;
            }
            else if (this.Matrix is LayoutContentNode && (this.ActionType == BaseStandaloneAction.ActionTypeEnum.Text || this.ActionType == BaseStandaloneAction.ActionTypeEnum.Image)) {
                return this.GenerateMainMethodContentForAction();
            }
            return null;
    }

    /// <summary>
    /// When NeedSetRowPositionSubrutine is set, builds a loop over the grid whose If condition ANDs
    /// one Equal(&amp;X, X_Position) per grid item with FormPositionAssigned. The item source
    /// depends on GridType. For example, positioned attributes CustomerId and OrderId give "If
    /// Equal(&amp;CustomerId, CustomerId_Position) and Equal(&amp;OrderId, OrderId_Position)".
    /// </summary>
    [BaseDesignerNodeMethodImplementer("SetRowPosition")]
    public string GenerateSetRowPositionCode() {
        StringBuilder result;

        if (this.NeedSetRowPositionSubrutine) {
            // A BaseGridNode ancestor is required, because GridType is read from it right away.
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            IEnumerable<string> keyMatchCollection;
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable) {
                // Base-table grids take key names from each attribute's AttributeName property.
                keyMatchCollection = baseGridNode.GridAttributes.Where(item => item.FormPositionAssigned).Select(attr => "Equal(&" + attr.GetPropertyValueString("AttributeName") + ", " + attr.GetPropertyValueString("AttributeName") + "_Position)");

                result = new StringBuilder();
                result.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetPropertyValueString("Grid"));
                // With no positioned items, string.Join returns an empty string, so the If line
                // carries no condition.
                result.AppendLine("If " + string.Join(" and ", keyMatchCollection.ToArray()));
                this.DoUserEvent(result);
                // Only the base-table branch exits the loop after the first matching line; the SDT
                // and variable branches keep scanning all lines.
                result.AppendLine("Exit");
                result.AppendLine("EndIf");
                result.AppendLine("EndFor");
            }
            else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid) {
                // Cast throws InvalidCastException if a positioned item is not an SDTVariableNode.
                keyMatchCollection = baseGridNode.GridSDTVariables.Where(item => item.FormPositionAssigned).Cast<SDTVariableNode>().Select(attr => "Equal(&" + attr.GetPropertyValueString("Name") + ", " + attr.GetPropertyValueString("Name") + "_Position)");

                result = new StringBuilder();
                result.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetPropertyValueString("Grid"));
                result.AppendLine("If " + string.Join(" and ", keyMatchCollection.ToArray()));
                this.DoUserEvent(result);
                result.AppendLine("EndIf");
                result.AppendLine("EndFor");
            }
            else {
                // Every other grid type falls back to GridVariables and their Name property.
                keyMatchCollection = baseGridNode.GridVariables.Where(item => item.FormPositionAssigned).Select(attr => "Equal(&" + attr.GetPropertyValueString("Name") + ", " + attr.GetPropertyValueString("Name") + "_Position)");

                result = new StringBuilder();
                result.AppendLine("For Each line in " + this.GetParent<BaseGridNode>().GetPropertyValueString("Grid"));
                result.AppendLine("If " + string.Join(" and ", keyMatchCollection.ToArray()));
                this.DoUserEvent(result);
                result.AppendLine("EndIf");
                result.AppendLine("EndFor");
            }
        } else {
            return null;
        }
        return result.ToString();
    }

    /// <summary>
    /// Produces the cancel subroutine only for a conditional confirm that also has
    /// GenerateConfirmNoSubroutine set. Its body is just a comment saying when it runs.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("ConfirmNo")]
    public string GenerateConfirmNoSubroutineCode() {
        if (this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine) {
            StringBuilder result = new StringBuilder();

            result.AppendLine(@"// This subrutine is executed when the user cancels the confirmation dialog");

            return result.ToString();
        }
        return null;
    }

    /// <summary>
    /// For a conditional confirm, emits two commented sample assignments followed by one live
    /// assignment, joined by CRLF. If the form's names were Req and Msg, the output lines are
    /// //&amp;Req = True, //&amp;Msg = ".........", &amp;Req = True.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
    public string GenerateRequiredConfirmHelperCode() {
        if (this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional) {
            // The form of the root is assumed to be a WebFormNode; any other type makes form null.
            WebFormNode form = this.GetFormOf(this.Root) as WebFormNode;
            return string.Format("//&{0} = True\r\n//&{1} = \".........\"",
                             form.GetPropertyValueString("ConfirmationRequired"),
                             form.GetPropertyValueString("ConfirmMessage"))
                             +
                             string.Format("\r\n&{0} = True",
                             form.GetPropertyValueString("ConfirmationRequired")); ;
        }
        return null;
    }

    /// <summary>
    /// Builds commented guidance for grid row-selection actions. A grid is found only for an action
    /// directly in an ActionsNode, or in an ActionGroupNode inside an ActionsNode, whose parent is
    /// a BaseGridNode. Otherwise the result is an empty string rather than null.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("UserSub")]
    public string GenerateUserSubHelperCode() {
        StringBuilder sbHelp = new StringBuilder();
        BaseGridNode baseGridNode = null;

        if (this.Matrix is ActionsNode) {
            baseGridNode = this.Matrix.Parent as BaseGridNode;
        }
        else if (this.Matrix is ActionGroupNode && this.Matrix.Parent is ActionsNode) {
            baseGridNode = this.Matrix.Parent.Parent as BaseGridNode;
        }

        // No grid, or an effective row selection of None, leaves the helper empty.
        if (baseGridNode != null && this.EffectiveRowSelection() != BaseStandaloneAction.RowSelectionEnum.None) {
            if (this.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single) {
                as_AddSelectedItemHelpToSB(baseGridNode, sbHelp);
                sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                as_CloseSelectedItemHelpInSB(baseGridNode, sbHelp);
            } else if (as_UsesSelectedItemsSDT(baseGridNode)) {
                as_AddSelectedItemsHelpToSB(baseGridNode, sbHelp);
                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
                as_CloseSelectedItemsHelpInSB(baseGridNode, sbHelp);
            } else {
                // Any other multi-row case uses the iterator-subroutine helper.
                this.GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }
        }

        return sbHelp.ToString();
    }
    
    /// <summary>
    /// Appends the names of non-read-only grid item variables, maxVariablesPerLine per line. Each
    /// line starts with "////\t\t&amp;" and later names use ", &amp;". For five editable items A to
    /// E with a limit of 3, the output is "////\t\t&amp;A, &amp;B, &amp;C" then "////\t\t&amp;D,
    /// &amp;E", each ending with a newline.
    /// </summary>
    void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine) {
        int variableCounter = 0;
        foreach (IGridItem item in baseGridNode.GridItems) {
            // Read-only items are skipped without advancing the counter.
            if (item.GetGridItemGridVariable().ReadOnly) {
                continue;
            }
            variableCounter++;
            if (variableCounter == 1) {
                sbHelp.Append("////\t\t&" + item.GetGridItemVariable().Name);
            }
            else {
                sbHelp.Append(", &" + item.GetGridItemVariable().Name);
            }
            // Resetting to zero makes the next name start a fresh prefixed line.
            if (variableCounter == maxVariablesPerLine) {
                variableCounter = 0;
                sbHelp.AppendLine("");
            }
        }
        // Ends a final partial line; a full last line already got its newline.
        if (variableCounter != 0) {
            sbHelp.AppendLine("");
        }
    }

    /// <summary>
    /// Writes a commented loop that uses the grid's iterator subroutine names. GetNextMultirowItem
    /// is called once before the Do While and again at the end of each pass, so MultiRowHasNext is
    /// checked after every fetch.
    /// </summary>
    public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode) {
        
        sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueString("ResetMultirowIterator"));
        sbHelp.AppendLine("// Do " + baseGridNode.GetPropertyValueString("GetNextMultirowItem"));
        sbHelp.AppendLine("// Do While &" + baseGridNode.GetPropertyValueString("MultiRowHasNext") + " = True");
        sbHelp.AppendLine("//\t\t<Specific User Code, you can use all grid variables and attributes>");
        sbHelp.AppendLine("//\t\tDo " + baseGridNode.GetPropertyValueString("GetNextMultirowItem"));
        sbHelp.AppendLine("// EndDo");
    }

    /// <summary>
    /// Returns the main event code unless one of four cases applies: an Enter-event action, a group
    /// action in a single-screen form, a text or image action in layout content (handled by the
    /// click event), or an action in a merged ActionsNode.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("Event")]
    public string GenerateMainMethodForAction() {
        if (EventType == BaseStandaloneAction.EventTypeEnum.Enter) {
            return null;
        }
        if (this.Matrix is ActionGroupNode) {
            WebFormNode webForm = this.GetFormOf(this.Root) as WebFormNode;
            // Only single-screen forms suppress the event for grouped actions; other generator
            // categories fall through to the main content.
            if(webForm.GetGeneratorCategory() == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SingleScreen)
                return null;
        }
        else if (this.Matrix is LayoutContentNode && (this.ActionType == BaseStandaloneAction.ActionTypeEnum.Text || this.ActionType == BaseStandaloneAction.ActionTypeEnum.Image)) {
            return null;
        }
        else if (this.Matrix is ActionsNode && (this.Matrix as ActionsNode).IsMergeAction) {
            return null;
        }

        return this.GenerateMainMethodContentForAction();
    }

    /// <summary>
    /// Emits code that clears IsSelected on selected items. The "AllSelectedRows" scope clears it
    /// on every element of the AllSelectedItems collection. Any other scope loops each selected
    /// item over the grid lines, applies the grid's key-match condition and clears the flag,
    /// exiting the inner loop after the first match.
    /// </summary>
    public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope) {
        if (rowSelectionScope == "AllSelectedRows") {
            sb.AppendLine("For &" + baseGridNode.GetPropertyValueString("SelectedItem") + " in &" + baseGridNode.GetPropertyValueString("AllSelectedItems") );
            sb.AppendLine("&" + baseGridNode.GetPropertyValueString("SelectedItem") + ".IsSelected = False");
            sb.AppendLine("EndFor");        
        }
        else {
            sb.AppendLine("For &" + baseGridNode.GetPropertyValueString("SelectedItem") + " in &" + baseGridNode.GetPropertyValueString("AllSelectedItems") );
            sb.AppendLine("For Each Line in " + baseGridNode.GetPropertyValueString("Grid"));
            // The key-match condition compares the grid's key expressions with the SelectedItem
            // variable name, which is read as a raw property value cast to string.
            baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetPropertyValue("SelectedItem"));
            sb.AppendLine("&" + baseGridNode.GetPropertyValueString("SelectedItem") + ".IsSelected = False");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndFor");
        }
    }
    }
}
