/*
 * Defines a design-time action node for a panel designer. It exposes caption, image, row-selection
 * and confirmation settings, which are read and written by key through GetPropertyValue and
 * SetPropertyValue, and it supplies defaults for some of them. It also emits generated source text
 * for the node's event and subroutine methods. The event body runs optional confirmation logic and
 * then calls the user subroutine. The subroutine gets a commented For Each template only when the
 * node sits under a grid. Variable and control names are resolved by id through the root form and
 * the parent grid.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", false)]
    [ControlDef("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        /// <summary>
        /// No default is stored here; GetDefaultValue derives the caption from InternalName.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }
        
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }
        
        /// <summary>
        /// This only affects output when the parent is a BaseGridNode. With None, the user
        /// subroutine body is an empty string.
        /// </summary>
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        [Category("Confirm")]
        [NodePropertyDefinition]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The default text comes from the panel designer settings in GetDefaultValue, not from
        /// this attribute.
        /// </summary>
        [Category("Confirm")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// Returns true for every property name. It is virtual, so derived nodes can override it.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Unknown names set value to null
        /// and return false. The panel settings are fetched on every call, even for names that do
        /// not use them.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings panelSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one.
                    // For example, "SaveOrder" becomes "Save Order", while "PDFExport" stays
                    // unchanged because no lowercase letter precedes an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ConfirmMessage":
                    // If the settings hold no message (null), the method returns false for this
                    // property.
                    value = panelSettings.ConfirmMessage;
                    break;
                case "Description":
                    // Uses this node's own InternalName rather than the value in the passed
                    // property bag.
                    value = this.InternalName;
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
            // Only Conditional gets a body, and that body is just a hint comment naming the form
            // variable. Every other confirm type yields null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm form = FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // There are two distinct results: null when the node is not included, and an empty
            // string when it is included but has no grid or no row selection.
            if (!IsIncluded())
            {
                return null;
            }

            bool isGridAssociated = IsGridAssociated();
            if (!isGridAssociated || RowSelection == RowSelectionEnum.None)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("/*");
            builder.AppendLine("// The event must follow the format shown below:");
            builder.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
            builder.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
            builder.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
            // Because of the check above, the parent is a BaseGridNode here. The grid's control
            // name is looked up by the "Grid" id.
            builder.AppendLine(string.Format("For Each Selected Line in {0}", (Parent as BaseGridNode).GetControlNameFromId("Grid")));
            builder.AppendLine("\tItemProcedure.Call()");
            builder.AppendLine("EndFor");
            builder.AppendLine("GlobalProcedure.Call()");
            builder.AppendLine("*/");
            return builder.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (IsIncluded())
            {
                StringBuilder builder = new StringBuilder();
                // The whole event body is wrapped in Composite and EndComposite, in both the
                // confirmation branch and the plain branch.
                builder.AppendLine("Composite");

                // With any confirm type other than None, the code does the following in order: it
                // presets the required flag and the message, emits an editable section, calls the
                // UserConfirmationRequired subroutine, prompts through Interop.Confirm if the flag
                // is still set, and finally runs the action.
                if (Confirm != ConfirmTypeEnum.None)
                {
                    SDForm form = FormDesignerPart.RootElement as SDForm;
                    builder.AppendLine(string.Concat("&", form.GetVariableNameFromId("ConfirmationRequired"), " = True"));
                    // ConfirmMessage is placed between double quotes exactly as stored.
                    builder.AppendLine(string.Concat("&", form.GetVariableNameFromId("ConfirmMessage"), " = \"", ConfirmMessage, "\""));

                    UserMethodGeneratorHelper confirmationUserMethod = new UserMethodGeneratorHelper("ConfirmationRequired");
                    builder.AppendLine(confirmationUserMethod.GetUserSectionStart());
                    builder.AppendLine(confirmationUserMethod.GetUserSectionEnd());

                    builder.AppendLine(string.Concat("Do ", GetEventNameFromId("UserConfirmationRequired")));
                    builder.AppendLine(string.Concat("If ", "&", form.GetVariableNameFromId("ConfirmationRequired")));
                    builder.AppendLine(string.Concat("&", form.GetVariableNameFromId("ConfirmResponse"), " = Interop.Confirm(&", form.GetVariableNameFromId("ConfirmMessage"), ")"));
                    builder.AppendLine("EndIf");
                    // Suppose the user section sets &ConfirmationRequired to False. The condition
                    // is then true and the action runs without a prompt. If the flag stays True
                    // and the prompt returns false, the action is skipped.
                    builder.AppendLine(string.Concat("If not ", "&", form.GetVariableNameFromId("ConfirmationRequired"),
                        " or ", "&", form.GetVariableNameFromId("ConfirmResponse")));
                    AppendActionImplementationUserMethod(builder);
                    builder.AppendLine("EndIf");
                }
                else
                {
                    AppendActionImplementationUserMethod(builder);
                }

                builder.AppendLine("EndComposite");
                return builder.ToString(); 
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shared by both branches of GenerateActionMainEvent. It appends empty start and end
        /// markers for the "ActionImplementation" user section, then a Do call to the event name
        /// registered under the "UserSub" id.
        /// </summary>
        void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper userSubEvent = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(userSubEvent.GetUserSectionStart());
            sbMethod.AppendLine(userSubEvent.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        bool IsGridAssociated()
        {
            return this.Parent != null && this.Parent is BaseGridNode;
        }

        /// <summary>
        /// The generated methods take no extra parameters, and KeepUserParameters below returns
        /// false.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
