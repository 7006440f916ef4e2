/*
 * Generates script text for a standalone action control: the security check, the initialization
 * statements and the show or hide statements. GetSecurityCode wraps a visibility reset in an
 * authorization test against an indexed activity list, or defers to the base class. Initialize
 * first filters on event type, smooth UX, combo placement under the Unanimo generator, load-event
 * initialization and the parent group, returning an empty string when another place handles the
 * work. Otherwise GenerateActionInitializationCode picks a builder from the effective action type,
 * and each builder writes If/Else/EndIf blocks driven by the condition text, DisableType, Tooltip
 * and images.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The name templates below, such as "{InternalName}_Action", are built from the action's
    /// InternalName.
    /// </summary>
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.External, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
    {
        /// <summary>
        /// Returns null for every method definition, whatever the argument.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, whatever the argument.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// With security on, beforeIndex selects this action's entry in the ActivityList variable,
        /// and afterIndex tells the caller where the next action starts. For example, beforeIndex 3
        /// produces a check on Item(3) and returns afterIndex 4. With security off, the base class
        /// fills all three out values.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sbSecurity = new StringBuilder();
                StringBuilder sbCheckPermission = new StringBuilder();
                sbSecurity.Append(GenerateSecuritySDTLoadCode());
                // The generated test hides the control only when the entry is not authorized, and
                // it leaves visibility alone otherwise.
                sbCheckPermission.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableName("ActivityList") + ".Item(" + beforeIndex + ").IsAuthorized");
                sbCheckPermission.AppendLine(FormattableString.Invariant($"{this}.Visible = False"));

                sbCheckPermission.AppendLine("EndIf");

                loadSDT = sbSecurity.ToString();
                checkPermission = sbCheckPermission.ToString();

                // Each secured action uses exactly one list slot, so actions processed in sequence
                // get consecutive indexes.
                afterIndex = beforeIndex + 1;
                return true;
            }
            else
            {
                return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }
        }

        /// <summary>
        /// The guards run in order, and the first match returns an empty string. Under smooth UX
        /// initialization is skipped at Start, and without smooth UX it is skipped at Refresh. The
        /// tabs, partId and index arguments do not affect the output.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool smoothUx = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Refresh && !smoothUx)
            {
                return string.Empty;
            }

            if (event_type == Event_Type.Start && smoothUx)
            {
                return string.Empty;
            }

            // A combo member under the Unanimo generator is instead removed from the combo by
            // HideAction.
            if (IsComboAction && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Unanimo)
            {
                return string.Empty;    // For .net Unanimo we don't need to call initialize
            }

            bool isInitializedInLoad = IsInitializedInLoadEvent();

            // When IsInitializedInLoadEvent is true, only the Load event produces code, so the
            // same block is not emitted for other events as well.
            if (isInitializedInLoad && event_type != Event_Type.Load)
                return string.Empty;  // We avoid generating the validation twice

            ActionsNode actionGroup = Parent as ActionsNode;
            // A parent ActionsNode that handles initialization takes over the job, and this action
            // then emits nothing.
            if (actionGroup != null && actionGroup.HandlesActionInitialization)
                return string.Empty;


            GenerateActionInitializationCode(sb);

            return sb.ToString();
        }

        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            // Action types other than Text, Image and Button append nothing to sb.
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Text:
                    GenerateTextActionInitializationCode(sb);
                    break;
                case ActionTypeEnum.Image:
                    GenerateImageActionInitializationCode(sb);
                    break;
                case ActionTypeEnum.Button:
                    GenerateButtonActionInitializationCode(sb);
                    break;
            }
        }

        public void ShowAction(StringBuilder sb)
        {
            sb.AppendLine(FormattableString.Invariant($"{this}.Visible = True"));
        }

        /// <summary>
        /// Combo members under Unanimo are removed from the parent group's Combo variable by Name
        /// rather than hidden. All other cases set Visible to False.
        /// </summary>
        public void HideAction(StringBuilder sb)
        {
            // Only for the standalone action inside the combo action.
            if (IsComboAction &&
                (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Unanimo)
            {
                sb.AppendLine("&" + (Parent as ActionGroupNode).GetVariableName("Combo") + ".RemoveItem(!\"" + Name + "\")");
            }
            else
            {
                sb.AppendLine(FormattableString.Invariant($"{this}.Visible = False"));
            }
        }

        /// <summary>
        /// With a condition, DisableType Visible toggles Visible, and any other DisableType toggles
        /// Enabled. The tooltip is set in the true branch and cleared in the Else branch. Without a
        /// condition, only the tooltip is written, and visibility and enabled state are left
        /// untouched.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                string prop = DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled";

                sb.AppendLine("If (" + GetConditionText() + ")");
                sb.AppendLine(FormattableString.Invariant($"{this}.{prop} = True"));
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"{Tooltip}\""));
                }
                sb.AppendLine("Else");
                sb.AppendLine(FormattableString.Invariant($"{this}.{prop} = False"));
                sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"\""));
                sb.AppendLine("EndIf");
            }
            else
            {
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"{Tooltip}\""));
                }
            }
        }

        /// <summary>
        /// Text actions write the Caption into the child control variable named after InternalName.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                switch (DisableType)
                {
                    // The caption and tooltip exist only while the condition holds, and the Else
                    // branch blanks the text and hides the control.
                    case DisableTypeEnum.Visible:
                        sb.AppendLine(FormattableString.Invariant($"If ({GetConditionText()})"));
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)} = \"{Caption}\""));
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Visible = True"));
                        if (!string.IsNullOrEmpty(Tooltip))
                        {
                            sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Tooltiptext = \"{Tooltip}\""));
                        }
                        sb.AppendLine("Else");
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)} = !\"\""));
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Visible = False"));
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Tooltiptext = \"\""));
                        sb.AppendLine("EndIf");
                        break;
                    // The caption and tooltip are written unconditionally, and only Enabled
                    // follows the condition.
                    case DisableTypeEnum.Disable:
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)} = \"{Caption}\""));
                        if (!string.IsNullOrEmpty(Tooltip))
                        {
                            sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Tooltiptext = \"{Tooltip}\""));
                        }
                        sb.AppendLine(FormattableString.Invariant($"If ({GetConditionText()})"));
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Enabled = True"));
                        sb.AppendLine("Else");
                        sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Enabled = False"));
                        sb.AppendLine("EndIf");
                        break;
                    default:
                        // This line is written into the generated script as a comment, so an
                        // unsupported DisableType still yields output text.
                        sb.AppendLine("// Disable type not supported for Text actions");
                        break;
                }
            }
            else
            {
                sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)} = \"{Caption}\""));
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(FormattableString.Invariant($"&{this.GetChildControlFullName(InternalName)}.Tooltiptext = \"{Tooltip}\""));
                }
            }
        }

        /// <summary>
        /// The image name is resolved against the model even when no condition exists. prop is
        /// chosen the same way as for buttons.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            string image = Image.GetImageName(this.FormDesignerPart.Model);
            string prop = DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled";
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine(FormattableString.Invariant($"If ({GetConditionText()})"));
                sb.AppendLine(FormattableString.Invariant($"{this}.FromImage({image})"));
                sb.AppendLine(FormattableString.Invariant($"{this}.{prop} = True"));

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"{Tooltip}\""));
                }

                sb.AppendLine("Else");
                // If no DisableImage is set, the Else branch keeps whichever image the control
                // already shows.
                if (DisableImage != null)
                {
                    sb.AppendLine(FormattableString.Invariant($"{this}.FromImage({DisableImage.GetImageName(this.FormDesignerPart.Model)})"));
                }
                sb.AppendLine(FormattableString.Invariant($"{this}.{prop} = False"));
                // The tooltip is cleared in the Else branch even when no Tooltip was ever set.
                sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"\""));

                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine(FormattableString.Invariant($"{this}.FromImage({image})"));
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(FormattableString.Invariant($"{this}.TooltipText = \"{Tooltip}\""));
                }
            }
        }

        /// <summary>
        /// The configured ActionType applies only when the parent is not an ActionGroupNode. Inside
        /// a group, the result is Text when the action sits under a GridColumnsNode, and Button
        /// otherwise. So a grouped action configured as Image under grid columns becomes Text, and
        /// the same action elsewhere becomes Button.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            ActionTypeEnum actionType = ActionType;
            ActionGroupNode groupNode = this.Parent as ActionGroupNode;
            if (groupNode != null)
            {
                // 'Group of actions' cannot handle other Types
                actionType = this.IsInsideParentType<GridColumnsNode>() ? ActionTypeEnum.Text : ActionTypeEnum.Button;
            }

            return actionType;
        }
    }
}
