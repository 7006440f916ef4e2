/*
 * Defines the designer node for a multi-step wizard on a web panel: it exposes designer
 * properties, validates them, and generates both the web form markup and the event code of the
 * wizard. GetAbstractWebForm takes the main table from the layout web panel referenced by
 * ResponsiveLayoutObject, renames its placeholder controls and actions to this node's names, and
 * splices in the attributes and step component markup. The BaseDesignerNodeMethodImplementer
 * methods emit event code that keeps the current step in the WizardStep variable, builds the Steps
 * collection shown by the steps user control, and creates each step's web component with WizardSDT
 * serialized as JSON. When a child step has a condition, extra variables and events skip
 * unavailable steps in either direction. Events written in the layout web panel are imported as
 * dynamic methods, and their source is rewritten with this node's control, variable and event
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.File;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Collections;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in these definitions, such as Next, WizardStep or LoadStep, are the keys passed to
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId below. Most name patterns
	// embed {InternalName}, so two wizards on one panel get distinct controls, variables and
	// events. GlobalWizardNext is bound to the global event SELDAZO_WizardNext and
	// U_GlobalWizardNext to 'U_WizardNext', and neither of those names carries the internal name.
	[NodeDefinition( "WizardMain", false
		, typeof( LanviRa.Resources.Icons ), "Wizard_Main"
		, InternalNameVisible = false
		, InternalNameDescription = "Wizard"
	)]
	
	[MethodDef("CollapsibleImageClick", MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
        , "CollapsibleImage_{InternalName}.Click", true), 
	MethodDef("TitleClick", MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
        , "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("Icon", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Icon_{InternalName}", true),
		ControlDef("CollapsibleImageContainer", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "CollapsibleImageContainer_{InternalName}", true),
		ControlDef("CollapsibleImage", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
	    , "CollapsibleImage_{InternalName}", true)]
		[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Layout
	    , "IncreaseStep_{InternalName}", true)]
	    [ControlDef("TitleCell", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
	    , "TitleCell_Title_{InternalName}", true)]
	    [ControlDef("TitleContainerTable", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
	    , "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Previous_{InternalName}", true),
	ControlDef("Finish", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Finish_{InternalName}", true),
	ControlDef("WizardStepComponent", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "StepComponent_{InternalName}", true),
	ControlDef("Description", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Description_{InternalName}", true),
	ControlDef("Cancel", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Cancel_{InternalName}", true),
	ControlDef("Next", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "Next_{InternalName}", true),
	VariableDef("WizardSDT", VariableVisibilityType_Enum.Layout
		, "WizardSDT_{InternalName}", true),
	VariableDef("IsValidWizard", VariableVisibilityType_Enum.Layout
		, "IsValid_{InternalName}", true),
	ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Cell, ControlVisibilityType_Enum.Layout
		, "ResponsiveTable_MainAttributes_{InternalName}", true),
	ControlDef("TableMainWizard", ControlType_Enum.Cell, ControlVisibilityType_Enum.Layout
	    , "TableMainWizard_{InternalName}", true),
	VariableDef("WizardStep", VariableVisibilityType_Enum.Layout
		, "WizardStep_{InternalName}", true),
	VariableDef("StepNumber", VariableVisibilityType_Enum.Layout
		, "StepNumber_{InternalName}", true),
	VariableDef("AuxIndex", VariableVisibilityType_Enum.Layout
		, "Index_{InternalName}", true),
	VariableDef("Step", VariableVisibilityType_Enum.Layout
		, "Step_{InternalName}", true),
	VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Layout
		, "IsWizardStepAvailable_{InternalName}", true),
	VariableDef("IsFinish", VariableVisibilityType_Enum.Layout
		, "IsFinish_{InternalName}", true),
	ControlDef("TitleTextblock", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "TextBlock_Title_{InternalName}", true),
	VariableDef("WizardData", VariableVisibilityType_Enum.Layout
		, "WizardData_{InternalName}", true),
	VariableDef("Steps", VariableVisibilityType_Enum.Layout
		, "Steps_{InternalName}", true),
	ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.Layout
		, "SELDAZOWizardStepsUC_{InternalName}", true),
	MethodDef( "UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.API
		, "'U_LoadStep({InternalName})'", true),
	MethodDef("GlobalWizardNext", MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
		, "GlobalEvents.SELDAZO_WizardNext", true),
	MethodDef("LoadStep",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'LoadStep({InternalName})'", true),
	MethodDef( "ToggleSubroutine",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'ToggleCollapsibleSection({InternalName})'", true),
	MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.API
		, "'U_WizardNext'", true),
	MethodDef("GoToStep",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'GoToStep({InternalName})'", true),
	MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.API
		, "'U_AfterComplete({InternalName})'", true),
	MethodDef("DoPrevious",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'DoPrevious({InternalName})'", true),
	MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.API
		, "'U_BeforeComplete({InternalName})'", true),
	MethodDef("DoNext",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'DoNext({InternalName})'", true),
	MethodDef("Cancel",  MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
		, "'Cancel({InternalName})'", true),
	MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.API
		, "'U_InitializeWizardSDT({InternalName})'", true),
	MethodDef("Next",  MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
		, "'Next({InternalName})'", true),
	MethodDef("Previous",  MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
		, "'Previous({InternalName})'", true),
	MethodDef("Finish",  MethodType_Enum.GeneratorImplementation, MethodVisibilityType_Enum.Layout
		, "'Finish({InternalName})'", true),
	MethodDef( "LoadConditionalStepControler",  MethodType_Enum.Event, MethodVisibilityType_Enum.Layout
		, "'LoadConditionalStepController({InternalName})'", true)]
	 public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region Internal Caption
        // Fixed caption, independent of Title and InternalName.
        public override string InternalCaption
        {
            get
            {
                return "Wizard";
            }
        }
        #endregion //Internal Caption

        #region [Properties]

        #region Title

        // A non-empty Title makes IconImage and Collapsible visible and changes the default of
        // SectionClass; see IsVisibleProperty and GetDefaultValue.
        [NodePropertyDefinitionAttribute()]
        [DefaultValue("")]
        public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }
        #endregion

        #region IconImage
        // IsVisibleProperty shows this only when there is a Title and the root form uses the
        // default generator. GetDefaultValue supplies its default from the WizardIcon designer
        // setting.
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Image))]
        [Description("Icon")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute()]
        public KBObjectReference IconImage
        {
            get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }
        #endregion

        #region Collapsible
        // Shown only when Title is non-empty and the default generator is used. StartCollapsed is
        // in turn shown only while this is true.
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinitionAttribute()]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return base.GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }
        #endregion

        #region IsCollapsed
        [NodePropertyDefinitionAttribute()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return base.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }
        #endregion

        #region Description

        [NodePropertyDefinitionAttribute()]
        [DefaultValue("")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }
        #endregion

        #region SDT
        // SDT whose instance, the WizardSDT variable, carries the wizard data between steps as
        // JSON. InternalValidateData rejects the node while this is null, and GetVariables
        // dereferences it to type that variable.
        [NodePropertyDefinitionAttribute()]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }
        #endregion

        #region ResponsiveLayoutObject

        // Layout web panel whose table named TableMainWizard supplies the wizard markup and whose
        // events source supplies the dynamic methods. Defaults to the WizardMainLayoutObject
        // setting.
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return base.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { this.SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        #endregion

        #region AfterCompletePanel

        // Optional web panel loaded in one extra case after the last step, once the wizard is
        // completed; see GenerateLoadStepSub.
        [NodePropertyDefinitionAttribute()]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return base.GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { this.SetPropertyValue("AfterCompletePanel", value); }
        }

		// When true, the after-complete panel also appears as a final item in the Steps collection
		// shown by the steps user control, titled with AfterCompletePanelTitle.
		[NodePropertyDefinitionAttribute()]
        [DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return base.GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { this.SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Defaults to the Description of the after-complete web panel, or to null when that
        // reference does not resolve to a web panel.
        [NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        public string AfterCompletePanelTitle
        {
            get { return base.GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { this.SetPropertyValue("AfterCompletePanelTitle", value); }
        }
        #endregion

        #region SectionClass
        // The default depends on Title. With a title it is AttributesSectionWithTitleDefaultClass,
        // without one it is AttributesSectionWithoutTitleDefaultClass, both read from the designer
        // settings.
        [NodePropertyDefinitionAttribute()]
        [Category("Appearance"), 
        BaseDesignerNodeDefaultValueResolver("Title"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }
		#endregion

		#endregion

		#region [Card Component]

		// The members in this region supply control names, the toggle event and theme settings to
		// CardComponentGeneratorHelper, which receives this node when it writes the card start,
		// toggle and title click code.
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

		// The card's attributes container is the wizard's main table, named through
		// TableMainWizadInLayoutName, which is the table UpdateMainTable renames.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// The open and collapsed images and the classes below come from the Attributes settings,
		// so a collapsible wizard is drawn like a collapsible attributes section.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		#endregion

		#region [Web Form]

		// Resolves ResponsiveLayoutObject through LayoutObjectCache. Returns null when the
		// reference is unset or the cache has no layout object for it, and otherwise casts the
		// cached Layout to WebPanel. GetDynamicMethods checks for the null result; GetMethod uses
		// the result directly.
		public WebPanel GetLayoutObjectWebPanel()
		{
			if (ResponsiveLayoutObject == null)
			{
				return null;
			}

			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
			if (layoutObject == null)
			{
				return null;
			}
			return (WebPanel)layoutObject.Layout;
		}

		// Builds the wizard markup between the card start and end written by
		// CardComponentGeneratorHelper, and needs ResponsiveLayoutObject to be set, as
		// InternalValidateData demands. After ReplaceControlNames, the later steps still find
		// elements by their layout names, such as Description, Attributes, WizardStepComponent,
		// Previous and Next, which are among the names GetUsedControlNames passes to that rename.
		// Each step then rewrites or replaces its element, and the resulting table's OuterXml is
		// appended.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			XmlDocument wizardLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			// A layout without a table whose controlName is TableMainWizard cannot host the
			// wizard, so generation stops with an error naming the layout object.
			if (wizardLayoutNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));
			}

			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			sb.Append(wizardLayoutNode.OuterXml);
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// The //ucw query searches the whole owner document. Each user control's
		// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds an XML property list. Only the control
		// whose ControlName property is SELDAZOWizardSteps gets this node's control name, with
		// WizardSteps, CurrentStep and SelectedStep bound to the Steps, WizardStep and StepNumber
		// variables. The attribute is written back for every control that was parsed, whether or
		// not it changed.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			foreach (XmlNode userControlNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute customPropertiesAttribute = userControlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesAttribute == null)
					continue;

				string customProperties = customPropertiesAttribute.Value;
				XmlDocument customPropertiesDoc = new XmlDocument();
				customPropertiesDoc.LoadXml(customProperties);

				if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
				{
					UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
					UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
					UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
					UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}

				customPropertiesAttribute.Value = customPropertiesDoc.OuterXml;
			}
		}

		// Returns true only when a Property with Name ControlName exists and its sibling Value
		// text equals controlName exactly. A missing name or a missing value gives false.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode nameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (nameNode == null)
				return false;

			XmlNode valueNode = nameNode.ParentNode.SelectSingleNode("./Value");
			if (valueNode == null)
				return false;

			return valueNode.InnerText == controlName;
		}

		// A property name that is absent from the list is ignored, and a null value is written as
		// an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode nameNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (nameNode != null)
			{
				nameNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// The Previous, Next and Finish actions are required: if the layout lacks any of them,
		// UpdateWizardActionInWebForm raises an error. Cancel is optional and is rewired only when
		// the layout contains it.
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

		// Overload used while generating events. It reads the layout again from LayoutObjectCache,
		// so GenerateLoadStepSub and GenerateCancelEvent decide whether there is a Cancel action
		// from the layout object itself.
		private bool HasCancelAction()
		{
			XmlDocument wizardLayout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			return HasCancelAction(wizardLayoutNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Points the layout action named wizardAction at this node's control and click event. For
		// example, Next gets GetControlNameFromId("Next") and fires the Next event, whose code
		// runs DoNext.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode actionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (actionNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			XmlHelpers.SetXmlProperty(actionNode, "controlName", newControlName);
			XmlHelpers.SetXmlProperty(actionNode, "onClickEvent", newEvent);
		}

		// The WizardStepComponent textblock is a placeholder that is replaced with a web component
		// control named for this node. GenerateLoadStepSub sets that component's Object for each
		// step.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// With an AttributesNode child, its own web form markup replaces the Attributes
		// placeholder. Without one, newContent stays empty and ReplaceLayoutNode removes the
		// placeholder.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPath = "//textblock[@controlName=\"Attributes\"]";
			string newContent = string.Empty;
			if (base.GetChildByType<AttributesNode>() != null)
			{
				newContent = base.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			}
			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
		}

		// Empty content removes the nodes matched by xPath, and no error is raised even when
		// nothing matches. Non-empty content needs at least one match. The content is parsed as a
		// separate document and imported into the layout's owner document before the replacement,
		// because a node from another XmlDocument cannot be inserted directly.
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

			XmlDocument contentDoc = new XmlDocument();
			contentDoc.LoadXml(newContent);
			XmlNode newNode = wizardLayout.OwnerDocument.ImportNode(contentDoc.DocumentElement, true);
			WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newNode, wizardLayout);
		}

		// Renames the main table to this node's control name, so that card code can reach it
		// through ControlAttributesContainerTable.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode tableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (tableNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}
			XmlHelpers.SetXmlProperty(tableNode, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The Description textblock must exist in the layout even when it is unused. An empty
		// Description removes it from the output; otherwise it is renamed and its caption is set
		// to the property text.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}

			if (string.IsNullOrEmpty(Description))
			{
				descriptionNode.ParentNode.RemoveChild(descriptionNode);
				return;
			}

			XmlHelpers.SetXmlProperty(descriptionNode, "controlName", GetControlNameFromId("Description"));
			XmlHelpers.SetXmlProperty(descriptionNode, "caption", Description);
		}

		// Renames the layout's controls by InternalName through WebFormHelper, passing along the
		// names that the later Update steps rewrite themselves.
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, InternalName);
		}

		// Returns a new list on each call, because GetControlMap appends to the list it receives.
		private List<string> GetUsedControlNames()
		{
			return new List<string>(new string[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" });
		}

		#endregion

		#region [Default Values and Visibility]

		// Handles the properties whose attributes name a default resolver: ResponsiveLayoutObject,
		// AfterCompletePanelTitle, SectionClass and IconImage. It returns true for each of them
		// and throws for any other name, so a default resolver attribute added to another property
		// needs its own branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveLayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
				return true;
			}

			if (propertyName == "AfterCompletePanelTitle")
			{
				// The model comes from the property bag. A reference that resolves to something
				// other than a web panel gives null through the as-cast, so the title default
				// becomes null.
				WebPanel afterCompleteWebPanel = AfterCompletePanel != null ? AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel : null;
				if (afterCompleteWebPanel != null)
				{
					value = afterCompleteWebPanel.Description;
				}
				else
				{
					value = null;
				}
				return true;
			}

			if (propertyName == "SectionClass")
			{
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

			if (propertyName == "IconImage")
			{
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// AfterCompletePanelAsNewStep needs a resolvable after-complete panel, and
		// AfterCompletePanelTitle also needs AfterCompletePanelAsNewStep. SectionClass, IconImage,
		// Collapsible and StartCollapsed apply only when the root form uses the default
		// WebFormGenerators_Enum value. The last three also need a Title, and StartCollapsed also
		// needs Collapsible. Any other name throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool hasAfterCompletePanel = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null;

			if (propertyName == "AfterCompletePanelAsNewStep")
			{
				return hasAfterCompletePanel;
			}

			if (propertyName == "AfterCompletePanelTitle")
			{
				if (!hasAfterCompletePanel)
					return false;
				return AfterCompletePanelAsNewStep;
			}

			if (propertyName == "SectionClass")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			}

			if (propertyName == "IconImage" || propertyName == "Collapsible")
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
					return false;
				return !string.IsNullOrEmpty(Title);
			}

			if (propertyName == "StartCollapsed")
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
					return false;
				if (string.IsNullOrEmpty(Title))
					return false;
				return Collapsible;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region [Validation]

		// The checks run in order and stop at the first error: no layout reference, layout not
		// found, SDT not set, then a form without Smooth UX. A layout object that is not flagged
		// IsLayout, or is flagged but has a LayoutType other than Wizard, only adds a warning, and
		// validation continues. For example, a node with a valid wizard layout but no SDT reports
		// one error and returns false before the Smooth UX check.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference layoutReference = ResponsiveLayoutObject;
			if (layoutReference == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			KBObject layoutObject = layoutReference.GetKBObject(this.FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			if (!((PropertiesObject)layoutObject).GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.product.example/wiki/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation) }));
			}
			else if (((PropertiesObject)layoutObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.product.example/wiki/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation) }));
			}

			if (SDT == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.product.example/wiki/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation) }));
				return false;
			}

			if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}

			return true;
		}

		#endregion

		#region [Commands]

		// This is an iterator, so the commands are produced lazily each time the sequence is
		// enumerated. Creating a step is always offered, and the open commands only when their
		// references are set. The three ways to add attributes appear only while there is no
		// AttributesNode child, which matches UpdateAttributes rendering a single such child.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();

			if (AfterCompletePanel != null)
			{
				yield return new CommandOpenAfterCompletePanel();
			}

			if (SDT != null)
			{
				yield return new CommandOpenWizardSDT();
			}

			if (base.GetChildByType<AttributesNode>() == null)
			{
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
			}
		}

		#endregion

		// True when at least one step under the WizardStepsNode child has a condition.
		// GetVariables, LoadStepMethodToCall, LoadConditionalStepController and
		// CheckConditionsInStepsSub all ask this, so the extra variables and the events that use
		// them are generated together or not at all.
		public bool ShouldContainConditionalStep()
		{
			if (base.GetChildByType<WizardStepsNode>() != null)
			{
				return base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			}
			return false;
		}

		#region [Variables]

		// Yields eight variables for every wizard. IsFinish and IsValidWizard are booleans,
		// WizardStep and StepNumber are integers, and WizardData is long text holding the JSON of
		// WizardSDT. WizardSDT is typed on the SDT property, Steps on the SELDAZOWizardSteps SDT,
		// and Step on its SELDAZOWizardStepsItem level.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new FormVariable(variable, "IsFinish");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new FormVariable(variable, "WizardStep");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new FormVariable(variable, "StepNumber");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "WizardData");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new FormVariable(variable, "IsValidWizard");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			// Dereferences SDT, which InternalValidateData requires to be set.
			Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			CommonHelpers.DefineVariableOnSDT(variable, wizardSdt);
			yield return new FormVariable(variable, "WizardSDT");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			Jalnora.Genexus.Common.Objects.SDT stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(variable, stepsSdt);
			yield return new FormVariable(variable, "Steps");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(variable, stepsSdt, "SELDAZOWizardStepsItem");
			yield return new FormVariable(variable, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are used only by the conditional
			// step events, so they are yielded only when a step has a condition.
			if (!ShouldContainConditionalStep())
			{
				yield break;
			}

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new FormVariable(variable, "IncreaseStep");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new FormVariable(variable, "IsWizardStepAvailable");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new FormVariable(variable, "AuxIndex");
		}

		#endregion

		#region [Methods]

		// The order matters. WizardStep is set to 1 and the steps control is reset first. Then
		// InitializeStepsControl fills Steps, and the user hook InitializeWizardSDT can preload
		// WizardSDT. Only after that does the first load create step 1 with that data as its JSON
		// argument.
		public void AppendStartCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine(string.Format("&{0} = 1", GetVariableNameFromId("WizardStep")));
			sb.AppendLine(string.Format("{0}.WizardCompleted = False", GetControlNameFromId("SELDAZOWizardStepsUC")));
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("InitializeStepsControl")));
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("InitializeWizardSDT")));
			LoadStepMethodToCall(sb, true);
		}

		// Rebuilds Steps from scratch, with one item per WizardStepNode, numbered from 1 in child
		// order, named with the step Title and marked available. With two steps and
		// AfterCompletePanelAsNewStep set on a resolvable web panel, items 1 and 2 are the steps
		// and item 3 uses AfterCompletePanelTitle. Without a WizardStepsNode, only the new() line
		// is emitted.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string varSteps;
			string varStep;

			varSteps = GetVariableNameFromId("Steps");
			varStep = GetVariableNameFromId("Step");

			sb.AppendLine(string.Format("&{0} = new()", varSteps));
			int i = 1;
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();

			if (wizardSteps == null)
			{
				return sb.ToString();
			}

			foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine(string.Format("&{0} = new()", varStep));
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", varStep, i));
				sb.AppendLine(string.Format("&{0}.StepName = {1}", varStep, StringHelper.DelimitText(step.Title)));
				sb.AppendLine(string.Format("&{0}.Available = True", varStep));
				sb.AppendLine(string.Format("&{0}.Add(&{1})", varSteps, varStep));
				i++;
			}

			if (this.AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel != null)
			{
				sb.AppendLine(string.Format("&{0} = new()", varStep));
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", varStep, i));
				sb.AppendLine(string.Format("&{0}.StepName = {1}", varStep, StringHelper.DelimitText(AfterCompletePanelTitle)));
				sb.AppendLine(string.Format("&{0}.Available = True", varStep));
				sb.AppendLine(string.Format("&{0}.Add(&{1})", varSteps, varStep));
			}

			return sb.ToString();
		}

		// Generates only a comment body for the user hook, where users write their own
		// initialization.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
            	StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine(string.Format("// In this method &{0} can be initialized to pre load Wizard Data.",GetVariableNameFromId("WizardSDT")));
            	return sb.ToString();
		}

		// Generates a Do Case over WizardStep. First the buttons are reset: Next, Previous and
		// Cancel visible, Finish hidden, IsFinish False. Each case then creates that step's
		// component and adjusts the buttons. With three steps, case 1 hides Previous, and case 3
		// hides Next, shows Finish and sets IsFinish. A single step gets both adjustments in case
		// 1. Each step's WebComponent must resolve, because its QualifiedName is read
		// unconditionally.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string nextControl = GetControlNameFromId("Next");
			string previousControl = GetControlNameFromId("Previous");
			string finishControl = GetControlNameFromId("Finish");
			bool hasCancel = HasCancelAction();
			string cancelControl = string.Empty;
			if (hasCancel)
			{
				cancelControl = GetControlNameFromId("Cancel");
			}
			// Expression passed to each step component's Create, so every component receives the
			// current wizard data as JSON.
			string wizardData = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(string.Format("{0}.Visible = True", nextControl));
			sb.AppendLine(string.Format("{0}.Visible = True", previousControl));
			sb.AppendLine(string.Format("{0}.Visible = False", finishControl));
			sb.AppendLine(string.Format("&{0} = False", GetVariableNameFromId("IsFinish")));
			if (hasCancel)
			{
				sb.AppendLine(string.Format("{0}.Visible = True", cancelControl));
			}
			sb.AppendLine("Do Case");

			WizardStepsNode steps;

			steps = base.GetChildByType<WizardStepsNode>();
			int currentStep = 1;
			// count is zero when there is no WizardStepsNode child, and the Do Case body is skipped.
			int count = steps != null ? steps.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (steps != null)
			{
				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), currentStep));
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardData));
					if (currentStep == 1)
					{
						sb.AppendLine(string.Format("{0}.Visible = False", previousControl));
					}
					if (currentStep == count)
					{
						sb.AppendLine(string.Format("{0}.Visible = False", nextControl));
						sb.AppendLine(string.Format("{0}.Visible = True", finishControl));
						sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("IsFinish")));
					}
					currentStep++;
				}

				// The completion case at count + 1, the value GlobalWizardNext assigns after a
				// valid finish. It is emitted even without an after-complete panel. In that case
				// it only hides the buttons, marks the steps control completed and runs the
				// UserAfterCompleteSub hook.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), currentStep));
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardData));
				}
				if (hasCancel)
				{
					sb.AppendLine(string.Format("{0}.Visible = False", cancelControl));
				}
				sb.AppendLine(string.Format("{0}.Visible = False", nextControl));
				sb.AppendLine(string.Format("{0}.Visible = False", previousControl));
				sb.AppendLine(string.Format("{0}.WizardCompleted = True", GetControlNameFromId("SELDAZOWizardStepsUC")));
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserAfterCompleteSub")));
				sb.AppendLine("EndCase");
			}

			// The user hook runs after every load, whichever case matched.
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserLoadStep")));
            		return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Handler of the global SELDAZO_WizardNext event, whose parameter is WizardData (see
		// GetMethodParameters). It restores WizardSDT from that JSON and lets the root form add
		// its own loading. On the last step it sets IsValidWizard and runs
		// UserBeforeCompleteWizard, and it jumps to the completion case only if IsValidWizard
		// stays true. Otherwise it advances one step, clears IsFinish, loads the step and runs
		// U_GlobalWizardNext. With 3 steps, Next on step 2 gives 3, and Finish on step 3 gives 4.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb= new StringBuilder();
			string varWizardStep = GetVariableNameFromId("WizardStep");
			string varIsFinish = GetVariableNameFromId("IsFinish");

			LoadSDTCode(sb);
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			webFormNode.AppendWizardSDTLoad(sb);
			sb.AppendLine(string.Format("If &{0}", varIsFinish));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("IsValidWizard")));
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserBeforeCompleteWizard")));
			sb.AppendLine(string.Format("If &{0}", GetVariableNameFromId("IsValidWizard")));
			WizardStepsNode steps = base.GetChildByType<WizardStepsNode>();
			if(steps != null)
			{
				sb.AppendLine(string.Format("&{0} = {1}", varWizardStep, steps.GetChildrenByType<WizardStepNode>().Count() + 1) );
			}
            		LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0}=  &{0} + 1", varWizardStep));
			sb.AppendLine(string.Format("&{0} = False", varIsFinish));
			LoadStepMethodToCall(sb, true);
			sb.AppendLine(string.Format("Do {0}",GetEventNameFromId("U_GlobalWizardNext")));
			sb.AppendLine("EndIf");

			// Appended after the If block, so the refresh runs on both the finish branch and the
			// advance branch.
			webFormNode.AppendRelatedGridRefreshInWizard(sb);

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// The hook can set IsValidWizard to False, which keeps the wizard on its last step because
		// GlobalWizardNext then skips the jump to the completion case.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			sb.AppendLine(string.Format("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid",GetVariableNameFromId("IsValidWizard") ));
			return sb.ToString();
		}

		// Next, Finish and a forward GoToStep all run DoNext, which only raises the
		// SELDAZO_WizardConfirm global event. The step change itself happens in this node's
		// SELDAZO_WizardNext handler, which receives the data.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		// Moves back one step but never below 1, so on step 1 the generated code does nothing.
		// Passing false tells the conditional controller, when present, to skip unavailable steps
		// downward.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string variable = GetVariableNameFromId("WizardStep");
			sb.AppendLine(string.Format("If &{0} > 1", variable));
			sb.AppendLine(string.Format(" &{0} =  &{0} - 1", variable));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Runs from the steps user control, whose SelectedStep is bound to StepNumber. A later
		// step goes only through DoNext, so the wizard advances by one rather than to StepNumber.
		// An earlier step is jumped to directly, and the current step does nothing. Example: on
		// step 3, choosing 1 sets WizardStep to 1 and reloads, while choosing 5 acts like Next.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string variable = GetVariableNameFromId("WizardStep");
			string variable2 = GetVariableNameFromId("StepNumber");
			sb.AppendLine(string.Format("If &{0} > &{1}", variable2, variable));
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoNext")));
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If &{0} < &{1}", variable2, variable));
			sb.AppendLine(string.Format("&{0} = &{1}", variable, variable2));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null when no step has a condition. When moving back, the generated code marks
		// every Steps item after the current one available again; on step 2 of 4, that is items 3
		// and 4. It then re-evaluates the steps whose CheckCondition is Always and checks the
		// current step. While that step is unavailable, it moves one step in the direction of
		// travel (never below 1 going back) and checks again. Finally it runs LoadStep.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = new StringBuilder();
			int cont;

			if (ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("If not &{0}",GetVariableNameFromId("IncreaseStep")));
				sb.AppendLine(string.Format("&{0} = 0",GetVariableNameFromId("AuxIndex")));
				sb.AppendLine(string.Format("For &{0} in &{1}", GetVariableNameFromId("Step"), GetVariableNameFromId("Steps")));
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("AuxIndex")));
				sb.AppendLine(string.Format("If &{0} > &{1}", GetVariableNameFromId("AuxIndex"), GetVariableNameFromId("WizardStep") ));
				sb.AppendLine(string.Format("&{0}.Available = True", GetVariableNameFromId("Step")));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				// cont counts every step, conditional or not, so it equals the step's position and
				// its StepNumber in Steps.
				cont = 0;
				foreach (WizardStepNode conditionalStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					cont++;

					if (!conditionalStep.HasCondition)
						continue;

					if (conditionalStep.CheckCondition != WizardStepNode.StepCheckConditionEnum.Always)
						continue;

					sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("IsWizardStepAvailable")));
					DisableStepCode(sb, conditionalStep, cont.ToString());
				}

				// Example: on step 1, Next is pressed, step 2 is conditional and its condition is
				// false. WizardStep is 2, the check marks it unavailable, and the loop raises it
				// to 3. Step 3 has no condition, so IsWizardStepAvailable stays true and step 3 is
				// loaded.
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
				sb.AppendLine(string.Format("Do While not &{0}",GetVariableNameFromId("IsWizardStepAvailable")));
				sb.AppendLine(string.Format("If &{0}",GetVariableNameFromId("IncreaseStep")));
				sb.AppendLine(string.Format("&{0} +=1",GetVariableNameFromId("WizardStep")));
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("If &{0} > 1", GetVariableNameFromId("WizardStep")));
				sb.AppendLine(string.Format("&{0} -=1",GetVariableNameFromId("WizardStep")));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("CheckConditionsInSteps")));
				sb.AppendLine("EndDo");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("LoadStep")));

				return sb.ToString();
			}
			return null;
		}

		// Generates a Do Case over WizardStep, with one case per conditional step keyed by its
		// position. IsWizardStepAvailable starts true, so a step without a condition has no case
		// and counts as available. For a conditional step, the step's IsStepAvailable event
		// decides, and the result is stored in the current Steps item.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = new StringBuilder();
			int cont;

			if (ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("IsWizardStepAvailable")));
				sb.AppendLine("Do Case");

				cont = 0;

				foreach (WizardStepNode conditionalStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					cont++;

					if (!conditionalStep.HasCondition)
						continue;

					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), cont));
					DisableStepCode(sb, conditionalStep, "&" + GetVariableNameFromId("WizardStep"));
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

		// Counterpart of the ToJson argument given to step components: it restores WizardSDT from
		// the WizardData text received by the global event.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.FromJson(&{1})", GetVariableNameFromId("WizardSDT"), GetVariableNameFromId("WizardData")));
		}

		// string.Format renders the bool as True or False, so IncreaseStep is assigned a literal
		// the generated code can read. Without conditional steps the direction does not matter,
		// and LoadStep is called directly.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if(ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(string.Format(" Do {0}", GetEventNameFromId("LoadConditionalStepControler")));
			}
			else
			{
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("LoadStep")));
			}           
		}

		// Runs the step node's IsStepAvailable event, then copies IsWizardStepAvailable, as that
		// event left it, into the Steps item at indexCode. indexCode is either a literal position
		// from LoadConditionalStepController or the WizardStep variable reference from
		// CheckConditionsInStepsSub.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)  
		{
			sb.AppendLine(string.Format("Do {0}", wizardStep.GetEventNameFromId("IsStepAvailable")));
			sb.AppendLine(string.Format("&{0}.Item({1}).Available = &{2}", GetVariableNameFromId("Steps"), indexCode, GetVariableNameFromId("IsWizardStepAvailable")));
		}

		// Without a Cancel action in the layout this returns null, consistent with
		// UpdateWizardStandardActions leaving no Cancel action to fire it.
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
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoPrevious")));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoNext")));
			return sb.ToString();
		}

		// Finish shares DoNext with Next; GlobalWizardNext tells completion apart through
		// IsFinish, which LoadStep sets on the last step.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("DoNext")));
			return sb.ToString();
		}

		// Only GlobalWizardNext takes a parameter, WizardData, which carries the wizard data into
		// the handler. Every other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
			{
				return string.Format("&{0}", GetVariableNameFromId("WizardData"));
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick"), 
	    BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		#endregion

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		
		#region [Variable Generator]
			
		// Maps the variables a layout's events may use, &Steps and &StepNumber, to this node's
		// variables. GetMappedSourceFromLayout applies this map to imported event source.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			{
				{ "&Steps", "&" + GetVariableNameFromId("Steps")} , { "&StepNumber", "&" + GetVariableNameFromId("StepNumber")} ,

			};
		}

		#endregion

		#region [Method Name Transformer]
			
		// Maps a Do 'GoToStep' call in layout events to this node's GoToStep event, since
		// GetDynamicMethods does not import that method from the layout.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>
			{
				{ GetWizardLayoutEvent("GoToStep") , base.GetEventNameFromId("GoToStep") }
			};
		}

		#endregion

		// Wraps the name in single quotes, the form user events take in the layout's events
		// source; for example, GoToStep becomes 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		#region [Dynamic Method]
		// Imports each method in the layout web panel's events source as a layout method of this
		// node, except 'GoToStep', which this node's own GoToStep definition supplies. Each name
		// pattern comes from CommonHelpers with the layout's control map, so control events follow
		// the renamed controls. With no layout web panel, or with a blank events source, the
		// collection is empty.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
			WebPanel layoutWebPanel = GetLayoutObjectWebPanel();

			if (layoutWebPanel != null)
			{
				string source = layoutWebPanel.Parts.Get<EventsPart>().Source;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWizardLayoutMainNode(layoutWebPanel.WebForm.Document).OuterXml);

				Dictionary<string, string> controlMap = GetControlMap(layoutWebPanel.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (CodeFragment cf in CodeFragment.GetParsedEventLines(source).Where(c => (c is MethodCode)))
					{

						MethodCode mc = (MethodCode)cf;
						if (mc.Name != GetWizardLayoutEvent("GoToStep"))
						{
							methods.Add(new MethodDefAttribute(mc.Name, mc.Type, MethodVisibilityType_Enum.Layout
								, CommonHelpers.GetFinalGenerationEventNamePattern(mc.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, mc.HasParentheses));
						}
					}
				}

			}

			return methods;
		}

		// Returns the code of a dynamic method: the MethodCode in the layout events whose Name
		// equals the method's InternalId, rewritten by GetMappedSourceFromLayout.
		public override string GetMethod(MethodDefAttribute method)
		{
			WebPanel webPanel = GetLayoutObjectWebPanel();
			var source = webPanel.Parts.Get<EventsPart>().Source;
			var codeFragments = CodeFragment.GetParsedEventLines((String)source);

			var mappedSource = codeFragments.FirstOrDefault(m => m is MethodCode && ((MethodCode)m).Name == method.InternalId) as MethodCode;
			return GetMappedSourceFromLayout((string)mappedSource?.Source);
		}

		internal string GetMappedSourceFromLayout(string source)
		{
			// Control names are mapped from the layout of this node's own ResponsiveLayoutObject.
			XmlDocument doc = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.Model).WebFormContent;
			Dictionary<string, string> control = GetControlMap(doc);
			var variableMap = GetVariableNameMap();
			var methodMap = GetMethodNameTransformationMap();

			// Three passes run in order. Words between non-word characters are looked up in the
			// control map, then &-prefixed variable names in GetVariableNameMap, then the quoted
			// name after Do in GetMethodNameTransformationMap. Each match goes to a
			// ControlMatchEvaluator built over that pass's map, so, for example, &Steps in layout
			// code can become this node's Steps variable.
			var ccc1 =  Regex.Replace(source, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(control).Evaluator));
			var ccc2 = Regex.Replace(ccc1, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator));
			var ccc =  Regex.Replace(ccc2, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodMap).Evaluator));

			return ccc;
		}
		
		#endregion

		// Each pass queries with the XPath built from usedControlNames, records one renamed
		// control and adds its new name to the list, so the next query is built from the longer
		// list. The loop ends only when a query matches no node.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			bool found = true;
			while (found)
			{
				found = false;
				XmlNode changedNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
				if (changedNode != null)
				{
					found = true;
					string controlName = changedNode.Attributes["controlName"].Value;
					string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(controlName, base.InternalName);
					controlMap[controlName] = newControlName;
					usedControlNames.Add(newControlName);
				}
			}
			// The steps user control is always mapped to this node's SELDAZOWizardStepsUC control
			// name, even though the loop above does not rename it.
			controlMap["SELDAZOWizardSteps"] = base.GetControlNameFromId("SELDAZOWizardStepsUC");
			return controlMap;
		}

		// Collects the web panels the wizard shows: each step's component in step order, skipping
		// steps without one, then the after-complete panel when it resolves. Entries come from
		// as-casts to WebPanel.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<WebPanel> panels = new BaseCollection<WebPanel>();
			WizardStepsNode steps = base.GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
					{
						panels.Add(step.WebComponent.GetKBObject(base.FormDesignerPart.Model) as WebPanel);
					}
				}
			}
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) != null)
			{
				panels.Add(AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) as WebPanel);
			}
			return panels;
		}

		public override int GetHelpPageId()
		{
			return 21509;
		}
    }
}
