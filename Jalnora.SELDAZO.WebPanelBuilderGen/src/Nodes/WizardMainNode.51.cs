/*
 * Builds the wizard section of a web panel and the event code that drives it. Generation clones
 * the web form of the chosen layout web panel, keeps only the table whose controlName is
 * TableMainWizard and rewrites its placeholders. It renames controls per instance, binds the steps
 * user control to this node's variables, and fills the Attributes and WizardStepComponent slots.
 * Navigation lives in the generated code: &WizardStep selects a case in the LoadStep subroutine,
 * and when any step has a condition, a controller skips steps that are not available. Events
 * written in the layout's own source come back as dynamic methods, with control, variable and
 * event names remapped to this instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using SELDAZO.Packages.Editors.UI;
using SELDAZO.Packages.K2BCommonProperties;
using LanviRa.Utils.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every method, control and variable this node generates is declared here by an id and a name
    // pattern containing {InternalName}, so two wizards on one panel get distinct names. The
    // generator methods below pass these first arguments as ids to GetControlNameFromId,
    // GetEventNameFromId and GetVariableNameFromId. DesignerVisible methods are the user hooks,
    // whose generated bodies are only guidance comments. Finality methods carry the wizard's own
    // logic.
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.DesignerVisible, "'U_BeforeComplete({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("DoNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'DoNext({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("LoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'LoadStep({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'DoPrevious({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("GoToStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'GoToStep({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.DesignerVisible, "'U_WizardNext'", SupportObjectScoped = true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "GlobalEvents.K2B_WizardNext", SupportObjectScoped = true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.DesignerVisible, "'U_LoadStep({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.DesignerVisible, "'U_AfterComplete({InternalName})'", SupportObjectScoped = true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'ToggleCollapsibleSection({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("TitleClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "TextBlock_Title_{InternalName}.Click", SupportObjectScoped = true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "CollapsibleImage_{InternalName}.Click", SupportObjectScoped = true)]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "TextBlock_Title_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "TitleCell_Title_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Finality, "ResponsiveTable_MainAttributes_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Finality, "TableMainWizard_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "TitleContainerTable_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "CollapsibleImage_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Description_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Icon_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "CollapsibleImageContainer_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Finality, "IsValid_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Finality, "IsWizardStepAvailable_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Finality, "Step_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Finality, "WizardSDT_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Finality, "IsFinish_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Finality, "Steps_{InternalName}", SupportObjectScoped = true)]

    [VariableDef("StepNumber", VariableVisibilityType_Enum.Finality, "StepNumber_{InternalName}", SupportObjectScoped = true)]

    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Finality, "Index_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Finality, "WizardData_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Finality, "WizardStep_{InternalName}", SupportObjectScoped = true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Finality, "IncreaseStep_{InternalName}", SupportObjectScoped = true)]
    [MethodDef("Previous", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "'Previous({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("Next", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "'Next({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Finality, "'LoadConditionalStepController({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("Cancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "'Cancel({InternalName})'", SupportObjectScoped = true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.DesignerVisible, "'U_InitializeWizardSDT({InternalName})'", SupportObjectScoped = true)]
    [ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Next_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Cancel_{InternalName}", SupportObjectScoped = true)]
    [MethodDef("Finish", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Finality, "'Finish({InternalName})'", SupportObjectScoped = true)]
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Previous_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "K2BWizardStepsUC_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "StepComponent_{InternalName}", SupportObjectScoped = true)]
    [ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Finality, "Finish_{InternalName}", SupportObjectScoped = true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The same fixed caption is shown for every wizard node, whatever its Title or
        // InternalName.
        public override string InternalCaption => "Wizard";

        // Title also switches other properties. An empty title picks the without-title default for
        // SectionClass and hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                this.SetPropertyValue("Title", value);
            }
        }

        // The default comes from the WizardIcon designer setting in GetDefaultValue.
        // IsVisibleProperty shows the property only under the responsive generator when Title is
        // not empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("IconImage");
            }
            set
            {
                this.SetPropertyValue("IconImage", value);
            }
        }

        // IsVisibleProperty shows this only under the responsive web form generator and only when
        // Title has text.
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool Collapsible
        {
            get
            {
                return GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                this.SetPropertyValue("Collapsible", value);
            }
        }

        // This property is shown only when Collapsible is also true, on top of the responsive and
        // non-empty Title conditions that Collapsible itself needs.
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                this.SetPropertyValue("StartCollapsed", value);
            }
        }

        // UpdateDescription uses this text. When it is empty, the Description textblock is removed
        // from the generated form; otherwise the text becomes that textblock's caption.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }

            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        // The data type shared by all steps. InternalValidateData stops with an error while it is
        // null, GetVariables types the WizardSDT variable on it, and LoadStep passes its JSON to
        // each step component it creates.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                this.SetPropertyValue("SDT", value);
            }
        }

        // The layout web panel whose web form and events source are copied. GetDefaultValue takes
        // its default from the WizardMainLayoutObject setting, and InternalValidateData requires
        // it to resolve to an object in the model.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference ResponsiveLayoutObject
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
            }
            set
            {
                this.SetPropertyValue("ResponsiveLayoutObject", value);
            }
        }

        // A web panel shown in the step component once the wizard completes, in the extra case
        // after the last step in LoadStep. GetWizardRelatedPanels also returns it when it
        // resolves.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("AfterCompletePanel");
            }
            set
            {
                this.SetPropertyValue("AfterCompletePanel", value);
            }
        }

        // Visible only when AfterCompletePanel resolves to an object. When true,
        // GenerateInitializeStepsControlSub adds one more entry to the steps list, numbered after
        // the last real step.
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool AfterCompletePanelAsNewStep
        {
            get
            {
                return GetPropertyValue<bool>("AfterCompletePanelAsNewStep");
            }
            set
            {
                this.SetPropertyValue("AfterCompletePanelAsNewStep", value);
            }
        }

        // Defaults to the Description of the AfterCompletePanel web panel and is used as the step
        // name of the extra entry. It is visible only when that entry is enabled.
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get
            {
                return GetPropertyValue<string>("AfterCompletePanelTitle");
            }
            set
            {
                this.SetPropertyValue("AfterCompletePanelTitle", value);
            }
        }

        // The default depends on Title, with one settings class for titled sections and another
        // for untitled ones, and the property is visible only under the responsive generator.
        [System.ComponentModel.Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        #region Generation

        // Each accessor turns a ControlDef id declared on the class into this instance's control
        // name, so the card helpers can address the title, icon and collapsible parts.
        public string ControlResponsiveTable_ContainerNode() => GetControlNameFromId("ResponsiveTable_ContainerNode");
        public string ControlTitleCell() => GetControlNameFromId("TitleCell");
        public string ControlTitleContainerTable() => GetControlNameFromId("TitleContainerTable");
        public string ControlIcon() => GetControlNameFromId("Icon");
        public string ControlTitleTextBlock() => GetControlNameFromId("TitleTextblock");
        public string ControlCollapsibleImageContainer() => GetControlNameFromId("CollapsibleImageContainer");
        public string ControlCollapsibleImage() => GetControlNameFromId("CollapsibleImage");

        // Returns the same instance name that UpdateMainTable gives the main wizard table, so the
        // attributes container is the renamed TableMainWizard itself.
        public string ControlAttributesContainerTable() => GetControlNameFromId(TableMainWizadInLayoutName);

        // Name of the generated ToggleCollapsibleSection subroutine for this instance, produced by
        // GenerateToggleSubroutineCode.
        public string EventToggleSubroutine() => GetEventNameFromId("ToggleSubroutine");

        // The open and collapsed images come from the panel's designer settings rather than from
        // this node, so every wizard on the panel shares them.
        public KBObjectReference GetCollapsibleOpenImage() => FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        public KBObjectReference GetCollapsibleCollapsedImage() => FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;

        public string GetIconThemeClass() => FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        public string GetCollapsedContainerThemeClass() => FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;

        // The theme class is the text of SectionClass, so it follows that property's default rule
        // whenever the user has not set it.
        public string GetComponentThemeClass() => SectionClass.ToString();

        // Returns null both when no layout is referenced and when the cache has no layout object
        // for it. Otherwise it casts the cached Layout to WebPanel, and an explicit cast throws if
        // the object is of another type.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
                return null;
            LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
            if (layoutObject == null) { return null; }
            return (WebPanel)layoutObject.Layout;
        }

        // The result is the card start markup from the helper, then the outer XML of the rewritten
        // main table, then the card end markup. This assumes ResponsiveLayoutObject is set and
        // cached, which InternalValidateData checks before generation.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The builder collects the card wrapper and the table XML in the order the final form
            // needs them.
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            // The layout must be a basic wizard layout whose web form contains a table named
            // TableMainWizard; every later step edits a copy of that cached document, so the
            // order of the Update calls matters only in that each one looks up the original
            // layout control names.
            XmlDocument wizardLayoutDoc = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent.CloneNode(true);
            // A layout without a table named TableMainWizard cannot host a wizard, so generation
            // stops with an error that names the layout object.
            var wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutDoc);
            if (wizardLayoutNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
            }

            // Controls are renamed first. The names returned by GetUsedControlNames are passed
            // along, and these are the placeholders the Update steps below still find by their
            // layout names.
            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            // The web form part is passed through only because the AttributesNode child needs it
            // to produce its own markup.
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);

            // Only the main table is emitted. Anything in the layout's web form outside that table
            // is not part of the result.
            sb.Append(wizardLayoutNode.OuterXml);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        // An XPath that starts with // searches the whole owner document, whatever node it is
        // evaluated on. The first table whose controlName is TableMainWizard is returned, or null.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Each ucw element that carries PATTERN_ELEMENT_CUSTOM_PROPERTIES has that attribute
        // parsed as XML. Only the control whose ControlName property is K2BWizardSteps gets its
        // properties rebound. The attribute is written back from the parsed document in every
        // case, so unmatched controls are re-serialized unchanged.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            string customProperties = string.Empty;
            XmlDocument customPropertiesDoc = null;

            // //ucw is evaluated from the document root, so any ucw in the cloned document is
            // visited, not only those inside the main table.
            foreach (XmlNode node in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute customPropertiesAttribute = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute == null)
                    continue;

                customProperties = customPropertiesAttribute.Value;
                customPropertiesDoc = new XmlDocument();
                // LoadXml throws an XmlException when the attribute value is not well-formed XML,
                // which stops form generation.
                customPropertiesDoc.LoadXml(customProperties);

                if (UserControlHasControlName(customPropertiesDoc, "K2BWizardSteps"))
                {
                    // The control name is written bare, while the three variable bindings get the
                    // & prefix. For example, the Steps id becomes "&" plus that instance's Steps
                    // variable name.
                    UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("K2BWizardStepsUC"));
                    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                }
                customPropertiesAttribute.Value = customPropertiesDoc.OuterXml;
            }
        }

        // Returns true only when the first Property whose Name text is ControlName has a Value
        // child whose text equals the given name exactly. A missing Value child gives false.
        private Boolean UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode propertyWithControlName = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            if (propertyWithControlName != null)
            {
                if (propertyWithControlName.ParentNode.SelectSingleNode("./Value") != null &&
                    propertyWithControlName.ParentNode.SelectSingleNode("./Value").InnerText == controlName)
                {
                    return true;
                }
            }
            return false;
        }

        // Only the first Property with the given Name is changed, and a property that is absent
        // leaves the document untouched. A null new value is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNode != null)
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? string.Empty;
            }
        }

        // Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
        // throws otherwise. Cancel is rewritten only when the layout has it, which is what makes
        // that button optional.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }
        }

        // This overload reads the cached layout document directly, not a clone, so code generators
        // such as GenerateLoadStepSub and GenerateCancelEvent reach the same answer as form
        // generation without building a form.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            var wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutDoc);
            return HasCancelAction(wizardLayoutNode);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            // The // search covers the whole document, so a Cancel action anywhere in the layout
            // counts.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Finds the layout action by its original controlName and rewrites its controlName and
        // onClickEvent to this instance's names. For example, the Next action then raises the
        // instance event declared as 'Next({InternalName})'.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode action = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (action == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(action, "controlName", newControlName);
            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(action, "onClickEvent", newEvent);
        }

        // The WizardStepComponent textblock placeholder is swapped for web component markup named
        // after this instance's StepComponent control. LoadStep later sets that control's Object
        // to the current step panel.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
            string newContent;
            newContent = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);

            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Without an AttributesNode child the new content is empty, so ReplaceLayoutNode removes
        // the Attributes placeholder instead of raising its not-found error.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {

            string xPath = "//textblock[@controlName=\"Attributes\"]";
            string newContent;

            if (GetChildByType<AttributesNode>() != null)
            {
                newContent = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                newContent = string.Empty;
            }

            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Empty content removes any node the XPath matches, and no match at all is not an error in
        // that case. Non-empty content requires at least one match, is parsed as XML and replaces
        // the matched placeholder.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
                return;
            }

            // The match is checked before parsing, so a layout without the placeholder fails with
            // the given message rather than with a parse or replace error.
            if (wizardLayout.SelectNodes(xPath).Count == 0)
            {
                throw new WebPanelDesignerException(errorMessage);
            }

            XmlDocument xmlContentDoc = new XmlDocument();
            xmlContentDoc.LoadXml(newContent);

            // A node from the temporary document must be imported into the layout's owner document
            // before it can be inserted there. The deep import copies the whole subtree.
            var branchNode = wizardLayout.OwnerDocument.ImportNode(xmlContentDoc.DocumentElement, true);
            WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), branchNode, wizardLayout);
        }

        // Renames the main table to this instance's name for the TableMainWizadInLayoutName id.
        // That is the name ControlAttributesContainerTable reports, so the card helpers address
        // the renamed table.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
            if (mainTable == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(mainTable, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // The Description textblock must be in the layout. It is removed when Description is
        // empty; otherwise it is renamed for this instance and its caption is set to the text.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descNode = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
            if (descNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }
            if (string.IsNullOrEmpty(Description))
            {
                XmlNode parentNode = descNode.ParentNode;
                parentNode.RemoveChild(descNode);

            }
            else
            {
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descNode, "controlName", GetControlNameFromId("Description"));
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descNode, "caption", Description);
            }
        }

        // The list of names is the set of placeholders the later steps look up by their layout
        // names, and InternalName gives the instance suffix.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            var usedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
        }

        // A new list is built on each call, which matters because GetControlMap appends to the
        // list it receives while it searches.
        private List<string> GetUsedControlNames()
        {
            return new List<string>() { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "K2BWizardSteps", "Previous", "Next", "Finish", "Cancel" };
        }

        // Resolves defaults for four properties and returns true for each. Any other name sets
        // value to null and then throws with the property name and node path. For example,
        // SectionClass with an empty Title gives the AttributesSectionWithoutTitleDefaultClass
        // setting.
        public Boolean GetDefaultValue(String propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "SectionClass":
                    if (string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    return true;
                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    return true;
                case "AfterCompletePanelTitle":
                    {
                        // The model comes from the property bag passed in rather than from
                        // FormDesignerPart. The result is null when no panel is referenced or the
                        // object is not a WebPanel.
                        WebPanel panel = AfterCompletePanel?.GetKBObject(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as WebPanel;
                        if (panel != null)
                        {
                            value = panel.Description;
                        }
                        else
                        {
                            value = null;
                        }
                        return true;
                    }
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    return true;
                default:
                    value = null;
                    break;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // The After properties depend on AfterCompletePanel resolving in the model, and the
        // title-related ones depend on the responsive generator. Unknown names throw. For example,
        // with Title "Data", the responsive generator and Collapsible false, StartCollapsed stays
        // hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This is false when AfterCompletePanel is null or points to an object that no longer
            // exists, so both dependent properties hide in either case.
            bool showAfterProperties;
            if (AfterCompletePanel != null)
                showAfterProperties = AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
            else
                showAfterProperties = false;

            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return showAfterProperties;
                case "AfterCompletePanelTitle":
                    return showAfterProperties && AfterCompletePanelAsNewStep;
                case "SectionClass":
                    // The root element is cast with as and used at once, so this assumes the
                    // form's root is a WebFormNode.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "IconImage":
                    {
                        WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
                        return (rootElement.WebFormGenerator == WebFormGenerators_Enum.Responsive && !string.IsNullOrEmpty(this.Title));
                    }
                case "StartCollapsed":
                    {
                        WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
                        return (rootElement.WebFormGenerator == WebFormGenerators_Enum.Responsive && !string.IsNullOrEmpty(this.Title) && Collapsible);
                    }
                case "Collapsible":
                    {
                        WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
                        return (rootElement.WebFormGenerator == WebFormGenerators_Enum.Responsive && !string.IsNullOrEmpty(this.Title));
                    }
                default:
                    break;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Checks run in a fixed order. A missing or unresolved layout stops with an error, and a
        // non-layout or non-wizard layout only adds a warning and goes on. A null SDT or a panel
        // without smooth UX stops with an error. The result is true only when no blocking error
        // was found.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = ResponsiveLayoutObject;
            if (layoutReference == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            var KBObject = layoutReference.GetKBObject(base.FormDesignerPart.Model);
            if (KBObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The warning branches are exclusive, so the wizard layout type is checked only for an
            // object that is marked as a layout.
            if (!KBObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://docs.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
            }
            else if (KBObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://docs.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
            }

            if (SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://docs.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
                return false;
            }

            var rootElement = base.FormDesignerPart.RootElement as WebFormNode;
            // The wizard needs smooth UX on the panel's root node. This check runs last, after the
            // SDT check, so an SDT error is reported first.
            if (!rootElement.HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }
            return true;
        }

        #endregion

        #region Attributes
        // Creating a step is always offered. The three ways of adding attributes appear only while
        // no AttributesNode child exists, which keeps these commands from adding a second one.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();
            if (GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }

        #endregion
        #region Wizard Generation

        // True when at least one WizardStepNode under the steps node has a condition. It is false
        // when there is no steps node, and that guarantees a steps node wherever the conditional
        // generators below run.
        public bool ShouldContainConditionalStep()
        {
            if (GetChildByType<WizardStepsNode>() != null)
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);

            return false;
        }

        // The iterator runs lazily, so the SDT lookups happen only when enumeration reaches them.
        // The three conditional-step variables exist only when ShouldContainConditionalStep is
        // true, which matches the code that LoadStepMethodToCall emits.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsFinish");
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.NUMERIC }, "WizardStep");
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.NUMERIC }, "StepNumber");
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.CHARACTER }, "WizardData");
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsValidWizard");

            Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);
            // WizardSDT is typed on the user's SDT. LoadSDTCode fills it from JSON and LoadStep
            // serializes it for each step component.
            Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDT(var, wizardSdt);
            yield return new FormVariable(var, "WizardSDT");

            // The steps list type is looked up by the qualified name K2BWizardSteps in the panel's
            // model. Steps uses the whole SDT, and Step uses its K2BWizardStepsItem level.
            Jalnora.Genexus.Common.Objects.SDT stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(base.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            var = new Jalnora.Genexus.Common.Variable(varsPart);
            CommonHelpers.DefineVariableOnSDT(var, stepsSdt);
            yield return new FormVariable(var, "Steps");

            var = new Jalnora.Genexus.Common.Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTLevel(var, stepsSdt, "K2BWizardStepsItem");
            yield return new FormVariable(var, "Step");

            if (ShouldContainConditionalStep())
            {
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.BOOLEAN }, "IncreaseStep");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.BOOLEAN }, "IsWizardStepAvailable");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varsPart) { Type = eDBType.NUMERIC }, "AuxIndex");
            }
        }
        #endregion
        // With conditional steps, this sets &IncreaseStep and runs the controller, which picks the
        // nearest available step. Otherwise it runs LoadStep directly. bool.ToString yields True
        // or False, which the generated code reads as boolean literals, so passing true writes
        // "&IncreaseStep_x = True".
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("IncreaseStep"), increaseStep.ToString()));
                sb.AppendLine(" Do " + this.GetEventNameFromId("LoadConditionalStepControler"));
                return;
            }

            sb.AppendLine("Do " + this.GetEventNameFromId("LoadStep"));
        }

        // Start-up order matters. The card is initialized, the step is set to 1 and the user
        // control is marked not completed. The steps list is built before the user SDT hook, and
        // the first load moves forward so an unavailable first step is skipped.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);

            sb.AppendLine(string.Format("&{0} = 1", GetVariableNameFromId("WizardStep")));
            sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("InitializeStepsControl")));
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("InitializeWizardSDT")));

            this.LoadStepMethodToCall(sb, true);
        }

        // Rebuilds &Steps from the step nodes in child order, numbering from 1 and marking each
        // available. For example, three steps give numbers 1 to 3 and the completion entry, when
        // enabled, gets 4. Without a steps node only the empty collection is created.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();

            string variableSteps = (string)GetVariableNameFromId("Steps");
            string variableStep = (string)GetVariableNameFromId("Step");

            sb.AppendLine(string.Format("&{0} = new()", variableSteps));
            int stepProperty = 1;

            WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(string.Format("&{0} = new()", variableStep));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", variableStep, stepProperty));
                    // The step title is placed between double quotes exactly as typed, with no
                    // escaping.
                    sb.AppendLine(string.Format("&{0}.StepName = \"{1}\"", variableStep, step.Title));
                    sb.AppendLine(string.Format("&{0}.Available = True", variableStep));
                    sb.AppendLine(string.Format("&{0}.Add(&{1})", variableSteps, variableStep));
                    stepProperty++;
                }

                // The completion entry is added only when AfterCompletePanelAsNewStep is on and
                // the panel resolves to a WebPanel, and only inside the steps-node branch.
                if (AfterCompletePanelAsNewStep && this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
                {
                    sb.AppendLine(string.Format("&{0} = new()", variableStep));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", variableStep, stepProperty));
                    sb.AppendLine(string.Format("&{0}.StepName = \"{1}\"", variableStep, this.AfterCompletePanelTitle));
                    sb.AppendLine(string.Format("&{0}.Available = True", variableStep));
                    sb.AppendLine(string.Format("&{0}.Add(&{1})", variableSteps, variableStep));
                }
            }

            return sb.ToString();
        }

        // The body is only guidance text for the user hook, which AppendStartCode calls after the
        // steps list is built and before the first step loads.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"// This method is executed before the first step is created.");
            sb.AppendLine($"// In this method &{this.GetVariableNameFromId("WizardSDT")} can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }


        // Every button is reset to its default visibility first, and then one case per step
        // corrects it. The first step hides Previous, and the last hides Next, shows Finish and
        // sets &IsFinish. With two steps, case 1 hides Previous, case 2 shows Finish, and case 3
        // is the completion case.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public String GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();

            string nextControl = GetControlNameFromId("Next");
            string previousControl = GetControlNameFromId("Previous");
            string finishControl = GetControlNameFromId("Finish");
            // The Cancel lookup runs once on the cached layout, so the Cancel lines here appear
            // only when the layout has that action, matching UpdateWizardStandardActions.
            bool hasCancelAction = HasCancelAction();
            string cancelControl = string.Empty;
            if (hasCancelAction)
            {
                cancelControl = GetControlNameFromId("Cancel");
            }

            string variableSDT = (string)this.GetVariableNameFromId("WizardSDT") + ".ToJson()";
            string variableWizardStep = (string)GetVariableNameFromId("WizardStep");
            string variableIsFinish = (string)GetVariableNameFromId("IsFinish");

            sb.AppendLine(string.Format("{0}.Visible = True", nextControl));
            sb.AppendLine(string.Format("{0}.Visible = True", previousControl));
            sb.AppendLine(string.Format("{0}.Visible = False", finishControl));
            sb.AppendLine(string.Format("&{0} = False", variableIsFinish));
            if (hasCancelAction)
            {
                sb.AppendLine(string.Format("{0}.Visible = True", cancelControl));
            }

            sb.AppendLine("Do Case");

            WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();
            int count = 1;
            // Counted before the null check below; a wizard without a WizardStepsNode child
            // counts zero steps and skips the cases.
            int stepsCount = wizardSteps != null ? wizardSteps.GetChildrenByType<WizardStepNode>().Count() : 0;

            if (wizardSteps != null)
            {
                foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", variableWizardStep, count));
                    // Each case creates the step's web component with the wizard SDT serialized to
                    // JSON, so every step starts from the data gathered so far.
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, variableSDT));

                    // These two checks are independent, so a single-step wizard hides Previous and
                    // also shows Finish in the same case.
                    if (count == 1)
                    {
                        sb.AppendLine(string.Format("{0}.Visible = False", previousControl));
                    }
                    if (count == stepsCount)
                    {
                        sb.AppendLine(string.Format("{0}.Visible = False", nextControl));
                        sb.AppendLine(string.Format("{0}.Visible = True", finishControl));
                        sb.AppendLine(string.Format("&{0} = True", variableIsFinish));
                    }

                    count++;
                }

                // The completion case number is the step count plus one, the same value
                // GlobalWizardNext assigns after a valid finish. It is emitted even when no
                // AfterCompletePanel resolves; then the component is not replaced and only the
                // buttons and the completed flag change.
                sb.AppendLine(string.Format("Case &{0} = {1}", variableWizardStep, count));

                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, variableSDT));
                }
                if (hasCancelAction)
                {
                    sb.AppendLine(string.Format("{0}.Visible = False", cancelControl));
                }
                sb.AppendLine(string.Format("{0}.Visible = False", nextControl));
                sb.AppendLine(string.Format("{0}.Visible = False", previousControl));
                // Marking the steps control completed and calling the user after-complete hook
                // happen only in this final case.
                sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserAfterCompleteSub")));
                sb.AppendLine("EndCase");
            }

            // The user load hook runs after whichever case was taken, so it also runs after
            // completion.
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserLoadStep")));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public String GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Loads the wizard SDT from the &WizardData parameter, then lets the root node add its own
        // loading code. On the last step it validates through the user hook and, if still valid,
        // jumps to the completion case. Otherwise it advances one step, loads it and calls the
        // user next hook.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public String GenerateGlobalWizardNextEvent()
        {
            WizardStepsNode steps;
            string variableStep;
            string variableIsFinish;

            StringBuilder sb = new StringBuilder();

            variableStep = (string)this.GetVariableNameFromId("WizardStep");
            variableIsFinish = (string)this.GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            webFormNode.AppendWizardSDTLoad(sb);

            // &IsFinish was set by LoadStep on the last step, so this branch runs only when the
            // current step is the final one.
            sb.AppendLine(string.Format("If &{0}", variableIsFinish));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("IsValidWizard")));
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserBeforeCompleteWizard")));
            sb.AppendLine(string.Format("If &{0}", this.GetVariableNameFromId("IsValidWizard")));

            steps = this.GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                // For example, with three steps this writes "&WizardStep = 4", which selects the
                // completion case in LoadStep. Without a steps node the step is not changed before
                // the load.
                sb.AppendLine(string.Format("&{0} = {1}", variableStep, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // Moving forward always passes true, so with conditional steps the controller searches
            // onward past unavailable steps.
            sb.AppendLine(string.Format("&{0}=  &{1} + 1", variableStep, variableStep));
            sb.AppendLine(string.Format("&{0} = False", variableIsFinish));
            LoadStepMethodToCall(sb, true);
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("U_GlobalWizardNext")));
            sb.AppendLine("EndIf");

            // The root node adds its related grid refresh at the end, after both branches.
            webFormNode.AppendRelatedGridRefreshInWizard(sb);

            return sb.ToString();
        }

        // Only guidance text; GlobalWizardNext calls this hook in its advance branch, not when the
        // wizard finishes.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }


        // The generated guidance says to set the validity variable to False. GlobalWizardNext sets
        // it to True just before calling this hook and checks it right after.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public String GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine($"// Validations can be performed in this method. Set the &{this.GetVariableNameFromId("IsValidWizard")} variable to False if the wizard data is invalid");

            return sb.ToString();
        }

        // DoNext only raises the global wizard confirm event; it does not change the step itself.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public String GenerateDoNextSub()
        {
            return "GlobalEvents.K2B_WizardConfirm()";
        }


        /// <summary>
        /// If &Step > 1
        ///     &Step = &Step - 1
        // Do 'LoadStep'
        //EndIf
        /// </summary>
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public String GenerateDoPreviousSub()
        {

            // Passing false makes the conditional controller search backward. For example, from
            // step 3 it goes to 2 and skips back further while steps are unavailable. At step 1
            // nothing happens.
            StringBuilder sb = new StringBuilder();
            string variableStep = (string)GetVariableNameFromId("WizardStep");

            sb.AppendLine(string.Format("If &{0} > 1", variableStep));
            sb.AppendLine(string.Format(" &{0} =  &{0} - 1", variableStep));
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }


        // &StepNumber is the step picked in the steps control, bound as SelectedStep. A later step
        // goes through DoNext, which moves one step forward through the confirmation event. An
        // earlier step is set directly and loaded backward, and the current step does nothing. For
        // example, from step 4, picking 2 jumps straight to 2.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public String GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string variableStep = (string)GetVariableNameFromId("WizardStep");
            string variableCurrentStep = (string)GetVariableNameFromId("StepNumber");

            sb.AppendLine(string.Format("If &{0} > &{1}", variableCurrentStep, variableStep));
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("If &{0} < &{1}", variableCurrentStep, variableStep));
            sb.AppendLine(string.Format("&{0} = &{1}", variableStep, variableCurrentStep));
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null when no step has a condition. Otherwise the steps node surely exists,
        // because ShouldContainConditionalStep found steps with conditions under it.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            int count;

            if (!ShouldContainConditionalStep())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            string variableIncreaseStep = (string)this.GetVariableNameFromId("IncreaseStep");
            string variableAuxIndex = (string)this.GetVariableNameFromId("AuxIndex");
            string variableStep = (string)this.GetVariableNameFromId("Step");
            string variableSteps = (string)this.GetVariableNameFromId("Steps");
            string variableWizardStep = (string)this.GetVariableNameFromId("WizardStep");
            string variableIsAvailable = (string)this.GetVariableNameFromId("IsWizardStepAvailable");

            // When moving backward, every entry after the current step is marked available again,
            // so steps skipped on an earlier forward pass can be offered again. For example, at
            // step 2 of 4, entries 3 and 4 become available.
            sb.AppendLine("If not &" + variableIncreaseStep);
            sb.AppendLine(string.Format("&{0} = 0", variableAuxIndex));
            sb.AppendLine(string.Format("For &{0} in &{1}", variableStep, variableSteps));
            sb.AppendLine(string.Format("&{0} += 1", variableAuxIndex));
            sb.AppendLine(string.Format("If &{0} > &{1}", variableAuxIndex, variableWizardStep));
            sb.AppendLine(string.Format("&{0}.Available = True", variableStep));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("EndIf");

            count = 0;
            foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                count++;
                // Only steps checked Always are re-evaluated on each load, each with its literal
                // position. For example, the third step writes its result to item 3.
                if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine(string.Format("&{0} = True", variableIsAvailable));
                    DisableStepCode(sb, wizardStep, count.ToString());
                }
            }

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
            // The loop advances forward or back until CheckConditionsInSteps reports the current
            // step available; moving back stops at step 1 and, if that step is not available,
            // the search continues forward from there.
            sb.AppendLine("Do While not &" + variableIsAvailable);
            sb.AppendLine("If &" + variableIncreaseStep);
            sb.AppendLine(string.Format("&{0} +=1", variableWizardStep));
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("If &{0} > 1", variableWizardStep));
            sb.AppendLine(string.Format("&{0} -=1", variableWizardStep));
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("&{0} = True", variableIncreaseStep));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
            sb.AppendLine("EndDo");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("LoadStep")));

            return sb.ToString();
        }

        // Assumes the current step is available, then evaluates only the condition of the step at
        // &WizardStep, by position. Steps without a condition have no case and stay available.
        // Returns null when no step has a condition.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            StringBuilder sb = null;
            if (this.ShouldContainConditionalStep())
            {
                int count;
                string variableWizardStep = (string)this.GetVariableNameFromId("WizardStep");

                sb = new StringBuilder();
                sb.AppendLine($"&{this.GetVariableNameFromId("IsWizardStepAvailable")} = True");
                sb.AppendLine("Do Case");
                count = 0;
                foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    count++;
                    if (wizardStep.HasCondition)
                    {
                        sb.AppendLine($"Case &{variableWizardStep} = {count}");
                        this.DisableStepCode(sb, wizardStep, "&" + variableWizardStep);
                    }
                }
                sb.AppendLine("EndCase");

            }
            else
            {
                return null;
            }

            return sb.ToString();
        }

        // Only guidance text; LoadStep calls it in the completion case, after the steps control is
        // marked completed.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public String GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }
        // &WizardData is the parameter of the GlobalWizardNext event, as returned by
        // GetMethodParameters, and the wizard SDT is rebuilt from that JSON.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.FromJson(&{1})", (string)this.GetVariableNameFromId("WizardSDT"), (string)this.GetVariableNameFromId("WizardData")));
        }


        // Runs the step's own IsStepAvailable event and copies &IsWizardStepAvailable into the
        // Steps item at indexCode. indexCode may be a literal position or a variable reference
        // such as &WizardStep.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            var stepAvailabeMethod = wizardStep.GetEventNameFromId("IsStepAvailable");
            sb.AppendLine(string.Format("Do {0}", stepAvailabeMethod));
            sb.AppendLine(string.Format("&{0}.Item({1}).Available = &{2}", (string)this.GetVariableNameFromId("Steps"), indexCode, (string)this.GetVariableNameFromId("IsWizardStepAvailable")));
        }

        // The Cancel event body is a single return, generated only when the layout has a Cancel
        // action. Otherwise null is returned.
        [BaseDesignerNodeMethodImplementer("Cancel")]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                var sb = new StringBuilder();
                sb.AppendLine("return");
                return sb.ToString();
            }

            return null;
        }

        // Previous only delegates to DoPrevious.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoPrevious")));
            return sb.ToString();
        }

        // Next and Finish produce identical code. Whether a step advances or the wizard finishes
        // is settled by &IsFinish, which LoadStep sets on the last step.
        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoNext")));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            string eventName = GetEventNameFromId("DoNext");
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Do {0}", eventName));
            return sb.ToString();
        }


        // Only the GlobalWizardNext handler takes a parameter, &WizardData, which LoadSDTCode
        // reads. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
            {
                return string.Format("&{0}", GetVariableNameFromId("WizardData"));
            }

            return null;
        }

        // Collapsing is shared card behavior, so the body comes from CardComponentGeneratorHelper.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        // Clicks on the title and on the collapse image get the same generated body.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
        }

        // False for every method, whatever its id.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the variable names used in the layout's events to this instance's variables. For
        // example, &Steps becomes "&" plus the Steps_{InternalName} name.
        // GetMappedSourceFromLayout applies this map.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                { "&Steps", "&" + this.GetVariableNameFromId("Steps") },
                { "&StepNumber", "&" + this.GetVariableNameFromId("StepNumber") }
            };
        }

        // Only the layout's 'GoToStep' call is redirected, to this node's own GoToStep subroutine.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                { GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep") }
            };
        }

        // Wraps the name in single quotes, so GoToStep gives 'GoToStep', the form that the layout
        // source and the Do pattern use.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        // Each method in the layout web panel's events source, other than 'GoToStep', becomes a
        // Finality method. Its name pattern is built from the control map of the layout's web
        // form. The result is empty when no layout resolves or the source is blank.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            WebPanel layoutWebPanel = GetLayoutObjectWebPanel();
            if (layoutWebPanel != null)
            {
                string source = layoutWebPanel.Parts.Get<EventsPart>().Source;
                XmlDocument wizardLayoutDoc = new XmlDocument();
                wizardLayoutDoc.LoadXml(GetWizardLayoutMainNode(layoutWebPanel.WebForm.Document).OuterXml);
                Dictionary<string, string> controlMap = GetControlMap(layoutWebPanel.WebForm.Document);

                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    foreach (CodeFragment fragment in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        MethodCode methodCode = (MethodCode)fragment;
                        // 'GoToStep' is skipped because the class already declares GoToStep, and
                        // GetMethodNameTransformationMap points layout calls at it.
                        if (methodCode.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(methodCode.Name, methodCode.Type, MethodVisibilityType_Enum.Finality, CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, methodCode.HasParentheses));
                        }
                    }
                }
            }
            return methods;
        }

        // Returns the source of the first layout method whose name equals the method's InternalId,
        // remapped for this instance.
        public override string GetMethod(MethodDefAttribute method)
        {
            BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            MethodCode methodCode = fragments.FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;
            return GetMappedSourceFromLayout(methodCode?.Source);
        }

        // Three regex passes run in order: control names, variable names, then quoted event names
        // after Do. For example, "Do 'GoToStep'" becomes a call to this instance's GoToStep event.
        // The control map is taken from the root node's GridLayout, not from the layout panel.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument wizardLayoutDoc = null;
            Dictionary<string, string> eventMap = null;
            Dictionary<string, string> varMap = null;
            Dictionary<string, string> controlMap = null;

            wizardLayoutDoc = new XmlDocument();
            wizardLayoutDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);
            controlMap = GetControlMap(wizardLayoutDoc);
            varMap = this.GetVariableNameMap();
            eventMap = this.GetMethodNameTransformationMap();

            // The control pattern considers a word only when a non-word character sits on each
            // side of it. The variable pattern needs & and a letter, and the event pattern needs
            // Do, whitespace and a quoted name.
            return Regex.Replace(
                    Regex.Replace(
                            Regex.Replace(source,
                                "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?",//only to replace variable names
                            new ControlMatchEvaluator(varMap).Evaluator),
                        "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", //only to replace event names
                        new ControlMatchEvaluator(eventMap).Evaluator);
        }
        // The loop searches the document over and over with an XPath built from the growing name
        // list. Each hit records its controlName against the instance name from GetNewControlName,
        // and the new name is added to the list. The loop ends once the XPath finds no node.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            var controlNames = GetUsedControlNames();
            var controlMap = new Dictionary<string, string>();
            bool hasModifiedStructure = true;

            while (hasModifiedStructure)
            {
                hasModifiedStructure = false;

                // Use the XPath expression that searchs for a control name that is actually being used in this instance
                XmlNode node = wizardLayoutDoc.SelectSingleNode(Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebFormHelper.GetChangedControlNamesXPath(controlNames));

                if (node != null)
                {
                    hasModifiedStructure = true;
                    String originalControlName = node.Attributes["controlName"].Value;
                    String maskedControlName = WebFormHelper.GetNewControlName(originalControlName, InternalName);

                    controlMap[originalControlName] = maskedControlName;
                    // Adding the new name changes the XPath built on the next pass, which lets the
                    // loop move on to other controls.
                    controlNames.Add(maskedControlName);
                }
            }

            //WizardStep User control
            controlMap["K2BWizardSteps"] = base.GetControlNameFromId("K2BWizardStepsUC");

            return controlMap;
        }

        // Collects each step's web component, skipping steps without one, in child order, then the
        // AfterCompletePanel when it resolves in the model.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            var panels = new BaseCollection<WebPanel>();


            var steps = base.GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (var s in steps.GetChildrenByType<WizardStepNode>())
                {
                    if (s.WebComponent != null)
                        panels.Add(s.WebComponent.GetKBObject(base.FormDesignerPart.Model) as WebPanel);
                }
            }

            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) != null)
            {
                panels.Add(AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) as WebPanel);
            }


            return panels;
        }
        public override int GetHelpPageId() { return 21509; }
    }
}
