/*
 * Generates source text for a standalone action node of a web panel: class attributes declare its
 * variables, control and events, and the methods append initialization, visibility, security and
 * confirm-dialog lines to StringBuilders. Initialize filters by event type, Smooth UX, generator
 * and parent node, then GenerateActionInitializationCode picks image, button or text output
 * through GetEffectiveActionType. Each generator reads the node's condition text, DisableType,
 * Caption, Tooltip and images, and wraps conditional output in If/Else/EndIf. Security output
 * checks one ActivityList entry and moves the running index forward by one.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Designer;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Environment;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Developer, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Developer, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Controls, MethodVisibilityType_Enum.Developer, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Controls, MethodVisibilityType_Enum.Developer, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Developer, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IVariablesGenerator, IMethodsGenerator, IInitialize
    {
        /// <summary>
        /// Appends lines that show the confirm dialog found on the web form; the ConfirmMessage
        /// assignment is written only for the .NET generator, while the Visible = True line is
        /// written for every generator.
        /// </summary>
        private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.WebFormGenerator == WebFormGenerators_Enum.NET)
            {
                sb.AppendLine(webformNode.Find("ConditionalConfirmDialog") + ".ConfirmMessage = &" + webformNode.Find("ConfirmMessage"));
            }
            sb.AppendLine(webformNode.Find("ConditionalConfirmDialog") + ".Visible = True");
            return;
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
        /// When security is enabled, emits the SDT load code plus a check that hides this control
        /// if the ActivityList entry at beforeIndex is not authorized, and reserves that one slot;
        /// for example beforeIndex 3 generates Item(3) and returns afterIndex 4. Otherwise the base
        /// class fills all three out values.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sbLoadSDT = new StringBuilder();
            StringBuilder sbCheckPermission = new StringBuilder();

            if (HasSecurityEnabled)
            {
                sbLoadSDT.Append(GenerateSecuritySDTLoadCode());
                // The index is written as a literal into the generated condition, so callers must
                // pass indexes in the same order the SDT load code adds entries.
                sbCheckPermission.AppendLine("If not &" + this.FormDesignerPart.RootElement.Find("ActivityList") + ".Item(" + beforeIndex + ").IsAuthorized");
                sbCheckPermission.AppendLine(this.ToString() + ".Visible = False");
                sbCheckPermission.AppendLine("EndIf");

                loadSDT = sbLoadSDT.ToString();
                checkPermission = sbCheckPermission.ToString();
                afterIndex = beforeIndex + 1;
                return true;
            }

            // With security disabled no index is consumed here; the base implementation decides
            // the result.
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

		/// <summary>
		/// Generates code to initialize the action
		/// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            //Smooth UX generates interconnecting panels so 
            //Standalone actions must be initialized only in the Refresh event for controls outside panels
            bool hasSmoothUX = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
            // The two checks below make Start and Refresh mutually exclusive: without Smooth UX
            // only Start emits code, with Smooth UX only Refresh does; any other event type passes
            // both checks.
            StringBuilder actionInit = new StringBuilder();
            if (event_type.Equals(Event_Type.Refresh) && !hasSmoothUX) return String.Empty;
            if (event_type.Equals(Event_Type.Start) && hasSmoothUX) return String.Empty;
            //Combobox actions cannot be initialized in Java
            if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.JAVA) return String.Empty;
            //Don't add if has to be initialized in the Load event
            if (IsInitializedInLoadEvent() && !event_type.Equals(Event_Type.Load)) return String.Empty;
            // Handled by the parent actions node
            if(this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInitialization) return String.Empty;
            // Reached only after every filter above passes; the output may still be empty if the
            // effective action type has no generator.
            GenerateActionInitializationCode(actionInit);
            return actionInit.ToString();
        }

		public void GenerateActionInitializationCode(StringBuilder sb)
        {
            // Only Image, Button and Text produce output; any other action type leaves the builder
            // unchanged.
            ActionTypeEnum actionType = GetEffectiveActionType();

            switch (actionType)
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

        /// <summary>
        /// Writes an unconditional Visible = True line for this control.
        /// </summary>
        public void ShowAction(StringBuilder sb)
        {
            sb.AppendLine(this.ToString() + ".Visible = True");
        }

        public void HideAction(StringBuilder sb)
        {
            // The container is the parent ActionGroupNode, or null when the parent is of another
            // type; it is only read in the Java combo branch.
            BaseWebButtonNodeBase container = this.Parent as ActionGroupNode;
            if (IsComboAction && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.JAVA)
            {
                // In Java, a combo action is hidden by removing its item, identified by its
                // parsing name, from the group's combo instead of by toggling visibility.
                sb.AppendLine("&" + container.Find("Combo") + ".RemoveItem(!\"" + GetParsingName() + "\")");
            }
            else
            {
                // For every other case the control itself is hidden by setting Visible to False.
                sb.AppendLine(this.ToString() + ".Visible = False");
            }
            return;
        }

        private void GenerateButtonActionInitializationCode(StringBuilder sb)
        {
            string hideState;
            // Hide mode toggles Visible, any other disable type toggles Enabled, so a disabled
            // button stays visible but inactive.
            if(DisableType == DisableTypeEnum.Hide)
            {
                hideState = "Visible";
            }
            else
            {
                hideState = "Enabled";
            }

            if (!String.IsNullOrEmpty(GetConditionText()))
            {
                // With a condition, the true branch enables or shows the button and sets the
                // tooltip, and the false branch reverses the state and clears the tooltip so a
                // stale tooltip is not left behind.
                sb.AppendLine("If (" + GetConditionText() + ")");
                sb.AppendLine(this.ToString() + "." + hideState + " = True");

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(this.ToString() + ".TooltipText = \"" + Tooltip + "\"");
                }
                sb.AppendLine("Else");
                sb.AppendLine(this.ToString() + "." + hideState + " = False");
                sb.AppendLine(this.ToString() + ".TooltipText = \"\"");
                sb.AppendLine("EndIf");
            }
            else if (!String.IsNullOrEmpty(Tooltip))
            {
                // With no condition, the state is left untouched and only the tooltip is set.
                sb.AppendLine(this.ToString() + ".TooltipText = \"" + Tooltip + "\"");
            }
        }

        private void GenerateTextActionInitializationCode(StringBuilder sb)
        {
            // Text actions are rendered through a variable whose value holds the caption.
            string variableName = GetVariableName();

            // Without a condition the caption and optional tooltip are always assigned and the
            // disable type is ignored.
            if (String.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine("&" + variableName + " = \"" + Caption + "\"");
                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine("&" + variableName + ".Tooltiptext = \"" + Tooltip + "\"");
                }
                return;
            }

            switch (DisableType)
            {
                // Hide mode sets or clears the caption together with visibility and the tooltip
                // inside the condition.
                case DisableTypeEnum.Hide:
                    sb.AppendLine("If (" + GetConditionText() + ")");
                    sb.AppendLine("&" + variableName + " = \"" + Caption + "\"");
                    sb.AppendLine("&" + variableName + ".Visible = True");
                    if (!String.IsNullOrEmpty(Tooltip))
                    {
                        sb.AppendLine("&" + variableName + ".Tooltiptext = \"" + Tooltip + "\"");
                    }
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + variableName + " = !\"\"");
                    sb.AppendLine("&" + variableName + ".Visible = False");
                    sb.AppendLine("&" + variableName + ".Tooltiptext = \"\"");
                    sb.AppendLine("EndIf");
                    break;
                // Disable mode assigns the caption and tooltip unconditionally and only toggles
                // Enabled inside the condition.
                case DisableTypeEnum.Disable:
                    sb.AppendLine("&" + variableName + " = \"" + Caption + "\"");
                    if (!String.IsNullOrEmpty(Tooltip))
                    {
                        sb.AppendLine("&" + variableName + ".Tooltiptext = \"" + Tooltip + "\"");
                    }
                    sb.AppendLine("If (" + GetConditionText() + ")");
                    sb.AppendLine("&" + variableName + ".Enabled = True");
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + variableName + ".Enabled = False");
                    sb.AppendLine("EndIf");
                    break;
                default:
                    // Other disable types emit a comment line into the generated code rather than
                    // failing.
                    sb.AppendLine("// Disable type not supported for Text actions");
                    break;
            }
        }

        private void GenerateImageActionInitializationCode(StringBuilder sb)
        {
            // Image actions address the control directly through this node's string form.
            string variableName = this.ToString();
            // The image property is evaluated with an empty condition against the version of the
            // nearest enclosing SectionNode, and the result is inserted as text into the FromImage
            // call.
            string image = (string)((Object)Image.Evaluate<Object>(((GeneratorNode)this).Connector.CreateEmptyCondition(), ((BaseObject)this.FindFirstParent<SectionNode>()).Version));
            string disableVisibility;
            if(DisableType == DisableTypeEnum.Hide)
            {
                disableVisibility="Visible";
            }
            else
            {
                disableVisibility="Enabled";
            }
            // With no condition only the image and tooltip are set; the disable type plays no
            // part.
            if (String.IsNullOrEmpty(GetConditionText()))
            {
                sb.AppendLine(variableName + ".FromImage(" + image + ")");
                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendLine(variableName + ".TooltipText = \"" + Tooltip + "\"");
                }
                return;
            }
            sb.AppendLine("If (" + GetConditionText() + ")");
            sb.AppendLine(variableName + ".FromImage(" + image + ")");
            sb.AppendLine(variableName + "." + disableVisibility + " = True");
            if (!String.IsNullOrEmpty(Tooltip))
            {
                sb.AppendLine(variableName + ".TooltipText = \"" + Tooltip + "\"");
            }
            sb.AppendLine("Else");
            // When no disable image is configured, the false branch keeps the image set before the
            // If and only changes state and tooltip.
            if(DisableImage != null)
            {
                string disableImage = (string)((Object)DisableImage.Evaluate<Object>(((GeneratorNode)this).Connector.CreateEmptyCondition(), ((BaseObject)this.FindFirstParent<SectionNode>()).Version));
                sb.AppendLine(variableName + ".FromImage(" + disableImage + ")");
            }
            sb.AppendLine(variableName + "." + disableVisibility + " = False");
            sb.AppendLine(variableName + ".TooltipText = \"\"");
            sb.AppendLine("EndIf");
        }
        
        /// <summary>
        /// Actions inside an ActionGroupNode are forced to Text when nested under grid columns and
        /// to Button otherwise; standalone actions keep their own configured action type.
        /// </summary>
        protected ActionTypeEnum GetEffectiveActionType()
        {
            BaseWebButtonNodeBase container = this.Parent as ActionGroupNode;
            if (container != null)
            {
                if (this.IsInsideParentType<GridColumnsNode>())
                    return ActionTypeEnum.Text;
                else
                    return ActionTypeEnum.Button;
            }
            else
            {
                return this.GetActionType();
            }
        }
    }
}
