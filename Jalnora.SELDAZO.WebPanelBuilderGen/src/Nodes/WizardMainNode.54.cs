/*
 * Turns a wizard node of the web panel designer into generated output. Its abstract web form is
 * the main table of a layout web panel, with controls renamed for this node and the description,
 * attributes, step component and button placeholders replaced or removed. It also declares the
 * wizard's variables and emits the source of its navigation events and subroutines, all driven by
 * a current-step variable and a Steps collection whose items carry an Available flag. The parts
 * share the node's property bag, the layout object read from LayoutObjectCache, and the
 * WizardStepsNode and AttributesNode children. Event code written in the layout's Events part is
 * exposed as dynamic methods, with control, variable and subroutine names remapped to this node's
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Properties;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.LayoutGenerator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZO.Packages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs an internal id with a name pattern that embeds {InternalName}. The id
	// is the key passed to GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId
	// throughout this class, so changing an id here means changing every lookup string that uses
	// it.
	[NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard"
		)]
	[
		ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}"),
		ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}"),
		ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}"),
		VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}"),
		ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}"),
		ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}"),
		ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Description_{InternalName}"),
		ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}"),
		ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}"),
		ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}"),
		VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}"),
		VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}"),
		VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}"),
		VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}"),
		VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}"),
		VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}"),
		VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}"),
		VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}"),
		VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}"),
		VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}"),
		MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'"),
		MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'"),
		MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'"),
		MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'"),
		MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'"),
		MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'"),
		ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}"),
		ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}"),
		ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}"),
		ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "Next_{InternalName}"),
		ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}"),
		ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}"),
		MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'"),
		MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'"),
		MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'"),
		MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'"),
		MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'"),
		MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardNext"),
		MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'"),
		MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'"),
		MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'"),
		MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true),
		MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true),
		MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)
		]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// The caption is fixed and does not depend on Title. Title drives only the visible heading
		// and the default SectionClass.
		public override string InternalCaption {
			get { return "Wizard"; }
		}

		/// <summary>
		/// Layout title.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Icon image to be shown next to the title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference IconImage
		{
			// Each property's name string is also the key that GetDefaultValue and
			// IsVisibleProperty switch on. Renaming a property without its case there makes those
			// methods throw WebPanelDesignerException. This one defaults to the WizardIcon
			// setting.
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		/// <summary>
		/// True if the layout is collapsible.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			// IsVisibleProperty shows this only when the root form uses the WP generator and Title
			// is non-empty.
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// True if the layout starts collapsed.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			// Adds Collapsible = true to the conditions that show Collapsible. For example, Title
			// "Orders" with Collapsible false hides this property.
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// The description of the layout. If left empty, will not be shown.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			// When this is null or empty, UpdateDescription removes the Description textblock from
			// the generated form. Otherwise the value becomes that textblock's caption.
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Structured data type that holds the wizard data
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			// GetVariables types the WizardSDT variable on the object this resolves to, and
			// InternalValidateData warns and fails when it is unset. At run time that variable is
			// serialized with ToJson for each step component and refilled from &WizardData with
			// FromJson in the GlobalWizardNext event.
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Layout object that holds the wizard layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			// Defaults to the WizardMainLayoutObject setting. GetAbstractWebForm copies its main
			// table, GetDynamicMethods and GetMethod read its Events source, and
			// InternalValidateData requires it to be a layout of Content type.
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		/// <summary>
		/// WebPanel to be called when the wizard is completed.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			// When this resolves, LoadStep loads it into the step component in the completion case
			// (step count + 1), and GetWizardRelatedPanels includes it.
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		/// <summary>
		/// True if the panel supplied for the after complete event will be added
		/// as a wizard step.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[DefaultValue(false)]
		public bool AfterCompletePanelAsNewStep
		{
			// When true and the panel resolves to a WebPanel, InitializeStepsControl adds one more
			// Steps item after the last step. That item is titled AfterCompletePanelTitle and
			// numbered step count + 1.
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		/// <summary>
		/// Title of the step that will be done after the wizard is complete.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		public string AfterCompletePanelTitle
		{
			// Defaults to the Description of the resolved AfterCompletePanel. When that panel
			// doesn't resolve, the default value stays null.
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		/// <summary>
		/// Table style
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			// Read through GetClassType rather than GetPropertyValue. GetDefaultValue picks the
			// with-title or without-title class from the settings, depending on whether Title is
			// empty.
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		// Like the accessors after it, this returns the name GetControlNameFromId resolves for a
		// control id from the definitions on the class, cast to string.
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

		// Resolves the id TableMainWizadInLayoutName, which UpdateMainTable also uses to rename
		// the wizard's main table. The container reported here is therefore that table.
		public string ControlAttributesContainerTable()
		{
			return (string)GetControlNameFromId(TableMainWizadInLayoutName);
		}

		public string EventToggleSubroutine()
		{
			return (string)GetEventNameFromId("ToggleSubroutine");
		}

		// Comes from the AttributesOpenImage setting. This getter and the three after it read
		// Attributes* entries of WebPanelDesignerSettings.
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

		// Returns SectionClass as text, so its default depends on Title through GetDefaultValue.
		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Returns null when ResponsiveLayoutObject is unset or the cache has nothing for its key.
		// Otherwise the cached Layout is cast to WebPanel, which throws InvalidCastException for
		// any other kind of object.
		public WebPanel GetLayoutObjectWebPanel()
		{
			LayoutObject layoutObject = null;
			if (ResponsiveLayoutObject != null)
				layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

			if (layoutObject != null)
				return (WebPanel)layoutObject.Layout;

			return null;
		}

		// Builds the wizard's form markup between the card component's start and end fragments.
		// The update steps find their placeholders by original layout names, so
		// ReplaceControlNames must run first and leave those names alone. The steps that need a
		// placeholder throw WebPanelDesignerException when it is absent.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			// ResponsiveLayoutObject must be set and present in LayoutObjectCache at this point,
			// because the reference and the cached object are used without checks.
			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
			XmlDocument wizardLayout = layoutObject.WebFormContent;

			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

			// A layout with no table whose controlName is TableMainWizard can't be used. The
			// message names the layout object.
			if (wizardLayoutNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));

			// Receives the names from GetUsedControlNames, which are the placeholders and buttons
			// the following steps still look up by their layout names. The other controls get
			// node-specific names from WebFormHelper.
			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			// The AttributesNode child writes its own form markup into the Attributes placeholder;
			// webFormPart is passed through to it.
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			// Only the updated main table is emitted, not the rest of the layout document.
			sb.Append(wizardLayoutNode.OuterXml);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			// The leading // makes the search run over the whole document. The result is the first
			// match, or null when none exists.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		/// <summary>
		/// UserControl information that will be saved in the WebPanel. Used to pass the
		/// wizard related properties to the user control generated by the class.
		/// </summary>
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// The XPath starts with //, so it searches the whole owner document of
			// wizardLayoutNode, not only the main table's subtree. A ucw element's
			// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds an XML document as a string, which
			// is parsed, edited and serialized back into the same attribute.
			foreach (XmlNode n in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute attribute = n.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (attribute != null)
				{
					string customElementValue = attribute.Value;
					XmlDocument customProperties = new XmlDocument();
					customProperties.LoadXml(customElementValue);

					// Only the steps user control is rebound. Its ControlName becomes this node's
					// SELDAZOWizardStepsUC name, and its WizardSteps, CurrentStep and SelectedStep
					// properties are bound to the Steps, WizardStep and StepNumber variables. With
					// the pattern Steps_{InternalName} and internal name Wizard1, WizardSteps
					// would read &Steps_Wizard1.
					if (UserControlHasControlName(customProperties, "SELDAZOWizardSteps"))
					{
						UpdateUserControlProperty(customProperties, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
						UpdateUserControlProperty(customProperties, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
						UpdateUserControlProperty(customProperties, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
						UpdateUserControlProperty(customProperties, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
					}
					// Written back for every ucw that has the attribute, so the XML of other user
					// controls is re-serialized by XmlDocument even when nothing in it changed.
					attribute.Value = customProperties.OuterXml;
				}
			}
		}

		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			// Finds the first Property whose Name element text is exactly ControlName. Returns
			// false when there is none or it has no Value child; otherwise the Value text is
			// compared case-sensitively.
			XmlNode controlNameName = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");

			if (controlNameName == null || controlNameName.ParentNode.SelectSingleNode("./Value") == null)
				return false;

			return controlNameName.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
		}

		void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			// The property is matched by exact Name text, and nothing happens when no such
			// property exists. A null newValue is written as an empty string.
			XmlNode propertyName = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

			if (propertyName != null)
				propertyName.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
		}

		#region wizard standard actions (back, next, finish)

		/// <summary>
		/// Updates the control and event for the wizard standard actions
		/// </summary>
		void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			// Previous, Next and Finish are required: UpdateWizardActionInWebForm throws if the
			// layout lacks any of them. Each one's controlName and onClickEvent are rewritten to
			// this node's control and event names.
			UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
			UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
			UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));
			//cancel action is optional
			if (HasCancelAction(wizardLayout))
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
		}

		bool HasCancelAction()
		{
			// Code generators such as GenerateLoadStepSub and GenerateCancelEvent have no layout
			// node in hand. This overload therefore re-reads the layout from LayoutObjectCache and
			// searches its main table.
			XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

			return HasCancelAction(wizardLayoutNode);
		}

		bool HasCancelAction(XmlNode wizardLayout)
		{
			// The absolute // path searches the whole document the node belongs to, so a Cancel
			// action outside the main table also counts.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			// Looks the action up by its original layout name, which works only because
			// ReplaceControlNames left Previous, Next, Finish and Cancel unchanged. After the
			// rename below, the same lookup would no longer find it.
			XmlNode action = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (action == null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));

			action.SetXmlProperty("controlName", newControlName);
			action.SetXmlProperty("onClickEvent", newEvent);
		}
		#endregion

		#region wizard steps

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// The WizardStepComponent textblock is a placeholder. It is replaced by a web
			// component control carrying this node's component name, into which LoadStep creates
			// each step's object.
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
			string errorMessage = string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent");
			ReplaceLayoutNode(wizardLayout, xPath, newContent, errorMessage);
		}

		#endregion

		#region attributes
		/// <summary>
		/// Updates the attributes of the webpanel wizard layout with the attributes
		/// definition of the wizard.
		/// </summary>
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPath = "//textblock[@controlName=\"Attributes\"]";
			string newContent;
			string errorMessage = string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes");
			// When the AttributesNode child is present, its markup replaces the Attributes
			// textblock.
			if (this.GetChildByType<AttributesNode>() != null)
				newContent = this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			else
			{
				//all nodes of Attributes are deleted from a Wizard layout
				newContent = string.Empty;
			}

			ReplaceLayoutNode(wizardLayout, xPath, newContent,errorMessage);
		}
		#endregion

		/// <summary>
		/// Replaces a layout block with the generated string
		/// </summary>
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			// Empty content means the placeholder is removed instead of replaced. The
			// missing-placeholder error below applies only to non-empty content.
			if (string.IsNullOrEmpty(newContent))
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);//there is no content, the block must be deleted
				return;
			}

			if (wizardLayout.SelectNodes(xPath).Count == 0)
				throw new WebPanelDesignerException(errorMessage);

			XmlDocument newContentDoc = new XmlDocument();
			// newContent must be well-formed XML with a single root element, or LoadXml throws
			// XmlException.
			newContentDoc.LoadXml(newContent);
			// A node parsed into another XmlDocument can't be inserted into the layout document
			// directly. It is first deep-imported into the layout's owner document.
			XmlNode newNode = wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true);
			WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newNode, wizardLayout);
		}

		/// <summary>
		/// Updates the parent layout to be the main table
		/// </summary>
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode table = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (table == null)
				throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

			// Renames via the id TableMainWizadInLayoutName, so the table gets the same name that
			// ControlAttributesContainerTable returns.
			table.SetXmlProperty("controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		/// <summary>
		/// Updates the description in the layout to be the one set in the property
		/// </summary>
		private void UpdateDescription(XmlNode wizardLayout)
		{
			//gets the node for the description, if any
			XmlNode descNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			// A layout without the Description textblock is rejected even when the Description
			// property is empty. The message used is the one for a missing button.
			if (descNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));

			if (string.IsNullOrEmpty(Description))
			{
				//if there is no description, we remove the layout node.
				descNode.ParentNode.RemoveChild(descNode);
				return;
			}

			//we have a description, so we update the layout node properties
			descNode.SetXmlProperty("controlName", GetControlNameFromId("Description"));
			descNode.SetXmlProperty("caption", this.Description);
		}

		/// <summary>
		/// Replaces the original control name for the new id that has been generated
		/// according to the name of the parent and the control type in the layout.
		/// </summary>
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();

			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		private List<string> GetUsedControlNames()
		{
			// A new list is built on each call because GetControlMap adds names to the list it
			// receives, and a shared list would keep those additions. These names are skipped by
			// ReplaceControlNames and looked up afterwards by their layout names.
			return new List<string>(new string[] {
					TableMainWizadInLayoutName,
					"Description",
					"Attributes",
					"WizardStepComponent",
					"SELDAZOWizardSteps",
					"Previous",
					"Next",
					"Finish",
					"Cancel"
				});
		}

		// Returns true with a value for the four properties that carry a default resolver, and
		// throws for any other name. A newly added default-resolved property therefore needs a
		// case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveLayoutObject":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
					return true;
				case "IconImage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
					return true;
				case "SectionClass":
					// An empty Title picks AttributesSectionWithoutTitleDefaultClass; any other
					// Title picks the with-title class.
					if (string.IsNullOrEmpty(Title))
					{
						value = new ClassType(FormDesignerPart.Model,
							FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
						return true;
					}
					else
					{
						value = new ClassType(FormDesignerPart.Model,
							FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
						return true;
					}
				case "AfterCompletePanelTitle":
					// The model comes from the property bag rather than from FormDesignerPart.
					// When AfterCompletePanel is unset or isn't a WebPanel, the method still
					// returns true with the value left null.
					WebPanel panel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
					if (panel != null)
					{
						value = panel.Description;
						return true;
					}
					else
						return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Answers for the six properties that carry a visible resolver and throws for any other
		// name. hasAfterCompletePanel is true only when the reference resolves to an object in the
		// model, not merely when it is set.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool hasAfterCompletePanel = (AfterCompletePanel != null) && (AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null);
			switch (propertyName)
			{
				case "AfterCompletePanelAsNewStep":
					return hasAfterCompletePanel;
				case "AfterCompletePanelTitle":
					return hasAfterCompletePanel && this.AfterCompletePanelAsNewStep;
				case "SectionClass":
					// RootElement is cast with as and then dereferenced, so it must be a
					// WebFormNode here. The section styling properties are shown only for the WP
					// generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WP;
				case "IconImage":
				case "Collapsible":
					// For example, with the WP generator and Title "Orders", IconImage and
					// Collapsible are shown. Clearing Title hides them, and StartCollapsed with
					// them.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WP &&
							!string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WP &&
							!string.IsNullOrEmpty(Title) &&
							Collapsible;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Checks run in order: layout reference set, layout resolves, layout kind, SDT set, smooth
		// UX. Every failure except the layout-kind ones returns false at once, so later problems
		// are reported only once earlier ones are fixed.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference refLayout = ResponsiveLayoutObject;
			if (refLayout == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			KBObject layoutObject = refLayout.GetKBObject(this.FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}

			// The two layout-kind errors are added without returning. Validation goes on, and the
			// result is decided by the SDT and smooth checks alone.
			if (!layoutObject.GetPropertyValue<bool>(SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Error, new IPosition[] 
				{ 
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
				}));
			}
			else if (layoutObject.GetPropertyValue<SELDAZOCommonProperties.LayoutType_Enum>("LanviRa_LayoutType") != SELDAZOCommonProperties.LayoutType_Enum.Content)
			{
				output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Error, new IPosition[] 
				{ 
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
				}));
			}

			if (SDT == null)
			{
				output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Warning, new IPosition[] 
				{
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)
				}));
				return false;
			}

			// The as cast is dereferenced, so RootElement must be a WebFormNode when validation
			// gets this far.
			if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()) //this wizard is only for smooth layouts
			{
				output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Warning));
				return false;
			}
			return true;
		}

		// CommandCreateWizardStep is always offered. The three add-attributes commands are offered
		// only while the wizard has no AttributesNode child.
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

		// True when the WizardStepsNode child has at least one step with HasCondition, and false
		// when there is no steps node. LoadStepMethodToCall, GetVariables,
		// LoadConditionalStepController and CheckConditionsInSteps all test this, so the
		// conditional variables and subroutines are generated together or not at all.
		public bool ShouldContainConditionalStep()
		{
			return (GetChildByType<WizardStepsNode>() != null) ? GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition) : false;
		}

		#region Wizard Variables
		// An iterator: variables are produced lazily in this order, each from a fresh Variable,
		// and the SDT lookups run only when enumeration reaches them. WizardStep holds the current
		// step, StepNumber the step selected in the steps control, and WizardData the JSON text
		// that fills WizardSDT.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsFinish");
			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "WizardStep");
			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");
			var = new Variable(varsPart);
			var.Type = eDBType.VARCHAR;
			yield return new FormVariable(var, "WizardData");
			var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsValidWizard");
			var = new Variable(varsPart);
			// Resolves the SDT property against the model. The variable is defined on that object,
			// the structure each step component receives as JSON.
			SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "WizardSDT");
			var = new Variable(varsPart);
			// The steps collection uses a fixed SDT found in the model by the qualified name
			// SELDAZOWizardSteps, not the SDT property. Step is typed on its
			// SELDAZOWizardStepsItem level so it can be added to Steps.
			SDT wizardStepsSDT = (SDT)Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(var, wizardStepsSDT);
			yield return new FormVariable(var, "Steps");
			var = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(var, wizardStepsSDT, "SELDAZOWizardStepsItem");
			yield return new FormVariable(var, "Step");
			// These three are needed only by the conditional step controller. IncreaseStep gives
			// the direction of travel, IsWizardStepAvailable the result of a step's availability
			// check, and AuxIndex the counter of the loop used when going back.
			if (ShouldContainConditionalStep())
			{
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IncreaseStep");
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IsWizardStepAvailable");
				var = new Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "AuxIndex");
			}
		}
		#endregion
		#region Wizard Events and Subroutines
		// Emits the call that shows the current step. With conditional steps it first sets
		// IncreaseStep, written by string.Format as True or False, then calls the controller,
		// which may move the step before running LoadStep. Otherwise it calls LoadStep directly.
		// For internal name X, increaseStep true yields "&IncreaseStep_X = True" followed by a Do
		// of 'LoadConditionalStepController(X)'.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
		}

		// Sets the step to 1 and marks the steps control incomplete before the Steps collection is
		// built and the user's InitializeWizardSDT code runs. The first step is loaded last with
		// increaseStep true, so an unavailable step 1 makes the controller move forward.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}


		// Builds Steps with one item per WizardStepNode, numbered from 1 in child order, each
		// named by the step's Title and marked Available. With three steps and
		// AfterCompletePanelAsNewStep on a resolvable WebPanel, a fourth item titled
		// AfterCompletePanelTitle is added. With no steps node, Steps is left empty.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepsSDT;
			string wizardStepSDTItem;
			int stepNumber;

			stepsSDT = GetVariableNameFromId("Steps");
			wizardStepSDTItem = GetVariableNameFromId("Step");
			sb.AppendLine("&" + stepsSDT + " = new()");
			stepNumber = 1;
			WizardStepsNode stepSDTNode = GetChildByType<WizardStepsNode>();
			if (stepSDTNode != null)
			{
				IEnumerable<WizardStepNode> stepNodes = stepSDTNode.GetChildrenByType<WizardStepNode>();
				foreach (WizardStepNode step in stepNodes)
				{
					sb.AppendLine("&" + wizardStepSDTItem + " = new()");
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStepSDTItem, stepNumber));
					sb.AppendLine("&" + wizardStepSDTItem + ".StepName = \"" + step.Title + "\"");
					sb.AppendLine("&" + wizardStepSDTItem + ".Available = True");
					sb.AppendLine("&" + stepsSDT + ".Add(&" + wizardStepSDTItem + ")");
					stepNumber++;
				}
				if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
				{
					sb.AppendLine("&" + wizardStepSDTItem + " = new()");
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStepSDTItem, stepNumber));
					sb.AppendLine("&" + wizardStepSDTItem + ".StepName = \"" + AfterCompletePanelTitle + "\"");
					sb.AppendLine("&" + wizardStepSDTItem + ".Available = True");
					sb.AppendLine("&" + stepsSDT + ".Add(&" + wizardStepSDTItem + ")");
				}
			}

			return sb.ToString();
		}

		// Emits only two comment lines into the subroutine, which AppendStartCode runs after the
		// Steps collection is built.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// The generated subroutine first sets the middle-step state: Next and Previous shown,
		// Finish hidden, IsFinish false, and Cancel shown when the layout has it. A Case per step
		// then overrides that state. With three steps, case 1 hides Previous, case 3 hides Next,
		// shows Finish and sets IsFinish, and case 4 is the completion case; a single step gets
		// both overrides.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();

			string nextButton, previousButton, finishButton, cancelButton, wizardSDTJson;

			nextButton = GetControlNameFromId("Next");
			previousButton = GetControlNameFromId("Previous");
			finishButton = GetControlNameFromId("Finish");
			bool hasCancel = HasCancelAction();//cancel action is optional
			cancelButton = string.Empty;
			if (hasCancel)
				cancelButton = GetControlNameFromId("Cancel");
			// Holds the variable name plus .ToJson(). The & is added by the format at the Create
			// call, giving for example &WizardSDT_X.ToJson() as the argument.
			wizardSDTJson = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(nextButton + ".Visible = True");
			sb.AppendLine(previousButton + ".Visible = True");
			sb.AppendLine(finishButton + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancel)
				sb.AppendLine(cancelButton + ".Visible = True");

			sb.AppendLine("Do Case");
			WizardStepsNode stepSDTNode = GetChildByType<WizardStepsNode>();
			int stepNumber = 1;
			// Counted before the if below; a wizard with no steps node counts zero steps.
			int stepCount = stepSDTNode != null ? stepSDTNode.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (stepSDTNode != null)
			{
				foreach (WizardStepNode step in stepSDTNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
					// Each step component is created with the wizard SDT serialized to JSON.
					// step.WebComponent must resolve in the model at this point.
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardSDTJson));
					if (stepNumber == 1)
						sb.AppendLine(previousButton + ".Visible = False");
					// Compared with stepCount, so only the last step hides Next and shows Finish.
					if (stepNumber == stepCount)
					{
						sb.AppendLine(nextButton + ".Visible = False");
						sb.AppendLine(finishButton + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					stepNumber++;
				}

				// The completion case uses stepCount + 1, the number GlobalWizardNext assigns when
				// a finish passes validation. It loads AfterCompletePanel when that resolves,
				// hides Cancel, Next and Previous, marks the steps control completed and runs the
				// user's after-complete subroutine.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardSDTJson));
				if (hasCancel)
					sb.AppendLine(cancelButton + ".Visible = False");
				sb.AppendLine(nextButton + ".Visible = False");
				sb.AppendLine(previousButton + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}
			// Runs after the Case, so the user's load-step hook sees the buttons and component of
			// the step just loaded, including the completion case.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}

		// This method is executed after a new step is loaded
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// The event receives &WizardData as its parameter (see GetMethodParameters) and first
		// restores WizardSDT from it. On the last step (IsFinish), the user's before-complete code
		// can clear IsValidWizard to stay on the step; otherwise the step becomes count + 1,
		// LoadStep's completion case. On any other step the number rises by one, and the user's
		// next hook runs after the load.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			string stepNumberVariable;
			string isFinish;

			stepNumberVariable = GetVariableNameFromId("WizardStep");
			isFinish = GetVariableNameFromId("IsFinish");
			LoadSDTCode(sb);
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			webForm.AppendWizardSDTLoad(sb);

			sb.AppendLine("If &" + isFinish);
			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			WizardStepsNode steps = GetChildByType<WizardStepsNode>();
			if (steps != null)
				sb.AppendLine(string.Format("&{0} = {1}", stepNumberVariable, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");

			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0}=  &{0} + 1", stepNumberVariable));
			sb.AppendLine("&" + isFinish + " = False");
			LoadStepMethodToCall(sb, true);
			// The pattern for U_GlobalWizardNext contains no {InternalName} placeholder.
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");
			// Appended after the outer EndIf, so the grid refresh is emitted for both the finish
			// branch and the next branch.
			webForm.AppendRelatedGridRefreshInWizard(sb);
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

		// Next and Finish both run DoNext, which only raises GlobalEvents.SELDAZO_WizardConfirm().
		// The step itself is moved in the GlobalWizardNext event.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			// Going back stops at step 1. increaseStep false makes the conditional controller
			// search backwards for an available step.
			StringBuilder sb = new StringBuilder();

			string stepNumberVariable;
			stepNumberVariable = GetVariableNameFromId("WizardStep");
			sb.AppendLine("If &" + stepNumberVariable + " > 1");

			sb.AppendLine(" &" + stepNumberVariable + " =  &" + stepNumberVariable + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Compares the step selected in the steps control (StepNumber) with the current one
		// (WizardStep). A later step is approached only through DoNext, which advances at most one
		// step per call, while an earlier step is jumped to directly. At step 3, selecting 1 sets
		// WizardStep to 1 and loads it, selecting 5 runs DoNext, and selecting 3 does nothing.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepNumberToGo, stepNumber;
			stepNumberToGo = GetVariableNameFromId("WizardStep");
			stepNumber = GetVariableNameFromId("StepNumber");
			sb.AppendLine(string.Format("If &{0} > &{1}", stepNumber, stepNumberToGo));
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If &{0} < &{1}", stepNumber, stepNumberToGo));
			sb.AppendLine(string.Format("&{0} = &{1}", stepNumberToGo, stepNumber));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null, meaning no body, when no step has a condition. Going back first marks
		// every step after the current one Available again. Steps whose CheckCondition is Always
		// are re-checked at their fixed position on every call; then the current step is checked,
		// moved while it is unavailable, and LoadStep runs.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = new StringBuilder();
			if (!ShouldContainConditionalStep())
				return null;

			sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
			sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
			sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
			// AuxIndex counts items from 1, so with WizardStep 2 the items at positions 3 and
			// later are reset to Available.
			sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
			sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");

			int i = 0;
			var steps = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>();
			foreach (var step in steps)
			{
				i++;
				if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
				{
					sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
					// Passes the literal position i as the index, counted from 1 like the step
					// numbers in InitializeStepsControl, because these steps are checked whichever
					// step is current.
					DisableStepCode(sb, step, i.ToString());
				}
			}

			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			// Moving back never goes below 1. Moving forward adds 1 per pass, and the loop ends
			// once CheckConditionsInSteps reports the current step available.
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

		// Generates the check for the current step only. IsWizardStepAvailable starts True, so a
		// step without a condition, which gets no Case, counts as available. A conditional step
		// runs its own check and stores the result in its Steps item at &WizardStep.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = new StringBuilder();
			if (!ShouldContainConditionalStep())
				return null;

			sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");

			int i = 0;
			var steps = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>();
			foreach (var step in steps)
			{
				i++;
				if (step.HasCondition)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), i));
					DisableStepCode(sb, step, "&" + GetVariableNameFromId("WizardStep"));
				}
			}
			sb.AppendLine("EndCase");
			return sb.ToString();
		}

		// Emitted at the start of GlobalWizardNext, so WizardSDT holds the data passed with the
		// event before any checks run.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// Runs the step node's IsStepAvailable subroutine, then copies whatever
		// &IsWizardStepAvailable holds into the Available flag of the Steps item at indexCode.
		// indexCode is either a literal number or &WizardStep.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}
		#endregion
		#region Events Code
		/// <summary>
		/// The cancel event will only have code if the layout has the button.
		/// Else the generated code would make reference to a non existing control 
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// When the layout has Cancel, the body is a single return line; a null result leaves
			// the event without generated code.
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			return null;
		}

		// The Previous button runs DoPrevious, while Next and Finish below both run DoNext.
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

		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return sb.ToString();
		}

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Only GlobalWizardNext takes a parameter, &WizardData, which that event's code reads with
        // FromJson. Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.InternalId == "GlobalWizardNext")
                return "&" + GetVariableNameFromId("WizardData");

            return null;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        // Both the title click and the collapsible image click are produced by this one generator
        // through the two attributes.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Keys are the variable names as written in the layout's event code. The second pass of
		// GetMappedSourceFromLayout rewrites them to this node's Steps and StepNumber names.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			{
				{"&Steps", "&" + GetVariableNameFromId("Steps")},
				{"&StepNumber","&" + GetVariableNameFromId("StepNumber")}
			};
		}

		// Maps the layout's call to 'GoToStep' onto this node's GoToStep subroutine. The third
		// pass of GetMappedSourceFromLayout uses this map.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{
				{ GetWizardLayoutEvent("GoToStep"),GetEventNameFromId("GoToStep") },
			};
		}

        // Wraps the name in single quotes, the form a subroutine name has in the layout source, so
        // GoToStep becomes 'GoToStep'.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

		#endregion
		#region IDynamicMethodsGenerator Members

		// Reads the layout web panel's Events source and turns every parsed method except
		// 'GoToStep' into a protected dynamic method, named through the control map. 'GoToStep' is
		// left out because this node defines its own GoToStep and calls to it are remapped.
		// Returns an empty collection when the layout doesn't resolve or the source is blank.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();
			WebPanel layoutObject = GetLayoutObjectWebPanel();
			if (layoutObject != null)
			{				
				string source = layoutObject.Parts.Get<EventsPart>().Source;
				XmlDocument wizardLayout = new XmlDocument();
				wizardLayout.LoadXml(GetWizardLayoutMainNode(layoutObject.WebForm.Document).OuterXml); //load a copy of the layout so we don't modify the original.
				Dictionary<string, string> controlMap = GetControlMap(layoutObject.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					var events = CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode);
					foreach (var m in events)
					{
						MethodCode eventFragment = (MethodCode)m;
						if (eventFragment.Name != GetWizardLayoutEvent("GoToStep"))
						{
							dynamicMethods.Add(new MethodDefAttribute(eventFragment.Name, 
								eventFragment.Type, 
								MethodVisibilityType_Enum.Protected, 
								CommonHelpers.GetFinalGenerationEventNamePattern(eventFragment.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties),
								true,
								eventFragment.HasParentheses));
						}
					}
				}

			}
			return dynamicMethods;
		}
        #endregion
        #region IDynamicMethodsGenerator Members

        // Finds the layout method whose name equals the method's InternalId, which for dynamic
        // methods is the name parsed from the layout source. Returns its source with names
        // remapped to this node.
        public override string GetMethod(MethodDefAttribute method)
		{
			WebPanel layoutObject = GetLayoutObjectWebPanel();
            var eventFragment = CodeFragment.GetParsedEventLines(layoutObject.Parts.Get<EventsPart>().Source).FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;
            return GetMappedSourceFromLayout(eventFragment?.Source);
		}

        // Applies three regex passes in order: words with a non-word character on each side go
        // through the control map, then &variables through the variable map, then Do followed by a
        // quoted name through the event map. Because of the lookbehind and lookahead, a word at
        // the very start or end of the source isn't matched by the first pass. The control map is
        // built from the root form's GridLayout, not from the layout object.
        internal string GetMappedSourceFromLayout(string source)
        {
            XmlDocument wizardLayoutDoc = new XmlDocument();
            {
                wizardLayoutDoc.LoadXml((FormDesignerPart.RootElement as WebFormNode).GridLayout);
                Dictionary<String, string> controlMap = GetControlMap(wizardLayoutDoc);
                Dictionary<String, string> varMap = GetVariableNameMap();
                Dictionary<String, string> eventMap = GetMethodNameTransformationMap();
                return Regex.Replace(Regex.Replace(Regex.Replace(source, "(?<=\\W)(\\w+)(?=\\W)", new ControlMatchEvaluator(controlMap).Evaluator), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(varMap).Evaluator), "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(eventMap).Evaluator);
            }
        }

        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            Dictionary<string, string> newControlNames = new Dictionary<string, string>();

            // Each pass renames one control from the layout and adds its original and new names to
            // the used list, so the loop runs until the XPath finds no control still outside that
            // list. The original name must be added, or the same node would be found again on every pass.
            bool anyControlUpdated = true;

            while (anyControlUpdated)
            {
                anyControlUpdated = false;
                XmlNode control = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
                if (control != null)
                {
                    anyControlUpdated = true;
                    string originalName = control.Attributes["controlName"].Value;
                    string newName = WebFormHelper.GetNewControlName(originalName, this.InternalName);
                    newControlNames[originalName] = newName;
                    usedControlNames.Add(originalName);
                    usedControlNames.Add(newName);
                }
            }

            // SELDAZOWizardSteps is in the used list, so the loop never picks it up. It is mapped
            // here explicitly to this node's steps user control name.
            newControlNames["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");

            return newControlNames;
        }
        #endregion

        // Collects the step components in child order, then AfterCompletePanel. A step whose
        // WebComponent is unset is skipped, and one that resolves to something other than a
        // WebPanel adds null.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> bc = new BaseCollection<WebPanel>();

            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                foreach (WizardStepNode ws in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (ws.WebComponent != null)
                        bc.Add(ws.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                }
            }

            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                bc.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }
            return bc;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
