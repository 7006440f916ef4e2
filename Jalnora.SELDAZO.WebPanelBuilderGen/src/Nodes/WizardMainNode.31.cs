/*
 * Rewrites a wizard layout XML template so that its placeholder controls, actions and wizard steps
 * user control carry the names generated for this wizard node. Action buttons, the main table and
 * the description are renamed in place, and a missing required placeholder raises a
 * WebPanelDesignerException. The step component and attributes placeholders are swapped for parsed
 * XML fragments, or removed when there is nothing to insert. The steps user control has its
 * embedded custom-properties XML rewritten to point at this node's variables. Every lookup starts
 * with "//", so it searches the whole owner document of the node passed in, and the placeholder
 * names in GetUsedControlNames match those XPath lookups.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.ResponsiveDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Wizard;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Convert = System.Convert;
using Jalnora.SELDAZO.Common.ResponsiveDesign;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.Interop.Attributes;
using Jalnora.SELDAZO.Common.Model.Property.Editors;
using Jalnora.SELDAZO.Common.Model.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Model.Run;
using Authorization = Jalnora.SELDAZO.Common.Model.Property.Editors.Authorization;
using Jalnora.SELDAZO.Common.Model.Property.ValueFormatters;
using Jalnora.SELDAZO.Common.Presentation.Model.Property;
using Jalnora.SELDAZO.Common.Presentation.Model.RichTooltips;
using Form = Jalnora.Genexus.Common.Forms.Form;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.TypeSystem;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.Menus;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesignerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Attributes.M4E;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Binding;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Repeaters;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Repeaters.CardComponent;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Nodes = Jalnora.Genexus.Common.Nodes;
using Variable = Jalnora.Genexus.Common.Entities.Variable;
using LanviRa.Resources;
using WebPanelBuilderGenResourcesIcons = Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Icons;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the hidden controls, variables and methods this node owns, each with
	// a name pattern that embeds {InternalName}. The GetPropertyValue keys used below, such as
	// "Previous", "SELDAZOWizardStepsUC", "Steps" and "StepNumber", are these declared names.
	[NodeDefinition("WizardMain", false,
		"LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("TitleClick", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("Icon", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ARRAY_WITH_INDEXER, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.ARRAY_WITH_INDEXER, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.HTML, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.UserOverridable, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.UserOverridable, "'U_WizardNext'", true)]
	[MethodDef("Cancel", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.UserOverridable, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.UserOverridable, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Callback, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.UserOverridable, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.ClientSide, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator,
		INodeGetDefaultValue, IGetCommands, IVariablesGenerator,
		IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			string stepTitle;
			XmlAttribute stepNode;
			XmlDocument UCcustomProperties;
			// Because the expression starts with "//", it matches every ucw element in the owner
			// document, not only those under wizardLayoutNode.
			foreach (XmlNode stepLayoutNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				stepNode = stepLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				// User controls without a custom-properties attribute have nothing to rebind and
				// are left untouched.
				if (stepNode == null)
				{
					continue;
				}

				// The attribute value is itself a serialized XML document, which is parsed into a
				// separate XmlDocument so its Property entries can be queried.
				stepTitle = (string)stepNode.Value;

				UCcustomProperties = new XmlDocument();
				UCcustomProperties.LoadXml(stepTitle);

				// Only the wizard steps control is rebound. Any other user control is parsed and
				// written back without changes.
				if (UserControlHasControlName(UCcustomProperties, "SELDAZOWizardSteps"))
				{
					UpdateUserControlProperty(UCcustomProperties, "ControlName", (string)GetPropertyValue("SELDAZOWizardStepsUC"));

					// The "&" prefix is added before each variable name. For example, if
					// GetPropertyValueString("Steps") returns "Steps_A", the WizardSteps value
					// becomes "&Steps_A".
					UpdateUserControlProperty(UCcustomProperties, "WizardSteps", "&" + this.GetPropertyValueString("Steps"));

					UpdateUserControlProperty(UCcustomProperties, "CurrentStep", "&" + this.GetPropertyValueString("WizardStep"));

					UpdateUserControlProperty(UCcustomProperties, "SelectedStep", "&" + this.GetPropertyValueString("StepNumber"));
				}

				// This is written back for every ucw that has the attribute, so the stored value
				// becomes the re-serialized OuterXml even when no property changed.
				stepNode.Value = UCcustomProperties.OuterXml;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			// This finds the first Property element whose Name child text is exactly
			// "ControlName".
			XmlNode nodeControlName = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			// The null-conditional operator returns false when there is no ControlName property,
			// and the check also returns false when that property has no Value child.
			if (nodeControlName?.ParentNode.SelectSingleNode("./Value") != null)
			{
				// The comparison is exact and case-sensitive on the Value element's inner text.
				return nodeControlName.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
			}
			return false;

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			// Only the first Property whose Name text equals the given name is updated.
			XmlNode nodeProperty = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			// An absent property leaves the document unchanged, so callers may name properties the
			// control does not define.
			if (nodeProperty != null)
			{
				// A null newValue is stored as an empty string.
				nodeProperty.ParentNode.SelectSingleNode("./Value").InnerText = newValue?? "";
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			// Previous, Next and Finish are required. If any of them is missing from the layout,
			// UpdateWizardActionInWebForm throws and the remaining actions are not updated.
			UpdateWizardActionInWebForm(wizardLayout, nameof(WizardActionType_Enum.Previous), (string)GetPropertyValue("Previous"), this.GetPropertyShortValueString("Previous"));
			UpdateWizardActionInWebForm(wizardLayout, nameof(WizardActionType_Enum.Next), (string)GetPropertyValue("Next"), this.GetPropertyShortValueString("Next"));
			UpdateWizardActionInWebForm(wizardLayout, nameof(WizardActionType_Enum.Finish), (string)GetPropertyValue("Finish"), this.GetPropertyShortValueString("Finish"));
			// Cancel is optional. It is renamed only when the layout still contains an action
			// whose controlName is "Cancel".
			if (HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout, nameof(WizardActionType_Enum.Cancel), (string)GetPropertyValue("Cancel"), this.GetPropertyShortValueString("Cancel"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasCancelAction()
		{
			// This works on a clone of the layout that WarningResolver returns for this node's KB
			// and location, then narrows it to the main wizard node before checking for Cancel.
			XmlDocument wizardLayout = (XmlDocument)(WarningResolver.GetUserControlLayout(ResponsiveLayoutObject.KB, ResponsiveLayoutObject.Location).Clone());
			XmlNode MainAttributesLayout = GetWizardLayoutMainNode(wizardLayout);
			return HasCancelAction(MainAttributesLayout);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// The "//" prefix makes this check span the whole document, whatever node is passed.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			// This takes the first action in the document whose controlName equals the action type
			// name, for example "Next".
			object action = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (action == null)
			{
				// The resource message is formatted with the missing action's name.
				throw new WebPanelDesignerException(MdlRes.GetMdlResource("WizardActionIsNotInLayout", new object[] { wizardAction }));
			}
			// The placeholder controlName is replaced by this node's generated control name, and
			// onClickEvent by the short value string of the same-named property.
			ResponsiveLayoutUtils.SetSingleXmlAttributes(action, "controlName", newControlName);
			ResponsiveLayoutUtils.SetSingleXmlAttributes(action, "onClickEvent", newEvent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string componentXPath;
			componentXPath = "//textblock[@controlName=\"WizardStepComponent\"]";
			// Appending string.Empty turns a null property value into "", which makes
			// ReplaceLayoutNode remove the placeholder instead of parsing it.
			string newValue = this.GetPropertyValue("WizardStepComponent") + string.Empty;
			ReplaceLayoutNode(wizardLayout, componentXPath, newValue, string.Format(MdlRes.GetObjectTypeResource("ErrorWebPanelWizardStepComponent"), "WizardStepComponent"));

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string componentXPath;
			string newValue;
			componentXPath = "//textblock[@controlName=\"Attributes\"]";
			newValue = string.Empty;
			// Without an AttributesNode child, newValue stays empty and the Attributes placeholder
			// is removed.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				// The child renders its own fragment for the given web form part, and that
				// fragment is spliced in place of the placeholder.
				newValue = (string)this.GetChildByType<AttributesNode>().GetPropertyValue(webFormPart);
			}

			ReplaceLayoutNode(wizardLayout, componentXPath, newValue, string.Format(MdlRes.GetObjectTypeResource("ErrorWebPanelWizardStepComponent"), "WizardStepComponent"));

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			XmlNode replaceNode = (XmlNode)wizardLayout.SelectSingleNode(xPath);
			XmlDocument xmlDocument;
			// Empty content means the placeholder is dropped entirely rather than replaced.
			if (String.IsNullOrEmpty(newContent))
			{
				replaceNode.ParentNode.RemoveChild(replaceNode);
				return;
			}
			// Throwing for a missing placeholder happens only on this path, when there is content
			// to insert.
			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}
			xmlDocument = new XmlDocument();
			// newContent must be well-formed XML with a single root, or LoadXml throws.
			xmlDocument.LoadXml(newContent);
			// ImportNode copies the parsed node deeply into the layout's document. A node that
			// belongs to another XmlDocument cannot be inserted directly.
			XmlNode newNode = wizardLayout.OwnerDocument.ImportNode(xmlDocument.FirstChild, true);
			// The imported fragment takes the placeholder's position among its siblings.
			replaceNode.ParentNode.ReplaceChild(newNode, replaceNode);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			// This finds the table placeholder whose controlName is "TableMainWizard".
			object wizardsGrid = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (wizardsGrid == null)
			{
				// The error message is formatted with TableMainWizadInLayoutName.
				throw new WebPanelDesignerException(string.Format(MdlRes.GetObjectTypeResource("ErrorWebPanelWizardTable"), TableMainWizadInLayoutName));
			}
			// The placeholder is renamed to the control name stored under
			// TableMainWizadInLayoutName.
			ResponsiveLayoutUtils.SetSingleXmlAttributes(wizardsGrid, "controlName", (string)GetPropertyValue(TableMainWizadInLayoutName));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateDescription(XmlNode wizardLayout)
		{
			// The description textblock must be present even when no description is set. Otherwise
			// the next check throws.
			XmlNode subtitleControl = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

			if (subtitleControl == null)
			{
				throw new WebPanelDesignerException(MdlRes.GetMdlResource("WizardActionIsNotInLayout", new object[] { "Description" }));
			}

			// An empty Description removes the subtitle textblock, so the generated form shows no
			// empty caption.
			if (String.IsNullOrEmpty(Description))
			{
				subtitleControl.ParentNode.RemoveChild(subtitleControl);
				return;
			}

			// The textblock gets both the generated control name and the description text as its
			// caption.
			ResponsiveLayoutUtils.SetSingleXmlAttributes(subtitleControl, "controlName", (string)GetPropertyValue("Description"));
			ResponsiveLayoutUtils.SetSingleXmlAttributes(subtitleControl, "caption", Description);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// These are the placeholder names this node handles itself. They are passed to
			// WebFormHelper together with the node's Name.
			List<string> usedNames = GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedNames, this.Name);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> GetUsedControlNames()
		{
			// A new list is built on each call. Each entry matches a controlName searched for
			// above, and "SELDAZOWizardSteps" is the ControlName value that UpdateUserControlSDT
			// looks for. Adding a placeholder lookup elsewhere means adding its name here too.
			return new List<string>()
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
		}
	}
}
