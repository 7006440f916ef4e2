/*
 * Builds lines of generated event-language code for a standalone action and appends them, through
 * AppendMessage, into a StringBuilder owned by the caller. IInitialize.Initialize decides from the
 * event type, the form's smooth-UX setting, the generator and the parent node whether this action
 * emits initialization code. If it does, GenerateActionInitializationCode picks a text, button or
 * image generator from the effective action type. Each generator sets caption, image, tooltip and
 * visibility or enabled state, wrapped in If/Else/EndIf when a condition text exists. ShowAction,
 * HideAction and GetSecurityCode emit standalone statements for other generation steps.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Linq;
    using System.Text;

    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Properties;
    using Jalnora.Common.Helpers.Structure;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.Common.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Components;
    using Jalnora.SELDAZO.Common.Web;
    using Jalnora.SELDAZO.Common.Web.Style;

    /// <summary>
    /// Each template substitutes the node's InternalName; for an internal name Save, the event
    /// becomes 'E_Save', the variable Save_Action and the click event &amp;Save_Action.Click.
    /// </summary>
    [MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "&{InternalName}_Action.Click", true)]
    [MethodDef("UserSub", MethodType_Enum.SUB, MethodVisibilityType_Enum.EXTERN, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.SUB, MethodVisibilityType_Enum.EXTERN, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.SUB, MethodVisibilityType_Enum.PUBLIC, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.PUBLIC, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Default, ControlVisibilityType_Enum.PUBLIC, "{InternalName}", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
    {
        /// <summary>
        /// Under the Html generator the dialog's ConfirmMessage is first copied from the form's
        /// ConfirmMessage variable. Every generator then sets the same dialog visible.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Html)
            {
                AppendMessage(sb, $"{webformNode.GetCSControlId("ConditionalConfirmDialog")}.ConfirmMessage = &{webformNode.GetVariableName("ConfirmMessage")}");
            }

            AppendMessage(sb, $"{webformNode.GetCSControlId("ConditionalConfirmDialog")}.Visible = True");
        }

        /// <summary>
        /// The early returns run in order and each yields an empty string. Refresh produces code
        /// only on a smooth-UX form and Start only on a form without it, so each form kind
        /// initializes in one of the two. Other events, Load included, pass these first checks.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool isSmooth = ((FormDesignerPart.RootElement as WebFormNode)).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Refresh && isSmooth == false)
            {
                return string.Empty;
            }

            if (event_type == Event_Type.Start && isSmooth)
            {
                return string.Empty;
            }

            // With the GXUI generator a combo action gets no initialization code at all.
            if (IsComboAction && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXUI) // in gxui we won't allow any function in a combo action.
            {
                return string.Empty;
            }

            // Actions flagged for load-event initialization emit code only during Load, never in
            // Start or Refresh.
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }

            // When the parent ActionsNode reports that it handles initialization, this node stays
            // silent so the code is not produced twice.
            ActionsNode parentActionsNode = Parent as ActionsNode;
            if (parentActionsNode != null && parentActionsNode.HandlesActionInitialization)
            {
                return string.Empty;
            }

            GenerateActionInitializationCode(sb);

            return sb.ToString();
        }

        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            // Action types other than Text, Button and Image fall through the switch and append
            // nothing.
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Text:
                    GenerateTextActionInitializationCode(sb);
                    break;

                case ActionTypeEnum.Button:
                    GenerateButtonActionInitializationCode(sb);
                    break;

                case ActionTypeEnum.Image:
                    GenerateImageActionInitializationCode(sb);
                    break;

            }
        }

        public void ShowAction(StringBuilder sb)
        {
            AppendMessage(sb, $"{GetCSControlId()}.Visible = True");
        }

        /// <summary>
        /// A GXUI action inside a combo exists only as a combo item, so hiding removes the item by
        /// name; for InternalName Save this emits &amp;&lt;combo variable&gt;.RemoveItem(!"Save").
        /// Every other action hides its control.
        /// </summary>
        public void HideAction(StringBuilder sb)
        {
            if (IsCombosAction() && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXUI)
            {
                AppendMessage(sb, $"&{(this.GetInsideActionGroupNode() as ActionGroupNode).GetVariableName("Combo")}.RemoveItem(!\"{InternalName}\")");
            }
            else
            {
                AppendMessage(sb, $"{GetCSControlId()}.Visible = False");
            }
        }

        /// <summary>
        /// DisableTypeEnum.Hide toggles the control's Visible property, and every other disable
        /// type toggles Enabled.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            string variable;

            if (DisableType == DisableTypeEnum.Hide)
            {
                variable = "Visible";
            }
            else
            {
                variable = "Enabled";
            }

            // With no condition, the only output is the tooltip, and only when one is set;
            // visibility and enabled state stay as they are.
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"{Tooltip}\"");
                }
                return;
            }

            // The C# braces below only group the appended lines visually and add no indentation to
            // the output. The Else branch always clears the tooltip, even when none was set.
            AppendMessage(sb, $"If ({GetConditionText()})");
            {
                AppendMessage(sb, $"{GetCSControlId()}.{variable} = True");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"{Tooltip}\"");
                }
            }
            AppendMessage(sb, $"Else");
            {
                AppendMessage(sb, $"{GetCSControlId()}.{variable} = False");
                AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"\"");
            }
            AppendMessage(sb, $"EndIf");
        }

        /// <summary>
        /// Text actions work on a variable named after the effective control name rather than on a
        /// control id, and the caption is written into that variable.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())} = \"{Caption}\"");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Tooltiptext = \"{Tooltip}\"");
                }
            }
            else if (DisableType == DisableTypeEnum.Hide)
            {
                AppendMessage(sb, $"If ({GetConditionText()})");
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())} = \"{Caption}\"");
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Visible = True");

                    if (!string.IsNullOrEmpty(Tooltip))
                    {
                        AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Tooltiptext = \"{Tooltip}\"");
                    }
                }
                AppendMessage(sb, $"Else");
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())} = !\"\"");
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Visible = False");
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Tooltiptext = \"\"");
                }
                AppendMessage(sb, $"EndIf");
            }
            else if (DisableType == DisableTypeEnum.Disable)
            {
                AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())} = \"{Caption}\"");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Tooltiptext = \"{Tooltip}\"");
                }

                AppendMessage(sb, $"If ({GetConditionText()})");
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Enabled = True");
                }
                AppendMessage(sb, $"Else");
                {
                    AppendMessage(sb, $"&{GetVariableName(GetEffectiveControlName())}.Enabled = False");
                }
                AppendMessage(sb, $"EndIf");
            }
            else
            {
                // Any other disable type writes a comment line into the generated code instead of
                // failing.
                AppendMessage(sb, $"// Disable type not supported for Text actions");
            }
        }

        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            string variable;
            string imageAsString;

            // The image property is resolved against the part's knowledge-base object and embedded
            // unquoted inside FromImage.
            imageAsString = Image.GetPropertyValueAsString(FormDesignerPart.KBObject);

            if (DisableType == DisableTypeEnum.Hide)
            {
                variable = "Visible";
            }
            else
            {
                variable = "Enabled";
            }

            // Without a condition the image is loaded and the tooltip set; the Visible or Enabled
            // property is left untouched.
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                AppendMessage(sb, $"{GetCSControlId()}.FromImage({imageAsString})");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"{Tooltip}\"");
                }
                return;
            }

            AppendMessage(sb, $"If ({GetConditionText()})");
            {
                AppendMessage(sb, $"{GetCSControlId()}.FromImage({imageAsString})");
                AppendMessage(sb, $"{GetCSControlId()}.{variable} = True");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"{Tooltip}\"");
                }
            }
            AppendMessage(sb, $"Else");
            {
                // When no DisableImage is set, the Else branch leaves the image as it was and only
                // changes state and tooltip.
                if (DisableImage != null)
                {
                    AppendMessage(sb, $"{GetCSControlId()}.FromImage({DisableImage.GetPropertyValueAsString(FormDesignerPart.KBObject)})");
                }

                AppendMessage(sb, $"{GetCSControlId()}.{variable} = False");
                AppendMessage(sb, $"{GetCSControlId()}.TooltipText = \"\"");
            }
            AppendMessage(sb, $"EndIf");
        }

        /// <summary>
        /// Inside an action group, the configured ActionType is ignored: grid-column groups render
        /// actions as Text, and all other groups render them as Button.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            if (this.GetInsideActionGroupNode() is ActionGroupNode)
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    return ActionTypeEnum.Text;
                }
                else
                {
                    return ActionTypeEnum.Button;
                }
            }

            return ActionType;
        }

        /// <summary>
        /// The IMethodsGenerator members below answer the same for every declared method: no
        /// parameter text and no keeping of user parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }


        /// <summary>
        /// For a secured action, loadSDT gets the security SDT load code and checkPermission hides
        /// the control unless ActivityList item beforeIndex is authorized. The index then advances
        /// by one so the next secured action checks its own slot; for example, beforeIndex 2 checks
        /// Item(2) and returns afterIndex 3.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder authSDT;
            StringBuilder secCode;

            if (Security)
            {
                authSDT = new StringBuilder();
                authSDT.Append(GenerateSecuritySDTLoadCode());
                loadSDT = authSDT.ToString();
                secCode = new StringBuilder();
                AppendMessage(secCode, $"If not &{FormDesignerPart.RootElement.GetVariableName("ActivityList")}.Item({beforeIndex}).IsAuthorized");
                AppendMessage(secCode, $"{GetCSControlId()}.Visible = False");
                AppendMessage(secCode, "EndIf");
                checkPermission = secCode.ToString();
                afterIndex = beforeIndex + 1;
                return true;
            }

            // Unsecured actions defer entirely to the base class for all three out values and the
            // result.
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
    }
}
