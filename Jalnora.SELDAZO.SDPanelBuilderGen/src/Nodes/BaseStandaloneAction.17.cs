/*
 * Describes a panel-designer node for a standalone action button. Its properties live in the
 * node's property bag, and it supplies defaults for them. It also generates script text for the
 * action's event and its user subroutine. The class attributes declare a button control and two
 * methods, whose names are built from InternalName, and the methods marked as implementers produce
 * their bodies. The event body wraps the call to the user subroutine in a Composite block, and
 * unless Confirm is Never it first sets confirmation variables, calls the UserConfirmationRequired
 * event and asks the user. The generators return null when IsIncluded is false.
 */
using System;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UIDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef(
        "Action",
        ControlType_Enum.Button,
        ControlVisibilityType_Enum.ServerSide,
        "{InternalName}_Action", true
    )]
    [MethodDef(
        "Event",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.PrivateStatic,
        "'E_{InternalName}'", false
    )]
    [MethodDef(
        "UserSub",
        MethodType_Enum.UserSubroutine,
        MethodVisibilityType_Enum.PublicStatic,
        "'U_{InternalName}'", false
    )]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }

        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when it produces a non-null value, so the caller learns whether this
        /// node supplies a default for the named property.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Read up front but only used by the ConfirmMessage case.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one:
                // "SaveCustomer" becomes "Save Customer", while "URLOpen" stays unchanged because
                // no lowercase letter precedes an uppercase one. Regex.Replace throws if the bag's
                // InternalName is null.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                return true;
            }

            switch (propertyName)
            {
                case "ConfirmMessage":
                    value = settings.ConfirmMessage;
                    break;

                // Uses this node's own InternalName, whereas Caption reads InternalName from the
                // supplied property bag.
                case "Description":
                    value = InternalName;
                    break;

                default:
                    value = null;
                    break;
            }
            // A null ConfirmMessage in the settings reports no default. An empty string still
            // counts as a value.
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional confirmation gets a hint comment. Other values yield null, meaning
            // no body is generated.
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // Relies on the form's root element being an SDForm, since the result of the cast
                // is dereferenced without a check.
                SDForm form = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }        
        
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // Three outcomes: null when the node is not included, an empty body when it is
            // included but not a per-record grid action, and a commented template when the
            // grandparent is a grid and RowSelection is ForRecord.
            if (this.IsIncluded())
            {
                if (IsGridAssociated())
                {
                    if (this.RowSelection == RowSelectionEnum.ForRecord)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.AppendLine("/*");
                        sb.AppendLine("// The event must follow the format shown below:");
                        sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                        sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                        sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                        // The grid's control name comes from the grandparent node, which
                        // IsGridAssociated has just confirmed is a BaseGridNode.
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
            if (!this.IsIncluded())
            {
                return null;
            }

            StringBuilder sbMethod = new StringBuilder();

            // The whole event body is emitted between Composite and EndComposite, and both
            // branches below append inside it.
            sbMethod.AppendLine("Composite");

            // With Never, the action subroutine is called directly, with no confirmation variables
            // or prompt.
            if (this.Confirm == ConfirmTypeEnum.Never)
            {
                AppendActionImplementationUserMethod(sbMethod);
            }
            else
            {
                SDForm form = this.FormDesignerPart.RootElement as SDForm;
                UserMethodGeneratorHelper helper;

                // The flag starts as True, so confirmation is asked unless the
                // UserConfirmationRequired subroutine clears it.
                sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
                // The message property is written between double quotes as a literal assignment.
                sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

                // The start and end markers from the helper bracket a section reserved for user
                // code between the assignments and the confirmation call.
                helper = new UserMethodGeneratorHelper("ConfirmationRequired");

                sbMethod.AppendLine(helper.GetUserSectionStart());
                sbMethod.AppendLine(helper.GetUserSectionEnd());

                // Runs after the defaults are set, so the user subroutine can override the flag or
                // the message before the prompt.
                sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));

                sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
                // The user's answer is stored in the ConfirmResponse variable, which the next
                // condition reads.
                sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
                sbMethod.AppendLine("EndIf");

                // The action runs either when no confirmation was required or when the user
                // accepted the prompt.
                sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
                AppendActionImplementationUserMethod(sbMethod);
                sbMethod.AppendLine("EndIf");
            }

            sbMethod.AppendLine("EndComposite");

            return sbMethod.ToString();
        }

        /// <summary>
        /// Shared by both event branches. It emits a user-editable ActionImplementation section
        /// followed by a Do call to the UserSub method's generated name.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        { 
            UserMethodGeneratorHelper helper;

            helper = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(helper.GetUserSectionStart());
            sbMethod.AppendLine(helper.GetUserSectionEnd());

            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // Grid association is decided by the grandparent node being a BaseGridNode.
            return this.Parent.Parent != null && (this.Parent.Parent is BaseGridNode);
        }

        #region IMethodGenerator

        /// <summary>
        /// Null means the generated methods get no parameter list from this node.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means parameters written by the user are not preserved on regeneration.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
