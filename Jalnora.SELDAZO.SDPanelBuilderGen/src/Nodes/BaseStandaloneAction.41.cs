/*
 * Describes a standalone action node in a panel designer and turns its properties into generated
 * event code. GetDefaultValue fills in the caption, confirm message and description when they are
 * unset. Three generator methods are tied to method IDs through BaseDesignerNodeMethodImplementer,
 * and each returns text for one generated method. GenerateActionMainEvent wraps the action body in
 * Composite/EndComposite. When Confirm is not False, it guards that body with a confirmation flag
 * that the UserConfirmationRequired subroutine can change.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Input, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { SetPropertyValue("Image", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisabledImage { get { return GetPropertyValue<KBObjectReference>("DisabledImage"); } set { SetPropertyValue("DisabledImage", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection { get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { SetPropertyValue("RowSelection", value); } }

        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm { get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { SetPropertyValue("Confirm", value); } }

        [NodePropertyDefinition]
        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage { get { return GetPropertyValue<string>("ConfirmMessage"); } set { SetPropertyValue("ConfirmMessage", value); } }

        /// <summary>
        /// Returns true for every property name, so this node hides nothing; it is virtual so
        /// subclasses can narrow it.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced; for any name not listed, value is set to
        /// null and the result is false.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are fetched before the switch, even when only Caption or Description is
            // requested.
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // e.g. "DeleteItem" becomes "Delete Item", while "URLLoad" is left unchanged
                    // because no lowercase letter precedes an uppercase one.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ConfirmMessage":
                    // If the designer settings hold no confirm message, value is null and the
                    // method reports no default.
                    value = settings.ConfirmMessage;
                    break;
                case "Description":
                    // Uses this node's own InternalName rather than the one read from the property
                    // bag.
                    value = InternalName;
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional confirmation gets a body, which is a hint pointing the user at the
            // ConfirmationRequired variable; every other Confirm value yields null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm form = FormDesignerPart.RootElement as SDForm;

                //We add a comment explaining what the user must do in order to customize
                //the subroutine.
                return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            //If the action is not included return null.
            //If it is not associated to a grid with row selection, return an empty string.
            if (!IsIncluded())
                return null;

            // Grid association is judged from the grandparent node, so an action whose grandparent
            // is not a BaseGridNode gets an empty body even when RowSelection is set.
            if (RowSelection == RowSelectionEnum.False || !IsGridAssociated())
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/*");
            sb.AppendLine("// The event must follow the format shown below:");
            sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
            sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
            sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
            // The grid control name comes from the grandparent, which IsGridAssociated has just
            // confirmed is a grid node; the whole template sits inside a block comment, so it is
            // emitted only as an example.
            sb.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
            sb.AppendLine("	ItemProcedure.Call()");
            sb.AppendLine("EndFor");
            sb.AppendLine("GlobalProcedure.Call()");
            sb.AppendLine("*/");

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (!IsIncluded())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");

            // The generated code first sets ConfirmationRequired to True and stores the message.
            // It then leaves an editable user section and runs the UserConfirmationRequired
            // subroutine, which may clear the flag. Interop.Confirm is called only if the flag is
            // still true.
            if (Confirm != ConfirmTypeEnum.False)
            {
                SDForm form = FormDesignerPart.RootElement as SDForm;

                sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
                sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

                UserMethodGeneratorHelper confirmationGenerator = new UserMethodGeneratorHelper("ConfirmationRequired");
                sb.AppendLine(confirmationGenerator.GetUserSectionStart());
                sb.AppendLine(confirmationGenerator.GetUserSectionEnd());

                sb.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
                sb.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
                sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
                sb.AppendLine("EndIf");

                // The action body runs when no confirmation is required or when the user answered
                // the prompt positively.
                sb.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));

                AppendActionImplementationUserMethod(sb);

                sb.AppendLine("EndIf");
            }
            else
            {
                // Without confirmation, the action implementation is emitted directly inside the
                // Composite block.
                AppendActionImplementationUserMethod(sb);
            }

            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        /// <summary>
        /// Emits an empty user-editable section named ActionImplementation, then a call to the
        /// generated UserSub method, so any custom code runs before that subroutine.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper generator = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(generator.GetUserSectionStart());
            sbMethod.AppendLine(generator.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // True only when the grandparent exists and is a BaseGridNode.
            return (Parent.Parent != null && Parent.Parent is BaseGridNode);
        }

        /// <summary>
        /// None of this node's generated methods declare parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means parameters the user added are not preserved for these methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// A fixed help page identifier, the same for every instance.
        /// </summary>
        public override int GetHelpPageId() { return 20915; }
    }
}
