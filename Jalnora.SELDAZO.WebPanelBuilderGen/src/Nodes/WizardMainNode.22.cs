/*
 * Builds a wizard section for a form designer. It produces the section's web form XML from a
 * layout web panel, and it emits event and subroutine source text that drives moving between
 * steps. GetAbstractWebForm takes the layout's TableMainWizard table and renames its controls. It
 * then fills its placeholders (the steps user control, description, attributes, step component and
 * action buttons) with names derived from this node's InternalName. The generated subs work as one
 * state machine over shared variables (&WizardStep, &Steps, &IsFinish, &IsWizardStepAvailable):
 * LoadStepMethodToCall chooses between plain LoadStep and the conditional step controller, which
 * ends by calling LoadStep. Events written in the layout panel become dynamic methods, and their
 * source is remapped to this node's control, variable and sub names.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node type for Wizard editor
	/// </summary>
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Previous_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "StepComponent_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Finish_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.None, "StepNumber_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.None, "Steps_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.None, "Step_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.None, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.None, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.None, "Index_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.None, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.None, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.None, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.None, "IsValid_{InternalName}", true)]

	//Methods
	[MethodDef("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.None, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Previous({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.None, "'GoToStep({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Finish({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.None, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.None, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.None, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Cancel({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		/// <summary>
		/// Internal Caption
		/// </summary>
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		// IconImage, Collapsible and StartCollapsed are visible only while this is non-empty, and
		// the default SectionClass depends on whether it is empty.
		[NodePropertyDefinition, DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// When unset, GetDefaultValue takes the WizardIcon from the designer settings;
		// IsVisibleProperty also hides it unless the root generator is WebPanelGenerator.
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image)), Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition, DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		// Shown only for a WebPanelGenerator root with a non-empty Title and Collapsible set to
		// true.
		[NodePropertyDefinition, DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		// Has no backing property, so it cannot be set and reads true on every node.
		public bool ShowBorders
		{
			get
			{
				return true;
			}
		}

		// When empty, UpdateDescription removes the Description textblock from the generated form
		// instead of filling its caption.
		[NodePropertyDefinition, DefaultValue("")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		// InternalValidateData reports an error while this is unset; GetVariables types &WizardSDT
		// on it, and LoadStep passes that variable's JSON to each step component.
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// The layout web panel whose form and Events source act as the template; its default is
		// WizardMainLayoutObject from the designer settings. GetAbstractWebForm, HasCancelAction
		// and GetMappedSourceFromLayout read its EntityKey directly, so they expect it to be set.
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { this.SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Web panel loaded into the step component in the extra LoadStep case that follows the
		// last step, once the wizard is completed.
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { this.SetPropertyValue("AfterCompletePanel", value); }
		}

		// When true and AfterCompletePanel resolves to a web panel, InitializeStepsControl adds
		// one more entry to &Steps, so the steps control shows the completion panel as a step.
		[NodePropertyDefinition, DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { this.SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Used as the StepName of that extra step; its default is the Description of the
		// AfterCompletePanel web panel.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep"), BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { this.SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// The default comes from the settings classes for sections with or without a title, chosen
		// by whether Title is empty.
		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { this.SetPropertyValue("SectionClass", value); }
		}

		#region Controls

		/// <summary>
		/// Main attributes responsive table control
		/// </summary>
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		// Returns null when ResponsiveLayoutObject is unset or when LayoutObjectCache has no entry
		// for it; otherwise casts the cached layout to a web panel.
		public Genexus.Common.Objects.WebPanel GetLayoutObjectWebPanel()
		{
			LayoutObject layoutObject;
			if (ResponsiveLayoutObject == null)
				return null;

			layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
			if (layoutObject == null)
				return null;

			return (Genexus.Common.Objects.WebPanel)layoutObject.Layout;
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		/// <summary>
		/// Gets the Abstract WebForm
		/// </summary>
		/// <param name="webFormPart">Pass <c>null</c> if the WebForm is not created</param>
		/// <returns></returns>
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// The steps run in a set order: controls that are not placeholders are renamed first,
			// and each Update method then finds its placeholder by its layout name and renames or
			// replaces it. Only the TableMainWizard subtree goes out, wrapped by the card start
			// and end helpers.
			StringBuilder sb = new StringBuilder();
			Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			XmlDocument layoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model).WebFormContent;
			XmlNode mainNode = GetWizardLayoutMainNode(layoutDoc);
			// A layout without a TableMainWizard table cannot be generated; the message names the
			// layout object.
			if (mainNode == null)
				throw new WebPanelDesignerException(String.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Name));

			ReplaceControlNames(mainNode);

			UpdateUserControlSDT(mainNode);
			UpdateMainTable(mainNode);
			UpdateDescription(mainNode);
			UpdateAttributes(mainNode, webFormPart);
			UpdateWizardStepComponent(mainNode);
			UpdateWizardStandardActions(mainNode);
			// OuterXml is taken after every update, so it includes the renamed controls and
			// replaced placeholders.
			sb.Append(mainNode.OuterXml);
			Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();

		}

		private System.Xml.XmlNode GetWizardLayoutMainNode(System.Xml.XmlDocument wizardLayout)
		{
			// The XPath begins with //, so it searches from the document root and returns the
			// first matching table, or null when there is none.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// The // search covers every ucw element in the owner document, not only the subtree
		// passed in. Custom properties are held as an XML string in an attribute, so each one is
		// parsed, edited and written back. A value that is not well-formed XML makes LoadXml
		// throw.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			foreach(XmlNode controlNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				//read existing properties
				XmlAttribute attCustomProperties = controlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if(attCustomProperties == null)
				{
					continue;
				}
				// Only the SELDAZOWizardSteps control is rebound: its name becomes this node's
				// user control name, and its steps list, current step and selected step become
				// &Steps, &WizardStep and &StepNumber.
				string customProperties = attCustomProperties.Value;
				XmlDocument customPropertiesDoc = new XmlDocument();
				customPropertiesDoc.LoadXml(customProperties);

				//Other user controls are left unchanged
				if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
				{
					UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));
					UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
					UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
					UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}

				//Write back
				attCustomProperties.Value = customPropertiesDoc.OuterXml;
			}

		}

		// Finds the Property whose Name text is ControlName and compares its Value text exactly,
		// case included. Returns false if either element is missing.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode node = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (node != null)
			{
				if (node.ParentNode.SelectSingleNode("./Value") != null)
				{
					return node.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
				}
			}

			return false;
		}
		// A property that is absent leaves the document untouched, and a null value is written as
		// an empty string. A matched Property is expected to have a Value child.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode node = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

			if (node != null)
			{
				node.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? string.Empty;
			}
		}
		// Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
		// throws when one is missing; Cancel is optional and is rebound only when present.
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

		// Used by generators that have no layout XML at hand: it re-reads the layout from the
		// cache each time and checks its main table. Because the inner XPath starts with //, the
		// result depends on the whole layout document.
		private bool HasCancelAction()
		{
			XmlDocument layoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model).WebFormContent;
			XmlNode mainNode = GetWizardLayoutMainNode(layoutDoc);

			return HasCancelAction(mainNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Rebinds the first action with the given layout name to this node's control name and
		// click event. A missing action throws, with the action name in the message.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode node = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (node == null)
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty(node, "controlName", newControlName);
			Jalnora.SELDAZO.Common.Helpers.XmlHelpers.SetXmlProperty(node, "onClickEvent", newEvent);
		}

		// The placeholder textblock is replaced by a web component element named with this node's
		// step component control. LoadStep later sets that control's Object for each step.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string wizardStepComponentControlNameXPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
			ReplaceLayoutNode(wizardLayout, wizardStepComponentControlNameXPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}
		// Takes the markup from the child AttributesNode's own abstract form. With no such child
		// the content is empty, and ReplaceLayoutNode removes the placeholder.
		private void UpdateAttributes(XmlNode wizardLayout, Genexus.Common.Parts.WebFormPart webFormPart)
		{
			string attributesControlNameXPath = "//textblock[@controlName=\"Attributes\"]";
			string newContent;
			if (GetChildByType<Nodes.AttributesNode>() != null)
			{
				newContent = GetChildByType<Nodes.AttributesNode>().GetAbstractWebForm(webFormPart);
			}
			else
			{
				newContent = string.Empty;
			}
			ReplaceLayoutNode(wizardLayout, attributesControlNameXPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
		}
		// Empty content removes every match and does not complain if there is none. Non-empty
		// content needs at least one match, or it throws the given message. The new markup is
		// parsed in its own document and deep-imported, because a node from another XmlDocument
		// cannot be inserted directly.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			if (string.IsNullOrEmpty(newContent))
			{
				//Remove
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
			}
			else
			{
				if (wizardLayout.SelectNodes(xPath).Count == 0)
					throw new WebPanelDesignerException(errorMessage);

				//Replace
				XmlDocument newContentDoc = new XmlDocument();
				newContentDoc.LoadXml(newContent);
				WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), (XmlElement)wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true),
							wizardLayout);
			}
		}

		// Finds the table by the literal layout name TableMainWizard and renames it to the control
		// registered for the id held in TableMainWizadInLayoutName.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode mainTableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

			if (mainTableNode == null)
				throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));

			XmlHelpers.SetXmlProperty(mainTableNode, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The Description placeholder is required. With a Description value it is renamed and
		// given that caption; with an empty value it is removed from its parent. When it is
		// missing, the error reuses the button-not-found message with "Description".
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode node;
			node = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

			if (node != null)
			{
				if (!string.IsNullOrEmpty(Description))
				{
					XmlHelpers.SetXmlProperty(node, "controlName", GetControlNameFromId("Description"));
					XmlHelpers.SetXmlProperty(node, "caption", Description);
				}
				else
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}
		}
		// The placeholder names from GetUsedControlNames go to the helper together with
		// InternalName, so those controls keep their layout names for the Update methods in
		// GetAbstractWebForm.
		private void ReplaceControlNames(System.Xml.XmlNode wizardLayoutDoc) {

			List<string> usedControlNames = GetUsedControlNames();

			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, InternalName);
		}

		// Builds a new list on every call, because GetControlMap appends to the list it receives.
		private List<String> GetUsedControlNames() {

			return new List<String> { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" };
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Handles four properties and returns true for each; any other name throws. For
		// AfterCompletePanelTitle the model comes from the property bag rather than from
		// FormDesignerPart. The value is the panel's Description, or null when the reference is
		// unset or does not resolve to a web panel.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionClass":
					if (String.IsNullOrEmpty(this.Title))
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(((KBObjectPart)this.FormDesignerPart).Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					else
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(((KBObjectPart)this.FormDesignerPart).Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					return true;

				case "IconImage":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
					return true;

				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
					return true;

				case "AfterCompletePanelTitle":
					Jalnora.Genexus.Common.Objects.WebPanel wp = this.AfterCompletePanel?.GetKBObject(Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) as Genexus.Common.Objects.WebPanel;
					if (wp != null)
					{
						value = wp.Description;
					}
					else
					{
						value = null;
					}
					return true;
			}

			throw new WebPanelDesignerException(
				string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#endregion

		#region INodeIsVisibleProperty Members
		// Rules for each property: Collapsible and IconImage need a WebPanelGenerator root and a
		// non-empty Title, and StartCollapsed also needs Collapsible. AfterCompletePanelAsNewStep
		// needs a resolvable AfterCompletePanel, and AfterCompletePanelTitle also needs
		// AfterCompletePanelAsNewStep. For example, with Title "Order" and Collapsible false,
		// StartCollapsed is hidden. Unknown names throw.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SectionClass":
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanelGenerator;

				case "Collapsible":
				case "IconImage":
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanelGenerator)
					{
						return false;
					}
					return !string.IsNullOrEmpty(this.Title);

				case "StartCollapsed":
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanelGenerator)
					{
						return false;
					}
					if (string.IsNullOrEmpty(this.Title))
					{
						return false;
					}
					return Collapsible;

				case "AfterCompletePanelAsNewStep":
				case "AfterCompletePanelTitle":
					// True only when the reference is set and resolves to an object in the model;
					// the object's type is not checked here.
					bool isPanel = this.AfterCompletePanel != null ? this.AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) != null : false;
					if (propertyName == "AfterCompletePanelAsNewStep")
					{
						return isPanel;
					}
					else
					{
						if (isPanel)
						{
							return AfterCompletePanelAsNewStep;
						}
						else
						{
							return false;
						}
					}
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#region IPropertyGetter Members

		// Checks run in order and stop at the first error. The layout must be set and resolvable
		// (error). It should be flagged as a layout (warning), and only when it is, its LayoutType
		// should be Wizard (warning). The SDT must be set (error), and the root must have smooth
		// UX (error). Warnings are added to the output but leave the result true.
		protected override bool InternalValidateData(OutputMessages output)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference wizardLayoutReference = this.ResponsiveLayoutObject;

			if (wizardLayoutReference == null)
			{
				output.Add(new OutputError(
					Messages.WizardBasicLayout_NotFound,
					MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}

			Jalnora.Architecture.Common.Objects.KBObject baseLayoutObject = wizardLayoutReference.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model);
			if (baseLayoutObject == null)
			{
				output.Add(new OutputError(
					Messages.WizardBasicLayout_NotFound,
					MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}

			if (!((Jalnora.Common.Properties.PropertiesObject)baseLayoutObject).GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(
					String.Format(Messages.ObjectIsNotBasicLayout, baseLayoutObject.Name),
					MessageLevel.Warning,
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
			}
			else
			{
				if (((Jalnora.Common.Properties.PropertiesObject)baseLayoutObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
				{
					output.Add(new OutputError(String.Format(Messages.ObjectLayoutIsNotForWizard, baseLayoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
				}
			}

			if (this.SDT == null)
			{
				output.Add(new OutputError(
					Messages.WizardSDTNotSet,
					MessageLevel.Error,
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)));
				return false;
			}

			if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}
			return true;
		}
		#endregion

		#region ICommandSupport Members

		// A lazy sequence. Creating a step is always offered. Opening the panel or the SDT is
		// offered only when that property is set, and the three attribute-source commands only
		// while no AttributesNode child exists.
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

			if (GetChildByType<AttributesNode>() == null)
			{
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
			}
		}
		#endregion

		#region IMethodsGenerator Members

		// True when at least one WizardStepNode under the steps node has a condition, and false
		// when there is no steps node. It decides whether the three extra variables are declared
		// and which load routine LoadStepMethodToCall emits.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
			{
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			}
			return false;
		}

		// A lazy sequence with a new Variable per entry. &WizardSDT is typed on the SDT property,
		// &Steps on the SDT named SELDAZOWizardSteps, and &Step on its SELDAZOWizardStepsItem
		// level. IncreaseStep, IsWizardStepAvailable and AuxIndex are added only when some step is
		// conditional.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Jalnora.Genexus.Common.Variable var;
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsFinish");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = Jalnora.Genexus.Common.eDBType.SMALLINT;
			yield return new FormVariable(var, "WizardStep");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = Jalnora.Genexus.Common.eDBType.SMALLINT;
			yield return new FormVariable(var, "StepNumber");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
			yield return new FormVariable(var, "WizardData");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsValidWizard");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// The as-cast gives null when the reference resolves to something other than an SDT.
			Jalnora.Genexus.Common.Objects.SDT wizardSDT = this.SDT.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
			CommonHelpers.DefineVariableOnSDTOrBC(var, wizardSDT);
			yield return new FormVariable(var, "WizardSDT");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			Jalnora.Genexus.Common.Objects.SDT wizardSteps = Jalnora.Genexus.Common.Objects.SDT.Get(((KBObjectPart)this.FormDesignerPart).Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDTOrBC(var, wizardSteps);
			yield return new FormVariable(var, "Steps");

			var = new Jalnora.Genexus.Common.Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(var, wizardSteps, "SELDAZOWizardStepsItem");
			yield return new FormVariable(var, "Step");

			if (this.ShouldContainConditionalStep())
			{
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(var, "IncreaseStep");

				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(var, "IsWizardStepAvailable");

				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.SMALLINT;
				yield return new FormVariable(var, "AuxIndex");
			}
		}
		// Direction matters only for the conditional path: true searches forward for an available
		// step, false searches back. string.Format writes the bool as True or False, so the output
		// is "&<IncreaseStep name> = True" followed by a Do of the conditional controller, which
		// ends with Do LoadStep itself.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (this.ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
			{
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
			}
		}

		// The order is required: &WizardStep starts at 1 and the steps control is marked not
		// completed. &Steps is then built, because the conditional controller writes into its
		// items. The user SDT hook runs before the first load, which moves forward so that an
		// unavailable first step is skipped.
		public void AppendStartCode(StringBuilder sb)
		{
			Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this,
				(FormDesignerPart)this.FormDesignerPart);

			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");

			sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");

			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));

			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}


		// Adds one &Steps item per WizardStepNode, numbered from 1 in child order, each Available
		// and named by its delimited Title. With no steps node only the "= new()" line is emitted.
		// With 3 steps and AfterCompletePanelAsNewStep set on a resolvable web panel, the extra
		// item gets number 4.
		[BaseDesignerNodeMethodImplementerAttribute("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			int i;
			string varWizardSteps = "&" + GetVariableNameFromId("Steps");
			string wizardStep = GetVariableNameFromId("Step");
			WizardStepsNode stepsNode;

			sb.AppendLine(varWizardSteps + " = new()");

			i = 1;
			stepsNode = GetChildByType<WizardStepsNode>();
			if (stepsNode == null)
			{
				return sb.ToString();
			}

			foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine("&" + wizardStep + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStep, i));
				sb.AppendLine("&" + wizardStep + ".StepName = " + StringHelper.DelimitText(step.Title));
				sb.AppendLine("&" + wizardStep + ".Available = True");
				sb.AppendLine(varWizardSteps + ".Add(&" + wizardStep + ")");
				i++;
			}

			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Genexus.Common.Objects.WebPanel != null)
			{
				sb.AppendLine("&" + wizardStep + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", wizardStep, i));
				sb.AppendLine("&" + wizardStep + ".StepName = " + StringHelper.DelimitText(AfterCompletePanelTitle));
				sb.AppendLine("&" + wizardStep + ".Available = True");
				sb.AppendLine(varWizardSteps + ".Add(&" + wizardStep + ")");
			}

			return sb.ToString();
		}
		// Emits only comment lines as the initial body of the InitializeWizardSDT sub.
		[BaseDesignerNodeMethodImplementerAttribute("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// Resets the buttons first: Next and Previous visible, Finish hidden, &IsFinish False, and
		// Cancel visible when present. Then one case per step loads its web component with the SDT
		// JSON. With 3 steps: case 1 hides Previous, case 3 hides Next, shows Finish and sets
		// &IsFinish, and case 4 is the completion case. A single step gets both changes. The user
		// LoadStep hook runs last.
		[BaseDesignerNodeMethodImplementerAttribute("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb;
			string nextControlName;
			string previousControlName;
			string finishControl;
			string cancelControlName;
			string wizardDataCode;
			bool hasCancelAction;
			WizardStepsNode stepsNode;
			int stepIndex;
			int stepsCount;

			sb = new StringBuilder();
			nextControlName = GetControlNameFromId("Next");
			previousControlName = GetControlNameFromId("Previous");
			finishControl = GetControlNameFromId("Finish");

			hasCancelAction = HasCancelAction();
			cancelControlName = string.Empty;
			if (hasCancelAction)
			{
				cancelControlName = GetControlNameFromId("Cancel");
			}
			// The & prefix is added by the format strings that use this value.
			wizardDataCode = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(nextControlName + ".Visible = True");
			sb.AppendLine(previousControlName + ".Visible = True");
			sb.AppendLine(finishControl + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");

			if (hasCancelAction)
			{
				sb.AppendLine(cancelControlName + ".Visible = True");
			}

			sb.AppendLine("Do Case");

			stepsNode = GetChildByType<WizardStepsNode>();
			stepIndex = 1;
			stepsCount = stepsNode != null ? stepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (stepsNode != null)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepIndex));
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model).QualifiedName, wizardDataCode));
					if (stepIndex == 1)
					{
						sb.AppendLine(previousControlName + ".Visible = False");
					}
					if (stepIndex == stepsCount)
					{
						sb.AppendLine(nextControlName + ".Visible = False");
						sb.AppendLine(finishControl + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					stepIndex++;
				}

				//After complete
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepIndex));
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model).QualifiedName, wizardDataCode));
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

		[BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// The body of UserLoadStep that LoadStep calls at its end.
			return "// This method is executed after a new step is loaded";
		}

		// Handler for the global SELDAZO_WizardNext event, which receives &WizardData (see
		// GetMethodParameters). It first rebuilds &WizardSDT from the JSON and lets the root add
		// its own SDT load. If &IsFinish is set, it validates through the user hook and, when
		// still valid, jumps to count + 1. Otherwise it moves one step forward and calls the user
		// Next hook. For example, at step 3 of 3 &IsFinish is True, so &WizardStep becomes 4 and
		// LoadStep shows the completion case.
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStepVar;
			string isFinish;
			WizardStepsNode wizardStepsNode;

			wizardStepVar = GetVariableNameFromId("WizardStep");
			isFinish = GetVariableNameFromId("IsFinish");

			LoadSDTCode(sb);
			WebFormNode rootElement = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			rootElement.AppendWizardSDTLoad(sb);
			sb.AppendLine("If &" + isFinish);

			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			wizardStepsNode = this.GetChildByType<WizardStepsNode>();
			// With no steps node, &WizardStep is not reassigned before the load on finish.
			if (wizardStepsNode != null)
			{
				sb.AppendLine(string.Format("&{0} = {1}", wizardStepVar, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine("&" + wizardStepVar + "=  &" + wizardStepVar + " + 1");
			sb.AppendLine("&" + isFinish + " = False");
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");

			rootElement.AppendRelatedGridRefreshInWizard(sb);

			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Body of U_GlobalWizardNext, which runs after the forward move, not when the wizard
			// finishes.
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// GlobalWizardNext sets &IsValidWizard to True just before calling this sub, so completion
		// continues unless the user code sets it to False.
		[BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		// Next and Finish both run this. It only raises SELDAZO_WizardConfirm; the step change is
		// made in the code built by GenerateGlobalWizardNextEvent, which tells the two apart by
		// &IsFinish.
		[BaseDesignerNodeMethodImplementerAttribute("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		// The step is lowered only while above 1, so Previous on step 1 does nothing. The load
		// runs with increaseStep false, so a conditional wizard searches back for an available
		// step.
		[BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStepVar;

			wizardStepVar = "&" + GetVariableNameFromId("WizardStep");

			sb.AppendLine("If " + wizardStepVar + " > 1");
			sb.AppendLine(" " + wizardStepVar + " =  " + wizardStepVar + " - 1");
			LoadStepMethodToCall(sb, false);

			sb.AppendLine("EndIf");

			return sb.ToString();

		}

		// &StepNumber is bound to the steps control's SelectedStep. A forward selection does not
		// jump: it runs DoNext, which advances through the normal confirm path. A backward
		// selection jumps straight to the chosen step, and an equal one does nothing. For example,
		// at step 4, selecting 2 sets &WizardStep to 2, and selecting 5 runs DoNext.
		[BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string selectedStepVar;
			string wizardStepVar;

			wizardStepVar = "&" + GetVariableNameFromId("WizardStep");
			selectedStepVar = "&" + GetVariableNameFromId("StepNumber");

			sb.AppendLine("If " + selectedStepVar + " > " + wizardStepVar); // Forward

			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");

			sb.AppendLine("If " + selectedStepVar + " < " + wizardStepVar); // Backward
			sb.AppendLine(wizardStepVar + " = " + selectedStepVar);
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null when no step is conditional. Going back, the generated code first marks
		// every &Steps item after the current one Available again, counting positions with
		// AuxIndex from 1.
		[BaseDesignerNodeMethodImplementerAttribute("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb;
			int index;
			string wizardStepVar;
			string auxIndexVar;
			string increaseStepVar;
			string isWizardStepAvailableVar;

			if (!this.ShouldContainConditionalStep())
			{
				return null;
			}

			sb = new StringBuilder();
			wizardStepVar = "&" + GetVariableNameFromId("WizardStep");
			auxIndexVar = "&" + GetVariableNameFromId("AuxIndex");
			increaseStepVar = "&" + GetVariableNameFromId("IncreaseStep");
			isWizardStepAvailableVar = "&" + GetVariableNameFromId("IsWizardStepAvailable");

			sb.AppendLine("If not " + increaseStepVar);
			sb.AppendLine(auxIndexVar + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
			sb.AppendLine(auxIndexVar + " += 1");
			sb.AppendLine("If " + auxIndexVar + " > " + wizardStepVar);
			sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");

			index = 0;
			// GetChildByType cannot return null here, because ShouldContainConditionalStep found a
			// steps node. index counts every step, skipped ones included, so it matches the
			// 1-based positions InitializeStepsControl gave &Steps.
			foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				index++;
				// Only conditional steps whose CheckCondition is Always are re-evaluated here,
				// each with its literal position. The others are checked only when they become
				// current, in CheckConditionsInSteps.
				if (!wizardStep.HasCondition || wizardStep.CheckCondition != WizardStepNode.StepCheckConditionEnum.Always)
				{
					continue;
				}
				sb.AppendLine(isWizardStepAvailableVar + " = True");
				DisableStepCode(sb, wizardStep, index.ToString());
			}

			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			// The generated loop moves &WizardStep forward when IncreaseStep is true and back
			// otherwise, calling CheckConditionsInSteps again each time, until the current step is
			// available. Going back it stops lowering at 1, and if step 1 is unavailable the loop
			// turns forward instead.
			sb.AppendLine("Do While not " + isWizardStepAvailableVar);
			sb.AppendLine("If " + increaseStepVar);
			sb.AppendLine(wizardStepVar + " +=1");
			sb.AppendLine("Else");
			sb.AppendLine("If " + wizardStepVar + " > 1");
			sb.AppendLine(wizardStepVar + " -=1");
			sb.AppendLine("Else");
			sb.AppendLine(increaseStepVar + " = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			sb.AppendLine("EndDo");
			// LoadStep runs after the loop, so it loads the step the search settled on.
			sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

			return sb.ToString();
		}

		// Returns null when no step is conditional. The generated code starts with
		// &IsWizardStepAvailable True and has cases only for conditional steps, so other steps
		// stay available. For example, with 3 steps where only step 2 is conditional, there is one
		// case, &WizardStep = 2, which runs step 2's IsStepAvailable event and stores the result
		// in &Steps.Item(&WizardStep).
		[BaseDesignerNodeMethodImplementerAttribute("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb;
			int index;

			if (!ShouldContainConditionalStep())
			{
				return null;
			}

			sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");

			index = 0;
			foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				index++;
				if (!wizardStep.HasCondition)
				{
					continue;
				}

				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
				DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
			}
			sb.AppendLine("EndCase");
			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementerAttribute("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}

		// Reverses the ToJson that LoadStep passes to each step component, restoring &WizardSDT
		// from the JSON received in &WizardData.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// The step's IsStepAvailable event is expected to leave its answer in
		// &IsWizardStepAvailable, which is then copied to the &Steps item. indexCode is either a
		// literal position or the &WizardStep expression.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}
		// Emits a single return line only when the layout has a Cancel action; otherwise it
		// returns null.
		[BaseDesignerNodeMethodImplementerAttribute("Cancel")]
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

		// Previous only delegates to DoPrevious, where the lower bound of 1 is kept.
		[BaseDesignerNodeMethodImplementerAttribute("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));

			return sb.ToString();

		}

		// Next and Finish emit the same body, because GlobalWizardNext tells them apart by
		// &IsFinish.
		[BaseDesignerNodeMethodImplementerAttribute("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();

		}

		[BaseDesignerNodeMethodImplementerAttribute("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();

		}

		#endregion

		#region IDynamicMethodsGenerator Members

		// Only GlobalWizardNext takes a parameter, &WizardData; every other method gets null.
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}

			return null;
		}

		#endregion

		#region IDynamicMethodsGenerator Members

		// Returns false for every method.
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region ICleanupSupport Members

		// Maps the layout's &Steps and &StepNumber to this node's variable names, for the variable
		// pass in GetMappedSourceFromLayout.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string> { 
				{"&Steps", "&" + GetVariableNameFromId("Steps") },
				{"&StepNumber", "&" + GetVariableNameFromId("StepNumber") },
			};
		}

		// Redirects Do 'GoToStep' calls in layout code to this node's own GoToStep sub, which is
		// why GetDynamicMethods skips that sub.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string> { 
				{ GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") },
			};
		}

		// Wraps the name in single quotes, for example GoToStep becomes 'GoToStep', the form in
		// which parsed sub names are compared here.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}
		#endregion

		#region IDynamicMethodsGenerator Members


		// Each sub or event parsed from the layout panel's Events source, except 'GoToStep',
		// becomes a method definition with its parsed name, type and parentheses flag. Its final
		// name pattern is built from the layout's control map. With no layout panel, or with blank
		// source, the collection is empty.
		public ICollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> methods = new Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute>();
			Genexus.Common.Objects.WebPanel layoutWP = GetLayoutObjectWebPanel();
			if (layoutWP != null)
			{
				string source = (layoutWP.Parts.Get<Genexus.Common.Parts.EventsPart>()).Source;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(GetWizardLayoutMainNode(layoutWP.WebForm.Document).OuterXml);
				Dictionary<string, string> controlMap = GetControlMap(layoutWP.WebForm.Document);

				if (!String.IsNullOrEmpty(source.Trim()))
				{
					foreach (MethodCode method in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						if (method.Name != GetWizardLayoutEvent("GoToStep"))
						{
							methods.Add(new Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute(
								method.Name,
								method.Type,
								MethodVisibilityType_Enum.None,
								CommonHelpers.GetFinalGenerationEventNamePattern(method.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties),
								true,
								method.HasParentheses));
						}
					}
				}
			}
			return methods;
		}

		#endregion

		#region IMethodsMappers
		// Finds the first parsed method whose name equals the definition's InternalId and returns
		// its source after name mapping.
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode methodCode = CodeFragment
				.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<Genexus.Common.Parts.EventsPart>().Source)
				.FirstOrDefault(m => (m is MethodCode) && ((MethodCode)m).Name == method.InternalId) as MethodCode;

			return GetMappedSourceFromLayout(methodCode?.Source);

		}

		// Three regex passes run in order. The first hands each word enclosed by non-word
		// characters to an evaluator over the control map. The second does the same for &-prefixed
		// variable names. The third handles Do followed by whitespace and a name quoted with an
		// apostrophe or a double quote (\x27 or \x22), using the method map.
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument layoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.Model).WebFormContent;
			Dictionary<string, string> controlMap = GetControlMap(layoutDoc);
			Dictionary<string, string> variableMap = GetVariableNameMap();
			Dictionary<string, string> methodMap = GetMethodNameTransformationMap();

			string mappedSource = Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator);
			mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator);
			return Regex.Replace(mappedSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
		}
		#endregion
		#region Helpers
		// Each pass of the loop takes the first selected node whose controlName is not yet in the
		// list, maps it to the new name built from InternalName, and adds the original to the list
		// so later passes skip it. The loop ends on the first pass that finds none, so repeated
		// controlNames are mapped once. The selected nodes are expected to have a controlName
		// attribute.
		private Dictionary<String, String> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<String, String> controlMap = new Dictionary<String, String>();

			bool hasNewControlNameChange = true;

			while (hasNewControlNameChange)
			{
				hasNewControlNameChange = false;

				XmlNode changedControlNameXmlNode = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(n => usedControlNames.All(cn => cn != n.Attributes["controlName"].Value));

				if (changedControlNameXmlNode != null)
				{
					hasNewControlNameChange = true;
					var originalControlName = changedControlNameXmlNode.Attributes["controlName"].Value;
					var newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(originalControlName, InternalName);
					controlMap[originalControlName] = newControlName;

					usedControlNames.Add(originalControlName);
				}
			}

			// rebind form designer fixed control names here to Abstract Web Form Generator
			controlMap["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");

			return controlMap;
		}
		
		// Collects the web components of the steps that have one, then the AfterCompletePanel when
		// it resolves, in that order.
		public BaseCollection<Genexus.Common.Objects.WebPanel> GetWizardRelatedPanels()
		{
			BaseCollection<Genexus.Common.Objects.WebPanel> relatedPanels = new BaseCollection<Genexus.Common.Objects.WebPanel>();
			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			if (stepsNode != null)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
					{
						relatedPanels.Add(step.WebComponent.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Genexus.Common.Objects.WebPanel);
					}
				}
			}
			if (AfterCompletePanel !=null && AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) !=null)
			{
				relatedPanels.Add(AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Genexus.Common.Objects.WebPanel);
			}
			return relatedPanels;
		}

		#endregion

		#region HELP

		public override int GetHelpPageId()
		{
			return 21509;
		}

		#endregion
	}
}
