/*
 * Rewrites the XML layout of a wizard so that its placeholder elements, found by their controlName
 * attribute, point at the names and events generated for this node. Every method takes the wizard
 * layout node and searches with XPath expressions that begin with "//", so each match is looked up
 * across the whole owner document. Required placeholders that are missing raise
 * WebPanelDesignerException. Because the placeholders are renamed in place, a second pass over the
 * same layout no longer finds them by their original names.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structures;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Commands.Node;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebForm.Layout;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys declared by these attributes, such as "Next", "Steps" or "WizardStepComponent", are
	// the keys the methods below pass to GetControlName, GetMethodName and GetVariableName, each
	// paired with a name template built on {InternalName}.
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Description_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.SingleControlContainer, ControlVisibilityType_Enum.ProtectedInInterface, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.SingleControlContainer, ControlVisibilityType_Enum.ProtectedInInterface, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Finish_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "Icon_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.ProtectedInInterface, "TitleCell_Title_{InternalName}", true)]

	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]

	[VariableDef("AuxIndex", VariableVisibilityType_Enum.ProtectedInInterface, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.ProtectedInInterface, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.ProtectedInInterface, "WizardStep_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.ProtectedInInterface, "Step_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.ProtectedInInterface, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ProtectedInInterface, "WizardData_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.ProtectedInInterface, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.ProtectedInInterface, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.ProtectedInInterface, "IsValid_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.ProtectedInInterface, "IncreaseStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.ProtectedInInterface, "Steps_{InternalName}", true)]

	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	public partial class WizardMainNode : BaseDesignerNode,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
    {
	    // Finds every ucw element in the document whose PATTERN_ELEMENT_CUSTOM_PROPERTIES
	    // attribute holds an embedded XML property list, parses it, binds the wizard steps control
	    // to this node's control and variables, and writes the list back as the attribute value.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
	    {
		    XmlDocument customPropertiesDoc = null;
		    foreach (XmlNode xmlNode in wizardLayoutNode.SelectNodes("//ucw"))
		    {
			    XmlAttribute customProperties = xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			    if (customProperties != null)
			    {
				    var customPropertiesStr = customProperties.Value;
				    customPropertiesDoc = new XmlDocument();
				    // LoadXml throws on text that is not well-formed XML, which stops the loop
				    // with the earlier ucw elements already rewritten.
				    customPropertiesDoc.LoadXml(customPropertiesStr);

				    // Only the wizard steps user control gets these bindings; other user controls
				    // are parsed and written back without property changes.
				    if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
				    {
					    UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlName("SELDAZOWizardStepsUC"));
					    UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", string.Join("&", GetVariableName("Steps")));
					    UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", string.Join("&", GetVariableName("WizardStep")));
					    UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", string.Join("&", GetVariableName("StepNumber")));
				    }

				    // Written back even when nothing changed, and since PreserveWhitespace
				    // defaults to false, insignificant whitespace from the original attribute text
				    // is dropped.
				    customProperties.Value = customPropertiesDoc.OuterXml;
			    }	
		    }
	    }


	    // Looks at the first Property whose Name text is exactly ControlName and compares its
	    // Value text with controlName, case-sensitively; for example
	    // <Property><Name>ControlName</Name><Value>SELDAZOWizardSteps</Value></Property> gives
	    // true. A missing Name or Value gives false.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
	    {
			XmlNode nameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (nameNode == null)
			{
				return false;
			}

			XmlNode valueNode = nameNode.ParentNode.SelectSingleNode("./Value");
			if (valueNode == null)
			{
				return false;
			}

			return valueNode.InnerText == controlName;
	    }

	    // Sets the Value text of the first Property whose Name matches; when no such property
	    // exists the document is left unchanged, and a null newValue is stored as an empty string.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
	    {
		    XmlNode node = customPropertiesDoc.SelectSingleNode($"//Property/Name[text()='{property}']");
		    if (node != null)
		    {
			    node.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? string.Empty;
		    }
	    }

	    // Previous, Next and Finish must exist in the layout or UpdateWizardActionInWebForm
	    // throws. Cancel is checked first because it is the one optional action.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateWizardStandardActions(XmlNode wizardLayout)
	    {
		    UpdateWizardActionInWebForm(wizardLayout, "Previous", GetControlName("Previous"), GetMethodName("Previous"));
		    UpdateWizardActionInWebForm(wizardLayout, "Next", GetControlName("Next"), GetMethodName("Next"));
		    UpdateWizardActionInWebForm(wizardLayout, "Finish", GetControlName("Finish"), GetMethodName("Finish"));

		    if (HasCancelAction(wizardLayout))
		    {
			    UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetControlName("Cancel"), GetMethodName("Cancel"));
		    }
	    }

	    // Reads the web form layout of the web panel itself rather than a layout passed in, so
	    // callers can ask about the Cancel action without holding the wizard layout.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private bool HasCancelAction()
	    {
		    XmlDocument layout = ResponsiveLayoutObject.GetLayout(WebPanelPart.WebFormScope).LayoutDocument;
		    XmlNode wizardLayout = GetWizardLayoutMainNode(layout);
		    return HasCancelAction(wizardLayout);
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private bool HasCancelAction(XmlNode wizardLayout)
	    {
			// Matches only the placeholder name "Cancel", so it reports true only while that
			// action has not yet been renamed.
			return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
	    }

	    // Rebinds the first action element with the given placeholder controlName to the generated
	    // control name and click event. It throws with the action name in the message when the
	    // placeholder is absent.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
	    {
		    object wizardActionNode = wizardLayout.SelectSingleNode($"//action[@controlName=\"{wizardAction}\"]");

		    if (wizardActionNode == null)
		    {
			    throw new WebPanelDesignerException(string.Format(ResponsiveMaster.Exception_MasterPageNotCompatible, wizardAction));
		    }

		    ((XmlElement)wizardActionNode).SetAttribute("controlName", newControlName);
		    ((XmlElement)wizardActionNode).SetAttribute("onClickEvent", newEvent);
	    }

	    // When GetControlName returns null or empty, the step component placeholder is removed;
	    // otherwise that string is parsed as XML by ReplaceLayoutNode and replaces the
	    // placeholder.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateWizardStepComponent(XmlNode wizardLayout)
	    {
			string xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
		    string newContent = GetControlName("WizardStepComponent") ?? string.Empty;

		    ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(WizardMainLayout.Error.WizardStepComponent_No_Matching_Layout_Node, "WizardStepComponent"));
	    }

		// Content comes from the AttributesNode child, if any, as layout markup for the given web
		// form. With no such child the content stays empty and the Attributes placeholder is
		// removed from the layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart) {
		    string xPath = "//textblock[@controlName=\"Attributes\"]";
			var newContent = string.Empty;
			var node = GetChildByType<AttributesNode>();
			if (node != null) {
		    newContent = node.GetAttributeLayout(webFormPart);
			}


			ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(WizardMainLayout.Error.WizardStepComponent_No_Matching_Layout_Node, "WizardStepComponent"));
	    }

	    // Empty content removes the placeholder. Otherwise at least one match must exist before
	    // parsing, so a missing placeholder is reported even when the content itself is malformed.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
	    {
		    if (newContent.IsNullOrEmpty())
		    {
			    RemoveLayoutNode(xPath, wizardLayout);
		    }
		    else
		    {
			    if (wizardLayout.SelectNodes(xPath).Count == 0)
			    {
				    throw new WebPanelDesignerException(errorMessage);
			    }

			    XmlDocument newContentXmlDocument = new XmlDocument();
			    newContentXmlDocument.LoadXml(newContent);

			    // The parsed element belongs to a separate XmlDocument and must be imported deeply
			    // into the layout's document before it can be inserted there.
			    XmlNode importedNode = wizardLayout.OwnerDocument.ImportNode(newContentXmlDocument.DocumentElement, true);
			    ReplaceNode(xPath, importedNode, wizardLayout);
		    }
	    }

	    // Only the controlName of the main wizard table changes; its rows and children stay as
	    // they are. The lookup uses the literal "TableMainWizard", while the error message and the
	    // new name use TableMainWizadInLayoutName.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateMainTable(XmlNode wizardLayout)
	    {
		    object table = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		    if (table == null)
		    {
			    throw new WebPanelDesignerException(string.Format(ResponsiveMaster.Exception_MasterPageNotCompatible, TableMainWizadInLayoutName));
		    }

		    ((XmlElement)table).SetAttribute("controlName", GetControlName(TableMainWizadInLayoutName));
	    }

		// The Description placeholder must exist even when it ends up removed, so a layout without
		// it fails whether or not a description is set.
		[MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateDescription(XmlNode wizardLayout)
	    {
			XmlNode descriptionNode = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
			if (descriptionNode == null)
			{
				throw new WebPanelDesignerException(string.Format(ResponsiveMaster.Exception_MasterPageNotCompatible, "Description"));
			}

			// With an empty Description the textblock is removed from its parent; otherwise it is
			// renamed and gets the text as caption, so a Description of "Enter data" yields
			// caption="Enter data".
			if (Description.IsNullOrEmpty())
			{
				descriptionNode.ParentNode.RemoveChild(descriptionNode);
			}
			else
			{
				((XmlElement)descriptionNode).SetAttribute("controlName", GetControlName("Description"));
				((XmlElement)descriptionNode).SetAttribute("caption", Description);
			}
		}
	}
}
