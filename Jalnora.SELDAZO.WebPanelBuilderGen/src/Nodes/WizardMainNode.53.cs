using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using SELDAZO.Packages;
using SELDAZOCommonProperties = SELDAZO.Packages.SELDAZOCommonProperties;
using Jalnora.Architecture.Common.Objects.Properties;
using System.ComponentModel;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework;
using Jalnora.GXplorer.Common.Objects;
using Jalnora.Common.Location;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Core.Events;
using LanviRa.Utils.Progress;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Controls;
using SELDAZO.Packages.Editors.UI;
using Jalnora.GXplorer.Common;
using Jalnora.GXplorer.Common.Objects.Factories;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataProviders;
using Jalnora.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The MethodDef, ControlDef and VariableDef attributes declare the ids that the methods below
    // resolve through GetEventNameFromId, GetControlNameFromId and GetVariableNameFromId. Each
    // name pattern carries {InternalName}, which keys the generated name to this node instance.
    // Methods marked with BaseDesignerNodeMethodImplementer supply the body for the id they name.
    [MethodDef("GlobalWizardNext", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]

    [MethodDef("Cancel", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.OriginalEvent, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        public override string InternalCaption => "Wizard";

        #region Properties
        // An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty, and
        // it makes GetDefaultValue pick the without-title section class.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Shown only under the responsive design generator and only when Title is not empty. Its
        // default is the WizardIcon value from the designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [System.ComponentModel.Description("Icon")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Visible only when the responsive generator is used, Title is set and Collapsible is
        // true, matching the "Title:Collapsible" resolver dependency.
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // When this is empty, UpdateDescription removes the layout's Description textblock from
        // the generated form instead of leaving an empty caption.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Required. InternalValidateData fails while it is null, and GetVariables types the
        // WizardSDT variable on the object it references.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Supplies both the wizard layout XML used by GetAbstractWebForm and the events source
        // read by GetDynamicMethods and GetMethod. Its default is the WizardMainLayoutObject
        // setting.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // The web panel placed in the step component after the last step is finished. It is also
        // listed by GetWizardRelatedPanels. It is used only when the reference resolves in the
        // model.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // When true and AfterCompletePanel resolves to a web panel,
        // GenerateInitializeStepsControlSub appends one more entry to the steps list, so the
        // completion page appears as its own step.
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Shown only when AfterCompletePanelAsNewStep is on. Its default is the Description of the
        // referenced after-complete web panel.
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [NodePropertyDefinition]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Read through GetClassType rather than GetPropertyValue. Its default depends on whether
        // Title is set, and GetComponentThemeClass returns it as a string.
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }
        #endregion Properties

        // Any property name not handled below throws WebPanelDesignerException, so a new property
        // that relies on this resolver needs its own branch here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // A reference that is set but no longer resolves in the model counts as absent, which
            // hides both after-complete properties.
            bool hasAfterCompletePanel = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;

            if (propertyName == "AfterCompletePanelAsNewStep")
                return hasAfterCompletePanel;
            else if (propertyName == "AfterCompletePanelTitle")
                return hasAfterCompletePanel && AfterCompletePanelAsNewStep;
            else if (propertyName == "SectionClass")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
            else if (propertyName == "IconImage" || propertyName == "Collapsible")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign && !string.IsNullOrEmpty(Title);
            else if (propertyName == "StartCollapsed")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign && !string.IsNullOrEmpty(Title) && Collapsible;

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Returns true with the default in value for the four handled names. Any other name
        // throws, so there is no path that returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "SectionClass")
            {
                // For example, a Title of "Customer" selects
                // AttributesSectionWithTitleDefaultClass, and an empty or null Title selects
                // AttributesSectionWithoutTitleDefaultClass. The choice is made each time the
                // default is requested.
                if (!string.IsNullOrEmpty(Title))
                    value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                else
                    value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                
                return true;
            }
            else if (propertyName == "IconImage")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                return true;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // Resolves the panel against the model taken from the property bag rather than
                // FormDesignerPart. The default is null when no panel is set, the reference
                // doesn't resolve, or the object is not a WebPanel.
                var wizardLayout = AfterCompletePanel?.GetKBObject(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as WebPanel;
                value = wizardLayout == null ? null : wizardLayout.Description;
                return true;
            }
            else if (propertyName == "ResponsiveLayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                return true;
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Checks run in a fixed order. A missing layout reference, an unresolved layout, a missing
        // SDT or a form without smooth UX adds an error and returns false at once, so later checks
        // are skipped. Layout-kind problems are only warnings, and validation continues after
        // them.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            KBObjectReference layoutObject = ResponsiveLayoutObject;

            if (layoutObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // A reference that is set but points to an object that can't be found gives the same
            // not-found error as an empty reference.
            KBObject wizardLayoutKBObject = layoutObject.GetKBObject(FormDesignerPart.Model);

            if (wizardLayoutKBObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // At most one of these two warnings is added. An object not flagged as a layout gets
            // the "not basic layout" warning, and the layout type is checked only for objects that
            // are flagged as layouts.
            if (!wizardLayoutKBObject.GetPropertyValue<bool>(SELDAZOCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, wizardLayoutKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolvendor.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
            }
            else if (wizardLayoutKBObject.GetPropertyValue<SELDAZOCommonProperties.LayoutType_Enum>("LanviRa_LayoutType") != SELDAZOCommonProperties.LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, wizardLayoutKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolvendor.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
            }

            if (this.SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.toolvendor.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            // Like IsVisibleProperty, this assumes the root element is a WebFormNode. The wizard
            // is rejected for forms that don't report smooth UX.
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }

            return true;
        }

        #region Controls
        // Each accessor returns the instance name of a control id declared in the class
        // attributes, for use by the card helper and other generators.
        public string ControlTitleTextBlock()
        {
            return GetControlNameFromId("TitleTextblock");
        }
        public string ControlTitleCell()
        {
            return GetControlNameFromId("TitleCell");
        }
        public string ControlTitleContainerTable()
        {
            return GetControlNameFromId("TitleContainerTable");
        }
        public string ControlIcon()
        {
            return GetControlNameFromId("Icon");
        }
        public string ControlCollapsibleImageContainer()
        {
            return GetControlNameFromId("CollapsibleImageContainer");
        }
        public string ControlCollapsibleImage()
        {
            return GetControlNameFromId("CollapsibleImage");
        }
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        // Resolves the id held in TableMainWizadInLayoutName, the same id that UpdateMainTable
        // gives to the layout's main table. This keeps the two names in step.
        public string ControlAttributesContainerTable()
        {
            return GetControlNameFromId(TableMainWizadInLayoutName);
        }
        #endregion Controls

        #region Events
        public string EventToggleSubroutine()
        {
            return GetEventNameFromId("ToggleSubroutine");
        }
        #endregion Events

        #region Methods
        // These theme values come from the designer settings of the part, not from node
        // properties, so every node reading the same part's settings gets the same images and
        // classes.
        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleOpenImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }
        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleCollapsedImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;            
        }
        public string GetCollapsedContainerThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();
        }

        // Returns null when no layout is referenced or the layout cache has no entry for it. A
        // cached layout whose Layout is not a WebPanel makes the cast throw.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (this.ResponsiveLayoutObject == null)
                return null;

            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
            if (layoutObject == null)
                return null;

            return (WebPanel)layoutObject.Layout;
        }
        #endregion Methods

        #region Wizard Methods
        // The main table is located first and then edited in place, in sequence. Generic controls
        // are renamed first. The later steps still find Description, Attributes,
        // WizardStepComponent and the actions by their original layout names, and rename or
        // replace them themselves. Only the edited table's XML is written between the card start
        // and end wrappers.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutMain = GetWizardLayoutMainNode(wizardLayout);
            // A layout without a table whose controlName is TableMainWizard can't be used. The
            // exception names the layout object so the user can find it.
            if (wizardLayoutMain == null)
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));
            }

            ReplaceControlNames(wizardLayoutMain);
            UpdateUserControlSDT(wizardLayoutMain);
            UpdateMainTable(wizardLayoutMain);
            UpdateDescription(wizardLayoutMain);
            UpdateAttributes(wizardLayoutMain, webFormPart);
            UpdateWizardStepComponent(wizardLayoutMain);
            UpdateWizardStandardActions(wizardLayoutMain);

            // OuterXml of the main node alone is emitted, so any layout content outside
            // TableMainWizard is not part of the generated form.
            sb.Append(wizardLayoutMain.OuterXml);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        // Because the expression starts with //, it matches anywhere in the document, and the
        // first such table in document order is taken.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode(@"//table[@controlName=""TableMainWizard""]");
        }

        // For every ucw element with custom properties, the XML held in the attribute is parsed.
        // If its ControlName value names the steps control, WizardSteps, CurrentStep and
        // SelectedStep are bound to this node's Steps, WizardStep and StepNumber variables (with
        // the & prefix), and ControlName is set to the instance control name. The attribute is
        // then rewritten from the parsed document, even for controls that were not changed.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            // The // path is evaluated from the document root, so user controls anywhere in the
            // owning document are visited, not only those under the node passed in.
            foreach (XmlNode userControlNode in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute customPropertiesAttribute = userControlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute == null)
                    continue;

                XmlDocument customPropertiesDoc = new XmlDocument();
                customPropertiesDoc.LoadXml(customPropertiesAttribute.Value);
                if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", '&' + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", '&' + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", '&' + GetVariableNameFromId("StepNumber"));
                    UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                }

                customPropertiesAttribute.Value = customPropertiesDoc.OuterXml;
            }
        }

        // Finds the Property whose Name text is exactly ControlName and compares its Value text
        // case-sensitively. A missing Name or Value gives false.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlNameProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

            if (controlNameProperty != null)
            {
                XmlNode controlNameValue = controlNameProperty.ParentNode.SelectSingleNode("./Value");
                if (controlNameValue != null)
                {
                    return controlNameValue.InnerText == controlName;
                }
            }

            return false;
        }

        // A property that doesn't exist in the document is skipped silently. Once the Name is
        // found, a sibling Value element is expected. A null newValue is written as an empty
        // string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode ucwPropertyName = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + @"']");

            if (ucwPropertyName != null)
            {
                XmlNode ucwPropertyValue = ucwPropertyName.ParentNode.SelectSingleNode("./Value");
                ucwPropertyValue.InnerText = newValue ?? "";
            }
        }

        // Next, Finish and Previous must exist in the layout, or UpdateWizardActionInWebForm
        // throws. Cancel is optional and is renamed only when the layout contains it.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }

            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
        }


        // This overload reloads the layout from the cache so that generators without the XML in
        // hand, such as LoadStep and the Cancel event, can ask whether the layout has a Cancel
        // action.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutMain = GetWizardLayoutMainNode(wizardLayout);

            return HasCancelAction(wizardLayoutMain);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode(@"//action[@controlName=""Cancel""]") != null;
        }

        // Finds the action by its layout controlName, then gives it the instance control name and
        // points its onClickEvent at this node's event. A missing action throws with the action
        // name in the message.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode wizardActionAction = wizardLayout.SelectSingleNode(@"//action[@controlName=""" + wizardAction + @"""]");

            if (wizardActionAction == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }
            wizardActionAction.SetXmlProperty("controlName", newControlName);
            wizardActionAction.SetXmlProperty("onClickEvent", newEvent);
        }

        // Replaces the WizardStepComponent placeholder textblock with a web component element
        // named after this node's step component control. LoadStep later assigns the step's panel
        // to that control.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = @"//textblock[@controlName=""WizardStepComponent""]";
            string webComponent = WebLayoutHelper.WebComponent(this.GetControlNameFromId("WizardStepComponent"), string.Empty);
            ReplaceLayoutNode(wizardLayout, xPath, webComponent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // With an AttributesNode child, that node's abstract form replaces the Attributes
        // placeholder. Without one, the empty content makes ReplaceLayoutNode remove the
        // placeholder.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath = @"//textblock[@controlName=""Attributes""]";
            string webComponent;
            if (this.GetChildByType<AttributesNode>() != null)
                webComponent = this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            else
                webComponent = string.Empty;

            ReplaceLayoutNode(wizardLayout, xPath, webComponent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Empty content removes every match and returns before the existence check, so a missing
        // placeholder is not an error in that case. Otherwise at least one match must exist, and
        // the content is parsed in its own document and deep-imported into the layout's owner
        // document, because XmlDocument refuses to insert nodes that belong to another document.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
                return;
            }

            if (wizardLayout.SelectNodes(xPath).Count == 0)
            {
                throw new WebPanelDesignerException(errorMessage);
            }

            XmlDocument newContentXML = new XmlDocument();
            newContentXML.LoadXml(newContent);
            XmlNode newContentNode = wizardLayout.OwnerDocument.ImportNode(newContentXML.DocumentElement, true);

            WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newContentNode, wizardLayout);
        }

        // The table keeps its layout name TableMainWizard until this step, and is then renamed to
        // the instance name of the TableMainWizadInLayoutName id.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainTable = wizardLayout.SelectSingleNode(@"//table[@controlName=""TableMainWizard""]");
            if (mainTable == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }
            mainTable.SetXmlProperty("controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // Three cases: with a Description and the textblock present, it is renamed and its caption
        // set. With no Description, the textblock is removed. If the layout has no Description
        // textblock, an exception is thrown even when Description is empty.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descriptionNode = wizardLayout.SelectSingleNode(@"//textblock[@controlName=""Description""]");

            if (!string.IsNullOrEmpty(this.Description) && descriptionNode != null)
            {
                descriptionNode.SetXmlProperty("controlName", GetControlNameFromId("Description"));
                descriptionNode.SetXmlProperty("caption", this.Description);
            }
            else if (descriptionNode != null)
            {
                XmlNode descriptionNodeParent = descriptionNode.ParentNode;
                descriptionNodeParent.RemoveChild(descriptionNode);
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }
        }

        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> availableControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, availableControlNames, InternalName);
        }

        // Lists the layout control names that this node handles itself: the main table, the
        // placeholders, the steps control and the four actions. ReplaceControlNames and
        // GetControlMap both start from this list.
        private List<string> GetUsedControlNames()
        {
            return new List<string>() { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel"};
        }
        #endregion Wizard Methods

        #region Variables
        // The sequence is lazy, so the SDT lookups happen only when it is enumerated. Eight
        // variables are always yielded. The three extra variables used by the conditional-step
        // code (IncreaseStep, IsWizardStepAvailable and AuxIndex) are added only when
        // ShouldContainConditionalStep is true, giving eleven in that case.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable var = new Variable(varsPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "IsFinish");

            var = new Variable(varsPart);
            var.Type = eDBType.NUMERIC;
            yield return new FormVariable(var, "WizardStep");

            var = new Variable(varsPart);
            var.Type = eDBType.NUMERIC;
            yield return new FormVariable(var, "StepNumber");

            var = new Variable(varsPart);
            var.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "WizardData");

            var = new Variable(varsPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "IsValidWizard");

            var = new Variable(varsPart);
            // Relies on SDT being set, which InternalValidateData requires. The as cast gives null
            // if the reference resolves to some other kind of object.
            var sdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDT(var, sdt);
            yield return new FormVariable(var, "WizardSDT");

            var = new Variable(varsPart);
            // Steps is typed on the steps SDT found by its fixed qualified name in the model, and
            // Step on that SDT's item level, so both match what the steps user control binds to.
            Jalnora.Genexus.Common.Objects.SDT steps = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(var, steps);
            yield return new FormVariable(var, "Steps");

            var = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTLevel(var, steps, "SELDAZOWizardStepsItem");
            yield return new FormVariable(var, "Step");

            if (!ShouldContainConditionalStep())
                yield break;

            var = new Variable(varsPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "IncreaseStep");

            var = new Variable(varsPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "IsWizardStepAvailable");

            var = new Variable(varsPart);
            var.Type = eDBType.NUMERIC;
            yield return new FormVariable(var, "AuxIndex");
        }
        #endregion Variables

        #region Extra Code
        // Without conditional steps, it emits a direct call to LoadStep. With them, it first sets
        // IncreaseStep and calls the controller, which skips unavailable steps in that direction.
        // The bool is written with C#'s ToString, so true becomes "True", the literal used
        // elsewhere in the generated code.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = " + increaseStep);
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            }
        }
        // Order matters. WizardStep must be 1 and the completed flag cleared before the step list
        // and the SDT are initialized, and both must exist before the first step is loaded. The
        // load moves forward, so an unavailable first step is skipped towards later steps.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Builds the steps collection bound to the user control. There is one item per
        // WizardStepNode in child order, numbered from 1, each with its Title copied verbatim
        // inside double quotes and marked Available. Without a WizardStepsNode only the empty
        // collection is created. For example, two steps plus an after-complete panel shown as a
        // step give items 1, 2 and 3, and item 3 takes AfterCompletePanelTitle.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepsVar = GetVariableNameFromId("Steps");
            string stepVar = GetVariableNameFromId("Step");
            int index;

            sb.AppendLine("&" + stepsVar + " = new()");
            index = 1;
            WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();
            if (wizardSteps == null)
                return sb.ToString();

            foreach (var wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
            {
                sb.AppendLine("&" + stepVar + " = new()");
                sb.AppendLine("&" + stepVar + ".StepNumber = " + index);
                sb.AppendLine("&" + stepVar + ".StepName = \""+wizardStep.Title+"\"");
                sb.AppendLine("&" + stepVar + ".Available = True");
                sb.AppendLine("&"+stepsVar+".Add(&"+stepVar+")");
                index++;
            }

            // The as cast binds before !=, so the extra step is added only when the reference
            // resolves to a WebPanel, not merely when it is set.
            if (AfterCompletePanelAsNewStep && AfterCompletePanel?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel != null)
            {
                sb.AppendLine("&" + stepVar + " = new()");
                sb.AppendLine("&" + stepVar + ".StepNumber = " + index);
                sb.AppendLine("&" + stepVar + ".StepName = \"" + AfterCompletePanelTitle + "\"");
                sb.AppendLine("&" + stepVar + ".Available = True");
                sb.AppendLine("&" + stepsVar + ".Add(&" + stepVar + ")");
            }
            return sb.ToString();
        }

        // The generated body holds only two comment lines. The subroutine is public and runs
        // before the first step is loaded, so WizardSDT can be filled there.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &"+GetVariableNameFromId("WizardSDT")+" can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }

        // Emits a Do Case on WizardStep after resetting the defaults: Next and Previous shown,
        // Finish hidden, IsFinish False and Cancel shown if present. With three steps, case 1
        // hides Previous, case 3 hides Next, shows Finish and sets IsFinish, and case 4 is the
        // completion page. With a single step, case 1 does both. The Case block is produced only
        // when a WizardStepsNode exists.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string theNextButton = GetControlNameFromId("Next");
            string thePreviousButton = GetControlNameFromId("Previous");
            string theFinishButton = GetControlNameFromId("Finish");
            bool hasCancelAction = HasCancelAction();
            string theCancelButton = string.Empty;
            if (hasCancelAction)
            {
                theCancelButton = GetControlNameFromId("Cancel");
            }
            // The & is added where this string is used, giving "&<WizardSDT name>.ToJson()". Each
            // step component is therefore created with the wizard data serialized as JSON.
            string wizardSDT = GetVariableNameFromId("WizardSDT") + ".ToJson()";

            sb.AppendLine(theNextButton + ".Visible = True");
            sb.AppendLine(thePreviousButton + ".Visible = True");
            sb.AppendLine(theFinishButton + ".Visible = False");
            sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
            if (hasCancelAction)
            {
                sb.AppendLine(theCancelButton + ".Visible = True");
            }
            sb.AppendLine("Do Case");

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();

            int index = 1;
            if (steps != null)
            {
                int stepCount = steps.GetChildrenByType<WizardStepNode>().Count();
                foreach (var step in steps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + index);
                    // Expects every step's WebComponent to resolve in the model. Its qualified
                    // name becomes the Create call that is assigned to the step component control.
                    sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + step.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardSDT + ")");
                    if (index == 1)
                    {
                        sb.AppendLine(thePreviousButton + ".Visible = False");
                    }
                    if (index == stepCount)
                    {
                        sb.AppendLine(theNextButton + ".Visible = False");
                        sb.AppendLine(theFinishButton + ".Visible = True");
                        sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                    }

                    index++;
                }
                // The case after the last step is the completion state.
                // GenerateGlobalWizardNextEvent moves WizardStep to count + 1 to reach it.
                sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + index);

                // If the after-complete panel is missing or doesn't resolve, the step component is
                // left unchanged in the completion case, but the buttons are still hidden and the
                // wizard is still marked completed.
                if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
                {
                    sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardSDT + ")");
                }
                if (hasCancelAction)
                {
                    sb.AppendLine(theCancelButton + ".Visible = False");
                }
                sb.AppendLine(theNextButton + ".Visible = False");
                sb.AppendLine(thePreviousButton + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
                sb.AppendLine("EndCase");
            }

            // The user's load-step subroutine is called after every load, including the completion
            // case.
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Body of the global next event, whose parameter is &WizardData (see GetMethodParameters).
        // It first rebuilds WizardSDT from that JSON and lets the root form add its own loading.
        // If IsFinish is set, IsValidWizard starts True and the user before-complete subroutine
        // may clear it. When it stays valid, WizardStep jumps to the completion case. Otherwise
        // the step is increased by one, reloaded, and the user next subroutine runs. For example,
        // finishing on step 3 of 3 sets WizardStep to 4.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep = GetVariableNameFromId("WizardStep");
            string isFinish = GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            WebFormNode webformGenerator = this.FormDesignerPart.RootElement as WebFormNode;
            webformGenerator.AppendWizardSDTLoad(sb);
            sb.AppendLine("If &" + isFinish);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();

            if (steps != null)
            {
                // Count + 1 is the Case number that GenerateLoadStepSub gives to the completion
                // state, so these two counts must stay in step.
                sb.AppendLine(string.Format("&{0} = {1}", wizardStep, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
            sb.AppendLine("&" + isFinish + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");
            // The root form's grid-refresh code is appended after the whole If block, so it runs
            // on both the finish path and the next path.
            webformGenerator.AppendRelatedGridRefreshInWizard(sb);

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }
        
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
            return sb.ToString();
        }

        // DoNext does not change WizardStep itself. It only raises the global confirm event, and
        // the step advance is written in the GlobalWizardNext handler.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Moves back one step unless already on step 1. For example, step 3 becomes 2 and is
        // reloaded. The load passes false, so the conditional controller skips unavailable steps
        // backwards.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb;
            string wizardStep = GetVariableNameFromId("WizardStep");

            sb = new StringBuilder();
            sb.AppendLine("If &"+wizardStep + " > 1");
            sb.AppendLine(" &" + wizardStep + " =  &"+wizardStep + " - 1");
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // StepNumber is bound to the user control's SelectedStep. A later step goes through DoNext
        // rather than jumping directly. An earlier step is set directly and reloaded moving
        // backwards. Selecting the current step does nothing. For example, at step 4, choosing 2
        // loads step 2 and choosing 5 runs DoNext.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb;
            string wizardStep = GetVariableNameFromId("WizardStep");
            string selectedStep = GetVariableNameFromId("StepNumber");

            sb = new StringBuilder();
            sb.AppendLine("If &" + selectedStep + " > &" + wizardStep);
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine("If &"+selectedStep+ " < &" + wizardStep);
            sb.AppendLine("&" + wizardStep + " = &" + selectedStep);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Returns null when no step has a condition, which leaves no body. When conditions exist,
        // ShouldContainConditionalStep has already proven that a WizardStepsNode exists, so the
        // later GetChildByType call has a node to work on.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (!ShouldContainConditionalStep())
                return null;

            StringBuilder sb;
            string wizardStep = GetVariableNameFromId("WizardStep");
            string isWizardStepAvailable = GetVariableNameFromId("IsWizardStepAvailable");
            string increaseStepVar = GetVariableNameFromId("IncreaseStep");
            string auxIndex = GetVariableNameFromId("AuxIndex");

            sb = new StringBuilder();
            // When moving backwards, every step after the current one is marked Available again.
            // For example, with WizardStep 2 of 4, items 3 and 4 are reset and rechecked on the
            // way forward.
            sb.AppendLine("If not &" + increaseStepVar);
            sb.AppendLine("&" + auxIndex + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
            sb.AppendLine("&" + auxIndex + " += 1");
            sb.AppendLine("If &" + auxIndex + " > &" + wizardStep);
            sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");

            // Steps whose check mode is Always are re-evaluated on every load. Each check uses its
            // literal one-based position in the child list, which matches its item number in
            // Steps.
            int index = 0;
            foreach (var wizardStepItem in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (wizardStepItem.HasCondition && wizardStepItem.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    // IsWizardStepAvailable is reset to True before each step's check, so each
                    // check starts from the same default.
                    sb.AppendLine("&" + isWizardStepAvailable + " = True");
                    DisableStepCode(sb, wizardStepItem, index.ToString());
                }
            }

            // The current step is checked, then the loop moves one step at a time in the direction
            // given by IncreaseStep, never below 1, and checks again until an available step is
            // found. LoadStep is called only after that.
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("Do While not &" + isWizardStepAvailable);
            sb.AppendLine("If &" + increaseStepVar);
            sb.AppendLine("&" + wizardStep + " +=1");
            sb.AppendLine("Else");
            sb.AppendLine("If &" + wizardStep + " > 1");
            sb.AppendLine("&" + wizardStep + " -=1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
            sb.AppendLine("EndDo");
            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
            return sb.ToString();
        }

        // Returns null without conditional steps. The index counts every step, including those
        // without a condition, so Case numbers stay equal to WizardStep positions. For example,
        // steps A, B (conditional) and C (conditional) give Cases 2 and 3 only. An unconditional
        // step keeps the True default.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (!ShouldContainConditionalStep())
                return null;

            StringBuilder sb;

            int index = 0;

            sb = new StringBuilder();

            sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
            sb.AppendLine("Do Case");
            foreach (var wizardStepItem in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                index++;
                if (!wizardStepItem.HasCondition)
                {
                    continue;
                }
                sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = "+index);
                DisableStepCode(sb, wizardStepItem, "&" + GetVariableNameFromId("WizardStep"));
            }
            sb.AppendLine("EndCase");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // True when at least one WizardStepNode has a condition, and false when there is no
        // WizardStepsNode. It switches on the extra variables, the controller and the condition
        // checks.
        public bool ShouldContainConditionalStep()
        {
            var steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
                return steps.GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
            return false;

        }
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        // Calls the step's own IsStepAvailable event and copies IsWizardStepAvailable into the
        // Available flag of the matching Steps item. indexCode is either a literal position or a
        // variable expression such as &WizardStep.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
        }
        #endregion Extra Code

        #region Commands
        // Creating a step is always offered. The three add-attributes commands are offered only
        // while no AttributesNode child exists, so these commands can add at most one.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (GetChildByType<AttributesNode>() != null)
                yield break;

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
        }

        // Emits a bare return only when the layout has a Cancel action, otherwise null. It uses
        // the cache-reading overload because no layout XML is passed in.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("return");

                return sb.ToString();

            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do "+GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Finish and Next emit the same call. Whether the wizard completes is decided by IsFinish
        // in the GlobalWizardNext handler, not by which button was pressed.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Only the GlobalWizardNext event takes a parameter, &WizardData, whose JSON LoadSDTCode
        // reads into WizardSDT. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
                return '&'+GetVariableNameFromId("WizardData");

            return null;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the layout's own variable names &Steps and &StepNumber to this instance's names,
        // for the variable pass in GetMappedSourceFromLayout.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>()
            {
                { "&Steps", "&" + GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }
            };
        }

        // The key is the quoted layout event name, for example 'GoToStep' with its quotes. It
        // matches the quoted group captured by the Do pattern in GetMappedSourceFromLayout.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>()
            {
                { GetWizardLayoutEvent("GoToStep"), base.GetEventNameFromId("GoToStep")}
            };
        }

        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        // Every method parsed from the layout's events source, except 'GoToStep', becomes a
        // private dynamic method whose generated name pattern is built from the layout control
        // map. 'GoToStep' is excluded because this class declares GoToStep itself and maps calls
        // to it. A blank events source gives no methods, and no layout gives an empty collection.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();

            Genexus.Common.Objects.WebPanel layout = GetLayoutObjectWebPanel();
            if (layout != null)
            {
                string layoutEventsSrc = layout.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;

                XmlDocument layoutDoc = new XmlDocument();
                layoutDoc.LoadXml(GetWizardLayoutMainNode(layout.WebForm.Document).OuterXml);

                var controlInternalNames = GetControlMap(layout.WebForm.Document);
                if (!string.IsNullOrEmpty(layoutEventsSrc.Trim()))
                {
                    foreach (MethodCode method in CodeFragment.GetParsedEventLines(layoutEventsSrc).Where(c => c is MethodCode))
                    {
                        if (method.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            dynamicMethods.Add(new MethodDefAttribute(method.Name, method.Type, MethodVisibilityType_Enum.Private, CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controlInternalNames, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));
                        }
                    }
                }
            }
            return dynamicMethods;
        }

        // Finds the layout method whose name equals the requested InternalId and returns its
        // source with names mapped to this instance.
        public override string GetMethod(MethodDefAttribute method)
        {
            var codeFragments = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<Genexus.Common.Parts.EventsPart>().Source);
            var m = codeFragments.FirstOrDefault(fragment => fragment is MethodCode && ((MethodCode)fragment).Name == method.InternalId) as MethodCode;

            return GetMappedSourceFromLayout(m?.Source);
        }

        // Control names are taken from the root form's grid layout. The source then goes through
        // three passes in order: words surrounded by non-word characters through the control map,
        // &-prefixed identifiers through the variable map, and Do calls with a quoted target
        // through the event map. Each match is handed to a ControlMatchEvaluator built on the
        // corresponding map.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument wizardLayoutDoc = new XmlDocument();
            wizardLayoutDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);
            Dictionary<string, string> controlMap = GetControlMap(wizardLayoutDoc);
            Dictionary<string, string> eventMap = GetMethodNameTransformationMap();
            Dictionary<string, string> variableMap = GetVariableNameMap();

            return Regex.Replace(Regex.Replace(Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator), @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator), @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(eventMap).Evaluator);
        }

        // Each pass asks WebFormHelper for a layout node with a changed control name, records its
        // old name against the new instance name, and adds the new name to the list used to build
        // the next query. The loop ends when the query finds nothing.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();

            bool found = true;
            while(found)
            {
                found = false;
                var node = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
                if (node != null)
                {
                    found = true;
                    string oldName = node.Attributes["controlName"].Value;
                    string newName = WebFormHelper.GetNewControlName(oldName, this.InternalName);
                    controlNameMap[oldName] = newName;
                    usedControlNames.Add(newName);
                }
            }
            // The steps user control is named SELDAZOWizardSteps in the layout, but this node
            // names it after the SELDAZOWizardStepsUC id. Layout code that refers to it must be
            // redirected by hand.
            controlNameMap["SELDAZOWizardSteps"] = base.GetControlNameFromId("SELDAZOWizardStepsUC");

            return controlNameMap;
        }
        #endregion Commands

        // Collects the web panels of steps that have a component, then the after-complete panel.
        // An entry can be null when a step's reference doesn't resolve to a WebPanel, because of
        // the as casts.
        public BaseCollection<Genexus.Common.Objects.WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<Genexus.Common.Objects.WebPanel> panels = new BaseCollection<Genexus.Common.Objects.WebPanel>();
            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (var step in steps.GetChildrenByType<WizardStepNode>())
                {
                    if (step.WebComponent != null)
                    {
                        panels.Add(step.WebComponent.GetKBObject(base.FormDesignerPart.Model) as Genexus.Common.Objects.WebPanel);
                    }
                }
            }
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) != null)
            {
                panels.Add(AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) as Genexus.Common.Objects.WebPanel);
            }
            return panels;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }

    }
}
