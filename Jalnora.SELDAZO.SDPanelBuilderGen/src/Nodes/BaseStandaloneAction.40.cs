/*
 * Defines a designer node for a standalone action whose properties live in a property bag, and
 * generates text for the action's event, user subroutine and confirmation subroutine. Each
 * property reads and writes through GetPropertyValue/SetPropertyValue keyed by its own name.
 * GetDefaultValue fills in missing Caption, ConfirmMessage and Description values.
 * GenerateActionMainEvent wraps the action in a Composite block. When Confirm is not Never, that
 * block first sets the confirmation variables, then runs the UserConfirmationRequired subroutine,
 * and only then runs the action implementation and the UserSub call. The generators return null
 * for nodes that are not included.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.FormParsedOutput, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.FormCode, "'E_{InternalName}'", false)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.FormParsedOutput, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            // GetDefaultValue has a Caption case that builds a value from the InternalName in the
            // bag.
            get => GetPropertyValue<string>(nameof(Caption));
            set => SetPropertyValue(nameof(Caption), value);
        }

        /// <summary>
        /// The settings attribute limits this reference to Image objects; DisabledImage below
        /// carries the same settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get => GetPropertyValue<KBObjectReference>(nameof(Image));
            set => SetPropertyValue(nameof(Image), value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisabledImage
        {
            get => GetPropertyValue<KBObjectReference>(nameof(DisabledImage));
            set => SetPropertyValue(nameof(DisabledImage), value);
        }

        /// <summary>
        /// Only code generation reads this: a non-Zero value with a grid grandparent makes
        /// GenerateActionUserSubroutine emit its For Each template.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get => GetPropertyValue<RowSelectionEnum>(nameof(RowSelection));
            set => SetPropertyValue(nameof(RowSelection), value);
        }

        /// <summary>
        /// Never skips the whole confirmation block in the main event, and Conditional also makes
        /// the confirmation subroutine emit a hint comment.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get => GetPropertyValue<ConfirmTypeEnum>(nameof(Confirm));
            set => SetPropertyValue(nameof(Confirm), value);
        }

        [NodePropertyDefinition]
        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage
        {
            get => GetPropertyValue<string>(nameof(ConfirmMessage));
            set => SetPropertyValue(nameof(ConfirmMessage), value);
        }

        /// <summary>
        /// Every property name is treated as visible here; being virtual, derived nodes can
        /// override this.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// The value starts as null and the method returns true only when a case below sets a
        /// non-null value. Names without a case therefore report no default. Settings are fetched
        /// even when the ConfirmMessage case is not reached.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            value = null;
            switch (propertyName)
            {
                case nameof(Caption):
                    // The regex puts a space between a lowercase letter and the uppercase letter
                    // after it, so "SaveOrder" becomes "Save Order". "URLText" stays unchanged
                    // because no lowercase letter comes before an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
                    break;

                case nameof(ConfirmMessage):
                    value = settings.ConfirmMessage;
                    break;

                // Unlike Caption, this reads InternalName from the node itself rather than from
                // the passed property bag.
                case "Description":
                    value = InternalName;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Any value for any property is accepted; derived nodes can override this.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional produces a body, a comment naming the ConfirmationRequired
            // variable; every other Confirm value returns null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm sdForm = FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // A node that is not included returns null. An included node without the grid case
            // returns an empty string, so the two outcomes stay distinct.
            if (IsIncluded())
            {
                if (IsGridAssociated() && RowSelection != RowSelectionEnum.Zero)
                {
                    StringBuilder sbUserSubroutine = new StringBuilder();
                    sbUserSubroutine.AppendLine("/*");
                    sbUserSubroutine.AppendLine("// The event must follow the format shown below:");
                    sbUserSubroutine.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    sbUserSubroutine.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    sbUserSubroutine.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    sbUserSubroutine.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
                    sbUserSubroutine.AppendLine("\tItemProcedure.Call()");
                    sbUserSubroutine.AppendLine("EndFor");
                    sbUserSubroutine.AppendLine("GlobalProcedure.Call()");
                    sbUserSubroutine.AppendLine("*/");
                    return sbUserSubroutine.ToString();
                }
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (IsIncluded())
            {
                StringBuilder sbEvent = new StringBuilder();
                // Composite and EndComposite enclose every branch, so the confirmation logic and
                // the action form one block.
                sbEvent.AppendLine("Composite");

                if (Confirm != ConfirmTypeEnum.Never)
                {
                    SDForm sdForm = FormDesignerPart.RootElement as SDForm;
                    // ConfirmationRequired is set to True before the user section and the
                    // subroutine call, so those can turn it off before the If below tests it.
                    sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    // The message is placed inside quotes, with each double quote in
                    // ConfirmMessage written twice so the generated string literal stays whole.
                    sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage?.Replace("\"", "\"\"") + "\"");
                    UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
                    sbEvent.AppendLine(confirmationHelper.GetUserSectionStart());
                    sbEvent.AppendLine(confirmationHelper.GetUserSectionEnd());
                    // The call order matters: the message and flag are assigned first, so the
                    // confirmation subroutine sees them and may change them.
                    sbEvent.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
                    sbEvent.AppendLine("If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
                    sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
                    sbEvent.AppendLine("EndIf");
                    // The action runs when confirmation was not required or when the user accepted
                    // the Confirm dialog.
                    sbEvent.AppendLine("If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
                    AppendActionImplementationUserMethod(sbEvent);
                    sbEvent.AppendLine("EndIf");
                }
                else
                {
                    // With Confirm set to Never, the action is emitted without any confirmation
                    // variables.
                    AppendActionImplementationUserMethod(sbEvent);
                }

                sbEvent.AppendLine("EndComposite");
                return sbEvent.ToString();
            }
            return null;
        }

        /// <summary>
        /// Appends an empty user-editable section tagged ActionImplementation and then the call to
        /// the UserSub event. Both Confirm branches use it, so the action part is identical either
        /// way.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(helper.GetUserSectionStart());
            sbMethod.AppendLine(helper.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // True only when the grandparent node is a grid; this is used together with
            // RowSelection.
            return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
        }

        /// <summary>
        /// No generated method receives parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
