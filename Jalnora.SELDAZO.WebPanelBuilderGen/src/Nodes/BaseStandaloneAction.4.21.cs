/*
 * Generates source text for a standalone action control on a web form, with every method appending
 * lines (If/Else/EndIf blocks, &variables, control properties) to a StringBuilder it is given.
 * IInitialize.Initialize filters by event type, SmoothUX mode, combo placement and parent
 * handling, then hands off to GenerateActionInitializationCode. That method picks the text, image
 * or button writer from the effective action type. GetSecurityCode replaces the base security code
 * when security is enabled. ShowAction and HideAction emit visibility toggles, except that Omni
 * combo actions are removed from their combo instead of hidden.
 */
using System;
using System.Text;
using System.Linq;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTMLTableElements;
using Artech.Architecture.Common.Categories;
using Jalnora.SELDAZO.ObjectDesigner.CodeWizards;
using Jalnora.SELDAZO.Common;
using System.Drawing;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Wrappers;
using Jalnora.SELDAZO.ObjectDesigner.Templates;
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [MethodDef("ConfirmNo", MethodType_Enum.EDEvent, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.EDEvent, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.EDEvent, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize
    {

        /// <summary>
        /// Under the Classic generator the dialog's message is first assigned from the variable
        /// named by the form's ConfirmMessage property; every other generator only makes the dialog
        /// visible.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.Classic)
            {
                sb.AppendLine($"{this.GetConditionalConfirmDialogName(webformNode)}.ConfirmMessage = &{webformNode.GetPropertyValueStr("ConfirmMessage")}");
            }
            sb.AppendLine($"{this.GetConditionalConfirmDialogName(webformNode)}.Visible = True");
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Supplies no parameter text for any method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returns false for every method.
            return false;
        }

        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // With security off, the base implementation supplies all out values and the return
            // value.
            if (!HasSecurityEnabled)
            {
                return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GenerateSecuritySDTLoadCode());
            loadSDT = sb.ToString();
            StringBuilder sb2 = new StringBuilder();
            // The check reads the item at beforeIndex in the form's ActivityList collection, and
            // an unauthorized result hides this action's control.
            sb2.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", base.FormDesignerPart.RootElement.GetPropertyValueStr("ActivityList"), beforeIndex));
            sb2.AppendLine($"{BaseStandaloneAction.GetControlName(base.FormDesignerPart)}.Visible = False");
            sb2.AppendLine("EndIf");
            checkPermission = sb2.ToString();
            // Each action uses one slot of the activity list, so the next index is one higher; for
            // example, beforeIndex 3 checks Item(3) and returns 4.
            afterIndex = beforeIndex + 1;
            return true;
        }

        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool hasSmoothUX = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();
            // Because && binds tighter than ||, this reads (Refresh without SmoothUX) or (Start
            // with SmoothUX), so each mode skips one of those two events.
            if (event_type == Event_Type.Refresh && !hasSmoothUX || event_type == Event_Type.Start && hasSmoothUX)
            {
                return string.Empty;
            }
            // Omni combo actions exist only as combo items, which HideAction removes with
            // RemoveItem, so there is no control to initialize.
            if (this.IsComboAction && (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Omni)
            {
                return string.Empty;
            }
            // Actions initialized in the Load event produce code only for Load and nothing for any
            // other event.
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }
            // When the parent ActionsNode initializes its actions itself, nothing is emitted here,
            // which keeps the code from being written twice.
            if (Parent is ActionsNode actionNode && actionNode.HandlesActionInitialization)
            {
                return string.Empty;
            }

            GenerateActionInitializationCode(sb);

            return sb.ToString();
        }

        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            // Any action type other than these three leaves the builder unchanged.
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
            sb.AppendLine($"{BaseStandaloneAction.GetControlName(base.FormDesignerPart)}.Visible = True");
        }

        public void HideAction(StringBuilder sb)
        {
            // Removes the combo entry by its Description text, so that text must match the item
            // added to the parent group's Combo.
            if (this.IsComboAction && (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Omni)
            {
                //Remove combo action
                sb.AppendLine($"&{GetParentFormDesignerPart<ActionGroupNode>().GetPropertyValueStr("Combo")}.RemoveItem(!\"{Description}\")");
            }
            else
            {
                sb.AppendLine($"{BaseStandaloneAction.GetControlName(base.FormDesignerPart)}.Visible = False");
            }
        }

        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            string controlStateProperty;
            // Hide toggles Visible, and every other disable type, Disable included, toggles
            // Enabled.
            if (DisableType == DisableTypeEnum.Hide)
            {
                controlStateProperty = "Visible";
            }
            else
            {
                controlStateProperty = "Enabled";
            }

            // With a condition, the true branch turns the state on and sets the tooltip, and the
            // Else branch turns it off and clears the tooltip. Without a condition only the
            // tooltip is written, and the control's state is never touched.
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine($"If ({GetConditionText()})");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.{controlStateProperty} = True");
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"{Tooltip}\"");
                }

                sb.AppendLine("Else");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.{controlStateProperty} = False");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"\"");

                sb.AppendLine("EndIf");
            }
            else
            {
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"{Tooltip}\"");
                }
            }
        }

        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            // Text actions are written through a variable (prefixed with &) rather than a control,
            // so the caption is assigned as the variable's value.
            string controlName = GetTextControlName();
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                // In Hide mode the caption is written only when the condition holds. Otherwise the
                // value is emptied, hidden and its tooltip cleared.
                if (this.DisableType == DisableTypeEnum.Hide)
                {
                    sb.AppendLine($"If ({GetConditionText()})");
                    sb.AppendLine($"&{controlName} = \"{Caption}\"");
                    sb.AppendLine($"&{controlName}.Visible = True");
                    if (!string.IsNullOrEmpty(this.Tooltip))
                    {
                        sb.AppendLine($"&{controlName}.Tooltiptext = \"{Tooltip}\"");
                    }

                    sb.AppendLine("Else");
                    sb.AppendLine($"&{controlName} = !\"\"");
                    sb.AppendLine($"&{controlName}.Visible = False");
                    sb.AppendLine($"&{controlName}.Tooltiptext = \"\"");
                    sb.AppendLine("EndIf");
                }
                else if (DisableType != DisableTypeEnum.Disable)
                {
                    sb.AppendLine("// Disable type not supported for Text actions");
                }
                else
                {
                    // In Disable mode the caption and tooltip are set unconditionally, and only
                    // Enabled follows the condition.
                    sb.AppendLine($"&{controlName} = \"{Caption}\"");
                    if (!string.IsNullOrEmpty(this.Tooltip))
                    {
                        sb.AppendLine($"&{controlName}.Tooltiptext = \"{Tooltip}\"");
                    }

                    sb.AppendLine($"If ({GetConditionText()})");
                    sb.AppendLine($"&{controlName}.Enabled = True");
                    sb.AppendLine("Else");
                    sb.AppendLine($"&{controlName}.Enabled = False");
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                sb.AppendLine($"&{controlName} = \"{Caption}\"");
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine($"&{controlName}.Tooltiptext = \"{Tooltip}\"");
                }
            }
        }

        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            // The image name is built from the runtime type name of the form designer part.
            string imageName = Image.GetValidOmniImageName(this.FormDesignerPart.GetType().Name);
            string controlStateProperty;
            if (DisableType == DisableTypeEnum.Hide)
            {
                controlStateProperty = "Visible";
            }
            else
            {
                controlStateProperty = "Enabled";
            }

            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine($"If ({GetConditionText()})");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.FromImage({imageName})");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.{controlStateProperty} = True");
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"{Tooltip}\"");
                }

                sb.AppendLine("Else");
                // DisableImage is optional; when it is null, the false branch keeps the normal
                // image and only changes the state and tooltip.
                if (DisableImage != null)
                {
                    sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.FromImage({DisableImage.GetValidOmniImageName(this.FormDesignerPart.GetType().Name)})");
                }
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.{controlStateProperty} = False");
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"\"");

                sb.AppendLine("EndIf");
            }
            else
            {
                // Without a condition the image and tooltip are set, but Visible and Enabled are
                // left as they are.
                sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.FromImage({imageName})");
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendLine($"{GetControlName(base.FormDesignerPart)}.TooltipText = \"{Tooltip}\"");
                }
            }
        }

        protected ActionTypeEnum GetEffectiveActionType()
        {
            // Inside an ActionGroupNode the node's own Type is ignored: the action is Text when it
            // is also within a GridColumnsNode and Button otherwise. Outside any group, the
            // configured Type is used.
            return this.FindParent<ActionGroupNode>(false) != null ? (base.IsInsideParentType<GridColumnsNode>() ? ActionTypeEnum.Text : ActionTypeEnum.Button) : this.Type;
        }
    }

}
