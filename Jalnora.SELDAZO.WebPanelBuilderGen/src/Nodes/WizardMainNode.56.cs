/*
 * Builds a wizard section for a web panel designer: the form XML shown on the page and the event
 * code that drives moving between steps. At form generation it reads the configured layout web
 * panel's form XML, takes its TableMainWizard table, renames that table's controls with the node's
 * internal name, and swaps placeholders for the attributes section, the step web component and the
 * wizard buttons. The class attributes declare the methods, controls and variables, and the
 * generator methods emit subroutines that share the step counter, the Steps collection, the
 * IsFinish flag and the wizard data. Start code sets step 1, builds the Steps list and loads the
 * step, through a conditional controller when any step has a condition. Events written in the
 * layout panel are copied in as dynamic methods, with control, variable and method names remapped
 * to this node.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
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
using SELDAZO.Packages.SELDAZOCommonProperties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef entry pairs an ID (first argument) with a name
    // pattern containing {InternalName}. The generator methods below refer to entries only by that
    // ID through GetEventNameFromId, GetControlNameFromId and GetVariableNameFromId. Renaming an
    // ID here means renaming every string literal that uses it, or the lookups will no longer
    // match.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

    //Methods
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("GoToStep", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    // Methods for Implementers
    [MethodDef("Cancel", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.SourceGXEvent, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.SourceGXMethod, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]

    //Controls
    [ControlDef("TitleCell", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    // Controls for implementers
    [ControlDef("WizardStepComponent", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.LinksControl, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]

    // Variables
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]

    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        public override string InternalCaption
        {
            get { return "Wizard"; }
        }

        // An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty. It
        // also selects which default class GetDefaultValue gives SectionClass.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // The default comes from the WizardIcon designer setting through GetDefaultValue. The
        // property is visible only under the abstract web form generator and with a non-empty
        // Title.
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Visible only under the abstract web form generator with a Title. It also gates the
        // visibility of StartCollapsed.
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Visible only when the abstract web form generator is in use, Title is non-empty and
        // Collapsible is true. All three conditions are checked in that order in
        // IsVisibleProperty.
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // When empty, UpdateDescription removes the Description text block from the generated
        // layout rather than emitting an empty caption.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Required: InternalValidateData reports an error and stops when it is null. GetVariables
        // uses the resolved SDT as the type of the WizardSDT variable, which carries the wizard
        // data between steps.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // The layout web panel whose form supplies the wizard table and whose events supply the
        // dynamic methods. Its default is the WizardMainLayoutObject designer setting. Validation
        // rejects a null reference or one that does not resolve in the model.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Web panel loaded into the step component in the completion case, the one numbered after
        // the last step. It is also listed by GetWizardRelatedPanels.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // When true and the panel resolves to a web panel, GenerateInitializeStepsControlSub adds
        // one more entry to the Steps list for the completion case. Visible only when
        // AfterCompletePanel resolves.
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Caption of the extra step entry. Its default is the after-complete panel's Description,
        // or null when the reference is missing or is not a web panel.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Default class depends on whether Title is empty; see GetDefaultValue. Shown only under
        // the abstract web form generator.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get { return GetClassType("SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        // These accessors each turn a ControlDef ID into the final control name for this node
        // instance. They are used by code outside this class, such as the card component helpers.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return (string)GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return (string)GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return (string)GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return (string)GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return (string)GetControlNameFromId("CollapsibleImage");
        }

        // The ID used here is the same one UpdateMainTable uses when renaming the TableMainWizard
        // table, so this returns the final name of the wizard's main table.
        public string ControlAttributesContainerTable()
        {
            return (string)GetControlNameFromId(TableMainWizadInLayoutName);
        }

        public string EventToggleSubroutine()
        {
            return (string)GetEventNameFromId("ToggleSubroutine");
        }

        // These four values come from the designer-wide settings rather than from node properties,
        // so every node reading them gets the same images and classes.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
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

        // Returns the text form of the SectionClass property, including its default when the
        // property was not set.
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();
        }

        // Returns null when no layout reference is set or when the layout cache has no entry for
        // it. Otherwise it casts the cached layout to WebPanel, which throws InvalidCastException
        // if the layout is some other object type.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
                return null;

            LayoutObject resLayoutObj = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

            if (resLayoutObj == null)
                return null;

            return (WebPanel)resLayoutObj.Layout;
        }

        // The order of the steps matters. ReplaceControlNames must run first because the later
        // steps still locate the placeholders by their layout names (TableMainWizard, Description,
        // Attributes, WizardStepComponent and the button names). Those names are exactly the list
        // GetUsedControlNames supplies. Each Update step then gives its element the node-specific
        // name. Any missing required placeholder raises WebPanelDesignerException, and the whole
        // form generation fails.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder generatedWizardLayout = new StringBuilder();

            // The start and end helpers wrap the wizard table in the same container markup used by
            // the other card components; the two calls must stay paired.
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(generatedWizardLayout, this);

            XmlDocument layoutDocument = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;

            // Validates that Wizard select table exists
            XmlNode layoutMainNode = GetWizardLayoutMainNode(layoutDocument);

            // The layout panel has no table named TableMainWizard, so it cannot serve as a wizard
            // layout. The message names the layout object.
            if (layoutMainNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid,
                                                                 ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
            }

            // Replaces control names to avoid name conflicts 
            ReplaceControlNames(layoutMainNode);

            // Update UCs properties
            UpdateUserControlSDT(layoutMainNode);

            // Update main table properties
            UpdateMainTable(layoutMainNode);

            // Updates description text block
            UpdateDescription(layoutMainNode);

            // Attributes 
            UpdateAttributes(layoutMainNode, webFormPart);

            // Step component
            UpdateWizardStepComponent(layoutMainNode);

            // Updates wizard standard actions to point to node controls. It is necessary for the client events to work
            UpdateWizardStandardActions(layoutMainNode);

            // Adds Wizard main layout node
            generatedWizardLayout.Append(layoutMainNode.OuterXml);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(generatedWizardLayout);

            return generatedWizardLayout.ToString();
        }

        // The XPath starts with //, so it searches the whole document containing the node. It
        // returns the first table whose controlName is TableMainWizard, or null.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        // Rebinds the wizard steps user control in the layout to this node's variables. Each ucw
        // element carries its settings as an XML document stored in the
        // PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. That XML is parsed, edited and serialized
        // back into the attribute. Only the control whose ControlName property equals
        // SELDAZOWizardSteps has its values changed.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            string stepsCustomProperties = null;
            XmlDocument customPropertiesDoc = null;

            foreach (XmlNode ucw in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute customPropertiesAttr = ucw.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                // User controls without the custom properties attribute are left untouched.
                if (customPropertiesAttr == null)
                    continue;

                stepsCustomProperties = customPropertiesAttr.Value;
                customPropertiesDoc = new XmlDocument();
                // LoadXml throws XmlException if the attribute value is not well-formed XML, which
                // aborts form generation.
                customPropertiesDoc.LoadXml(stepsCustomProperties);

                // Steps
                if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                {
                    // The control gets its final node-specific name. Then WizardSteps, CurrentStep
                    // and SelectedStep are bound with a leading & to the Steps, WizardStep and
                    // StepNumber variables. GenerateGoToStepSub reads StepNumber, which this
                    // binding provides.
                    UpdateUserControlProperty(customPropertiesDoc, "ControlName", (string)GetControlNameFromId("SELDAZOWizardStepsUC"));
                    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                }

                // The document is written back even when no property changed, so other user
                // controls' property XML is re-serialized in place.
                customPropertiesAttr.Value = customPropertiesDoc.OuterXml;
            }
        }

        // Finds the first Property whose Name text is exactly ControlName. It compares that
        // property's Value text to controlName with a case-sensitive, ordinal string equality. A
        // missing Name or Value element gives false.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode propValue = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

            if ((propValue != null) && propValue.ParentNode.SelectSingleNode("./Value") != null)
                return propValue.ParentNode.SelectSingleNode("./Value").InnerText == controlName;

            return false;

        }

        // The property name is placed inside the XPath literal, so it must not contain a single
        // quote. When no such property exists nothing changes, and a null newValue is written as
        // an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propValue = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

            if (propValue != null)
                propValue.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
        }

        // Previous, Next and Finish must exist in the layout; UpdateWizardActionInWebForm throws
        // if any is missing. Cancel is optional and is rewired only when present. HasCancelAction
        // runs before the Cancel action is renamed, because after renaming the node no longer
        // matches controlName Cancel.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)GetControlNameFromId("Previous"), (string)GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", (string)GetControlNameFromId("Next"), (string)GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)GetControlNameFromId("Finish"), (string)GetEventNameFromId("Finish"));

            if (HasCancelAction(wizardLayout))
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)GetControlNameFromId("Cancel"), (string)GetEventNameFromId("Cancel"));
        }

        // Reads the layout from the cache again for callers that have no layout node at hand, such
        // as GenerateLoadStepSub and GenerateCancelEvent. This keeps the generated Cancel code
        // consistent with whether the layout defines the button.
        private bool HasCancelAction()
        {
            LayoutObject resLayoutObj = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
            XmlDocument layoutDocument = resLayoutObj.WebFormContent;
            XmlNode layoutMainNode = GetWizardLayoutMainNode(layoutDocument);
            return HasCancelAction(layoutMainNode);
        }

        // True when any action element in the document has controlName Cancel. The check relies on
        // the layout name, so it must run on unrenamed layout XML.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
        }

        // Points the layout's button at this node's control and event names, so the button's click
        // triggers the node's generated event. For example, the Next action gets the final name of
        // the Next control and the final Next event. A missing action throws with the action name
        // in the message.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode node = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

            if (node == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(node, "controlName", newControlName);
            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(node, "onClickEvent", newEvent);
        }

        // Replaces the WizardStepComponent text block placeholder with a web component control
        // named after this node's WizardStepComponent control. The component is created with no
        // object; GenerateLoadStepSub assigns its object at run time.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = null, newContent = null;

            xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
            newContent = WebLayoutHelper.WebComponent((string)GetControlNameFromId("WizardStepComponent"), string.Empty);

            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // When an AttributesNode child exists, its generated form replaces the Attributes
        // placeholder. Otherwise the empty content makes ReplaceLayoutNode remove the placeholder,
        // so no empty block is left.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath = null, newContent = null;

            if (base.GetChildByType<AttributesNode>() != null)
            {
                xPath = "//textblock[@controlName=\"Attributes\"]";
                newContent = base.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                xPath = "//textblock[@controlName=\"Attributes\"]";
                newContent = string.Empty;
            }

            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }

        // Empty or null content removes the nodes matched by xPath, with no check that any exist.
        // Non-empty content requires at least one match, otherwise it throws errorMessage. The
        // content must parse as one XML element. It is imported deep into the layout's document
        // before replacing, because XmlDocument refuses to insert nodes that belong to a different
        // document.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
                return;
            }

            if (wizardLayout.SelectNodes(xPath).Count == 0)
                throw new WebPanelDesignerException(errorMessage);

            XmlDocument tmpDocument = new XmlDocument();
            tmpDocument.LoadXml(newContent);
            XmlNode importedNode = wizardLayout.OwnerDocument.ImportNode(tmpDocument.DocumentElement, true);

            WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), importedNode, wizardLayout);
        }

        // Renames the TableMainWizard table to the node-specific name, throwing when the layout
        // lacks the table.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode wizardMainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

            if (wizardMainTable == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(wizardMainTable, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // A missing Description placeholder throws, using the same message as a missing button
        // with Description as its argument. With text, the block is renamed and gets the caption.
        // Without text, the block is removed from its parent.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            if (descriptionNode == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));

            if (!string.IsNullOrEmpty(Description))
            {
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionNode, "controlName", GetControlNameFromId("Description"));
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionNode, "caption", Description);
            }
            else
                descriptionNode.ParentNode.RemoveChild(descriptionNode);
        }

        // Renames the layout's controls to node-specific forms, using the internal name. The list
        // from GetUsedControlNames is passed as the set of names the later Update steps still look
        // up.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> controlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, controlNames, InternalName);
        }

        // Returns a new list on every call. GetControlMap appends to the list it gets, so a shared
        // instance would grow across calls.
        private List<string> GetUsedControlNames()
        {
            return new List<string>()
            {
                TableMainWizadInLayoutName,
                "Description",
                "Attributes",
                "WizardStepComponent",
                "SELDAZOWizardSteps",
                "Previous",
                "Next",
                "Finish",
                "Cancel"
            };
        }

        // Supplies defaults for the properties marked with BaseDesignerNodeDefaultValueResolver.
        // Any other property name throws with the node's path, so a new resolver attribute needs a
        // case here. For a handled name the method always returns true, even when the value is
        // null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanel panel;
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                    break;

                case "AfterCompletePanelTitle":
                    // The null-conditional operator gives null when no panel is referenced. The as
                    // cast gives null when the referenced object is not a web panel. Either way
                    // the title default becomes null. The model comes from the property bag here,
                    // not from FormDesignerPart.
                    panel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;

                    if (panel != null)
                        value = panel.Description;
                    else
                        value = null;

                    break;

                case "SectionClass":
                    // For example, Title "" uses AttributesSectionWithoutTitleDefaultClass, while
                    // Title "Shipping" uses AttributesSectionWithTitleDefaultClass. Both come from
                    // the designer settings.
                    if (string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    break;

                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        }

        // Answers visibility for the properties marked with BaseDesignerNodeVisibleResolver; any
        // other name throws. isPanelSet resolves AfterCompletePanel against the model on every
        // call, whatever property is asked about. For example, with Title "Steps" and Collapsible
        // false under the abstract generator, IconImage and Collapsible are visible but
        // StartCollapsed is not.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isPanelSet = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
            WebFormNode rootLayoutNode;

            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return isPanelSet;
                case "AfterCompletePanelTitle":
                    return isPanelSet && AfterCompletePanelAsNewStep;
                case "SectionClass":
                    rootLayoutNode = FormDesignerPart.RootElement as WebFormNode;
                    return (rootLayoutNode.WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm);
                case "IconImage":
                case "Collapsible":
                    rootLayoutNode = FormDesignerPart.RootElement as WebFormNode;

                    if (rootLayoutNode.WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm)
                        return false;

                    return !string.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    rootLayoutNode = FormDesignerPart.RootElement as WebFormNode;

                    if (rootLayoutNode.WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm)
                        return false;

                    if (string.IsNullOrEmpty(Title))
                        return false;

                    return Collapsible;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Checks run in a fixed order, and the method returns at the first error, so later
        // problems are not reported until earlier ones are fixed. A missing or unresolvable layout
        // is an error. A layout that is not marked as a layout, or whose layout type is not
        // Wizard, only adds a warning and validation continues. A null SDT is an error. A root
        // layout without smooth UX is an error.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = ResponsiveLayoutObject;
            KBObject layoutObject;

            if (layoutReference == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                    new FormDesignerPosition(this)
                ));
                return false;
            }

            layoutObject = layoutReference.GetKBObject(FormDesignerPart.Model);

            if (layoutObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error,
                    new FormDesignerPosition(this)
                ));
                return false;
            }

            // Only objects flagged with the IsLayout property have their LanviRa_LayoutType read.
            // Other objects go to the else branch and get the "not a basic layout" warning.
            if (layoutObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
            {
                if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning,
                        new FormDesignerPosition(this),
                        new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)
                    ));
                }
            }
            else
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning,
                    new FormDesignerPosition(this),
                    new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)
                ));
            }

            if (SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error,
                    new FormDesignerPosition(this, "SDT"),
                    new UrlPosition("http://docs.example/wiki/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)
                ));
                return false;
            }

            WebFormNode rootLayoutNode = (FormDesignerPart.RootElement as WebFormNode);

            // Wizards are rejected on forms whose root web form node does not report smooth UX.
            // This error message has no designer position attached.
            if (!rootLayoutNode.HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }

            return true;
        }

        // Create step is always offered. The three commands that add attributes are yielded only
        // while the wizard has no AttributesNode child, so these commands can give a wizard at
        // most one attributes section.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();

            if (base.GetChildByType<AttributesNode>() != null)
                yield break;

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
        }

        // True only when a WizardStepsNode child exists and at least one of its WizardStepNode
        // children has a condition. This one test gates the IncreaseStep, IsWizardStepAvailable
        // and AuxIndex variables, the controller and condition subroutines, and which call
        // LoadStepMethodToCall emits. Those pieces must therefore appear together or not at all.
        public bool ShouldContainConditionalStep()
        {
            WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
            if (wizardSteps != null)
                return wizardSteps.GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);

            return false;
        }

        // An iterator, so each variable, including the SDT lookups, is created only as the caller
        // enumerates. The first seven variables are always produced. IsFinish and IsValidWizard
        // are booleans, WizardStep and StepNumber are numeric, and WizardData is a varchar that
        // holds the serialized wizard data.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable isFinishVar = new Variable(varsPart);
            isFinishVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(isFinishVar, "IsFinish");

            Variable wizardStepVar = new Variable(varsPart);
            wizardStepVar.Type = eDBType.NUMERIC;
            yield return new FormVariable(wizardStepVar, "WizardStep");

            Variable stepNumberVar = new Variable(varsPart);
            stepNumberVar.Type = eDBType.NUMERIC;
            yield return new FormVariable(stepNumberVar, "StepNumber");

            Variable wizardDataVariable = new Variable(varsPart);
            wizardDataVariable.Type = eDBType.VARCHAR;
            yield return new FormVariable(wizardDataVariable, "WizardData");

            Variable isValidWizardVar = new Variable(varsPart);
            isValidWizardVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(isValidWizardVar, "IsValidWizard");

            // Sets the WizardSDT variable as a SDT variable
            Variable wizardSDTVariable = new Variable(varsPart);
            // The SDT reference is resolved against the model and typed with the SDT property;
            // LoadSDTCode fills this variable from WizardData.
            CommonHelpers.DefineVariableOnSDT(wizardSDTVariable, SDT.GetKBObject(FormDesignerPart.Model) as SDT);
            yield return new FormVariable(wizardSDTVariable, "WizardSDT");

            // Steps is typed on the SDT named SELDAZOWizardSteps, and Step on its
            // SELDAZOWizardStepsItem level. The generated code relies on the item having
            // StepNumber, StepName and Available members.
            SDT wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new Architecture.Common.Objects.QualifiedName("SELDAZOWizardSteps"));

            // Sets the Steps variable as a SDT type variable with its structure
            Variable stepsVar = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDT(stepsVar, wizardStepsSDT);
            yield return new FormVariable(stepsVar, "Steps");

            Variable stepVar = new Variable(varsPart);
            CommonHelpers.DefineVariableOnSDTLevel(stepVar, wizardStepsSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(stepVar, "Step");

            // The remaining three variables are needed only by the conditional step controller.
            if (!ShouldContainConditionalStep())
                yield break;

            Variable increaseStepVar = new Variable(varsPart);
            increaseStepVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(increaseStepVar, "IncreaseStep");

            Variable isWizardStepAvailableVar = new Variable(varsPart);
            isWizardStepAvailableVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(isWizardStepAvailableVar, "IsWizardStepAvailable");

            Variable auxIndexVar = new Variable(varsPart);
            auxIndexVar.Type = eDBType.NUMERIC;
            yield return new FormVariable(auxIndexVar, "AuxIndex");
        }

        // Emits the call that loads the current step. With conditional steps it first sets
        // IncreaseStep and calls the controller, which skips unavailable steps in that direction.
        // For example, increaseStep true writes "&<IncreaseStep name> = True", because
        // bool.ToString gives True or False. Without conditional steps it calls LoadStep directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
            }
            else
                sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
        }

        // Start sequence: shared card initialization, WizardStep = 1, and the steps control marked
        // not completed. Then the Steps list is built before anything reads it, and the user's
        // InitializeWizardSDT hook runs before the first component receives the data. The load
        // uses increaseStep true, so an unavailable first step is skipped forward.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);

            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");

            sb.AppendLine((string)GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");

            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));

            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));

            LoadStepMethodToCall(sb, true);

        }

        /// <summary>
        /// Generates the code of the "InitializeStepsControl" event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            // Emits code that rebuilds Steps from the WizardStepNode children in order. Steps are
            // numbered from 1, captioned with each step's Title, and all start as available.
            // Without a WizardStepsNode only the empty collection is created.
            StringBuilder sb = new StringBuilder();
            string wizardStepsVarName = (string)GetVariableNameFromId("Steps");
            string wizardStepVarName = (string)GetVariableNameFromId("Step");
            int stepNumber;

            sb.AppendLine("&" + wizardStepsVarName + " = new()");

            stepNumber = 1;

            WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();

            if (wizardStepsNode == null)
                return sb.ToString();

            foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
            {
                sb.AppendLine("&" + wizardStepVarName + " = new()");

                sb.AppendLine(String.Format("&{0}.StepNumber = {1}", wizardStepVarName, stepNumber));

                sb.AppendLine("&" + wizardStepVarName + ".StepName = \"" + wizardStep.Title + "\"");

                sb.AppendLine("&" + wizardStepVarName + ".Available = True");

                sb.AppendLine("&" + wizardStepsVarName + ".Add(&" + wizardStepVarName + ")");

                // After the loop stepNumber is the step count plus one, the number the optional
                // completion entry uses. For example, three steps give entries 1, 2 and 3, and the
                // after-complete entry gets 4.
                stepNumber++;
            }

            // The extra entry requires both the flag and a reference that resolves to a web panel.
            // This matches the completion case that GenerateLoadStepSub always emits as count plus
            // one.
            if (AfterCompletePanelAsNewStep && (AfterCompletePanel != null) && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null))
            {
                sb.AppendLine("&" + wizardStepVarName + " = new()");

                sb.AppendLine(String.Format("&{0}.StepNumber = {1}", wizardStepVarName, stepNumber));

                sb.AppendLine("&" + wizardStepVarName + ".StepName = \"" + AfterCompletePanelTitle + "\"");

                sb.AppendLine("&" + wizardStepVarName + ".Available = True");

                sb.AppendLine("&" + wizardStepsVarName + ".Add(&" + wizardStepVarName + ")");
            }

            return sb.ToString();
        }

        // The generated body is only explanatory comments; it is a public hook for user code,
        // called once from AppendStartCode before the first step loads.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }

        // Emits the LoadStep subroutine. It first resets the buttons: Next and Previous shown,
        // Finish hidden, IsFinish false, and Cancel shown when present. A Do Case on WizardStep
        // then loads the matching step's component and adjusts the buttons. Case count plus one is
        // the completion state. The user's LoadStep hook always runs last, after the Case.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string userControlName = (string)GetControlNameFromId("SELDAZOWizardStepsUC");
            string stepComponentControlName = (string)GetControlNameFromId("WizardStepComponent");
            int stepNumber;

            string nextControlName = (string)GetControlNameFromId("Next");
            string previousControlName = (string)GetControlNameFromId("Previous");
            string finishControlName = (string)GetControlNameFromId("Finish");

            bool hasCancelAction = HasCancelAction();
            string cancelControlName;

            if (hasCancelAction)
                cancelControlName = (string)GetControlNameFromId("Cancel");
            else
                cancelControlName = string.Empty;

            // Holds the text "<WizardSDT name>.ToJson()". The Create calls below prefix it with &,
            // so each step component receives the wizard data serialized as JSON.
            string dataToUserControl = (string)(GetVariableNameFromId("WizardSDT") + ".ToJson()");

            sb.AppendLine(nextControlName + ".Visible = True");

            sb.AppendLine(previousControlName + ".Visible = True");

            sb.AppendLine(finishControlName + ".Visible = False");

            sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");

            if (hasCancelAction)
                sb.AppendLine(cancelControlName + ".Visible = True");

            sb.AppendLine("Do Case");

            WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();
            stepNumber = 1;
            // Counts the step children up front so the loop can recognise the last step. A missing
            // steps node gives 0.
            int stepCount = wizardStepsNode?.GetChildrenByType<WizardStepNode>().Count() ?? 0;

            if (wizardStepsNode != null)
            {
                foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));

                    // Each case creates the step's web component by qualified name, passing the
                    // JSON wizard data.
                    sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", stepComponentControlName, wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, dataToUserControl));

                    // The first-step and last-step checks are independent. A single-step wizard
                    // hides Previous and also switches straight to the Finish state.
                    if (stepNumber == 1)
                        sb.AppendLine(previousControlName + ".Visible = False");

                    // On the last step Next gives way to Finish, and IsFinish = True tells the
                    // GlobalWizardNext handler to validate and complete. For example, with 3
                    // steps, Case 3 hides Next, shows Finish and sets IsFinish.
                    if (stepNumber == stepCount)
                    {
                        sb.AppendLine(nextControlName + ".Visible = False");

                        sb.AppendLine(finishControlName + ".Visible = True");

                        sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
                    }

                    stepNumber++;
                }

                // The completion case is numbered count plus one. The GlobalWizardNext handler
                // jumps there after a valid finish. For example, three steps make it Case 4.
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));

                // The after-complete panel is shown in the step component only when its reference
                // resolves in the model.
                if ((AfterCompletePanel != null) && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null))
                {
                    sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", stepComponentControlName, AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, dataToUserControl));
                }

                if (hasCancelAction)
                    sb.AppendLine(cancelControlName + ".Visible = False");

                sb.AppendLine(nextControlName + ".Visible = False");

                sb.AppendLine(previousControlName + ".Visible = False");

                // Marking the steps user control completed and hiding the navigation buttons
                // leaves no way to move back from the completion state. The user's after-complete
                // hook runs last in this case.
                sb.AppendLine(userControlName + ".WizardCompleted = True");

                sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));

                sb.AppendLine("EndCase");
            }

            // Emitted outside the Case, so the user hook also runs when there are no steps and no
            // Case block was generated.
            sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Emits the handler for the global WizardNext event, which receives WizardData as its
        // parameter (see GetMethodParameters). It first deserializes WizardData into WizardSDT and
        // appends the root node's own wizard data loading. On the last step (IsFinish) it runs the
        // user validation hook and, if still valid, jumps to the completion case. Otherwise it
        // advances one step. For example, with three steps, Next on step 1 loads step 2, while a
        // valid finish on step 3 sets WizardStep to 4.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string isFinish = (string)GetVariableNameFromId("IsFinish");
            WebFormNode rootLayoutNode;
            WizardStepsNode wizardSteps;

            string wizardStepVariable = (string)GetVariableNameFromId("WizardStep");

            // The data must be deserialized before the validation hook and the next step's Create
            // call read WizardSDT.
            LoadSDTCode(sb);

            rootLayoutNode = (FormDesignerPart.RootElement as WebFormNode);
            rootLayoutNode.AppendWizardSDTLoad(sb);

            sb.AppendLine("If &" + isFinish);

            // IsValidWizard is reset to True before each finish attempt, so only the user hook can
            // veto it by setting False.
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");

            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));

            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

            wizardSteps = base.GetChildByType<WizardStepsNode>();

            // Without a steps node no jump is emitted and WizardStep keeps its value. In that case
            // LoadStep has no Case and never sets IsFinish.
            if (wizardSteps != null)
                sb.AppendLine(String.Format("&{0} = {1}", wizardStepVariable, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));

            LoadStepMethodToCall(sb, true);

            sb.AppendLine("EndIf"); // !isFinalStepValid


            sb.AppendLine("Else");
            // Moves forward by one. The load below uses increaseStep true, so the conditional
            // controller, when present, skips further forward past unavailable steps.
            sb.AppendLine("&" + wizardStepVariable + "=  &" + wizardStepVariable + " + 1");

            sb.AppendLine("&" + isFinish + " = False");

            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));

            sb.AppendLine("EndIf"); // !isValid

            // The root node appends the refresh of related grids at the end of the handler, after
            // both branches.
            rootLayoutNode.AppendRelatedGridRefreshInWizard(sb);

            return sb.ToString();
        }

        // The generated body is only a comment; it marks where user code runs after each non-final
        // advance.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }

        // The generated body is only explanatory comments. User code placed here can cancel
        // completion by setting IsValidWizard to False.
        [BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();


            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");

            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");

            return sb.ToString();
        }

        // Raises the global confirm event instead of changing WizardStep. Advancing and finishing
        // are emitted in the GlobalWizardNext handler, which is why Next and Finish both route
        // through this subroutine.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Emits a step back that never goes below 1, loading with increaseStep false so the
        // conditional controller searches backward. For example, on step 3 it loads step 2; on
        // step 1 it does nothing.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepVariable = (string)GetVariableNameFromId("WizardStep");

            sb.AppendLine("If &" + wizardStepVariable + " > 1");

            sb.AppendLine(" &" + wizardStepVariable + " =  &" + wizardStepVariable + " - 1");

            LoadStepMethodToCall(sb, false);

            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Emits the jump requested through StepNumber, which the steps user control binds as
        // SelectedStep. A higher target only calls DoNext, so forward moves go one step at a time
        // through the confirm path. A lower target is assigned directly and loaded backward. For
        // example, on step 3, selecting 5 runs DoNext, selecting 1 loads step 1, and selecting 3
        // does nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepControlVar = (string)GetVariableNameFromId("WizardStep");
            string stepNumberToReach = (string)GetVariableNameFromId("StepNumber");

            sb.AppendLine(String.Format("If &{0} > &{1}", stepNumberToReach, stepControlVar));

            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

            sb.AppendLine("Else");

            sb.AppendLine(String.Format("If &{0} < &{1}", stepNumberToReach, stepControlVar));

            sb.AppendLine(String.Format("&{0} = &{1}", stepControlVar, stepNumberToReach));

            LoadStepMethodToCall(sb, false);

            sb.AppendLine("EndIf");

            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Returns null when no step has a condition, so nothing is generated. The emitted code
        // first handles a backward move (IncreaseStep false): it marks every step after the
        // current one as available again, counting positions with AuxIndex. Next, steps whose
        // condition is checked Always are re-evaluated by fixed index. Then, while the current
        // step is unavailable, it moves one step in the chosen direction (not below 1) and checks
        // again. Finally it calls LoadStep.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
        public string LoadConditionalStepController()
        {
            if (!ShouldContainConditionalStep())
                return null;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));

            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");

            sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));

            sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");

            sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));

            sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");

            sb.AppendLine("EndIf");

            sb.AppendLine("EndFor");

            sb.AppendLine("EndIf");

            int stepIndex = 0;

            // The GetChildByType result is not null here because ShouldContainConditionalStep
            // returned true above, which requires the steps node.
            foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                stepIndex++;

                // Steps whose condition is checked Always are re-evaluated on every load using
                // their literal position, such as Item(2). Other conditional steps are evaluated
                // only when the wizard reaches them, through CheckConditionsInSteps.
                if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");

                    DisableStepCode(sb, wizardStep, stepIndex.ToString());
                }
            }

            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));

            // For example, with steps 1 to 4 where step 2 is unavailable, Next from step 1 sets
            // WizardStep to 2. The check fails, so WizardStep becomes 3, which has no condition
            // and is loaded. Going back from 3 the same loop lands on 1.
            sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));

            sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));

            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");

            sb.AppendLine("Else");

            sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");

            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");

            sb.AppendLine("EndIf");

            sb.AppendLine("EndIf");

            sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));

            sb.AppendLine("EndDo");

            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

            return sb.ToString();
        }


        // Emits the check for the current step only. IsWizardStepAvailable starts True, so a step
        // with no Case, one without a condition, counts as available. Each conditional step gets a
        // Case on its position. That Case runs the step's availability event and stores the result
        // in the Steps item at &WizardStep. Without conditional steps it returns null.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
        public string CheckConditionsInStepsSub()
        {
            if (ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                int index = 0;

                sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");

                sb.AppendLine("Do Case");

                foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    index++;

                    if (wizardStep.HasCondition)
                    {
                        sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));

                        DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
                    }
                }

                sb.AppendLine("EndCase");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // The generated body is only a comment; this hook runs at the end of the completion case
        // in LoadStep.
        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Deserializes the WizardData event parameter into WizardSDT.
        // GenerateGlobalWizardNextEvent calls this first, before WizardSDT is read.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
        }

        // Runs the step's own IsStepAvailable event, then copies IsWizardStepAvailable into the
        // Available flag of the Steps item. indexCode is either a literal position such as "2" or
        // the WizardStep variable reference. For example, "2" gives ".Item(2).Available =
        // &<IsWizardStepAvailable name>".
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            string stepsVariable = (string)GetVariableNameFromId("Steps");
            string isWizardStepAvailable = (string)GetVariableNameFromId("IsWizardStepAvailable");
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + stepsVariable + ".Item(" + indexCode + ").Available = &" + isWizardStepAvailable);
        }

        /// <summary>
        /// Source code for Cancel event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("Cancel")]
        public string GenerateCancelEvent()
        {
            // Returns null when the layout has no Cancel action. Otherwise the generated event
            // only contains a return statement.
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("return");

                return sb.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Source code for previous event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Routes through DoPrevious, which holds the step-1 guard.
            sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));

            return sb.ToString();
        }

        /// <summary>
        /// Source code for Next event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Next and Finish share the DoNext path; the GlobalWizardNext handler decides between
            // advancing and finishing from IsFinish.
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

            return sb.ToString();
        }

        /// <summary>
        /// Source code for Finish event.
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Finish produces the same code as Next. Completion depends on IsFinish being True,
            // which LoadStep sets only on the last step.
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

            return sb.ToString();
        }

        // Only GlobalWizardNext takes a parameter, the WizardData variable, which LoadSDTCode then
        // deserializes. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
            {
                return "&" + GetVariableNameFromId("WizardData");
            }
            else
                return null;
        }

        // Collapsing is delegated to the card component helper shared with the other card nodes,
        // using this node's controls and settings.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        // The title text block click and the collapsible image click both get the same generated
        // code from the card helper.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
        }

        // Maps the layout's &Steps and &StepNumber to this node's variables when layout event code
        // is copied. For example, "&Steps" becomes "&" plus the resolved Steps name. Other layout
        // variables are left as written.
        public Dictionary<string, string> GetVariableNameMap()
        {
            return new Dictionary<string, string>
            {
                { $"&Steps", $"&{base.GetVariableNameFromId("Steps")}" },
                { $"&StepNumber", $"&{base.GetVariableNameFromId("StepNumber")}" }
            };
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Maps the quoted layout subroutine name 'GoToStep' to this node's GoToStep event. The
        // third regex in GetMappedSourceFromLayout matches "Do '...'" and uses this map, so layout
        // calls reach the node's own subroutine.
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            return new Dictionary<string, string>
            {
                { GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
            };
        }

        // Wraps the name in single quotes, as subroutine names appear in event source; "GoToStep"
        // becomes "'GoToStep'".
        public string GetWizardLayoutEvent(string internalName)
        {
            return $"'{internalName}'";
        }

        // Turns each method in the layout web panel's events source into a private method
        // definition for this node, with its final name built from the control map. 'GoToStep' is
        // left out because this node generates its own and remaps calls to it. A missing layout or
        // whitespace-only events source gives an empty collection.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();
            WebPanel wizardLayout = GetLayoutObjectWebPanel();

            if (wizardLayout != null)
            {
                string eventsSource = wizardLayout.Parts.Get<EventsPart>().Source;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(GetWizardLayoutMainNode(wizardLayout.WebForm.Document).OuterXml);

                // The control map is built from the layout panel's own form document, so event
                // names that mention layout controls resolve to the renamed controls.
                Dictionary<string, string> controlMap = GetControlMap(wizardLayout.WebForm.Document);

                if (!string.IsNullOrEmpty(eventsSource.Trim()))
                {
                    var methods = CodeFragment.GetParsedEventLines(eventsSource).Where(c => c is MethodCode);

                    foreach (CodeFragment codeFragment in methods)
                    {
                        MethodCode method = (MethodCode)codeFragment;

                        if (method.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            MethodDefAttribute attribute = new MethodDefAttribute(method.Name, method.Type,
                                                     MethodVisibilityType_Enum.Private,
                                                     CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses);
                            dynamicMethods.Add(attribute);
                        }
                    }
                }
            }
            return dynamicMethods;
        }

        // Finds the first parsed method in the layout's events whose name equals the definition's
        // InternalId. GetDynamicMethods created those definitions with the method name as ID. It
        // then returns the source with control, variable and method names remapped to this node.
        public override string GetMethod(MethodDefAttribute method)
        {
            BaseCollection<CodeFragment> methods = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
            MethodCode wzMethod = methods.FirstOrDefault(m => (m is MethodCode) && ((m as MethodCode).Name == method.InternalId)) as MethodCode;
            return GetMappedSourceFromLayout(wzMethod?.Source);
        }

        // The three passes run in a fixed order, each passing its matches to a
        // ControlMatchEvaluator over one map. The first pass covers words between two non-word
        // characters, for controls. The second covers &identifiers, for variables. The third
        // covers text in single or double quotes after Do, for subroutine calls. The control map
        // here comes from the root element's GridLayout, not from the layout panel.
        internal string GetMappedSourceFromLayout(string source)
        {
            Dictionary<string, string> controlMap;
            Dictionary<string, string> variableMap;
            Dictionary<string, string> methodMap;
            XmlDocument wizardLayout;

            wizardLayout = new XmlDocument();
            wizardLayout.LoadXml((FormDesignerPart.RootElement as WebFormNode).GridLayout);

            controlMap = GetControlMap(wizardLayout);
            variableMap = GetVariableNameMap();
            methodMap = GetMethodNameTransformationMap();

            return Regex.Replace(Regex.Replace(Regex.Replace(source,
                                                            @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator),
                                                             @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator),
                                                             @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
        }

        // Repeatedly asks WebFormHelper for one control node matching its XPath over the current
        // name list, and maps the node's name to its node-specific form. Each new name is appended
        // to the list, and the loop ends when the XPath finds nothing. The steps user control's
        // layout name is then set explicitly, overriding any earlier mapping.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> onlyUsedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlNames = new Dictionary<string, string>();

            bool addedNames = true;

            while (addedNames)
            {
                addedNames = false;
                XmlNode changedControlNamesNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(onlyUsedControlNames));

                if (changedControlNamesNode != null)
                {
                    addedNames = true;

                    String controlName = changedControlNamesNode.Attributes["controlName"].Value;

                    String newControlName = WebFormHelper.GetNewControlName(controlName, InternalName);

                    controlNames[controlName] = newControlName;
                    onlyUsedControlNames.Add(newControlName);
                }
            }

            controlNames["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");

            return controlNames;
        }

        // Collects the step web components in step order, skipping steps without a reference, then
        // the after-complete panel when it resolves. Each reference is cast to WebPanel with as.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            var relatedPanels = new BaseCollection<WebPanel>();
            WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();

            if (wizardSteps != null)
            {
                foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStepNode.WebComponent != null)
                    {
                        relatedPanels.Add(wizardStepNode.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
                    }
                }
            }

            if ((AfterCompletePanel != null) && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null))
            {
                relatedPanels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }

            return relatedPanels;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
