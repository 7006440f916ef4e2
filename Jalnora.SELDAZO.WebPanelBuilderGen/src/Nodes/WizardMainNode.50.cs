/*
 * Builds the wizard section of a web panel designer. The node reads the basic layout web panel
 * named by ResponsiveLayoutObject and takes its TableMainWizard table. It renames that table's
 * controls with this node's InternalName, fills in the steps user control, description, attributes
 * and step component, and emits the result as abstract web form XML. It also declares the
 * variables and generates the subroutine and event source that drive navigation: WizardStep holds
 * the current step number, LoadStep swaps the step's web component and toggles the Previous, Next
 * and Finish buttons, and the GlobalWizardNext handler either advances or completes the wizard.
 * When any step has a condition, extra variables plus a conditional controller are generated to
 * skip unavailable steps, and event code written in the layout panel is copied in as dynamic
 * methods with remapped names.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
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
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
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
	// The attributes register every method, control and variable id this node uses, each with a
	// generated-name pattern that embeds {InternalName}. The string ids passed to
	// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId below must match the
	// first argument of one of these declarations.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click")]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click")]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}")]
	[ControlDefAttribute("TitleCell", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}")]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}")]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}")]
	[ControlDefAttribute("Description", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
	[ControlDefAttribute("Icon", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Icon_{InternalName}")]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}")]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]	
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
	[MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
	[MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
	[MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[ControlDefAttribute("Next", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
	[ControlDefAttribute("Cancel", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
	[MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
	[ControlDefAttribute("Previous", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
	[ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}")]
	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
	[ControlDefAttribute("Finish", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[MethodDefAttribute("DoNext", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
	[MethodDefAttribute("LoadStep", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
	[MethodDefAttribute("GoToStep", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext")]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Fixed caption shown for the node, whatever its properties hold.
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		#region Properties

		// An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty and
		// selects the without-title default for SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return base.GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// The default comes from the designer settings' WizardIcon through GetDefaultValue, and
		// the value is recomputed when the parent changes.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(DefaultValueResolverType.OnParentChange)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		// Shown only on the responsive generator with a non-empty Title; it also gates whether
		// StartCollapsed is visible.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return base.GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// Visible only when all three hold: responsive generator, non-empty Title, and Collapsible
		// set to true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return base.GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// When empty, UpdateDescription removes the Description textblock from the generated
		// layout; otherwise its text becomes that textblock's caption.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// Required: InternalValidateData stops with an error when unset. The referenced SDT types
		// the WizardSDT variable, and LoadStep hands each step component the JSON of that
		// variable.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// The default is the settings' WizardMainLayoutObject. The layout table, the user-control
		// bindings, the Cancel check and the dynamic methods are all read from this panel, and
		// validation reports an error when it is unset or does not resolve.
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[BaseDesignerNodeDefaultValueResolver(DefaultValueResolverType.OnParentChange)]
		[NodePropertyDefinition]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return base.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// LoadStep loads this panel into the step component in the completion case, numbered one
		// past the last step, whenever the reference resolves.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return base.GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		// Visible only when AfterCompletePanel resolves. When true, InitializeStepsControl adds
		// the panel as an extra entry in the steps list.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[DefaultValue(false)]
		public bool AfterCompletePanelAsNewStep
		{
			get { return base.GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Defaults to the Description of the AfterCompletePanel web panel and becomes the StepName
		// of the extra steps-list entry.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		public string AfterCompletePanelTitle
		{
			get { return base.GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// The default depends on whether Title is empty at resolve time: the settings supply
		// separate with-title and without-title class names.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(DefaultValueResolverType.OnParentChange)]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		#endregion

		#region Controls

		// Each Control accessor in this region returns the generated name registered for one
		// control id in the class attributes.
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

		// Uses the id held in TableMainWizadInLayoutName, the same id UpdateMainTable uses when it
		// renames the main table.
		public string ControlAttributesContainerTable()
		{
			return (string)GetControlNameFromId(TableMainWizadInLayoutName);
		}

		#endregion

		#region Methods

		public string EventToggleSubroutine()
		{
			return (string)GetEventNameFromId("ToggleSubroutine");
		}

		// These getters read the designer settings again on each call rather than caching them, so
		// a settings change is picked up at the next generation.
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

		// Returns the text form of the resolved SectionClass, which GetClassType also uses to
		// apply its default.
		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Returns null when the reference is unset or the cache does not yield a LayoutObject.
		// Otherwise the cached object's Layout is cast to WebPanel, so a different layout type
		// throws InvalidCastException.
		public WebPanel GetLayoutObjectWebPanel()
		{
			if (ResponsiveLayoutObject == null)
			{
				return null;
			}
			LayoutObject layoutObj = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model) as LayoutObject;
			if (layoutObj == null)
			{
				return null;
			}
			return (WebPanel)layoutObj.Layout;
		}

		// Produces the node's abstract web form by wrapping the rewritten layout table between the
		// card component start and end markup. The renaming step runs first and receives the names
		// from GetUsedControlNames; the following steps still look nodes up by those original
		// layout names. Each Update step throws WebPanelDesignerException when a required
		// placeholder is missing, so an incomplete layout stops generation instead of producing a
		// partial form.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(stb, this);

			// Reads the web form XML of the cached layout object for ResponsiveLayoutObject; the
			// reference must be set for this line to work.
			XmlDocument doc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(doc);
			
			// Without a TableMainWizard table the panel is not a usable wizard layout, and the
			// message names the layout object.
			if (wizardLayoutNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model).Name));
			}

			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);
			stb.Append(wizardLayoutNode.OuterXml);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(stb);

			return stb.ToString();
		}
		#region auxiliar methods
		// Returns the first table whose controlName is TableMainWizard anywhere in the document,
		// or null when there is none.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// User control custom properties are stored as an XML string inside an attribute. Each one
		// is parsed, edited and written back as a whole. Only the control whose ControlName
		// property equals K2BWizardSteps is bound to this node's generated control name, its Steps
		// list, its current WizardStep and its StepNumber selection variable.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// Because the path begins with //, matches come from anywhere in the owning document,
			// not only from under wizardLayoutNode.
			XmlNodeList ucList = wizardLayoutNode.SelectNodes(@"//ucw");
			foreach (XmlNode ucNode in ucList)
			{
				XmlAttribute customPropertiesAttribute = ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesAttribute == null)
				{
					// User controls without custom properties are left untouched.
					continue;
				}
				string customPropertiesDot = customPropertiesAttribute.Value;

				XmlDocument customProperties = new XmlDocument();
				customProperties.LoadXml(customPropertiesDot);
				
				if (this.UserControlHasControlName(customProperties, "K2BWizardSteps"))
				{
					this.UpdateUserControlProperty(customProperties, "ControlName", (string)this.GetControlNameFromId("K2BWizardStepsUC"));

					this.UpdateUserControlProperty(customProperties, "WizardSteps", "&" + this.GetVariableNameFromId("Steps"));

					this.UpdateUserControlProperty(customProperties, "CurrentStep", "&" + this.GetVariableNameFromId("WizardStep"));

					this.UpdateUserControlProperty(customProperties, "SelectedStep", "&" + this.GetVariableNameFromId("StepNumber"));
				}

				// Every parsed user control is re-serialized here, including those whose
				// ControlName did not match.
				customPropertiesAttribute.Value = customProperties.OuterXml;
			}
		}

		// Returns true only when a Property named ControlName has a Value child whose text equals
		// controlName exactly. A missing property or a missing Value gives false.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode nameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (nameNode != null && nameNode.ParentNode.SelectSingleNode("./Value") != null)
			{
				return nameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
			}

			return false;
		}

		// Replaces the Value text of the first Property with this Name. An absent property leaves
		// the document unchanged, and a null newValue is written as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode nameNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (nameNode != null)
			{
				nameNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// Previous, Next and Finish are mandatory: UpdateWizardActionInWebForm throws when any is
		// missing. Cancel is optional and is rebound only when the layout contains it.
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)this.GetControlNameFromId("Previous"), (string)this.GetEventNameFromId("Previous"));
			
			UpdateWizardActionInWebForm(wizardLayout, "Next", (string)this.GetControlNameFromId("Next"), (string)this.GetEventNameFromId("Next"));

			UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)this.GetControlNameFromId("Finish"), (string)this.GetEventNameFromId("Finish"));

			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)this.GetControlNameFromId("Cancel"), (string)this.GetEventNameFromId("Cancel"));
			}
		}

		// This overload reloads the layout from the cache so that code generators such as
		// GenerateLoadStepSub and GenerateCancelEvent can ask about Cancel without a layout node
		// in hand.
		private bool HasCancelAction()
		{
			XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayout = this.GetWizardLayoutMainNode(wizardLayoutDoc);
			return this.HasCancelAction(wizardLayout);
		}

		// Looks for an action whose controlName is still the literal "Cancel", meaning one that
		// has not yet been renamed.
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			XmlNode cancelNode = wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]");
			return cancelNode != null;
		}

		// Points the action found by its layout name at this node's control and event names. For
		// example, the "Next" action gets the generated Next control name and the 'Next' event
		// name. A missing action throws with the action name in the message.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode cancelNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			 
			if (cancelNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			cancelNode.SetXmlProperty("controlName", newControlName);
			cancelNode.SetXmlProperty("onClickEvent", newEvent);
		}

		// Replaces the WizardStepComponent placeholder textblock with a web component element
		// carrying the generated step component name; LoadStep later sets that component's Object.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xpath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = WebLayoutHelper.WebComponent((string)this.GetControlNameFromId("WizardStepComponent"), string.Empty);

			this.ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// When the node has an AttributesNode child, its abstract form replaces the Attributes
		// placeholder. Otherwise the content stays empty, and ReplaceLayoutNode removes the
		// placeholder.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart wfPart)
		{
			string xpath = "//textblock[@controlName=\"Attributes\"]";
			string newContent;
			if (this.GetChildByType<AttributesNode>() != null)
			{
				newContent = this.GetChildByType<AttributesNode>().GetAbstractWebForm(wfPart);
			}
			else
			{
				newContent = string.Empty;
			}

			this.ReplaceLayoutNode(wizardLayout, xpath, newContent, string.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// With non-empty content, at least one node must match xPath or the error is thrown. The
		// content is parsed into its own document and imported into the layout's owner document,
		// because an XmlNode from another XmlDocument cannot be inserted directly. With null or
		// empty content the matches are removed, and no match is required.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			if (!string.IsNullOrEmpty(newContent))
			{
				if (wizardLayout.SelectNodes(xPath).Count == 0)
				{
					throw new WebPanelDesignerException(errorMessage);
				}
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(newContent);
				XmlNode importNode = wizardLayout.OwnerDocument.ImportNode(doc.DocumentElement, true);

				WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), importNode, wizardLayout);
			}
			else
			{
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
			}
		}

		// Renames the layout's TableMainWizard table to this node's generated name for
		// TableMainWizadInLayoutName, so several wizards on one panel keep distinct table names.
		private void UpdateMainTable(XmlNode wizardLayout)
		{

			XmlNode pivotLayoutTableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (pivotLayoutTableNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}

			pivotLayoutTableNode.SetXmlProperty("controlName", this.GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// A missing Description textblock throws. When the node's Description is empty, the
		// textblock is detached from its parent; otherwise it is renamed and given the description
		// as caption.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode nId = wizardLayout.SelectSingleNode(@"//textblock[@controlName=""Description""]");
			if (nId == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}

			if (string.IsNullOrEmpty(this.Description))
			{
				XmlNode nParentLbl = nId.ParentNode;
				nParentLbl.RemoveChild(nId);
				return;
			}

			nId.SetXmlProperty("controlName", this.GetControlNameFromId("Description"));
			nId.SetXmlProperty("caption", Description);

			return;
		}

		// Hands the renaming helper the names this node rewrites itself, together with the
		// InternalName used to build the new names.
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> usedControlNames = this.GetUsedControlNames();

			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
			return;
		}

		// Lists the layout control names this node handles explicitly. A new list is built on each
		// call, so GetControlMap can append to its copy without affecting later calls.
		private List<string> GetUsedControlNames()
		{
			return new List<string>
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
		#endregion
		#endregion
		#region INodeGetDefaultValue Members

		// Supplies defaults for exactly four properties, and any other name throws
		// WebPanelDesignerException. For AfterCompletePanelTitle, the model comes from the
		// property bag and the value is null when the panel is unset or is not a web panel. For
		// SectionClass the choice follows Title: with Title "Orders" it takes the with-title
		// class, and with an empty Title it takes the without-title class.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveLayoutObject":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
					return true;
				case "AfterCompletePanelTitle":
					WebPanel webPanel = AfterCompletePanel?.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel;
					if (webPanel != null)
					{
						value = webPanel.Description;
					}
					else
					{
						value = null;
					}
					return true;
				case "SectionClass":
					if (!string.IsNullOrEmpty(Title))
					{
						value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					}
					else
					{
						value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					}
					
					return true;
				case "IconImage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
					return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeIsVisibleProperty

		// Resolves the after-complete panel once per call, even when the property asked about does
		// not need it. Any property not listed throws. For example, with a responsive generator,
		// Title "Data" and Collapsible false, IconImage and Collapsible are visible but
		// StartCollapsed is hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isAfterCompletePanelValid = this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
			switch (propertyName)
			{
				case "AfterCompletePanelAsNewStep":
					return isAfterCompletePanelValid;
				case "AfterCompletePanelTitle":
					return isAfterCompletePanelValid && this.AfterCompletePanelAsNewStep;
				case "SectionClass":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "IconImage":
				case "Collapsible":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
						&& !string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive
						&& !string.IsNullOrEmpty(Title)
						&& Collapsible;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region InternalValidateData

		// Checks run in order and stop at the first error: missing or unresolved layout, missing
		// SDT, and a root without Smooth UX. A layout that is not flagged as a layout, or whose
		// layout type is not Wizard, only adds a warning and checking continues. Because of the
		// else-if, at most one of those two warnings is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (ResponsiveLayoutObject == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			KBObject basicLayout = this.ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model);
			if (basicLayout == null)
			{
				output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (!basicLayout.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, basicLayout.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.tools.example/help/servlet/hwikibypageid?20802", Messages.MoreInformation)));
			}
			else if (basicLayout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
			{
				output.Add(new OutputError(string.Format(Messages.ObjectLayoutIsNotForWizard, basicLayout.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.tools.example/help/servlet/hwikibypageid?20802", Messages.MoreInformation)));
			}

			if (this.SDT == null)
			{
				output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Error, new FormDesignerPosition(this, "SDT"), new UrlPosition(@"http://wiki.tools.example/help/servlet/wiki?21514", Messages.MoreInformation)));
				return false;
			}

			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Error));
				return false;
			}

			return true;
		}

		#endregion

		#region IGetCommands Members

		// Step creation is always offered. The three attribute-source commands are offered only
		// while the node has no AttributesNode child; the yield break ends the sequence before
		// them.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandCreateWizardStep();
			if (this.GetChildByType<AttributesNode>() != null)
			{
				yield break;
			}
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
		}

		#endregion

		#region Abstract Web Form

		// True only when a WizardStepsNode child exists and at least one of its WizardStepNode
		// children HasCondition. GetVariables, LoadStepMethodToCall, LoadConditionalStepController
		// and CheckConditionsInStepsSub all test this, so the variables they declare and the
		// subroutines they call stay consistent.
		public bool ShouldContainConditionalStep()
		{
			return this.GetChildByType<WizardStepsNode>() != null &&
				        this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
		}


		#endregion

		#region IVariablesGenerator Members

		// Yields eight variables on every call and three more when ShouldContainConditionalStep
		// holds. Being an iterator, the work runs only as the caller enumerates it, so the SDT
		// references are resolved once enumeration passes IsValidWizard.
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
		{
			Variable variable;

			variable = new Variable(varsPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsFinish");

			variable = new Variable(varsPart);
			variable.Type = eDBType.NUMERIC;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardStep");

			variable = new Variable(varsPart);
			variable.Type = eDBType.NUMERIC;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "StepNumber");

			variable = new Variable(varsPart);
			variable.Type = eDBType.CHARACTER;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardData");

			variable = new Variable(varsPart);			
			variable.Type = eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsValidWizard");

			variable = new Variable(varsPart);
			// Types WizardSDT from the SDT property; InternalValidateData reports an error when
			// that property is unset.
			SDT wizardSDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(variable, wizardSDT);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardSDT");

			variable = new Variable(varsPart);
			// Steps uses the K2BWizardSteps SDT looked up by name in the model, and Step is typed
			// from that SDT's K2BWizardStepsItem level, so Step can be added to Steps.
			SDT stepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(variable, stepsSDT);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Steps");

			variable = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(variable, stepsSDT, "K2BWizardStepsItem");
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are used only by the
			// conditional-step subroutines, so they are declared only when a step has a condition.
			if (!this.ShouldContainConditionalStep())
			{
				yield break;
			}

			variable = new Variable(varsPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IncreaseStep");

			variable = new Variable(varsPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsWizardStepAvailable");

			variable = new Variable(varsPart);
			variable.Type = eDBType.NUMERIC;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "AuxIndex");
		}
		#endregion

		#region LoadStep Methods Calls

		// With conditional steps, the direction flag is stored before the controller runs, so
		// unavailable steps are skipped forward or backward. The C# bool is formatted as True or
		// False, matching the literals used elsewhere in the generated source. Without conditional
		// steps, LoadStep is called directly and increaseStep is ignored.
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

		#endregion

		#region Steps Events

		#region StartEvent
		// Order matters. WizardStep starts at 1, and the Steps list is built before the first load
		// because the conditional controller writes Available flags into Steps items. WizardSDT is
		// initialized before the load because LoadStep passes its JSON to the step component. The
		// first load moves forward, so an unavailable first step leads to the next available one.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + this.GetEventNameFromId("InitializeWizardSDT"));
			this.LoadStepMethodToCall(sb, true);
		}
		#endregion

		#region Events

		#region Subrutines

		#region InitializeStepsControl
		// Builds the Steps collection that feeds the steps user control, numbering steps from 1 in
		// child order with every entry initially Available. For example, three steps plus an
		// after-complete panel shown as a new step give StepNumbers 1, 2, 3 and 4. Step titles are
		// placed inside double quotes as they are.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string varSteps = (string)this.GetVariableNameFromId("Steps");
			string varStep = (string)this.GetVariableNameFromId("Step");
			sb.AppendLine(string.Format("&{0} = new()", varSteps));
			int index = 1;
			WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("&{0} = new()", varStep));
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", varStep, index));
					sb.AppendLine("&" + varStep + ".StepName = \"" + step.Title + "\"");
					sb.AppendLine("&" + varStep + ".Available = True");
					sb.AppendLine("&" + varSteps + ".Add(&" + varStep + ")");
					index++;
				}
				// The extra entry needs AsNewStep set and a panel that resolves to a WebPanel; it
				// takes the next index, which is one past the last step.
				if (this.AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel != null)
				{
					sb.AppendLine(string.Format("&{0} = new()", varStep));
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", varStep, index));
					sb.AppendLine("&" + varStep + ".StepName = \"" + this.AfterCompletePanelTitle + "\"");
					sb.AppendLine("&" + varStep + ".Available = True");
					sb.AppendLine("&" + varSteps + ".Add(&" + varStep + ")");
				}
			}
			return sb.ToString();
		}
		#endregion

		#region InitializeWizardSDT
		// Generates only comments as the initial body, leaving a place for user code that
		// pre-loads WizardSDT before the first step.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableNameFromId("WizardSDT") + " can be initialized to pre load Wizard Data.");
			
			return sb.ToString();
		}
		#endregion

		#region LoadStep
		// Sets the default button state, then emits one Case per step plus a completion case
		// numbered one past the last step. With three steps, WizardStep 2 shows both Previous and
		// Next, while WizardStep 3 hides Next, shows Finish and sets IsFinish. WizardStep 4 loads
		// the after-complete panel if one resolves, hides the navigation buttons and marks the
		// steps control as completed. The user hook runs after every load.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string nextControlName = (string)this.GetControlNameFromId("Next");
			string prevControlName = (string)this.GetControlNameFromId("Previous");
			string finishControlName = (string)this.GetControlNameFromId("Finish");
			bool hasCancel = HasCancelAction();
			string cancelControlName = string.Empty;
			if (hasCancel)
			{
				cancelControlName = (string)this.GetControlNameFromId("Cancel");
			}
			string wizardSDTParameter = this.GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(nextControlName + ".Visible = True");
			sb.AppendLine(prevControlName + ".Visible = True");
			sb.AppendLine(finishControlName + ".Visible = False");
			sb.AppendLine("&" + this.GetVariableNameFromId("IsFinish") + " = False");
			if (hasCancel)
			{
				sb.AppendLine(cancelControlName + ".Visible = True");
			}
			sb.AppendLine("Do Case");

			WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
			int stepNumber = 1;
			// The step count is zero when the wizard has no steps node.
			int cases = steps != null ? steps.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (steps != null)
			{
				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), stepNumber));
					// Each step's web component is created with the JSON text of WizardSDT, so the
					// component receives the wizard data as collected so far.
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), step.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTParameter));
					if (stepNumber == 1)
					{
						sb.AppendLine(prevControlName + ".Visible = False");
					}
					if (stepNumber == cases)
					{
						sb.AppendLine(nextControlName + ".Visible = False");
						sb.AppendLine(finishControlName + ".Visible = True");
						sb.AppendLine("&" + this.GetVariableNameFromId("IsFinish") + " = True");
					}
					stepNumber++;
				}
				// This completion case is reached by GlobalWizardNext, which sets WizardStep to
				// the step count plus one once the wizard is valid.
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("WizardStep"), stepNumber));
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTParameter));
				}
				if (hasCancel)
				{
					sb.AppendLine(cancelControlName + ".Visible = False");
				}
				sb.AppendLine(nextControlName + ".Visible = False");
				sb.AppendLine(prevControlName + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("K2BWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));

			return sb.ToString();
		}
		#endregion

		#region UserLoadStep
		// Generates only a comment as the initial body of the user hook that LoadStep calls after
		// each load.
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}
		#endregion

		#region GlobalWizardNext
		// Handles the global wizard-next event whose parameter is WizardData (see
		// GetMethodParameters). It first rebuilds WizardSDT from that JSON and lets the root form
		// add its own loading. On the last step (IsFinish) it runs the user validation and, when
		// the wizard is valid, jumps to the completion case: with three steps, WizardStep becomes
		// 4. Otherwise it increments WizardStep, clears IsFinish, reloads and calls the user next
		// hook. The related-grid refresh from the root form follows either way.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStepVar = (string)this.GetVariableNameFromId("WizardStep");
			string isFinishVar = (string)this.GetVariableNameFromId("IsFinish");
			this.LoadSDTCode(sb);
			WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;
			wfNode.AppendWizardSDTLoad(sb);
			sb.AppendLine("If &" + isFinishVar);
			// IsValidWizard is reset to True before the user subroutine runs, so only that
			// subroutine can block completion by setting it to False.
			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));
			WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				// The completion index is fixed when the code is generated, as the step count plus
				// one, matching the Case that LoadStep emits after the last step.
				sb.AppendLine(string.Format("&{0} = {1}", wizardStepVar, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine("&" + wizardStepVar + "=  &" + wizardStepVar + " + 1");
			sb.AppendLine("&" + isFinishVar + " = False");
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");
			wfNode.AppendRelatedGridRefreshInWizard(sb);
			return sb.ToString();
		}
		#endregion

		#region U_GlobalWizardNext
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}
		#endregion

		#region U_FinishWizard
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}
		#endregion

		#endregion

		#region Next
		// The step counter is not changed here; in this node only the GlobalWizardNext handler
		// increments it.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.K2B_WizardConfirm()";
		}
		#endregion

		#region Previous
		// The guard keeps WizardStep from falling below 1. The load is called with increaseStep
		// false, so conditional skipping moves backward from the new step.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			String wizardStepVar = (string)this.GetVariableNameFromId("WizardStep");
			sb.AppendLine("If &" + wizardStepVar + " > 1");
			sb.AppendLine(" &" + wizardStepVar + " =  &" + wizardStepVar + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}
		#endregion

		#region GoToStep
		// StepNumber is the selection bound to the steps control. A later step is not set
		// directly: it takes the DoNext path used by the Next button. An earlier step is assigned
		// to WizardStep and loaded backward; for example, at step 3 selecting step 1 sets
		// WizardStep to 1. Selecting the current step does nothing.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStepVar = (string)this.GetVariableNameFromId("WizardStep");
			string stepNumberVar = (string)this.GetVariableNameFromId("StepNumber");
			sb.AppendLine("If &" + stepNumberVar + " > &" + wizardStepVar);
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine("If &" + stepNumberVar + " < &" + wizardStepVar);
			sb.AppendLine("&" + wizardStepVar + " = &" + stepNumberVar);
			this.LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}
		#endregion

		#region LoadConditionalStepControler
		// Returns null when no step has a condition, so no body is produced. When moving backward,
		// every Steps entry after the current one is first marked Available again. For example,
		// with four steps and WizardStep 2, AuxIndex reaches 3 and 4 and those two entries are
		// reset. Steps whose condition is checked Always are then re-evaluated and stored before
		// the skip loop runs.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = new StringBuilder();
			if (this.ShouldContainConditionalStep())
			{
				sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
				sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
				sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
				sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				// index counts every step, including those without a condition, so it matches the
				// step's position in the Steps collection.
				int index = 0;
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
						DisableStepCode(sb, wizardStep, index.ToString());
					}
				}

				// Evaluates the current step before the loop, so a step that is already available
				// is loaded without moving.
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				// Keeps moving in the current direction until a step reports itself available.
				// Backward moves stop decreasing at step 1, and if step 1 is unavailable the loop
				// turns forward instead.
				sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
				sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
				sb.AppendLine("Else");
				sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
				sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
				sb.AppendLine("Else");
				// Turning forward at step 1 means the next pass increments instead of staying at
				// 1.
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
		#endregion

		#region CheckConditionsInStepsSub
		// Returns null when no step has a condition. Otherwise it defaults IsWizardStepAvailable
		// to True and adds a Case only for conditional steps, numbered by position among all
		// steps. For example, with three steps where only step 2 is conditional, the sole case is
		// WizardStep = 2. A WizardStep past the last conditional position matches no case and
		// stays available, so the forward loop stops by the completion step at the latest.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			if (this.ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				int index = 0;
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (!wizardStep.HasCondition)
					{
						continue;
					}
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));

					// Passing the WizardStep variable as the index updates the Steps entry of
					// whichever step is current.
					DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
				}
				sb.AppendLine("EndCase");

				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region AfterCompleteSub
		// Generates only a comment as the initial body of the user hook that the completion case
		// in LoadStep calls.
		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}
		#endregion

		#region WizardSDT Load
		// Fills WizardSDT from the JSON text in WizardData, the parameter of the global
		// wizard-next event.
		public void LoadSDTCode(StringBuilder sb)
		{
			string sdtVar = (string)this.GetVariableNameFromId("WizardSDT");
			sb.AppendLine("&" + sdtVar + ".FromJson(&" + this.GetVariableNameFromId("WizardData") + ")");
			return;
		}
		#endregion

		#region DisableStepCode
		// Runs the step's own IsStepAvailable subroutine, then copies the shared
		// IsWizardStepAvailable value into the Steps entry at indexCode. indexCode is either a
		// literal position or a variable reference.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + this.GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}
		#endregion

		#region Cancel
		// Produces a body containing only "return" when the layout has a Cancel action; without
		// one it returns null and no body is produced.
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
		#endregion

		#region Previous
		// Previous delegates to DoPrevious, which holds the step-decrement logic.
		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
			return sb.ToString();
		}
		#endregion

		#region Next
		// Next and Finish both run DoNext; GlobalWizardNext tells them apart through IsFinish,
		// which LoadStep sets only on the last step.
		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return sb.ToString();
		}
		#endregion

		#region Finish
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			return sb.ToString();
		}
		#endregion

		#endregion

		#endregion

		#region IMethodsGenerator Members

		// Only GlobalWizardNext takes a parameter, the WizardData variable that receives the JSON
		// LoadSDTCode parses; every other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + this.GetVariableNameFromId("WizardData");
			}
			else
				return null;
		}

		#endregion
		#region ToggleSubroutine

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		#endregion

		#region titleClick
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Maps the variable names written in the layout panel's event code to this node's
		// generated names, so copied code refers to this wizard's Steps and StepNumber.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			{
				{"&Steps", "&"+this.GetVariableNameFromId("Steps")},
				{"&StepNumber", "&"+this.GetVariableNameFromId("StepNumber")}
			};
		}
		// Maps the quoted 'GoToStep' call in layout code to this node's own GoToStep subroutine
		// name.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>
			{
				{GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")}
			};
		}

		// Wraps the name in single quotes, the form quoted subroutine names take in event source,
		// for example 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}

		// Each method parsed from the layout panel's events source becomes a private dynamic
		// method whose generated name is built from the control map. 'GoToStep' is excluded
		// because GetMethodNameTransformationMap redirects calls to it to this node's own
		// GoToStep. With no resolvable layout panel, or blank source, the collection comes back
		// empty.
		public ICollection<Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute> dynamicMethods = new BaseCollection<MethodDefAttribute>();
			WebPanel responsiveWP = this.GetLayoutObjectWebPanel();
			if (responsiveWP != null)
			{
				string source = responsiveWP.Parts.Get<EventsPart>().Source;

				XmlDocument wizardLayoutDoc = new XmlDocument();
				wizardLayoutDoc.LoadXml(GetWizardLayoutMainNode(responsiveWP.WebForm.Document).OuterXml);
				Dictionary<string, string> controlMap = GetControlMap(responsiveWP.WebForm.Document);

				if (!string.IsNullOrEmpty(source.Trim()))
				{
					foreach (CodeFragment c in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
					{
						MethodCode code = (MethodCode)c;
						if (code.Name != this.GetWizardLayoutEvent("GoToStep"))
						{
							dynamicMethods.Add(new MethodDefAttribute(code.Name, code.Type, MethodVisibilityType_Enum.Private, CommonHelpers.GetFinalGenerationEventNamePattern(code.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, code.HasParentheses));
						}
					}
				}
			}
			return dynamicMethods;
		}

		// Finds the layout method whose parsed name equals the method's InternalId and returns its
		// source with names remapped, or null when no method matches.
		public override string GetMethod(MethodDefAttribute method)
		{
			BaseCollection<CodeFragment> codeFragments = CodeFragment.GetParsedEventLines(GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source);
			MethodCode methodCode = codeFragments.FirstOrDefault((CodeFragment m) => m is MethodCode && ((MethodCode)m).Name == method.InternalId) as MethodCode;
			return methodCode == null ? null : GetMappedSourceFromLayout(methodCode.Source);
		}

		// Runs three regex passes in a fixed order, each handing its matches to a
		// ControlMatchEvaluator over one map: control names, then ampersand variables, then quoted
		// Do calls. The control map comes from the root form's GridLayout, not from the layout
		// panel. In the first pass, each match consumes the non-word characters on both sides of
		// the name.
		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument wizardLayoutDoc = new XmlDocument();
			wizardLayoutDoc.LoadXml((this.FormDesignerPart.RootElement as WebFormNode).GridLayout);
			Dictionary<string, string> controlMap = GetControlMap(wizardLayoutDoc);
			Dictionary<string, string> variableMap = GetVariableNameMap();
			Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap();
			return Regex.Replace(Regex.Replace(Regex.Replace(source, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator), "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator), "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
		}

		#region auxiliar methods
		// Repeatedly takes the first node whose name WebFormHelper says must change, given the
		// current list, and records old name to new name. The new name is added to the list so
		// later new names are generated against it. The loop ends only when that XPath selects
		// nothing. The K2BWizardSteps entry is written last, so it wins over any mapping the loop
		// produced for that name.
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			List<string> usedControlNames = GetUsedControlNames();
			Dictionary<string, string> map = new Dictionary<string, string>();

			bool foundControlToConvert = true;

			while (foundControlToConvert)
			{
				foundControlToConvert = false;
				XmlNode nodeToConvert = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(usedControlNames));
				if (nodeToConvert != null)
				{
					foundControlToConvert = true;
					string oldControlName = nodeToConvert.Attributes["controlName"].Value;
					string newName = WebFormHelper.GetNewControlName(oldControlName, this.InternalName);
					map[oldControlName] = newName;

					usedControlNames.Add(newName);
				}
			}
            map["K2BWizardSteps"] = (string)GetControlNameFromId("K2BWizardStepsUC");
            return map;
		}
		#endregion

        // Collects the web panels of the steps in child order, skipping steps without a web
        // component, then appends the after-complete panel when it resolves.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> relatedPanels = new BaseCollection<WebPanel>();

            WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
            if (steps != null)
            {
                foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
                {
                    if (step.WebComponent != null)
                    {
                        relatedPanels.Add(step.WebComponent.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
                    }
                }
            }

            if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
            {
                relatedPanels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as WebPanel);
            }

            return relatedPanels;
        }

        // Returns a fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
