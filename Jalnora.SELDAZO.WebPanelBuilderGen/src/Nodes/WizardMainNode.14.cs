/*
 * Rewrites a wizard's responsive layout XML so it uses this node's own controls and events, and
 * supplies default values for several designer properties. The standard actions get new control
 * names and click events. The step component and attributes placeholders are replaced by generated
 * markup or removed. The main table is renamed, and the description is either filled in or
 * dropped. Each Update method finds its placeholder by its original controlName, so these lookups
 * only succeed before those names are rewritten. A missing mandatory placeholder raises
 * WebPanelDesignerException.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.SharedLocation;
using Jalnora.Common.Helpers.StructureDescription;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Genexus.Common.Parts.WinForms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.GeneXus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.ResponsiveLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using SELDAZO.Packages.Editors.UI.Components;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ResponsiveTable = Jalnora.SELDAZO.WebPanelBuilderGen.ResponsiveLayout.ResponsiveTable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable, control and method definition below maps a logical name to a generated name
	// pattern that embeds {InternalName}, so the generated names are tied to this node's internal
	// name.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		InternalNameDescription = "Wizard")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Sdt, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
	[MethodDefAttribute("Next", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("Finish", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("FinishSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'FinishSub({InternalName})'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator
		, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Sets the Value of the custom property whose Name element text equals property; if no
		// such Name exists, the document is left unchanged.
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			XmlNode node = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

			if (node != null)
			{
				// A null newValue is written as an empty string, so the Value element always ends
				// up with text content.
				node.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		// Previous, Next and Finish are mandatory, so the layout must contain all three
		// placeholders or an exception is thrown; Cancel is only rewritten when the layout has it.
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)(Previous), (string)(PreviousActionClickEvent));
			UpdateWizardActionInWebForm(wizardLayout, "Next", (string)(Next), (string)(NextActionClickEvent));
			UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)(Finish), (string)(FinishActionClickEvent));

			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)(Cancel), (string)(CancelActionClickEvent));
			}
		}

		// Builds the layout from the configured ResponsiveLayoutObject, resolving the currently
		// used control names, and then checks that fresh layout for a Cancel action.
		private bool HasCancelAction()
		{
			XmlDocument responsiveLayoutDoc = WebFormHelper.ParseControlInLayout(WebFormLayoutControl.ResponsiveLayoutObject, WebFormHelper.GetUsedControlNames(this));
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(responsiveLayoutDoc);

			return HasCancelAction(wizardLayoutNode);
		}

		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// Because the XPath starts with "//", the search covers the whole owner document, not
			// only the subtree under wizardLayout.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Looks up the placeholder action by its original name, such as "Next", and points it at
		// this node's control name and click event.
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			XmlNode wizardActionToChange = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			// A missing action is fatal because a wizard cannot navigate without its standard
			// buttons.
			if (wizardActionToChange == null)
				throw new WebPanelDesignerException(string.Format(ErrorMessages.WIZARD_MANDATORY_ACTION_NOT_EXIST, wizardAction));

			wizardActionToChange.SetAttribute("controlName", newControlName);
			wizardActionToChange.SetAttribute("onClickEvent", newEvent);
		}

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// The placeholder is a textblock; ReplaceLayoutNode swaps it for the XML markup held
			// by WizardStepComponent.
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			string stepComponent = (string)(WizardStepComponent);

			// If the step component value is empty, ReplaceLayoutNode removes the placeholder
			// instead of throwing.
			ReplaceLayoutNode(wizardLayout, xPath, stepComponent, string.Format(ErrorMessages.WIZARD_MANDATORY_ACTION_NOT_EXISTS_CONTROL, "WizardStepComponent"));
		}

		// Replaces the Attributes placeholder with the markup generated by the AttributesNode
		// child for this web form part.
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xPath = "//textblock[@controlName=\"Attributes\"]";
			string attributesFields = null;

			if (GetChildByType<AttributesNode>() != null)
			{
				attributesFields = GetChildByType<AttributesNode>().ResponsiveLayoutCode(webFormPart);
			}
			else
			{
				// With no AttributesNode child the content is empty, which makes ReplaceLayoutNode
				// drop the placeholder rather than fail.
				attributesFields = string.Empty;
			}

			ReplaceLayoutNode(wizardLayout, xPath, attributesFields, string.Format(ErrorMessages.WIZARD_MANDATORY_ACTION_NOT_EXISTS_CONTROL, "WizardStepComponent"));
		}

		// Non-empty content requires the placeholder to exist and must be well-formed XML; empty
		// or null content only removes the placeholder, and it is not an error when the
		// placeholder is already absent.
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlNode oldNode = wizardLayout.SelectSingleNode(xPath);

			if (!string.IsNullOrEmpty(newContent))
			{
				if (oldNode == null)
					throw new WebPanelDesignerException(errorMessage);

				XmlDocument newCode = new XmlDocument();

				newCode.LoadXml(newContent);
				// The node has to be imported into the layout's owner document, deep copy
				// included, because a node cannot be inserted into a different document; it then
				// takes the placeholder's exact position.
				oldNode.ParentNode.ReplaceChild(wizardLayout.OwnerDocument.ImportNode(newCode.SelectSingleNode("//*"), true), oldNode);
			}
			else if (oldNode != null)
			{
				oldNode.ParentNode.RemoveChild(oldNode);
			}
		}

		private void UpdateMainTable(XmlNode wizardLayout)
		{
			// The main table placeholder is mandatory; it is renamed to this node's table control
			// so the handler name matches the generated form.
			XmlNode wizardMainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

			if (wizardMainTable == null)
				throw new WebPanelDesignerException(string.Format(ErrorMessages.WIZARD_MANDATORY_ACTION_NOT_EXIST, TableMainWizadInLayoutName));

			// Only the controlName attribute changes; the table's children and other attributes
			// stay as they were in the layout.
			wizardMainTable.SetAttribute("controlName", (string)(TableMainWizardHandler));			
		}

		// The Description placeholder must exist even when no description is set, because the
		// empty case is handled by removing it.
		private void UpdateDescription(XmlNode wizardLayout)
		{
			XmlNode description = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

			if (description == null)
				throw new WebPanelDesignerException(string.Format(ErrorMessages.WIZARD_MANDATORY_ACTION_NOT_EXIST, "Description"));

			// With a description, the textblock is bound to this node's description control and
			// shows the text as its caption.
			if (!string.IsNullOrEmpty(Description))
			{
				description.SetAttribute("controlName", (string)(DescriptionControlHandler));
				description.SetAttribute("caption", this.Description);
				return;
			}

			// With an empty description the textblock is removed, so the rendered wizard has no
			// empty caption row.
			description.ParentNode.RemoveChild(description);
		}

		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// The conflict list and the entry point part name are handed to
			// WebFormHelper.ReplaceControlNames, which does the renaming across the layout node.
			List<string> usedControlNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, PanelFolder.GetEntryPointPartName(false));
		}

		private List<string> GetUsedControlNames()
		{
			// These are the placeholder control names used by the wizard layout template,
			// including the layout name of the main table; they are the names the Update methods
			// above search for.
			List<String> controlsConflict = new List<string>(new string[] { 
				TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel"
			});

			return controlsConflict;
		}

		// Returns true for each of the four handled properties and throws for any other name, so
		// it never returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveLayoutObject":
					// ResponsiveLayoutObject and IconImage both come directly from the
					// WebPanelDesignerSettings of the current settings.
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;

				case "IconImage":
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().WizardIconImage;
					return true;

				case "SectionClass":
					// The section class depends on Title. With a title, the generic interface
					// class is used; without one, SectionClassWithoutTitle is used. Both are
					// resolved in the current knowledge base.
					if (!string.IsNullOrEmpty(Title))
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(ModelUtil.GetCurrentKB(), this.GetSettingsProperties<WebPanelDesignerSettings>().GenericInterface);
					}
					else
					{
						value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(ModelUtil.GetCurrentKB(), this.GetSettingsProperties<WebPanelDesignerSettings>().SectionClassWithoutTitle);
					}
					return true;

				case "AfterCompletePanelTitle":
					// Resolves AfterCompletePanel relative to the NAME property, with "" when it
					// is absent. If the result is not a WebPanel, the default title is null but
					// the property still counts as handled.
					WebPanel uiObjectInstance = SELDAZOIndexer.ResolveTypeDescriptor(AfterCompletePanel, properties.ReadString(PropertyDefs.NAME, "")) as WebPanel;
					if (uiObjectInstance != null)
					{
						value = uiObjectInstance.Description;
					}
					else
					{
						value = null;
					}
					return true;

				default:
					// Any unknown property name is reported together with the node type name, to
					// help find which node asked for it.
					throw new WebPanelDesignerException(string.Format("Node property not found. PropertyName:'{0}'. NodeType:'{1}'", propertyName, this.GetTypeDescriptor().Name));
			}
		}
	}
}
