/*
 * Builds the text of generated event code for a standalone action on a web form, appending lines
 * to a StringBuilder. The attributes declare the action's variables, its control and its event and
 * subroutine templates. IInitialize.Initialize first decides, from the event type and the form's
 * settings, whether this action emits initialization code at all. If it does,
 * GenerateActionInitializationCode picks a button, image or text generator from the effective
 * action type. GetSecurityCode emits an authorization check against one slot of the form's
 * activity list and reports the next free slot, and ShowAction and HideAction emit visibility
 * changes for callers.
 */
using System.Drawing.Design;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Context;
using Jalnora.Architecture.Common.Types.Images;
using Jalnora.SELDAZO.Common.Context;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
    {
    [VariableDef(VariableType = "Activity")]
    [VariableDef(Name="Action",VariableType = "Action",Visibility=VariableVisibilityType_Enum.Public,InternalName = "{InternalName}_Action", IsReferenceableEvent = true)]
    [ControlDef(ControlType=ControlType_Enum.ActionControl, ControlClass = "ActionControl", InternalName="{InternalName}", IsReferenceableEvent = true)]
    [MethodDef(MethodDefName = "Event", MethodType = MethodType_Enum.EventHandler, CodeTemplate = "'E_{InternalName}'", HandlesEventMethod = true)]
    [MethodDef(ElementType = typeof(BaseStandaloneAction), IsReferenceableMethod = true, MethodDefName = "ClickEvent", MethodType = MethodType_Enum.EventHandler, CodeTemplate = "&{InternalName}_Action.Click", HandlesEventMethod = true)]
    [MethodDef(MethodDefName = "UserSub" , Visibility=MethodVisibilityType_Enum.Public, MethodType = MethodType_Enum.CalledSubroutine, CodeTemplate = "'U_{InternalName}'")]
    [MethodDef(MethodDefName = "ConfirmNo",Visibility=MethodVisibilityType_Enum.Public , MethodType = MethodType_Enum.CalledSubroutine, CodeTemplate = "'U_ConfirmNo({InternalName})'")]
    [MethodDef(MethodDefName = "SetRowPosition",Visibility=MethodVisibilityType_Enum.Private , MethodType = MethodType_Enum.CalledSubroutine, CodeTemplate = "'E_SetRowPosition({InternalName})'", HandlesEventMethod = true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode,IVariablesGenerator,INodeValidProperty
    {
        /// <summary>
        /// Inside an ActionGroupNode the node's own Type is ignored: the action becomes Text when
        /// IsInsideParentType&lt;GridColumnsNode&gt;() is true and Button otherwise. Outside a
        /// group, Type is returned unchanged.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            return (Parent is ActionGroupNode) ?
                (IsInsideParentType<GridColumnsNode>() ? ActionTypeEnum.Text : ActionTypeEnum.Button) : Type;
        }

        /// <summary>
        /// Only the StructuredWeb generator also gets a line setting the dialog's ConfirmMessage
        /// from the variable named by the form's ConfirmMessage property. The dialog named by
        /// ConditionalConfirmDialog is made visible for every generator.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.StructuredWeb)
            {
                sb.AppendLine(webformNode.GetPropertyValueAsString("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.GetPropertyValueAsString("ConfirmMessage"));
            }
            sb.AppendLine(webformNode.GetPropertyValueAsString("ConditionalConfirmDialog") + ".Visible = True");
        }

        /// <summary>
        /// Returns null whatever method definition is passed in.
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
        /// With security enabled, loadSDT holds the SDT load code and checkPermission holds an If
        /// block that hides the action control when the activity list item at beforeIndex is not
        /// authorized. For example, beforeIndex 3 checks Item(3) and sets afterIndex to 4.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder securityLoadCode = new StringBuilder();
                securityLoadCode.AppendLine(GenerateSecuritySDTLoadCode());
                loadSDT = securityLoadCode.ToString();

                StringBuilder sb4 = new StringBuilder();
                // The activity list variable is named by the root element's ActivityList property,
                // so every action on the form indexes into the same list.
                sb4.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetPropertyValueAsString("ActivityList"), beforeIndex));
                sb4.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".Visible = False");
                sb4.AppendLine("EndIf");

                checkPermission = sb4.ToString();
            }
            else
            {
                // The base implementation assigns all three out values on this path, and its
                // result is returned unchanged, so afterIndex is not advanced here.
                return base.GetSecurityCode(beforeIndex, out loadSDT,
                    out checkPermission, out afterIndex);
            }

            // Reached only on the secured path, because the else branch returns early; each
            // secured action uses one slot of the activity list.
            afterIndex = beforeIndex + 1;
            return true;
        }


        /// <summary>
        /// Returns an empty string when this action should not emit code for the given event;
        /// otherwise it returns the initialization code. The root element is cast to WebFormNode,
        /// so the cast throws if the root is any other type.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool isSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

            StringBuilder sb2 = new StringBuilder();

            // Without smooth UX, initialization is skipped on Refresh. With smooth UX it is
            // skipped on Start (next check), so each mode initializes on only one of those two
            // events.
            if ((event_type == Event_Type.Refresh) && (!isSmoothUX))
            {
                return string.Empty;
            }

            if ((event_type == Event_Type.Start) && (isSmoothUX))
            {
                return string.Empty;
            }

            // Combo actions under the KUIBackbone generator produce no initialization code here.
            if (IsComboAction && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.KUIBackbone)
            {
                return string.Empty;
            }

            // Actions initialized in the Load event emit nothing for any other event, so their
            // code is not duplicated.
            if (IsInitializedInLoadEvent() && (event_type != Event_Type.Load))
            {
                return string.Empty;
            }

            // When the parent ActionsNode handles action initialization itself, this node emits
            // nothing, so the code is not generated twice.
            if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
            {
                return string.Empty;
            }

            GenerateActionInitializationCode(sb2);
            return sb2.ToString();
        }

        /// <summary>
        /// Dispatches on the effective type, not on Type, so grouped actions use the button or text
        /// generator. Any other enum value appends nothing.
        /// </summary>
        public void GenerateActionInitializationCode(StringBuilder sb)
        {
            ActionTypeEnum type = GetEffectiveActionType();

            switch (type)
            {
                case ActionTypeEnum.Button:
                    GenerateButtonActionInitializationCode(sb);
                    break;

                case ActionTypeEnum.Image:
                    GenerateImageActionInitializationCode(sb);
                    break;

                case ActionTypeEnum.Text:
                    GenerateTextActionInitializationCode(sb);
                    break;
            }
        }

        public void ShowAction(StringBuilder sb)
        {
            sb.AppendLine(GetPropertyValueAsString("ActionControl") + ".Visible = True");
        }

        /// <summary>
        /// Under the KUIBackbone generator, an action inside a group is hidden by removing the item
        /// named by GetName(true, false) from the group's combo variable. In every other case the
        /// action control's Visible is set to False.
        /// </summary>
        public void HideAction(StringBuilder sb)
        {
            if (this.IsInActionGroup() && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KUIBackbone)
            {
                sb.AppendLine("&" + (Parent as ActionGroupNode).GetPropertyValueAsString("Combo") + ".RemoveItem(!\"" + this.GetName(true, false) + "\")");
            }
            else
            {
                sb.AppendLine(GetPropertyValueAsString("ActionControl") + ".Visible = False");
            }
        }

        /// <summary>
        /// With no condition text, only the tooltip, when present, is emitted, and Visible and
        /// Enabled are left as they are.
        /// </summary>
        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            string propertyToSet;

            if (string.IsNullOrEmpty(GetConditionText()))
            {
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"" + Tooltip.ToString() + "\"");
                }
                return;
            }

            // DisableType Visible toggles Visible. Every other DisableType toggles Enabled.
            if (DisableType == DisableTypeEnum.Visible)
            {
                propertyToSet = "Visible";
            }
            else
            {
                propertyToSet = "Enabled";
            }

            sb.AppendLine("If (" + GetConditionText() + ")");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + "." + propertyToSet + " = True");
            if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"" + Tooltip.ToString() + "\"");
            }
            // The false branch also clears the tooltip, so a disabled or hidden button shows no
            // tooltip text.
            sb.AppendLine("Else");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + "." + propertyToSet + " = False");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"\"");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Text actions write the caption as the value of the control variable itself (prefixed
        /// with &amp;) rather than through ActionControl. Each DisableType gets its own layout of
        /// the generated If block.
        /// </summary>
        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine("&" + ControlIdentifierWithForm + " = \"" + Caption + "\"");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine("&" + ControlIdentifierWithForm + ".Tooltiptext = \"" + Tooltip.ToString() + "\"");
                }
            }
            else if (DisableType == DisableTypeEnum.Visible)
            {
                // For Visible, the caption and tooltip are set only when the condition holds.
                // Otherwise the value and tooltip are blanked and the control is hidden.
                sb.AppendLine("If (" + GetConditionText() + ")");
                sb.AppendLine("&" + ControlIdentifierWithForm + " = \"" + Caption + "\"");
                sb.AppendLine("&" + ControlIdentifierWithForm + ".Visible = True");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine("&" + ControlIdentifierWithForm + ".Tooltiptext = \"" + Tooltip.ToString() + "\"");
                }
                sb.AppendLine("Else");
                sb.AppendLine("&" + ControlIdentifierWithForm + " = !\"\"");
                sb.AppendLine("&" + ControlIdentifierWithForm + ".Visible = False");
                sb.AppendLine("&" + ControlIdentifierWithForm + ".Tooltiptext = \"\"");
                sb.AppendLine("EndIf");
            }
            else if (DisableType == DisableTypeEnum.Disable)
            {
                // For Disable, the caption and tooltip are set unconditionally, and only Enabled
                // depends on the condition.
                sb.AppendLine("&" + ControlIdentifierWithForm + " = \"" + Caption + "\"");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine("&" + ControlIdentifierWithForm + ".Tooltiptext = \"" + Tooltip.ToString() + "\"");
                }
                sb.AppendLine("If (" + GetConditionText() + ")");
                sb.AppendLine("&" + ControlIdentifierWithForm + ".Enabled = True");
                sb.AppendLine("Else");
                sb.AppendLine("&" + ControlIdentifierWithForm + ".Enabled = False");
                sb.AppendLine("EndIf");
            }
            else
            {
                // Any other DisableType writes this comment line into the generated code instead
                // of initialization statements.
                sb.AppendLine("// Disable type not supported for Text actions");
            }
        }

        /// <summary>
        /// The image id is resolved against the model before the condition check, so Image.ToValue
        /// runs on both paths. Visible and Enabled are chosen by the same rule as for buttons.
        /// </summary>
        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            string idImage = Image.ToValue(FormDesignerPart.Model).ToString();
            string propertyToSet = DisableType == DisableTypeEnum.Visible ? "Visible" : "Enabled";

            // With no condition, the image is loaded and the tooltip, when present, is set.
            // Visibility and enabled state are not changed.
            if (string.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".FromImage(" + idImage + ")");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"" + Tooltip.ToString() + "\"");
                }
                return;
            }

            sb.AppendLine("If (" + GetConditionText() + ")");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".FromImage(" + idImage + ")");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + "." + propertyToSet + " = True");
            if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"" + Tooltip.ToString() + "\"");
            }
            sb.AppendLine("Else");
            // When DisableImage is null, the false branch loads no image, and the control keeps
            // whatever image it already shows while being hidden or disabled.
            if (DisableImage != null)
            {
                string idDisableImage = DisableImage.ToValue(FormDesignerPart.Model).ToString();
                sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".FromImage(" + idDisableImage + ")");
            }
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + "." + propertyToSet + " = False");
            sb.AppendLine(this.GetPropertyValueAsString("ActionControl") + ".TooltipText = \"\"");
           
            sb.AppendLine("EndIf");
        }
    }
}
