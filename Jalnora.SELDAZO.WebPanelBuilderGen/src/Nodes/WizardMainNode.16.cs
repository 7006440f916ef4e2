/*
 * Supplies one part of the wizard-main designer node: it rewrites a wizard layout XML so that its
 * placeholder controls match this node, and it supplies default values for some of the node's
 * properties. The class attributes declare the controls, variables and subroutines the node owns,
 * each with a name template containing {InternalName}. The layout helpers work through the node's
 * indexer (this["Next"]) and GetEvent. The action, table and description placeholders must already
 * exist in the layout. The step-component and attributes placeholders are either replaced with
 * generated XML or removed. GetDefaultValue reads the designer settings and, for one property, the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Attributes = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;
using SELDAZOControlAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator.SpecificClasses;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using SELDAZONodeDefinitionAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using Icons = LanviRa.Resources.Icons;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys in these attributes ("Previous", "Next", "Finish", "Cancel", "Description",
	// "WizardStepComponent") are the same keys that the layout helpers below pass to the indexer
	// and to GetEvent.
	[SELDAZOControl("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[SELDAZOControl("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[SELDAZOControl("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[SELDAZOControl("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[SELDAZOControl("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[SELDAZOControl("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[SELDAZOControl("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[SELDAZOControl("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[SELDAZOControl("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[Attributes("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[Attributes("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[Attributes("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[Attributes("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[Attributes("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[Attributes("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[Attributes("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[Attributes("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[Attributes("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[Attributes("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardNext'", true)]
	[Attributes("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[SELDAZONodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		   InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator,
		INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator,
		INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{

		#region Private Methods


		// Finds the first Property element anywhere in the document whose Name text equals the
		// given property, then writes into its sibling Value element. If no such property is
		// found, nothing changes. A null newValue is written as an empty string.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (propertyNode != null)
			{
				propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// Previous, Next and Finish are always rewritten, so a layout without any of them throws.
		// Cancel is rewritten only when the layout contains it, which makes it the one optional
		// action.
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)this["Previous"], (string)this.GetEvent("Previous"));
			UpdateWizardActionInWebForm(wizardLayout, "Next", (string)this["Next"], (string)this.GetEvent("Next"));
			UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)this["Finish"], (string)this.GetEvent("Finish"));
			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)this["Cancel"], (string)this.GetEvent("Cancel"));
			}
		}

		// This overload loads the layout object named by ResponsiveLayoutObject from the
		// designer's model. It reads that object's XML and locates the wizard node, then applies
		// the same check as the overload that takes a node.
		private bool HasCancelAction()
		{
			XmlDocument xmlLayout = WebFormXmlReader.GetXmlDocument(KBObjectHelper.GetObject(ResponsiveLayoutObject.ToString(), this.ObjectDesigner.Model));
			XmlNode wizardLayout = GetWizardLayoutMainNode(xmlLayout);
			return HasCancelAction(wizardLayout);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// Because the XPath begins with "//", the search runs over the whole owner document,
			// not only the descendants of wizardLayout. The same holds for every lookup below that
			// uses "//".
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Renames the placeholder action and binds its click event. For example, for "Next" the
		// controlName becomes this["Next"] and onClickEvent becomes GetEvent("Next"). If the
		// placeholder action is missing, a WebPanelDesignerException is thrown.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			var actionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (actionNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Resources.LayoutDefinitionNotSupported, wizardAction));
			}

			SetWebFormDesignerAttribute(actionNode, "controlName", newControlName);
			SetWebFormDesignerAttribute(actionNode, "onClickEvent", newEvent);
		}

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string wizardXPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			// A null value for the key is turned into an empty string, and ReplaceLayoutNode then
			// removes the placeholder textblock instead of replacing it.
			string newWizardContent = (string)this["WizardStepComponent"] ?? string.Empty;

			ReplaceLayoutNode(wizardLayout, wizardXPath, newWizardContent, string.Format(Resources.WizardStepComponentNotFound, "WizardStepComponent"));
		}

		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string attributesXPath = "//textblock[@controlName=\"Attributes\"]";
			string newAttributesContent = string.Empty;
			// When the node has no AttributesNode child, the content stays empty and the
			// Attributes placeholder is removed from the layout.
			var attributesNode = this.GetChildByType<AttributesNode>();

			if (attributesNode != null)
			{
				newAttributesContent = attributesNode.GetLayoutBlockForAttributes(webFormPart);
			}

			ReplaceLayoutNode(wizardLayout, attributesXPath, newAttributesContent, string.Format(Resources.WizardStepComponentNotFound, "WizardStepComponent"));
		}

		// Content that is empty or null means "drop the placeholder": every node that matches the
		// XPath is removed, and no error is raised when none exist. Non-empty content requires at
		// least one match; otherwise errorMessage is thrown.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			if (string.IsNullOrEmpty(newContent))
			{
				new XPathNodeHandler(xPath).RemoveNodes(wizardLayout);
				return;
			}

			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}

			XmlDocument contentDoc = new XmlDocument();
			// The content must be one well-formed XML element. LoadXml throws on malformed text
			// before the layout is changed.
			contentDoc.LoadXml(newContent);
			// Nodes from another XmlDocument cannot be inserted directly, so the parsed root is
			// deep-imported into the layout's own document first.
			XmlNode newNode = wizardLayout.OwnerDocument.ImportNode(contentDoc.DocumentElement, true);
			new XPathNodeHandler(xPath).ReplaceNodes(newNode, wizardLayout);
		}

		private void UpdateMainTable(XmlNode wizardLayout)
		{
			var tableWizardNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (tableWizardNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Resources.PatternWizardActionNotFound, WizardMainNode.TableMainWizadInLayoutName));
			}
			// The table placeholder is renamed to the value stored under
			// TableMainWizadInLayoutName, which is also the first entry returned by
			// GetUsedControlNames.
			SetWebFormDesignerAttribute(tableWizardNode, "controlName", (string)this[TableMainWizadInLayoutName]);
		}

		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode node = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			// The Description placeholder is required even when the description is empty. Its
			// absence throws before the emptiness check is reached.
			if (node == null)
			{
				throw new WebPanelDesignerException(string.Format(Resources.LayoutDefinitionNotSupported, "Description"));
			}

			// With no description, the textblock is removed from its parent. Otherwise it is
			// renamed and its caption is set to the description text.
			if (string.IsNullOrEmpty(Description))
			{
				node.ParentNode.RemoveChild(node);
				return;
			}

			SetWebFormDesignerAttribute(node, "controlName", (string)this["Description"]);
			SetWebFormDesignerAttribute(node, "caption", Description);
		}

		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// The fixed placeholder names are handed to WebFormHelper together with this node's
			// InternalName.
			List<string> usedControlNames = this.GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		private List<string> GetUsedControlNames()
		{
			// A fresh list is built on every call, so a caller that changes the returned list does
			// not affect later calls.
			var controlNames = new List<string>() 
					{
						TableMainWizadInLayoutName , "Description", "Attributes", "WizardStepComponent",
						"SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel"
					};

			return controlNames;
		}

		#endregion
		#region INodeGetDefaultValue Members


		// For the four handled property names this returns true and sets value. Any other name
		// throws a WebPanelDesignerException that includes the name and the node's Guid. Within
		// this method, the method never returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveLayoutObject")
			{
				// The default layout object name is taken from the prefix stored in the
				// WebPanelDesignerSettings of the owning FormDesignerPart.
				value = ((FormDesignerPart)this.ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>().NomenclatureResponsiveLayoutPrefix;
				return true;
			}
			if (propertyName == "IconImage")
			{
				value = ((FormDesignerPart)this.ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>().IconImage;
				return true;
			}
			if (propertyName == "SectionClass")
			{
				// The class depends on the title. An empty or null Title yields the ContainerClass
				// setting, and any other Title yields the SectionClass setting. Both are wrapped
				// in a ClassType bound to the designer's model.
				if (string.IsNullOrEmpty(this.Title))
				{
					value = new ClassType((KBModel)this.ObjectDesigner.Model, ((FormDesignerPart)this.ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>().ContainerClass);
					return true;
				}
				value = new ClassType((KBModel)this.ObjectDesigner.Model, ((FormDesignerPart)this.ObjectDesigner).GetSettingsProperties<WebPanelDesignerSettings>().SectionClass);
				return true;
			}
			if (propertyName == "AfterCompletePanelTitle")
			{
				// The panel is resolved in the model taken from the supplied property bag, not
				// from the designer. If the result is missing or is not a WebPanel, value is null
				// but the method still reports true.
				WebPanel panel = KBObjectHelper.GetObject(AfterCompletePanel, PropertyBagHelper.GetModel(properties)) as WebPanel;
				if (panel != null)
				{
					value = panel.Description;
					return true;
				}
				value = null;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Resources.PatternPropertyNotExpected, propertyName, this.Guid));
		}
		#endregion
	}
}
