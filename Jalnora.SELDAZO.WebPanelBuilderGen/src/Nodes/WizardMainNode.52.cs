/*
 * Turns a wizard node of a web panel designer into generated web form XML, variables and event
 * code. GetAbstractWebForm copies the form of a layout web panel taken from LayoutObjectCache and
 * finds its TableMainWizard table. It then renames controls, rebinds the steps user control, fills
 * the description, attributes and step component slots, and rewires the Previous, Next, Finish and
 * optional Cancel actions. GetVariables declares the variables the generated subroutines share;
 * the BaseDesignerNodeMethodImplementer methods emit code that keeps &WizardStep, the &Steps
 * collection and button visibility in step with the child WizardStepNode list. Data moves between
 * steps as JSON: LoadStep passes the SDT's ToJson() to each step component, and the
 * GlobalWizardNext handler reads &WizardData back into the SDT.
 */
using System;
using System.ComponentModel;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using GenGX = Artech.Genexus.Common;
using WebPanel = Artech.Genexus.Common.Objects.WebPanel;
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Artech.Common.Choices;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using WPGenOD = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Packages;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs an id with a name pattern containing
	// {InternalName}; the ids are what the GetControlNameFromId, GetVariableNameFromId and
	// GetEventNameFromId calls below look up. Method patterns in single quotes are subroutine
	// names used in Do statements, while the others name control or global events.
	[NodeDefinition("WizardMain", false, InternalNameDescription = "Wizard", IconResourceName = "Wizard_Main", IconResourceType = typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("TitleCell", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "TitleCell_Title_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "TextBlock_Title_{InternalName}")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDef("TitleClick", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "TextBlock_Title_{InternalName}.Click")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.DeclarationOnly, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "TitleContainerTable_{InternalName}")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "CollapsibleImage_{InternalName}.Click")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "CollapsibleImage_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.DeclarationOnly, "TableMainWizard_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Description_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Icon_{InternalName}")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "CollapsibleImageContainer_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.DeclarationOnly, "IsValid_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.DeclarationOnly, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.DeclarationOnly, "WizardSDT_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.DeclarationOnly, "IsFinish_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.DeclarationOnly, "Step_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.DeclarationOnly, "Steps_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.DeclarationOnly, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.DeclarationOnly, "Index_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DeclarationOnly, "WizardData_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.DeclarationOnly, "WizardStep_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.DeclarationOnly, "IncreaseStep_{InternalName}")]
	[MethodDef("Previous", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "'Next({InternalName})'")]
	[ControlDef("Next", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Next_{InternalName}")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "'Cancel({InternalName})'")]
	[ControlDef("Cancel", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Cancel_{InternalName}")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "'Finish({InternalName})'")]
	[ControlDef("Finish", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Finish_{InternalName}")]
	[MethodDef("DoNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'DoNext({InternalName})'")]
	[ControlDef("Previous", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "Previous_{InternalName}")]
	[MethodDef("LoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'LoadStep({InternalName})'")]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "K2BWizardStepsUC_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Cell, ControlVisibilityType_Enum.DeclarationOnly, "StepComponent_{InternalName}")]
	[MethodDef("UserLoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'DoPrevious({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.DeclarationOnly, "'GoToStep({InternalName})'")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.DeclarationOnly, "GlobalEvents.K2B_WizardNext")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]

	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		public override string InternalCaption => "Wizard";

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// IsVisibleProperty shows this only when the root form uses the Native generator and Title
		// is not empty.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}
		// Shown under the same conditions as Collapsible, and only while Collapsible is also true.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// GetDefaultValue takes the default from the designer settings' WizardIcon; the property
		// is shown only for the Native generator with a non-empty Title.
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Icon")]
		[KBObjectReferenceSettings(typeof(GenGX.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		// The wizard's data type: GetVariables types &WizardSDT on it, and InternalValidateData
		// stops with an error while it is unset.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GenGX.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// The template web panel whose form and events drive generation; the default is the
		// settings' WizardMainLayoutObject, and validation warns when the panel is not a layout or
		// not of the SDTWizard layout type.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GenGX.Objects.WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// LoadStep shows this panel in the step component at the step after the last one, and
		// GetWizardRelatedPanels lists it after the step panels.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GenGX.Objects.WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		// When true and the panel resolves, InitializeStepsControl adds one more entry to &Steps
		// so the steps control shows the completion panel as a step; visible only when the panel
		// reference resolves.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Name of that extra step; its default is the after-complete panel's Description.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// The default depends on Title: GetDefaultValue picks the settings' with-title or
		// without-title section class.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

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

		// Returns the generated name of the wizard's main table, the same name UpdateMainTable
		// writes into the layout.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// These four getters reuse the attributes-section images and classes from
		// WebPanelDesignerSettings rather than wizard-specific settings.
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

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		#region IAbstractWebFormGenerator Members
		// Returns null in three cases: the reference is unset, the cache has no LayoutObject for
		// it, or its Layout is not a WebPanel.
		public WebPanel GetLayoutObjectWebPanel()
		{
			LayoutObject layoutObject;
			if (ResponsiveLayoutObject == null)
				return null;

			layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model) as LayoutObject;
			if (layoutObject == null)
				return null;
			return layoutObject.Layout as WebPanel;
		}


		// Works on a copy: XmlNode.Clone is deep, so the edits below leave the cached layout
		// untouched, and HasCancelAction, which reads the cache, still sees the template's own
		// names. Only the edited table's OuterXml goes between the start and end markup, not the
		// whole layout document.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			XmlDocument wizardLayout = (XmlDocument)((XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent).Clone();
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			// A layout without a table whose controlName is TableMainWizard stops generation with
			// a message naming the layout object.
			if (wizardLayoutNode == null) throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));
			// The edits run in this order on the copy. Each helper that needs an element throws
			// WebPanelDesignerException when it is absent, so a layout missing the Previous, Next
			// or Finish action, the Description textblock or the WizardStepComponent textblock
			// fails the whole generation.
			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			sb.Append(wizardLayoutNode.OuterXml);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		// An XPath starting with // searches the whole document; the first matching table is
		// returned, or null when there is none.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// Rebinds every steps user control in the layout to this node's control name and
		// variables.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			var ucws = wizardLayoutNode.SelectNodes("//ucw");
			foreach (XmlNode uc in ucws)
			{
				// ucw elements without the custom properties attribute are skipped; the others are
				// parsed as XML and written back re-serialized, even when no property changed.
				XmlAttribute customProperties = uc.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties == null)
					continue;
				string oldUCContent = customProperties.Value;
				XmlDocument customPropertiesDoc = new XmlDocument();
				customPropertiesDoc.LoadXml(oldUCContent);

				// Only the instance whose ControlName is K2BWizardSteps is changed: ControlName
				// becomes the generated control name, and three properties are bound to &Steps,
				// &WizardStep and &StepNumber, with the & prefix marking a variable reference.
				if (UserControlHasControlName(customPropertiesDoc, "K2BWizardSteps"))
				{
					UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("K2BWizardStepsUC"));
					UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
					UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
					UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}
				customProperties.Value = customPropertiesDoc.OuterXml;
			}
		}

		// Finds the first Property whose Name text is ControlName and compares its Value text
		// exactly, case included; returns false when either element is missing.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode controlNameProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (controlNameProperty == null)
				return false;
			if (controlNameProperty.ParentNode.SelectSingleNode("./Value") != null)
				return controlNameProperty.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
			return false;
		}

		// The property name is spliced into the XPath literal; a property that is not present is
		// left alone, and a null value is written as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (propertyNode != null)
				propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
		}

		// Previous, Next and Finish are mandatory because UpdateWizardActionInWebForm throws when
		// one is missing; Cancel is updated only when the layout has it, which makes it optional.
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

		// Reads the cached, unedited layout, for code generators such as LoadStep and the Cancel
		// event that have no copy at hand; it only reads, so no clone is taken.
		private bool HasCancelAction()
		{
			XmlDocument wizardLayoutDoc = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutDoc);
			return HasCancelAction(wizardLayoutNode);
		}

		// True when any action element has controlName exactly Cancel.
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			const string cancelAction = "Cancel";
			return wizardLayout.SelectSingleNode("//action[@controlName=\"" + cancelAction + "\"]") != null;
		}

		// Points the action's controlName and onClickEvent at this node's generated control and
		// event, so clicking the template's Previous button runs this node's Previous event, which
		// does DoPrevious.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode buttonNode = (XmlNode)wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (buttonNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(buttonNode, "controlName", newControlName);
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(buttonNode, "onClickEvent", newEvent);
		}

		// The placeholder textblock becomes a web component with the generated name; which object
		// it shows is set at run time by LoadStep through .Object = ....Create(...).
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xpath = null, newContent = null;
			xpath = "//textblock[@controlName=\"WizardStepComponent\"]";
			newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
			ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// The AttributesNode child's own abstract form replaces the placeholder; without that
		// child the content stays empty and ReplaceLayoutNode removes the placeholder instead of
		// throwing.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xpath = null, newContent = null;
			xpath = "//textblock[@controlName=\"Attributes\"]";
			newContent = string.Empty;
			var attributesNode = this.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				newContent = attributesNode.GetAbstractWebForm(webFormPart);
			}
			ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
		}

		// Empty content removes every match and raises no error even when nothing matches;
		// non-empty content needs at least one match and otherwise throws with the given message.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlDocument wizardLayoutDoc;
			XmlNode newNode;
			if (string.IsNullOrEmpty(newContent))
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
				return;
			}
			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}
			wizardLayoutDoc = new XmlDocument();
			wizardLayoutDoc.LoadXml(newContent);
			// The parsed node belongs to the separate wizardLayoutDoc, and XmlNode insertion
			// rejects nodes from another document, so it is first copied with its children into
			// the layout's owner document.
			newNode = (XmlNode)wizardLayout.OwnerDocument.ImportNode(wizardLayoutDoc.DocumentElement, true);

			WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newNode, wizardLayout);
		}

		// Finds the table by its template name and gives it the generated name; a missing table
		// throws WizardLayoutNotContainTable.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode table = (XmlNode)wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (table == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(table, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// A missing textblock throws; an empty Description removes the textblock from its parent
		// so no empty caption is rendered; otherwise it gets the generated name and the
		// Description as caption.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode descriptionTextBlock = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionTextBlock == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}
			if (string.IsNullOrEmpty(Description))
			{
				descriptionTextBlock.ParentNode.RemoveChild(descriptionTextBlock);
				return;
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionTextBlock, "controlName", GetControlNameFromId("Description"));
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionTextBlock, "caption", Description);
		}
		#endregion

		// Hands the fixed list of template control names and this node's InternalName to
		// WebFormHelper.ReplaceControlNames, applied to the table subtree.
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> controlsToChange = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, controlsToChange, this.InternalName);
		}

		// A new list is built on each call; GetControlMap appends to its copy, so those additions
		// never carry over to another call.
		private List<string> GetUsedControlNames()
		{
			return new List<string>()
				{
				  TableMainWizadInLayoutName,
				  "Description",
				  "Attributes",
				  "WizardStepComponent",
				  "K2BWizardSteps",
				  "Previous",
				  "Next",
				  "Finish",
				  "Cancel"
				};
		}

		#region INodeGetDefaultValue Members

		// Handled ids always return true; an id without a case throws, naming the property and
		// this node's Path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveLayoutObject":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
					break;
				// For example, an empty Title gives the without-title section class, and a Title
				// of "Customer" gives the with-title class, both built from the settings.
				case "SectionClass":
					if (string.IsNullOrEmpty(Title))
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					else
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				    break;
                case "IconImage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
                    break;
				// The panel is resolved against the model taken from the property bag; when it
				// does not resolve, the default is null and the method returns at once.
				case "AfterCompletePanelTitle":
                    GenGX.Objects.WebPanel afterCompletePanel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
					if (afterCompletePanel == null)
					{
						value = null;
						return true;
					}
					value = afterCompletePanel.Description;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}
		#endregion

		#region INodeIsVisibleProperty Members

		// hasAfterCompletePanel needs the reference to resolve, not just be set. For example,
		// AfterCompletePanelTitle shows only when the panel resolves and
		// AfterCompletePanelAsNewStep is true. Ids without a case throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool hasAfterCompletePanel = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null;
			switch (propertyName)
			{
				case "Collapsible":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native && !string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native && !string.IsNullOrEmpty(Title) && Collapsible;
				case "SectionClass":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native;
				case "IconImage":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native && !string.IsNullOrEmpty(Title);
				case "AfterCompletePanelTitle":
					if (hasAfterCompletePanel)
						return AfterCompletePanelAsNewStep;
                    else
						return false;
				case "AfterCompletePanelAsNewStep":
                    return hasAfterCompletePanel;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		// Errors return false at once, while warnings are added and checking goes on. The checks
		// run in order: layout reference set, layout resolved, layout kind, SDT set, and Smooth UX
		// on the root form.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference responsiveLayoutObject = this.ResponsiveLayoutObject;
			if (responsiveLayoutObject == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			KBObject responsiveWebPanel = responsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model);
			if (responsiveWebPanel == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// The layout type is read only when IsLayout is true, so a panel that is not a layout
			// at all gets one warning rather than two.
			if (!responsiveWebPanel.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, responsiveWebPanel.Name),
					MessageLevel.Warning,
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
			}
			else if (responsiveWebPanel.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.SDTWizard)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, responsiveWebPanel.Name),
					MessageLevel.Warning,
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
			}

			// This check runs after the layout warnings, so an unset SDT can be reported together
			// with them.
			if (this.SDT == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error,
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}

			// The wizard is refused unless the root web form has Smooth UX; this is the last
			// check.
			if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth,
					MessageLevel.Error));
				return false;
			}
			return true;

		}

		#region IGetCommands Members
		// CommandCreateWizardStep is always offered first; the three commands that add attributes
		// appear only while the node has no AttributesNode child, so at most one attributes
		// section can be added this way.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();
			if (GetChildByType<AttributesNode>() != null)
				yield break;
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
		}
		#endregion

		#region IVariablesGenerator Members
		// True when any WizardStepNode under the WizardStepsNode child has HasCondition; false
		// when there is no steps node. This flag decides whether the three extra variables and the
		// controller and condition subroutines are generated, and whether LoadStepMethodToCall
		// goes through the controller.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			else return false;
		}

		// Yields eight variables always and three more when some step is conditional. Each
		// FormVariable pairs a new Variable with a VariableDef id from the class attributes, and
		// enumeration is lazy, so the SDT lookups happen only when the caller reaches those items.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{

			GenGX.Variable var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsFinish");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.NUMERIC;
			yield return new FormVariable(var, "WizardStep");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.LONGVARCHAR;
			yield return new FormVariable(var, "WizardData");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsValidWizard");

			var = new GenGX.Variable(varsPart);
			// &WizardSDT is typed on this node's SDT property, which InternalValidateData requires
			// to be set.
			Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "WizardSDT");

			var = new GenGX.Variable(varsPart);
			// &Steps is typed on the SDT named K2BWizardSteps from the model and &Step on its
			// K2BWizardStepsItem level, so each &Step can be added to &Steps by
			// InitializeStepsControl.
			Jalnora.Genexus.Common.Objects.SDT wizardSteps = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(var, wizardSteps);
			yield return new FormVariable(var, "Steps");

			var = new GenGX.Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(var, wizardSteps, "K2BWizardStepsItem");
			yield return new FormVariable(var, "Step");

			if (!ShouldContainConditionalStep())
				yield break;

			// These three serve only LoadConditionalStepController and CheckConditionsInSteps.
			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IncreaseStep");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsWizardStepAvailable");

			var = new GenGX.Variable(varsPart);
			var.Type = GenGX.eDBType.NUMERIC;
			yield return new FormVariable(var, "AuxIndex");
		}
		#endregion

		#region IWizardMainNode Members

		// Concatenating a C# bool produces True or False. For example, increaseStep false emits
		// "&... = False" and then a Do of the controller; without conditional steps the flag is
		// ignored and LoadStep is called directly.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = " + increaseStep);
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

        }

		// Parses the layout panel's events, takes the first MethodCode whose Name equals the
		// method's InternalId, and returns its source mapped to this node's names.
		public override string GetMethod(MethodDefAttribute method)
		{
			var eventsSource = this.GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source;
			var parseredEventLines = CodeFragment.GetParsedEventLines(eventsSource);
			var m = parseredEventLines.FirstOrDefault(c => c is MethodCode && ((MethodCode)c).Name == method.InternalId) as MethodCode;
			return GetMappedSourceFromLayout(m?.Source);
        }

		// Three regex passes run in turn: words surrounded by non-word characters against the
		// control map, &variables against the variable map, and Do calls with a quoted name
		// against the method map; each pass hands its matches to a ControlMatchEvaluator built on
		// one map.
		internal string GetMappedSourceFromLayout(string source)
		{
            var xmlDoc = new XmlDocument();
			// The control map is built from the root WebFormNode's GridLayout, the generated form,
			// not from the template.
			xmlDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);
            Dictionary<string, string> map = GetControlMap(xmlDoc);
			Dictionary<string, string> variableNameMap = this.GetVariableNameMap();
                
            Dictionary<string, string> methodNameTransformationMap = this.GetMethodNameTransformationMap();

			return Regex.Replace(
                        Regex.Replace(
                            Regex.Replace(
                                source, @"\W(\w+)\W", new ControlMatchEvaluator(map).Evaluator),
                        @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator),
                        @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
        }

		// The document is not modified, so the loop ends only when the XPath built from the
		// growing list stops matching. Each pass records the first matched control's old-to-new
		// name pair and appends the new name to that list.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> controlsToChange = GetUsedControlNames();
			Dictionary<string, string> map = new Dictionary<string, string>();
			bool thereAreMoreControlsToRename;

			do
			{
				thereAreMoreControlsToRename = false;
				XmlNode firstControlToChange = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(controlsToChange));
				if (firstControlToChange != null)
				{
					thereAreMoreControlsToRename = true;
					string oldName = firstControlToChange.Attributes["controlName"].Value;
					string newName = WebFormHelper.GetNewControlName(oldName, this.InternalName);
					map[oldName] = newName;
					controlsToChange.Add(newName);
				}
			} while (thereAreMoreControlsToRename);

			// Set last, this entry overrides anything the loop recorded, so references to the
			// template's steps control point to the generated user control name, the same one
			// UpdateUserControlSDT writes into ControlName.
			map["K2BWizardSteps"] = this.GetControlNameFromId("K2BWizardStepsUC");
			return map;
		}

		// Step panels come first in child order, then the after-complete panel when it resolves;
		// steps without a WebComponent are skipped.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<GenGX.Objects.WebPanel> relatedWebPanels = new BaseCollection<WebPanel>();
            WizardStepsNode stepsNode = this.GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
			    foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
			    {
				    if (step.WebComponent != null)
                    {
					    relatedWebPanels.Add(step.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                    }
			    }
            }
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
			{
                relatedWebPanels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }
			return relatedWebPanels;
		}

		// Start-up order: card initialization, first step, control not completed, &Steps built
		// before the user's SDT initialization, then a forward load so conditional skipping moves
		// ahead from step 1.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		public override int GetHelpPageId()
		{
			return 21509;
		}
		#endregion

		#region MethodsImplementations
		// For example, steps titled Data and Confirm plus an after-complete step titled Done give
		// items 1, 2 and 3, all Available True. Without a WizardStepsNode child, only the line
		// that resets &Steps is emitted.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string steps = (string)GetVariableNameFromId("Steps");
			string auxStep = (string)GetVariableNameFromId("Step");
			sb.AppendLine("&" + steps + " = new()");

			int stepNumber = 1;
			WizardStepsNode steps_ = this.GetChildByType<WizardStepsNode>();
			if (steps_ == null)
				return sb.ToString();
			foreach (WizardStepNode step in steps_.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine("&" + auxStep + " = new()");
				sb.AppendLine("&" + auxStep + ".StepNumber = " + stepNumber);
				sb.AppendLine("&" + auxStep + ".StepName = \"" + step.Title + "\"");
				sb.AppendLine("&" + auxStep + ".Available = True");
				sb.AppendLine("&" + steps + ".Add(&" + auxStep + ")");
				stepNumber++;
			}
			if (AfterCompletePanelAsNewStep)
			{
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(base.FormDesignerPart.Model) as WebPanel != null)
				{
					sb.AppendLine("&" + auxStep + " = new()");
					sb.AppendLine("&" + auxStep + ".StepNumber = " + stepNumber);
					sb.AppendLine("&" + auxStep + ".StepName = \"" + AfterCompletePanelTitle + "\"");
					sb.AppendLine("&" + auxStep + ".Available = True");
					sb.AppendLine("&" + steps + ".Add(&" + auxStep + ")");
				}
			}
			return sb.ToString();
		}

		// Emits only comments into a public subroutine that the user fills in.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// Buttons first get their usual state, and the Do Case then overrides it per step, so each
		// case lists only what differs.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();

			string next = GetControlNameFromId("Next");
			string previous = GetControlNameFromId("Previous");
			string finish = GetControlNameFromId("Finish");
			bool hasCancel = HasCancelAction();
			string cancel = string.Empty;
			if (hasCancel)
				cancel = GetControlNameFromId("Cancel");
			string wizardSDT = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(next + ".Visible = True");
			sb.AppendLine(previous + ".Visible = True");
			sb.AppendLine(finish + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancel)
				sb.AppendLine(cancel + ".Visible = True");

			sb.AppendLine("Do Case");
			WizardStepsNode steps_ = this.GetChildByType<WizardStepsNode>();
			int i = 1;
			if (steps_ != null)
			{
				int stepCount = steps_.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode step in steps_.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + i);
					// Each case creates the step's panel with the SDT serialized by ToJson as its
					// argument; the leading & turns the name plus ".ToJson()" into a variable
					// expression. Each step's WebComponent has to resolve here.
					sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + step.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardSDT + ")");
					// With three steps, case 1 hides Previous and case 3 hides Next, shows Finish
					// and sets &IsFinish; with a single step both apply to case 1.
					if (i == 1)
						sb.AppendLine(previous + ".Visible = False");
					if (i == stepCount)
					{
						sb.AppendLine(next + ".Visible = False");
						sb.AppendLine(finish + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					i++;
				}
			}
			// i is now the step count plus one, so with three steps this is Case &WizardStep = 4.
			// The case is emitted even without an after-complete panel; then the component is left
			// as it is, but the buttons are hidden and WizardCompleted is set. Finish stays hidden
			// from the defaults above.
			sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + i);
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
			{
				sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardSDT + ")");
			}
			if (hasCancel)
				sb.AppendLine(cancel + ".Visible = False");
			sb.AppendLine(next + ".Visible = False");
			sb.AppendLine(previous + ".Visible = False");
			sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
			sb.AppendLine("EndCase");
			// The user hook runs after every case, the completion case included.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}
		
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Runs when the global wizard-next event arrives: it parses &WizardData into the SDT, lets
		// the root form append its own SDT loading, then either completes the wizard or moves one
		// step ahead.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			string wizardStep = (string)GetVariableNameFromId("WizardStep");
			string varIsFinish_Id = (string)GetVariableNameFromId("IsFinish");
			LoadSDTCode(sb);
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			webFormNode.AppendWizardSDTLoad(sb);
			sb.AppendLine("If &" + varIsFinish_Id);
			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			WizardStepsNode steps_ = this.GetChildByType<WizardStepsNode>();
			if (steps_ != null)
				sb.AppendLine("&" + wizardStep + " = " + (steps_.GetChildrenByType<WizardStepNode>().Count() + 1));
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
			sb.AppendLine("&" + varIsFinish_Id + " = False");
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");
			// Appended after EndIf, so the grid refresh runs on both branches.
			webFormNode.AppendRelatedGridRefreshInWizard(sb);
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

		// Only raises the global confirm event; the step advances in the GlobalWizardNext handler,
		// which receives &WizardData as its parameter.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.K2B_WizardConfirm()";
		}

		// The guard keeps &WizardStep at 1 or more, and the load runs with increaseStep false so
		// conditional skipping moves backward.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)GetVariableNameFromId("WizardStep");
			sb.AppendLine("If &" + wizardStep + " > 1");
			sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// For example, with &WizardStep 3, &StepNumber 1 sets the step to 1 and loads backward;
		// &StepNumber 5 goes through DoNext, the same path as Next; an equal number does nothing.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)GetVariableNameFromId("WizardStep");
			string stepNumber = (string)GetVariableNameFromId("StepNumber");
			sb.AppendLine("If &" + stepNumber + " > &" + wizardStep);
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine("If &" + stepNumber + " < &" + wizardStep);
			sb.AppendLine("&" + wizardStep + " = &" + stepNumber);
            LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
            return sb.ToString();
		}

		// Returns null when no step is conditional. Otherwise it moves &WizardStep in the current
		// direction until the steps control marks the step available, then loads it.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = null; 
			if (ShouldContainConditionalStep())
			{
				sb = new StringBuilder();
				string wizardStep = (string)GetVariableNameFromId("WizardStep");
				string auxIndex = (string)GetVariableNameFromId("AuxIndex");
				string step = (string)GetVariableNameFromId("Step");
				string increaseStep = (string)GetVariableNameFromId("IncreaseStep");
				string isWizardStepAvailable = (string)GetVariableNameFromId("IsWizardStepAvailable");

				int stepCount = 0;

				// When going backward, every item after the current step is set Available again.
				// For example, at step 2 of 4, items 3 and 4 are reset, so steps skipped on an
				// earlier forward pass are checked anew.
				sb.AppendLine("If not &" + increaseStep);
				sb.AppendLine("&" + auxIndex + " = 0");
				sb.AppendLine("For &" + step + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + auxIndex + " += 1");
				sb.AppendLine("If &" + auxIndex + " > &" + wizardStep);
				sb.AppendLine("&" + step + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
				// Steps whose condition is checked Always are evaluated on every load, at a fixed
				// 1-based index written as a literal, whatever the current step is.
				foreach (WizardStepNode wizardStepNode in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					stepCount++;
					if (wizardStepNode.HasCondition && wizardStepNode.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						sb.AppendLine("&" + isWizardStepAvailable + " = True");
						DisableStepCode(sb, wizardStepNode, stepCount.ToString());
					}
				}
				// The current step is checked first; while it is unavailable the step moves
				// forward or back, with backward moves stopping at 1, and is checked again.
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				sb.AppendLine("Do While not &" + isWizardStepAvailable);
				sb.AppendLine("If &" + increaseStep);
				sb.AppendLine("&" + wizardStep + " +=1");
				sb.AppendLine("Else");
				sb.AppendLine("If &" + wizardStep + " > 1");
				sb.AppendLine("&" + wizardStep + " -=1");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
                sb.AppendLine("EndDo");
				// LoadStep runs only after the loop has settled on an available step.
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

                return sb.ToString();
			}
			else return null;
		}

		// Returns null when no step is conditional. &IsWizardStepAvailable starts True, so steps
		// without a condition, and the step after the last one, count as available; a conditional
		// step's case evaluates it and writes the result to the item at &WizardStep.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = null;
			if (ShouldContainConditionalStep())
			{
				sb = new StringBuilder();
				int stepCount = 0;

				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				foreach (WizardStepNode step in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
						stepCount++;
						if (step.HasCondition)
						{
							sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + stepCount);
							DisableStepCode(sb, step, "&" + GetVariableNameFromId("WizardStep"));
						}
				}
				sb.AppendLine("EndCase");
                return sb.ToString();
			}
			else return null;
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
        }
		#endregion

		#region Helpers
		// Emits the line that parses the JSON in &WizardData into &WizardSDT.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// Runs the step node's own IsStepAvailable subroutine, then copies &IsWizardStepAvailable
		// into the Available flag of &Steps at indexCode, which is either a literal number or the
		// &WizardStep expression.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}
		#endregion

		#region Events Implementations

        // The title click and the collapsible image click share one generator through two
        // attributes.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		// Emits a bare return only when the template layout has a Cancel action; otherwise it
		// returns null.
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

		// Finish runs the same DoNext as Next; the handler tells them apart through &IsFinish,
		// which LoadStep sets on the last step.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return sb.ToString();
		}
		#endregion

		#region IDynamicMethodsGenerator Members

		// Only GlobalWizardNext gets a parameter, &WizardData, which the handler parses through
		// LoadSDTCode.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
				return "&" + GetVariableNameFromId("WizardData");
			else
				return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Layout events refer to &Steps and &StepNumber; the second regex pass in
		// GetMappedSourceFromLayout swaps them for this node's variable names.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
			{ {"&Steps", "&" + this.GetVariableNameFromId("Steps")}, 
			{"&StepNumber", "&" + this.GetVariableNameFromId("StepNumber")}
			};
		}

		// Used by the third regex pass, so a Do 'GoToStep' in layout code calls this node's
		// GoToStep subroutine.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{ 
				{this.GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")},
			};
		}

		// Wraps the name in single quotes, the form subroutine names take in Do statements and
		// MethodDef patterns.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Turns each method found in the layout's events into a declaration-only
		// MethodDefAttribute whose generated name comes from the control map; with no layout
		// panel, or events that are empty or whitespace, the collection is empty.
		public System.Collections.Generic.ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			System.Collections.Generic.ICollection<MethodDefAttribute> methods = new Jalnora.Common.Collections.BaseCollection<MethodDefAttribute>();
			WebPanel ucWizardMain = GetLayoutObjectWebPanel();
			if (ucWizardMain != null)
			{
				string eventsSource = ucWizardMain.Parts.Get<EventsPart>().Source;
				XmlDocument wizardMainLayoutDoc = new XmlDocument();
				wizardMainLayoutDoc.LoadXml(GetWizardLayoutMainNode(ucWizardMain.WebForm.Document).OuterXml);
				
				Dictionary<string, string> generationMap = this.GetControlMap(ucWizardMain.WebForm.Document);
				if (!string.IsNullOrEmpty(eventsSource.Trim()))
				{
					var parsedEvents = CodeFragment.GetParsedEventLines(eventsSource);
					var eventCodes = parsedEvents.Where(c => c is MethodCode);
					foreach (var v in eventCodes)
                    {
						var eventCode = (MethodCode)v;
						// 'GoToStep' is left out because this node generates its own GoToStep
						// subroutine, and layout calls to it are remapped by
						// GetMethodNameTransformationMap.
						if (eventCode.Name != this.GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(eventCode.Name, eventCode.Type, MethodVisibilityType_Enum.DeclarationOnly, CommonHelpers.GetFinalGenerationEventNamePattern(eventCode.Name, generationMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, eventCode.HasParentheses));
                        }
					}
					
				}
			}
			return methods;
		}
		#endregion
	}
}
