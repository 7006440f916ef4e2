/*
 * Turns a wizard layout web panel into an abstract web form fragment for the panel being built,
 * and writes the event code that drives step navigation. GetAbstractWebForm reads the layout XML
 * through LayoutObjectCache and finds the TableMainWizard table. It renames that table's controls
 * using this node's InternalName and rewires the step-indicator user control, the
 * Previous/Next/Finish/Cancel actions, the description, the attributes and the step component
 * placeholder. The methods marked with BaseDesignerNodeMethodImplementer each return the body of
 * one generated subroutine, and all of them share the WizardStep, IsFinish, Steps and IncreaseStep
 * variables declared by GetVariables. LoadStepMethodToCall chooses between the conditional-step
 * controller and a direct LoadStep call, while GetDynamicMethods and GetMappedSourceFromLayout
 * copy the layout's own event code with control, variable and routine names rewritten through
 * maps.
 */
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
using Artech.Genexus.Common.Parts.SDT;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ResourcesIcons = LanviRa.Resources.Icons;
using ResourcesMessages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// A Wizard designer node
	/// </summary>
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(ResourcesIcons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PrivateUserMethod, "'U_AfterComplete({InternalName})'", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Publish, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PrivateUserMethod, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PrivateUserMethod, "'U_WizardNext'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.WebControlEvent, MethodVisibilityType_Enum.Publish, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("DoNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Publish, "'DoNext({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PrivateUserMethod, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Publish, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Publish, "'DoPrevious({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Publish, "'LoadStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Publish, "'LoadConditionalStepController({InternalName})'", true)]
	[ControlDef("Next", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "Next_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveContainerTable, ControlVisibilityType_Enum.Publish, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.Publish, "IsValid_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.ResponsiveContainerTable, ControlVisibilityType_Enum.Publish, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "Cancel_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Publish, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Publish, "Steps_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Publish, "Step_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Publish, "Index_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Publish, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Publish, "WizardStep_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.WebControlEvent, MethodVisibilityType_Enum.Publish, "'Finish({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.WebControlEvent, MethodVisibilityType_Enum.Publish, "'Previous({InternalName})'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Publish, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Publish, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Publish, "WizardSDT_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "Previous_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "StepComponent_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.WebControlEvent, MethodVisibilityType_Enum.Publish, "'Next({InternalName})'", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.WebAction, ControlVisibilityType_Enum.Publish, "K2BWizardStepsUC_{InternalName}", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PrivateUserMethod, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.WebControlEvent, MethodVisibilityType_Enum.Publish, "'Cancel({InternalName})'", true)]
	public class WizardMainNode
		: BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Properties

		/// <summary>
		/// Gets the caption.
		/// </summary>
		/// <value></value>
		public override string InternalCaption
		{
			get
			{
				// Fixed caption; the node has no setter for it.
				return "Wizard";
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				// An empty Title changes the SectionClass default in GetDefaultValue. It also
				// hides Collapsible, IconImage and StartCollapsed in IsVisibleProperty.
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		/// <summary>
		/// Gets or sets the icon image.
		/// </summary>
		/// <value>The icon image.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[System.ComponentModel.Description("Icon")]
		public KBObjectReference IconImage
		{
			get
			{
				// When unset, the default comes from the designer settings' WizardIcon in
				// GetDefaultValue. The property is shown only for the SmoothWebPanel generator
				// with a non-empty Title.
				return GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				SetPropertyValue("IconImage", value);
			}
		}

		/// <summary>
		/// Gets or sets the is collapsible.
		/// </summary>
		/// <value>The is collapsible.</value>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		public bool Collapsible
		{
			get
			{
				// IsVisibleProperty shows this only for the SmoothWebPanel generator with a
				// non-empty Title; StartCollapsed is shown only when this is also true.
				return GetPropertyValue<bool>("Collapsible");
			}
			set
			{
				SetPropertyValue("Collapsible", value);
			}
		}

		/// <summary>
		/// Gets or sets the starts collapsed.
		/// </summary>
		/// <value>The starts collapsed.</value>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolverAttribute("Title:Collapsible")]
		public bool StartCollapsed
		{
			get
			{
				// Visible only when the SmoothWebPanel generator is used, Title is non-empty and
				// Collapsible is true.
				return GetPropertyValue<bool>("StartCollapsed");
			}
			set
			{
				SetPropertyValue("StartCollapsed", value);
			}
		}

		/// <summary>
		/// Set the value to show borders in UI representation
		/// </summary>
		/// <value></value>
		public bool ShowBorders
		{
			get
			{
				// Read-only and constant: the node is always drawn with borders.
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get
			{
				// When empty, UpdateDescription deletes the Description textblock from the
				// generated form instead of renaming it.
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Gets or sets the SDT.
		/// </summary>
		/// <value>The SDT.</value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get
			{
				// Required: InternalValidateData reports an error when unset, and GetVariables
				// resolves it to type the WizardSDT variable.
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		/// <summary>
		/// Gets or sets the responsive layout object.
		/// </summary>
		/// <value>The responsive layout object.</value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get
			{
				// Source of both the layout XML and the layout's event code. When unset,
				// GetDefaultValue takes WizardMainLayoutObject from the designer settings.
				return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
			}
			set
			{
				SetPropertyValue("ResponsiveLayoutObject", value);
			}
		}

		/// <summary>
		/// Gets or sets the after complete panel.
		/// </summary>
		/// <value>The after complete panel.</value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get
			{
				// When this resolves to an object, LoadStep creates it in the completion case and
				// GetWizardRelatedPanels includes it. GetCommands also offers a command to open
				// it.
				return GetPropertyValue<KBObjectReference>("AfterCompletePanel");
			}
			set
			{
				SetPropertyValue("AfterCompletePanel", value);
			}
		}

		/// <summary>
		/// Gets or sets the after complete panel as new step.
		/// </summary>
		/// <value>The after complete panel as new step.</value>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolverAttribute("AfterCompletePanel")]
		public bool AfterCompletePanelAsNewStep
		{
			get
			{
				// When true and the panel resolves, GenerateInitializeStepsControlSub adds one
				// more entry to the Steps collection so the completion panel shows as a numbered
				// step.
				return GetPropertyValue<bool>("AfterCompletePanelAsNewStep");
			}
			set
			{
				SetPropertyValue("AfterCompletePanelAsNewStep", value);
			}
		}

		/// <summary>
		/// Gets or sets the after complete panel title.
		/// </summary>
		/// <value>The after complete panel title.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolverAttribute("AfterCompletePanelAsNewStep")]
		public string AfterCompletePanelTitle
		{
			get
			{
				// Defaults to the after-complete panel's Description. It is written as the
				// StepName of the extra step.
				return GetPropertyValue<string>("AfterCompletePanelTitle");
			}
			set
			{
				SetPropertyValue("AfterCompletePanelTitle", value);
			}
		}

		/// <summary>
		/// Gets or sets the section class.
		/// </summary>
		/// <value>The section class.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Title")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get
			{
				// Read through GetClassType rather than GetPropertyValue. When it is not set,
				// GetDefaultValue picks the with-title or without-title settings class depending
				// on Title.
				return GetClassType(this, "SectionClass");
			}
			set
			{
				SetPropertyValue("SectionClass", value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Control name for 'ResponsiveTable_ContainerNode'
		/// </summary>
		public string ControlResponsiveTable_ContainerNode()
		{
			// Resolves the published control id ResponsiveTable_ContainerNode to this node's
			// concrete control name.
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Return the object for the layout is the WebPanel
		/// </summary>
		/// <returns></returns>
		public WebPanel GetLayoutObjectWebPanel()
		{
			LayoutObject layoutObject;

			// Returns null when no layout reference is set. It also returns null when the cache
			// has no layout object for the reference's key.
			if (ResponsiveLayoutObject != null)
			{
				layoutObject = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey
						, FormDesignerPart.Model);
			}
			else
			{
				return null;
			}

			if (layoutObject == null) return null;

			// The cast assumes the cached layout object holds a WebPanel; any other type throws
			// InvalidCastException.
			return (WebPanel)layoutObject.Layout;

		}

		/// <summary>
		/// Return the WebForm abstract
		/// </summary>
		/// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Builds the form fragment. The steps below must run in this order because each one
			// looks up nodes by their layout names.
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			// ResponsiveLayoutObject must be set and must resolve in the cache.
			// InternalValidateData reports an error when the reference is missing or does not
			// resolve.
			XmlDocument layout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey
						, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(layout);

			if (wizardLayoutMainNode == null)
			{
				// The layout resolves, but it has no TableMainWizard table, so it cannot serve as
				// a wizard layout.
				throw new WebPanelDesignerException(String.Format(ResourcesMessages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
			}

			// Controls are renamed first. The names that the following steps search for, such as
			// Description, Previous or Cancel, are passed as used names so their nodes stay
			// findable until the step that renames them.
			ReplaceControlNames(wizardLayoutMainNode);
			UpdateUserControlSDT(wizardLayoutMainNode);
			// Renames the main table only after all earlier lookups by TableMainWizard are done.
			UpdateMainTable(wizardLayoutMainNode);
			UpdateDescription(wizardLayoutMainNode);
			// When the node has no AttributesNode child, the Attributes placeholder is removed
			// instead of replaced.
			UpdateAttributes(wizardLayoutMainNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutMainNode);
			UpdateWizardStandardActions(wizardLayoutMainNode);

			// Only the table element is emitted, wrapped between the start and end markup written
			// by CardComponentGeneratorHelper.
			sb.Append(wizardLayoutMainNode.OuterXml);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		/// <summary>
		/// Gets the wizard layout main node.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <returns></returns>
		XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			// The XPath starts at the document root, so it returns the first matching table
			// anywhere in the layout, or null.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		/// <summary>
		/// Updates the user control SDT.
		/// </summary>
		/// <param name="wizardLayoutNode">The wizard layout node.</param>
		void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// The custom properties of each ucw element are stored as an XML string in an
			// attribute. The string is parsed, edited and serialized back.
			foreach (XmlNode ucNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute customPropertiesAttribute = ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				// User controls without custom properties are left untouched.
				if (customPropertiesAttribute == null)
				{
					continue;
				}

				string oldCustomProperties = customPropertiesAttribute.Value;

				XmlDocument customPropertiesDoc = new XmlDocument();
				// LoadXml throws XmlException when the attribute text is not well-formed XML.
				customPropertiesDoc.LoadXml(oldCustomProperties);

				// Only the steps indicator control is rebound. Its ControlName, step list, current
				// step and selected step are pointed at this node's control and variables, with a
				// leading & marking variable references.
				if (UserControlHasControlName(customPropertiesDoc, "K2BWizardSteps"))
				{
					UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId("K2BWizardStepsUC"));
					UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + GetVariableNameFromId("Steps"));
					UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));
					// The user control writes the step the user picks into StepNumber, which is
					// why GenerateGoToStepSub compares StepNumber against WizardStep.
					UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}

				// Every parsed ucw is written back, including those that were not rebound, so
				// their attribute text is re-serialized by XmlDocument.
				customPropertiesAttribute.Value = customPropertiesDoc.OuterXml;
			}
		}

		/// <summary>
		/// Userses the control has control name.
		/// </summary>
		/// <param name="customProperties">The custom properties.</param>
		/// <param name="controlName">Name of the control.</param>
		/// <returns></returns>
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			// True only when a Property has Name ControlName and a Value child whose text equals
			// controlName exactly. The comparison uses case-sensitive ordinal string equality, and
			// only the first such Property is checked.
			XmlNode controlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			return (controlNameNode != null && controlNameNode.ParentNode.SelectSingleNode("./Value") != null && controlNameNode.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName));
		}


		/// <summary>
		/// Updates the user control property.
		/// </summary>
		/// <param name="customPropertiesDoc">The custom properties doc.</param>
		/// <param name="property">The property.</param>
		/// <param name="newValue">The new value.</param>
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			// The property name is placed inside a single-quoted XPath literal, so it must not
			// contain an apostrophe.
			XmlNode nameNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

			if (nameNode != null)
			{
				// A null newValue is written as an empty string. The value goes into the first
				// Value child of the matching Property.
				nameNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue != null ? newValue : "";
			}			
		}

		/// <summary>
		/// Updates the standard actions.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <exception cref="WebPanelDesignerException"></exception>
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			// Previous, Next and Finish are mandatory: UpdateWizardActionInWebForm throws when any
			// of them is missing.
			UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlNameFromId("Previous"), GetEventNameFromId("Previous"));
			UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlNameFromId("Next"), GetEventNameFromId("Next"));
			UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlNameFromId("Finish"), GetEventNameFromId("Finish"));

			// Cancel is optional and is rewired only when the layout contains it.
			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlNameFromId("Cancel"), GetEventNameFromId("Cancel"));
            }
		}

		/// <summary>
		/// Determines whether the wizard layout has a cancel action.
		/// </summary>
		/// <returns></returns>
		private bool HasCancelAction()
		{
			// Re-reads the layout from the cache so that code generators outside
			// GetAbstractWebForm, such as GenerateLoadStepSub and GenerateCancelEvent, can ask the
			// same question. This needs ResponsiveLayoutObject to resolve.
			XmlDocument layout = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey
						, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutMainNode = GetWizardLayoutMainNode(layout);

			return HasCancelAction(wizardLayoutMainNode);
		}

		/// <summary>
		/// Determines whether [has cancel action] [the specified wizard layout].
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <returns></returns>
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// Looks for an action whose controlName is exactly Cancel. The XPath starts at the
			// document root.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		/// <summary>
		/// Updates the wizard action in web form.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout node.</param>
		/// <param name="wizardAction">The wizard action (Finish , Cancel, Previous, Next).</param>
		/// <param name="newControlName">New name of the control.</param>
		/// <param name="newEvent">The new event.</param>
		/// <exception cref="WebPanelDesignerException"></exception>
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			// Selects the first action with the given layout name. Its controlName and
			// onClickEvent attributes are then set to this node's control and event, so the button
			// fires this node's Previous, Next, Finish or Cancel event.
			var wizardActionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			if (wizardActionNode == null)
			{
				// A missing mandatory action makes generation stop with a message that names the
				// action.
				throw new WebPanelDesignerException(String.Format(ResourcesMessages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}

			XmlHelpers.SetXmlProperty(wizardActionNode, "controlName", newControlName);
			XmlHelpers.SetXmlProperty(wizardActionNode, "onClickEvent", newEvent);
		}

		/// <summary>
		/// Updates the wizard step component.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// Replaces the WizardStepComponent textblock with web component markup that carries
			// this node's component control name. LoadStep later sets that control's Object to
			// each step's panel.
			string xPath, newContent = "";

			{
				xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
				newContent = WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty);
			}

			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(ResourcesMessages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		/// <summary>
		/// Updates the attributes.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <param name="webFormPart">The web form part.</param>
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			// Content is empty unless the node has an AttributesNode child; in that case the
			// child's own abstract web form is used.
			string xPath, newContent = "";

			xPath = "//textblock[@controlName=\"Attributes\"]";
			newContent = string.Empty;

			if (GetChildByType<AttributesNode>() != null)
			{
				newContent = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			}

			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(ResourcesMessages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		/// <summary>
		/// Replaces the layout node.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <param name="xPath">The x path.</param>
		/// <param name="newContent">Content of the new.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <exception cref="WebPanelDesignerException">errorMessage</exception>
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath,
			string newContent, string errorMessage)
		{
			XmlDocument newContentDoc;
			// Empty content means remove. Matching nodes are deleted and no error is raised when
			// the placeholder is absent.
			if (string.IsNullOrEmpty(newContent))
			{
				WebFormNode.RemoveNode(System.Xml.XPath.XPathExpression.Compile(xPath), wizardLayout);
				return;
			}

			// The missing-placeholder error is raised only when there is content to insert.
			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}

			newContentDoc = new XmlDocument();
			newContentDoc.LoadXml(newContent);
			// The parsed content belongs to a separate XmlDocument. It has to be imported into the
			// layout's document before it can be inserted, because XmlNode insertion rejects nodes
			// owned by another document.
			XmlNode result = wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true);

			var xpathExpression = System.Xml.XPath.XPathExpression.Compile(xPath);
			WebFormNode.ReplaceNode(xpathExpression, result, wizardLayout);
		}

		/// <summary>
		/// Updates the main table node.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <exception cref="WebPanelDesignerException"></exception>
		void UpdateMainTable(XmlNode wizardLayout)
		{
			// Looks up the main table by its layout name, which is still unchanged because
			// ReplaceControlNames excludes it.
			var mainTableElement = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

			if (mainTableElement == null)
			{
				throw new WebPanelDesignerException(String.Format(ResourcesMessages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}

			XmlHelpers.SetXmlProperty(mainTableElement, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		/// <summary>
		/// Updates the description node.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <exception cref="WebPanelDesignerException"></exception>
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode descriptionElement = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionElement == null)
			{
				// The layout must keep a Description textblock even when Description is empty,
				// because the check runs before the removal.
				throw new WebPanelDesignerException(String.Format(ResourcesMessages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}

			// With no description text, the textblock is removed from its parent so no empty
			// caption is rendered.
			if (String.IsNullOrEmpty(Description))
			{
				descriptionElement.ParentNode.RemoveChild(descriptionElement);
				return;
			}

			XmlHelpers.SetXmlProperty(descriptionElement, "controlName", GetControlNameFromId("Description"));
			XmlHelpers.SetXmlProperty(descriptionElement, "caption", Description);
		}

		/// <summary>
		/// Replaces the control names.
		/// </summary>
		/// <param name="wizardLayoutDoc">The wizard layout node.</param>
		void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			// Names in the used list are left alone. The rest are renamed with InternalName, so
			// two wizards on one panel do not clash.
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		/// <summary>
		/// Gets the used control names.
		/// </summary>
		/// <returns></returns>
		private List<string> GetUsedControlNames()
		{
			// Returns a fresh list on every call because GetControlMap adds to it while scanning.
			return new List<string>(new string[] {
						TableMainWizadInLayoutName,
						"Description",
						"Attributes",
						"WizardStepComponent",
						"K2BWizardSteps",
						"Previous",
						"Next",
						"Finish",
						"Cancel"
					});
		}

		#endregion

		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Resolves defaults for four properties: ResponsiveLayoutObject,
			// AfterCompletePanelTitle, IconImage and SectionClass. Every handled case returns
			// true, and any other property name throws.
			if (propertyName == "ResponsiveLayoutObject")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
				return true;
			}

			if (propertyName == "AfterCompletePanelTitle")
			{
				// Resolves the panel through the model taken from the property bag. A reference
				// that does not resolve to a WebPanel gives a null title, but the method still
				// returns true.
				Jalnora.Genexus.Common.Objects.WebPanel webPanel
				  = AfterCompletePanel == null ? null : AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties))
					  as Jalnora.Genexus.Common.Objects.WebPanel;

				if (webPanel != null)
				{
					value = webPanel.Description;
					return true;
				}

				value = null;
				return true;
			}

			if (propertyName == "IconImage")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
				return true;
			}


			if (propertyName == "SectionClass")
			{
				// Example: an empty Title gives the AttributesSectionWithoutTitleDefaultClass
				// setting. A Title such as Order gives AttributesSectionWithTitleDefaultClass.
				if (String.IsNullOrEmpty(Title))
				{
					value = new ClassType(FormDesignerPart.Model, ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					return true;
				}
				else
				{
					value = new ClassType(FormDesignerPart.Model, ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					return true;
				}
			}


			// Reached only for property names that no case above handles.
			throw new WebPanelDesignerException(String.Format(ResourcesMessages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Determines whether [is visible property] [the specified property name].
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <returns>
		///   <c>true</c> if [is visible property] [the specified property name]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The after-complete options count as available only when the reference is set and
			// resolves to an object in the model.
			bool afterCompletePanelAsNewStepOriginalValue = AfterCompletePanel != null
					&& AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
			switch (propertyName)
			{
				case "AfterCompletePanelAsNewStep":
					return afterCompletePanelAsNewStepOriginalValue;
				case "AfterCompletePanelTitle":
					// The title is offered only when the panel resolves and it is also shown as
					// its own step.
					return afterCompletePanelAsNewStepOriginalValue && AfterCompletePanelAsNewStep;
				case "SectionClass":
					// SectionClass is shown only when the root web form uses the SmoothWebPanel
					// generator.
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothWebPanel;
				case "Collapsible":
				case "IconImage":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothWebPanel
						&& !String.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothWebPanel
						&& !String.IsNullOrEmpty(Title)
						&& Collapsible;
				default:
					// Any property without a case is treated as a missing resolver and throws.
					throw new WebPanelDesignerException(String.Format(ResourcesMessages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Builds the errors.
		/// </summary>
		/// <param name="output">The output.</param>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Validation order matters. A missing or unresolved layout is an error and returns at
			// once, so the SDT is not checked in that case.
			KBObjectReference layoutReference = ResponsiveLayoutObject;
			if (layoutReference == null)
			{
				output.Add(new OutputError(ResourcesMessages.WizardBasicLayout_NotFound, MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}
			else
			{
				KBObject layoutObject = layoutReference.GetKBObject(FormDesignerPart.Model);
				if (layoutObject == null)
				{
					output.Add(new OutputError(ResourcesMessages.WizardBasicLayout_NotFound, MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
				else
				{
					// A layout object that is not flagged as a layout, or whose layout type is not
					// Wizard, produces only warnings. Validation then continues with the SDT
					// check.
					if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
					{
						output.Add(new OutputError(string.Format(ResourcesMessages.ObjectIsNotBasicLayout, layoutObject.Name),
						MessageLevel.Warning,
						 new FormDesignerPosition(this),
						 new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", ResourcesMessages.MoreInformation)));
					}
					else if (layoutObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
					{
						output.Add(new OutputError(string.Format(ResourcesMessages.ObjectLayoutIsNotForWizard, layoutObject.Name),
						MessageLevel.Warning,
						 new FormDesignerPosition(this),
						 new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", ResourcesMessages.MoreInformation)));

					}
				}
			}

			KBObjectReference sdtReference = SDT;
			// A missing SDT is an error, because GetVariables needs it to type WizardSDT.
			if (sdtReference == null)
			{
				output.Add(new OutputError(ResourcesMessages.WizardSDTNotSet, MessageLevel.Error,
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/docs/servlet/wiki?21514", ResourcesMessages.MoreInformation)));
				return false;
			}

			WebFormNode webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
			// Wizards are supported only when the root web form has Smooth UX. Without it
			// validation fails even when the layout and SDT are valid.
			if (!webFormNode.HasSmoothUX()) // Check SmoothUX
			{
				output.Add(new OutputError(ResourcesMessages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}

			return true;
		}

		#region IGetCommands members

		/// <summary>
		/// Get commands.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The create-step command is always offered. The open commands appear only when their
			// reference is set.
			yield return new CommandCreateWizardStep();

			if (AfterCompletePanel != null)
			{
				yield return new CommandOpenAfterCompletePanel();
			}
			if (SDT != null)
			{
				yield return new CommandOpenWizardSDT();
			}

			// The three add-attributes commands are offered only while the node has no
			// AttributesNode child, so at most one attributes block is added.
			if (GetChildByType<AttributesNode>() != null)
			{
				yield break;
			}

			yield return new CommandAddAttributesFromTransaction();

			yield return new CommandAddAttributesFromDataProvider();

			yield return new CommandAddAttributesFromSDT();
		}

		#endregion

		#region IVariablesGenerator

      /// <summary>
      /// Determines whether The wizard containes conditional steps.
      /// </summary>
      /// <returns>
      ///   <c>true</c> if The wizard containes conditional steps.; otherwise, <c>false</c>.
      /// </returns>
      public bool ShouldContainConditionalStep()
      {
         // True when at least one WizardStepNode under the steps node has a condition. It is false
         // when there is no steps node or there are no steps.
         if (GetChildByType<WizardStepsNode>() != null)
         {
            return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
         }

         return false;
      }

      /// <summary>
		/// Gets the variables.
		/// </summary>
		/// <param name="varPart">Var part</param>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The variables are yielded in a fixed order. The last three exist only for
			// conditional wizards, matching the generators that return null when no step has a
			// condition.
			Variable variable = new Variable(varPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IsFinish");

			variable = new Variable(varPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "WizardStep");

			variable = new Variable(varPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "StepNumber");

			variable = new Variable(varPart);
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "WizardData");

			variable = new Variable(varPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IsValidWizard");

			variable = new Variable(varPart);
			// SDT must be set here; validation guarantees this before generation.
			SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
			yield return new FormVariable(variable, "WizardSDT");

			variable = new Variable(varPart);
			// The Steps collection is typed on the SDT named K2BWizardSteps, and Step is typed on
			// its K2BWizardStepsItem level, so Step can be added to Steps.
			SDT wizardStepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDTOrBC(variable, wizardStepsSDT);
			yield return new FormVariable(variable, "Steps");

			variable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, wizardStepsSDT, "K2BWizardStepsItem");
			yield return new FormVariable(variable, "Step");

			// Wizards without conditional steps never declare IncreaseStep, IsWizardStepAvailable
			// or AuxIndex.
			if (!ShouldContainConditionalStep())
			{
				yield break;
			}

			variable = new Variable(varPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IncreaseStep");

			variable = new Variable(varPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IsWizardStepAvailable");

			variable = new Variable(varPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "AuxIndex");
		}

		#endregion

		#region IMethodsGenerator

		#region Parameters

		/// <summary>
		/// Gets the method parameters map.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Only GlobalWizardNext receives a parameter: &WizardData, the JSON text that
			// LoadSDTCode decodes into WizardSDT. Every other method gets null.
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}
			return null;
		}

		/// <summary>
		/// Defines if parameters should be kept from prebuilt methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Parameters written in prebuilt methods are never kept.
			return false;
		}

		#endregion

		#region Variables and Methods

		/// <summary>
		/// Returns a Dictionary with all variables Name mapping
		/// (OldVariableName = NewVariableName)
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> GetVariableNameMap()
		{
			// Maps the variable names used in the layout's event code to this node's variables.
			// GetMappedSourceFromLayout uses the map when it copies layout code.
			return new Dictionary<string, string>() { 

						{ "&Steps", "&" + GetVariableNameFromId("Steps")                  },
						{ "&StepNumber", "&" + GetVariableNameFromId("StepNumber")}
					};
		}

		/// <summary>
		/// Returns a Dictionary with all method names transformations.
		/// (OldMethodName = NewMethodName)
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			// Calls to the layout's 'GoToStep' routine are redirected to this node's GoToStep
			// event, which GenerateGoToStepSub implements.
			return new Dictionary<string, string>() { 
						{ GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") } 
					};
		}

		/// <summary>
		/// Gets the name of the wizard layout event.
		/// </summary>
		/// <param name="internalName">Name of the internal.</param>
		/// <returns></returns>
		public string GetWizardLayoutEvent(string internalName)
		{
			// Wraps the name in single quotes, the form user events take in event source. Example:
			// GoToStep becomes 'GoToStep'.
			return "'" + internalName + "'";
		}

		#endregion

		#region Code Analysis

		/// <summary>
		/// Dynamic methods to analyze preffixed code.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Builds one published method definition for each event in the layout's event source.
			// The result is empty when the layout does not resolve or its source is blank.
			ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();

			WebPanel layoutObject = GetLayoutObjectWebPanel();

			if (layoutObject != null)
			{
				var source = layoutObject.Parts.Get<EventsPart>().Source;
				XmlDocument wizardLayoutDoc = new XmlDocument();
				wizardLayoutDoc.LoadXml(GetWizardLayoutMainNode(layoutObject.WebForm.Document).OuterXml);
				Dictionary<string, string> controlMap = GetControlMap(layoutObject.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (var fragment in Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						MethodCode eventCode = (MethodCode)fragment;
						// 'GoToStep' is left out because this node supplies its own implementation
						// and renames calls to it through GetMethodNameTransformationMap.
						if (eventCode.Name != GetWizardLayoutEvent("GoToStep"))
						{
							// The generation name pattern is derived from the event name and the
							// control map, so layout events tied to layout controls follow the
							// renamed controls.
							result.Add(new Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute(
										eventCode.Name, eventCode.Type, MethodVisibilityType_Enum.Publish,
										CommonHelpers.GetFinalGenerationEventNamePattern(eventCode.Name, controlMap,
																								new Dictionary<string, string>(),
																								new Dictionary<string, string>(),
																								webControlProperties),
										true, eventCode.HasParentheses));
						}
					}
				}

			}

			return result;
		}

		/// <summary>
		/// Gets the method handling
		/// </summary>
		/// <param name="method">Method Definition</param>
		public override string GetMethod(MethodDefAttribute method)
		{
			// Finds the layout method whose parsed name equals the requested InternalId and
			// returns its source with names mapped. When no method matches, null is passed on.
			WebPanel layoutObject = GetLayoutObjectWebPanel();

			BaseCollection<CodeFragment> codeFragments = CodeFragment.GetParsedEventLines(layoutObject.Parts.Get<EventsPart>().Source);

			var source = codeFragments.FirstOrDefault(m => m is MethodCode
					&& ((m as MethodCode).Name == method.InternalId)) as MethodCode;

			return GetMappedSourceFromLayout(source == null ? null : source.Source);
		}

		/// <summary>
		/// Gets the mapped source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns></returns>
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument wizardLayoutDoc = null;
			Dictionary<string, string> controlMap = null, variableMap = null, routineMap = null;

			// Control names are mapped from this node's ResponsiveLayoutObject.
			wizardLayoutDoc = (XmlDocument)LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey
					, Model).WebFormContent;
			// The three maps come from the layout's controls, GetVariableNameMap and
			// GetMethodNameTransformationMap.
			controlMap = GetControlMap(wizardLayoutDoc);
			variableMap = GetVariableNameMap();
			// Three regex passes follow, each evaluated by a ControlMatchEvaluator over one map.
			// The first takes words between non-word characters against controlMap, the second
			// takes & variable references against variableMap, and the third takes the quoted name
			// after Do against routineMap. For example, Do 'GoToStep' is matched with group
			// 'GoToStep'.
			routineMap = GetMethodNameTransformationMap();


			// Change Control Names
			return Regex.Replace(Regex.Replace(Regex.Replace(source, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlMap).Evaluator))
				// Members Name
				, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator))
				// Routine Name
				, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(routineMap).Evaluator));
		}

		/// <summary>
		/// Gets the map of old names to new Keys
		/// </summary>
		/// <param name="wizardLayoutDoc">The web form node.</param>
		/// <returns></returns>
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			// Control Name
			List<string> usedControlNames = GetUsedControlNames();

			// Repeats until no unmapped control is left. Each pass maps one control name and then
			// adds it to the used list, so the next query skips it. With three renamable controls
			// the query runs four times.
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			bool foundChanged = true;

			while (foundChanged)
			{
				foundChanged = false;

				var node = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(usedControlNames))
					.Cast<XmlNode>().FirstOrDefault(n => usedControlNames.All(cn => n.Attributes["controlName"].Value != cn));

				if (node != null)
				{
					foundChanged = true;

					string oldControlName = node.Attributes["controlName"].Value;
					// The new name comes from WebFormHelper using this node's InternalName, the
					// same basis ReplaceControlNames used for the form.
					string newControlName = WebFormHelper.GetLayoutDefiledControlNewControlName(oldControlName, base.InternalName);
					controlMap[oldControlName] = newControlName;

					usedControlNames.Add(oldControlName);
				}
			}

			// K2BWizardSteps starts in the used list, so the loop never maps it. This explicit
			// entry sends code that refers to it to this node's steps user control.
			controlMap["K2BWizardSteps"] = base.GetControlNameFromId("K2BWizardStepsUC");
			return controlMap;
		}



		#endregion


		#endregion


		#region Wizard methos

		/// <summary>
		/// Get all the wizards related panels.
		/// </summary>
		/// <returns></returns>
		public BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> GetWizardRelatedPanels()
		{
			// Collects the web panels of each step that has a WebComponent, in child order, and
			// then adds the after-complete panel when it resolves.
			BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> webPanels = new BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel>();

			WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();

			if (wizardSteps != null)
			{
				foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
					{
						webPanels.Add(step.WebComponent.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel);
					}
				}
			}

			if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
			{
				webPanels.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel);
			}

			return webPanels;
		}
		#endregion


		#region Code generation methods

		/// <summary>
		/// Appends the call that loads the current step.
		/// </summary>
		/// <param name="sb">StringBuilder</param>
		/// <param name="increaseStep">Whether the step moves forward.</param>
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			// Conditional wizards set IncreaseStep to the direction and go through the controller,
			// which skips unavailable steps before loading. The C# bool is formatted as True or
			// False. Plain wizards call LoadStep directly.
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
			{
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
			}
		}

		/// <summary>
		/// Initial code for the field on the Web Form.
		/// </summary>
		/// <param name="sb">StringBuilder</param>
		public void AppendStartCode(StringBuilder sb)
		{
			// Start-up order: WizardStep is set to 1 and the indicator is marked not completed.
			// The Steps list is built, the user's SDT initialization runs, and then the first step
			// loads moving forward, so unavailable leading steps are skipped forward.
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);

			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		/// <summary>
		/// Generate the InitializeStepsControl method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepsVariable = GetVariableNameFromId("Steps");
			string stepVariable = GetVariableNameFromId("Step");

			// The collection is reset first, so a wizard without a steps node still gets an empty
			// list.
			sb.AppendLine("&" + stepsVariable + " = new()");

			int i = 1;
			WizardStepsNode wizardSteps = GetChildByType<WizardStepsNode>();

			if (wizardSteps == null)
			{
				return sb.ToString();
			}

			// Each step becomes one item numbered from 1 in child order, with its title as a
			// delimited string literal. Every item starts as Available; availability changes later
			// only through the conditional-step code.
			foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine("&" + stepVariable + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, i));
				sb.AppendLine("&" + stepVariable + ".StepName = " + StringHelper.DelimitText(step.Title));
				sb.AppendLine("&" + stepVariable + ".Available = True");
				sb.AppendLine("&" + stepsVariable + ".Add(&" + stepVariable + ")");
				i++;
			}

			// Example: three steps plus a resolving after-complete panel shown as a new step give
			// items numbered 1, 2, 3 and 4, with item 4 named by AfterCompletePanelTitle.
			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null
				&& AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel != null)
			{
				sb.AppendLine("&" + stepVariable + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, i));
				sb.AppendLine("&" + stepVariable + ".StepName = " + StringHelper.DelimitText(AfterCompletePanelTitle));
				sb.AppendLine("&" + stepVariable + ".Available = True");
				sb.AppendLine("&" + stepsVariable + ".Add(&" + stepVariable + ")");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Generate the InitializeWizardSDT method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			// The generated body holds only guidance comments for user code.
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");

			return sb.ToString();
		}

		/// <summary>
		/// Generate the LoadStep method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string nextControlName = GetControlNameFromId("Next");
			string previousControlName = GetControlNameFromId("Previous");
			string finishControlName = GetControlNameFromId("Finish");
			string jsonWizardSdt;
			WizardStepsNode wizardSteps;
			string cancelControlName;
			bool hasCancelAction;
			int index, stepCount;

			// Cancel lines are written only when the layout has a Cancel action, because the
			// control does not exist otherwise.
			hasCancelAction = HasCancelAction();
			cancelControlName = string.Empty;
			if (hasCancelAction)
			{
				cancelControlName = GetControlNameFromId("Cancel");
			}
			// Every step panel is created with the current WizardSDT serialized to JSON, which
			// passes the collected data into the step.
			jsonWizardSdt = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			// Default button state for a middle step. The first and last cases below override it.
			sb.AppendLine(nextControlName + ".Visible = True");
			sb.AppendLine(previousControlName + ".Visible = True");
			sb.AppendLine(finishControlName + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancelAction)
			{
				sb.AppendLine(cancelControlName + ".Visible = True");
			}

			wizardSteps = this.GetChildByType<WizardStepsNode>();
			index = 1;

			if (wizardSteps != null)
			{
				sb.AppendLine("Do Case");
				// Example with three steps: case 1 hides Previous, and case 3 hides Next, shows
				// Finish and sets IsFinish. With a single step both overrides apply to the same
				// case.
				stepCount = wizardSteps.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
					// Each step must have a WebComponent that resolves in the model.
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(FormDesignerPart.Model).QualifiedName, jsonWizardSdt));

					if (index == 1)
					{
						sb.AppendLine(previousControlName + ".Visible = False");
					}

					if (index == stepCount)
					{
						sb.AppendLine(nextControlName + ".Visible = False");
						sb.AppendLine(finishControlName + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}

					++index;
				}

				// The completion case is numbered step count plus one. It is always emitted, even
				// without an after-complete panel, and GenerateGlobalWizardNextEvent jumps to the
				// same number.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));

				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, jsonWizardSdt));
				}

				// Once completed, navigation buttons are hidden and the indicator is marked
				// completed. The user's after-complete routine then runs.
				if (hasCancelAction)
				{
					sb.AppendLine(cancelControlName + ".Visible = False");
				}
				sb.AppendLine(nextControlName + ".Visible = False");
				sb.AppendLine(previousControlName + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}

			// The user hook runs after every load, including the completion case.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}


		/// <summary>
		/// Generate the UserLoadStep method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// Placeholder body for user code.
			return "// This method is executed after a new step is loaded";
		}

		/// <summary>
		/// Generate the GlobalWizardNext user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			string stepVariable = GetVariableNameFromId("WizardStep");
			string completedVariable = GetVariableNameFromId("IsFinish");
			WebFormNode webFormNode;
			WizardStepsNode wizardSteps;

			// The incoming WizardData JSON is decoded into WizardSDT first. The root form then
			// adds its own SDT loading before any step logic uses the data.
			LoadSDTCode(sb);
			webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
			webFormNode.AppendWizardSDTLoad(sb);

			// IsFinish is true only while on the last step, so Next there means completion. On any
			// earlier step it means advancing by one.
			sb.AppendLine("If &" + completedVariable);
			// IsValidWizard is reset to True before the user's before-complete routine, which may
			// set it to False to block completion.
			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			wizardSteps = base.GetChildByType<WizardStepsNode>();

			if (wizardSteps != null)
			{
				// Example with three steps: completing from step 3 sets WizardStep to 4, which is
				// LoadStep's completion case.
				sb.AppendLine(string.Format("&{0} = {1}", stepVariable, wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
			}

			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// Normal advance: moves one step forward and clears IsFinish. LoadStep sets it again
			// if the new step is the last one.
			sb.AppendLine("&" + stepVariable + "=  &" + stepVariable + " + 1");
			sb.AppendLine("&" + completedVariable + " = False");

			LoadStepMethodToCall(sb, true);

			// Load user code.
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");

			// Grid refresh code from the root form is appended after both branches.
			webFormNode.AppendRelatedGridRefreshInWizard(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Generate the U_GlobalWizardNext user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Placeholder body for user code.
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		/// <summary>
		/// Generate the UserBeforeCompleteWizard user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			// The generated guidance names this node's concrete IsValidWizard variable.
			sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		/// <summary>
		/// Generate the DoNext user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("DoNext")]
		public string GenerateDoNextSub()
		{
			// Does not change WizardStep. It only raises the K2B_WizardConfirm global event, and
			// advancing happens in the GlobalWizardNext handler.
			return "GlobalEvents.K2B_WizardConfirm()";
		}

		/// <summary>
		/// Generate the DoPrevious user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepVariable = GetVariableNameFromId("WizardStep");

			// On the first step Previous does nothing. Otherwise it moves back one and loads
			// backward, so a conditional wizard skips unavailable steps toward step 1.
			sb.AppendLine("If &" + stepVariable + " > 1");
			sb.AppendLine(" &" + stepVariable + " =  &" + stepVariable + " - 1");

			LoadStepMethodToCall(sb, false);

			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		/// <summary>
		/// Generate the GoToStep user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string targetStepVariable, ownStepVariable;

			ownStepVariable = GetVariableNameFromId("WizardStep");
			targetStepVariable = GetVariableNameFromId("StepNumber");
			// StepNumber holds the step picked in the indicator. A later step is not jumped to:
			// the wizard advances one step through DoNext.
			sb.AppendLine("If &" + targetStepVariable + " > &" + ownStepVariable);

			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			sb.AppendLine("Else");
			// An earlier step is loaded directly in the backward direction. Example: from step 4,
			// picking 2 sets WizardStep to 2, while picking 4 does nothing.
			sb.AppendLine("If &" + targetStepVariable + " < &" + ownStepVariable);
			sb.AppendLine("&" + ownStepVariable + " = &" + targetStepVariable);

			LoadStepMethodToCall(sb, false);

			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		/// <summary>
		/// Generate the LoadConditionalStepController method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb;
			int i;

			// Without conditional steps no body is generated.
			if (!ShouldContainConditionalStep())
			{
				return null;
			}

			sb = new StringBuilder();

			// When moving backward, every item after the current step is marked Available again.
			// AuxIndex counts the positions while iterating. Example: at step 2 of four, items 3
			// and 4 become available.
			sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
			sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
			sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
			sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
			sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");

			i = 0;
			// The steps node exists here, because ShouldContainConditionalStep returned true.
			foreach (WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				++i;
				// Steps whose condition is checked always are re-evaluated on every load. Each
				// writes into its item by literal position, so the indicator reflects all of them,
				// not just the current step.
				if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
				{
					sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
					DisableStepCode(sb, step, i.ToString());
				}
			}

			// Evaluates the current step's condition before the loop test.
			sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
			// This loop skips unavailable steps: forward when IncreaseStep is true, backward
			// otherwise. Going backward stops at step 1; if that step is unavailable, the loop
			// turns forward instead.
			// Going forward, the index can move past the conditional cases into the completion
			// case, which leaves IsWizardStepAvailable true and ends the loop.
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

			// LoadStep runs once a step is reached whose IsWizardStepAvailable is true.
			sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));

			return sb.ToString();
		}

		/// <summary>
		/// Generate the CheckConditionsInSteps user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb;
			int i;
			// Without conditional steps no body is generated.
			if (!ShouldContainConditionalStep())
			{
				return null;
			}
			sb = new StringBuilder();
			// Starts as available, so steps without a condition have no case and stay available.
			sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");

			i = 0;
			foreach (WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				++i;
				if (step.HasCondition)
				{
					// Example: if only step 2 has a condition, a single case for WizardStep 2 is
					// emitted. It updates the Steps item addressed by &WizardStep.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), i));
					DisableStepCode(sb, step, "&" + GetVariableNameFromId("WizardStep"));
				}
			}

			sb.AppendLine("EndCase");
			return sb.ToString();
		}

		/// <summary>
		/// Generate the UserAfterCompleteSub user method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// Placeholder body for user code.
			return "// This method is excecuted after the wizard is completed.";
		}

		public void LoadSDTCode(StringBuilder sb)
		{
			// WizardData carries the wizard data as JSON text, and FromJson fills WizardSDT from
			// it. This is the reverse of the ToJson call used when step panels are created.
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			// Calls the step's own IsStepAvailable event and copies IsWizardStepAvailable into the
			// Available flag of the Steps item. The item is picked by indexCode, which is either a
			// literal position or the &WizardStep reference.
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}

		/// <summary>
		/// Generate the Cancel method code
		/// </summary>
		/// <returns>Gnerated code</returns>
		[BaseDesignerNodeMethodImplementerAttribute("Cancel")]
		public string GenerateCancelEvent()
		{
			// No Cancel event is generated when the layout has no Cancel action. When it has one,
			// the body is a plain return.
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("return");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Generate the Previous method code
		/// </summary>
		/// <returns>Gnerated code</returns>
		[BaseDesignerNodeMethodImplementerAttribute("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Previous delegates to DoPrevious, which handles the step-1 boundary.
			sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));

			return sb.ToString();
		}

		/// <summary>
		/// Generate the Next method code
		/// </summary>
		/// <returns>Gnerated code</returns>
		[BaseDesignerNodeMethodImplementerAttribute("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Next only raises the confirmation through DoNext; the step change happens in
			// GlobalWizardNext.
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();
		}

		/// <summary>
		/// Generate the Finish method code
		/// </summary>
		/// <returns>Gnerated code</returns>
		[BaseDesignerNodeMethodImplementerAttribute("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Finish uses the same path as Next. In GlobalWizardNext, IsFinish tells the two
			// apart.
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();
		}

		#endregion

		#region ICardComponent Members

        /// <summary>
        /// Return the help page id
        /// </summary>
        /// <returns>Page Id</returns>
        public override int GetHelpPageId()
        {
            // Fixed help page identifier returned to the base designer node.
            return 21509;
        }
		#endregion
	}

}
