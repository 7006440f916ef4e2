using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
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
	// Every control, variable and method pattern here contains {InternalName} except
	// GlobalWizardNext and U_GlobalWizardNext, so those two resolve to the same name for every
	// wizard node while all other generated names differ per node. The string ids used throughout
	// the class, such as Next, WizardStep or DoPrevious, are the first arguments of these
	// attributes.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.InternalUse, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.InternalUse, "TableMainWizard_{InternalName}")]
	[ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "TitleCell_Title_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "TitleContainerTable_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Icon_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "TextBlock_Title_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "CollapsibleImage_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Description_{InternalName}")]

    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "StepComponent_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "SELDAZOWizardStepsUC_{InternalName}")]

    //Buttons
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Previous_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Next_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Finish_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalUse, "Cancel_{InternalName}")]
    
    [MethodDef("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'GoToStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "GlobalEvents.SELDAZO_WizardNext")]
    //Cancel Event
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Cancel({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Next({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Finish({InternalName})'")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "TextBlock_Title_{InternalName}.Click")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'ToggleCollapsibleSection({InternalName})'")]

    [VariableDef("WizardData", VariableVisibilityType_Enum.InternalUse, "WizardData_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.InternalUse, "WizardStep_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.InternalUse, "StepNumber_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.InternalUse, "Step_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.InternalUse, "Steps_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.InternalUse, "Index_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.InternalUse, "IncreaseStep_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.InternalUse, "IsValid_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.InternalUse, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.InternalUse, "WizardSDT_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.InternalUse, "IsFinish_{InternalName}")]

    [MethodDef("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'LoadStep({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'DoNext({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.InternalUse, "'DoPrevious({InternalName})'")]
    
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Properites

        public override string InternalCaption
        {
            get
            {
                return "Wizard";
            }
        }

		// A non-empty Title makes IconImage, Collapsible and StartCollapsed visible and switches
		// the SectionClass default to the with-title class; see IsVisibleProperty and
		// GetDefaultValue.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		// The default comes from the designer settings' WizardIcon through GetDefaultValue; the
		// property is visible only under the responsive generator and only when Title is set.
		[NodePropertyDefinition]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Title")]		 
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference IconImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				SetPropertyValue("IconImage", value);
			}
		}

        // Visible only when the root form uses the responsive generator, Title is set and
        // Collapsible is true.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                SetPropertyValue("StartCollapsed", value);
            }
        }

        // Visible only under the responsive generator when Title is set; StartCollapsed depends on
        // it.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get
            {
                return GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                SetPropertyValue("Collapsible", value);
            }
        }

        // An empty Description removes the description text block from the generated form instead
        // of leaving it blank; see UpdateDescription.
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
                SetPropertyValue("Description", value);
            }
        }

        // Gives the structure of the WizardSDT variable that carries the data shared by all steps;
        // validation reports an error and stops when this is not set.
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
                SetPropertyValue("SDT", value);
            }
        }

        // Layout web panel whose TableMainWizard table becomes this node's form and whose events
        // become dynamic methods; defaults to the settings' WizardMainLayoutObject.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference ResponsiveLayoutObject
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
			}
			set
			{
				SetPropertyValue("ResponsiveLayoutObject", value);
			}
		}

        // Loaded into the step component by the completion case that follows the last step,
        // whether or not AfterCompletePanelAsNewStep is set; that flag only adds it as an item of
        // the steps control.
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
                SetPropertyValue("AfterCompletePanel", value);
            }
        }

        // Visible only when AfterCompletePanel resolves to an object in the model.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get
            {
                return GetPropertyValue<bool>("AfterCompletePanelAsNewStep");
            }
            set
            {
                SetPropertyValue("AfterCompletePanelAsNewStep", value);
            }
        }

        // Name of the extra step item; defaults to the after-complete panel's Description and is
        // visible only when that panel resolves and AfterCompletePanelAsNewStep is true.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get
            {
                return GetPropertyValue<string>("AfterCompletePanelTitle");
            }
            set
            {
                SetPropertyValue("AfterCompletePanelTitle", value);
            }
        }

		// Defaults to the settings' with-title or without-title section class, chosen by Title;
		// visible only under the responsive generator.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
			get { return GetClassType("SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		#endregion

		#region Methods

		#region Generating

        // Each accessor returns the generated name of one declared control, so form XML and event
        // code produced in different places refer to the same names.
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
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

        public string ControlTitleTextBlock()
        {
            return GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return GetControlNameFromId("CollapsibleImage");
        }

        // Uses the same TableMainWizadInLayoutName id that UpdateMainTable uses to rename the main
        // table, so both resolve to one name.
        public string ControlAttributesContainerTable()
        {
            return GetControlNameFromId(TableMainWizadInLayoutName);
        }

        public string EventToggleSubroutine()
        {
            return GetEventNameFromId("ToggleSubroutine");
        }

        // The collapsible images and theme classes come from the shared web panel designer
        // settings rather than from this node, so every wizard in the same form gets the same
        // values.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
        }

        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();
        }

        // Returns null when no layout reference is set or the cache has no layout for it;
        // GetDynamicMethods relies on that null to skip parsing.
        public WebPanel GetLayoutObjectWebPanel()
        {
            LayoutObject layout = null;
            if (this.ResponsiveLayoutObject != null)
                layout = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
            if (layout == null)
                return null;
            return layout.Layout;
        }

		// Edits the main table node of the cached layout's form XML and wraps its outer XML
		// between the card component start and end markup. ReplaceControlNames runs first with the
		// GetUsedControlNames list. The later steps still look up TableMainWizard, Description,
		// Attributes, the buttons and the steps user control by their layout names, so those names
		// must come through the renaming unchanged. Missing required nodes raise a designer
		// exception naming what was not found.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(result, this);

            XmlDocument webPanelXmlDocument = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(webPanelXmlDocument);

            // A layout without a table whose controlName is TableMainWizard cannot be used; the
            // message names the layout object.
            if (wizardLayoutMainNode == null)
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));

            ReplaceControlNames(wizardLayoutMainNode);
            UpdateUserControlSDT(wizardLayoutMainNode);
            UpdateMainTable(wizardLayoutMainNode);
            UpdateDescription(wizardLayoutMainNode);
            // UpdateAttributes asks the AttributesNode child for its own form XML and splices it
            // in place of the Attributes text block.
            UpdateAttributes(wizardLayoutMainNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutMainNode);
            UpdateWizardStandardActions(wizardLayoutMainNode);

            result.Append(wizardLayoutMainNode.OuterXml);
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(result);

            return result.ToString();
        }

        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        }

        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            // The XPath starts with //, so SelectNodes searches the whole owner document, not only
            // the wizard table passed in; the same holds for the other // lookups on wizardLayout
            // in this class.
            foreach (XmlNode ucwNode in wizardLayoutNode.SelectNodes("//ucw"))
            {
                // A user control's custom properties are stored as an XML string in this
                // attribute; controls without it are left untouched.
                XmlAttribute attributeCustomProperties = ucwNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                XmlDocument customPropertiesDoc;
                string customProperties;

                if (attributeCustomProperties == null)
                    continue;

                customProperties = attributeCustomProperties.Value;
                customPropertiesDoc = new XmlDocument();
                customPropertiesDoc.LoadXml(customProperties);

                // Only the steps user control is rebound: its ControlName becomes this node's
                // SELDAZOWizardStepsUC name, and WizardSteps, CurrentStep and SelectedStep point
                // at the Steps, WizardStep and StepNumber variables, prefixed with & as variable
                // references.
                if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
                    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
                    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
                    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
                }

                // The attribute is written back for every parsed control, matched or not, with the
                // re-serialised XML.
                attributeCustomProperties.Value = customPropertiesDoc.OuterXml;
            }
        }

        // Finds the Property whose Name is ControlName and compares its Value text; false when
        // either element is absent.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode nameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

            if (nameNode != null && nameNode.ParentNode.SelectSingleNode("./Value") != null)
                return (nameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName);

            return false;
        }

        // Sets the Value next to the Name that matches property; an absent property is ignored and
        // a null value is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode valueNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (valueNode != null)
            {
                valueNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
            }
        }


        // Previous, Next and Finish must exist in the layout or UpdateWizardActionInWebForm
        // throws; Cancel is rewired only when present. Each action gets this node's control name
        // and click event.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));

            if (HasCancelAction(wizardLayout))
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
        }

        // Reads the layout again from the cache, because the code generators that call this
        // overload, GenerateLoadStepSub and GenerateCancelEvent, have no form XML at hand.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = this.GetWizardLayoutMainNode(wizardLayout);
            return HasCancelAction(wizardLayoutNode);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
        }

        // Looks the action up by its layout control name, so it must run before anything renames
        // the buttons; afterwards the node carries the generated name and onClickEvent.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            var actionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (actionNode == null)
            {
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionNode, "controlName", newControlName);
            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionNode, "onClickEvent", newEvent);
        }

        // The step component text block is replaced by a web component element named after this
        // node's WizardStepComponent control; LoadStep later assigns that control's Object for
        // each step.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xpath;
            string content;

            xpath = "//textblock[@controlName=\"WizardStepComponent\"]";
            content = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);

            ReplaceLayoutNode(wizardLayout, xpath, content, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Without an AttributesNode child the content is empty, and ReplaceLayoutNode then removes
        // the Attributes text block instead of requiring it.
        private void UpdateAttributes(XmlNode wizardLayout, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            string xpath;
            string content;

            xpath = "//textblock[@controlName=\"Attributes\"]";

            if (GetChildByType<AttributesNode>() != null)
            {
                content = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            else
            {
                content = string.Empty;
            }

            ReplaceLayoutNode(wizardLayout, xpath, content, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
        }

        // Empty content removes every node the XPath selects. Otherwise at least one match is
        // required, and the content, parsed as its own XmlDocument, is imported into the layout's
        // document before the replacement, because a node from another XmlDocument cannot be
        // inserted directly.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            XmlDocument doc;
            XmlNode tableNode;

            if (string.IsNullOrEmpty(newContent))
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
            else
            {
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new Exception.WebPanelDesignerException(errorMessage);
                }
                else
                {
                    doc = new XmlDocument();
                    doc.LoadXml(newContent);
                    tableNode = wizardLayout.OwnerDocument.ImportNode(doc.DocumentElement, true);
                    WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), tableNode, wizardLayout);
                }
            }
        }

        // Renames the layout's TableMainWizard table to this node's generated name; after this,
        // GetWizardLayoutMainNode no longer finds it in the same document.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainLayoutTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

            if (mainLayoutTable == null)
            {
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }

            Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(mainLayoutTable, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }

        // With a Description the text block is renamed and its caption set; with none it is
        // removed from its parent.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode nodeDescription = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            if (nodeDescription == null)
            {
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
            }

            if (!string.IsNullOrEmpty(Description))
            {
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(nodeDescription, "controlName", GetControlNameFromId("Description"));
                Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(nodeDescription, "caption", Description);
            }
            else
            {
                nodeDescription.ParentNode.RemoveChild(nodeDescription);
            }

        }

        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
        }

        // Layout control names this class handles itself; GetControlMap and ReplaceControlNames
        // both start from this list. A new list is built on each call because GetControlMap adds
        // names to the one it receives.
        private List<string> GetUsedControlNames()
        {
            return new List<string> {
                                        this.TableMainWizadInLayoutName,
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

		#endregion Generating

		#region Node Properites

		// Returns true with a value for the four properties that declare a default value resolver
		// (SectionClass, IconImage, AfterCompletePanelTitle, ResponsiveLayoutObject) and throws
		// for any other name, so a new resolver attribute needs its own branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            WebPanel afterCompletePanel = null;
			if (propertyName == "SectionClass")
			{
				// An empty Title selects the settings' without-title section class; any other
				// Title selects the with-title class.
				if (string.IsNullOrEmpty(Title))
				{
					value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
				}
				else
				{
					value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				}
				return true;
			}
            else if (propertyName == "IconImage")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                return true;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                // The title is visible only when a panel resolves.
                afterCompletePanel = AfterCompletePanel != null ? AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel : null;
                // An unset or unresolved panel gives a null default.
                if (afterCompletePanel != null)
                    value = afterCompletePanel.Description;
                else
                    value = null;
                return true;
            }
            else if (propertyName == "ResponsiveLayoutObject")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
                return true;
            }
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

        // Handles the six properties marked with a visible resolver and throws for any other name.
        // The after-complete checks resolve the reference in the model, so a reference that
        // resolves to nothing counts as no panel.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool hasAfterCompletePanel = (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null);

            if (propertyName == "AfterCompletePanelAsNewStep")
            {
                return hasAfterCompletePanel;
            }
            else if (propertyName == "AfterCompletePanelTitle")
            {
                return hasAfterCompletePanel && AfterCompletePanelAsNewStep;
            }
            else if (propertyName == "SectionClass")
            {
                // The root element is cast with as, so these branches require the form's root to
                // be a WebFormNode.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else if (propertyName == "IconImage")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
                       && !string.IsNullOrEmpty(Title);
            }
            else if (propertyName == "Collapsible")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
                       && !string.IsNullOrEmpty(Title);
            }
            else if (propertyName == "StartCollapsed")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
                       && !string.IsNullOrEmpty(Title)
                       && Collapsible;
            }
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

		#endregion Node Properites

		#region Validation

        // Checks in order and stops at the first error. The layout reference must be set and
        // resolve. A layout that is not flagged as a layout, or is not of wizard type, only adds a
        // warning and checking continues. Then SDT must be set and the root form must use the
        // smooth user experience. Returns true when nothing worse than warnings was added.
        protected override bool InternalValidateData(OutputMessages output)
        {
            KBObjectReference layoutReference = ResponsiveLayoutObject;
            KBObject layoutObject;

            if (layoutReference == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            layoutObject = layoutReference.GetKBObject(this.FormDesignerPart.Model);
            if (layoutObject == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // The layout type check runs only for objects flagged as layouts, so at most one of
            // the two warnings is added.
            if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation) }));
            }
            else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation) }));
            }

            if (SDT == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation) }));
                return false;
            }

            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
                return false;
            }

            return true;
        }

		#endregion Validation

		#region Commands


		// Hides the base GetCommands with new. Creating a step is always offered, and opening the
		// after-complete panel or the SDT is offered when set. The three add-attributes commands
		// appear only while there is no AttributesNode child, since yield break ends the sequence
		// there.
		public new IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();

            if (AfterCompletePanel != null)
				yield return new CommandOpenAfterCompletePanel();

			if (SDT != null)
				yield return new CommandOpenWizardSDT();

			if (GetChildByType<AttributesNode>() != null)
				yield break;

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
		}

		#endregion Commands

		#region IVariableGenerator

		// True when a WizardStepsNode child exists and at least one of its steps has a condition.
		// This one switch adds the three conditional variables and routes every step load through
		// LoadConditionalStepController.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any((WizardStepNode w) => w.HasCondition);
			return false;
		}

		// Yields eight variables for every wizard, plus IncreaseStep, IsWizardStepAvailable and
		// AuxIndex when a step has a condition; the ids match the VariableDef attributes, which
		// give the final names. WizardSDT takes its structure from the SDT property, so that
		// reference must be set and resolve.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable wizardStepVar;
			Jalnora.Genexus.Common.Objects.SDT wizardStepsSDT;

			wizardStepVar = new Variable(varsPart);
			wizardStepVar.Type = eDBType.BOOLEAN;
			yield return new FormVariable(wizardStepVar, "IsFinish");

			wizardStepVar = new Variable(varsPart);
			wizardStepVar.Type = eDBType.NUMERIC;
			yield return new FormVariable(wizardStepVar, "WizardStep");

			wizardStepVar = new Variable(varsPart);
			wizardStepVar.Type = eDBType.NUMERIC;
			yield return new FormVariable(wizardStepVar, "StepNumber");

            wizardStepVar = new Variable(varsPart);
            wizardStepVar.Type = eDBType.VARCHAR;
            yield return new FormVariable(wizardStepVar, "WizardData");

            wizardStepVar = new Variable(varsPart);
            wizardStepVar.Type = eDBType.BOOLEAN;
            yield return new FormVariable(wizardStepVar, "IsValidWizard");

			wizardStepVar = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDT(wizardStepVar, SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
			yield return new FormVariable(wizardStepVar, "WizardSDT");

			wizardStepVar = new Variable(varsPart);
			// The steps variables are typed on the SELDAZOWizardSteps SDT and its item level,
			// looked up by name in the model.
			wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(wizardStepVar, wizardStepsSDT);
			yield return new FormVariable(wizardStepVar, "Steps");

			wizardStepVar = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(wizardStepVar, wizardStepsSDT, "SELDAZOWizardStepsItem");
			yield return new FormVariable(wizardStepVar, "Step");

            if (ShouldContainConditionalStep())
			{
				wizardStepVar = new Variable(varsPart);
				wizardStepVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(wizardStepVar, "IncreaseStep");

				wizardStepVar = new Variable(varsPart);
				wizardStepVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(wizardStepVar, "IsWizardStepAvailable");

				wizardStepVar = new Variable(varsPart);
				wizardStepVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(wizardStepVar, "AuxIndex");
			}
		}

        // Appends the call that loads the step in WizardStep. With conditional steps it first
        // assigns increaseStep to IncreaseStep, written by string.Format as True or False, which
        // tells the controller which way to skip unavailable steps. Without them it calls LoadStep
        // directly and increaseStep has no effect.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if(ShouldContainConditionalStep())
            {
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
                return;
            }
            sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
        }

        // Order matters: WizardStep starts at 1 and the completed flag is cleared, Steps is built
        // before the step load reads or changes its items, and WizardSDT is initialised before
        // LoadStep serialises it for the first component. The load passes increaseStep true, so an
        // unavailable first step is skipped forward.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
            sb.AppendLine(string.Concat(this.GetControlNameFromId("SELDAZOWizardStepsUC"), ".WizardCompleted = False"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
            sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        // Emits code that rebuilds Steps from the step nodes in child order, numbering from 1 and
        // marking each available. With three steps and an after-complete panel shown as a new
        // step, the items are numbered 1, 2 and 3, then 4 with AfterCompletePanelTitle as its
        // name. Titles are placed between double quotes as they are.
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string SteStructure;
			string step;
            int i;

            SteStructure = GetVariableNameFromId("Steps");
            step = GetVariableNameFromId("Step");

            sb.AppendLine(string.Concat("&", SteStructure, " = new()"));
            i = 1;

            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (var stepInfo in steps.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(String.Concat("&", step, " = new()"));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, i));
                    sb.AppendLine(String.Concat("&", step, ".StepName = \"", stepInfo.Title, "\""));
                    sb.AppendLine(string.Concat("&", step, ".Available = True"));

                    //Steps.Add(&Step)
                    sb.AppendLine(string.Concat("&", SteStructure, ".Add(&", step, ")"));
                    
                    i++;
                }

                // The extra item needs the flag set and the panel resolved; without a
                // WizardStepsNode no items are added at all, this one included.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel != null)
                {
                    sb.AppendLine(String.Concat("&", step, " = new()"));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, i));
                    sb.AppendLine(String.Concat("&", step, ".StepName = \"", AfterCompletePanelTitle, "\""));
                    sb.AppendLine(String.Concat("&", step, ".Available = True"));
                    sb.AppendLine(string.Concat("&", SteStructure, ".Add(&", step, ")"));
                }
			}
            return sb.ToString();
        }

        // Emits a body of two comment lines that name the WizardSDT variable.
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine(String.Concat("// In this method &", GetVariableNameFromId("WizardSDT"), " can be initialized to pre load Wizard Data."));
            return sb.ToString();
        }

        // Emits a Do Case on WizardStep with one case per step in child order, plus a completion
        // case at count + 1. Buttons are first reset to Next and Previous visible, Finish hidden
        // and IsFinish false. Each case then assigns the step's web component to the step
        // component control, created with the wizard data as JSON. The first case hides Previous;
        // the last hides Next, shows Finish and sets IsFinish. With three steps, case 3 is the
        // last step and case 4 completes the wizard.
        [BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
            String B;
			String N;
			String WizardFinish;
            bool existStandardButtons;
            String GWSDT;
            String HidenFinish;
            int index;
            int count;
            WizardStepsNode steps;

			// B holds the Next control name and N the Previous one; HidenFinish holds the Cancel
			// control name when the layout has a Cancel action and stays empty otherwise.
			B = GetControlNameFromId("Next");
			N = GetControlNameFromId("Previous");
			WizardFinish = GetControlNameFromId("Finish");
			existStandardButtons = HasCancelAction();
			HidenFinish = string.Empty;
			if (existStandardButtons)
			{
				HidenFinish = GetControlNameFromId("Cancel");
			}
            // GWSDT is an expression rather than a name: with the & added in the Create calls it
            // reads as the WizardSDT variable followed by .ToJson().
            GWSDT = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(B + ".Visible = True");
			sb.AppendLine(N + ".Visible = True");
			sb.AppendLine(WizardFinish + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (existStandardButtons)
			{
				sb.AppendLine(HidenFinish + ".Visible = True");
			}

            sb.AppendLine("Do Case");
            steps = GetChildByType<WizardStepsNode>();
            index = 1;

			if (steps != null)
			{
				count = steps.GetChildrenByType<WizardStepNode>().Count();

				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
                    sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, GWSDT));

					if (index == 1)
					{
						sb.AppendLine(N + ".Visible = False");
					}
                    // With a single step, index 1 is both first and last, so Previous and Next are
                    // both hidden and only Finish shows.
                    if (index == count)
					{
						sb.AppendLine(B + ".Visible = False");
						sb.AppendLine(WizardFinish + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}

					index++;
				}
				// The completion case runs when WizardStep passes the last step, which
				// GenerateGlobalWizardNextEvent sets after a valid finish. It loads the
				// after-complete panel if one resolves, hides Cancel, Next and Previous, marks the
				// steps control completed and calls the user after-complete subroutine.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
				if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, GWSDT));
				}
				if (existStandardButtons)
				{
					sb.AppendLine(HidenFinish + ".Visible = False");
				}
				sb.AppendLine(B + ".Visible = False");
				sb.AppendLine(N + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}

			// The user load-step subroutine runs after every load, the completion case included.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

			return sb.ToString();
        }

        // Default body of a public user subroutine: a single comment line, as for
        // U_GlobalWizardNext and the after-complete subroutine below.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // Emits the handler for the global next event. Its WizardData parameter (see
        // GetMethodParameters) is parsed into WizardSDT, and then the root form adds its own SDT
        // loading. On the last step it sets IsValidWizard, lets the user before-complete
        // subroutine clear it, and only if it stays true jumps to count + 1, the completion case
        // of LoadStep. On other steps it moves one step forward, clears IsFinish and loads the
        // step before calling the user next subroutine. The root form's grid refresh code follows.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string stepNumber;
            string isFinish;

            stepNumber = GetVariableNameFromId("WizardStep");
            isFinish = this.GetVariableNameFromId("IsFinish");

            LoadSDTCode(sb);
            WebFormNode aux = this.FormDesignerPart.RootElement as WebFormNode;
            aux.AppendWizardSDTLoad(sb);

            sb.AppendLine("If &" + isFinish);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
            sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                // Without a WizardStepsNode no assignment is emitted and the load that follows
                // reuses the current step number.
                sb.AppendLine(string.Format("&{0} = {1}", stepNumber, (steps.GetChildrenByType<WizardStepNode>().Count() + 1)));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine("&" + stepNumber + "=  &" + stepNumber + " + 1");
            sb.AppendLine("&" + isFinish + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");

            aux.AppendRelatedGridRefreshInWizard(sb);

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

        // Emits only a call to GlobalEvents.SELDAZO_WizardConfirm; WizardStep is not changed in
        // this subroutine.
        [BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }

        // Only steps past the first can go back. The load passes increaseStep false, so the
        // conditional controller skips unavailable steps backward; on step 1 the emitted code does
        // nothing.
        [BaseDesignerNodeMethodImplementer("DoPrevious")]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepNumber;
            stepNumber = GetVariableNameFromId("WizardStep");
            sb.AppendLine(String.Concat("If &", stepNumber, " > 1"));
            sb.AppendLine(String.Concat(" &", stepNumber, " =  &", stepNumber, " - 1"));
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // StepNumber holds the step picked in the steps control, whose SelectedStep is bound to
        // it. A later step goes through DoNext, the same path as the Next button; an earlier one
        // is assigned directly and loaded with increaseStep false; picking the current step does
        // nothing.
        [BaseDesignerNodeMethodImplementer("GoToStep")]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string stepVar;
            string stepNumberVar;
            stepVar = this.GetVariableNameFromId("WizardStep");
            stepNumberVar = this.GetVariableNameFromId("StepNumber");
            sb.AppendLine(string.Concat("If &", stepNumberVar, " > &", stepVar));
            sb.AppendLine(string.Concat("Do ", GetEventNameFromId("DoNext")));
            sb.AppendLine("Else");
            sb.AppendLine(string.Concat("If &", stepNumberVar, " < &", stepVar));
            sb.AppendLine(string.Concat("&", stepVar, " = &", stepNumberVar));
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null when no step has a condition. Otherwise the emitted code runs in three
        // phases. When moving backward, every step after the current one is marked available
        // again. Each step whose condition is checked Always is re-evaluated by its own
        // IsStepAvailable event and its Available flag is stored by position. Then the current
        // step is checked and, while it is unavailable, WizardStep moves by one in the direction
        // IncreaseStep gives, never below 1, and is checked again. LoadStep then loads the result.
        [BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = new StringBuilder();
			int i;

			if (ShouldContainConditionalStep())
			{
				string auxIndex;
				string wizardStep;
				string isStepAvailable;
				auxIndex = this.GetVariableNameFromId("AuxIndex");
				wizardStep = this.GetVariableNameFromId("WizardStep");
				isStepAvailable = this.GetVariableNameFromId("IsWizardStepAvailable");

				sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + auxIndex + " = 0");
				sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + auxIndex + " += 1");
				sb.AppendLine("If &" + auxIndex + " > &" + wizardStep);
				sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				i = 0;
				// No null check is needed on GetChildByType here, because
				// ShouldContainConditionalStep returned true, which requires the WizardStepsNode
				// to exist.
				foreach (WizardStepNode stepInfo in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					i++;
					if (stepInfo.HasCondition && stepInfo.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						sb.AppendLine("&" + isStepAvailable + " = True");
						// The position is written as a literal, so the second step emits an
						// assignment to Steps.Item(2).Available from IsWizardStepAvailable, using
						// this node's variable names.
						DisableStepCode(sb, stepInfo, i.ToString());
					}
				}
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));

				// Moving forward, the loop ends at the latest on a step without a condition or on
				// the completion step, because CheckConditionsInSteps leaves those available.
				sb.AppendLine("Do While not &" + isStepAvailable);
				sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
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

            return null;
        }

        // Emits code that first marks the current step available, then, for each step number that
        // has a condition, runs that step's IsStepAvailable event and stores the result in the
        // Steps item at WizardStep. Steps without a condition, and the completion step, have no
        // case and stay available. Returns null when no step has a condition.
        [BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = new StringBuilder();
			int i;
			if (ShouldContainConditionalStep())
			{
				string wizardStepVar;
				wizardStepVar = GetVariableNameFromId("WizardStep");
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				i = 0;
				foreach (WizardStepNode stepInfo in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					i++;
					if (stepInfo.HasCondition)
					{
						sb.AppendLine(string.Format("Case &{0} = {1}", wizardStepVar, i));
						DisableStepCode(sb, stepInfo, "&" + wizardStepVar);
					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}

			return null;
        }

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Emits the line that parses the WizardData JSON string into WizardSDT; the global next
        // event emits it before the root form adds its own SDT loading.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine(string.Concat(new string[]
            {
                "&",
                GetVariableNameFromId("WizardSDT"),
                ".FromJson(&",
                GetVariableNameFromId("WizardData"),
                ")"
            }));
        }

        // Runs the step node's own IsStepAvailable event, then copies IsWizardStepAvailable, as
        // that event left it, into the Available flag of the Steps item at indexCode, which is
        // either a literal position or a variable reference.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));

            sb.AppendLine(string.Concat(new string[]
            {
                "&",
                GetVariableNameFromId("Steps"),
                ".Item(",
                indexCode,
                ").Available = &",
                GetVariableNameFromId("IsWizardStepAvailable")
            }));
        }

        #region Standard buttons events

        // Emits a bare return only when the layout has a Cancel action and null otherwise,
        // matching UpdateWizardStandardActions, which wires Cancel only in that case.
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

        // The Previous button only delegates to DoPrevious, so the step-1 guard lives there.
        [BaseDesignerNodeMethodImplementer("Previous")]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Next")]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }

        // Finish runs DoNext just like Next; GenerateGlobalWizardNextEvent tells them apart by
        // IsFinish, which LoadStep sets only on the last step.
        [BaseDesignerNodeMethodImplementer("Finish")]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
            return sb.ToString();
        }
        #endregion

        // Only the global next event takes a parameter, the WizardData variable that holds the
        // wizard data as JSON; every other method gets null.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
                return "&" + GetVariableNameFromId("WizardData");
            else
                return null;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        // One generator serves both TitleClick and CollapsibleImageClick, and this code, like the
        // toggle subroutine's, comes from the card component helper.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        // User-written parameters are kept for no method; this returns false for every one.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

		// Maps the layout's literal &Steps and &StepNumber to this node's generated variable
		// names; GetMappedSourceFromLayout applies it in its second pass.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			{
				{
					"&Steps",
					"&" + GetVariableNameFromId("Steps")
				},
				{
					"&StepNumber",
					"&" + GetVariableNameFromId("StepNumber")
				}
			};
		}

		// Maps the quoted GoToStep call in layout code to this node's GoToStep subroutine;
		// GetMappedSourceFromLayout applies it in its third pass.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>
			{
				{
					GetWizardLayoutEvent("GoToStep"),
					GetEventNameFromId("GoToStep")
				}
			};
		}

		// Wraps the name in single quotes, the form the MethodDef patterns give subroutines, so
		// GoToStep becomes 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Turns each method parsed from the layout web panel's events into an internal-use method
		// definition whose final name pattern is derived with the layout's control map. The quoted
		// GoToStep method is skipped because the class already declares GoToStep and maps calls to
		// it. No layout, or an events source that is empty or only whitespace, yields an empty
		// collection.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methodAttributes = new BaseCollection<MethodDefAttribute>();
			WebPanel wizardLayout = GetLayoutObjectWebPanel();

			if (wizardLayout != null)
			{
				string source = wizardLayout.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;

				XmlDocument layout = new XmlDocument();
				layout.LoadXml(GetWizardLayoutMainNode(wizardLayout.WebForm.Document).OuterXml);
				Dictionary<string, string> controlNamesMap = GetControlMap(wizardLayout.WebForm.Document);

				if (!String.IsNullOrEmpty(source.Trim()))
				{
					var parsedline = CodeFragment.GetParsedEventLines(source);

					foreach (var filtered in parsedline.Where(c => c is MethodCode))
					{
						MethodCode method = filtered as MethodCode;
						if (method.Name != GetWizardLayoutEvent("GoToStep"))
						{
							methodAttributes.Add(new MethodDefAttribute(
													method.Name,
													method.Type,
													Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse,
													CommonHelpers.GetFinalGenerationEventNamePattern(
														method.Name,
														controlNamesMap,
														new Dictionary<string, string>(),
														new Dictionary<string, string>(),
														webControlProperties),
													true,
													method.HasParentheses));
						}
					}
				}
			}

			return methodAttributes;
		}


        // Finds the layout event method whose name equals the method's InternalId, the name
        // GetDynamicMethods gave it, and returns its source with names remapped.
        public override string GetMethod(MethodDefAttribute method)
		{
            MethodCode dynamicMethod = CodeFragment
                                        .GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source)
                                        .Where(m => m is MethodCode && ((MethodCode)m).Name == method.InternalId)
                                        .FirstOrDefault() as MethodCode;

            return GetMappedSourceFromLayout((dynamicMethod != null) ? dynamicMethod.Source : null);
		}

        // Rewrites layout event code in three Regex passes, each handing matches to a
        // ControlMatchEvaluator over one map: control names first, then & variables, then quoted
        // Do calls. The control map is built from the WebPanelDesignerGridLayout of the root
        // form's layout object.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument wizardMain;
            Dictionary<string, string> controlMap;
            Dictionary<string, string> userVarMap;
            Dictionary<string, string> indirectCallMap;

            wizardMain = LayoutObjectCache.GetLayoutObject((FormDesignerPart.RootElement as WebFormNode).ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
            controlMap = GetControlMap(wizardMain);
            userVarMap = GetVariableNameMap();
            indirectCallMap = GetMethodNameTransformationMap();

            // The first pattern matches a word only with a non-word character on each side, such
            // as Next in " Next.Visible"; the second matches & followed by a letter and word
            // characters; the third matches Do, spaces or tabs, and a name in single or double
            // quotes, such as Do 'GoToStep'.
            return Regex.Replace(
                        Regex.Replace(
                            Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator),
                            "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(userVarMap).Evaluator),
                        "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(indirectCallMap).Evaluator);
        }

        // Builds the map from layout control names to node-specific names for controls outside the
        // reserved list. Each pass asks for one control the XPath still selects, records the new
        // name WebFormHelper gives it, and adds both old and new names to the list; the loop stops
        // once the XPath selects nothing.
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            bool changed = true;


            while (changed)
            {
                changed = false;

                // find only one control that is repeated to change it;
                // there can be more than one repeated control at one; They will be processed in the next while loop
                var otherMainLayout = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));

                if (otherMainLayout != null)
                {
                    changed = true;

                    var changedControlName = otherMainLayout.Attributes["controlName"].Value;
                    string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(changedControlName, InternalName);

                    controlMap[changedControlName] = newControlName;
                    // add the original and new control names to the avoid repited list
                    usedControlNames.Add(changedControlName);
                    usedControlNames.Add(newControlName);
                }
            }

            // The steps user control is always mapped, whether or not the scan above found it, so
            // layout code that refers to SELDAZOWizardSteps reaches this node's own control.
            controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");

            return controlMap;
        }

        // Collects the step web components in child order, skipping steps with no component
        // reference, and then the after-complete panel when it resolves.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> webComponentsList;

            webComponentsList = new BaseCollection<WebPanel>();
            WizardStepsNode steps = GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (WizardStepNode stepInfo in steps.GetChildrenByType<WizardStepNode>())
                {
                    if (stepInfo.WebComponent != null)
                    {
                        webComponentsList.Add(stepInfo.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
                    }
                }
            }

            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
            {
                webComponentsList.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
            }

            return webComponentsList;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }

        #endregion

        #endregion Methods
    }
}
