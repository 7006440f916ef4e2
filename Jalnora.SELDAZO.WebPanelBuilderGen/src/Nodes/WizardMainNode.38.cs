/*
 * Builds a wizard section for a web panel designer and generates the event code that moves the
 * user through its steps. The class attributes declare the controls, variables and subroutines the
 * node owns, each as a name pattern that embeds the node's InternalName. GetAbstractWebForm takes
 * the main table out of the chosen layout object's XML and patches it in place: control names, the
 * steps user control's properties, the description, the attributes fragment, the step component
 * and the button actions. Most other members return code text that shares the variables
 * &WizardStep, &IsFinish, &Steps and &WizardSDT. The load-step, next, previous and go-to-step
 * subroutines read and set those variables in turn. Methods written in the layout's own events are
 * copied over with their control, variable and call names mapped to this node's names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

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
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using System.Xml;
using System.Xml.XPath;
using LanviRa.Utils.Constants;
using SELDAZO.Packages.SELDAZOCommonProperties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs an id with a name pattern containing
	// {InternalName}. The ids match the strings passed to GetControlNameFromId,
	// GetVariableNameFromId and GetEventNameFromId below. Because the pattern carries the node's
	// internal name, two wizards in one form get distinct control, variable and subroutine names.
	[NodeDefinition("WizardMain",
		false,
		"LanviRa.Resources.Icons, Wizard_Main",
		typeof(LanviRa.Resources.Icons),
	   InternalNameVisible = false,
	   InternalNameDescription = "Wizard"
		)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]	
	[ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]	
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		public override string InternalCaption
		{
			get { return "Wizard"; }
		}

		// When Title is empty, Collapsible, IconImage and StartCollapsed are hidden by
		// IsVisibleProperty, and GetDefaultValue picks the without-title section class.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// Its default comes from the WizardIcon designer setting in GetDefaultValue. It is shown
		// only for the Basic generator with a non-empty Title.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		// Visible only when the Basic generator is in use, Title is non-empty and Collapsible is
		// set; see IsVisibleProperty.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		// When empty, UpdateDescription removes the description placeholder from the layout
		// instead of setting its caption.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		// Referenced SDT that types the &WizardSDT variable. InternalValidateData stops with a
		// warning while it is unset, and GetVariables reads it without a null check.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Layout web panel whose XML supplies the wizard table and whose events part supplies the
		// dynamic methods. Its default is the WizardMainLayoutObject designer setting.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { this.SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Panel that LoadStep loads into the step component in the case that follows the last
		// step, once the wizard completes.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { this.SetPropertyValue("AfterCompletePanel", value); }
		}

		// When set, and the panel resolves to a web panel, InitializeStepsControl adds one more
		// entry to &Steps for the after-complete panel.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { this.SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// Caption of that extra step entry. It defaults to the Description of the after-complete
		// web panel, or null when no panel resolves.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { this.SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// Its default depends on Title; GetDefaultValue picks the with-title or without-title
		// class from the designer settings.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { this.SetPropertyValue("SectionClass", value); }
		}

		// These accessors resolve ControlDef ids into this node's generated control names, so
		// helpers and the generated code refer to the same controls.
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

		// Resolves the id held in TableMainWizadInLayoutName, the same id that UpdateMainTable
		// uses to rename the layout's main table.
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId(TableMainWizadInLayoutName);
		}

		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// This accessor and the next three read fixed values from the web panel designer settings
		// rather than from this node's properties.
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

		// Returns null in three cases: the layout reference is unset, the cache has no entry for
		// its entity key, or the cached layout is not a web panel. GetDynamicMethods relies on the
		// null to produce no methods.
		public global::Jalnora.Genexus.Common.Objects.WebPanel GetLayoutObjectWebPanel()
		{
			if (this.ResponsiveLayoutObject == null)
				return null;
			
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);

			if (layout == null)
				return null;

			return layout.Layout as global::Jalnora.Genexus.Common.Objects.WebPanel;
		}
		
		// The fragment is the card start, then the patched main table's outer XML, then the card
		// end. Every Update step edits the same node in place, so the final OuterXml carries all
		// the changes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(builder, this);

			// The layout XML comes from LayoutObjectCache, keyed by the layout reference's entity
			// key and the model, and the main table is located in it before any edit.
			XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutDoc);

			// A layout without a table named TableMainWizard cannot be used, so generation stops
			// with an error that names the layout object.
			if (wizardLayoutNode == null)
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardBasicLayout_Invalid, this.ResponsiveLayoutObject.GetKBObject(this.FormDesignerPart.Model).Name));

			// GetUsedControlNames lists the layout names that the later steps look up, and that
			// same list is what ReplaceControlNames receives.
			ReplaceControlNames(wizardLayoutNode);			
			// This must run before the layout's ControlName value is replaced, because
			// UserControlHasControlName matches on the layout's original "SELDAZOWizardSteps"
			// value.
			UpdateUserControlSDT(wizardLayoutNode);
			// Renaming the table does not lose it: wizardLayoutNode already refers to that
			// element, so the remaining steps still work on it.
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			// Runs last; the Cancel check inside it happens before the Cancel action itself is
			// renamed, so the lookup by "Cancel" still succeeds.
			UpdateWizardStandardActions(wizardLayoutNode);

			builder.Append(wizardLayoutNode.OuterXml);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(builder);

			return builder.ToString();
		}

		// The leading // searches the whole owner document, and SelectSingleNode returns only the
		// first match, or null when no table has that name.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}

		// Each ucw element keeps its custom properties as an XML document serialized into an
		// attribute. The method parses it, rewrites properties on the steps control only, and
		// serializes it back.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// Starting the XPath with // makes it search the whole owner document, not just the
			// subtree below wizardLayoutNode.
			XmlNodeList ucwNodes = wizardLayoutNode.SelectNodes("//ucw");

			string customPropertiesXml;
			XmlDocument customProperties;
			foreach (XmlNode ucwNode in ucwNodes)
			{
				// User controls without a custom properties attribute have nothing to patch and
				// are skipped.
				XmlAttribute attribute = ucwNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (attribute == null)
				{
					continue;
				}

				customPropertiesXml = attribute.Value;
				customProperties = new XmlDocument();
				customProperties.LoadXml(customPropertiesXml);

				// The & prefix makes each value a variable reference in the generated code. For
				// example, the Steps id becomes "&Steps_" followed by the internal name.
				if (UserControlHasControlName(customProperties, "SELDAZOWizardSteps"))
				{
					//ControlName
					UpdateUserControlProperty(customProperties, "ControlName", GetControlNameFromId("SELDAZOWizardStepsUC"));

					//Steps
					UpdateUserControlProperty(customProperties, "WizardSteps", "&" + GetVariableNameFromId("Steps"));

					//WizardStep
					UpdateUserControlProperty(customProperties, "CurrentStep", "&" + GetVariableNameFromId("WizardStep"));

					//StepNumber
					UpdateUserControlProperty(customProperties, "SelectedStep", "&" + GetVariableNameFromId("StepNumber"));
				}

				// The properties are written back for every ucw that had the attribute, even when
				// the control name did not match and nothing changed.
				attribute.Value = customProperties.OuterXml;
			}
		}

		// Finds the Property whose Name text is ControlName and compares its Value text with
		// controlName. For a property with Name ControlName and Value SELDAZOWizardSteps, the call
		// with "SELDAZOWizardSteps" returns true. A missing Property or Value gives false.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode node = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (node != null && node.ParentNode.SelectSingleNode("./Value") != null)
			{
				return (node.ParentNode.SelectSingleNode("./Value").InnerText == controlName);
			}
			return false;
		}

        // The property name is placed inside an XPath string literal. A property that is absent is
        // skipped silently, a null value is written as an empty string, and a matching Property is
        // assumed to have a Value child.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode properties = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

            if (properties != null)
                properties.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
        }
    
        // Previous, Next and Finish must exist in the layout, otherwise
        // UpdateWizardActionInWebForm throws. Cancel is optional and is patched only when the
        // layout has it.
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

		// This overload reloads the layout from the cache so that code generators without a layout
		// node at hand can ask whether a Cancel button exists.
		private bool HasCancelAction()
		{
			XmlDocument wizardLayoutDoc = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model).WebFormContent;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutDoc);

			return HasCancelAction(wizardLayoutNode);
		}

		// Matches any action named Cancel anywhere in the owner document, because the XPath begins
		// with //.
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			return (wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null);
		}

		// The first action whose controlName equals wizardAction gets the node's generated control
		// name and click event. A missing action stops generation with a message that names the
		// action.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode layoutAction = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			if (layoutAction == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
			}
			layoutAction.SetXmlProperty("controlName", newControlName);
			layoutAction.SetXmlProperty("onClickEvent", newEvent);
		}

		// Replaces the WizardStepComponent placeholder textblock with web component markup under
		// the generated control name. The load-step code later sets that control's Object to each
		// step's panel.
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xPath, newContent;

			xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			newContent = (WebLayoutHelper.WebComponent(GetControlNameFromId("WizardStepComponent"), string.Empty));

			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "WizardStepComponent"));
		}

		// Without an AttributesNode child the content is empty, so ReplaceLayoutNode removes the
		// Attributes placeholder. Otherwise the child's own web form fragment takes its place.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPath, newContent;

			xPath = "//textblock[@controlName=\"Attributes\"]";

			if (GetChildByType<AttributesNode>() == null)
			{
				newContent = string.Empty;
			}
			else
			{
				newContent = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
			}			
			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(LanviRa.Resources.Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
		}

		// There are three cases. Empty content removes the node at xPath. Content with no matching
		// node throws errorMessage. Otherwise the content is parsed and swapped in.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlDocument newContentDoc;
			XmlNode xattributes;
			
			if (string.IsNullOrEmpty(newContent))
			{
				//Remove layout node because there is no new content
				WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
			}
			else if (wizardLayout.SelectNodes(xPath).Count == 0)
			{	 
				throw new WebPanelDesignerException(errorMessage);
			}
			else
			{
				newContentDoc = new XmlDocument();
				newContentDoc.LoadXml(newContent);		

				// The fragment is parsed into its own XmlDocument, and XmlNode refuses to insert a
				// node from another document, so it is imported into the layout's owner document
				// first.
				xattributes = wizardLayout.OwnerDocument.ImportNode(newContentDoc.DocumentElement, true);
				WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), xattributes, wizardLayout);	
			}
		}

		// Gives the layout's TableMainWizard table the generated name for the
		// TableMainWizadInLayoutName id. If the table is missing, generation stops with an error
		// naming the expected table.
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			XmlNode table = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (table == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
			}
			table.SetXmlProperty("controlName", GetControlNameFromId(TableMainWizadInLayoutName));
		}

		// The description placeholder must exist. An empty Description removes it from its parent;
		// otherwise it is renamed and its caption is set to Description.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode xdescription = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (xdescription == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutWizardButtonNotFound, "Description"));
			}
			if (string.IsNullOrEmpty(Description))
			{				
				xdescription.ParentNode.RemoveChild(xdescription);
			}
			else
			{
				xdescription.SetXmlProperty("controlName", GetControlNameFromId("Description"));
				xdescription.SetXmlProperty("caption", Description);
			}
		}

		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			List<string> controlNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, controlNames, this.InternalName);
		}

		// A new list is built on each call because GetControlMap appends renamed names to the list
		// it receives. A shared list would grow from one call to the next.
		private List<string> GetUsedControlNames()
		{
			string[] controlNames = new string[]
			                        	{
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
			return new List<string>(controlNames);
		}

		#region INodeGetDefaultValue Members

		// Resolves defaults for exactly four properties and returns true for each. Any other name
		// throws, so a new default resolver attribute needs a matching branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "SectionClass")
			{
				// An empty Title selects AttributesSectionWithoutTitleDefaultClass; any other
				// Title selects AttributesSectionWithTitleDefaultClass.
				value = string.IsNullOrEmpty(Title) ? new ClassType(this.FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass) : new ClassType(this.FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				return true;
			}
			if (propertyName == "ResponsiveLayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject;
				return true;
			}
			if (propertyName == "IconImage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon;
				return true;
			}
			if (propertyName == "AfterCompletePanelTitle")
			{
				// This branch uses the model taken from the property bag. The result is null when
				// no panel is referenced or the reference does not resolve to a web panel.
				global::Jalnora.Genexus.Common.Objects.WebPanel afterCompletePanel = this.AfterCompletePanel != null ? this.AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as global::Jalnora.Genexus.Common.Objects.WebPanel : null;
				value = afterCompletePanel != null ? afterCompletePanel.Description : null;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Every branch except AfterCompletePanelTitle and AfterCompletePanelAsNewStep depends on
		// the Basic web form generator. A property without a branch here throws, like
		// GetDefaultValue.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Collapsible" || propertyName == "IconImage")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Basic) && !string.IsNullOrEmpty(this.Title);
			}
			if (propertyName == "AfterCompletePanelTitle")
			{
				// The title is shown only when the after-complete panel resolves and it is also
				// shown as its own step.
				return (null != this.AfterCompletePanel) && (null != this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model)) && this.AfterCompletePanelAsNewStep;
			}
			if (propertyName == "AfterCompletePanelAsNewStep")
			{
				return (null != this.AfterCompletePanel) && (null != this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model));
			}
			if (propertyName == "StartCollapsed")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Basic) && !string.IsNullOrEmpty(this.Title) && Collapsible;
			}
			if (propertyName == "SectionClass")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Basic;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		// Checks run in order. A missing or unresolved layout, a missing SDT or a form without
		// smooth UX returns false at once. A layout of the wrong kind adds an Error but does not
		// return false by itself.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference referenceToLayoutObject = ResponsiveLayoutObject;
			if (referenceToLayoutObject == null)
			{
				output.Add(new OutputError(
					Messages.WizardBasicLayout_NotFound,
					MessageLevel.Warning,
					new FormDesignerPosition(this)));
				return false;
			}

			KBObject layoutObject = referenceToLayoutObject.GetKBObject(this.FormDesignerPart.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(
					Messages.WizardBasicLayout_NotFound,
					MessageLevel.Warning,
					new FormDesignerPosition(this)));
				return false;
			}

			// The layout type is checked only once the object is known to be a layout, so at most
			// one of these two errors is added.
			if (!layoutObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(
				string.Format(Messages.ObjectIsNotBasicLayout, layoutObject.Name),
				MessageLevel.Error,
				new FormDesignerPosition(this),
				new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
			}
			else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WizardMainLayout)
			{
				output.Add(new OutputError(
					string.Format(Messages.ObjectLayoutIsNotForWizard, layoutObject.Name),
					MessageLevel.Error,
					new FormDesignerPosition(this),
					new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)));
			}

			if (this.SDT == null)
			{
				output.Add(new OutputError(
					Messages.WizardSDTNotSet,
					MessageLevel.Warning,
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition(@"http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)));
				return false;
			}

			// The wizard requires the root web form to use smooth UX; otherwise validation ends
			// with a warning.
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(
					Messages.WizardOnlySmooth,
					MessageLevel.Warning));
				return false;
			}
			return true;
		}

		// Create-step is always offered. The two open commands appear only when their references
		// are set. The three add-attributes commands appear only while no AttributesNode child
		// exists, since UpdateAttributes uses a single one.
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

		// True only when a WizardStepsNode child exists and at least one of its steps has a
		// condition. This decides whether the conditional variables and subroutines are generated.
		public bool ShouldContainConditionalStep()
		{
			return  this.GetChildByType<WizardStepsNode>() != null
					&& this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
		}

		#region IVariablesGenerator member
		// A lazy iterator, so the SDT reference and the steps SDT are only resolved when the
		// caller enumerates past those points. Each variable gets its own Variable instance.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable var = new Variable(varsPart);
			var.Type = eDBType.Boolean;
			yield return new FormVariable(var, "IsFinish");

			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "WizardStep");

			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");

			var = new Variable(varsPart);
			var.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(var, "WizardData");

			var = new Variable(varsPart);
			var.Type = eDBType.Boolean;
			yield return new FormVariable(var, "IsValidWizard");

			var = new Variable(varsPart);
			// Reads this.SDT without a null check. Enumeration reaches this line only after the
			// five simple variables have been produced.
			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "WizardSDT");

			//Tabular variable for handling Wizard Steps
			var = new Variable(varsPart);
			// The steps list is typed on the SDT looked up by the fixed qualified name
			// SELDAZOWizardSteps. &Step is typed on that SDT's SELDAZOWizardStepsItem level, so it
			// can be added to &Steps.
			SDT stepsSdt = global::Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(var, stepsSdt);
			yield return new FormVariable(var, "Steps");
			
			var = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(var, stepsSdt, "SELDAZOWizardStepsItem");
			yield return new FormVariable(var, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are only needed by the
			// conditional-step subroutines, so they exist only when some step has a condition.
			if (ShouldContainConditionalStep())
			{
				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "IncreaseStep");

				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "IsWizardStepAvailable");

				var = new Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "AuxIndex");
			}
		}
		#endregion

		// Emits the call that loads the current step. With conditional steps, increaseStep is
		// written as a literal first. For example, true emits "&IncreaseStep_X = True", then the
		// controller call, so the controller skips forward past unavailable steps; false makes it
		// skip backward.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{
				sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + GetEventNameFromId("LoadConditionalStepControler"));
			}
			else
			{
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
			}
		}

		// Order matters. The current step is set to 1 and the steps control is marked incomplete.
		// Then the steps list and the user SDT are initialized, and the first step loads with
		// increaseStep true, so an unavailable first step is skipped forward.
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
			sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " = 1");
			sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetEventNameFromId("InitializeStepsControl"));
			sb.AppendLine("Do " + GetEventNameFromId("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}


		/// <summary>
		/// [INTERNAL]
		/// Subroutine to configure all Wizard Steps
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			// Builds the code that fills &Steps with one available item per step, numbered from 1
			// in child order. With two steps and an after-complete panel shown as a step, it emits
			// items 1 and 2 with the step titles and item 3 with AfterCompletePanelTitle.
			StringBuilder builder = new StringBuilder();

			string steps = GetVariableNameFromId("Steps");
			string step = GetVariableNameFromId("Step");
			int number;

			builder.AppendLine(string.Format("&{0} = new()", steps));
			number = 1;

			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();

			// Without a WizardStepsNode only the empty list is created, and no after-complete item
			// is added even when that option is set.
			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode wizardStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					builder.AppendLine(string.Format("&{0} = new()", step));
					builder.AppendLine(string.Format("&{0}.StepNumber = {1}", step, number));
					builder.AppendLine(string.Format("&{0}.StepName = \"{1}\"", step, wizardStep.Title));
					builder.AppendLine(string.Format("&{0}.Available = True", step));
					builder.AppendLine(string.Format("&{0}.Add(&{1})", steps, step));
					number++;
				}

				if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null
					&& this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as global::Jalnora.Genexus.Common.Objects.WebPanel != null)
				{
					builder.AppendLine(string.Format("&{0} = new()", step));
					builder.AppendLine(string.Format("&{0}.StepNumber = {1}", step, number));
					builder.AppendLine(string.Format("&{0}.StepName = \"{1}\"", step, this.AfterCompletePanelTitle));
					builder.AppendLine(string.Format("&{0}.Available = True", step));
					builder.AppendLine(string.Format("&{0}.Add(&{1})", steps, step));
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// Supplementary subroutine, this has no code.
		/// To be used to Initialize the Wizard SDT
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			// Emits only comment lines; this is the user-editable subroutine called from
			// AppendStartCode before the first step loads.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine(string.Format("// In this method &{0} can be initialized to pre load Wizard Data.", GetVariableNameFromId("WizardSDT")));
			return sb.ToString();
		}
		/// <summary>
		/// [INTERNAL]
		/// Subroutine to load the component of the current step
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			// Builds the subroutine that shows the current step. Buttons are first reset to the
			// default middle-step state, and a Do Case on &WizardStep then adjusts them per step.
			StringBuilder sb = new StringBuilder();
			int stepNumber;					
			WizardStepsNode wizardStepsNode;
			int stepsCount;
			string Previous, Next, Finish, Cancel, wizardSDTJson;
			bool HasCancel;

			Next = GetControlNameFromId("Next");						
			Previous = GetControlNameFromId("Previous");
			Finish = GetControlNameFromId("Finish");

			HasCancel = HasCancelAction();

			Cancel = string.Empty;
			if (HasCancel)
			{
				Cancel = GetControlNameFromId("Cancel");
			}

			// The format strings below add the & prefix, so a component is created with the JSON
			// text of the wizard SDT, as in "&WizardSDT_X.ToJson()".
			wizardSDTJson = GetVariableNameFromId("WizardSDT") + ".ToJson()";

			sb.AppendLine(Next + ".Visible = True");
			sb.AppendLine(Previous + ".Visible = True");
			sb.AppendLine(Finish + ".Visible = False");
			sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = False");

			if (HasCancel)
			{
				sb.AppendLine(Cancel + ".Visible = True");
			}

			sb.AppendLine("Do Case");

			wizardStepsNode = this.GetChildByType<WizardStepsNode>();
			stepNumber = 1;
			// Counted once so the loop can tell which case is the last step; with no
			// WizardStepsNode the count is 0.
			stepsCount = wizardStepsNode?.GetChildrenByType<WizardStepNode>().Count() ?? 0;

			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode current in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), current.WebComponent.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJson));

					// The first step hides Previous and the last step shows Finish and sets
					// &IsFinish. A single-step wizard gets both in its one case. With three steps,
					// case 1 hides Previous and case 3 shows Finish.
					if (stepNumber == 1)
					{
						sb.AppendLine(Previous + ".Visible = False");
					}

					if (stepNumber == stepsCount)
					{
						sb.AppendLine(Next + ".Visible = False");
						sb.AppendLine(Finish + ".Visible = True");
						sb.AppendLine("&" + GetVariableNameFromId("IsFinish") + " = True");
					}

					stepNumber++;
				}
			
				// After the loop stepNumber is the step count plus one, so this completion case is
				// the one GlobalWizardNext selects by setting &WizardStep to count + 1.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), stepNumber));

				// The after-complete panel is loaded here whenever it resolves, whether or not it
				// was also added to &Steps as its own step.
				if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId("WizardStepComponent"), this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model).QualifiedName, wizardSDTJson));
				}

				if (HasCancel)
				{
					sb.AppendLine(Cancel + ".Visible = False");
				}

				sb.AppendLine(Next + ".Visible = False");
				sb.AppendLine(Previous + ".Visible = False");
				// Completion hides navigation, marks the steps control as completed and then runs
				// the user after-complete subroutine.
				sb.AppendLine(GetControlNameFromId("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetEventNameFromId("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}

			// The user load-step hook runs after every step change, including completion.
			sb.AppendLine("Do " + GetEventNameFromId("UserLoadStep"));
			return sb.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// Used to call user logic when loading a step.
		/// Default code is the comment
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		/// <summary>
		/// [INTERNAL]
		/// Core method of the Wizard webpanel, moves to the next step or completes the wizard on the last step
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			// Builds the handler of the global next event, which receives &WizardData through
			// GetMethodParameters. The wizard SDT is rebuilt from that JSON first, and the root
			// node adds its own SDT loading.
			StringBuilder sb = new StringBuilder();
			string wizardStep = GetVariableNameFromId("WizardStep");
			string isFinish = GetVariableNameFromId("IsFinish");
			WebFormNode rootNode;
			WizardStepsNode wizardStepsNode;

			LoadSDTCode(sb);
			rootNode = (this.FormDesignerPart.RootElement as WebFormNode);
			rootNode.AppendWizardSDTLoad(sb);

			// On the last step (&IsFinish), &IsValidWizard starts True and the user
			// before-complete subroutine may clear it. Only a still-valid wizard jumps to the
			// completion case. With three steps, &WizardStep becomes 4, which LoadStep treats as
			// completion.
			sb.AppendLine("If &" + isFinish);
			sb.AppendLine("&" + GetVariableNameFromId("IsValidWizard") + " = True");
			sb.AppendLine("Do " + GetEventNameFromId("UserBeforeCompleteWizard"));
			sb.AppendLine("If &" + GetVariableNameFromId("IsValidWizard"));

			wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				sb.AppendLine(string.Format("&{0} = {1}", wizardStep, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}

			LoadStepMethodToCall(sb, true);
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// On any other step the wizard moves one step forward, loads it, and then runs the
			// user next hook.
			sb.AppendLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
			sb.AppendLine("&" + isFinish + " = False");
			LoadStepMethodToCall(sb, true);
			sb.AppendLine("Do " + GetEventNameFromId("U_GlobalWizardNext"));
			sb.AppendLine("EndIf");

			// The related grid refresh is appended after both branches, so it is emitted for
			// finishing and for advancing alike.
			rootNode.AppendRelatedGridRefreshInWizard(sb);

			return sb.ToString();
		}
		/// <summary>
		/// [INTERNAL]
		/// Code used to determine what happens when Next is pressed in the wizard, no code is default
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Emits only a comment; this is the user-editable hook called after a normal forward
			// move.
			return "// This method is executed after the Next action is performed in the wizard.";
		}
		/// <summary>
		/// [INTERNAL]
		/// Code used to call the user code event that is run on the last step of the Wizard
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			// Emits only comments describing the validation contract: setting &IsValidWizard to
			// False keeps the wizard on its last step.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// Next does not change &WizardStep here; it only raises the global confirm event. The
			// forward move itself is written in the GlobalWizardNext handler.
			return "GlobalEvents.SELDAZO_WizardConfirm()";
			
		}

		/// <summary>
		/// [INTERNAL]
		/// Code to calcualte when to move to the Previous step
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			// Moves back one step only while &WizardStep is above 1, and loads with increaseStep
			// false, so the conditional controller skips unavailable steps backward.
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("If &{0} > 1", GetVariableNameFromId("WizardStep")));

			sb.AppendLine(string.Format(" &{0} =  &{0} - 1", GetVariableNameFromId("WizardStep")));			

			LoadStepMethodToCall(sb, false);

			sb.AppendLine("EndIf");

			return sb.ToString();
		}
		/// <summary>
		/// [INTERNAL]
		/// Code to calcualte which step to move to when clicking in a specific step button
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			// Compares the step selected in the steps control (&StepNumber) with the current one.
			// A later step goes through DoNext, the same path as the Next button. An earlier step
			// is jumped to directly, and the same step does nothing. From step 2, choosing 4 runs
			// DoNext, while choosing 1 sets &WizardStep to 1.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(String.Format("If &{0} > &{1}", GetVariableNameFromId("StepNumber"), GetVariableNameFromId("WizardStep")));
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("DoNext")));
			sb.AppendLine("Else");
			sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("StepNumber"), GetVariableNameFromId("WizardStep")));
			sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId("WizardStep"), GetVariableNameFromId("StepNumber")));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		/// <summary>
		/// [Internal]
		/// Code to load step when conditional steps are available
		/// </summary>
		/// <returns>Code</returns>
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			// Returns null when no step has a condition. Otherwise the emitted code runs in four
			// parts. Going back, it first marks every list item after the current step as
			// available again. It then refreshes steps checked Always. Next it moves step by step
			// until the current one is available. Last it calls LoadStep.
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
				// &AuxIndex counts list items from 1, so items with a position above &WizardStep
				// are the ones reset to available.
				sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
				sb.AppendLine(string.Format("If &{0} > &{1}", GetVariableNameFromId("AuxIndex"), GetVariableNameFromId("WizardStep")));
				sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				int index = 0;
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					// The index is the step's position at generation time, written as a literal,
					// so each Always-checked step's availability is recomputed on every load.
					if (wizardStep.HasCondition && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
						DisableStepCode(sb, wizardStep, index.ToString());
					}
				}
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				// Example with four steps where step 3 is conditional and unavailable, moving
				// forward from 2: &WizardStep becomes 3, the check fails, it becomes 4, the check
				// passes, and LoadStep shows step 4. Going back never goes below 1.
				sb.AppendLine(string.Format("Do While not &{0}", GetVariableNameFromId("IsWizardStepAvailable")));
				sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine(string.Format("&{0} +=1", GetVariableNameFromId("WizardStep")));
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("If &{0} > 1", GetVariableNameFromId("WizardStep")));
				sb.AppendLine(string.Format("&{0} -=1", GetVariableNameFromId("WizardStep")));				
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				sb.AppendLine("EndDo");
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// [Internal]
		/// Code to check wether a step is available to be loaded or not
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			// Returns null without conditional steps. Otherwise the code assumes the current step
			// is available and, for a conditional step only, runs its availability check. Steps
			// without conditions keep True.
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();
				int index = 0;
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (wizardStep.HasCondition)
					{
						sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), index));
						// Passing "&WizardStep" as the index makes the emitted code update the
						// list item of whatever step is current at run time.
						DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// [INTERNAL]
		/// Supplementary subroutine executed after the wizard is completed
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}

		public void LoadSDTCode(StringBuilder sb)
		{
			// Rebuilds &WizardSDT from the JSON in &WizardData; GlobalWizardNext emits this before
			// anything else so the user hooks see the current data.
			sb.AppendLine(String.Format("&{0}.FromJson(&{1})", GetVariableNameFromId("WizardSDT"), GetVariableNameFromId("WizardData")));
		}

		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			// The step's IsStepAvailable subroutine runs first, then its result in
			// &IsWizardStepAvailable is copied into the list item. With indexCode "3" the second
			// line reads "&Steps_X.Item(3).Available = &IsWizardStepAvailable_X".
			sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
			sb.AppendLine(string.Format("&{0}.Item({1}).Available = &{2}", GetVariableNameFromId("Steps"), indexCode, GetVariableNameFromId("IsWizardStepAvailable")));
		}
		#region Final Wizard Buttons
		/// <summary>
		/// [INTERNAL]
		/// Defines the code to execute when pressing th cancel button in the wizard
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// The Cancel event body is just a return, and it is produced only when the layout has
			// a Cancel action; otherwise the result is null.
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// [INTERNAL]
		/// Defines what happens in the Previous button in the layout xpz
		/// </summary>
		/// <returns></returns>

		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));

			return sb.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// Defines what happens in the Next button in the layout xpz
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// Defines what happens in the Fisish button in the layout xpz
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Finish and Next both run DoNext; the global next handler tells them apart through
			// &IsFinish, which LoadStep sets on the last step.
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();
		}

		/// <summary>
		/// [INTERNAL]
		/// Returns the parammeter that are given when calling a method, null for no paramenters
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Only the global next event takes a parameter, the &WizardData variable that the
			// event handler turns back into &WizardSDT.
			if (method.InternalId == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}
			else
			{
				return null;
			}
		}


		#endregion


		#region User Method Generation

		/// <summary>
		/// [INTERNAL]
		/// Subroutine to generate code to toggle containers sections on and off
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		/// <summary>
		/// [INTERNAL]
		/// Defines code for when clicking on the title of the section that triggers section expcanding
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Always false, whatever the method.
			return false;
		}


		#endregion

		// Maps the variable names written in the layout's event code to this node's generated
		// names. GetMappedSourceFromLayout applies it when copying layout methods.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>
			       	{
			       		{ "&Steps", "&" + GetVariableNameFromId("Steps") },
			       		{ "&StepNumber", "&" + GetVariableNameFromId("StepNumber") }
			       	};
		}

		// Maps the layout's call name 'GoToStep' to the generated GoToStep subroutine. For
		// example, "Do 'GoToStep'" in layout code then calls this node's own GoToStep.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>
			       	{
			       		{ GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep") }
			       	};
		}

		public string GetWizardLayoutEvent(string internalName)
		{
			// Wraps the name in single quotes, matching how the layout's event code names its user
			// subroutines, e.g. GoToStep becomes 'GoToStep'.
			return "'" + internalName + "'";
		}

		#region IDynamicMethodsGenerator

		// Each method in the layout's event source becomes a hidden method whose name pattern is
		// mapped through the control map. 'GoToStep' is skipped because this node declares and
		// implements it itself. A missing layout or blank source yields an empty collection.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
			Jalnora.Genexus.Common.Objects.WebPanel layoutObject = this.GetLayoutObjectWebPanel();

			if (layoutObject != null)
			{
				var layoutCode = (layoutObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source);
				var xml = new XmlDocument();
				xml.LoadXml(GetWizardLayoutMainNode(layoutObject.WebForm.Document).OuterXml);

				Dictionary<string, string> controlMap = GetControlMap(layoutObject.WebForm.Document);
				if (!string.IsNullOrEmpty(layoutCode.Trim()))
				{
					foreach (MethodCode m in CodeFragment.GetParsedEventLines(layoutCode).Where(c => c is MethodCode))
					{
						if (m.Name != GetWizardLayoutEvent("GoToStep"))
						{
							methods.Add(new MethodDefAttribute(m.Name, m.Type, MethodVisibilityType_Enum.Hidden, CommonHelpers.GetFinalGenerationEventNamePattern(m.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), this.webControlProperties), true, m.HasParentheses));
						}
					}
				}
			}

			return methods;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			Jalnora.Genexus.Common.Objects.WebPanel layoutObject = this.GetLayoutObjectWebPanel();
			var layoutCode = (layoutObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source);

			var methods = CodeFragment.GetParsedEventLines(layoutCode);

			// Looks the method up in the layout's events by the id given when the method was
			// created, then maps its source to this node's names.
			var foundMethod = methods.FirstOrDefault(m => (m is MethodCode) && (m as MethodCode).Name == method.InternalId) as MethodCode;
			return GetMappedSourceFromLayout(foundMethod?.Source);
		}

		internal string GetMappedSourceFromLayout(string source)
		{
			XmlDocument layoutContent = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.Model).WebFormContent;

			Dictionary<string, string> controlMap = GetControlMap(layoutContent);
			Dictionary<string, string> variableMap = GetVariableNameMap();
			Dictionary<string, string> methodMap = GetMethodNameTransformationMap();
		
			// Three passes run in order: control names, then variables, then quoted Do calls. In
			// the first pattern, the non-word character that ends one match cannot begin the next.
			// So of two names joined by a single character, only the first reaches the control
			// map, and a word at the very start or end of the source is not matched.
			return Regex.Replace(Regex.Replace(Regex.Replace(source, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator), @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator), @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
		}

		/// <summary>
		/// Returns a dictionary of form "original control name" - "new control name"
		/// </summary>
		/// <returns></returns>
		private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
		{
			// The list of layout names is extended as the loop runs. Each renamed name is added so
			// that the next query looks past the control already mapped, and the loop ends when
			// the query finds nothing.
			List<string> originalControlNames = this.GetUsedControlNames();
			Dictionary<string, string> result = new Dictionary<string, string>();
			
			bool recheckXml = true;
			while (recheckXml)
			{
				recheckXml = false;
				XmlNode modifiedControlNode = wizardLayoutDoc.SelectSingleNode(WebFormHelper.GetChangedControlNamesXPath(originalControlNames));
				if (null != modifiedControlNode)
				{
					recheckXml = true;
					string originalName = modifiedControlNode.Attributes["controlName"].Value;
					string newName = WebFormHelper.GetLayoutDefiledControlNewControlName(originalName, this.InternalName);
					// The indexer overwrites, so if the same original name is found again, the
					// last mapping wins.
					result[originalName] = newName;
					originalControlNames.Add(newName);
				}
			}

			// The steps user control is mapped explicitly, since its layout name differs from the
			// id of the generated steps control.
			result["SELDAZOWizardSteps"] = GetControlNameFromId("SELDAZOWizardStepsUC");
			return result;
		}

		// Collects each step's web component and the after-complete panel, in step order. These
		// are the panels the wizard loads into its step component.
		public Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> GetWizardRelatedPanels()
		{
			Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel> wizardRelatedPanels = new Jalnora.Common.Collections.BaseCollection<Jalnora.Genexus.Common.Objects.WebPanel>();
			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();

			if (null != stepsNode)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					if (step.WebComponent != null)
					{
						wizardRelatedPanels.Add(step.WebComponent.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel);
					}
				}
			}

			if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) != null)
			{
				wizardRelatedPanels.Add(this.AfterCompletePanel.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.WebPanel);
			}

			return wizardRelatedPanels;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 21509;
		}
	}
}
