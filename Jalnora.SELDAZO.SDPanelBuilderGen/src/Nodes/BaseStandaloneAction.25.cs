/*
 * Models a standalone action node in a panel designer. It keeps its settings in the node's
 * property bag, supplies their defaults and generates the source text for the action's event and
 * subroutines. The class attributes declare a private user subroutine, a server event and an image
 * control, each named from InternalName. GenerateActionMainEvent wraps the action in a Composite
 * block. When Confirm is not No, that block first sets the confirmation variables, runs the
 * UserConfirmationRequired subroutine and asks Interop.Confirm, and only then does the user
 * subroutine. The subroutine generators return null, an empty string or a template, depending on
 * inclusion, row selection and confirm type.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;

using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.PostEvent, MethodVisibilityType_Enum.PrivateSubroutine, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.DoNotGenerate, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Image, ControlVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [NodePropertyDefinition]
        public string Caption
        {
            // Every property here reads and writes the property bag under a key equal to its own
            // name, so renaming a property without its string key would split the stored value.
            get { return this.GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference Image
        {
            // Restricted to Image objects through KBObjectReferenceSettings; DisabledImage below
            // uses the same restriction and resolver.
            get { return this.GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisabledImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            // Only SelectedRow, together with a BaseGridNode grandparent, makes
            // GenerateActionUserSubroutine emit the For Each Selected Line template.
            get { return this.GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            // Chooses the shape of the generated event: No runs the implementation directly, any
            // other value guards it with a confirmation check, and Conditional also fills the
            // UserConfirmationRequired subroutine with a hint.
            get { return this.GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolverAttribute("Confirm")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [NodePropertyDefinition]
        public string ConfirmMessage
        {
            // Defaults to the designer-wide ConfirmMessage setting and is copied verbatim into a
            // quoted string literal in the generated event.
            get { return this.GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Shows every property; derived nodes can override this to hide some.
            return true;
        }

        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are read before the switch, even for properties that don't use them.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case "Caption":
                    // Splits only where a lowercase letter meets an uppercase one, e.g.
                    // "ShareItem" becomes "Share Item" and "MyURLAction" becomes "My URLAction".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ConfirmMessage":
                    value = settings.ConfirmMessage;
                    break;
                case "Description":
                    value = this.InternalName;
                    break;
                default:
                    value = null;
                    break;
            }

            // False means no default: any unlisted property, or a null settings message or
            // InternalName.
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only a Conditional action gets a subroutine body; every other confirm type yields
            // null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // Nodes not included yield null, while included ones yield either the grid template or
            // an empty string.
            if (this.IsIncluded())
            {
                if (this.RowSelection == RowSelectionEnum.SelectedRow)
                {
                    if (IsGridAssociated())
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("/*");
                        sb.AppendLine("// The event must follow the format shown below:");
                        sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                        sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                        sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                        // The grid's control name comes from the grandparent, which
                        // IsGridAssociated has just confirmed to be a BaseGridNode.
                        sb.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
                        sb.AppendLine("\tItemProcedure.Call()");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("GlobalProcedure.Call()");
                        sb.AppendLine("*/");
                        return sb.ToString();
                    }
                }

                return string.Empty;
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (this.IsIncluded())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Composite");
                // With no confirmation, the Composite block holds only the implementation section
                // and the UserSub call.
                if (this.Confirm == ConfirmTypeEnum.No)
                {
                    this.AppendActionImplementationUserMethod(sb);
                }
                else
                {
                    var rootElement = this.FormDesignerPart.RootElement as SDForm;
                    // The generated code sets ConfirmationRequired to True and stores the message,
                    // then lets the user section and UserConfirmationRequired subroutine change
                    // ConfirmationRequired before it is tested.
                    sb.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    sb.AppendLine(string.Format("&{0} = \"{1}\"", rootElement.GetVariableNameFromId("ConfirmMessage"), this.ConfirmMessage));
                    // The start and end markers bound a section where user code can be placed
                    // before the confirmation subroutine runs.
                    Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper umgh = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("ConfirmationRequired");
                    sb.AppendLine(umgh.GetUserSectionStart());
                    sb.AppendLine(umgh.GetUserSectionEnd());
                    sb.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
                    sb.AppendLine(string.Concat("If &", rootElement.GetVariableNameFromId("ConfirmationRequired")));
                    sb.AppendLine(string.Concat("&", rootElement.GetVariableNameFromId("ConfirmResponse"), " = Interop.Confirm(&", rootElement.GetVariableNameFromId("ConfirmMessage"), ")"));
                    sb.AppendLine("EndIf");
                    // The action runs when no confirmation is required or when the user's response
                    // to Interop.Confirm is true.
                    sb.AppendLine(string.Concat("If not &", rootElement.GetVariableNameFromId("ConfirmationRequired"), " or &", rootElement.GetVariableNameFromId("ConfirmResponse")));
                    this.AppendActionImplementationUserMethod(sb);
                    sb.AppendLine("EndIf");
                }

                sb.AppendLine("EndComposite");
                return sb.ToString();
            }

            return null;
        }

        /// <summary>
        /// Shared by both branches of GenerateActionMainEvent, so the ActionImplementation user
        /// section and the UserSub call appear exactly once per event.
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
            // True only when the grandparent node is a grid, which is the case that triggers the
            // selected-row template.
            return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // None of the declared methods gets generated parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // User-edited parameters are not kept for any method.
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
