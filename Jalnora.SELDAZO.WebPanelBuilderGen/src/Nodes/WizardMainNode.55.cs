/*
 * Defines the designer node for a multi-step wizard. It turns a chosen layout web panel's XML into
 * the form's wizard section and declares the wizard's variables. It also emits the event and
 * subroutine source text that drives step navigation at run time. GetAbstractWebForm edits the
 * layout's TableMainWizard table in a fixed order: rename controls, bind the steps user control,
 * rename the main table, then fill the description, attributes, step component and buttons. The
 * generated code shares state through the WizardStep, IsFinish, Steps and WizardSDT variables.
 * Start code sets step 1, the Next handler advances, and every move ends in LoadStep, either
 * directly or through the conditional-step controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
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
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using SELDAZO.Packages;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef attribute pairs a logical id with a name pattern
	// containing {InternalName}. The GetControlNameFromId, GetEventNameFromId and
	// GetVariableNameFromId calls below look names up by these ids, so renaming an id here means
	// changing every call that uses it.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible =false, InternalNameDescription ="Wizard")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Fixed caption; it does not depend on Title or any other property.
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		#region Properties

		// Title's emptiness is tested in GetDefaultValue to pick the SectionClass default. It is
		// also tested in IsVisibleProperty to show or hide IconImage, Collapsible and
		// StartCollapsed.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// With no value set, GetDefaultValue supplies the WizardIcon image from the web panel
		// designer settings. IsVisibleProperty shows it only under the responsive generator and
		// when Title is not empty.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[Description("Icon")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		// Shown by IsVisibleProperty only under the responsive generator when Title is not empty.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// Shown only when Collapsible is also true, on top of the Collapsible conditions:
		// responsive generator and a non-empty Title.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}


		// When this is empty, UpdateDescription deletes the Description textblock from the layout
		// instead of leaving it blank.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// Required: InternalValidateData reports an error and stops when it is null. GetVariables
		// types the WizardSDT variable on the object it resolves to.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Supplies both the layout XML merged by GetAbstractWebForm and the event source read by
		// GetDynamicMethods and GetMethod. Its default is the WizardMainLayoutObject setting.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// The panel loaded in the extra step that follows the last wizard step. It only shows
		// there if it resolves to an object in the model.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		// When true and the panel resolves, GenerateInitializeStepsControlSub adds one more entry
		// to the Steps list for it. IsVisibleProperty hides this flag unless the panel resolves.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// The default comes from the after-complete panel's Description, or null when the panel is
		// not a web panel. It is used as the StepName of the extra step entry.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// The getter goes through GetClassType rather than GetPropertyValue. The default is one of
		// two settings classes chosen by whether Title is empty.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		
		#endregion Properties

		#region GenerationControlProperties

		// These accessors only map declared control ids to generated control names. They hold no
		// state, so calling them repeatedly is harmless.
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

		// Resolves the same id that UpdateMainTable uses to rename the layout's TableMainWizard.
		// The attributes container name is therefore the name of the main wizard table.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// Each of these settings getters reads WebPanelDesignerSettings afresh on every call. The
		// wizard reuses the images and classes configured for attribute sections.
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

		#endregion GenerationControlProperties

		#region IAbstractWebFormGenerator Interface

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Returns null in three cases: no layout reference, no cached layout object, or a cached
		// layout that is not a WebPanel. GetDynamicMethods relies on that null to produce no
		// dynamic methods.
		public WebPanel GetLayoutObjectWebPanel()
		{
			if (ResponsiveLayoutObject == null)
				return null;

			LayoutObject wishLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model) as LayoutObject;
			if (wishLayout == null)
				return null;

			return wishLayout.Layout as WebPanel;
		}

		// The order of the Update calls matters. ReplaceControlNames runs first and gets the names
		// that later steps look up by literal value (TableMainWizard, Description, Attributes, the
		// buttons and so on). After the steps run, the node holds generated names and can no
		// longer be matched by those literals.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			// WebFormContent is used as an XmlDocument, and all the following edits are made on
			// nodes of that document.
			var responsiveGridWebPanel = (LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model) as LayoutObject).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(responsiveGridWebPanel);

			// A layout without a table whose controlName is TableMainWizard cannot be used at all.
			// The error names the layout object.
			if (wizardLayoutNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));

			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			// Only the TableMainWizard table element is emitted, wrapped between the start and end
			// markers the card helper appends.
			sb.Append(wizardLayoutNode.OuterXml);


			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();

		}

		// An XPath starting with "//" searches the whole document, so the first matching table
		// anywhere in the layout is returned.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// Each ucw element carries its custom properties as an XML string in an attribute. That
		// string is parsed, edited and written back. Only the control whose ControlName property
		// is SELDAZOWizardSteps gets its bindings. For example, if the Steps variable resolves to
		// Steps_W1, WizardSteps becomes "&Steps_W1". Other ucw elements are still reparsed and
		// reserialized, and XmlDocument drops insignificant whitespace when loading by default.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// "//ucw" from a node searches the node's whole owner document, not just the wizard
			// table.
			foreach (XmlNode ucw in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute PATTERN_ELEMENT_CUSTOM_PROPERTIES = ucw.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (PATTERN_ELEMENT_CUSTOM_PROPERTIES != null)
				{
					string customPropertiesSdtRow = PATTERN_ELEMENT_CUSTOM_PROPERTIES.Value;
					XmlDocument customPropertiesDoc = new XmlDocument();
					customPropertiesDoc.LoadXml(customPropertiesSdtRow);

					if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
					{
						UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
						UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
						UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
						UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
					}
					PATTERN_ELEMENT_CUSTOM_PROPERTIES.Value = customPropertiesDoc.OuterXml;
				}
			}
		}

		// Returns true only when a Property whose Name is ControlName has a Value child whose text
		// equals controlName exactly. The comparison is ordinal and case-sensitive; a missing
		// property or Value yields false.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode controlNamePropertyNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (controlNamePropertyNode != null)
			{
				if (controlNamePropertyNode.ParentNode.SelectSingleNode("./Value") != null)
				{
					return controlNamePropertyNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
				}
			}
			return false;
		}

		// A property that is not found is skipped silently, and a null newValue is written as an
		// empty string. The property name is spliced into the XPath literal, so it must not
		// contain a single quote.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode node = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (node != null)
			{
				node.ParentNode.SelectSingleNode("./Value").InnerText = newValue != null ? newValue : String.Empty;
			}
		}

		// Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
		// throws otherwise. Cancel is optional and is renamed only when the layout has it.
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

		// This overload reloads the layout from the cache for generators that have no XML node at
		// hand, such as GenerateLoadStepSub and GenerateCancelEvent.
		private bool HasCancelAction()
		{
			var responsiveGridWebPanel = (LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model) as LayoutObject).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(responsiveGridWebPanel);
			return HasCancelAction(wizardLayoutNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// Like the other "//" queries, this searches the whole document that owns
			// wizardLayout.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// The action is found by its original controlName, and that same attribute is then
		// overwritten. A second call for the same action on an already updated node finds nothing
		// and throws.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode actionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (actionNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionNode, "controlName", newControlName);
			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(actionNode, "onClickEvent", newEvent);
		}

		// The placeholder textblock is replaced by a web component element named after the
		// WizardStepComponent control. It starts with an empty object, and LoadStep assigns the
		// object at run time.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), String.Empty);

			ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// With an AttributesNode child, that node's own form XML takes the placeholder's place.
		// Without one, the empty content makes ReplaceLayoutNode remove the placeholder.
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
			ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// Empty content removes whatever the XPath matches and never throws. Non-empty content
		// must be a single-rooted XML fragment, because it is parsed as a standalone document, and
		// at least one match must exist or errorMessage is thrown.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			if (!String.IsNullOrEmpty(newContent))
			{
				if (wizardLayout.SelectNodes(xPath).Count != 0)
				{
					XmlDocument tmpXmlReplacement;
					XmlNode n;
					tmpXmlReplacement = new XmlDocument();
					tmpXmlReplacement.LoadXml(newContent);
					// ImportNode is required because XmlDocument refuses to insert a node created
					// by a different document. The deep import copies the whole replacement
					// subtree.
					n = wizardLayout.OwnerDocument.ImportNode(tmpXmlReplacement.DocumentElement, true);
					WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), n, wizardLayout);
				}
				else
				{
					throw new WebPanelDesignerException(errorMessage);
				}
			}
			else
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
			}
		}

		// The table is renamed via the TableMainWizadInLayoutName id, the same name
		// ControlAttributesContainerTable returns. GetAbstractWebForm has already verified that
		// the table exists, so this throw guards direct callers.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode n = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (n == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}

			Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(n, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The textblock must exist even when Description is empty. It is then removed from its
		// parent; otherwise it is renamed and gets the description as caption.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode n = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (n == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}
			if (string.IsNullOrEmpty(Description))
			{
				n.ParentNode.RemoveChild(n);
			}
			else
			{
				Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(n, "controlName", GetControlNameFromId("Description"));
				Jalnora.SELDAZO.Common.Helpers.Helpers.SetXmlProperty(n, "caption", Description);
			}
		}

		// InternalName is passed so that renamed controls in the layout are tied to this wizard
		// instance.
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, InternalName);
		}

		// These are the literal controlNames the Update methods and GetControlMap look up after
		// renaming. Adding a new lookup by name means adding that name here too.
		private List<string> GetUsedControlNames()
		{
			return new List<string> { 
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

		#endregion IAbstractWebFormGenerator Interface

		#region INodeGetDefaultValue Interface

		// Returns true for each of the four handled properties. Any other property name throws, so
		// adding a BaseDesignerNodeDefaultValueResolver to a new property requires a case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionClass":
					{
						// For example, an empty Title gives the
						// AttributesSectionWithoutTitleDefaultClass setting, and any text gives
						// AttributesSectionWithTitleDefaultClass.
						if (string.IsNullOrEmpty(Title))
							value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
						else
							value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
						return true;
					}
				case "AfterCompletePanelTitle":
					{
						// The model comes from the property bag through ResolverHelper rather than
						// from FormDesignerPart.
						WebPanel webPanel = AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
						if (webPanel != null)
							value = webPanel.Description;
						else
							value = null;
						return true;
					}
				case "ResponsiveLayoutObject":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
						return true;
					}
				case "IconImage":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
						return true;
					}
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeIsVisibleProperty

		// The after-complete flag is computed first for every property, even for those that do not
		// use it. An unknown property name throws after the switch.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool visible;
			if (AfterCompletePanel != null)
			{
				visible = AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
			}
			else
			{
				visible = false;
			}

			switch (propertyName)
			{
				case "AfterCompletePanelAsNewStep":
					return visible;
				case "AfterCompletePanelTitle":
					return visible && AfterCompletePanelAsNewStep;
				case "SectionClass":
					// These three branches require the form root to be a WebFormNode whose
					// generator is Responsive. Each branch narrows further: Title must not be
					// empty, and StartCollapsed also needs Collapsible.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "IconImage":
				case "Collapsible":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !(string.IsNullOrEmpty(Title));
				case "StartCollapsed":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !(string.IsNullOrEmpty(Title)) && Collapsible;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		// Checks run in order, and each error returns false at once. They are: layout reference
		// unset or unresolved, SDT unset, and a root form without smooth UX. A layout object that
		// is not marked as a layout, or whose layout type is not Wizard, only adds a warning and
		// validation continues.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference layoutReference = ResponsiveLayoutObject;
			if (layoutReference == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			KBObject layoutObject = layoutReference.GetKBObject(FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// The else-if means the layout-type warning is raised only for objects already marked
			// as layouts, so at most one of the two warnings appears.
			if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
			}
			else if (layoutObject.GetPropertyValue<global::SELDAZO.Packages.SELDAZOCommonProperties.LayoutType_Enum>("LanviRa_LayoutType") != global::SELDAZO.Packages.SELDAZOCommonProperties.LayoutType_Enum.Wizard)
			{
				output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
			}

			if (SDT == null)
			{
				output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.example/servlet/wiki?21514", Messages.MoreInformation) }));
				return false;
			}

			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}

			return true;
		}

		#region IBaseDesignerNodeGetCommands

		// Creating a step is always offered. The three attribute commands are offered only while
		// no AttributesNode child exists, so these commands never add a second one.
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

		#region InterfaceMethods

		// True when the WizardStepsNode child exists and at least one step has a condition. This
		// decides whether the extra variables, the conditional controller and
		// CheckConditionsInSteps are generated.
		public bool ShouldContainConditionalStep()
		{
			if(GetChildByType<WizardStepsNode>() != null)
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			return false;
		}
		#endregion //InterfaceMethods

		#region IVariablesGenerator

		// Variables are produced lazily, one at a time. A fresh Variable is created before each
		// yield, so FormVariables already handed out are never changed by later steps.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVariable, "IsFinish");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVariable, "WizardStep");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVariable, "StepNumber");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.VARCHAR;
			yield return new FormVariable(newVariable, "WizardData");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVariable, "IsValidWizard");

			newVariable = new Variable(varsPart);
			// The SDT reference is resolved only when enumeration reaches this point, not when
			// GetVariables is called.
			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(newVariable, sdt);
			yield return new FormVariable(newVariable, "WizardSDT");

			newVariable = new Variable(varsPart);
			// Steps is typed on the SDT named SELDAZOWizardSteps in the model. Step is typed on
			// that SDT's SELDAZOWizardStepsItem level, so one Step value is one Steps entry.
			SDT stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(newVariable, stepsSdt);
			yield return new FormVariable(newVariable, "Steps");

			newVariable = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(newVariable, stepsSdt, "SELDAZOWizardStepsItem");
			yield return new FormVariable(newVariable, "Step");

			// Without conditional steps the enumeration ends with eight variables, and the last
			// three are not declared.
			if (!ShouldContainConditionalStep())
				yield break;

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVariable, "IncreaseStep");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(newVariable, "IsWizardStepAvailable");

			newVariable = new Variable(varsPart);
			newVariable.Type = eDBType.NUMERIC;
			yield return new FormVariable(newVariable, "AuxIndex");
        }

		#endregion

		#region IMethodsGenerator

		// With conditional steps, this writes the C# bool into the code, for example
		// "&IncreaseStep_W = True" since bool.ToString gives True or False, and then calls the
		// controller. Otherwise it calls LoadStep directly. The flag tells the controller which
		// way to skip unavailable steps.
		public void LoadStepMethodToCall(System.Text.StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = " + increaseStep);
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
				return;
			}
			sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
		}

		#endregion IMethodsGenerator

		#region MethodGenerators

		// The order matters. The steps control is reset to not completed, the Steps list is built,
		// and the user hook may preload WizardSDT before the first step loads. Passing true lets
		// the conditional controller skip forward past an unavailable step 1.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC")+".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		// Steps are numbered from 1 in child order, and every entry starts available. For example,
		// two steps plus an after-complete panel shown as a new step give StepNumber 1, 2 and 3.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();

			string stepsVarName = GetVariableNameFromId("Steps");
			string stepVarName = GetVariableNameFromId("Step");
			sb.AppendLine("&" + stepsVarName + " = new()");
			int stepCount = 1;
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			// Without a WizardStepsNode only the empty list assignment is produced, and no
			// after-complete entry is added either.
			if (wizardStepsNode == null)
				return sb.ToString();

			foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine("&" + stepVarName + " = new()");
				sb.AppendLine("&" + stepVarName + ".StepNumber = " + stepCount.ToString());
				// The title is placed between double quotes in the generated source as it stands.
				sb.AppendLine("&" + stepVarName + ".StepName = \"" + wizardStep.Title + "\"");
				sb.AppendLine("&" + stepVarName + ".Available = True");
				sb.AppendLine("&" + stepsVarName + ".Add(&" + stepVarName + ")");
				stepCount++;
			}

			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
			{
				sb.AppendLine("&" + stepVarName + " = new()");
				sb.AppendLine("&" + stepVarName + ".StepNumber = " + stepCount.ToString());
				sb.AppendLine("&" + stepVarName + ".StepName = \"" + AfterCompletePanelTitle + "\"");
				sb.AppendLine("&" + stepVarName + ".Available = True");
				sb.AppendLine("&" + stepsVarName + ".Add(&" + stepVarName + ")");
			}
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &"+ GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// All buttons get their default visibility before the Do Case, and each case overrides
		// only what differs. For example, with three steps case 1 hides Previous, and case 3 hides
		// Next, shows Finish and sets IsFinish. Case 4 is the completion case.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{

			StringBuilder sb = new StringBuilder();
			string nextAction;
			string previousAction;
			string cancelAction;
			string finishAction;

			nextAction = GetControlNameFromId("Next");
			previousAction = GetControlNameFromId("Previous");
			finishAction = GetControlNameFromId("Finish");
			bool hasCancelAction = HasCancelAction();
			cancelAction = string.Empty;
			if (hasCancelAction)
				cancelAction = GetControlNameFromId("Cancel");
			// The variable name gets ".ToJson()" appended, so each step component is created with
			// the wizard SDT serialized as JSON, for example "Create(&WizardSDT_W.ToJson())".
			string WizardSDTVarName = this.GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(nextAction + ".Visible = True");
			sb.AppendLine(previousAction + ".Visible = True");
			sb.AppendLine(finishAction + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancelAction)
				sb.AppendLine(cancelAction + ".Visible = True");
			sb.AppendLine("Do Case");

			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			int step = 1;
			if (stepsNode != null)
			{
				int steps = stepsNode.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode wizardStep in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + step);
					sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName + ".Create(&" + WizardSDTVarName + ")");
					// With a single step both branches apply, so Previous and Next are hidden and
					// Finish is shown on that step.
					if (step == 1)
					{
						sb.AppendLine(previousAction + ".Visible = False");
					}
					if (step == steps)
					{
						sb.AppendLine(nextAction + ".Visible = False");
						sb.AppendLine(finishAction + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					step++;
				}
				// The completion case, one past the last step, is emitted even without an
				// after-complete panel. It then only hides Cancel, Next and Previous, marks the
				// steps control completed and calls the user hook.
				sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + step);
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
				{
					sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName + ".Create(&" + WizardSDTVarName + ")");
				}
				if (hasCancelAction)
					sb.AppendLine(cancelAction + ".Visible = False");
				sb.AppendLine(nextAction + ".Visible = False");
				sb.AppendLine(previousAction + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}
			// The user hook runs after every load, whatever case was taken.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		#region GlobalEvents

		// The event receives the step's JSON in WizardData (see GetMethodParameters), and it is
		// deserialized into WizardSDT before anything else. On the finish step, the wizard is
		// completed only if the user hook leaves IsValidWizard true; it then jumps to the
		// completion case. For example, with three steps this sets the step to 4. Otherwise the
		// step simply increases by one.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{

			StringBuilder sb = new StringBuilder();
            string stepVar = GetVariableNameFromId("WizardStep");
            string finishVar = GetVariableNameFromId("IsFinish");

			LoadSDTCode(sb);
            WebFormNode responsiveWizard = FormDesignerPart.RootElement as WebFormNode;
			responsiveWizard.AppendWizardSDTLoad(sb);

			sb.AppendLine("If &" + finishVar);
            sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
            sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			if(stepsNode != null)
			{
				// The step is set to the step count plus one, which is the completion case that
				// GenerateLoadStepSub emits after the last step.
				sb.AppendLine(String.Format("&{0} = {1}", stepVar, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine("&"+ stepVar +"=  &"+ stepVar +" + 1");
			sb.AppendLine("&" + finishVar + " = False");
			LoadStepMethodToCall(sb, true);
            // The user's after-next hook runs only on the ordinary branch, not when the wizard is
            // finished.
            sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
            sb.AppendLine("EndIf");
			responsiveWizard.AppendRelatedGridRefreshInWizard(sb);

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
			sb.AppendLine("// Validations can be performed in this method. Set the &"+ GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		// Next, Finish and a forward GoToStep all end up here. No step variable is changed in this
		// code; only the GlobalWizardNext event code advances the step.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		// Going back never goes below step 1. Passing false makes the conditional controller
		// search backwards for an available step.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepVar = GetVariableNameFromId("WizardStep");
			sb.AppendLine("If &"+ stepVar + " > 1");
			sb.AppendLine(" &" + stepVar + " =  &"+ stepVar + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// StepNumber is the step picked in the steps user control and WizardStep is the current
		// step. A later step goes through DoNext, so it moves on like Next does rather than
		// jumping. An earlier step is set directly and loaded with a backward search; the same
		// step does nothing. For example, on step 3 picking 1 loads step 1, and picking 5 acts
		// like Next.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string step = GetVariableNameFromId("StepNumber");
			string selectedStep = GetVariableNameFromId("WizardStep");
			string nextEvent = GetEventNameFromId("DoNext");
			sb.AppendLine("If &" + step + " > &" + selectedStep);
			sb.AppendLine("Do " + nextEvent);
			sb.AppendLine("Else");
			sb.AppendLine("If &" + step + " < &" + selectedStep);
			sb.AppendLine("&" + selectedStep + " = &" + step);
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		#endregion GlobalEvents

		// Returns null unless some step has a condition, so the caller's WizardStepsNode lookup
		// below always finds the node. When moving backwards, every step after the current one is
		// first marked available again. Steps whose condition is checked Always are then
		// re-evaluated and their Available flag refreshed.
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
			foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				stepIndex++;
				if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
				{
					sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
					// Here the index is the literal position of the step, for example "3", rather
					// than the runtime variable.
					DisableStepCode(sb, wizardStep, stepIndex.ToString());
				}
			}
			// For example, moving forward onto step 2 with step 2 unavailable makes the loop below
			// raise WizardStep to 3 and check again. It stops at the first step whose check leaves
			// IsWizardStepAvailable true.
			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			// This skips forward, or backward when going back, until an available step is found.
			// Going back stops decreasing at step 1 and, if that step is unavailable, turns
			// forward instead.
			sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
			sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
			sb.AppendLine("Else");
			sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
			sb.AppendLine("Else");
			sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			sb.AppendLine("EndDo");
			sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
			return sb.ToString();
		}

		// IsWizardStepAvailable is set to True first, so a current step without a condition counts
		// as available. Only conditional steps get a Case, keyed by their 1-based position, and
		// the Steps item is indexed by the runtime WizardStep value. Returns null when no step has
		// a condition.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = new StringBuilder();
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				int indexCounter = 1;
				foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					if (wizardStep.HasCondition)
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + indexCounter);
						DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
					}
					indexCounter++;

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
		#endregion MethodGenerators

		#region AppendMethodCode

		// Rebuilds the wizard SDT from the JSON string passed into the global Next event, undoing
		// the ToJson used when each step component is created.
		public void LoadSDTCode(StringBuilder sb)
		{

			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");

		}

		// Calls the step's own IsStepAvailable subroutine, then copies IsWizardStepAvailable into
		// that step's Available flag. indexCode may be a literal position or the runtime
		// WizardStep variable.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}
		#endregion //AppendMethodCode

		#region Toolbar Standard Actions Generation

		// With a Cancel action in the layout the event body is a bare return. Otherwise null is
		// returned for the Cancel event.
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


		// Next and Finish generate the same body. What happens on the last step is decided by
		// IsFinish inside the GlobalWizardNext event code.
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

		#endregion

		#region IMethodsGenerator Interface

		// Only GlobalWizardNext takes a parameter, the WizardData variable that carries the step's
		// JSON. Every other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}

			return null;
		}
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		// The collapsible image click and the title click share this one generator.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region Object Properties

		// Layout event code refers to &Steps and &StepNumber. These entries rename them to this
		// wizard's own variables in GetMappedSourceFromLayout.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			{
				{ "&Steps", "&"+GetVariableNameFromId("Steps") },
				{ "&StepNumber", "&"+GetVariableNameFromId("StepNumber") }
			};
		}

		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>
			{
				{ GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
			};
		}

		// Wraps the name in single quotes, for example GoToStep becomes 'GoToStep', the form a
		// subroutine name takes in layout event code.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Each method parsed from the layout's events becomes a public dynamic method, except
		// 'GoToStep'. That one is mapped onto this node's own GoToStep through
		// GetMethodNameTransformationMap. Names are computed with the control map, so the layout's
		// control references point to the renamed controls. A missing layout or a blank events
		// source gives an empty collection.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();

			WebPanel layoutObject = this.GetLayoutObjectWebPanel();
			if (layoutObject != null)
			{
				var source = layoutObject.Parts.Get<EventsPart>().Source; 
				var layoutEvents = new XmlDocument();
				layoutEvents.LoadXml(GetWizardLayoutMainNode(layoutObject.WebForm.Document).OuterXml);
				Dictionary<string, string> controlMap = this.GetControlMap(layoutObject.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (MethodCode method in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						if (method.Name != GetWizardLayoutEvent("GoToStep"))
						{
							dynamicMethods.Add(new MethodDefAttribute(method.Name, method.Type, MethodVisibilityType_Enum.Public, CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));
						}
					}
				}
			}
			return dynamicMethods;
		}

		// Looks up the layout method whose name equals the method's InternalId, then rewrites its
		// source for this wizard with GetMappedSourceFromLayout.
		public override string GetMethod(MethodDefAttribute method)
		{
			var layoutMethod = CodeFragment.GetParsedEventLines(this.GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source).FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;

			return GetMappedSourceFromLayout(layoutMethod?.Source);

		}

		// Runs three passes in order: control names, then &variables, then quoted Do targets. Each
		// pass uses a ControlMatchEvaluator over one map. The control map here is built from the
		// root form's GridLayout, not from the layout object.
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument responsiveLayoutDoc = new XmlDocument();
			responsiveLayoutDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);

			Dictionary<string, string> controlMap = this.GetControlMap(responsiveLayoutDoc);
			Dictionary<string, string> variableNameMap = this.GetVariableNameMap();
			Dictionary<string, string> methodNameTransformationMap = this.GetMethodNameTransformationMap();

			// The first pattern needs a non-word character on both sides of a word. The second
			// matches & followed by a letter, then letters, digits or underscores. The third
			// matches Do, whitespace, then a quoted name such as 'GoToStep'.
			return Regex.Replace(Regex.Replace(Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator), "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
		}

		// Each pass queries for a control with a changed name using an XPath built from
		// usedControlNames, maps its old name to a new InternalName-based one, and adds both names
		// to the list before querying again. The loop ends only when the query finds nothing. The
		// SELDAZOWizardSteps entry is written last, so it always maps to this wizard's steps user
		// control.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<string, string> controlMap = new Dictionary<string, string>();

			bool hasControlWithDuplicatedName = true;

			while (hasControlWithDuplicatedName)
			{
				hasControlWithDuplicatedName = false;
				XmlNode duplicatedControlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
				if (duplicatedControlNode != null)
				{
					hasControlWithDuplicatedName = true;
					string oldControlName = duplicatedControlNode.Attributes["controlName"].Value;
					string newControlName = WebFormHelper.GetNewControlName(oldControlName, InternalName);
					controlMap[oldControlName] = newControlName;
					usedControlNames.Add(oldControlName);
					usedControlNames.Add(newControlName);
				}
			}
			controlMap["SELDAZOWizardSteps"] = this.GetControlNameFromId("SELDAZOWizardStepsUC");
			return controlMap;
		}

		// Collects the web component of each step that has one, in step order, then the
		// after-complete panel when it resolves.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<WebPanel> webPanels = new BaseCollection<WebPanel>();
			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			if (stepsNode != null)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
						webPanels.Add(step.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
				}
			}
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				webPanels.Add(AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
			return webPanels;
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 21509;
		}
	}
}
