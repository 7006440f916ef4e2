/*
 * Defines a designer node for a standalone action: it stores the action's caption, images, row
 * selection and confirmation settings through the base node's property accessors, and emits source
 * text for the action's generated methods. GetDefaultValue supplies the initial caption,
 * description and confirmation message, reading the designer settings and the internal name.
 * GenerateActionMainEvent wraps a user section and a call to the user subroutine in
 * Composite/EndComposite, guarded by a confirmation prompt unless Confirm is None.
 * GenerateActionUserSubroutine returns a commented For Each template only when the node sits under
 * a grid and row selection is enabled.
 */
using System;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.Cache;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.ObjectDetails;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef(ControlName = "Action", ControlType = ControlType_Enum.Xml, VisibilityType = ControlVisibilityType_Enum.Public, Id = "{InternalName}_Action", IsDefault = true)]
    [MethodDef(MethodName = "Event", MethodType = MethodType_Enum.Main, VisibilityType = MethodVisibilityType_Enum.Private, Id = "'E_{InternalName}'")]
    [MethodDef(MethodName = "UserSub", MethodType = MethodType_Enum.UserDefinedSubroutine, Id = "'U_{InternalName}'")]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(TypeToSearch = typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(TypeToSearch = typeof(Image))]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced; value is left null for any other property
        /// name.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Settings are read on every call, even when only the ConfirmMessage case uses them.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            value = null;

            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space at each lowercase-to-uppercase boundary of the internal name
                    // taken from the property bag, so "SaveOrderLines" becomes "Save Order Lines".
                    // Runs of capitals are not split: "ExportPDFFile" becomes "Export PDFFile".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "Description":
                    // Unlike Caption, this reads the node's own InternalName rather than the bag's
                    // value.
                    value = InternalName;
                    break;
                case "ConfirmMessage":
                    value = settings.ConfirmMessage;
                    break;
            }

            // A setting that is itself null also yields false here.
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only conditional confirmation gets a hint comment naming the form variable; every
            // other Confirm value leaves the subroutine body null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm form = FormDesignerPart.RootElement as SDForm;
                string variable = form.GetVariableNameFromId("ConfirmationRequired");
                return "//Use the &" + variable + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // Three outcomes: null when the node is not included, an empty string when there is no
            // grid or row selection is off, otherwise a commented template.
            if (!IsIncluded())
                return null;

            if (!IsGridAssociated() || RowSelection == RowSelectionEnum.No)
                return string.Empty;

            StringBuilder subroutine = new StringBuilder();
            subroutine.AppendLine("/*");
            subroutine.AppendLine("// The event must follow the format shown below:");
            subroutine.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
            subroutine.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
            subroutine.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
            // The grid control name is looked up on the grandparent node, which IsGridAssociated
            // has confirmed is a BaseGridNode.
            subroutine.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
            subroutine.AppendLine("\tItemProcedure.Call()");
            subroutine.AppendLine("EndFor");
            subroutine.AppendLine("GlobalProcedure.Call()");
            subroutine.AppendLine("*/");

            return subroutine.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            StringBuilder result = new StringBuilder();
            SDForm form;

            // Not-included nodes produce no event text at all, before any builder content is
            // added.
            if (!IsIncluded())
                return null;

            result.AppendLine("Composite");

            if (Confirm == ConfirmTypeEnum.None)
            {
                // With no confirmation, the event body is just the user section plus the call to
                // the user subroutine.
                AppendActionImplementationUserMethod(result);
            }
            else
            {
                form = FormDesignerPart.RootElement as SDForm;

                // The flag is set to True before the user section and the confirmation subroutine
                // run, so code there can set it to False to skip the prompt.
                result.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
                // The configured message is placed between double quotes exactly as written.
                result.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

                // Emits an empty, marked user section where custom code that decides on
                // confirmation can be placed.
                UserMethodGeneratorHelper confirmationMethod = new UserMethodGeneratorHelper("ConfirmationRequired");
                result.AppendLine(confirmationMethod.GetUserSectionStart());
                result.AppendLine(confirmationMethod.GetUserSectionEnd());

                // Calls the subroutine whose body comes from
                // GenerateUserConfirmationRequiredSubroutine.
                result.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

                result.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
                // The prompt's answer is stored only when confirmation is still required.
                result.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
                result.AppendLine("EndIf");

                // The action runs if confirmation was switched off or the user accepted the
                // prompt. For example, with the flag True and the response False, the whole action
                // is skipped.
                result.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));

                AppendActionImplementationUserMethod(result);

                result.AppendLine("EndIf");
            }

            result.AppendLine("EndComposite");

            return result.ToString();
        }

        /// <summary>
        /// Shared by both branches so the action body and its subroutine call are emitted
        /// identically with or without confirmation.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper userMethod = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(userMethod.GetUserSectionStart());
            sbMethod.AppendLine(userMethod.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // Requires the action's grandparent, not its direct parent, to be a grid node.
            return Parent.Parent != null && Parent.Parent is BaseGridNode;
        }

        /// <summary>
        /// No parameters are generated for any of this node's methods.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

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
