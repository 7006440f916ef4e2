/*
 * Rewrites a wizard layout XML template so that its placeholder controls, actions and user
 * controls are bound to this wizard node's own internal control names, variables and events. Every
 * update method edits the layout node it is given in place, and the XPath queries start with "//",
 * so they search the whole owner document rather than only that subtree. Placeholders are found by
 * generic names such as "Next" or "Description" and are then renamed. A renamed placeholder can no
 * longer be found by its generic name, so each update can run only once on a layout. Placeholder
 * textblocks are swapped for generated XML or removed when there is nothing to put in them, and
 * the remaining generic control names go through a shared helper with a callback.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UI.Forms;
using Jalnora.SELDAZO.Common.UI.Interfaces;
using Jalnora.SELDAZO.Common.WebUtils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.K2BWebUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Wizard.XmlStructures;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Session;
using Jalnora.SELDAZO.WebPanelBuilderGen.Webpanel;
using Artech.UIFramework.Shared.Attributes;
using Artech.UIFramework.Shared.ICardAPI;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This Node represents a Wizard with Steps.
	/// </summary>
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "Cancel_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.internalOnly, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.internalOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.internalOnly, "Description_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.internalOnly, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.internalOnly, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.internalOnly, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.internalOnly, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.internalOnly, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.internalOnly, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.internalOnly, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.internalOnly, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.internalOnly, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.internalOnly, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.internalOnly, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_WizardNext'", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.internalOnly, "WizardStep_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.userOnly, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.internalOnly, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.internalOnly, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.internalOnly, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.internalOnly, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.internalOnly, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			// The absolute "//ucw" path visits every ucw element in the owner document, not just
			// the descendants of wizardLayoutNode.
			foreach (XmlNode currentNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				// The attribute holds a whole serialized XML document of user control properties,
				// and ucw elements without it are skipped.
				XmlAttribute xmlAttribute = (XmlAttribute)currentNode.Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				if (xmlAttribute != null)
				{
					string customControlName = xmlAttribute.Value;
					XmlDocument xmlDocument = new XmlDocument();
					// LoadXml throws an XmlException if the attribute value is not well-formed
					// XML, which aborts the whole update.
					xmlDocument.LoadXml(customControlName);
					// Only the steps user control is rebound, matched by the exact value of its
					// ControlName property.
					if (UserControlHasControlName(xmlDocument, "K2BWizardSteps"))
					{
						// ControlName takes the internal name, and the three bindings take a
						// variable name prefixed with "&"; for example, a variable named
						// Steps_Wizard1 gives WizardSteps the value "&Steps_Wizard1".
						UpdateUserControlProperty(xmlDocument, "ControlName", XpatternDesignerHelper.GetInternalName(this, "K2BWizardStepsUC"));
						UpdateUserControlProperty(xmlDocument, "WizardSteps", "&" + XpatternDesignerHelper.GetVariableName(this, "Steps"));
						UpdateUserControlProperty(xmlDocument, "CurrentStep", "&" + XpatternDesignerHelper.GetVariableName(this, "WizardStep"));
						UpdateUserControlProperty(xmlDocument, "SelectedStep", "&" + XpatternDesignerHelper.GetVariableName(this, "StepNumber"));
					}
					// The document is serialized back even when nothing was changed, so the
					// attribute text of other user controls may be reformatted by OuterXml.
					xmlAttribute.Value = xmlDocument.OuterXml;
				}
			}
		}

		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			// Matches the first Property whose Name text is exactly "ControlName", in document
			// order.
			XmlNode xmlNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (xmlNode == null)
			{
				return false;
			}
			// A Property with no Value child is treated as a non-match.
			if (xmlNode.ParentNode.SelectSingleNode("./Value") == null)
			{
				return false;
			}
			// string.Equals with no comparison argument is ordinal and case-sensitive, so
			// "k2bwizardsteps" does not match.
			return string.Equals(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText, controlName);
		}

		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
			// The property name is placed inside a single-quoted XPath literal, so callers pass
			// plain names. A property that is absent is silently left untouched.
			XmlNode xmlNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
			if (xmlNode != null)
			{
				// A null newValue is written as empty text rather than leaving the old value.
				xmlNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}
		}

		/// <summary>
		/// Update Wizard Standard Actions in WebForm.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			// Previous, Next and Finish are mandatory: UpdateWizardActionInWebForm throws if any
			// of them is missing from the layout.
			this.UpdateWizardActionInWebForm(wizardLayout, "Previous", XpatternDesignerHelper.GetInternalName(this, "Previous"), this.GetUserEventName("Previous"));
			this.UpdateWizardActionInWebForm(wizardLayout, "Next", XpatternDesignerHelper.GetInternalName(this, "Next"), this.GetUserEventName("Next"));
			this.UpdateWizardActionInWebForm(wizardLayout, "Finish", XpatternDesignerHelper.GetInternalName(this, "Finish"), this.GetUserEventName("Finish"));
			// Cancel is optional. The check runs before Cancel is renamed, because HasCancelAction
			// looks for the literal generic name "Cancel".
			if (this.HasCancelAction(wizardLayout))
			{
				this.UpdateWizardActionInWebForm(wizardLayout, "Cancel", XpatternDesignerHelper.GetInternalName(this, "Cancel"), this.GetUserEventName("Cancel"));
			}
		}

		/// <summary>
		/// Determines whether [has cancel action].
		/// </summary>
		/// <returns></returns>
		private bool HasCancelAction()
		{
			// Reads the stored responsive layout web form part for this node's key into a new
			// XmlDocument, so this overload inspects the saved layout rather than one being
			// edited.
			XmlDocument wizardLayout = WebFormPartHelpers.GetWebFormPart(ResponsiveLayoutObject.ResponsiveLayout, base.Node.Key).ToXmlDocument();
			XmlNode wizardLayoutMainNode = this.GetWizardLayoutMainNode(wizardLayout);
			return this.HasCancelAction(wizardLayoutMainNode);
		}

		/// <summary>
		/// Determines whether [has cancel action] [the specified wizard layout].
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <returns></returns>
		private bool HasCancelAction(XmlNode wizardLayout)
		{
			// Only the generic name is matched, so this returns false once the Cancel action has
			// been renamed to its internal name.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		/// <summary>
		/// Updates the wizard action in web form.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <param name="wizardAction">The wizard action.</param>
		/// <param name="newControlName">New name of the control.</param>
		/// <param name="newEvent">The new event.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException"></exception>
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
		{
			// Selects the first action carrying the generic placeholder name anywhere in the
			// document.
			XmlElement node = (XmlElement)wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
			if (node == null)
			{
				throw new WebPanelDesignerException(ExceptionMessages.StandardActionNotFound + wizardAction);
			}
			// Both attributes are overwritten, so the action now points to this node's internal
			// control and its user event name.
			node.SetAttribute("controlName", newControlName);
			node.SetAttribute("onClickEvent", newEvent);
		}

		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			// The step component placeholder is swapped for the markup GetActionValue builds from
			// the internal control name. If that markup is empty, ReplaceLayoutNode removes the
			// placeholder instead.
			string xpathToNodetoReplace = "//textblock[@controlName=\"WizardStepComponent\"]";
			string newContent = GetActionValue(XpatternDesignerHelper.GetInternalName(this, "WizardStepComponent"), string.Empty);
			this.ReplaceLayoutNode(wizardLayout, xpathToNodetoReplace, newContent, ExceptionMessages.NodeObjectIsNotFound + "WizardStepComponent");
		}

		/// <summary>
		/// Updates the attributes.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <param name="webFormPart">The web form part.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException">
		/// </exception>
		private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
		{
			string xpathToNodetoReplace = "//textblock[@controlName=\"Attributes\"]";
			string newContent = string.Empty;
			// Attribute markup is built only when the node has an AttributesNode child. Otherwise
			// newContent stays empty and the Attributes placeholder is removed from the layout.
			if (base.GetChildByType<AttributesNode>() != null)
			{
				newContent = CreateAttributesActions(base.GetChildByType<AttributesNode>(), webFormPart);
			}
			this.ReplaceLayoutNode(wizardLayout, xpathToNodetoReplace, newContent, ExceptionMessages.NodeObjectIsNotFound + "WizardStepComponent");
		}

		/// <summary>
		/// Replaces the layout node.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <param name="xPath">The x path.</param>
		/// <param name="newContent">Content of the new.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException"></exception>
		private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
		{
			// Empty content means the placeholder is dropped: the first match is detached from its
			// parent and nothing is inserted.
			if (string.IsNullOrEmpty(newContent))
			{
				wizardLayout.SelectSingleNode(xPath).ParentNode.RemoveChild(wizardLayout.SelectSingleNode(xPath));
				return;
			}
			// Non-empty content requires the placeholder to exist; otherwise errorMessage is
			// raised as a WebPanelDesignerException.
			if (wizardLayout.SelectNodes(xPath).Count == 0)
			{
				throw new WebPanelDesignerException(errorMessage);
			}
			XmlDocument xmlDocument = new XmlDocument();
			// newContent must be well-formed XML. Only the first child of the parsed document is
			// carried over, so any further top-level nodes are ignored.
			xmlDocument.LoadXml(newContent);
			// ImportNode deep-copies the node into the layout's owner document. A node belonging
			// to another XmlDocument cannot be inserted directly.
			XmlNode xmlNode = wizardLayout.OwnerDocument.ImportNode(xmlDocument.FirstChild, true);
			// Only the first matching placeholder is replaced; any later matches keep their
			// generic name.
			wizardLayout.SelectSingleNode(xPath).ParentNode.ReplaceChild(xmlNode, wizardLayout.SelectSingleNode(xPath));
		}

		/// <summary>
		/// Updates the main table.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException"></exception>
		private void UpdateMainTable(XmlNode wizardLayout)
		{
			// The main table is located by its generic controlName and renamed to the internal
			// name derived from TableMainWizadInLayoutName, the same name used in the error
			// message.
			XmlElement node = (XmlElement)wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
			if (node == null)
			{
				throw new WebPanelDesignerException(ExceptionMessages.MainTableNotFound + TableMainWizadInLayoutName);
			}
			node.SetAttribute("controlName", XpatternDesignerHelper.GetInternalName(this, TableMainWizadInLayoutName));
		}

		/// <summary>
		/// Updates the description.
		/// </summary>
		/// <param name="wizardLayout">The wizard layout.</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException"></exception>
		private void UpdateDescription(XmlNode wizardLayout)
		{
			// A missing Description textblock is an error even when the description is empty,
			// because the template is expected to always contain it.
			XmlElement xmlNode = (XmlElement)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (xmlNode == null)
			{
				throw new WebPanelDesignerException(ExceptionMessages.StandardActionNotFound + "Description");
			}
			// With a description, the textblock gets the internal name and the description as
			// caption. Without one, the textblock is removed so no empty caption is rendered.
			if (!string.IsNullOrEmpty(this.Description))
			{
				xmlNode.SetAttribute("controlName", XpatternDesignerHelper.GetInternalName(this, "Description"));
				xmlNode.SetAttribute("caption", this.Description);
			}
			else
			{
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
			}
		}

		/// <summary>
		/// Replaces the control names.
		/// </summary>
		/// <param name="wizardLayoutDoc">The wizard layout doc.</param>
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
			// Passes the layout, the list of generic names and ReplaceUpdateControlNames as a
			// callback to WebFormHelper.ReplaceControlNames, which drives the renaming of any
			// controls still carrying those names.
			List<string> usedControlNames = this.GetUsedControlNames();
			WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, new ReplaceControlNamesFunction(this.ReplaceUpdateControlNames));
		}

		private List<string> GetUsedControlNames()
		{
			// Holds the generic placeholder names the wizard template uses. A new placeholder
			// added to the template needs its name here to be included in the final renaming pass.
			return new List<string>(new string[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "K2BWizardSteps", "Previous", "Next", "Finish", "Cancel" });
		}
	}
}
