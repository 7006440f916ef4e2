/*
 * Represents one step of a wizard in the web panel designer. Each step points at a WebPanel
 * through WebComponent, and its other settings live in the node's property storage. The panel's
 * Description supplies the default Title, and CheckCondition is shown only while HasCondition is
 * on. When HasCondition is set, the step produces starter code for the IsStepAvailable event.
 * Validation rejects a step whose panel cannot be resolved, or whose WebUX property is not
 * "SMOOTH".
 */
using System.ComponentModel;
using System.IO;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Text;

using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The method name given here must match EventsInternalId.IsStepAvailable, which ties it to the
    /// implementer IsStepAvailableCode.
    /// </summary>
    [MethodDef("IsStepAvailable", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalInvocation, "'U_IsStepAvailable({InternalName})'", true)]
    [NodeDefinition("WizardStep", false, "Step", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title:WebPanel")]
    public class WizardStepNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator
    {
        public WizardStepNode(BaseDesignerNode parent, FormDesignerPart part)
            : base(parent, part)
        { }

        /// <summary>
        /// Keeps the event id in one place so the MethodDef attribute and the implementer attribute
        /// refer to the same string.
        /// </summary>
        internal static class EventsInternalId
        {
            public const string IsStepAvailable = "IsStepAvailable";
        }

        #region Properties

        public override string InternalCaption
        {
            get
            {
                // An empty or null Title falls back to the fixed caption "Step", so the node never
                // shows a blank caption.
                if (!String.IsNullOrEmpty(Title))
                {
                    return Title;
                }
                return "Step";
            }
        }

        /// <summary>
        /// Marked NotNull; InternalValidateData dereferences this reference without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference WebComponent
        {
            get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
            set { SetPropertyValue("WebComponent", value); }
        }

        #region Title

        /// <summary>
        /// The default value comes from GetDefaultValue, which reads the referenced panel's
        /// Description.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("WebComponent")]
        public String Title
        {
            get
            { return GetPropertyValue<String>("Title"); }
            set
            { SetPropertyValue("Title", value); }
        }

        #endregion

        #region HasCondition

        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public Boolean HasCondition
        {
            get { return GetPropertyValue<Boolean>("HasCondition"); }
            set
            {
                SetPropertyValue("HasCondition", value);
            }
        }

        #endregion

        #region CheckCondition

        public enum StepCheckConditionEnum
        {
            BeforeEnteringStep,
            Always,
        }

        /// <summary>
        /// Visibility is decided in IsVisibleProperty, which mirrors HasCondition.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(StepCheckConditionEnum.BeforeEnteringStep)]
        [BaseDesignerNodeVisibleResolver("HasCondition")]
        public StepCheckConditionEnum CheckCondition
        {
            get { return GetPropertyValue<StepCheckConditionEnum>("CheckCondition"); }
            set
            {
                SetPropertyValue("CheckCondition", value);
            }
        }

        #endregion

        #region IsMinor

        [NodePropertyDefinition()]
        public Boolean IsMinor
        {
            // Unlike the properties above, IsMinor is read and written through the
            // WizardStepIsMinorProperty singleton on Attributes, not by a property name string.
            get { return WizardStepIsMinorProperty.Instance.GetValue(Attributes); }
            set
            {
                WizardStepIsMinorProperty.Instance.SetValue(Attributes, value);
            }
        }

        #endregion

        #region StepIcon

        /// <summary>
        /// Stored through WizardStepIconProperty on Attributes, the same way as IsMinor.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(WizardStepIconProperty))]
        public KBObjectReference StepIcon
        {
            get { return WizardStepIconProperty.Instance.GetValue(Attributes); }
            set
            {
                WizardStepIconProperty.Instance.SetValue(Attributes, value);
            }
        }

        #endregion

        #endregion

        #region Methods

        #region IsStepAvailable

        [BaseDesignerNodeMethodImplementer(EventsInternalId.IsStepAvailable)]
        public String IsStepAvailableCode()
        {
            // Without a condition the method returns null, so no starter code is produced. For
            // Title "Payment", the first line reads "// Use this method to condition the execution
            // of the step Payment.".
            if (HasCondition)
            {
                StringBuilder code = new StringBuilder();

                code.AppendLine("// Use this method to condition the execution of the step " + Title + ".");
                // Expects the grandparent node, the parent of the steps container, to be a
                // WizardMainNode. If it is not, the as-cast yields null and this line throws.
                code.AppendLine("// Return &" + (Parent.Parent as WizardMainNode).GetVariableNameFromId("IsWizardStepAvailable") + " set to true if the step is available, false otherwise.");
                code.AppendLine("// Wizard Main SDT can be used.  ");

                return code.ToString();
            }
            return null;
        }

        #endregion

        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                // The null-conditional call turns an unset reference into null rather than an
                // exception. The model is taken from the supplied property bag, not from
                // FormDesignerPart.
                WebPanel webPanelObject = this.WebComponent?.GetKBObject(properties.GetModel()) as WebPanel;

                // If the reference is not set yet (a new step is added before it gets its panel) or
                // does not resolve to a WebPanel, the default is null but true is still returned,
                // marking the default as resolved.
                if (webPanelObject != null)
                    value = webPanelObject.Description;
                else
                    value = null;

                return true;
            }

            // Title is the only property with a default resolver here. Asking for any other name
            // is treated as a designer error and throws.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "CheckCondition")
            {
                return HasCondition;
            }

            // CheckCondition is the only property whose visibility is resolved here. Any other
            // name throws.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region Validation

        protected override bool InternalValidateData(OutputMessages output)
        {
            // A missing object, or one that is not a WebPanel, yields null. An Id of 0 is also
            // treated as not existing.
            WebPanel wizardStep = this.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel;
            if (wizardStep == null || wizardStep.Id == 0)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.WizardStepWebPanelDoesNotExists, this.WebComponent.GetName(this.FormDesignerPart.Model)), MessageLevel.Error, new FormDesignerPosition(this, "WebComponent")));
                return false;
            }
            // Checked only after the panel is known to exist. Each failure adds a single error at
            // the WebComponent position and stops further checks.
            if (wizardStep.GetPropertyValue<string>("WebUX") != "SMOOTH")
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.WizardStepOnlySmooth, wizardStep.GetFullName()), MessageLevel.Error, new FormDesignerPosition(this, "WebComponent")));
                return false;
            }
            return true;
        }

        #endregion

        #region BaseDesignerNode overrides

        public override int GetHelpPageId()
        {
            return 21511;
        }

        #endregion


        #region IMethodsGenerator Members

        /// <summary>
        /// Returns no parameters for the generated method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means parameters the user has edited are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion
    }
}
