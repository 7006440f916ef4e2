/*
 * Emits the generated event code that a standalone action on a web form needs: a security check
 * that can hide the control, initialization code chosen by the effective action type (button,
 * image or text), show and hide statements, and a user event body that logs activity and then
 * calls the user subroutine. Every method either appends lines to a caller-supplied StringBuilder
 * or returns strings. The output is built from node properties such as InternalName, Caption,
 * Tooltip, DisableType and the condition text. IInitialize.Initialize first decides whether
 * initialization belongs in the current event, then delegates to GenerateActionInitializationCode.
 * The security code treats beforeIndex as this action's slot in the root's activity list and
 * reports the next slot through afterIndex.
 */
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers.TypeMappings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Omi;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Omi.Design;
using Jalnora.Common.Helpers;
using LanviRa.Utils.Validations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicProtected, "{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("ConfirmNo", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicProtected, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicProtected, "&{InternalName}_Action.Click", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserCode, MethodVisibilityType_Enum.PublicProtected, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.PublicProtected, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Security

        /// <summary>
        /// With security enabled, returns true together with the load snippet and the permission
        /// check; otherwise the base implementation sets all three out values. For example,
        /// beforeIndex 3 yields a check on item 3 of the activity list variable and afterIndex 4,
        /// so the next action gets the following slot.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sbLoadSDT = new StringBuilder();
            StringBuilder sbCheckPermission = new StringBuilder();

            if (HasSecurityEnabled)
            {
                afterIndex = beforeIndex + 1;

                sbCheckPermission = new StringBuilder();
                // The generated check only hides the control when the entry at beforeIndex is not
                // authorized; it never sets the control visible.
                sbCheckPermission.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetCodeVariableName("ActivityList"), beforeIndex));
                sbCheckPermission.AppendLine(string.Format("{0}.Visible = False", InternalName));
                sbCheckPermission.Append("EndIf");

                sbLoadSDT.Append(GenerateSecuritySDTLoadCode());

                loadSDT = sbLoadSDT.ToString();
                checkPermission = sbCheckPermission.ToString();

                return true;
            }

            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        #endregion

        #region IInitialize

        /// <summary>
        /// Returns an empty string in five cases. The first two are Refresh without smooth UX and
        /// Start with smooth UX, so initialization lands in Start or Refresh depending on that
        /// setting. The others are a combo action under the adaptive generator, a load-initialized
        /// action in any event other than Load, and a parent ActionsNode that handles
        /// initialization itself.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool isSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Refresh && !isSmoothUX)
                return String.Empty;

            if (event_type == Event_Type.Start && isSmoothUX)
                return String.Empty;

            // Under the adaptive generator a combo action is an item of its group's combo rather
            // than its own control, as HideAction shows, so there is nothing to initialize here.
            if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Adaptive)
                return String.Empty;

            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
                return String.Empty;

            if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInitialization)
                return String.Empty;

            this.GenerateActionInitializationCode(sb);

            return sb.ToString();
        }



        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            // Enum values other than Button, Image and Text emit nothing.
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Button: GenerateButtonActionInitializationCode(sb); break;
                case ActionTypeEnum.Image: GenerateImageActionInitializationCode(sb); break;
                case ActionTypeEnum.Text: GenerateTextActionInitializationCode(sb); break;
            }
        }

        public void ShowAction(StringBuilder sb)
        {
            sb.AppendLine(string.Format("{0}.Visible = True", InternalName));
        }

        /// <summary>
        /// Inside an adaptive combo, hiding removes the item from the parent group's combo variable
        /// by Name. For example, Name "Delete" emits a RemoveItem call with !"Delete". Everywhere
        /// else it sets Visible to False on the control.
        /// </summary>
        public void HideAction(StringBuilder sb)
        {
            if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Adaptive)
            {
                ActionGroupNode combo = Parent as ActionGroupNode;
                sb.AppendLine("&" + combo.GetCodeVariableName("Combo") + ".RemoveItem(!\"" + Name + "\")");
            }
            else
            {
                sb.AppendLine(string.Format("{0}.Visible = False", InternalName));
            }
        }


        #endregion

        #region Auxs

        /// <summary>
        /// DisableType None toggles Visible; any other DisableType toggles Enabled instead. With a
        /// condition the code emits If/Else/EndIf: the true branch sets the property True and the
        /// tooltip, and the false branch sets it False and clears the tooltip. Without a condition
        /// only the tooltip is emitted, and the property is left as designed.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            string property = "Visible";
            if (DisableType != DisableTypeEnum.None)
                property = "Enabled";

            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine("If (" + GetConditionText() + ")");
                sb.AppendLine(InternalName + "." + property + " = True");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(string.Format("{0}.TooltipText = \"{1}\"", InternalName, Tooltip));
                }
                sb.AppendLine("Else");
                sb.AppendLine(InternalName + "." + property + " = False");
                sb.AppendLine(string.Format("{0}.TooltipText = \"\"", InternalName));
                sb.AppendLine("EndIf");
            }
            else if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendLine(string.Format("{0}.TooltipText = \"{1}\"", InternalName, Tooltip));
            }
        }

        /// <summary>
        /// Text actions write the caption into the variable given by GetControlReference, prefixed
        /// with &amp;. Without a condition it emits the caption plus an optional tooltip. With
        /// DisableType None, the false branch blanks the caption, hides the variable and clears the
        /// tooltip.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine("&" + GetControlReference() + " = \"" + Caption + "\"");
                if (!string.IsNullOrEmpty(Tooltip))
                    sb.AppendLine("&" + GetControlReference() + ".Tooltiptext = \"" + Tooltip + "\"");
                return;
            }

            switch (DisableType)
            {
                case DisableTypeEnum.None:
                    sb.AppendLine("If (" + GetConditionText() + ")");
                    sb.AppendLine("&" + GetControlReference() + " = \"" + Caption + "\"");
                    sb.AppendLine("&" + GetControlReference() + ".Visible = True");
                    if (!string.IsNullOrEmpty(Tooltip))
                        sb.AppendLine("&" + GetControlReference() + ".Tooltiptext = \"" + Tooltip + "\"");
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetControlReference() + " = !\"\"");
                    sb.AppendLine("&" + GetControlReference() + ".Visible = False");
                    sb.AppendLine("&" + GetControlReference() + ".Tooltiptext = \"\"");
                    sb.AppendLine("EndIf");
                    break;
                // Disable sets the caption and tooltip unconditionally and puts only Enabled under
                // the condition.
                case DisableTypeEnum.Disable:
                    sb.AppendLine("&" + GetControlReference() + " = \"" + Caption + "\"");
                    if (!string.IsNullOrEmpty(Tooltip))
                        sb.AppendLine("&" + GetControlReference() + ".Tooltiptext = \"" + Tooltip + "\"");

                    sb.AppendLine("If (" + GetConditionText() + ")");
                    sb.AppendLine("&" + GetControlReference() + ".Enabled = True");
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetControlReference() + ".Enabled = False");
                    sb.AppendLine("EndIf");
                    break;
                // Other disable types put a comment line into the generated code instead of any
                // logic.
                default:
                    sb.AppendLine("// Disable type not supported for Text actions");
                    break;
            }
        }

        /// <summary>
        /// The enabled image reference is resolved once and reused in both paths. Visible or
        /// Enabled is chosen from DisableType, just as for buttons.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            string enabledImage = (string)GetImageReference(Image, FormDesignerPart.Model);

            string property = "Visible";
            if (DisableType != DisableTypeEnum.None)
                property = "Enabled";

            // Without a condition the image and tooltip are set unconditionally, and visibility is
            // left untouched.
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine(InternalName + ".FromImage(" + enabledImage + ")");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(InternalName + ".TooltipText = \"" + Tooltip + "\"");
                }
                return;
            }

            sb.AppendLine("If (" + GetConditionText() + ")");
            // Default image: the enabled one.
            sb.AppendLine(InternalName + ".FromImage(" + enabledImage + ")");
            sb.AppendLine(InternalName + "." + property + " = True");
            if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendLine(InternalName + ".TooltipText = \"" + Tooltip + "\"");
            }
            sb.AppendLine("Else");

            // Disabled
            if (DisableImage != null)
            {
                // Without a DisableImage the false branch keeps whatever image is shown and only
                // flips the property.
                sb.AppendLine(InternalName + ".FromImage(" + GetImageReference(DisableImage, FormDesignerPart.Model) + ")");
            }

            sb.AppendLine(InternalName + "." + property + " = False");
            sb.AppendLine(InternalName + ".TooltipText = \"\"");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Inside an ActionGroupNode the node's own Type is ignored. The result is Text when any
        /// ancestor is a GridColumnsNode and Button otherwise. Outside a group, Type is used as is.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            if (Parent is ActionGroupNode)
            {
                if (IsInsideParentType<GridColumnsNode>())
                    return ActionTypeEnum.Text;
                else
                    return ActionTypeEnum.Button;
            }
            else
            {
                return this.Type;
            }
        }

        #endregion

        /// <summary>
        /// Activity logging comes first, and the Do of the user subroutine is always appended last.
        /// Outside a grid, one LogActivity call is made with all the logging settings. Inside a
        /// grid, the effective row selection decides how logging is wrapped.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            //Activity Logging Generate
            BaseGridNode grid = GetContainerGrid(this);
            if (grid == null)
            {
                // We couldn't find a valid Grid container. Grid will be null
                ReportBuilderParser.LogActivity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, IdString, sb);
            }
            else
            {
                // A fresh GridKey is created for each call and is passed to LogActionAccess in the
                // None and Single cases.
                LanviRa.Utils.ActivityLog.GridKey gridKey = new LanviRa.Utils.ActivityLog.GridKey();
                RowSelectionEnum rowSelection = this.EffectiveRowSelection();
                switch (rowSelection)
                {
                    case BaseStandaloneAction.RowSelectionEnum.None:
                        this.LogActionAccess(sb, grid, gridKey);
                        break;
                    // Single wraps logging between SetRowPosition and RestoreRowPosition, so the
                    // log code runs with the grid on a row and the previous position is put back
                    // afterwards.
                    case BaseStandaloneAction.RowSelectionEnum.Single:
                        grid.SetRowPosition(sb);
                        this.LogActionAccess(sb, grid, gridKey);
                        grid.RestoreRowPosition(sb);
                        break;
                    // Multiple logs only when ActivityLogValue is Yes; otherwise nothing is
                    // logged. It opens the log with the default items and then loops over the
                    // selected rows. In each row it assigns key expressions and logs the
                    // configured items. It saves once, after the loop, with ActivityLogClass.
                    case BaseStandaloneAction.RowSelectionEnum.Multiple:
                        if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes)
                        {
                            ReportBuilderParser.LogActivity(ActivityLogDefaultItems, Name, IdString, null, sb);
                            grid.GenerateSelectedRowsLoopStart(sb);
                            foreach (IGridItem gridItem in grid.GridItems)
                            {
                                string logName;
                                string logValue;
                                // A grid item is skipped when it has no key log data or
                                // GetExpressionToLog yields no expression.
                                if (GetGridKeyItemLogData(gridItem, out logName, out logValue))
                                {
                                    (string, string) expression;
                                    if (LanviRa.Utils.ActivityLog.GetExpressionToLog(gridItem.Variable, logName, logValue, out expression))
                                    {
                                        ReportBuilderParser.AssignLogExpression(expression.Item1, expression.Item2, sb);
                                    }
                                }
                            }
                            ReportBuilderParser.LogActivityItems(ActivityLogItems, sb);
                            grid.GenerateSelectedRowsLoopEnd(sb);
                            ReportBuilderParser.SaveActivityLog(ReportBuilderParser.GetActivityLogVariableName(), ActivityLogClass, sb);
                        }
                        break;
                    default:
                        // Unknown modes raise a warning during generation and emit no logging, but
                        // the user subroutine call below is still emitted.
                        LogWarning("Unhandled Row Selection mode in grid " + grid.FullyQualifiedName + ".");
                        break;
                }
            }
            sb.AppendLine("Do " + base.GetCodeMethodName("UserSub"));
        }

    }
}
