/*
 * Defines a standalone action node for a panel designer: its design-time properties, their
 * defaults, and the source text generated for the action. The class attributes declare a "UserSub"
 * and an "Event" method and an action control, each named from InternalName. Methods tagged with
 * BaseDesignerNodeMethodImplementer supply the body text for those declared methods. The main
 * event wraps an optional confirmation prompt around a call to the user subroutine. The user
 * subroutine gets a commented For Each Selected Line template when the node sits under a grid node
 * and a row selection is set.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Vocabulary, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", false)]
    [ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator,
        INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        /// <summary>
        /// When no value is set, the default comes from GetDefaultValue, derived from InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public String Caption
        {
            get { return GetPropertyValue<String>("Caption"); }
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

        [NodePropertyDefinition]
        [System.ComponentModel.Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [System.ComponentModel.Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// Returns true for every property, so all properties are shown unless a subclass overrides
        /// this.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced; for any other property name value stays
        /// null and the result is false. The settings are read before the switch even when the
        /// property does not need them.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings sdPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            value = null;
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space at each lowercase-to-uppercase boundary, for example
                    // "SaveOrder" becomes "Save Order". Runs of capitals are not split, so
                    // "SaveXMLData" becomes "Save XMLData". A null InternalName makes
                    // Regex.Replace throw.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ConfirmMessage":
                    // Comes from the designer-wide settings; if that setting is null, the method
                    // reports no default.
                    value = sdPanelDesignerSettings.ConfirmMessage;
                    break;
                case "Description":
                    value = InternalName;
                    break;
            }
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        #region IMethodsGenerator Members
        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional confirmation gets a hint comment; any other value yields null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // Relies on the root element being an SDForm, since the variable name is read from
                // it without a null check.
                SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // Yields three results: null when the node is not included, an empty string when
            // included without a grid or row selection, and a commented template otherwise.
            if (IsIncluded())
            {
                if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("/*");
                    sb.AppendLine("// The event must follow the format shown below:");
                    sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    // The grandparent has already been checked to be a BaseGridNode, so it
                    // supplies the grid control's name.
                    sb.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
                    sb.AppendLine("	ItemProcedure.Call()");
                    sb.AppendLine("EndFor");
                    sb.AppendLine("GlobalProcedure.Call()");
                    sb.AppendLine("*/");

                    return sb.ToString();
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
                StringBuilder srcCode = new StringBuilder();
                // All generated statements sit inside a Composite block, closed after both
                // branches.
                srcCode.AppendLine("Composite");

                // Any value other than None, Conditional included, emits the prompt logic.
                if (Confirm != ConfirmTypeEnum.None)
                {
                    SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
                    // ConfirmationRequired is set to True before the user section and the
                    // UserConfirmationRequired call, so that subroutine can change it afterwards.
                    srcCode.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    // The message is placed between double quotes exactly as entered, without
                    // escaping embedded quotes.
                    srcCode.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

                    // Emits the start and end markers of a user section named ConfirmationRequired
                    // with nothing between them.
                    UserMethodGeneratorHelper methodConfirmationRequired = new UserMethodGeneratorHelper("ConfirmationRequired");
                    srcCode.AppendLine(methodConfirmationRequired.GetUserSectionStart());
                    srcCode.AppendLine(methodConfirmationRequired.GetUserSectionEnd());
                    srcCode.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

                    // The prompt is shown only while confirmation is still required, and its
                    // answer is stored in ConfirmResponse.
                    srcCode.AppendLine("If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
                    srcCode.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") +
                        " = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
                    srcCode.AppendLine("EndIf");

                    // The action runs when confirmation is not required or the user accepted. For
                    // example, when the flag is true and the user declines, the implementation is
                    // skipped.
                    srcCode.AppendLine("If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") +
                        " or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
                    AppendActionImplementationUserMethod(srcCode);
                    srcCode.AppendLine("EndIf");
                }
                else
                {
                    AppendActionImplementationUserMethod(srcCode);
                }

                srcCode.AppendLine("EndComposite");

                return srcCode.ToString();
            }
            return null;
        }

        /// <summary>
        /// Shared by both branches: emits an empty ActionImplementation user section, then calls
        /// the subroutine declared as "UserSub".
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper actionImplementation = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(actionImplementation.GetUserSectionStart());
            sbMethod.AppendLine(actionImplementation.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        /// <summary>
        /// Dereferences Parent directly, so this node must have a parent. The result is true only
        /// when the grandparent is a grid node.
        /// </summary>
        private bool IsGridAssociated()
        {
            return Parent.Parent != null && Parent.Parent is BaseGridNode;
        }
        #endregion

        #region IMethodsProvider Members
        /// <summary>
        /// No parameters are generated for any declared method, and user-defined parameters are not
        /// kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// A fixed identifier for the help page of this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
