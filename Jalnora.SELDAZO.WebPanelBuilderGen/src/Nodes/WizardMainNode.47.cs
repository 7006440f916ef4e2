/*
 * Builds a wizard section for the web panel designer from a layout web panel chosen in
 * ResponsiveLayoutObject. GetAbstractWebForm takes that layout's TableMainWizard table, renames
 * its controls to per-instance names, and puts the step component, the attributes section, the
 * description and the action buttons into it. GetVariables, AppendStartCode and the
 * BaseDesignerNodeMethodImplementer methods emit the variables and GeneXus event code that move
 * &WizardStep between steps, load each step's web component with the serialized wizard SDT, and
 * skip conditional steps. The navigation subs call each other through Do, so a change to one
 * generator's output can change the behaviour of the others. Designer support covers property
 * defaults, property visibility, validation, commands, and events read from the layout's own
 * Events part and rewritten to this node's names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef maps a logical id used below to a name pattern
	// containing {InternalName}. Generated names therefore carry the node's internal name. The
	// Get...NameFromId calls in this class look names up by these ids.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_AfterComplete({InternalName})'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_InitializeWizardSDT({InternalName})'", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_WizardNext'", true)]
	[MethodDef("Previous", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
	[ControlDef("Next", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Main, ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator,
		ICardComponent
	{
		// Fixed caption shown for the node in the designer tree.
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Its default is the WizardIcon designer setting (see GetDefaultValue). It is shown only
		// with the Default web form generator and a non-empty Title (see IsVisibleProperty).
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Title"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		// Shown under the same conditions as IconImage: Default generator and a non-empty Title.
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// Shown only when Title is set, the generator is Default, and Collapsible is true.
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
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

		// Required. InternalValidateData stops with a warning when it is unset, and GetVariables
		// resolves it to type the WizardSDT variable.
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Supplies both the XML layout used by GetAbstractWebForm and the event source read by
		// GetMethod and GetDynamicMethods. Its default is the WizardMainLayoutObject designer
		// setting.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel)), NodePropertyDefinition]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Optional panel loaded into the step component in the extra completion case of LoadStep.
		// GetWizardRelatedPanels also returns it.
		[KBObjectReferenceSettings(typeof(WebPanel)), NodePropertyDefinition]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		// Visible only when AfterCompletePanel resolves to an object. When true,
		// GenerateInitializeStepsControlSub adds the panel as one more entry in the steps list.
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[NodePropertyDefinition, DefaultValue(false)]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Defaults to the Description of the AfterCompletePanel web panel, or null when that
		// reference does not resolve to a web panel.
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[NodePropertyDefinition]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// Resolved through GetClassType. The default class depends on whether Title is empty (see
		// GetDefaultValue).
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[NodePropertyDefinition]
		public ClassType SectionClass
		{
			get { return ((ClassType)GetClassType(this, "SectionClass")); }
			set { SetPropertyValue("SectionClass", value); }
		}

		#region Redirections

		// Each accessor in this region returns the generated name for one ControlDef id, so
		// callers need not know the name pattern.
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

		// Uses the same id that UpdateMainTable uses to rename the layout's main table, so the
		// result is that table's generated name.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}

		#endregion

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		#region Switching Images

		// The open and collapsed images, icon class and collapsed class are the designer's
		// attributes-section settings, reused here for the wizard.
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

		// Goes through the SectionClass getter, so the Title-dependent default applies when no
		// class was set.
		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		#endregion

		// Returns null when no layout reference is set, or when LayoutObjectCache has no entry for
		// it.
		public Jalnora.Genexus.Common.Objects.WebPanel GetLayoutObjectWebPanel()
		{
			if (this.ResponsiveLayoutObject == null)
			{
				return null;
			}
			var layout = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
			return (layout == null) ? null : layout.Layout;
		}

		// Builds the abstract web form text in three parts: the card start from the helper, the
		// rewritten layout table as raw XML, then the card end.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webFormStringBuilder = new StringBuilder();
			// Add the panel definition to the beginning of the ABS text stream.
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(webFormStringBuilder, this);

			// The layout document comes from LayoutObjectCache by entity key. A missing layout is
			// reported as a warning in InternalValidateData, not here.
			var layoutWebFormDoc = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			// Validate and get the wizard layout Main Table Node
			XmlNode wizardLayoutNode = this.GetWizardLayoutMainNode(layoutWebFormDoc);

			if (wizardLayoutNode == null)
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, this.ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));
				
			// ReplaceControlNames runs first and leaves the names from GetUsedControlNames alone.
			// The Update calls that follow can therefore still find the Description, Next,
			// Attributes and similar placeholders by their layout names before renaming or
			// replacing them.
			this.ReplaceControlNames(wizardLayoutNode);
			this.UpdateUserControlSDT(wizardLayoutNode);
			this.UpdateMainTable(wizardLayoutNode);
			this.UpdateDescription(wizardLayoutNode);
			// Inlines the child AttributesNode's own abstract web form in place of the Attributes
			// placeholder, or removes the placeholder when there is no such child.
			this.UpdateAttributes(wizardLayoutNode, webFormPart);
			this.UpdateWizardStepComponent(wizardLayoutNode);
			this.UpdateWizardStandardActions(wizardLayoutNode);
			// Append the User Layout to the middle of the ABS text stream.
			webFormStringBuilder.Append(wizardLayoutNode.OuterXml);
			// End the panel definition at the end of the ABS text stream.
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(webFormStringBuilder);

			return webFormStringBuilder.ToString();
		}

		// Returns the first table whose controlName is TableMainWizard, or null.
		// GetAbstractWebForm turns null into an exception.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// Each ucw element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds an XML document. It
		// is parsed, edited only when it belongs to the steps control, and written back. LoadXml
		// throws XmlException when that text is not well-formed XML.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			foreach (XmlNode sdtNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute attavalueAttribute = sdtNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (attavalueAttribute != null)
				{
					var sdt = attavalueAttribute.Value;
					XmlDocument propertyDoc = new XmlDocument();
					propertyDoc.LoadXml(sdt);

					// Binds the steps user control to &Steps, &WizardStep and &StepNumber.
					// GoToStep later compares StepNumber (the selected step) with WizardStep (the
					// current step).
					if (UserControlHasControlName(propertyDoc, "SELDAZOWizardSteps"))
					{
						UpdateUserControlProperty(propertyDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
						UpdateUserControlProperty(propertyDoc, "WizardSteps", "&" + this.GetVariableNameFromId("Steps"));
						UpdateUserControlProperty(propertyDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
						UpdateUserControlProperty(propertyDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
					}
					attavalueAttribute.Value = propertyDoc.OuterXml;
				}
			}
		}

		// Finds the Property whose Name text is ControlName and compares its Value text exactly,
		// case included. It returns false when either the Name or the Value node is absent.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode userControlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (userControlNameNode != null && userControlNameNode.ParentNode.SelectSingleNode("./Value") != null)
				return (userControlNameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName);
			return false;
		}

		// The property name is concatenated into the XPath. When no Property has that Name,
		// nothing changes. A null newValue is written as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode userControlPropertyNameNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (userControlPropertyNameNode != null)
				userControlPropertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText = (newValue ?? "");
		}
		
		// Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
		// throws otherwise. Cancel is optional and is rewired only when present.
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			this.UpdateWizardActionInWebForm(wizardLayout, "Previous", this.GetControlNameFromId("Previous"), this.GetEventNameFromId("Previous"));
			this.UpdateWizardActionInWebForm(wizardLayout, "Next", this.GetControlNameFromId("Next"), this.GetEventNameFromId("Next"));
			this.UpdateWizardActionInWebForm(wizardLayout, "Finish", this.GetControlNameFromId("Finish"), this.GetEventNameFromId("Finish"));

			if (HasCancelAction(wizardLayout))
			{
				this.UpdateWizardActionInWebForm(wizardLayout, "Cancel", this.GetControlNameFromId("Cancel"), this.GetEventNameFromId("Cancel"));
			}
		}

		// This overload reads the layout again from the cache. It serves generators such as
		// GenerateLoadStepSub and GenerateCancelEvent, which have no layout node in hand.
		private bool HasCancelAction()
		{
			XmlDocument layoutWebFormDoc = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayout = this.GetWizardLayoutMainNode(layoutWebFormDoc);

			return HasCancelAction(wizardLayout);
		}

		// An XPath starting with // searches from the root of the owning document, not only below
		// wizardLayout.
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
		}

		// Finds the layout action by its layout controlName and points it at this node's control
		// and event. For example, with the patterns above, Next gets the name from
		// Next_{InternalName} and the click event 'Next({InternalName})'. A missing action throws,
		// naming the action.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode actionCode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (actionCode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionCode, "controlName", newControlName);
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionCode, "onClickEvent", newEvent);
		}

		// Replaces the WizardStepComponent placeholder textblock with a web component control.
		// GenerateLoadStepSub later sets that control's Object for each step.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string componentWizardStepPath = "//textblock[@controlName=\"WizardStepComponent\"]";

			string componentWizardStepXML = WebLayoutHelper.WebComponent(this.GetControlNameFromId("WizardStepComponent"), string.Empty);
			this.ReplaceLayoutNode(wizardLayout, componentWizardStepPath, componentWizardStepXML, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// When there is no AttributesNode child, the content stays empty, and ReplaceLayoutNode
		// removes the placeholder instead of failing.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string componentAttributesPath = "//textblock[@controlName=\"Attributes\"]";

			string attributesNodeAbsCode = string.Empty;
			if (this.GetChildByType<AttributesNode>() != null)
			{
				attributesNodeAbsCode = this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			}

			this.ReplaceLayoutNode(wizardLayout, componentAttributesPath, attributesNodeAbsCode, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// Empty content deletes every match and returns, even when nothing matches. Non-empty
		// content needs at least one match, otherwise it throws errorMessage. The new XML is
		// parsed in its own XmlDocument and then imported, because XmlNode insertion rejects nodes
		// that belong to a different document.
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
			XmlDocument componentDoc = new XmlDocument();
			componentDoc.LoadXml(newContent);
			XmlNode componentTemplate = wizardLayout.OwnerDocument.ImportNode(componentDoc.DocumentElement, true);
			WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), componentTemplate, wizardLayout);
		}

		// Renames the layout's main table to this node's generated table name. A layout without
		// the table throws WizardLayoutNotContainTable.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode tableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (tableNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(tableNode, "controlName", this.GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The Description textblock must exist in the layout. It is deleted when the node's
		// Description is empty; otherwise it gets a generated name and the Description text as its
		// caption.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}

			if (string.IsNullOrEmpty(this.Description))
			{
				descriptionNode.ParentNode.RemoveChild(descriptionNode);
			}
			else
			{
				Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionNode, "controlName", this.GetControlNameFromId("Description"));
				Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(descriptionNode, "caption", this.Description);
			}
		}

		// Renames the layout's extra controls per InternalName. The names from GetUsedControlNames
		// are passed so those placeholders stay untouched for the later steps.
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = this.GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		// Layout control names this class handles itself. A new list is built on each call because
		// GetControlMap appends to the list it receives.
		private List<string> GetUsedControlNames()
		{
			return new List<string>(new string[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" });
		}

		// Covers ResponsiveLayoutObject, AfterCompletePanelTitle, SectionClass and IconImage. Any
		// other property name throws PELRETECNoDefaultResolverImplemented with the node path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveLayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
				return true;
			}

			if (propertyName == "AfterCompletePanelTitle")
			{
				// The panel is resolved in the model taken from the property bag. When it is not a
				// WebPanel, the default title is null but true is still returned.
				KBObjectReference afterCompletePanel = (KBObjectReference)this.AfterCompletePanel;
				WebPanel afterCompletePanelWebPanel = afterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
				if (afterCompletePanelWebPanel == null)
				{
					value = null;
				}
				else
				{
					value = afterCompletePanelWebPanel.Description;
				}
				// Return the Description of the WebPanel as set in the WebPanel Properties.
				return true;
			}

			if (propertyName == "SectionClass")
			{
				// For example, an empty Title gives AttributesSectionWithoutTitleDefaultClass, and
				// a Title such as Data gives AttributesSectionWithTitleDefaultClass.
				if (string.IsNullOrEmpty(this.Title))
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

		// The two after-complete properties are decided before the root form is read. For example,
		// with the Default generator, Title Data and Collapsible false, IconImage and Collapsible
		// are visible and StartCollapsed is hidden. Other names throw
		// PELRETECNoVisibleResolverImplemented.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// True only when the reference is set and resolves in the current model.
			// AfterCompletePanelTitle additionally needs AfterCompletePanelAsNewStep.
			bool isAfterCompleteSet = this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;

			if (propertyName == "AfterCompletePanelAsNewStep")
			{
				return isAfterCompleteSet;
			}

			if (propertyName == "AfterCompletePanelTitle")
			{
				return isAfterCompleteSet && this.AfterCompletePanelAsNewStep;
			}

			WebFormNode rootWebForm = this.FormDesignerPart.RootElement as WebFormNode;

			if (propertyName == "SectionClass")
            {
                return rootWebForm.WebFormGenerator == WebFormGenerators_Enum.Default;
			}

			if (propertyName == "IconImage" || propertyName == "Collapsible")
			{
				if (rootWebForm.WebFormGenerator != WebFormGenerators_Enum.Default)
				{
					return false;
				}
				return !string.IsNullOrEmpty(this.Title);
			}

			if (propertyName == "StartCollapsed")
			{
				if (rootWebForm.WebFormGenerator != WebFormGenerators_Enum.Default || string.IsNullOrEmpty(this.Title))
				{
					return false;
				}
				return this.Collapsible;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// A missing layout, missing SDT or non-smooth UX adds a warning and returns false at once.
		// A layout that is not a basic layout, or not of Wizard type, adds an error but validation
		// carries on to the later checks.
		protected override bool InternalValidateData(OutputMessages output)
		{
			var referenceToResponsiveLayoutObject = this.ResponsiveLayoutObject;
			if (referenceToResponsiveLayoutObject == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			var responsiveLayoutObject = referenceToResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model);
			if (responsiveLayoutObject == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			// The layout type is read only when IsLayout is true, so at most one of the two layout
			// errors is added.
			if (!responsiveLayoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, responsiveLayoutObject.Name), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://help.example/page?20802", LanviRa.Resources.Messages.MoreInformation)));
			}
			else if (responsiveLayoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, responsiveLayoutObject.Name), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://help.example/page?20802", LanviRa.Resources.Messages.MoreInformation)));
			}

			if (this.SDT == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Warning, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://help.example/page?21514", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}

			if (!((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Warning));
				return false;
			}
			return true;
		}

		#region IGetCommands Members

		// Creating a step is always offered. Open commands appear only when their reference is
		// set. The three attribute-import commands appear only while there is no AttributesNode
		// child, so a wizard gets at most one attributes section this way.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();

			if (this.AfterCompletePanel != null)
			{
				yield return new CommandOpenAfterCompletePanel();
			}
			if (this.SDT != null)
			{
				yield return new CommandOpenWizardSDT();
			}
			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
			}
		}

		#endregion

		// True when any WizardStepNode under the WizardStepsNode child has HasCondition. False
		// when there is no WizardStepsNode. This decides whether the conditional-step variables
		// and subs are generated.
		public bool ShouldContainConditionalStep()
		{
			if (this.GetChildByType<WizardStepsNode>() != null)
			{
				return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(stepNode => stepNode.HasCondition);
			}
			return false;
		}

		// Yields eight variables in every case, and three more when ShouldContainConditionalStep
		// is true. Being an iterator, it reads this.SDT only when enumeration reaches WizardSDT,
		// the sixth variable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable newVar;

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVar, "IsFinish");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVar, "WizardStep");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVar, "StepNumber");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(newVar, "WizardData");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVar, "IsValidWizard");

			newVar = new Variable(varsPart);
			SDT wizardSdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(newVar, wizardSdt);
			yield return new FormVariable(newVar, "WizardSDT");

			newVar = new Variable(varsPart);
			// The steps collection type is looked up by its qualified name SELDAZOWizardSteps in
			// the model. Step is typed on that SDT's SELDAZOWizardStepsItem level, so it can be
			// added to Steps.
			SDT wizardStepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(newVar, wizardStepsSdt);
			yield return new FormVariable(newVar, "Steps");

			newVar = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(newVar, wizardStepsSdt, "SELDAZOWizardStepsItem");
			yield return new FormVariable(newVar, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are used only by
			// LoadConditionalStepController and CheckConditionsInSteps.
			if (!this.ShouldContainConditionalStep())
			{
				yield break;
			}

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVar, "IncreaseStep");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVar, "IsWizardStepAvailable");

			newVar = new Variable(varsPart);
			newVar.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVar, "AuxIndex");
		}

		// With conditional steps, the direction is stored in IncreaseStep (the C# bool formats as
		// True or False) and the controller runs, which may skip steps. Without them, LoadStep is
		// called directly. GoToStep and DoPrevious pass false; start-up and Next pass true.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (this.ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + this.GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
			{
				sb.AppendLine("Do " + this.GetEventNameFromId("LoadStep"));
			}
		}

		// The order matters. Step is set to 1 and the control is marked not completed. The steps
		// list is built before the user SDT hook runs. The first load passes true, so an
		// unavailable first step moves forward.
		public void AppendStartCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine("&" + this.GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(this.GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + this.GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + this.GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		// Numbers the steps from 1 in child order. For example, three steps plus an after-complete
		// panel shown as a new step give entries 1 to 4, all marked Available. No steps node
		// produces only the empty collection.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepsVariable = this.GetVariableNameFromId("Steps");
			string stepVariable = this.GetVariableNameFromId("Step");
			sb.AppendLine("&" + stepsVariable + " = new()");
			int step = 1;

			var actionsNode = GetChildByType<WizardStepsNode>();
			if (actionsNode != null)
			{
				foreach (var action in actionsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine("&" + stepVariable + " = new()");
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, step));
					sb.AppendLine("&" + stepVariable + ".StepName = \"" + action.Title + "\"");
					sb.AppendLine("&" + stepVariable + ".Available = True");
					sb.AppendLine(string.Format("&{0}.Add(&{1})", stepsVariable, stepVariable));
					step++;
				}

				if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
				{
					sb.AppendLine("&" + stepVariable + " = new()");
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, step));
					sb.AppendLine("&" + stepVariable + ".StepName = \"" + this.AfterCompletePanelTitle + "\"");
					sb.AppendLine("&" + stepVariable + ".Available = True");
					sb.AppendLine(string.Format("&{0}.Add(&{1})", stepsVariable, stepVariable));
				}
			}

			return sb.ToString();
		}

		// Emits only comments, as a place for user code. It runs from AppendStartCode after the
		// steps list is built and before the first step loads.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// Emits a Do Case on &WizardStep. First it resets buttons to Next and Previous shown,
		// Finish hidden, and IsFinish False. Each step case loads its component with the WizardSDT
		// JSON. Case 1 hides Previous, and the last step shows Finish instead of Next and sets
		// IsFinish.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();

			string next = this.GetControlNameFromId("Next");
			string previous = this.GetControlNameFromId("Previous");
			string finish = this.GetControlNameFromId("Finish");
			Boolean hasCancel = this.HasCancelAction();
			string cancel = string.Empty;
			if (hasCancel)
			{
				cancel = this.GetControlNameFromId("Cancel");
			}
			String wizardSDTJSON = this.GetVariableNameFromId("WizardSDT") + ".ToJson()";
			string componentControl = this.GetControlNameFromId("WizardStepComponent");

			sb.AppendLine(next + ".Visible = True");
			sb.AppendLine(previous + ".Visible = True");
			sb.AppendLine(finish + ".Visible = False");
			sb.AppendLine("&" + this.GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancel)
			{
				sb.AppendLine(cancel + ".Visible = True");
			}
			sb.AppendLine("Do Case");

			var stepsNode = this.GetChildByType<WizardStepsNode>();
			int step = 1;
			// stepCount is needed to spot the last step. With a single step, case 1 both hides
			// Previous and switches Next to Finish.
			int stepCount = stepsNode != null ? stepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (stepsNode != null)
			{
				foreach (var wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), step));
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", componentControl, wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJSON));
					if (step == 1)
					{
						sb.AppendLine(previous + ".Visible = False");
					}
					if (step == stepCount)
					{
						sb.AppendLine(next + ".Visible = False");
						sb.AppendLine(finish + ".Visible = True");
						sb.AppendLine("&" + this.GetVariableNameFromId("IsFinish") + " = True");
					}
					step++;
				}

				// The case after the last step is the completion state. For example, with three
				// steps, case 4 loads the after-complete panel if set, hides all navigation, marks
				// the steps control completed, and runs the user after-complete sub.
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), step));
				if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", componentControl, this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJSON));
				}
				if (hasCancel)
				{
					sb.AppendLine(cancel + ".Visible = False");
				}
				sb.AppendLine(next + ".Visible = False");
				sb.AppendLine(previous + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + this.GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}

			// The user load-step hook runs after the Do Case for every step, including the
			// completion case.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserLoadStep"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Handler body for GlobalEvents.SELDAZO_WizardNext, which gets &WizardData as its
		// parameter (see GetMethodParameters). The data is deserialized into WizardSDT before any
		// decision is made.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			var sb = new StringBuilder();
			string wizardStep = this.GetVariableNameFromId("WizardStep");
			string isFinish = this.GetVariableNameFromId("IsFinish");

			LoadSDTCode(sb);
			WebFormNode rootWebForm = this.FormDesignerPart.RootElement as WebFormNode;
			rootWebForm.AppendWizardSDTLoad(sb);

			// On the last step (IsFinish), the user validation sub may clear IsValidWizard. If it
			// stays valid, WizardStep jumps to count plus one, the completion case. For example,
			// with three steps, step 3 goes to 4. On any other step, WizardStep goes up by one and
			// the user next hook runs.
			sb.AppendLine("If &" + isFinish);
			sb.AppendLine("&" + this.GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + this.GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + this.GetVariableNameFromId("IsValidWizard"));
			var stepsNode = this.GetChildByType<WizardStepsNode>();
			if (stepsNode != null)
			{
				sb.AppendLine(string.Format("&{0} = {1}", wizardStep, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
			sb.AppendLine("&" + isFinish + " = False");
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("Do " + this.GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");

			rootWebForm.AppendRelatedGridRefreshInWizard(sb);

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
			sb.AppendLine("// Validations can be performed in this method. Set the &" + this.GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		// Next and Finish do not change the step here; they only raise the global confirm event.
		// The step advances in the GlobalWizardNext handler.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		// Moves back one step only when above 1, and loads with IncreaseStep False, so conditional
		// skipping continues backward.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = this.GetVariableNameFromId("WizardStep");
			sb.AppendLine("If &" + wizardStep + " > 1");
			sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Compares the step picked in the steps control (StepNumber) with the current step. A
		// later step is not jumped to: it goes through DoNext, exactly like the Next button. An
		// earlier step is set directly and loaded backward. The same step does nothing.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)this.GetVariableNameFromId("WizardStep");
			string stepNumber = (String)this.GetVariableNameFromId("StepNumber");
			sb.AppendLine(string.Concat("If &", stepNumber, " > &", wizardStep));
			sb.AppendLine("Do " + this.GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine(string.Concat("If &", stepNumber, " < &", wizardStep));
			sb.AppendLine(string.Concat("&", wizardStep, " = &", stepNumber));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null when no step has a condition. When moving backward, every step after the
		// current one is first marked Available again. Then each step whose CheckCondition is
		// Always is evaluated at its fixed index.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			if (!this.ShouldContainConditionalStep())
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("If not &" + this.GetVariableNameFromId("IncreaseStep"));
			sb.AppendLine("&" + this.GetVariableNameFromId("AuxIndex") + " = 0");
			sb.AppendLine("For &" + this.GetVariableNameFromId("Step") + " in &" + this.GetVariableNameFromId("Steps"));
			sb.AppendLine("&" + this.GetVariableNameFromId("AuxIndex") + " += 1");
			sb.AppendLine("If &" + this.GetVariableNameFromId("AuxIndex") + " > &" + this.GetVariableNameFromId("WizardStep"));
			sb.AppendLine("&" + this.GetVariableNameFromId("Step") + ".Available = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");

			int index = 0;
			foreach (WizardStepNode step in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				index++;
				if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
				{
					// IsWizardStepAvailable is reset to True before each evaluation, so a value
					// left by the previous step's evaluation does not carry over.
					sb.AppendLine("&" + this.GetVariableNameFromId("IsWizardStepAvailable") + " = True");
					this.DisableStepCode(sb, step, index.ToString());
				}
			}
			sb.AppendLine("Do " + this.GetEventNameFromId("CheckConditionsInSteps"));

			// Repeats until the current step is available, moving one step in the chosen direction
			// each time, never below 1, then loads. For example, with four steps where step 3 is
			// unavailable, moving forward from 2 to 3 rechecks at 4, which has no case and so is
			// available.
			sb.AppendLine("Do While not &" + this.GetVariableNameFromId("IsWizardStepAvailable"));
			sb.AppendLine("If &" + this.GetVariableNameFromId("IncreaseStep"));
			sb.AppendLine("&" + this.GetVariableNameFromId("WizardStep") + " +=1");
			sb.AppendLine("Else");
			sb.AppendLine("If &" + this.GetVariableNameFromId("WizardStep") + " > 1");
			sb.AppendLine("&" + this.GetVariableNameFromId("WizardStep") + " -=1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Do " + this.GetEventNameFromId("CheckConditionsInSteps"));
			sb.AppendLine("EndDo");
			sb.AppendLine("Do " + this.GetEventNameFromId("LoadStep"));
			return sb.ToString();
		}

		// Sets IsWizardStepAvailable True, then has a case only for conditional steps, at their
		// 1-based position. That case runs the step's availability check and stores the result in
		// the Steps entry for &WizardStep. Unconditional steps match no case and stay available.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			if (!this.ShouldContainConditionalStep())
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + this.GetVariableNameFromId("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");
			int index = 0;

			foreach (WizardStepNode step in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				index++;
				if (step.HasCondition)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), index));
					this.DisableStepCode(sb, step, "&" + this.GetVariableNameFromId("WizardStep"));
				}
			}

			sb.AppendLine("EndCase");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}

		// Restores WizardSDT from the JSON in WizardData. GenerateGlobalWizardNextEvent emits this
		// before deciding where to move.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// indexCode is either a literal position or the &WizardStep expression. Both count from 1,
		// the same as the numbering in GenerateInitializeStepsControlSub.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + this.GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + this.GetVariableNameFromId("IsWizardStepAvailable"));
		}

		// Emits a bare return only when the layout has a Cancel action; otherwise it returns null.
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if (this.HasCancelAction())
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
			sb.AppendLine("Do " + this.GetEventNameFromId("DoPrevious"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + this.GetEventNameFromId("DoNext"));
			return sb.ToString();
		}

		// Finish uses the same DoNext path as Next. Completion depends on IsFinish being True in
		// the GlobalWizardNext handler.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + this.GetEventNameFromId("DoNext"));
			return sb.ToString();
		}

		// Only GlobalWizardNext takes a parameter, &WizardData, which its generated body
		// deserializes. Every other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
				return "&" + this.GetVariableNameFromId("WizardData");

			return null;
		}

		#region Getters for Impl/Def Wiki

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		// A single generator serves both the title click and the collapsible image click.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Parses the layout web panel's Events source, takes the first MethodCode whose Name
		// equals the method's InternalId, and returns it rewritten to this node's names. It
		// returns null when no such method exists.
		public override string GetMethod(MethodDefAttribute method)
		{
			MethodCode methodCode = Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(this.GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source)
															 .FirstOrDefault(m => (m is MethodCode) &&
																	((MethodCode)m).Name == method.InternalId) as MethodCode;

			return GetMappedSourceFromLayout(methodCode == null ? null : methodCode.Source);
		}

		// Rewrites layout event code in three regex passes: controls, then variables, then Do
		// calls. The control map comes from the root web form's ResponsiveLayoutObject (its
		// WebPanelDesignerGridLayout document), not from this node's own layout reference.
		internal string GetMappedSourceFromLayout(string source)
		{
			if (source == null)
				return null;

			XmlDocument layoutWebFormDoc = null;

			Dictionary<string, string> controlMap = null;

			Dictionary<string, string> variablesMap = null;

			Dictionary<string, string> methodsMap = null;

			WebFormNode rootWebForm = this.FormDesignerPart.RootElement as WebFormNode;
			layoutWebFormDoc = LayoutObjectCache.GetLayoutObject(rootWebForm.ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
			controlMap = this.GetControlMap(layoutWebFormDoc);
			variablesMap = this.GetVariableNameMap();
			methodsMap = GetMethodNameTransformationMap();

			// The pattern needs a non-word character on both sides and consumes them. For example,
			// in " Next.Visible" the match " Next." captures Next. Visible has no unconsumed
			// character before it, so it is not matched, and neither is a name at the very start
			// or end of the source.
			string result = System.Text.RegularExpressions.Regex.Replace(source, @"\W(\w+)\W",
				new ControlMatchEvaluator(controlMap).Evaluator);

			// The capture is the whole variable token, because the character class is greedy. So
			// &StepNumber is captured whole and is never read as &Steps followed by extra text.
			result = System.Text.RegularExpressions.Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
				new ControlMatchEvaluator(variablesMap).Evaluator);

			// The greedy .+ runs to the last quote on the same line, so Do 'GoToStep' captures
			// 'GoToStep' with its quotes. That matches the key built by GetWizardLayoutEvent.
			result = System.Text.RegularExpressions.Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
				new ControlMatchEvaluator(methodsMap).Evaluator);

			return result;
		}

		// Starts from a new list from GetUsedControlNames, so the reserved names are never mapped
		// and the names added in the loop do not leak to other callers.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			var allControlNames = this.GetUsedControlNames();
			var mapCtrl = new Dictionary<string, string>();

			// Map every control name changed in the layout to its generated name.
			bool changedControlFound = true;
			// Each pass renames one changed control and adds its old and new names to the exclusion list,
			// so the same node is not matched again. The loop ends once the XPath finds no control
			// outside the list.
			while (changedControlFound)
			{
				changedControlFound = false;
				XmlNode changedControlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(allControlNames));
				if (changedControlNode != null)
				{
					changedControlFound = true;
					string controlName = changedControlNode.Attributes["controlName"].Value;
					string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(controlName, this.InternalName);
					mapCtrl[controlName] = newControlName;
					allControlNames.Add(controlName);
					allControlNames.Add(newControlName);
				}
			}

			// The steps user control is named "SELDAZOWizardSteps" in the layout but keyed
			// "SELDAZOWizardStepsUC" here, so it is mapped explicitly.
			mapCtrl["SELDAZOWizardSteps"] = this.GetControlNameFromId("SELDAZOWizardStepsUC");

			return mapCtrl;
		}

		// Layout event code may refer to &Steps and &StepNumber, the variables bound to the steps
		// control. They are mapped to this node's generated variable names.
		public Dictionary<string, string> GetVariableNameMap()
		{
			var result = new Dictionary<string, string>();

			result.Add("&Steps", "&" + this.GetVariableNameFromId("Steps"));
			result.Add("&StepNumber", "&" + this.GetVariableNameFromId("StepNumber"));

			return result;
		}

		// Only the layout's own 'GoToStep' sub is redirected, to this node's GoToStep event, which
		// GenerateGoToStepSub implements.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			var result = new Dictionary<string, string>();

			result.Add(this.GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep"));

			return result;
		}

		// Wraps the name in single quotes as in GeneXus sub names. For example, GoToStep becomes
		// 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Turns each MethodCode in the layout's Events source into a public MethodDefAttribute.
		// Its generation name comes from the layout control map, and its type and parentheses are
		// kept. No layout, or blank source, gives an empty collection.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			var methods = new BaseCollection<MethodDefAttribute>();

			// Get the layout and the event code.
			var layout = this.GetLayoutObjectWebPanel();
			if (layout != null)
			{
				// Get the raw source, we don't want to transform all the names here.
				var source = layout.Parts.Get<EventsPart>().Source;

				var xmlLayout = new XmlDocument();
				xmlLayout.LoadXml(GetWizardLayoutMainNode(layout.WebForm.Document).OuterXml); // select the main node only
				Dictionary<string, string> controlMap = this.GetControlMap(layout.WebForm.Document);

				// Get the method definitions
				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (MethodCode m in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						// Only the method is added here; the calls are mapped when its code is requested.
						if (m.Name != this.GetWizardLayoutEvent("GoToStep"))
						{
							// 'GoToStep' is left out because this class declares its own GoToStep
							// method, and GetMappedSourceFromLayout redirects layout calls to it.
							methods.Add(
								new MethodDefAttribute(
									m.Name,
									m.Type,
									MethodVisibilityType_Enum.Public,
									CommonHelpers.GetFinalGenerationEventNamePattern(m.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(),
														webControlProperties)
									, true, m.HasParentheses));
						}
					}
				}
			}

			return methods;
		}

		// Collects the web panel of each step that has a WebComponent, in step order, then the
		// after-complete panel when it resolves.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			var panels = new BaseCollection<WebPanel>();

			WizardStepsNode stepsNode = this.GetChildByType<WizardStepsNode>();
			if (stepsNode != null)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
					{
						panels.Add(step.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
					}
				}
			}

			if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
			{
				panels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
			}

			return panels;
		}

		public override int GetHelpPageId()
		{
			return 21509;
		}
	}
}
