/*
 * Defines a designer node for a standalone action. Its properties are held in a property bag, and
 * it supplies defaults for them. It also produces the source text of the methods and control
 * declared by the attributes on the class. The main event generator decides whether to prompt for
 * confirmation using shared page variables, and wraps user-editable sections. It then delegates to
 * the user subroutine. That subroutine emits a commented For Each template only when the action
 * sits under a grid with row selection enabled.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Common.Properties;
    using System.Text;
    using System;
    using Jalnora.SELDAZO.ObjectDesigner;
    using System.ComponentModel;
    using System.Text.RegularExpressions;

    [MethodDef("Event", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", canGenerateEmpty: false)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.PrivateInProc, "'U_{InternalName}'", false)]
    [ControlDef("Action", ControlType_Enum.Page, ControlVisibilityType_Enum.Object, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        #region Action properties definition

        /// <summary>
        /// Each property reads and writes the property bag under a key equal to its own name, so
        /// renaming a property means renaming its string key too.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }

        /// <summary>
        /// Only consulted by the user subroutine generator, and only when the action's grandparent
        /// is a grid node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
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

        /// <summary>
        /// When not set explicitly, the default comes from the designer settings through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        #endregion

        #region INodeValidateProperty implemetation

        /// <summary>
        /// Every property is reported visible; overrides can hide properties per name.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region INodeGetDefaultValue implemetation

        /// <summary>
        /// Returns true only when a default was produced; names not handled below leave value null
        /// and return false.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            value = null;
            // Comes from the panel designer settings, so the default is only reported when those
            // settings define a message.
            if (propertyName == "ConfirmMessage")
            {
                value = settings.ConfirmMessage;
                return (value != null);
            }

            // Splits the internal name at each lowercase-to-uppercase boundary, so "SaveOrder"
            // becomes "Save Order". Runs of capitals are left joined, because only a lowercase
            // letter followed by an uppercase one matches. This branch always returns true.
            if (propertyName == "Caption")
            {
                value = Regex.Replace(
                                properties.GetPropertyValue<string>("InternalName"),
                                @"([a-z])([A-Z])",
                                "$1 $2");

                return true;
            }

            // Unlike Caption, this falls through to the shared null check at the end.
            if (propertyName == "Description")
                value = this.InternalName;

            return (value != null);
        }

        #endregion

        #region IValidProperty implementation

        /// <summary>
        /// Accepts every value; overrides can add per-property checks.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        #endregion

        #region IMethod Implementation

        /// <summary>
        /// Emits only a hint comment, and only for conditional confirmation. For any other Confirm
        /// value it returns null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm page = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + page.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }

            return null;
        }

        /// <summary>
        /// Returns null when the action is not included, so no subroutine is generated. When the
        /// action is included, it returns empty text unless the grid template applies.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            if (IsIncluded())
            {
                // Both conditions are needed: the action's grandparent must be a grid node, and
                // row selection must not be None.
                if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
                {
                    StringBuilder sbUserSub = new StringBuilder();
                    sbUserSub.AppendLine(@"/*");
                    sbUserSub.AppendLine(@"// The event must follow the format shown below:");
                    sbUserSub.AppendLine(@"//    - One and only one procedure must be invoked inside the For Each block.");
                    sbUserSub.AppendLine(@"//    - That procedure may use variables or attributes present in the grid.");
                    sbUserSub.AppendLine(@"//    - Optionally, a global procedure may be invoked after the For Each block.");
                    // The grid control name is resolved on the grandparent node, the same node
                    // IsGridAssociated checks.
                    sbUserSub.AppendLine(string.Format(@"For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
                    sbUserSub.AppendLine("\tItemProcedure.Call()");
                    sbUserSub.AppendLine(@"EndFor");
                    sbUserSub.AppendLine(@"GlobalProcedure.Call()");
                    sbUserSub.AppendLine(@"*/");

                    return sbUserSub.ToString();
                }

                return string.Empty;
            }

            // Don't generate anything.
            return null;
        }

        /// <summary>
        /// Builds a Composite block. With any confirmation type other than None, the action
        /// implementation is guarded by a confirmation check; otherwise the implementation is
        /// appended directly.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (!IsIncluded())
                return null;

            StringBuilder sbMethod = new StringBuilder();
            sbMethod.AppendLine("Composite");

            if (Confirm != ConfirmTypeEnum.None)
            {
                SDForm page = this.FormDesignerPart.RootElement as SDForm;

                // These assignments come before the user section so that user code inside it can
                // override whether confirmation is required and which message is shown. The
                // message property is inserted between double quotes as it stands.
                sbMethod.AppendLine("&" + page.GetVariableNameFromId("ConfirmationRequired") + " = True");
                sbMethod.AppendLine("&" + page.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

                // The start and end markers delimit a region that the user fills in.
                UserMethodGeneratorHelper userConfirmHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
                sbMethod.AppendLine(userConfirmHelper.GetUserSectionStart());
                sbMethod.AppendLine(userConfirmHelper.GetUserSectionEnd());

                // Runs the UserConfirmationRequired subroutine before the flag is tested, so that
                // subroutine can still switch confirmation off.
                sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
                sbMethod.AppendLine("If &" + page.GetVariableNameFromId("ConfirmationRequired"));
                sbMethod.AppendLine("&" + page.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + page.GetVariableNameFromId("ConfirmMessage") + ")");
                sbMethod.AppendLine("EndIf");

                // The implementation runs when no confirmation was required or when the user
                // accepted the prompt.
                sbMethod.AppendLine("If not &" + page.GetVariableNameFromId("ConfirmationRequired") + " or &" + page.GetVariableNameFromId("ConfirmResponse"));
                AppendActionImplementationUserMethod(sbMethod);
                sbMethod.AppendLine("EndIf");
            }
            else
            {
                AppendActionImplementationUserMethod(sbMethod);
            }

            // Closes the Composite opened at the start of the method, for both the confirmation
            // and the plain path.
            sbMethod.AppendLine(String.Format("EndComposite"));

            return sbMethod.ToString();
        }

        /// <summary>
        /// Appends the ActionImplementation user section and then a call to the UserSub event. Both
        /// event paths share this method, so the implementation is generated in one place.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper userImplHelper = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(userImplHelper.GetUserSectionStart());
            sbMethod.AppendLine(userImplHelper.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        /// <summary>
        /// True when the node two levels up is a grid node.
        /// </summary>
        private bool IsGridAssociated()
        {
            return Parent.Parent != null && Parent.Parent is BaseGridNode;
        }
        #endregion

        #region IMethodsGenerator Implementation

        /// <summary>
        /// Declares no parameters for any generated method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-supplied parameters are not kept for generated methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
