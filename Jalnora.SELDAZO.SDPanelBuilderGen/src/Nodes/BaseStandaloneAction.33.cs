/*
 * Defines an abstract designer node for a standalone action: it keeps caption, images, row
 * selection and confirmation settings as node properties, and generates source text for the
 * methods that the class attributes declare. Every property reads and writes through
 * GetPropertyValue and SetPropertyValue, and GetDefaultValue fills in defaults for Caption,
 * Description and ConfirmMessage. The generator methods are bound by name to the UserSub, Event
 * and UserConfirmationRequired methods. GenerateActionMainEvent builds the public event, which
 * runs the user subroutine inside a Composite block and, unless Confirm is Never, first shows a
 * confirmation prompt. The UserSub and Event generators return null when the node is not included,
 * so the events and properties the generated code uses stay consistent with the current Confirm
 * and RowSelection values.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Windows.Forms;
using System.Text;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Master, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Generated, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
        /// <summary>
        /// GetDefaultValue supplies the default for this property by splitting the bag's
        /// InternalName at each lowercase-to-uppercase boundary.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettingsAttribute(typeof(Image))]
        public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image");  }
			set { SetPropertyValue("Image", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettingsAttribute(typeof(Image))]
        public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage");  }
			set { SetPropertyValue("DisabledImage", value); }
		}

        /// <summary>
        /// This only affects generation when it is Multiple and the node's grandparent is a
        /// BaseGridNode; in that case the user subroutine gets a For Each Selected Line template.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Never leaves the prompt out of the event entirely; Conditional also makes the
        /// UserConfirmationRequired subroutine receive a hint comment.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The value is pasted verbatim between double quotes into the generated event code.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// Every property is reported visible here; subclasses can override to hide some.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// The settings are fetched before the switch, so a FormDesignerPart is needed even for
        /// names the switch does not handle.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            value = null;

            switch (propertyName)
            {
                case "Caption":
                    // For example, "SaveOrder" becomes "Save Order", while "saveHTMLFile" becomes
                    // "save HTMLFile", because only lowercase-then-uppercase pairs are split.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "Description":
                    // This uses this node's own InternalName, not the one in the passed property
                    // bag.
                    value = this.InternalName;
                    return true;
                case "ConfirmMessage":
                    value = settings.ConfirmMessage;
                    return true;
            }

            // This is reached only for unhandled names, where value is still null, so it returns
            // false.
            return value != null;
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional produces a hint; every other Confirm value returns null.
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                // The variable name is resolved through the root form, so the hint names the same
                // variable that the generated event tests.
                var parentForm = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + parentForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // A node that is not included yields null, while an included node with no applicable
            // template yields an empty string; callers can tell these apart.
            if (this.IsIncluded())
            {
                bool isGridAssoc = this.IsGridAssociated();

                if (RowSelection == RowSelectionEnum.Multiple && isGridAssoc)
                {
                    StringBuilder caseDefinition = new StringBuilder();
                    caseDefinition.AppendLine("/*");
                    caseDefinition.AppendLine("// The event must follow the format shown below:");
                    caseDefinition.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    caseDefinition.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    caseDefinition.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    // The grandparent is the node that IsGridAssociated checked, and its "Grid"
                    // control name is inserted into the loop.
                    caseDefinition.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
                    caseDefinition.AppendLine("	ItemProcedure.Call()");
                    caseDefinition.AppendLine("EndFor");
                    caseDefinition.AppendLine("GlobalProcedure.Call()");
                    // The whole template is wrapped in a block comment, so the generated
                    // subroutine contains no executable statements.
                    caseDefinition.AppendLine("*/");
                    return caseDefinition.ToString();
                }
                return string.Empty;

            }
            else
            {
                return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (this.IsIncluded())
            {
                StringBuilder sbMethod = new StringBuilder();

                //Begin Composite
                sbMethod.AppendLine("Composite");

                // The generated order matters: set the flag to True and store the message, run the
                // user section and the UserConfirmationRequired subroutine (which may clear the
                // flag), prompt only if the flag is still set, then run the implementation only if
                // confirmation was not required or the user accepted.
                if(this.Confirm != ConfirmTypeEnum.Never)
                {
                    SDForm parentForm = this.FormDesignerPart.RootElement as SDForm;
                    sbMethod.AppendLine("&" + parentForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    sbMethod.AppendLine("&" + parentForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"" );
                    UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
                    sbMethod.AppendLine(confirmationHelper.GetUserSectionStart());
                    sbMethod.AppendLine(confirmationHelper.GetUserSectionEnd());
                    //Call the user method
                    sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
                    //if
                    sbMethod.AppendLine("If &" + parentForm.GetVariableNameFromId("ConfirmationRequired"));
                    // The result of Interop.Confirm is stored in ConfirmResponse, which the If
                    // emitted next reads.
                    sbMethod.AppendLine("&" + parentForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + parentForm.GetVariableNameFromId("ConfirmMessage") + ")");
                    //End If
                    sbMethod.AppendLine("EndIf");

                    //Verifies if user confirmed
                    sbMethod.AppendLine("If not &" + parentForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + parentForm.GetVariableNameFromId("ConfirmResponse"));
                    // The implementation is emitted inside the confirmation If, so it runs only
                    // when no confirmation is needed or the user confirmed.
                    this.AppendActionImplementationUserMethod(sbMethod);
                    sbMethod.AppendLine("EndIf");
                }
                else
                {
                    this.AppendActionImplementationUserMethod(sbMethod);
                }

                //End Composite
                sbMethod.AppendLine("EndComposite");

                // With Confirm set to Never, the output is "Composite", the ActionImplementation
                // user section start and end lines, "Do" plus the UserSub event name, and
                // "EndComposite".
                return sbMethod.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This is shared by both confirm branches: it emits an editable ActionImplementation user
        /// section and then the call to the user subroutine, so user code always runs before that
        /// subroutine.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            //Call standalone action
            UserMethodGeneratorHelper implementationHelper = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(implementationHelper.GetUserSectionStart());
            sbMethod.AppendLine(implementationHelper.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        /// <summary>
        /// The check uses the grandparent, the same node whose Grid control name the UserSub
        /// template inserts.
        /// </summary>
        private bool IsGridAssociated()
        {
            return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
        }

        #region IMethodsGenerator Members

        /// <summary>
        /// Returning null means no parameters are generated for any declared method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}



        /// <summary>
        /// Returning false for every method means user-edited parameters are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion
        #region HelpPageId

        /// <summary>
        /// This constant applies to every subclass that does not override it again.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20915;
        }

        #endregion

    }
}
