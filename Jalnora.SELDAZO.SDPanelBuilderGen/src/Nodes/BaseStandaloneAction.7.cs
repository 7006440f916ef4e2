/*
 * Defines the designer node for a standalone action on a panel: it exposes editable properties
 * kept in the base node's property bag, supplies defaults for some of them, and produces source
 * text for the action's generated methods. The class attributes declare a private user subroutine,
 * a public event and a hidden action control, and each method tagged
 * BaseDesignerNodeMethodImplementer returns the body text for the method id it names.
 * GenerateActionMainEvent builds the event as a Composite block that calls the user subroutine,
 * optionally guarded by a confirmation prompt that first runs the UserConfirmationRequired
 * subroutine. The generators return null when IsIncluded is false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
    [ControlDef("Action", Generator.ControlType_Enum.Action, Generator.ControlVisibilityType_Enum.Never, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        /// <summary>
        /// Stored under the key "Caption"; GetDefaultValue derives its default from the
        /// InternalName entry of the property bag.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Stored under the key "Image", and its settings attribute limits the reference to Image
        /// objects.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Image", value); }
        }

        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference DisabledImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DisabledImage", value); }
        }

        /// <summary>
        /// Affects generation only when the node's grandparent is a BaseGridNode; any value other
        /// than None makes GenerateActionUserSubroutine emit the selected-line template.
        /// </summary>
        [Category("MultiRow")]

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public RowSelectionEnum RowSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("RowSelection", value); }
        }


        /// <summary>
        /// Conditional also adds text to the UserConfirmationRequired subroutine, and any value
        /// other than None wraps the action call in a confirmation prompt.
        /// </summary>
        [Category("Confirm")]

        [NodePropertyDefinition()]
        public ConfirmTypeEnum Confirm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// Written between double quotes into the generated event; its default comes from the
        /// designer settings.
        /// </summary>
        [Category("Confirm")]

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [NodePropertyDefinition()]
        public string ConfirmMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        /// <summary>
        /// Reports every property as visible; subclasses may override to hide some.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced for the named property, with the
        /// value in the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Fetched on every call, although only the ConfirmMessage branch reads it.
            SDPanelDesignerSettings sdSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // "DeleteCustomer" becomes "Delete Customer", while a run of capitals such as
                // "HTMLExport" is left unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "Description")
            {
                value = InternalName;
            }
            else if (propertyName == "ConfirmMessage")
            {
                value = sdSettings.ConfirmMessage;                
            }
            else
            {
                value = null;
            }
            
            // A null message in the settings makes this return false, just as an unknown property
            // name does.
            return value != null;
        }

        /// <summary>
        /// Accepts any value for every property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only Conditional emits text, a comment pointing the user at the form variable; every
            // other type yields null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                SDForm form = FormDesignerPart.RootElement as SDForm;

                return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }

            return null;
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // Three outcomes: null when not included, an empty string when there is no grid or no
            // row selection, and the template otherwise.
            if (IsIncluded())
            {
                if (IsGridAssociated() && (RowSelection != RowSelectionEnum.None))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("/*");
                    sb.AppendLine("// The event must follow the format shown below:");
                    sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                    sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                    sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                    // The grid's control name is looked up on the grandparent, which
                    // IsGridAssociated has just confirmed is a BaseGridNode.
                    sb.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
                    sb.AppendLine("\tItemProcedure.Call()");
                    sb.AppendLine("EndFor");
                    sb.AppendLine("GlobalProcedure.Call()");
                    sb.AppendLine("*/");

                    return sb.ToString();
                }

                return string.Empty;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            StringBuilder sb;

            if (IsIncluded())
            {
                Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodGen;

                sb = new StringBuilder();

                sb.AppendLine("Composite");
                // The flag is set to True before the UserConfirmationRequired subroutine runs, so
                // that subroutine can clear it to skip the prompt.
                if (Confirm != ConfirmTypeEnum.None)
                {
                    SDForm form = FormDesignerPart.RootElement as SDForm;

                    sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
                    // The message text is copied as it stands between the quotes.
                    sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
                    // Emits the start and end markers of a user section named
                    // ConfirmationRequired, with nothing between them.
                    userMethodGen = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("ConfirmationRequired");
                    sb.AppendLine(userMethodGen.GetUserSectionStart());
                    sb.AppendLine(userMethodGen.GetUserSectionEnd());
                    sb.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
                    sb.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
                    // The prompt runs only while the flag is still set after the subroutine call.
                    sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
                    sb.AppendLine("EndIf");
                    // The action runs when no confirmation is needed or the user answered the
                    // prompt positively; otherwise the block does nothing.
                    sb.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
                    AppendActionImplementationUserMethod(sb);
                    sb.AppendLine("EndIf");
                }
                else
                {
                    AppendActionImplementationUserMethod(sb);
                }
                sb.AppendLine("EndComposite");

                return sb.ToString();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            // Used by both branches of GenerateActionMainEvent: an empty ActionImplementation user
            // section followed by a Do of the UserSub method's event name.
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodGen = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(userMethodGen.GetUserSectionStart());
            sbMethod.AppendLine(userMethodGen.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsGridAssociated()
        {
            // Looks at the grandparent, not the direct parent; Parent itself must be set, since it
            // is read without a check.
            return (Parent.Parent == null) ? false : Parent.Parent is BaseGridNode;
        }

        /// <summary>
        /// Returns null for every method definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20915;
        }
    }
}
