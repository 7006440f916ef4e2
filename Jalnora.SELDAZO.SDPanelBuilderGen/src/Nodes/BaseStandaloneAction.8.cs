/*
 * Models a standalone action in the panel designer: it holds the action's editable properties
 * (caption, images, row selection and confirmation settings) and produces the text of the action's
 * generated event and subroutines. GetDefaultValue fills in a caption and description from the
 * internal name and a confirmation message from the designer settings. GenerateActionMainEvent
 * builds the event body inside a Composite block and, unless Confirm is Never, places a
 * confirmation check before the call to the user subroutine. The variable names in that check come
 * from the root SDForm, and the BaseDesignerNodeMethodImplementer attributes tie each generator to
 * a method id declared on the class.
 */
using System;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Wrappers;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParser;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Resources;
using System.Text.RegularExpressions;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Action", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ON, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ALL, "'E_{InternalName}'", false)]
    [MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.ON_DERIVED, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption { get { return GetPropertyValue<string>("Caption"); } set { this.SetPropertyValue("Caption", value); } }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { this.SetPropertyValue("Image", value); } }
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DisabledImage { get { return GetPropertyValue<KBObjectReference>("DisabledImage"); } set { this.SetPropertyValue("DisabledImage", value); } }
        /// <summary>
        /// Only read by GenerateActionUserSubroutine, and only when the action's grandparent node
        /// is a grid.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("MultiRow")]
        public RowSelectionEnum RowSelection { get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { this.SetPropertyValue("RowSelection", value); } }

        /// <summary>
        /// Never drops the confirmation block from the event; Conditional also gets a hint comment
        /// in UserConfirmationRequired; any other value emits the block with no hint.
        /// </summary>
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Confirm")]
        public ConfirmTypeEnum Confirm { get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { this.SetPropertyValue("Confirm", value); } }
        /// <summary>
        /// The text is placed between double quotes in the generated assignment to the confirm
        /// message variable.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [System.ComponentModel.Category("Confirm")]
        public string ConfirmMessage { get { return GetPropertyValue<string>("ConfirmMessage"); } set { this.SetPropertyValue("ConfirmMessage", value); } }

        /// <summary>
        /// Every property is reported visible, whatever its name or the bag's contents.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool result = true;

            return result;
        }

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            value = null;
            // Description takes this node's own InternalName, while Caption below reads
            // InternalName from the supplied property bag.
            if ("Description" == propertyName)
            {
                value = InternalName;
            }
            else if ("Caption" == propertyName)
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one:
                // "SaveOrder" becomes "Save Order", while "URLLink" has no such pair and stays
                // unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if ("ConfirmMessage" == propertyName)
            {
                SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                value = settings.ConfirmMessage;
            }
            // True only when a value was produced, so unknown property names, and a null message
            // from the settings, report no default.
            return value != null;
		}

        /// <summary>
        /// Accepts every value for every property.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            bool result = true;

            return result;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only the Conditional type gets a body; any other value returns null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm root = this.FormDesignerPart.RootElement as SDForm;
                // The emitted line is a comment in the generated code that tells the user which
                // variable controls the prompt.
                return string.Format("//Use the &{0} variable to determine if confirmation should be required.", root.GetVariableNameFromId("ConfirmationRequired"));
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            if (IsIncluded())
            {
                // Grid association is judged by the grandparent node, so the template appears only
                // for actions nested one level below a grid.
                if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
                {
                    StringBuilder sbMethod = new StringBuilder();

                    // The whole template is emitted inside a block comment, so it has no effect
                    // until the user rewrites it.
                    sbMethod.AppendLine("/*");
                    sbMethod.AppendLine("// The event must follow the format shown below:");
                    sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    // The grid's control name is resolved on the grandparent, the same node
                    // IsGridAssociated tested.
                    sbMethod.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
                    sbMethod.AppendLine("\tItemProcedure.Call()");
                    sbMethod.AppendLine("EndFor");
                    sbMethod.AppendLine("GlobalProcedure.Call()");
                    sbMethod.AppendLine("*/");

                    return sbMethod.ToString();
                }
                // An included action with no grid binding or no row selection gets an empty body,
                // while an excluded one returns null.
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (IsIncluded())
            {
                StringBuilder sbMethod = new StringBuilder();

                // Both branches end in the same call to the user subroutine, so the Composite
                // wrapper is closed after either path.
                sbMethod.AppendLine("Composite");
                if (Confirm != ConfirmTypeEnum.Never)
                {
                    SDForm root = this.FormDesignerPart.RootElement as SDForm;
                    UserMethodGeneratorHelper userMethodConfirmRequired;

                    // The flag is set True before the user section and the
                    // UserConfirmationRequired call, so code placed there can clear it to skip the
                    // prompt.
                    sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
                    userMethodConfirmRequired = new UserMethodGeneratorHelper("ConfirmationRequired");
                    sbMethod.AppendLine(userMethodConfirmRequired.GetUserSectionStart());
                    sbMethod.AppendLine(userMethodConfirmRequired.GetUserSectionEnd());
                    // Runs after the user section, so the subroutine sees any change the user made
                    // to the flag or the message.
                    sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
                    sbMethod.AppendLine("If &" + root.GetVariableNameFromId("ConfirmationRequired"));
                    // The prompt runs only while the flag is still True, storing the answer in the
                    // response variable.
                    sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + root.GetVariableNameFromId("ConfirmMessage") + ")");
                    sbMethod.AppendLine("EndIf");
                    // The action runs when no confirmation is required or when the user confirmed;
                    // if the flag is True and the answer is negative, the action is skipped.
                    sbMethod.AppendLine("If not &" + root.GetVariableNameFromId("ConfirmationRequired") + " or &" + root.GetVariableNameFromId("ConfirmResponse"));
                    AppendActionImplementationUserMethod(sbMethod);
                    sbMethod.AppendLine("EndIf");
                }
                else
                {
                    AppendActionImplementationUserMethod(sbMethod);
                }
                sbMethod.AppendLine("EndComposite");
                return sbMethod.ToString();
            }
            return null;
        }

        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            // Emits an empty user section named ActionImplementation and then calls the UserSub
            // method, so user code in the section runs before the subroutine.
            UserMethodGeneratorHelper userMethodActionImplementation = new UserMethodGeneratorHelper("ActionImplementation");

            sbMethod.AppendLine(userMethodActionImplementation.GetUserSectionStart());
            sbMethod.AppendLine(userMethodActionImplementation.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        private bool IsGridAssociated()
        {
            // Parent is dereferenced without a check, so this node must have a parent before it is
            // called.
            return Parent.Parent != null && Parent.Parent is BaseGridNode;
        }

        /// <summary>
        /// No method of this node gets generated parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method.
        /// </summary>
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            bool result = false;

            return result;
        }

        public override int GetHelpPageId()
        {
            return 20915;
        }

    }
}
