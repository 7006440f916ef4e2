/*
 * Generates script text for an action control placed on a web form. It produces the permission
 * check that hides the control, its initialization statements, show and hide statements, and the
 * body of its user event. Initialize filters by event type, the form's smooth UX flag, the form
 * generator and the parent node, and only then calls GenerateActionInitializationCode. That method
 * dispatches on the effective action type to the image, button or text builder. Every builder
 * appends to a caller-supplied StringBuilder, mostly putting TextBlockUtils.GetNL before each
 * statement. The class attributes declare the variables, methods and control whose names are
 * templated on InternalName.
 */
using System;
using System.Text;
using System.Linq;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Classes inheriting from <see cref="BaseStandaloneAction"/> can belong under the ActionsNode or a GroupNode from the WebFormGrid instead.
    /// </summary>
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.PrivateNoList, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicNoList, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNoList, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNoList, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'U_ConfirmNo({InternalName})'", false)]
    [ControlDef("ActionControl", ControlType_Enum.ActionType, ControlVisibilityType_Enum.NoList, "{InternalName}", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
    {
        /// <summary>
        /// Returns null regardless of which method definition is passed.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// With security on, this emits SDT load code and an If block that hides the control when
        /// the activity at position beforeIndex is not authorized. For example, beforeIndex 3
        /// checks ActivityList.Item(3) and yields afterIndex 4, so the next secured action reads
        /// the next list entry.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (!HasSecurityEnabled)
            {
                // Security off: the base class decides all three outputs and the return value.
                return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }

            StringBuilder sbLoad = new StringBuilder();
            StringBuilder sbCheckPermission = new StringBuilder();
            // The If line carries no leading newline, so the caller controls where the block
            // starts.
            sbCheckPermission.AppendFormat("If not {0}.ActivityList.Item({1}).IsAuthorized", ActivityInterfaceObjectName, beforeIndex.ToString());

            sbLoad.Append(GenerateSecuritySDTLoadCode());
            sbCheckPermission.Append(TextBlockUtils.GetNL());
            sbCheckPermission.Append(InternalName + ".Visible = False");
            sbCheckPermission.Append(TextBlockUtils.GetNL());
            sbCheckPermission.Append("EndIf");

            loadSDT = sbLoad.ToString();
            checkPermission = sbCheckPermission.ToString();
            // Exactly one activity slot is consumed per secured action.
            afterIndex = beforeIndex + 1;

            return true;
        }

        /// <summary>
        /// Returns an empty string unless every filter passes. With smooth UX, Refresh-time code is
        /// emitted and Start is skipped; without it, the reverse. Load-initialized actions emit
        /// only on Load. The checks run in order, so with smooth UX a Start event is rejected
        /// before the load check is reached.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // Computed once and shared by the first two checks.
            bool handlesSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            if (event_type == Event_Type.Refresh && !handlesSmoothUX)
            {
                return string.Empty;
            }
            if (event_type == Event_Type.Start && handlesSmoothUX)
            {
                return string.Empty;
            }
            // In the AginoDataViews generator, combo actions get no initialization here;
            // HideAction removes them from the combo instead.
            if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.AginoDataViews)
            {
                return string.Empty;
            }
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }

            // A parent ActionsNode that handles initialization itself takes over, so this action
            // emits nothing.
            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            GenerateActionInitializationCode(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Action types other than Image, Button and Text append nothing.
        /// </summary>
        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Image:
                    GenerateImageActionInitializationCode(sb);
                    break;
                case ActionTypeEnum.Button:
                    GenerateButtonActionInitializationCode(sb);
                    break;
                case ActionTypeEnum.Text:
                    GenerateTextActionInitializationCode(sb);
                    break;
            }
        }

        public void ShowAction(StringBuilder sb)
        {
            sb.Append(InternalName + ".Visible = True");
        }

        /// <summary>
        /// Combo actions under AginoDataViews are hidden by removing their item from the parent
        /// group's combo, prefixed by a newline. Other actions get a Visible assignment with no
        /// leading newline. Example: ComboName Cmb and InternalName Edit give
        /// &amp;Cmb.RemoveItem(!"Edit").
        /// </summary>
        public void HideAction(StringBuilder sb)
        {
            if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.AginoDataViews)
            {
                // For combo items, we use RemoveItem to hide them.
                sb.Append(TextBlockUtils.GetNL());
                // Relies on the parent being an ActionGroupNode that exposes the combo's name.
                sb.Append($"&{(Parent as ActionGroupNode).ComboName}.RemoveItem(!\"{InternalName}\")");
            }
            else
            {
                sb.Append(InternalName + ".Visible = False");
            }
        }

        /// <summary>
        /// A Hide disable type toggles Visible; every other disable type toggles Enabled. With a
        /// condition, the tooltip is set only in the true branch and cleared in Else. Without one,
        /// only the tooltip, if any, is written.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                string property;

                switch (DisableType)
                {
                    case DisableTypeEnum.Hide:
                        property = "Visible";
                        break;
                    default:
                        property = "Enabled";
                        break;
                }

                sb.Append(TextBlockUtils.GetNL());
                // The condition text is wrapped in parentheses exactly as returned.
                sb.Append("If (" + GetConditionText() + ")");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + "." + property + " = True");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append(InternalName + ".TooltipText = \"" + Tooltip + "\"");
                }

                sb.Append(TextBlockUtils.GetNL());
                sb.Append("Else");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + "." + property + " = False");

                sb.Append(TextBlockUtils.GetNL());
                // The tooltip is cleared in Else even when no tooltip was configured.
                sb.Append(InternalName + ".TooltipText = \"\"");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append("EndIf");
            }
            else if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + ".TooltipText = \"" + Tooltip + "\"");
            }
        }

        /// <summary>
        /// Text actions are driven through a variable (the &amp; prefix) whose value is the
        /// Caption. Hide sets caption and visibility in the If and blanks both in Else. Disable
        /// always writes caption and tooltip and toggles only Enabled. Any other disable type
        /// writes a comment line into the generated script.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                switch (DisableType)
                {
                    case DisableTypeEnum.Hide:
                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("If (" + GetConditionText() + ")");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + " = \"" + Caption + "\"");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + ".Visible = True");

                        if (!string.IsNullOrEmpty(Tooltip))
                        {
                            sb.Append(TextBlockUtils.GetNL());
                            sb.Append("&" + GetWebControlName() + ".Tooltiptext = \"" + Tooltip + "\"");
                        }

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("Else");

                        sb.Append(TextBlockUtils.GetNL());
                        // Blanks the caption so the hidden control shows no text.
                        sb.Append("&" + GetWebControlName() + " = !\"\"");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + ".Visible = False");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + ".Tooltiptext = \"\"");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("EndIf");
                        break;

                    case DisableTypeEnum.Disable:
                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + " = \"" + Caption + "\"");

                        if (!string.IsNullOrEmpty(Tooltip))
                        {
                            sb.Append(TextBlockUtils.GetNL());
                            sb.Append("&" + GetWebControlName() + ".Tooltiptext = \"" + Tooltip + "\"");
                        }

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("If (" + GetConditionText() + ")");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + ".Enabled = True");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("Else");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("&" + GetWebControlName() + ".Enabled = False");

                        sb.Append(TextBlockUtils.GetNL());
                        sb.Append("EndIf");
                        break;

                    default:
                        sb.Append(TextBlockUtils.GetNL());
                        // This line becomes part of the generated script, not C#.
                        sb.Append("// Disable type not supported for Text actions");
                        break;
                }
            }
            else
            {
                // Without a condition, caption and tooltip are written unconditionally.
                sb.Append(TextBlockUtils.GetNL());
                sb.Append("&" + GetWebControlName() + " = \"" + Caption + "\"");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append("&" + GetWebControlName() + ".Tooltiptext = \"" + Tooltip + "\"");
                }
            }
        }

        /// <summary>
        /// Image contents are resolved against TargetModel and inserted unquoted into FromImage.
        /// The property choice is the same as for buttons: Hide toggles Visible, anything else
        /// toggles Enabled.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            // Resolved before the condition check because both branches use it.
            string image = (string)Image.GetContents(this.TargetModel);
            string property;

            switch (DisableType)
            {
                case DisableTypeEnum.Hide:
                    property = "Visible";
                    break;
                default:
                    property = "Enabled";
                    break;
            }

            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                sb.Append(TextBlockUtils.GetNL());
                sb.Append("If (" + GetConditionText() + ")");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + ".FromImage(" + image + ")");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + "." + property + " = True");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append(InternalName + ".TooltipText = \"" + Tooltip + "\"");
                }

                sb.Append(TextBlockUtils.GetNL());
                sb.Append("Else");

                // Without a disable image, the Else branch keeps the enabled image and only flips
                // the property.
                if (DisableImage != null)
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append(InternalName + ".FromImage(" + (string)DisableImage.GetContents(this.TargetModel) + ")");
                }

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + "." + property + " = False");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + ".TooltipText = \"\"");

                sb.Append(TextBlockUtils.GetNL());
                sb.Append("EndIf");
            }
            else
            {
                sb.Append(TextBlockUtils.GetNL());
                sb.Append(InternalName + ".FromImage(" + image + ")");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append(InternalName + ".TooltipText = \"" + Tooltip + "\"");
                }
            }
        }

        /// <summary>
        /// Only actions outside an ActionGroupNode use their configured ActionType. Group members
        /// become Text inside grid columns and Button everywhere else.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            if (!(Parent is ActionGroupNode))
            {
                return ActionType;
            }

            if (IsInsideParentType<GridColumnsNode>())
            {
                return ActionTypeEnum.Text;
            }

            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Inside a grid, this emits row positioning and logging according to row selection, then
        /// activity logging and optional row expansion. It always ends by calling the user sub,
        /// with or without a grid.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            BaseGridNode gridNode = GetContainerGrid(this);

            if (gridNode != null)
            {
                // Starts empty and is passed to LogActionAccess for the multiple and none
                // selection modes.
                ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
                RowSelectionEnum rowSelection = EffectiveRowSelection();
                if (rowSelection == RowSelectionEnum.Single)
                {
                    // Single selection: the grid's current row is set from this control's cursor.
                    // Then each grid item that yields key data and a log expression is logged,
                    // followed by the configured ActivityLogItems.
                    sb.Append(gridNode.InternalName + "." + gridNode.CurrentRowVariableReference + " = " + gridNode.CursorAssignmentStart + InternalName + gridNode.CursorAssignmentEnd);
                    sb.Append(TextBlockUtils.SafeNewLine);
                    foreach (var gridItem in gridNode.GridItems)
                    {
                        string keyName;
                        string keyValue;
                        // Items without key log data are skipped silently.
                        if (!GetGridKeyItemLogData(gridItem, out keyName, out keyValue))
                            continue;

                        (string ActName, string ActValue) actExprItem;
                        // Items whose model yields no loggable expression are skipped as well.
                        if (!ActivityLog.GetExpressionToLog(gridItem.GetTypedModel(), keyName, keyValue, out actExprItem))
                            continue;

                        GenerateCallActivityLog(actExprItem.ActName, actExprItem.ActValue, sb);
                    }
                    foreach (var actExprItem in ActivityLogItems)
                        GenerateCallActivityLog(actExprItem.ActName, actExprItem.ActValue, sb);
                }
                else if (rowSelection == RowSelectionEnum.Multiple)
                {
                    // Multiple and None selection produce the same logging call.
                    LogActionAccess(sb, gridNode, gridKey);
                }
                else if (rowSelection == RowSelectionEnum.None)
                {
                    LogActionAccess(sb, gridNode, gridKey);
                }
                else
                {
                    // Debug.Fail acts only in debug builds; in release this mode simply emits no
                    // row logging.
                    Debug.Fail("Unhandled Row Selection mode in grid " + gridNode.Name + ".");
                }

                // The activity log block is appended only when a log class is configured.
                if (ActivityLogClass != ActivityLogEnum.NONE)
                    sb.Append(GenerateActivityLog(this.ModuleInternalName, ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, CmdCode));

                if ((gridNode != null) && (EffectiveExpandRow() == ExpandRowsEnum.To_Last_Selected || EffectiveExpandRow() == ExpandRowsEnum.To_First_Selected))
                {
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append("If (");
                    sb.Append(gridNode.InternalName + ".Expand");

                    switch (EffectiveExpandRow())
                    {
                        case ExpandRowsEnum.To_Last_Selected:
                            sb.Append(" < " + ((gridNode.FirstVisibleLine + gridNode.Lines - 1).ToString()));
                            break;

                        case ExpandRowsEnum.To_First_Selected:
                            sb.Append(" > 0");
                            break;
                    }

                    sb.Append(")");

                    sb.Append(TextBlockUtils.GetNL());
                    // The assignment is indented four spaces inside the generated If.
                    sb.Append("    " + gridNode.InternalName + ".Expand = " + (gridNode.FirstVisibleLine + gridNode.Lines - 1).ToString());
                    sb.Append(TextBlockUtils.GetNL());
                    sb.Append("EndIf");
                }
            }

            sb.Append(TextBlockUtils.GetNL());
            // The sub name is resolved from the UserSub method definition declared on this class.
            sb.Append("Do " + GetName(ReferenceFilters.MethodForEvent, "UserSub"));
        }
    }
}
