/*
 * Describes a designer node for a standalone action, keeping its caption, images, row selection
 * and confirmation settings in the node's property bag and turning them into generated event code
 * text. GetDefaultValue supplies defaults from the designer settings and the internal name.
 * GenerateActionMainEvent builds a Composite block that, when confirmation is enabled, sets the
 * confirmation variables, runs the user confirmation subroutine, asks through Interop.Confirm and
 * guards the call to the user subroutine. The other generators return commented templates, an
 * empty string, or null when the node is not included.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebElemDom.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", false)]
    [MethodDef("UserSub", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Local, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        #region Properties

        /// <summary>
        /// With no value set, GetDefaultValue derives the caption from the internal name by
        /// splitting it into words.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }

        /// <summary>
        /// Only changes generated code when the direct parent is a grid node and the value is not
        /// DontSupport; see GenerateActionUserSubroutine.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Any value other than DontAskForConfirmation makes GenerateActionMainEvent wrap the
        /// implementation call in confirmation logic, and Conditional also makes the confirmation
        /// subroutine emit a hint comment.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The text is inserted verbatim between double quotes in the generated assignment to the
        /// confirm message variable.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
	    public string ConfirmMessage
	    {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
	    }
        #endregion//Properties

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// The base node shows every property; subclasses can override this to hide some.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion //INodeIsVisibleProperty Members

        #region INodeGetDefaultValue Members

        public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Settings are fetched on every call, even when the property asked for does not use
            // them.
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if (propertyName == "ConfirmMessage")
            {
                value = settings.ConfirmMessage;
            }
            else if (propertyName == "Caption")
            {
                // Inserts a space at each lowercase-to-uppercase boundary, so "SaveCustomerData"
                // becomes "Save Customer Data", while "XMLExport" is unchanged because no
                // lowercase letter precedes an uppercase one.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "Description")
            {
                // Unlike Caption, this reads the node's own InternalName rather than the value in
                // the passed property bag.
                value = InternalName;
            }
            else
                value = null;

            // Reports no default both for unknown properties and when the resolved value is null,
            // such as a null ConfirmMessage in the settings.
            return value != null;
        }


        #endregion //INodeGetDefaultValue Members

        #region INodeValidProperty Members

        /// <summary>
        /// Every value is accepted for every property.
        /// </summary>
        public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            return true;
        }
        #endregion //INodeValidProperty Members

        #region Methods Generated

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only the Conditional type gets a body; for every other type this returns null.
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + sdPanel.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            if (this.IsIncluded())
            {
                // Both conditions must hold; an action on a grid with RowSelection set to
                // DontSupport gets no template.
                if (IsGridAssociated() && RowSelection != RowSelectionEnum.DontSupport)
                {
                    StringBuilder sResult = new StringBuilder();
                    // The whole template is wrapped in a block comment, so it is an inert example
                    // showing the expected For Each Selected Line shape over the parent grid's
                    // control.
                    sResult.AppendLine("/*");
                    sResult.AppendLine("// The event must follow the format shown below:");
                    sResult.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    sResult.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    sResult.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    sResult.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.GetControlNameFromId("Grid")));
                    sResult.AppendLine("\tItemProcedure.Call()");
                    sResult.AppendLine("EndFor");
                    sResult.AppendLine("GlobalProcedure.Call()");
                    sResult.AppendLine("*/");
                    return sResult.ToString();
                }
                // An included action without grid selection gets an empty body, which is distinct
                // from the null returned when the node is not included.
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (this.IsIncluded())
            {
                StringBuilder sbMethod = new StringBuilder();
                sbMethod.AppendLine("Composite");

                // When confirmation is on, the generated code sets ConfirmationRequired to True
                // and the message, then runs the user confirmation subroutine, which may change
                // ConfirmationRequired before the question is asked.
                if (this.Confirm != ConfirmTypeEnum.DontAskForConfirmation)
                {
                    SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;
                    sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

                    // The empty user section sits after the default assignments, so anything put
                    // there runs after the defaults and can replace them.
                    UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ConfirmationRequired");
                    sbMethod.AppendLine(helper.GetUserSectionStart());
                    sbMethod.AppendLine(helper.GetUserSectionEnd());

                    sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
                    sbMethod.AppendLine("If &" + sdPanel.GetVariableNameFromId("ConfirmationRequired"));
                    sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdPanel.GetVariableNameFromId("ConfirmMessage") + ")");
                    sbMethod.AppendLine("EndIf");
                    // The implementation runs when confirmation turned out not to be required or
                    // the user answered yes.
                    sbMethod.AppendLine("If not &" + sdPanel.GetVariableNameFromId("ConfirmationRequired")  + " or &" + sdPanel.GetVariableNameFromId("ConfirmResponse"));
                }
                AppendActionImplementationUserMethod(sbMethod);
                // This test must match the one that opened the If above, or the generated If/EndIf
                // pair would not balance.
                if (this.Confirm != ConfirmTypeEnum.DontAskForConfirmation)
                {
                    sbMethod.AppendLine("EndIf");
                }
                // Closes the Composite block opened at the start, in both the confirmed and the
                // unconfirmed form.
                sbMethod.AppendLine("EndComposite");

                return sbMethod.ToString();
            }
            return null;
        }

        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            // Emits an ActionImplementation user section followed by a Do of the UserSub
            // subroutine, so both run inside the confirmation guard when it exists.
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");

            sbMethod.AppendLine(helper.GetUserSectionStart());
            sbMethod.AppendLine(helper.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // True only when the direct parent is a grid node; an action nested deeper under a
            // grid does not count.
            return this.Parent != null && this.Parent is BaseGridNode;
        }


        #endregion //Methods

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Generated methods of this node take no parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Parameters entered by the user on these methods are not kept.
            return false;
        }

        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
