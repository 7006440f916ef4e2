/*
 * Designer node for a wizard in a web panel. It turns the wizard table of a layout web panel into
 * this node's form XML and emits the GeneXus event code that drives step navigation.
 * GetAbstractWebForm takes the TableMainWizard table from the cached layout, renames its controls
 * for this instance, binds the steps user control to generated variables, and swaps placeholder
 * text blocks for the attributes form and the step component. The generated subroutines share
 * &WizardStep, &IsFinish and &Steps: Start sets step 1, Next and Finish both run DoNext,
 * GlobalWizardNext advances or completes the wizard, and LoadStep picks the step component and
 * which buttons show. Conditional steps add a controller that skips unavailable steps, and event
 * code copied from the layout is rewritten to this node's names by three regex passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

using LanviRa.Utils.Constants;

using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs an id with a name pattern containing
	// {InternalName}, so two wizards on one panel get distinct control, variable and subroutine
	// names. The generator methods below look names up only through these ids with
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId, so renaming an id here
	// means changing every string that refers to it.
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "'GoToStep({InternalName})'", true)]
	[ControlDef("Previous", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "StepComponent_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("Cancel", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "Cancel_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "Description_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Friend, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "Next_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "'LoadStep({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Friend, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Private, MethodVisibilityType_Enum.Friend, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Public, MethodVisibilityType_Enum.Friend, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Friend, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Friend, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Friend, "WizardSDT_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Friend, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Friend, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Friend, "IncreaseStep_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Public, MethodVisibilityType_Enum.Friend, "'Finish({InternalName})'", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Friend, "Index_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Public, MethodVisibilityType_Enum.Friend, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Public, MethodVisibilityType_Enum.Friend, "'Previous({InternalName})'", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Friend, "Steps_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Friend, "IsValid_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Friend, "StepNumber_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Friend, "K2BWizardStepsUC_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Friend, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Friend, "WizardData_{InternalName}", true)]
	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator,ICardComponent
	{
		public override string InternalCaption
		{
			get
			{
				return "Wizard";
			}
		}

		#region properties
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


		[NodePropertyDefinition]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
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

		// A constant true rather than a stored property, so it has no NodePropertyDefinition and
		// can't be changed in the designer.
		public bool ShowBorders
		{
			get
			{
				return true;
			}
		}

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

		// Gives the structure of &WizardSDT in GetVariables; InternalValidateData reports an error
		// while it is unset, and GetCommands offers the open command only once it is set.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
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

		// The layout web panel whose wizard table builds the form and whose events become dynamic
		// methods; GetDefaultValue takes its default from the designer settings'
		// WizardMainLayoutObject.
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
				SetPropertyValue("ResponsiveLayoutObject", value);
			}
		}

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

		// When true and the after-complete panel resolves, InitializeStepsControl adds one extra
		// entry to the steps list, named by AfterCompletePanelTitle.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[DefaultValue(false)]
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

		// GetDefaultValue fills this with the after-complete panel's Description, or null when the
		// reference doesn't resolve to a web panel.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
		{
			get
			{
				// Read through BaseDesignerNode.GetClassType rather than GetPropertyValue;
				// GetDefaultValue supplies the default class, which differs with and without a
				// Title.
				return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)BaseDesignerNode.GetClassType(this, "SectionClass");
			}
			set
			{
				SetPropertyValue("SectionClass", value);
			}
		}
		#endregion

		#region controls
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		// Resolves ResponsiveLayoutObject through LayoutObjectCache and returns null when the
		// reference is unset or the cache has no entry, which GetDynamicMethods turns into an
		// empty method list.
		public WebPanel GetLayoutObjectWebPanel()
		{
			if (ResponsiveLayoutObject == null)
				return null;
			LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
			if (layoutObject == null)
				return null;
			return (WebPanel)layoutObject.Layout;
		}
		/// <summary>
		/// Generates the web form for the wizard main.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>
		/// The generated XML for the form.
		/// </returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder wizardMainForm = new StringBuilder();
			// The card start and end fragments wrap the wizard table, so the returned string holds
			// the helper's opening markup, the table, then the closing markup.
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(wizardMainForm, this);

			// Get the wizard layout
			XmlDocument wizardLayout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;

			// Extract the Main Node. 
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			// The layout must contain a table whose controlName is TableMainWizard; without it
			// generation stops with an error that names the layout object.
			if (wizardLayoutNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));

			// Update all the control properties in the wizard main node.
			ReplaceControlNames(wizardLayoutNode);
			// Runs after ReplaceControlNames. The updates that follow each find a placeholder by
			// its layout controlName, and those names are exactly the ones GetUsedControlNames
			// hands to ReplaceControlNames. Previous, Next, Finish and Description must be
			// present; Attributes and WizardStepComponent may be removed when there is nothing to
			// put there.
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			// OuterXml includes the table element itself, so the whole edited table goes into the
			// form.
			wizardMainForm.Append(wizardLayoutNode.OuterXml);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(wizardMainForm);
			return wizardMainForm.ToString();
		}

		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{

			// Returns the first matching table in the document, or null when there is none;
			// GetAbstractWebForm turns null into an error.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]"); ;
		}

		// Every ucw element with PATTERN_ELEMENT_CUSTOM_PROPERTIES carries an XML document as
		// attribute text, which is parsed, edited and written back. Only a control whose
		// ControlName property is K2BWizardSteps is rebound: ControlName gets the generated
		// control name, WizardSteps and CurrentStep get the &Steps and &WizardStep variables, and
		// SelectedStep gets the &StepNumber variable that GoToStep compares with &WizardStep.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// This function updates the properties of the wizard steps user control.

			foreach (XmlNode uc in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute customPropertiesAttribute = uc.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				// User controls without custom properties are left as they are.
				if (customPropertiesAttribute == null)
					continue;

				string originalCustomProperties = customPropertiesAttribute.Value;
				XmlDocument customProperties = new XmlDocument();
				// LoadXml throws an XmlException if the attribute text is not well-formed XML.
				customProperties.LoadXml(originalCustomProperties);

				if (this.UserControlHasControlName(customProperties, "K2BWizardSteps"))
				{
					this.UpdateUserControlProperty(customProperties, "ControlName", ((string)GetControlNameFromId("K2BWizardStepsUC")));
					this.UpdateUserControlProperty(customProperties, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
					this.UpdateUserControlProperty(customProperties, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
					//Update the SelectedStep property
					this.UpdateUserControlProperty(customProperties, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}

				// Written back for every user control that has the attribute, so the text is
				// re-serialized even when nothing in it matched.
				customPropertiesAttribute.Value = customProperties.OuterXml;
			}
		}

		/// <summary>
		/// Determines whether the user control has the specified control name.
		/// </summary>
		/// <param name="customProperties">The custom properties.</param>
		/// <param name="controlName">Name of the control.</param>
		/// <returns></returns>
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode propertyControlName = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			// Takes the first Property whose Name text is ControlName and compares the text of its
			// Value child; returns false when either node is missing, so such controls are never
			// rebound.
			return (propertyControlName?.ParentNode.SelectSingleNode("./Value") != null?propertyControlName.ParentNode.SelectSingleNode("./Value").InnerText == controlName:false);
		}

		/// <summary>
		/// Update the passed property in the passed xml document with the passed value
		/// </summary>
		/// <param name="customPropertiesDoc">
		/// Xml User Control
		/// </param>
		/// <param name="property">
		/// Property to modifiy
		/// </param>
		/// <param name="newValue">
		/// Value to change.
		/// </param>
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, String newValue)
		{
			// The property name is placed inside an XPath string literal; the callers pass fixed
			// names. A property that is not present is skipped without error, and a null value is
			// written as empty text.
			XmlNode steps = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (steps != null)
				steps.ParentNode.SelectSingleNode("./Value").InnerText = newValue != null ? newValue : "";
		}

		/// <summary>
		/// Updates the standard wizard buttons in the passed wizard main node with the user control names
		/// </summary>
		/// <param name="wizardLayout"></param>
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			//Update the Previous button
			UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)GetControlNameFromId("Previous"), (string)GetEventNameFromId("Previous"));
			//Update the Next button
			UpdateWizardActionInWebForm(wizardLayout, "Next", (string)GetControlNameFromId("Next"), (string)GetEventNameFromId("Next"));
			//Update the Finish button
			UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)GetControlNameFromId("Finish"), (string)GetEventNameFromId("Finish"));
			// Previous, Next and Finish are required, and UpdateWizardActionInWebForm throws when
			// one is absent. Cancel is optional and is rewritten only when present, matching the
			// HasCancelAction checks in LoadStep and in the Cancel generator.
			if (HasCancelAction(wizardLayout))
				//Update the Cancel button
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)GetControlNameFromId("Cancel"), (string)GetEventNameFromId("Cancel"));
		}

		/// <summary>
		/// Determines whether this instance has cancel action.
		/// </summary>
		private bool HasCancelAction()
		{
			// Used while generating code, when no layout node is at hand, so it fetches the
			// layout's WebFormContent from the cache again and checks its wizard table.
			XmlDocument layout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;

			XmlNode wizardLayout = GetWizardLayoutMainNode(layout);

			return HasCancelAction(wizardLayout);
		}

		/// <summary>
		/// Determines whether the wizard layout has a cancel action.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <returns></returns>
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// The leading // searches the whole owner document, so any action named Cancel in the
			// layout counts.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		/// <summary>
		/// Update a given wizard action in the webform
		/// </summary>
		/// <param name="wizardLayout">
		/// The wizard layout node
		/// </param>
		/// <param name="wizardAction">
		/// The action to update (Next, Previous, Finish or Cancel
		/// </param>
		/// <param name="newControlName">
		/// the new control name of the action
		/// </param>
		/// <param name="newEvent">
		/// the new generation event of the action
		/// </param>
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			// The action is found by the controlName the layout gives it, such as Next; a missing
			// action raises an error naming it.
			XmlNode action = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (action is null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			// Points the button at this node's generated control name and click event, so pressing
			// it runs this wizard's Previous, Next, Finish or Cancel event.
			action.SetXmlProperty("controlName", newControlName);
			action.SetXmlProperty("onClickEvent", newEvent);
		}

		/// <summary>
		/// Replaces the step component text block of the wizard layout node with the step web component.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout node</param>
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xPathExpression = "//textblock[@controlName=\"WizardStepComponent\"]";
			// The web component is named after the WizardStepComponent ControlDef, the same
			// control whose Object property LoadStep assigns for each step.
			string newContent = WebLayoutHelper.WebComponent((string)GetControlNameFromId("WizardStepComponent"), string.Empty);
			ReplaceLayoutNode(wizardLayout, xPathExpression, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		/// <summary>
		/// Replaces the attributes text block with the form of the attributes node
		/// </summary>
		/// <param name="wizardLayout">
		/// The Xml of the wizard main layout that will be updated
		/// </param>
		/// <param name="webFormPart">
		/// The Web Form part we are creating
		/// </param>
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPathExpression = "//textblock[@controlName=\"Attributes\"]";
			string newContent = String.Empty;
			// With no AttributesNode child, newContent stays empty and ReplaceLayoutNode removes
			// the Attributes placeholder instead of failing.
			if ((this.GetChildByType<AttributesNode>() != null))
			{
				newContent = this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			}
			ReplaceLayoutNode(wizardLayout, xPathExpression, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
		}

		
		/// <summary>
		/// Receives a layout node and the XPath expression to search in wizardLayout. If we found the node we replace it.
		/// </summary>
		/// <param name="wizardLayout"></param>
		/// <param name="xPath"></param>
		/// <param name="newContent"></param>
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			// Empty content means the placeholder is removed; the missing-node check below is not
			// reached in this case.
			if (string.IsNullOrEmpty(newContent))
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
				return;
			}
			// Non-empty content needs at least one match, otherwise the caller's error message is
			// raised.
			if (wizardLayout.SelectNodes(xPath).Count == 0)
				throw new WebPanelDesignerException(errorMessage);

			XmlDocument customAttributesDoc = new XmlDocument();
			// newContent must be one well-formed element; LoadXml throws otherwise.
			customAttributesDoc.LoadXml(newContent);
			// XmlDocument refuses to insert a node owned by another document, so the parsed
			// element is deep-imported into the layout's document before the replacement.
			XmlNode importedAttributes = wizardLayout.OwnerDocument.ImportNode(customAttributesDoc.DocumentElement, true);

			WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), importedAttributes, wizardLayout);
		}

		/// <summary>
		/// Replaces the table that has the controlName="TableMainWizard" with the name of the panel controler
		/// This way the panel will be loaded in this tablle
		/// </summary>
		/// <param name="wizardLayout">The XmlNode of the wizard layout main node</param>
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode wizardMainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (wizardMainTable is null)
				throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			// Renames the wizard table to the generated name of the control id held in
			// TableMainWizadInLayoutName.
			wizardMainTable.SetXmlProperty("controlName", (string)GetControlNameFromId(TableMainWizadInLayoutName));
		}

		/// <summary>
		/// Replace the controlname and caption of the description, or removes it when there is no description
		/// </summary>
		/// <param name="wizardLayout">
		/// The XmlNode of the wizard layout main node
		/// </param>
		private void UpdateDescription(XmlNode wizardLayout)
		{
			var descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionNode is null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			// With a Description the text block gets the generated control name and the text as
			// caption; with an empty Description the whole text block is removed from its parent.
			if (!string.IsNullOrEmpty(this.Description))
			{
				descriptionNode.SetXmlProperty("controlName", (string)GetControlNameFromId("Description"));
				descriptionNode.SetXmlProperty("caption", this.Description);
			}
			else
			{
				descriptionNode.ParentNode.RemoveChild(descriptionNode);
			}
		}

		/// <summary>
		/// Replace all the controls name generated by the tool, to ensure unique names between all the places where the panel is used
		/// </summary>
		/// <param name="wizardLayoutDoc">
		/// The Xml of the wizard main layout that will be updated
		/// </param>
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			// The placeholder names plus InternalName are passed to
			// WebFormHelper.ReplaceControlNames, which works on the layout node in place.
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		/// <summary>
		/// Returns a list with all the generation control names used in the component.
		/// </summary>
		/// <returns></returns>
		private List<String> GetUsedControlNames()
		{
			// Builds a new list on every call; GetControlMap appends to the list it receives, so
			// one shared list would carry names from one call into the next.
			return new List<string>(
			new string[]
			{ 
				TableMainWizadInLayoutName,
				"Description",
				"Attributes",
				"WizardStepComponent",
				"K2BWizardSteps",
				"Previous",
				"Next",
				"Finish",
				"Cancel"});
		}

		#region DefaultValue
		// Handles four property names and throws for any other, so a new default-value resolver on
		// another property needs a branch here. Each handled branch returns true, even when the
		// value is null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if ((propertyName == "ResponsiveLayoutObject"))
			{
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
				return true;
			}
			if ((propertyName == "AfterCompletePanelTitle"))
			{
				// The model comes from the property bag through ResolverHelper rather than from
				// FormDesignerPart.
				WebPanel afterCompletePanel = this.AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
				if (afterCompletePanel != null)
				{
					value = afterCompletePanel.Description;
					return true;
				}
				value = null;
				return true;
			}
			if ((propertyName == "SectionClass"))
			{
				// An empty Title picks AttributesSectionWithoutTitleDefaultClass, and any Title
				// picks AttributesSectionWithTitleDefaultClass.
				if (string.IsNullOrEmpty(Title))
				{
					value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					return true;
				}
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				return true;
			}
			if ((propertyName == "IconImage"))
			{
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Visible
		// isVisibleProperty is true only when AfterCompletePanel is set and resolves in the model.
		// For example, with the panel set and AfterCompletePanelAsNewStep false, AsNewStep is
		// shown but AfterCompletePanelTitle is hidden. Unknown property names throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isVisibleProperty = false;
			if ((AfterCompletePanel != null))
				isVisibleProperty = AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null;

			if ((propertyName == "AfterCompletePanelAsNewStep"))
			{
				return isVisibleProperty;
			}
			if ((propertyName == "AfterCompletePanelTitle"))
			{
				if (!isVisibleProperty)
					return false;
				return this.AfterCompletePanelAsNewStep;
			}
			if ((propertyName == "SectionClass"))
			{
				// The appearance properties are only shown when the root form uses the PELRETEC
				// generator. Icon and collapse options also need a Title.
				return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PELRETEC;
			}
			if ((propertyName == "IconImage"))
			{
				// IconImage and Collapsible show only for the PELRETEC generator with a non-empty
				// Title.
				if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.PELRETEC)
					return false;
				return !string.IsNullOrEmpty(Title);
			}
			if ((propertyName == "Collapsible"))
			{
				if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.PELRETEC)
					return false;
				return !string.IsNullOrEmpty(Title);
			}
			if ((propertyName == "StartCollapsed"))
			{
				// StartCollapsed also needs Collapsible; for example, generator PELRETEC, Title
				// "Data" and Collapsible false keep it hidden.
				if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.PELRETEC)
					return false;
				if (string.IsNullOrEmpty(Title))
					return false;
				return this.Collapsible;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Methods and events revision
		// Checks run in order and stop at the first error: a missing or unresolvable layout, an
		// unset SDT, and a root form without Smooth UX each add one error and return false. A
		// layout object that isn't flagged as a layout, or whose LanviRa_LayoutType isn't Wizard,
		// only adds a warning and checking goes on.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference responsiveLayoutObject = this.ResponsiveLayoutObject;
			if (responsiveLayoutObject == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			KBObject entityObject =
				responsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model);
			if (entityObject == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			// The IsLayout flag is read from the object's properties; a true flag leads to the
			// layout-type check, and a false flag leads to the not-a-layout warning.
			if (((PropertiesObject)entityObject).GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
			{
				if (((PropertiesObject)entityObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
				{
					output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, entityObject.Name), MessageLevel.Warning, new IPosition[]
					{
						new FormDesignerPosition(this),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
					}));
				}
			}
			else
			{
				output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, entityObject.Name), MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
				}));
			}
			if (this.SDT == null)
			{
				output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)
				}));
				return false;
			}
			// The root WebFormNode must use Smooth UX; this is reported without a position on the
			// node.
			if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}
			return true;
		}

		#region IWizard Members

		// Yielded lazily. Creating a step is always offered and the open commands only when their
		// references are set; the three add-attributes commands appear only when there is no
		// AttributesNode child, because yield break ends the sequence there.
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
			if (this.GetChildByType<AttributesNode>() != null)
			{
				yield break;
			}
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
		}

		/// <summary>
		/// Gets whether any of the wizard steps has a condition.
		/// </summary>
		public bool ShouldContainConditionalStep()
		{
			// False when there is no WizardStepsNode or none of its steps has a condition. This
			// one flag decides the extra variables, whether the conditional controller and
			// CheckConditionsInSteps return code or null, and how LoadStepMethodToCall loads a
			// step, so all of them agree.
			if (this.GetChildByType<WizardStepsNode>() != null)
			{
				return this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
			}
			return false;
		}

		#endregion
		#region  IVariablesGenerator Members

		// Variables are produced lazily, each from a new Variable. WizardData is long text that
		// carries the SDT as JSON: GlobalWizardNext reads it back into &WizardSDT through
		// LoadSDTCode.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			//IsFinish
			Variable step = new Variable(varsPart);
			step.Type = eDBType.Boolean;
			yield return new FormVariable(step, "IsFinish");

			//WizardStep
			step = new Variable(varsPart);
			step.Type = eDBType.NUMERIC;
			yield return new FormVariable(step, "WizardStep");

			//StepNumber
			step = new Variable(varsPart);
			step.Type = eDBType.NUMERIC;
			yield return new FormVariable(step, "StepNumber");

			//Wizard JSON
			step = new Variable(varsPart);
			step.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(step, "WizardData");

			//IsValidWizard
			step = new Variable(varsPart);
			step.Type = eDBType.Boolean;
			yield return new FormVariable(step, "IsValidWizard");

			//WizardSDT
			step = new Variable(varsPart);
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			// &WizardSDT takes the structure of the SDT chosen in the SDT property.
			CommonHelpers.DefineVariableOnSDTOrBC(step, sdt);
			yield return new FormVariable(step, "WizardSDT");

			//steps
			step = new Variable(varsPart);
			Jalnora.Genexus.Common.Objects.SDT K2BWizardStepType =
				Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			// &Steps is typed on the K2BWizardSteps SDT found by name, and &Step on its
			// K2BWizardStepsItem level, so each &Step built in InitializeStepsControl can be added
			// to &Steps.
			CommonHelpers.DefineVariableOnSDTOrBC(step, K2BWizardStepType);
			yield return new FormVariable(step, "Steps");

			//Step
			step = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(step, K2BWizardStepType, "K2BWizardStepsItem");
			yield return new FormVariable(step, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are used only by the conditional
			// controller and CheckConditionsInSteps, so they exist only when some step has a
			// condition.
			if (this.ShouldContainConditionalStep())
			{
				//IncreaseStep
				step = new Variable(varsPart);
				step.Type = eDBType.Boolean;
				yield return new FormVariable(step, "IncreaseStep");

				//IsWizardStepAvailable
				step = new Variable(varsPart);
				step.Type = eDBType.Boolean;
				yield return new FormVariable(step, "IsWizardStepAvailable");

				//AuxIndex
				step = new Variable(varsPart);
				step.Type = eDBType.NUMERIC;
				yield return new FormVariable(step, "AuxIndex");
			}
		}
		#endregion

		#region Command
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			// Without conditional steps, LoadStep is called directly.
			if (!ShouldContainConditionalStep())
			{
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
				return;
			}
			// Concatenating a C# bool gives True or False, so the emitted line reads
			// "&<IncreaseStep> = True" or "= False", and the controller uses it to choose the
			// skipping direction.
			sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = " + increaseStep);
			sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
		}

		// Order matters: &WizardStep is 1 and the steps control is reset before the &Steps list is
		// rebuilt, which the conditional controller writes into through Steps.Item(...).
		// InitializeWizardSDT runs before the first load so any data it sets reaches the first
		// step component. increaseStep is true, so an unavailable first step is skipped forward.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart as FormDesignerPart);

			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");

			sb.AppendLine((string)GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));

			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));

			LoadStepMethodToCall(sb, true);
		}

		// Rebuilds &Steps from scratch, numbered from 1 in child order with every step Available.
		// With three steps and an after-complete panel shown as a new step, the panel becomes item
		// 4, matching the completion Case 4 in LoadStep. Without a WizardStepsNode the list stays
		// empty and no after-complete entry is added.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder init = new StringBuilder();
			string steps = (string)GetVariableNameFromId("Steps");
			string step = (string)GetVariableNameFromId("Step");

			init.AppendLine("&" + steps + " = new()");

			int stepNumber = 1;
			WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();
			if (wizardSteps != null)
			{
				foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					init.AppendLine("&" + step + " = new()");
					init.AppendLine("&" + step + ".StepNumber = " + stepNumber);
					// DelimitText turns each title into a string literal for the generated code.
					init.AppendLine("&" + step + ".StepName = " + StringHelper.DelimitText(wizardStep.Title));
					init.AppendLine("&" + step + ".Available = True");
					init.AppendLine("&" + steps + ".Add(&" + step + ")");
					stepNumber++;
				}

				if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel != null)
				{
					init.AppendLine("&" + step + " = new()");
					init.AppendLine("&" + step + ".StepNumber = " + stepNumber);
					init.AppendLine("&" + step + ".StepName = " + StringHelper.DelimitText(this.AfterCompletePanelTitle));
					init.AppendLine("&" + step + ".Available = True");
					init.AppendLine("&" + steps + ".Add(&" + step + ")");
				}
			}

			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder init = new StringBuilder();
			// Only explanatory comments are emitted, leaving an empty subroutine for the user to
			// fill.
			init.AppendLine("// This method is executed before the first step is created.");
			init.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return init.ToString();
		}

		// Emits defaults first (Next and Previous visible, Finish hidden, &IsFinish False), then a
		// Do Case on &WizardStep that overrides them per step. With three steps, Case 1 hides
		// Previous; Case 3 hides Next, shows Finish and sets &IsFinish; Case 4 is completion. With
		// a single step, both overrides land in Case 1.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder init = new StringBuilder();

			string nextButton = (string)GetControlNameFromId("Next");
			string previousButton = (string)GetControlNameFromId("Previous");
			string finishButton = (string)GetControlNameFromId("Finish");
			bool existsCancelButton = this.HasCancelAction();
			string cancelButton = string.Empty;
			if (existsCancelButton)
			{
				cancelButton = (string)GetControlNameFromId("Cancel");
			}
			string wizardData = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			//Default visibility of the actions
			init.AppendLine(nextButton + ".Visible = True");
			init.AppendLine(previousButton + ".Visible = True");
			init.AppendLine(finishButton + ".Visible = False");
			init.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (existsCancelButton)
			{
				init.AppendLine(cancelButton + ".Visible = True");
			}
			init.AppendLine("Do Case");

			WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();

			int stepNumber = 1;
			// Counts the steps once, giving 0 when there is no WizardStepsNode, so the last-step
			// test below matches the final child.
			int cantSteps = wizardSteps?.GetChildrenByType<WizardStepNode>().Count() ?? 0;

			if (wizardSteps != null)
			{
				foreach (var wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					init.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + stepNumber);
					// Each step creates its web component with &<WizardSDT>.ToJson(), so the
					// component gets the current wizard data as JSON.
					init.AppendLine((string)GetControlNameFromId("WizardStepComponent") + ".Object = " + wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardData + ")");
					//The first step has no previous
					if (stepNumber == 1)
					{
						init.AppendLine(previousButton + ".Visible = False");
					}
					//The last step finishes the wizard
					if (stepNumber == cantSteps)
					{
						init.AppendLine(nextButton + ".Visible = False");
						init.AppendLine(finishButton + ".Visible = True");
						init.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}
					stepNumber++;
				}
				//Showing the panel after the wizard is completed
				init.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = " + stepNumber);
				if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					init.AppendLine((string)GetControlNameFromId("WizardStepComponent") + ".Object = " + this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName + ".Create(&" + wizardData + ")");
				}
				// if exists Cancel button
				if (existsCancelButton)
				{
					init.AppendLine(cancelButton + ".Visible = False");
				}
				init.AppendLine(nextButton + ".Visible = False");
				init.AppendLine(previousButton + ".Visible = False");
				init.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
				init.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				init.AppendLine("EndCase");
			}

			//The user defined subrutine is executed after the step is loaded
			init.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}
		#endregion
		

		// Handles the global wizard-next event, which receives &WizardData (see
		// GetMethodParameters). The data is restored into &WizardSDT and the root form appends its
		// own SDT load before the branch on &IsFinish. With three steps: on step 2 the step
		// becomes 3 and loads as last; on step 3, if &IsValidWizard stays True, the step becomes 4
		// and the completion case loads; if the user sets it False, step 3 stays and nothing
		// reloads.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder init = new StringBuilder();
			string wizardStep = (string)GetVariableNameFromId("WizardStep");
			string isFinished = (string)GetVariableNameFromId("IsFinish");
			LoadSDTCode(init);
			WebFormNode webForm = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			webForm.AppendWizardSDTLoad(init);
			init.AppendLine("If &" + isFinished);
			init.AppendLine("&" + (string) GetVariableNameFromId("IsValidWizard") + " = True");
			init.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			init.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();
			if (wizardSteps != null)
			{
				init.AppendLine("&" + wizardStep + " = " + (wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(init, true);
			init.AppendLine("EndIf");
			init.AppendLine("Else");
			// &IsFinish is reset before reloading; LoadStep sets it again only on the last step.
			init.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
			init.AppendLine("&" + isFinished + " = False");
			LoadStepMethodToCall(init, true);
			// The user's next hook runs only on this non-finishing path.
			init.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			init.AppendLine("EndIf");
			// Appended after the closing EndIf, so the grid refresh code runs on both branches.
			webForm.AppendRelatedGridRefreshInWizard(init);
			
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder init = new StringBuilder();
			init.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			init.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// &WizardStep is not changed here; only the global confirm event is raised. Next,
			// Finish and a forward GoToStep all come through this subroutine.
			return "GlobalEvents.K2B_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder init = new StringBuilder();
			// Does nothing on step 1. increaseStep is false, so with conditional steps the
			// controller skips backward; for example, from step 3 with step 2 unavailable it goes
			// 3, 2, then 1.
			init.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
			init.AppendLine(" &" + GetVariableNameFromId("WizardStep") + " =  &" + GetVariableNameFromId("WizardStep") + " - 1");
			LoadStepMethodToCall(init, false);
			init.AppendLine("EndIf");
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder init = new StringBuilder();
			// &StepNumber holds the step chosen in the steps control. A later step only runs
			// DoNext, and &StepNumber is not assigned to &WizardStep in that branch; an earlier
			// step is jumped to directly and loaded going backward; the current step does nothing.
			init.AppendLine("If &" + GetVariableNameFromId("StepNumber") + " > &" + GetVariableNameFromId("WizardStep"));
			init.AppendLine("Do " + GetEventNameFromId("DoNext"));
			init.AppendLine("Else");
			init.AppendLine("If &" + GetVariableNameFromId("StepNumber") + " < &" + GetVariableNameFromId("WizardStep"));
			init.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = &" + GetVariableNameFromId("StepNumber"));
			LoadStepMethodToCall(init, false);
			init.AppendLine("EndIf");
			init.AppendLine("EndIf");
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			// Returns null without conditional steps; otherwise the code below moves &WizardStep
			// to an available step and then loads it.
			if (this.ShouldContainConditionalStep())
			{
				StringBuilder init = new StringBuilder();
				// When going back, every item after the current step is marked Available again, so
				// steps skipped on the way forward can be checked afresh.
				init.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				//Begins 'if not &IncreaseStep'
				init.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
				init.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				//Begins 'For &Step in &Steps'
				init.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
				init.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
				//Begins 'If &AuxIndex > &WizardStep'
				init.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				init.AppendLine("EndIf");
				//Ends 'If &AuxIndex > &WizardStep'
				init.AppendLine("EndFor");
				//Ends 'For &Step in &Steps'
				init.AppendLine("EndIf");
				//Ends 'If not &IncreaseStep'

				int stepIndex = 0;
				// stepIndex is the 1-based position, emitted as a literal, so the second step
				// writes to &Steps.Item(2). Only steps whose CheckCondition is Always are checked
				// again here, whatever the current step is.
				foreach (var wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					stepIndex++;
					if (wizardStep.HasCondition)
					{
						if (wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
						{
							init.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
							this.DisableStepCode(init, wizardStep, stepIndex.ToString());
						}
					}
				}

				init.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				// Worked case: steps 1 to 3 with step 2 unavailable, moving forward to 2. The
				// check marks it unavailable, the loop adds one to get 3, step 3 has no Case so
				// &IsWizardStepAvailable stays True, and LoadStep shows step 3. Going backward,
				// decrementing stops at 1.
				init.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
				//Begins 'Do while not &IsWizardStepAvailable'
				init.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
				init.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
				init.AppendLine("Else");
				init.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
				init.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
				init.AppendLine("EndIf");
				init.AppendLine("EndIf");
				init.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				init.AppendLine("EndDo");
				//Ends 'Do while not &IsWizardStepAvailable'
				//Loads the appropiate step
				init.AppendLine("Do " + GetEventNameFromId("LoadStep"));
				return init.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Generates the code of the "CheckConditionsInSteps" sub
		/// </summary>
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			if (this.ShouldContainConditionalStep())
			{
				StringBuilder init = new StringBuilder();
				// Starts as True, so steps without a condition have no Case and always count as
				// available.
				init.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();
				init.AppendLine("Do Case");
				int i = 0;
				foreach (var wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					i++;
					//The step has a condition
					if (wizardStep.HasCondition)
					{
						init.AppendLine("Case &" + GetVariableNameFromId("WizardStep") + " = "+i);
						// For conditional step i, the Case for &WizardStep = i runs that step's
						// availability check and stores the result at &Steps.Item(&WizardStep).
						this.DisableStepCode(init, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
					}
				}
				init.AppendLine("EndCase");
				return init.ToString();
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

		
		public void LoadSDTCode(StringBuilder sb)
		{
			// Restores &WizardSDT from the JSON in &WizardData; GlobalWizardNext calls it first,
			// so later hooks see the data sent with the event.
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		/// <summary>
		/// Appends the lines that evaluate the condition of the step and set its availability.
		/// </summary>
		/// <param name="sb">
		/// The StringBuilder where the code will be added
		/// </param>
		/// <param name="wizardStep">
		/// Indicates the step that will be disabled
		/// </param>
		/// <param name="indexCode">
		/// Matrix index where is the step
		/// </param>
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			// Runs the step's own IsStepAvailable event, then copies &IsWizardStepAvailable into
			// the Available flag of the &Steps item at indexCode: a literal position in the
			// controller, or &WizardStep in CheckConditionsInSteps.
			sb.AppendLine("Do " + (string)wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}

		
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// A return body is produced only when the layout has a Cancel action, matching the
			// button rewrite in UpdateWizardStandardActions; otherwise null.
			if (this.HasCancelAction())
			{
				StringBuilder init = new StringBuilder();
				init.AppendLine("return");
				return init.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder init = new StringBuilder();
			init.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder init = new StringBuilder();
			// Next and Finish emit the same call; GlobalWizardNext tells them apart through
			// &IsFinish, which LoadStep sets True only on the last step.
			init.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return init.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder init = new StringBuilder();
			init.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return init.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Only GlobalWizardNext takes a parameter: &WizardData, the JSON read by LoadSDTCode.
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData"); ;
			}
			else
			{
				return null;
			}
		}

		// Always false, for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public Dictionary<string, string> GetVariableNameMap()
		{
			// Layout event code refers to &Steps and &StepNumber; the second pass in
			// GetMappedSourceFromLayout maps them to this node's variables.
			return new Dictionary<string, string> { 
			{"&Steps"			,"&"+base.GetVariableNameFromId("Steps")},
			{"&StepNumber","&"+base.GetVariableNameFromId("StepNumber")}
			};
		}
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			// Keyed by the quoted name 'GoToStep' as it appears after Do in layout source, mapped
			// to this node's GoToStep event.
			return new Dictionary<string, string>
			{
			{GetWizardLayoutEvent("GoToStep"),base.GetEventNameFromId("GoToStep")}
			};
		}

		public string GetWizardLayoutEvent(string internalName)
		{
			// Wraps the name in apostrophes, so GoToStep becomes 'GoToStep', the form a subroutine
			// name takes in layout events.
			return "'" + internalName + "'";
		}

		// Each method parsed from the layout's events becomes a Friend method, except 'GoToStep',
		// which this class declares itself and maps through GetMethodNameTransformationMap. Its
		// generation name comes from CommonHelpers.GetFinalGenerationEventNamePattern, given the
		// method name and the layout's control map. Whitespace-only source or a missing layout
		// gives an empty collection.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> values = new BaseCollection<MethodDefAttribute>();
			Jalnora.Genexus.Common.Objects.WebPanel layoutObj = GetLayoutObjectWebPanel();
			if (layoutObj != null)
			{
				String webPanelSource = layoutObj.Parts.Get<EventsPart>().Source;

				XmlDocument layoutXMLDoc = new XmlDocument();
				layoutXMLDoc.LoadXml(GetWizardLayoutMainNode(layoutObj.WebForm.Document).OuterXml);

				Dictionary<String, String> changedControlNames = GetControlMap(layoutObj.WebForm.Document);
				if (!string.IsNullOrEmpty(webPanelSource.Trim()))
				{
					{
						// Parsed event lines can be other kinds of fragment; only MethodCode
						// entries define methods.
						var rc = from c in CodeFragment.GetParsedEventLines(webPanelSource) where c as MethodCode != null select c;
						foreach (MethodCode methodCode in rc)
						{
							if (methodCode.Name != this.GetWizardLayoutEvent("GoToStep"))
								values.Add(new MethodDefAttribute(methodCode.Name,
								methodCode.Type,
								MethodVisibilityType_Enum.Friend,
								CommonHelpers.GetFinalGenerationEventNamePattern(methodCode.Name, changedControlNames, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties),
								true, methodCode.HasParentheses));
						}
					}
				}
			}
			return values;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			Jalnora.Genexus.Common.Objects.WebPanel layoutObj = GetLayoutObjectWebPanel();
			BaseCollection<CodeFragment> eventLines = CodeFragment.GetParsedEventLines(layoutObj.Parts.Get<EventsPart>().Source);
			// Finds the first parsed method whose Name equals method.InternalId, which
			// GetDynamicMethods set from the layout method name, and returns its source with names
			// mapped.
			var eventCode = eventLines.FirstOrDefault(m => m is MethodCode && (m as MethodCode).Name == method.InternalId ) as MethodCode;
			return GetMappedSourceFromLayout(eventCode?.Source);
		}

		/// <summary>
		/// Maps the control, variable and method names of the layout source to the generated ones
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		internal string GetMappedSourceFromLayout(string source)
		{
			WebFormNode webForm = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			// The control map is built from the layout grid document of this node's
			// ResponsiveLayoutObject.
			XmlDocument layoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
			Dictionary<string, string> controlMap = GetControlMap(layoutDoc);
			Dictionary<string, string> variableMap = GetVariableNameMap();
			Dictionary<string, string> methodMap = GetMethodNameTransformationMap();

			// Three passes rewrite layout source so it matches this node's generated names:
			// control names first, then "&" variables, then quoted subroutine names after "Do".
			// The control pattern matches whole words, including names at the very start or end
			// of the source.
			string mappedSource = Regex.Replace(source, "(?<!\\w)(\\w+)(?!\\w)", new ControlMatchEvaluator(controlMap).Evaluator);
			// The variable pattern also takes one trailing non-word character: in "&Steps.Count"
			// the match is "&Steps." and group 1 is "&Steps".
			mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator);
			// \x27 and \x22 are the apostrophe and double quote. The greedy .+ runs to the last
			// quote on the line, since . doesn't match a newline, so "Do 'GoToStep'" gives the
			// group 'GoToStep', the key in the method map.
			return Regex.Replace(mappedSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
		}

		/// <summary>
		/// Computes the internal name control map of all uned controls
		/// </summary>
		/// <param name="wizardLayoutDoc"></param>
		/// <returns></returns>
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			// Each round takes the first node matched by the helper's XPath whose controlName is
			// not yet in the list, maps it to the name from GetLayoutDefiledControlNewControlName,
			// and adds the old name so the next round skips it. The loop ends when a round finds
			// nothing, so n controls take n + 1 queries.
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			bool found = true;
			while (found)
			{
				found = false; // don't call ourself again unless we find a match
				XmlNode n = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(node => usedControlNames.All(cn => cn != node.Attributes["controlName"].Value));
				if (n != null)
				{
					found = true;
					string controlName = n.Attributes["controlName"].Value;
					string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(controlName, InternalName);
					controlMap[controlName] = newControlName;

					usedControlNames.Add(controlName);
				}
			}
			// K2BWizardSteps always maps to this node's steps user control, replacing any entry
			// the loop made for it.
			controlMap["K2BWizardSteps"] = GetControlNameFromId("K2BWizardStepsUC");
			return controlMap;
		}

		public BaseCollection<WebPanel> GetWizardRelatedPanels()
		{
			// Lists the step components in child order, then the after-complete panel when it
			// resolves; steps with no WebComponent are skipped.
			BaseCollection<WebPanel> relatedPanels = new BaseCollection<WebPanel>();
			WizardStepsNode wizardSteps = this.GetChildByType<WizardStepsNode>();
			if (wizardSteps != null)
			{
				foreach (var wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					if (wizardStep.WebComponent != null)
					{
						relatedPanels.Add(wizardStep.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
					}
				}
			}

			if ((this.AfterCompletePanel != null) && (this.AfterCompletePanel.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model)) != null)
			relatedPanels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);

			return relatedPanels;

		}

		public override int GetHelpPageId()
		{
			return 21509;
		}
		#endregion
	}
}
