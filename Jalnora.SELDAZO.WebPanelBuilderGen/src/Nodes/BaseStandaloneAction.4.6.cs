/*
 * Builds generated event source text for a standalone action node by appending tab-prefixed lines
 * to a caller's StringBuilder. Initialize filters by event type, the form's smooth UX flag,
 * generator kind and parent node, then calls GenerateActionInitializationCode. That method chooses
 * a button, image or text generator from the effective action type. GetSecurityCode emits a
 * permission check that hides the control, and consumes one slot of the activity list. ShowAction
 * and HideAction toggle visibility, but HideAction removes a combo action under the WWClassic
 * generator from its group's combo instead.
 */
using System;
using System.Drawing;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Core;
using Artech.Genexus.Common.Objects.Actions;

using ActionType = Artech.Genexus.Common.Objects.Actions.ActionTypeEnum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Local, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.EventWithBasicConstructor, MethodVisibilityType_Enum.Local, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.ProtectedVB, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Local, "'E_SetRowPosition({InternalName})'")]
    [MethodDef("Event", MethodType_Enum.EventWithBasicConstructor, MethodVisibilityType_Enum.Local, "'E_{InternalName}'")]
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.ProtectedVB, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// The message assignment is only emitted for generators other than WWClassic, while the
        /// visibility line is emitted for every generator.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator != WebFormGenerators_Enum.WWClassic)
            {
                sb.AppendLineTab(ConditionalConfirmDialog + ".ConfirmMessage = &" + ConfirmMessage);
            }

            sb.AppendLineTab(ConditionalConfirmDialog + ".Visible = True");
        }
        /// <summary>
        /// Supplies no parameter text for any method definition.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Answers false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        /// <summary>
        /// With security enabled, loadSDT gets the activity SDT load code and checkPermission gets
        /// an If block that hides the control when its list entry is not authorized. For example, a
        /// beforeIndex of 3 checks Item(3) and returns an afterIndex of 4, so the next secured
        /// action checks the following entry.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLineTab(GenerateSecuritySDTLoadCode());
                loadSDT = sb.ToString();

                StringBuilder sb2 = new StringBuilder();
                sb2.AppendLineTab("If not &{0}.Item({1}).IsAuthorized", ((SecurityActivitiesNode)ParentForm).ActivityList, beforeIndex);
                sb2.AppendLineTab(InternalName + ".Visible = False");
                sb2.AppendLineTab("EndIf");

                checkPermission = sb2.ToString();
                afterIndex = beforeIndex + 1;

                return true; // Security code is there;
            }
            // Without security, the base class decides the outputs and the result.
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            // Without smooth UX the code is skipped on Refresh, and with smooth UX it is skipped
            // on Start. So each form emits it in only one of those two events, plus any other
            // event type that reaches this point.
            if (event_type == Event_Type.Refresh && !hasSmoothUX)
                return string.Empty;
            else if (event_type == Event_Type.Start && hasSmoothUX)
                return string.Empty;

            // Combo actions under WWClassic have no control of their own, since HideAction treats
            // them as items of the group's combo. So nothing is initialized here.
            if (IsComboAction && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WWClassic)
                return string.Empty;

            // An action initialized in the Load event emits code there and returns empty text for
            // every other event type.
            if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
                return string.Empty;
            // When the parent ActionsNode takes over initialization, emitting code here as well
            // would produce the setup twice.
            if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInitialization)
                return string.Empty;

            GenerateActionInitializationCode(sb);
            return sb.ToString();
        }
        /// <summary>
        /// Action types other than Button, Image and Text append nothing.
        /// </summary>
        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            switch (GetEffectiveActionType())
            {
                case ActionType.Button:
                    this.GenerateButtonActionInitializationCode(sb);
                    break;
                case ActionType.Image:
                    this.GenerateImageActionInitializationCode(sb);
                    break;
                case ActionType.Text:
                    this.GenerateTextActionInitializationCode(sb);
                    break;
            }
        }
        public void ShowAction(StringBuilder sb)
        {
            sb.AppendLineTab(InternalName + ".Visible = True");
        }
        public void HideAction(StringBuilder sb)
        {
            if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WWClassic)
            {
                // For example, a Name of Delete in a group whose Combo is Actions produces
                // &Actions.RemoveItem(!"Delete").
                sb.AppendLineTab("&" + (this.Parent as ActionGroupNode).Combo + ".RemoveItem(!\"" + this.Name + "\")");
            }
            else
            {
                sb.AppendLineTab(InternalName + ".Visible = False");
            }
        }
        /// <summary>
        /// With no condition, only the tooltip is set. With a condition, DontAllow toggles Visible
        /// and every other disable type toggles Enabled. The Else branch also clears the tooltip.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            if (String.IsNullOrEmpty(this.GetConditionText()))
            {
                if (!String.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLineTab(this.InternalName + ".TooltipText = \"" + this.Tooltip + "\"");
                return;
            }

            // Only DontAllow maps to Visible; every other value, including ones added later, falls
            // back to Enabled.
            string property;
            switch (this.DisableType)
            {
                case DisableTypeEnum.DontAllow:
                    property = "Visible";
                    break;
                default:
                    property = "Enabled";
                    break;
            }

            sb.AppendLineTab("If (" + this.GetConditionText() + ")");
            sb.AppendLineTab(this.InternalName + "." + property + " = True");

            if (!String.IsNullOrEmpty(this.Tooltip))
                sb.AppendLineTab(this.InternalName + ".TooltipText = \"" + this.Tooltip + "\"");

            sb.AppendLineTab("Else");
            sb.AppendLineTab(this.InternalName + "." + property + " = False");
            sb.AppendLineTab(this.InternalName + ".TooltipText = \"\"");
            sb.AppendLineTab("EndIf");
        }

        /// <summary>
        /// Text actions are variables named by FormatIdentifier(InternalName), so their displayed
        /// text is assigned the Caption rather than set as a control property.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (String.IsNullOrEmpty(this.GetConditionText()))
            {
                sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + " = \"" + this.Caption + "\"");

                if (!String.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Tooltiptext = \"" + this.Tooltip + "\"");
                return;
            }

            // DontAllow blanks and hides the variable when the condition fails. Disable keeps the
            // caption and tooltip and toggles only Enabled. Any other disable type writes a
            // comment line into the generated code instead of logic.
            switch (this.DisableType)
            {
                case DisableTypeEnum.DontAllow:
                    sb.AppendLineTab("If (" + this.GetConditionText() + ")");
                    {
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + " = \"" + this.Caption + "\"");
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Visible = True");

                        if (!String.IsNullOrEmpty(this.Tooltip))
                            sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Tooltiptext = \"" + this.Tooltip + "\"");
                    }
                    sb.AppendLineTab("Else");
                    {
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + " = !\"\"");
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Visible = False");
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Tooltiptext = \"\"");
                    }
                    sb.AppendLineTab("EndIf");
                    break;
                case DisableTypeEnum.Disable:
                    sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + " = \"" + this.Caption + "\"");

                    if (!String.IsNullOrEmpty(this.Tooltip))
                        sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Tooltiptext = \"" + this.Tooltip + "\"");

                    sb.AppendLineTab("If (" + this.GetConditionText() + ")");
                    sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Enabled = True");
                    sb.AppendLineTab("Else");
                    sb.AppendLineTab("&" + this.FormDesignerPart.FormatIdentifier(this.InternalName) + ".Enabled = False");
                    sb.AppendLineTab("EndIf");
                    break;
                default:
                    sb.AppendLineTab("// Disable type not supported for Text actions");
                    break;
            }
        }
        /// <summary>
        /// The image is resolved for the form's working language and is applied in both the
        /// unconditional and the conditional branches.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            string image = Image.Get(FormDesignerPart.WorkingLanguage.Id);
            // As in the button generator, DontAllow hides the control and every other disable type
            // disables it.
            string property;
            switch (this.DisableType)
            {
                case DisableTypeEnum.DontAllow:
                    property = "Visible";
                    break;
                default:
                    property = "Enabled";
                    break;
            }

            if (String.IsNullOrEmpty(this.GetConditionText()))
            {
                sb.AppendLineTab(this.InternalName + ".FromImage(" + image + ")");
                if (!String.IsNullOrEmpty(this.Tooltip))
                    sb.AppendLineTab(this.InternalName + ".TooltipText = \"" + this.Tooltip + "\"");
                return;
            }

            sb.AppendLineTab("If (" + this.GetConditionText() + ")");
            sb.AppendLineTab(this.InternalName + ".FromImage(" + image + ")");
            sb.AppendLineTab(this.InternalName + "." + property + " = True");
            if (!String.IsNullOrEmpty(this.Tooltip))
                sb.AppendLineTab(this.InternalName + ".TooltipText = \"" + this.Tooltip + "\"");

            sb.AppendLineTab("Else");
            // When no disabled image is set, the failing branch keeps whatever image the control
            // already shows.
            if (DisableImage != null)
                sb.AppendLineTab(this.InternalName + ".FromImage(" + DisableImage.Get(FormDesignerPart.WorkingLanguage.Id) + ")");

            sb.AppendLineTab(this.InternalName + "." + property + " = False");
            sb.AppendLineTab(this.InternalName + ".TooltipText = \"\"");
            sb.AppendLineTab("EndIf");
        }
        /// <summary>
        /// An action outside an ActionGroupNode keeps its own Type. Inside a group, it becomes Text
        /// when a GridColumnsNode is an ancestor, and Button otherwise. For example, an Image
        /// action in a group within grid columns initializes as Text.
        /// </summary>
        protected ActionType GetEffectiveActionType()
        {
            if (!(this.Parent is ActionGroupNode))
                return Type;

            if (base.IsInsideParentType<GridColumnsNode>())
                return ActionType.Text;

            return ActionType.Button;
        }
    }
}
