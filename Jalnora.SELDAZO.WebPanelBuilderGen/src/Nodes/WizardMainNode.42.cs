/*
 * Builds the wizard node of the web panel designer. Its class attributes declare the controls,
 * variables and events the node contributes, and GetAbstractWebForm copies the table named
 * TableMainWizard out of a layout web panel, renames its controls and fills its placeholders. The
 * generator methods emit the step logic, which shares state through the WizardStep, IsFinish,
 * Steps and WizardSDT variables. AppendStartCode sets step 1, builds the Steps list and loads the
 * first step. Next goes through a global confirm event, and the GlobalWizardNext handler advances
 * or completes the wizard. Methods written in the layout's events are also taken in as dynamic
 * methods, with their control, variable and method names remapped to this node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using SELDAZO.Packages.SELDAZOCommonProperties;
using global::LanviRa.Utils.Constants;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDefAttribute pairs an internal id with a name pattern
	// containing {InternalName}. The ids are the strings that GetControlNameFromId,
	// GetVariableNameFromId and GetEventNameFromId receive throughout this class, so renaming an
	// id here means changing every call that passes it.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]


	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]

	[MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Cancel({InternalName})'", true)]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_WizardNext'", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoNext({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoPrevious({InternalName})'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Previous({InternalName})'", true)]
	[MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Next({InternalName})'", true)]
	[MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Finish({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.System, "'U_AfterComplete({InternalName})'", true)]


	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// The designer caption is fixed to "Wizard", whatever the node's internal name.
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		// Title drives other properties. IconImage, Collapsible and StartCollapsed are visible
		// only when Title is non-empty, and the default SectionClass depends on whether Title is
		// set.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public String Title
		{
			get { return GetPropertyValue<String>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// When unset, its default comes from the designer settings' WizardIcon through
		// GetDefaultValue. It is visible only under the responsive wizard generator and with a
		// non-empty Title.
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		[KBObjectReferenceSettingsAttribute(typeof(Image))]
		[Description("Icon")]
		[NodePropertyDefinition]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		// Shown only under the responsive wizard generator and when Title is non-empty.
		// StartCollapsed is offered only while this is true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// Visible only when the generator is the responsive wizard, Title is non-empty and
		// Collapsible is true. Otherwise IsVisibleProperty hides it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}


		// UpdateDescription writes this text into the layout's Description textblock. When it is
		// empty, that textblock is removed from the generated form.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public String Description
		{
			get { return GetPropertyValue<String>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// InternalValidateData reports an error when this is null. GetVariables types the
		// WizardSDT variable from it, and LoadStep passes that variable as JSON to every step
		// component.
		[NodePropertyDefinition]
		[KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}


		// GetAbstractWebForm, HasCancelAction and GetMappedSourceFromLayout read its EntityKey
		// directly, so they expect it to be set. InternalValidateData reports an error when it is
		// not. Its default comes from the settings' WizardMainLayoutObject.
		[NodePropertyDefinition]
		[KBObjectReferenceSettingsAttribute(typeof(WebPanel))]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// When it resolves, LoadStep loads it in the extra case after the last step.
		// AfterCompletePanelAsNewStep and AfterCompletePanelTitle are shown only while it
		// resolves.
		[NodePropertyDefinition]
		[KBObjectReferenceSettingsAttribute(typeof(WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}


		// When true, and the panel resolves, InitializeStepsControl appends it to the Steps list
		// as one more numbered step.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[DefaultValue(false)]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Defaults to the Description of the referenced web panel, or null when the reference does
		// not resolve to a WebPanel. It is visible only when AfterCompletePanelAsNewStep is true.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}


		// The getter goes through GetClassType, and GetDefaultValue picks one settings class when
		// Title is empty and another when it is set. The value is visible only under the
		// responsive wizard generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		#region Controls Generated Code
		// Thin wrappers that resolve the ControlDef ids above to this node's control names for the
		// card component helpers.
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

		// Returns the name of the control whose id is TableMainWizadInLayoutName, the same id
		// UpdateMainTable uses to rename the main wizard table.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}
		#endregion

		#region Events Generated Code
		// Resolves the ToggleSubroutine id to its generated subroutine name,
		// 'ToggleCollapsibleSection(...)', for the card helpers.
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		#endregion


		#region Parent Override
		// These getters read WebPanelDesignerSettings again on every call, so changes to the
		// settings take effect without any caching on this node.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.AttributesCollapsedClass;
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Returns null in three cases: the layout reference is unset, the cache has no layout
		// object for it, or that object's Layout is not a WebPanel.
		public WebPanel GetLayoutObjectWebPanel()
		{
			if (ResponsiveLayoutObject != null)
			{
				LayoutObject lytObj = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				if (lytObj != null)
				{
					return lytObj.Layout as WebPanel;
				}
				else
				{
					return null;
				}
			}
			return null;
		}
		#endregion

		// The steps run in a fixed order. Control names are replaced first, then the user control
		// bindings, the main table, the description, the attributes, the step component and the
		// buttons are updated. Only the main table's OuterXml goes between the card start and end
		// markup.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			// The layout is looked up on every generation through LayoutObjectCache, keyed by the
			// layout reference's EntityKey in the designer's model.
			var wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			var wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

			// A layout without a table whose controlName is TableMainWizard cannot host a wizard.
			// The exception names the layout object.
			if (wizardLayoutNode == null)
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));
			}
			else
			{
				// The names from GetUsedControlNames are passed along, and these are the layout
				// names the following steps still search for, such as "Next" or "Description".
				ReplaceControlNames(wizardLayoutNode);
				UpdateUserControlSDT(wizardLayoutNode);
				UpdateMainTable(wizardLayoutNode);
				UpdateDescription(wizardLayoutNode);
				// This reads the original webFormPart, because the attributes markup comes from
				// the child AttributesNode's own GetAbstractWebForm.
				UpdateAttributes(wizardLayoutNode, webFormPart);
				UpdateWizardStepComponent(wizardLayoutNode);
				UpdateWizardStandardActions(wizardLayoutNode);

				sb.Append(wizardLayoutNode.OuterXml);
			}

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		// Because the XPath starts with "//", the search covers the whole owner document, not only
		// the descendants of some node.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}


		// Each ucw element keeps its custom properties as an XML string in the
		// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. That string is parsed, edited and written
		// back. One XmlDocument is reused, and each LoadXml replaces its previous content.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{

			// Update parameters
			XmlDocument customProps = new XmlDocument();

			// The "//ucw" path is absolute, so every ucw in the owner document is visited, even
			// one outside the wizard table.
			foreach (XmlNode ucNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute customPropAttribute = ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropAttribute != null)
				{
					customProps.LoadXml(customPropAttribute.Value);

					// Only the steps user control is rebound. Other user controls are parsed and
					// serialized back with their values unchanged.
					if (UserControlHasControlName(customProps, "SELDAZOWizardSteps"))
					{
						// Binds the control to this node. The UC control name is set, and
						// WizardSteps, CurrentStep and SelectedStep point to the Steps, WizardStep
						// and StepNumber variables, each prefixed with "&".
						UpdateUserControlProperty(customProps, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
						UpdateUserControlProperty(customProps, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
						UpdateUserControlProperty(customProps, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
						UpdateUserControlProperty(customProps, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));

					}

					customPropAttribute.Value = customProps.OuterXml;
				}
			}

		}

		// Returns false when there is no ControlName property, when it has no Value child, or when
		// the Value text differs from controlName.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			// Find the Property node for the ControlName property...
			var controlNameProperty = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			// ... and check if its associated Value node exists, and if it does, check if it matches the target control name ...
			return (controlNameProperty != null && controlNameProperty.ParentNode.SelectSingleNode("./Value") != null && controlNameProperty.ParentNode.SelectSingleNode("./Value").InnerText == controlName);
		}

		// Properties that are missing from the document are left alone. A null newValue is written
		// as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			// First, find the properly reference for the property in question...
			var propertyValueNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			// ...then find the actual property value, if it exists, and change to the new value
			if (propertyValueNode != null)
			{
				propertyValueNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// Previous, Next and Finish must exist in the layout, and UpdateWizardActionInWebForm
		// throws when one is missing. Cancel is renamed only when HasCancelAction finds it.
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

		// This overload rereads the layout from the cache. Code generators such as
		// GenerateLoadStepSub and GenerateCancelEvent have no layout node of their own, so they
		// call it.
		private bool HasCancelAction()
		{
			var wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			var wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);

			return HasCancelAction(wizardLayoutNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// The absolute XPath looks in the whole document for an action still named "Cancel".
			// After renaming, that name is no longer found.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Each button gets this node's control name and click event. For example, the action named
		// "Next" receives the names resolved from the Next ControlDef and the Next MethodDef.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			var action = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			if (action == null)
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}

			action.SetXmlProperty("controlName", newControlName);
			action.SetXmlProperty("onClickEvent", newEvent);
		}

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// The placeholder textblock named WizardStepComponent becomes a web component built by
			// WebLayoutHelper, with an empty second argument. LoadStep later assigns the
			// component's Object.
			ReplaceLayoutNode(wizardLayout, "//textblock[@controlName=\"WizardStepComponent\"]", WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty), String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}


		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			// Without an AttributesNode child, the content stays empty, and ReplaceLayoutNode then
			// removes the Attributes placeholder instead of replacing it.
			String content = String.Empty;
			if (GetChildByType<AttributesNode>() != null)
				content = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);

			ReplaceLayoutNode(wizardLayout, "//textblock[@controlName=\"Attributes\"]", content, String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));

		}

		// Empty content removes every match and raises no error when nothing matches. Non-empty
		// content needs at least one match, must parse as a single XML element, and is imported
		// into the layout's owner document, since XmlDocument rejects nodes owned by another
		// document.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlDocument doc;
			XmlNode newNode;
			if (String.IsNullOrEmpty(newContent))
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
			}
			else
			{
				if (wizardLayout.SelectNodes(xPath).Count == 0)
				{
					throw new WebPanelDesignerException(errorMessage);
				}
				doc = new XmlDocument();
				doc.LoadXml(newContent);

				newNode = wizardLayout.OwnerDocument.ImportNode(doc.DocumentElement, true);

				WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), newNode, wizardLayout);
			}
		}

		// Renames the main table to this node's name for the TableMainWizadInLayoutName id, and
		// throws a dedicated message when the layout lacks the table.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode tblNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (tblNode == null)
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}

			tblNode.SetXmlProperty("controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The Description textblock is required in the layout. When the property is empty, the
		// textblock is removed without being renamed. Otherwise it gets the caption and this
		// node's control name.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionNode != null)
			{
				if (!String.IsNullOrEmpty(Description))
				{
					descriptionNode.SetXmlProperty("caption", Description);
					descriptionNode.SetXmlProperty("controlName", GetControlNameFromId("Description"));
				}
				else
				{
					descriptionNode.ParentNode.RemoveChild(descriptionNode);
				}
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}
		}

		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// The names are passed to WebFormHelper.ReplaceControlNames along with InternalName.
			List<string> usedLayoutControlNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedLayoutControlNames, InternalName);
		}


		private List<string> GetUsedControlNames()
		{
			// These are the layout control names that the update methods look up by their original
			// text. GetControlMap also starts from this list and extends it with each name it
			// maps.
			return new List<string> { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" };
		}

		#region ResponsiveWizardProperties
		// Every handled property returns true with a value, and an unknown name throws.
		// AfterCompletePanelTitle resolves the panel through the model taken from the property
		// bag, not from FormDesignerPart.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			WebPanel webPanel;
			if (propertyName == "SectionClass")
			{
				if (String.IsNullOrEmpty(Title))
				{
					value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
				}
				else
				{
					value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				}
			}
			else if (propertyName == "IconImage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
			}
			else if (propertyName == "ResponsiveLayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
			}
			else if (propertyName == "AfterCompletePanelTitle")
			{
				webPanel = AfterCompletePanel != null ? AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel : null;
				if (webPanel != null)
				{
					value = webPanel.Description;
				}
				else
				{
					value = null;
				}
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// previousCondition holds only when AfterCompletePanel resolves in the model. For example,
		// an unset panel hides both AfterCompletePanelAsNewStep and AfterCompletePanelTitle,
		// whatever value AfterCompletePanelAsNewStep has.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			bool previousCondition;
			previousCondition = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
			if (propertyName == "AfterCompletePanelAsNewStep")
			{
				return previousCondition;
			}
			else if (propertyName == "AfterCompletePanelTitle")
			{
				return previousCondition && AfterCompletePanelAsNewStep;
			}
			else if (propertyName == "SectionClass")
			{
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWizard;
			}
			else if (propertyName == "IconImage" || propertyName == "Collapsible")
			{
				if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWizard)
				{
					return false;
				}
				else
				{
					return !String.IsNullOrEmpty(Title);
				}
			}
			else if (propertyName == "StartCollapsed")
			{
				if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWizard || String.IsNullOrEmpty(Title))
				{
					return false;
				}
				return this.Collapsible;
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		// Errors stop validation and return false, while layout type warnings only add a message.
		// The checks run in order: layout set and resolvable, layout kind, SDT set, Smooth UX on
		// the root.
		protected override bool InternalValidateData(OutputMessages output)
		{
			var layoutReference = ResponsiveLayoutObject;
			if (layoutReference == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			var layoutObject = layoutReference.GetKBObject(FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// A layout flagged as a layout but not of Wizard type, or an object not flagged as a
			// layout at all, only produces a warning, so generation can still proceed.
			if (layoutObject.GetPropertyValue<Boolean>(PropertiesConstants.IsLayout))
			{
				if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectLayoutIsNotForWizard, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://help.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
				}
			}
			else
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://help.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.MoreInformation)));
			}
			if (SDT == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://help.example/servlet/wiki?21514", LanviRa.Resources.Messages.MoreInformation)));
				return false;
			}
			// The root element is cast with as and used directly, so it must be a WebFormNode when
			// validation runs.
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}
			return true;
		}

		// The yield sequence is evaluated lazily. Create wizard step is always offered, the open
		// commands appear only when their references are set, and the three attribute commands
		// appear only while no AttributesNode child exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();
			if (this.AfterCompletePanel != null)
				yield return new CommandOpenAfterCompletePanel();
			if (this.SDT != null)
				yield return new CommandOpenWizardSDT();

			if (GetChildByType<AttributesNode>() == null)
			{
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
			}
		}

		// True only when a WizardStepsNode child exists and at least one of its steps has a
		// condition. This switches on the conditional variables and the controller subroutines.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
			{
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			}
			return false;
		}

		// The variables are yielded lazily in a fixed order. SDT is dereferenced when WizardSDT is
		// reached, so the SDT property must be set.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			WizardMainNode node = this;
			Jalnora.Genexus.Common.Objects.SDT wizardStepsSDT;

			var isFinish = new Variable(varsPart);
			isFinish.Type = eDBType.Boolean;
			yield return new FormVariable(isFinish, "IsFinish");

			var currentStep = new Variable(varsPart);
			currentStep.Type = eDBType.NUMERIC;
			yield return new FormVariable(currentStep, "WizardStep");

			var wStep = new Variable(varsPart);
			wStep.Type = eDBType.NUMERIC;
			yield return new FormVariable(wStep, "StepNumber");

			var sdtContent = new Variable(varsPart);
			sdtContent.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(sdtContent, "WizardData");

			var isValidWizard = new Variable(varsPart);
			isValidWizard.Type = eDBType.Boolean;
			yield return new FormVariable(isValidWizard, "IsValidWizard");

			var wizardSDT = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDT(wizardSDT, SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
			yield return new FormVariable(wizardSDT, "WizardSDT");

			// The steps SDT is looked up by the qualified name SELDAZOWizardSteps in the model.
			// Step is typed on its SELDAZOWizardStepsItem level, so Step holds one item of Steps.
			wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			var steps = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDT(steps, wizardStepsSDT);
			yield return new FormVariable(steps, "Steps");

			var step = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(step, wizardStepsSDT, "SELDAZOWizardStepsItem");
			yield return new FormVariable(step, "Step");

			// Only if the wizard has conditional steps, these variables are needed
			if (node.ShouldContainConditionalStep())
			{
				var increaseStep = new Variable(varsPart);
				increaseStep.Type = eDBType.Boolean;
				yield return new FormVariable(increaseStep, "IncreaseStep");

				var isWizardStepAvailable = new Variable(varsPart);
				isWizardStepAvailable.Type = eDBType.Boolean;
				yield return new FormVariable(isWizardStepAvailable, "IsWizardStepAvailable");

				var auxIndex = new Variable(varsPart);
				auxIndex.Type = eDBType.NUMERIC;
				yield return new FormVariable(auxIndex, "AuxIndex");
			}
		}

		// The bool is appended through its string form, giving True or False in the generated
		// assignment. With conditional steps, loading goes through the controller, which may skip
		// unavailable steps. Otherwise LoadStep is called directly.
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

		// The order matters. The step is set to 1 and completion is cleared before the Steps list
		// is built, the user SDT hook runs before the first load, and the load moves forward so
		// that a leading unavailable step is skipped.
		public void AppendStartCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		// Builds the Steps collection in tree order, numbering from 1, and quotes each title as
		// written. For example, three steps plus an after-complete panel shown as a new step give
		// items 1 to 4. Nothing is added when there is no WizardStepsNode.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			String stepsVar;
			String stepVar;
			WizardStepsNode wizardStepsNode;
			int index;

			stepsVar = (String)GetVariableNameFromId("Steps");
			stepVar = (String)GetVariableNameFromId("Step");
			sb.AppendLine("&" + stepsVar + " = new()");
			index = 1;
			wizardStepsNode = GetChildByType<WizardStepsNode>();

			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine("&" + stepVar + " = new()");
					sb.AppendLine("&" + stepVar + ".StepNumber = " + index);
					sb.AppendLine("&" + stepVar + ".StepName = \"" + wizardStep.Title + "\"");
					sb.AppendLine("&" + stepVar + ".Available = True");
					sb.AppendLine("&" + stepsVar + ".Add(&" + stepVar + ")");
					index++;
				}
				if (AfterCompletePanelAsNewStep && AfterCompletePanel != null)
				{
					var afterCompleteWeb = AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel;
					if (afterCompleteWeb != null)
					{
						sb.AppendLine("&" + stepVar + " = new()");
						sb.AppendLine("&" + stepVar + ".StepNumber = " + index);
						sb.AppendLine("&" + stepVar + ".StepName = \"" + AfterCompletePanelTitle + "\"");
						sb.AppendLine("&" + stepVar + ".Available = True");
						sb.AppendLine("&" + stepsVar + ".Add(&" + stepVar + ")");
					}
				}
			}
			return sb.ToString();
		}

		// Emits only guide comments, because this subroutine is a hook for the user to fill the
		// WizardSDT before the first step.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// Sets default button visibility, then emits one Case per step and a final Case for
		// completion, then always calls the user load hook. For example, with 3 steps, Case 1
		// hides Previous, Case 3 shows Finish and sets IsFinish, and Case 4 completes the wizard.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			WizardStepsNode wizardStepsNode;
			int index;
			int stepsCount;

			string nextControlName = GetControlNameFromId("Next");
			string previousControlName = GetControlNameFromId("Previous");
			string finishControlName = GetControlNameFromId("Finish");
			bool hasCancelAction = HasCancelAction();
			string cancelControlName = String.Empty;
			if (hasCancelAction)
			{
				cancelControlName = GetControlNameFromId("Cancel");
			}

			// Holds the WizardSDT variable name followed by ".ToJson()". The "&" is added where it
			// is used, so every step component receives the current wizard data as JSON.
			var wizardJson = (String)GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(nextControlName + ".Visible = True");
			sb.AppendLine(previousControlName + ".Visible = True");
			sb.AppendLine(finishControlName + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancelAction)
			{
				sb.AppendLine(cancelControlName + ".Visible = True");
			}

			sb.AppendLine("Do Case");
			wizardStepsNode = GetChildByType<WizardStepsNode>();

			if (wizardStepsNode != null)
			{
				index = 1;
				stepsCount = wizardStepsNode.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + index);
					// The step's WebComponent reference is dereferenced through GetKBObject, so
					// every step must point to an existing object for generation to succeed.
					sb.AppendLine(GetControlNameFromId("WizardStepComponent") + ".Object = " + wizardStep.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardJson + ")");
					// With a single step, both branches apply, so Previous and Next are hidden and
					// Finish shows on step 1.
					if (index == 1)
					{
						sb.AppendLine(previousControlName + ".Visible = False");
					}
					if (index == stepsCount)
					{
						sb.AppendLine(nextControlName + ".Visible = False");
						sb.AppendLine(finishControlName + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					index++;
				}
				// This case is reached when WizardStep equals the step count plus 1, as set by
				// GlobalWizardNext. Navigation and Cancel are hidden and the control is marked
				// completed, even when no after-complete panel is set.
				sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + index);
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
				{
					sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, wizardJson));
				}
				if (hasCancelAction)
				{
					sb.AppendLine(cancelControlName + ".Visible = False");
				}
				sb.AppendLine(nextControlName + ".Visible = False");
				sb.AppendLine(previousControlName + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));

				sb.AppendLine("EndCase");
			}

			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}


		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Receives WizardData, as set by GetMethodParameters, and rebuilds WizardSDT from it. On
		// the last step it validates through the user hook and jumps to the completion case.
		// Otherwise it advances one step and calls the user Next hook. The root's grid refresh
		// code is appended after either branch.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			WizardStepsNode wizardStepsNode;
			WebFormNode rootNode;
			String stepVar;
			String isFinishVar;

			stepVar = (String)GetVariableNameFromId("WizardStep");
			isFinishVar = (String)GetVariableNameFromId("IsFinish");

			LoadSDTCode(sb);

			rootNode = FormDesignerPart.RootElement as WebFormNode;
			// The root WebFormNode is used without a null check and appends its own wizard SDT
			// loading after the JSON load.
			rootNode.AppendWizardSDTLoad(sb);

			sb.AppendLine("If &" + isFinishVar);

			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");

			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));

			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

			wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				// The step count plus 1 selects the completion case of LoadStep. For example, 3
				// steps set WizardStep to 4.
				sb.AppendLine("&" + stepVar + " = " + (wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);

			sb.AppendLine("EndIf");

			sb.AppendLine("Else");

			sb.AppendLine("&" + stepVar + "=  &" + stepVar + " + 1");
			sb.AppendLine("&" + isFinishVar + " = False");

			LoadStepMethodToCall(sb, true);

			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));

			sb.AppendLine("EndIf");

			rootNode.AppendRelatedGridRefreshInWizard(sb);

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

		// Next does not change WizardStep here. It raises the global confirm event, and the
		// advance is done by the GlobalWizardNext event code.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		// Moves back one step only when above step 1, and loads backward, so the conditional
		// controller skips unavailable steps toward the start.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			String stepVar;

			stepVar = (String)GetVariableNameFromId("WizardStep");

			sb.AppendLine("If &" + stepVar + " > 1");
			sb.AppendLine(" &" + stepVar + " =  &" + stepVar + " - 1");

			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// A higher target goes through DoNext, while a lower one is set directly and loaded
		// backward. The same step does nothing. For example, from step 3, choosing 1 jumps to 1,
		// and choosing 5 runs DoNext, so the advance goes through the GlobalWizardNext code.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			String stepVar;
			String stepNumberVar;

			stepVar = (String)GetVariableNameFromId("WizardStep");
			stepNumberVar = (String)GetVariableNameFromId("StepNumber");

			sb.AppendLine("If &" + stepNumberVar + " > &" + stepVar);
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine("If &" + stepNumberVar + " < &" + stepVar);
			sb.AppendLine("&" + stepVar + " = &" + stepNumberVar);
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null when no step has a condition. When moving backward, every step after the
		// current one is first marked available again. Steps checked Always are then evaluated,
		// and the loop moves in the current direction until CheckConditionsInSteps reports the
		// current step available.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = new StringBuilder();
			WizardStepsNode wizardStepsNode;
			int index = 0;

			if (ShouldContainConditionalStep())
			{
				wizardStepsNode = GetChildByType<WizardStepsNode>();

				sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
				sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
				sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
				sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				index = 0;
				// index follows tree order from 1, matching the Steps item numbers. Each Always
				// step evaluates its condition and stores the result at its own item.
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						// The flag is reset to True before each evaluation, so the step's
						// IsStepAvailable subroutine only has to set it to False.
						sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
						DisableStepCode(sb, wizardStep, index.ToString());
					}
				}

				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
				sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
				sb.AppendLine("Else");
				// Going backward from step 1 with no available step, direction flips to forward.
				// For example, with steps 1 and 2 unavailable and step 3 available, backing off
				// from 2 reaches 1, flips, and then climbs to 3.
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
			else
			{
				return null;
			}
		}


		// Returns null when no step has a condition. It resets IsWizardStepAvailable to True, then
		// evaluates only the current step, and only when that step has a condition, storing the
		// result at its item in Steps.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = new StringBuilder();
			WizardStepsNode wizardStepsNode;
			int index = 0;

			if (ShouldContainConditionalStep())
			{
				wizardStepsNode = GetChildByType<WizardStepsNode>();
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");

				index = 0;
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (wizardStep.HasCondition)
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + index);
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

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}
		



		// Deserializes the WizardData string into WizardSDT. GlobalWizardNext calls it first, so
		// the SDT reflects what the step sent.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// Runs the given step's IsStepAvailable subroutine and writes IsWizardStepAvailable into
		// the Steps item. indexCode is either a literal such as "2" or the WizardStep variable
		// expression.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}

		// Emits a bare return only when the layout has a Cancel action. Otherwise it returns null,
		// matching the Cancel button being left out.
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("return");
				return sb.ToString();
			}
			else
			{
				return null;
			}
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


		// Finish runs the same DoNext as Next, and the IsFinish flag set by LoadStep decides in
		// GlobalWizardNext whether to complete.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return sb.ToString();
		}

		#region IMethodsGenerator

		// Only GlobalWizardNext takes a parameter, the WizardData variable. Every other method
		// gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}

		// The title textblock click and the collapsible image click share one generated body from
		// the card helper.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
		}




		// Always false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Maps the layout's &Steps and &StepNumber references in layout event code to this node's
		// variable names.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
            {
                {"&Steps", "&"+GetVariableNameFromId("Steps")},
                {"&StepNumber", "&"+GetVariableNameFromId("StepNumber")}
            };
		}

		// Maps the layout's 'GoToStep' call to this node's GoToStep subroutine name.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{

			return new Dictionary<string, string>
            {
                {GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep")}
            };
		}

		#endregion

		#region wizardLayout methods

		// Wraps the name in single quotes, for example GoToStep becomes 'GoToStep', the form user
		// subroutine names take in event code.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Each method parsed from the layout's event source becomes a visible dynamic method,
		// except 'GoToStep', which maps to this node's own subroutine. When the layout does not
		// resolve or its source is blank, the collection is empty.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();

			var layObj = GetLayoutObjectWebPanel();
			if (layObj != null)
			{
				var source = layObj.Parts.Get<EventsPart>().Source;
				XmlDocument layoutXmlDoc = new XmlDocument();
				layoutXmlDoc.LoadXml(GetWizardLayoutMainNode(layObj.WebForm.Document).OuterXml);
				// The control map is built from the layout's web form so that control names in
				// each event pattern are translated to this node's names.
				Dictionary<string, string> controlMap = GetControlMap(layObj.WebForm.Document);
				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (CodeFragment fragment in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						MethodCode mc = fragment as MethodCode;
						if (mc.Name != GetWizardLayoutEvent("GoToStep"))
						{
							dynamicMethods.Add(new MethodDefAttribute(mc.Name, mc.Type, MethodVisibilityType_Enum.Visible, CommonHelpers.GetFinalGenerationEventNamePattern(mc.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, mc.HasParentheses));
						}
					}
				}

			}
			return dynamicMethods;
		}


		// Finds the first method in the layout events whose name equals the method's InternalId
		// and returns its remapped source. GetLayoutObjectWebPanel must resolve here, because its
		// result is not checked.
		public override string GetMethod(MethodDefAttribute method)
		{
			var code = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source).FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId) as MethodCode;
			return GetMappedSourceFromLayout(code == null ? null : code.Source);
		}

		// Applies three regex passes in order: words bounded by non-word characters through the
		// control map, then &variables, then Do calls of quoted subroutine names through the
		// method map. Each match consumes its surrounding characters, so the next match starts
		// after them.
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument layoutXmlDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
			var controlMap = GetControlMap(layoutXmlDoc);
			var variableMap = GetVariableNameMap();
			var methodMap = GetMethodNameTransformationMap();

			return Regex.Replace(Regex.Replace(Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator), "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
		}

		// Repeatedly selects the first control whose name is not yet excluded, maps it to the new
		// name derived with InternalName, and excludes it, until none are left. SELDAZOWizardSteps
		// is then mapped to the steps UC control, overriding any earlier entry.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> unavailableNames = GetUsedControlNames();
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			bool found = true;
			while (found)
			{
				found = false;
				XmlNode controlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(unavailableNames));
				if (controlNode != null)
				{
					found = true;
					string legacyControlName = controlNode.Attributes["controlName"].Value;
					string actualControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(legacyControlName, this.InternalName);
					controlMap[legacyControlName] = actualControlName;
					unavailableNames.Add(legacyControlName);
				}
			}
			controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
			return controlMap;
		}
		#endregion

		// Collects the steps' web components in tree order, then the after-complete panel. Steps
		// with no reference are skipped. Objects that are not a WebPanel are added as null through
		// the as cast.
		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<WebPanel> objects = new BaseCollection<WebPanel>();
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (wizardStep.WebComponent != null)
					{
						objects.Add(wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
					}
				}
			}
			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
			{
				objects.Add(AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
			}

			return objects;
		}

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 21509;
		}
	}
}
