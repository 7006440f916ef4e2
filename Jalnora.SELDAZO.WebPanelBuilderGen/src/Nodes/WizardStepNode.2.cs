/*
 * Defines the designer node for one wizard step, which points at a web panel shown as that step.
 * Most properties are stored by key through GetPropertyValue and SetPropertyValue. IsMinor and
 * StepIcon instead go through shared property definition instances over Attributes. The property
 * framework calls GetDefaultValue to fill Title from the panel's description, and calls
 * IsVisibleProperty to show CheckCondition only while HasCondition is set. Validation requires the
 * panel to exist and use the "SMOOTH" WebUX.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WizardStep", false, "Step", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title:WebPanel")]
    [MethodDef("IsStepAvailable", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'U_IsStepAvailable({InternalName})'", true)]
    public partial class WizardStepNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator
    {
        /// <summary>
        /// When Title is null or empty, the caption falls back to the literal "Step", so a new step
        /// with no title shows "Step".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    return Title;
                }
                return "Step";
            }
        }

        /// <summary>
        /// NotNull marks the reference as required. InternalValidateData also checks that it
        /// resolves to a saved WebPanel.
        /// </summary>
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference WebComponent
        {
            get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
            set { SetPropertyValue("WebComponent", value); }
        }

        /// <summary>
        /// The resolver attribute ties the default to WebComponent, and GetDefaultValue computes it
        /// from the panel's Description.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("WebComponent")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool HasCondition
        {
            get { return GetPropertyValue<bool>("HasCondition"); }
            set { SetPropertyValue("HasCondition", value); }
        }
        /// <summary>
        /// Whether this property is visible is decided by IsVisibleProperty, which returns
        /// HasCondition.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("HasCondition")]
        public StepCheckConditionEnum CheckCondition
        {
            get { return GetPropertyValue<StepCheckConditionEnum>("CheckCondition"); }
            set { SetPropertyValue("CheckCondition", value); }
        }

        /// <summary>
        /// Read and written through the WizardStepIsMinorProperty singleton over Attributes, not
        /// through the keyed property store.
        /// </summary>
        [NodePropertyDefinition]
        public bool IsMinor
        {
            get { return WizardStepIsMinorProperty.Instance.GetValue(Attributes); }
            set { WizardStepIsMinorProperty.Instance.SetValue(Attributes, value); }
        }

        public KBObjectReference StepIcon
        {
            get { return WizardStepIconProperty.Instance.GetValue(Attributes); }
            set { WizardStepIconProperty.Instance.SetValue(Attributes, value); }
        }


        /// <summary>
        /// Produces starter comment text for the IsStepAvailable event only when HasCondition is
        /// true, and null otherwise. The variable name comes from the parent, cast to
        /// WizardMainNode, looked up by the id "IsWizardStepAvailable".
        /// </summary>
        [BaseDesignerNodeMethodImplementer("IsStepAvailable")]
        public string IsStepAvailableCode()
        {
            if (HasCondition)
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine("// Use this method to condition the execution of the step " + Title + ".");
                result.AppendLine("// Return &" + ((Parent as WizardMainNode).GetVariableNameFromId("IsWizardStepAvailable")) + " set to true if the step is available, false otherwise.");
                result.AppendLine("// Wizard Main SDT can be used.  ");
                return result.ToString();
            }
            return null;
        }

        /// <summary>
        /// Only "Title" has a default. It becomes the referenced panel's Description, or null when
        /// the reference does not resolve to a WebPanel, and true is returned either way. Any other
        /// name throws, naming the property and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                WebPanel webPanel = WebComponent.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
                if (webPanel != null)
                {
                    value = webPanel.Description;
                }
                else
                {
                    value = null;
                }
                return true;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        /// <summary>
        /// Only "CheckCondition" has a visibility rule; any other property name throws with the
        /// name and Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "CheckCondition")
            {
                return HasCondition;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        /// <summary>
        /// The checks run in order and stop at the first failure. First, the reference must resolve
        /// to a WebPanel with a nonzero Id. Second, that panel's WebUX must equal "SMOOTH". Each
        /// failure adds an error positioned on the WebComponent property and returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            WebPanel wpWebPanel = WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel;

            if (wpWebPanel == null || wpWebPanel.Id == 0)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.WizardStepWebPanelDoesNotExists, WebComponent.GetName(FormDesignerPart.Model)), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WebComponent") }));
                return false;
            }

            if (wpWebPanel.GetPropertyValue<string>("WebUX") != "SMOOTH")
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.WizardStepOnlySmooth, wpWebPanel.GetFullName()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WebComponent") }));
                return false;
            }
            return true;
        }
        public override int GetHelpPageId()
        {
            return 21511;
        }
        #region IMethodsGenerator Members

        /// <summary>
        /// No parameters are generated for the IsStepAvailable method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means any parameters the user edited are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion
    }
}
