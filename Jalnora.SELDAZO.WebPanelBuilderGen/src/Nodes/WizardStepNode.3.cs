/*
 * Defines a wizard step in a web panel designer. Each step refers to a web panel used as its
 * component, and its title defaults to that panel's description. The step can also carry an
 * availability condition, which drives both the stub code generated for the static IsStepAvailable
 * method and whether CheckCondition is shown. The node answers the designer's default-value and
 * visibility queries only for Title and CheckCondition. Validation rejects a step whose web panel
 * cannot be resolved or does not use the SMOOTH WebUX. IsMinor and StepIcon are read and written
 * through singleton property helpers acting on the node's Attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using LanviRa.Resources;

using Artech.Common.Diagnostics;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.Common.Objects;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WizardStep", false,
        "LanviRa.Resources.Icons, Step_Wizard", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="Title:WebPanel")]
    [MethodDef("IsStepAvailable", MethodType_Enum.Function, MethodVisibilityType_Enum.Static, "'U_IsStepAvailable({InternalName})'", true)]
    public partial class WizardStepNode : BaseDesignerNode, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // Falls back to "Step" when Title is null or empty. This includes the case where
                // the default resolver found no web panel and produced null.
                if (string.IsNullOrEmpty(Title))
                    return "Step";
                return Title;
            }
        }

        /// <summary>
        /// NotNull marks the reference as required. InternalValidateData additionally checks that
        /// it resolves to an existing WebPanel with the right WebUX.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference WebComponent
        {
            get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
            set { SetPropertyValue("WebComponent", value); }
        }

        /// <summary>
        /// When no title is set, its default comes from the "Title" case of GetDefaultValue, which
        /// reads the Description of the referenced web panel.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("WebComponent")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool HasCondition
        {
            get { return GetPropertyValue<bool>("HasCondition"); }
            set { SetPropertyValue("HasCondition", value); }
        }

        /// <summary>
        /// Its visibility is decided by IsVisibleProperty, which shows it only while HasCondition
        /// is true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("HasCondition")]
        public StepCheckConditionEnum CheckCondition
        {
            get { return GetPropertyValue<StepCheckConditionEnum>("CheckCondition"); }
            set { SetPropertyValue("CheckCondition", value); }
        }

        [NodePropertyDefinition]
        public bool IsMinor
        {
            get {return WizardStepIsMinorProperty.Instance.GetValue(this.Attributes); }
            set { WizardStepIsMinorProperty.Instance.SetValue(this.Attributes, value); }
        }

        public KBObjectReference StepIcon
        {
            get { return WizardStepIconProperty.Instance.GetValue(this.Attributes); }
            set { WizardStepIconProperty.Instance.SetValue(this.Attributes, value); }
        }

        #region InternalMethods

        [BaseDesignerNodeMethodImplementer("IsStepAvailable")]
        public string IsStepAvailableCode()
        {
            // With no condition the method returns null, so no stub text is produced for
            // IsStepAvailable.
            if(this.HasCondition)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// Use this method to condition the execution of the step " + this.Title + "."); 
                // Requires the step's grandparent to be a WizardMainNode, because the name of the
                // result variable is looked up there by its id.
                sb.AppendLine("// Return &" + (this.Parent.Parent as WizardMainNode).GetVariableNameFromId("IsWizardStepAvailable") + " set to true if the step is available, false otherwise.");
                sb.AppendLine("// Wizard Main SDT can be used.  ");
                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region Implementing IGetCommand

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The lazy iterator yields exactly one command, a new instance on each enumeration.
            yield return new CommandOpenStep();
        }

        #endregion

        #region Implementing INodeGetDefaultValue

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only "Title" has a default resolver. Any other property name throws, so no other
            // property of this node may declare a default resolver.
            switch (propertyName)
            {
                case "Title":
                    {
                        KBModel model = ResolverHelper.GetModel(properties);
                        WebPanel webPanel = WebComponent.GetKBObject(model) as WebPanel;
                        if (webPanel != null)
                        {
                            // A title typed by the user is not affected. This value is only used
                            // as the default.
                            value = webPanel.Description;
                        }
                        else
                        {
                            value = null;
                        }
                        break;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Reports success even when value is null, so an unresolved web panel yields a null
            // title rather than an error.
            return true;
        }

        #endregion

        #region Implementing INodeIsVisibleProperty

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // CheckCondition is the only property with a visibility resolver. Any other name
                // throws below.
                case "CheckCondition":
                    {
                        return this.HasCondition;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region InternalMethods

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The reference is resolved against the model of the owning designer part. A result
            // that is null or has Id 0 is reported as a missing web panel.
            WebPanel webPanel = this.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel;
            // Must exists
            if (webPanel == null || webPanel.Id == 0)
            {
                output.Add(new OutputError(
                    string.Format(Messages.WizardStepWebPanelDoesNotExists, this.WebComponent.GetName(this.FormDesignerPart.Model)),
                    MessageLevel.Warning,
                    new FormDesignerPosition(this, "WebComponent")
                    ));
                // Both failures are logged at Warning level and attached to the WebComponent
                // property, but still make validation return false.
                return false;
            }
            else
            {
                string wpWebUX = webPanel.GetPropertyValue<string>("WebUX");
                // The comparison is exact and case-sensitive, so any other value, including null,
                // fails.
                if (wpWebUX != "SMOOTH")
                {
                    output.Add(new OutputError(
                        string.Format(Messages.WizardStepOnlySmooth, webPanel.GetFullName()),
                        MessageLevel.Warning,
                        new FormDesignerPosition(this, "WebComponent")
                        ));
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Help with ObjectDesigner

        public override int GetHelpPageId()
        {
            // A fixed help page id used by the object designer for this node type.
            return 21511;
        }
        #endregion

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Returning null supplies no parameter list for generated methods such as
            // IsStepAvailable.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returning false means user-edited parameters are not preserved for generated
            // methods.
            return false;
        }


    }


}
