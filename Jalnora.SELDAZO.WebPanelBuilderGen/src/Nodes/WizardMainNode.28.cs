/*
 * Rewrites a wizard's template layout XML so that its placeholder controls point at this node's
 * configured names, events and generated content. Each Update method locates a template node by
 * its fixed controlName attribute. It then either renames the node and sets its event or caption,
 * swaps it for generated XML, or removes it when there is nothing to show. Mandatory placeholders
 * that are missing raise WebPanelDesignerException, while the Cancel action and empty content are
 * optional. GetUsedControlNames lists the same template names for
 * WebFormHelper.ReplaceControlNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControlGeneration;
using Jalnora.SELDAZO.Common.WCFClient;
using Jalnora.Common.Properties.CompositeProperty.ComponentModel;
using Jalnora.Udm.Framework;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.WCFClient.Utils;
using Jalnora.GXplorer.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Session;
using LanviRa.Utils.View.Forms;
using GXplorer.Common.View.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Modules;
using LanviRa.Utils.Deprecated;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.ResponsiveVisibleControl, ControlVisibilityType_Enum.InVariablesPart, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "StepComponent_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Description_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.PropertyGrid, ControlVisibilityType_Enum.InVariablesPart, "Next_{InternalName}", true)]

	[VariableDef("WizardSDT", VariableVisibilityType_Enum.InCodePart, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.InCodePart, "WizardStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.InCodePart, "Steps_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InCodePart, "WizardData_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.InCodePart, "Step_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.InCodePart, "StepNumber_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.InCodePart, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.InCodePart, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.InCodePart, "Index_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.InCodePart, "IsFinish_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.InCodePart, "IncreaseStep_{InternalName}", true)]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveVisibleControl, ControlVisibilityType_Enum.InVariablesPart, "ResponsiveTable_MainAttributes_{InternalName}", true)]

	[MethodDef("UserLoadStep", MethodType_Enum.Callable, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Callable, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Callable, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'DoNext({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Callable, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Callable, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.InCodePart, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Callable, MethodVisibilityType_Enum.InCodePart, "'LoadConditionalStepController({InternalName})'", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			XmlDocument customPropertiesDoc = null;
			// The leading "//" makes XPath search the whole owner document, not only the subtree
			// under wizardLayoutNode. A ucw element without the custom-properties attribute is
			// skipped.
			foreach (XmlNode ucDefinition in wizardLayoutNode.SelectNodes("//ucw"))
			{
				XmlAttribute customPropertiesNode = ucDefinition.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesNode == null)
				{
					continue;
				}
				string customProperties = customPropertiesNode.InnerText;
				// Each user control gets a fresh document parsed from the attribute text. Text
				// that is not well-formed XML makes LoadXml throw an XmlException.
				customPropertiesDoc = new XmlDocument();
				customPropertiesDoc.LoadXml(customProperties);
				if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
				{
					// Only the wizard-steps control is retargeted. Its bound properties get a "&"
					// prefix, so a Steps variable named "Steps_W1" becomes "&Steps_W1". A null
					// variable name leaves just "&", because concatenation with null yields the
					// other operand.
					UpdateUserControlProperty(customPropertiesDoc, "ControlName", this.Properties.GetPropertyValue<string>("SELDAZOWizardStepsUC"));
					UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + this.Variables.GetPropertyValue<string>("Steps"));
					UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + this.Variables.GetPropertyValue<string>("WizardStep"));
					UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + this.Variables.GetPropertyValue<string>("StepNumber"));
				}
				// The serialized document is written back for every ucw carrying the attribute,
				// whether or not it matched.
				customPropertiesNode.InnerText = customPropertiesDoc.OuterXml;
			}
		}

		// Looks at the first Property whose Name text is exactly "ControlName" and compares its
		// Value text ordinally and case-sensitively. A missing Name or Value counts as no match.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode controlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (controlNameNode == null) return false;
			XmlNode valueNode = controlNameNode.ParentNode.SelectSingleNode("./Value");
			if (valueNode == null) return false;
			return valueNode.InnerText == controlName;
		}

		// The property name is spliced into the XPath literal, so it must not contain a single
		// quote. A missing property is silently ignored. A matching Property is expected to have a
		// Value child, and a null newValue is stored as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (propertyNode != null)
			{
				propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// Previous, Next and Finish must exist in the layout, otherwise
		// UpdateWizardActionInWebForm throws. Cancel is optional and is updated only when the
		// template contains it.
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			UpdateWizardActionInWebForm(wizardLayout, "Previous", this.Properties.GetPropertyValue<string>("Previous"), this.Events.GetPropertyValue<string>("Previous"));
			UpdateWizardActionInWebForm(wizardLayout, "Next", this.Properties.GetPropertyValue<string>("Next"), this.Events.GetPropertyValue<string>("Next"));
			UpdateWizardActionInWebForm(wizardLayout, "Finish", this.Properties.GetPropertyValue<string>("Finish"), this.Events.GetPropertyValue<string>("Finish"));
			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", this.Properties.GetPropertyValue<string>("Cancel"), this.Events.GetPropertyValue<string>("Cancel"));
			}
		}

		// Reads the stored layout for this node from the responsive layout part, not a layout that
		// is currently being edited in memory.
		private bool HasCancelAction()
		{
			XmlDocument layoutDoc = ResponsiveLayoutObject.Part.GetXmlDocument(this.InternalName).ToXmlDocument();
			XmlNode layoutNode = GetWizardLayoutMainNode(layoutDoc);
			return HasCancelAction(layoutNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Finds the first action whose controlName equals the template name, then writes the
		// configured control name and click event onto that element.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode xmlAction = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			if (xmlAction == null)
			{
				throw new WebPanelDesignerException(string.Format("Node with controlName attribute \"{0}\" was not found.", wizardAction));
			}

			WebPanelBuilderGen.Helper.XmlHelper.AddAttribute(xmlAction, "controlName", newControlName);
			WebPanelBuilderGen.Helper.XmlHelper.AddAttribute(xmlAction, "onClickEvent", newEvent);
		}

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// The configured component markup replaces the textblock placeholder. When the
			// property is null or empty, every such placeholder is removed instead.
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = this.Properties.GetPropertyValue<string>("WizardStepComponent") ?? string.Empty;
			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format("Textblock node wth '{0}' controlName was not found.", "WizardStepComponent"));
		}

		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPath = "//textblock[@controlName=\"Attributes\"]";
			string newContent = string.Empty;
			// Without an AttributesNode child, newContent stays empty, so ReplaceLayoutNode
			// deletes the Attributes placeholders instead of throwing.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				newContent = this.GetChildByType<AttributesNode>().GetGeneratedAttributesCode(webFormPart);
			}

			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format("Textblock node wth '{0}' controlName was not found.", "Attributes"));
		}

		// Swaps the first node matching xPath for the XML in newContent, or removes all matches
		// when newContent is empty. wizardLayout must be a node inside a document, because an
		// XmlDocument's own OwnerDocument is null.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlDocument doc_aux = null;
			XmlNode LayoutNode_aux = null;

			if (string.IsNullOrEmpty(newContent))
			{
				// The matches are copied into a list before removal so that detaching nodes does
				// not disturb the node list being iterated.
				foreach (XmlNode oldLayoutNode in wizardLayout.SelectNodes(xPath).Cast<XmlNode>().ToList())
				{
					oldLayoutNode.ParentNode.RemoveChild(oldLayoutNode);
				}
				return;
			}

			// An absent placeholder is an error only when there is content to insert. The removal
			// branch above accepts zero matches.
			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}

			doc_aux = new XmlDocument();
			// newContent must be well-formed XML with a single root element, since only
			// DocumentElement is imported.
			doc_aux.LoadXml(newContent);
			// Nodes parsed in doc_aux belong to another document and cannot be inserted directly.
			// ImportNode makes a deep copy owned by the layout's document.
			LayoutNode_aux = wizardLayout.OwnerDocument.ImportNode(doc_aux.DocumentElement, true);

			// Only the first match is replaced. Any further nodes with the same controlName stay
			// as they are.
			XmlNode placeholderNode = wizardLayout.SelectSingleNode(xPath);
			placeholderNode.ParentNode.ReplaceChild(LayoutNode_aux, placeholderNode);
		}

		private void UpdateMainTable(XmlNode wizardLayout)
		{
			// The template table is looked up by the literal name TableMainWizard. Its new
			// controlName comes from the property keyed by TableMainWizadInLayoutName.
			XmlNode xmlTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (xmlTable == null)
			{
				throw new WebPanelDesignerException(string.Format("Table with controlName attribute \"{0}\" was not found.", TableMainWizadInLayoutName));
			}

			WebPanelBuilderGen.Helper.XmlHelper.AddAttribute(xmlTable, "controlName", this.Properties.GetPropertyValue<string>(TableMainWizadInLayoutName));
		}

		private void UpdateDescription(XmlNode wizardLayout)
		{
			// The Description textblock must exist even when no description is configured. A
			// missing node throws before the empty check is reached.
			XmlNode generatedDescriptionNode = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (generatedDescriptionNode == null)
			{
				throw new WebPanelDesignerException(string.Format("Node with controlName attribute \"{0}\" was not found.", "Description"));
			}

			// An empty description removes the textblock from the layout. Otherwise the textblock
			// keeps its place and receives the configured control name and the description text as
			// its caption.
			if (string.IsNullOrEmpty(Description))
			{
				generatedDescriptionNode.ParentNode.RemoveChild(generatedDescriptionNode);
			}
			else
			{
				WebPanelBuilderGen.Helper.XmlHelper.AddAttribute(generatedDescriptionNode, "controlName", this.Properties.GetPropertyValue<string>("Description"));
				WebPanelBuilderGen.Helper.XmlHelper.AddAttribute(generatedDescriptionNode, "caption", Description);
			}
		}

		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// The names passed along are the template placeholders that the Update methods above
			// handle themselves.
			List<string> usedControlNames = GetUsedControlNames();

			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this);
		}

		private List<String> GetUsedControlNames()
		{
			// A new list is built on each call, so a caller may change it without affecting later
			// calls. "SELDAZOWizardSteps" matches the ControlName value that UpdateUserControlSDT
			// checks.
			List<String> usedControlNames = new List<string>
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

			return usedControlNames;
		}
	}
}
