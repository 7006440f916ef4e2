/*
 * Defines an abstract action node for a panel designer. Its properties are read and written by
 * name through GetPropertyValue and SetPropertyValue, and its generator methods return source text
 * for the action's event, its user subroutine and its confirmation subroutine.
 * GenerateActionMainEvent wraps the call to the user subroutine in a Composite block. When Confirm
 * is not None, it first sets confirmation variables on the root SDForm, runs the confirmation
 * method, and calls the user subroutine only if no confirmation is needed or the user accepted.
 * GetDefaultValue supplies defaults for Caption, Description and ConfirmMessage.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Dialogs;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Core.Controls;
using Jalnora.Core.Behaviors;
using Jalnora.Core.Helpers;
using Jalnora.Common.Framework;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.ObjectParser;
using Jalnora.Common.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Editing;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Filters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UI.UIConfigurableListNode.InsertToForm;
using Jalnora.Common.Controls;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Action", ControlType_Enum.ActionIconText, ControlVisibilityType_Enum.All, "{InternalName}_Action", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
    {
        /// <summary>
        /// Stored under the key "Caption", the same name GetDefaultValue matches when it builds a
        /// default from the internal name.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// The settings attribute limits the reference to Image objects, and DisabledImage below
        /// uses the same settings.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DisabledImage
        {
            get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
            set { SetPropertyValue("DisabledImage", value); }
        }

        /// <summary>
        /// Any value other than the enum default makes GenerateActionUserSubroutine return the For
        /// Each Selected Line template, but only when the node's grandparent is a grid.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// None makes GenerateActionMainEvent call the user subroutine directly. Conditional also
        /// makes GenerateUserConfirmationRequiredSubroutine return a hint comment.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// Written verbatim between double quotes into the generated event. Its default comes from
        /// the panel designer settings through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [Category("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        #region IMethodsGenerator Members
        /// <summary>
        /// Returns a hint comment only for Conditional confirmation and null for every other
        /// Confirm value.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // Variable names are looked up on the root SDForm, so the hint uses the form's own
                // name for the ConfirmationRequired variable.
                SDForm form = this.FormDesignerPart.RootElement as SDForm;
                return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
            }

            return null;
        }

        /// <summary>
        /// Has three outcomes: null when the node is not included, an empty string when it is not
        /// under a grid or RowSelection is the default, and otherwise a template enclosed in a
        /// block comment.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            if (!this.IsIncluded())
                return null;
            #region WarningAboutGridForEach
            // The grid check looks at the grandparent node (Parent.Parent), not at the direct
            // parent.
            if (!this.IsGridAssociated())
                return string.Empty;
            if (this.RowSelection != default(RowSelectionEnum))
            {
                StringBuilder methodWarning = new StringBuilder();
                methodWarning.AppendLine("/*");
                methodWarning.AppendLine("// The event must follow the format shown below:");
                methodWarning.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                methodWarning.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                methodWarning.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                // For example, if the grid's control id resolves to Grid1, this line reads For
                // Each Selected Line in Grid1.
                methodWarning.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
                methodWarning.AppendLine("\tItemProcedure.Call()");
                methodWarning.AppendLine("EndFor");
                methodWarning.AppendLine("GlobalProcedure.Call()");
                methodWarning.AppendLine("*/");
                return methodWarning.ToString();
            }
            #endregion
            return string.Empty;
        }


        /// <summary>
        /// With Confirm set to None the output is Composite, the ActionImplementation user section
        /// markers, Do followed by the UserSub method name, and EndComposite.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            if (!this.IsIncluded())
                return null;

            StringBuilder method = new StringBuilder();

            method.AppendLine("Composite");

            if (this.Confirm == ConfirmTypeEnum.None)
            {
                AppendActionImplementationUserMethod(method);
            }
            else
            {
                SDForm form = this.FormDesignerPart.RootElement as SDForm;
                // ConfirmationRequired is set to True before the user section and the confirmation
                // method run, so code placed there can turn confirmation off.
                method.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
                method.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

                UserMethodGeneratorHelper uficHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
                method.AppendLine(uficHelper.GetUserSectionStart());
                method.AppendLine(uficHelper.GetUserSectionEnd());

                // Runs the UserConfirmationRequired method, whose generated body holds only a
                // hint, and only when Confirm is Conditional.
                method.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

                method.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
                method.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
                method.AppendLine("EndIf");

                // The action runs when confirmation was not required or the Interop.Confirm
                // response was true. The braces below form only a C# block and add nothing to the
                // output.
                method.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
                {
                    AppendActionImplementationUserMethod(method);
                }
                method.AppendLine("EndIf");
            }

            method.AppendLine("EndComposite");
            return method.ToString();
        }

        /// <summary>
        /// Appends the ActionImplementation user section markers and then the call to the UserSub
        /// method. Both branches of GenerateActionMainEvent use it, so the action body is the same
        /// with and without confirmation.
        /// </summary>
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            UserMethodGeneratorHelper uficHelper = new UserMethodGeneratorHelper("ActionImplementation");
            sbMethod.AppendLine(uficHelper.GetUserSectionStart());
            sbMethod.AppendLine(uficHelper.GetUserSectionEnd());
            sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
        }

        #endregion

        #region Helper methods
        private bool IsGridAssociated()
        {
            // Parent itself is dereferenced without a check, so every action node needs a parent
            // here.
            return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode; 
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Returns null for every method definition, so no parameter text is supplied for any
        /// generated method.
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

        public override int GetHelpPageId()
        {
            return 20915;
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property is reported visible. The method is virtual so derived nodes can hide
        /// some.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region INodeGetDefaultValue
        /// <summary>
        /// Returns true only when a non-null default was produced. The designer settings are
        /// fetched on every call, even for Caption or Description.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDPanelDesignerSettings sdPanelSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if (propertyName == "Caption")
            {
                // Inserts a space between each lowercase letter and a following uppercase letter.
                // For example, "DeleteSelectedRows" becomes "Delete Selected Rows", while
                // "MyPDFExport" becomes "My PDFExport" because adjacent capitals stay together.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "Description")
            {
                // Description uses this node's InternalName, whereas Caption reads InternalName
                // from the passed property bag.
                value = this.InternalName;
            }
            else if (propertyName == "ConfirmMessage")
            {
                // A null setting leaves value null, so the method returns false for
                // ConfirmMessage.
                value = sdPanelSettings.ConfirmMessage; ;
            }
            else
            {
                value = null;
            }

            return value != null;
        }
        #endregion

        #region INodeValidProperty Members

        /// <summary>
        /// Every value is accepted for every property unless a derived node overrides this.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

        #endregion
    }
}
