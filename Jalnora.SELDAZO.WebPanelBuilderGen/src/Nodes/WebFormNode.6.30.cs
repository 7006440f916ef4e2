/*
 * Rewrites an XML form document by finding placeholder nodes with XPath and filling or replacing
 * them with markup built by this node and its children. Content rows come from each child that
 * implements IAbstractWebFormGenerator. The ConditionalConfirm and HiddenItems text blocks are
 * either swapped for generated markup or passed to AddKBObjectNode when there is nothing to
 * generate. Extra HTML sections are appended under the root element. Every generated string is
 * parsed into its own XmlDocument and imported into the target document before insertion, because
 * XmlDocument rejects a node that belongs to another document.
 */
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Handlers;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common.Objects;

using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Handlers.Rules;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.Architecture.Common.Collections.Generic;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Utilities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Framework.IO;
using Jalnora.SELDAZO.Common.Helpers.Troubleshooting;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Services.Compare;
using Jalnora.Common.Framework.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enum;
using Jalnora.SELDAZO.Common.Helpers.HTML;
using Jalnora.SELDAZO.Common.HTML;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Conditional Confirm
	[ControlDef("ButtonConfirmYes", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "TableConditionalConfirm", true)]

	// Refresh Page
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]

	[MethodDef("ConfirmNo", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Native, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]

	// Conditional Confirm
	[MethodDef("ConfirmYes", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Native, "'ConfirmYes'", true)]

	// Popover
	[MethodDef("PopOverActivateComponent", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Partially, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Partially, "PopOver_UC.ClearComponent", true)]

	// Wizard
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Native, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "PopOver_UC", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	// ExtControls
	[ControlDef("PopOverWebComponent", ControlType_Enum.SelfGenerated, ControlVisibilityType_Enum.Generator, "PopOver_WC", true)]

	// QinU
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.Common, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.Common, "TrnContext", false)]

	// Toolbar
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.Common, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ForceGeneration, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.ForceGeneration, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Common, "TrnContextAtt", false)]
	// Timezone
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Common, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Common, "ServerNowVariable", true)]

	// Filtering
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Common, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.Common, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.ForceGeneration, "GridState", true)]

	// ActivityLog
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.ForceGeneration, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.ForceGeneration, "ActivityList", true)]

	// Conditional Confirm
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Common, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Common, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ForceGeneration, "ConfirmationSubId", true)]

	// LineSeparatorControl
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Common, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.Common, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ForceGeneration, "LineSeparatorControlsList", true)]

	// CH (CONTextualHelp)
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ForceGeneration, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Common, "ControlsListItem", true)]

	// Wizard
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.Common, "WizardData", true)]

	// GridCustomization
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.Common, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Common, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.Common, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.Common, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.Common, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.Common, "GridColumn", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Partially, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.Partially, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Common, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Common, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Common, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	// Wizard
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.Common, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.Common, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", VariableVisibilityType_Enum.Common, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Common, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Common, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Common, "WizardItemInCollection", true)]

	// PopOver
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Common, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Common, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Common, "PopOverSelectedUrl", true)]


	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Fills the first table whose controlName is ContentTable with one row fragment per
		// generating child, then hands that XPath and the filled node to ReplaceNode. If no table
		// matches, it throws before changing anything.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The expression is compiled on a navigator, but only its Expression string is used
			// for the lookup. The same compiled object is then passed to ReplaceNode so that both
			// calls find the same node.
			XPathExpression xPathForm = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");

			// SelectSingleNode returns only the first match in document order, so any later
			// ContentTable tables are left unchanged.
			XmlNode nodeFormContent = xmlDocument.SelectSingleNode(xPathForm.Expression);
			if (nodeFormContent == null)
				throw new WebPanelDesignerException("Can't find XML node in iAction to add extensible controls lines");

			StringBuilder strBuilder = new StringBuilder();
			// Children are visited in order, and only those that implement
			// IAbstractWebFormGenerator add markup. For example, children [generator A, plain
			// node, generator B] produce A's fragment followed by B's, each wrapped in sTr before
			// it and sTdStartTr plus sEndTdTr after it.
			foreach (BaseDesignerNode childNode in Children)
			{
				if (childNode is IAbstractWebFormGenerator)
				{
					strBuilder.Append(sTr);
					strBuilder.Append((childNode as IAbstractWebFormGenerator).GetWebContent(webFormPart));
					strBuilder.Append(sTdStartTr);
					strBuilder.Append(sEndTdTr);
				}
			}

			// Setting InnerXml discards the table's existing children and parses the new string.
			// If no child qualifies, the string is empty and the table is left with no content. A
			// fragment that is not well-formed makes this assignment throw an XmlException.
			nodeFormContent.InnerXml = strBuilder.ToString();
			ReplaceNode(xPathForm, nodeFormContent, xmlDocument);
		}

		// Builds the hidden confirmation dialog markup from the hidden names of its table,
		// sections, message, actions table and yes/no buttons, plus the internal names of the
		// ConfirmYes and ConfirmNo methods. It returns null when HasConditionalConfirm is false,
		// and the caller relies on that null to choose the AddKBObjectNode path.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				(Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder strBuilder = new StringBuilder();
				// The arguments are positional, so their order must match the parameter order of
				// GenerateConditionalConfirmHiddenGXObjects. ConfirmMessage is the only argument
				// fetched through GetHiddenAsStringVar instead of GetHidden.
				strBuilder.Append(GenerateConditionalConfirmHiddenGXObjects(GetHidden("TableConditionalConfirm"), GetHidden("Section_CondConf_Dialog"), GetHidden("Section_CondConf_DialogInner"), GetHiddenAsStringVar("ConfirmMessage"), GetHidden("Confirm_Hidden_ActionsTable"), GetHidden("ButtonConfirmYes"), GetHidden("ButtonConfirmNo"), ConfirmYes.InternalName, ConfirmNo.InternalName));

				return strBuilder.ToString();
			}

			return null;
		}

		// Replaces the ConditionalConfirm text block with the generated dialog markup, or falls
		// back to AddKBObjectNode when no markup was produced. A missing placeholder is treated as
		// an error rather than skipped.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is generated before the placeholder check, so HasConditionalConfirm and
			// the hidden-name lookups still run even when the method later throws.
			string hiddenItems = GenerateConditionalConfirmHiddenAbstractForm();

			XmlDocument innerxmlDocument;
			XmlNode innerNode;
			XPathExpression xpathConditionalConfirm = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The existence check uses a node count so the method can throw before any change is
			// made to the document.
			if (xmlDocument.SelectNodes(xpathConditionalConfirm.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("There is no ConditionalConfirm in Abstract Form.");
			}

			// IsNullOrEmpty covers both the null returned when there is no conditional confirm and
			// an empty generated string. Either case takes the same AddKBObjectNode branch and
			// exits.
			if (string.IsNullOrEmpty(hiddenItems))
			{
				AddKBObjectNode(xpathConditionalConfirm, xmlDocument);
				return;
			}

			innerxmlDocument = new XmlDocument();
			// LoadXml needs the generated string to have exactly one root element. Only that root
			// element is imported and used as the replacement node.
			innerxmlDocument.LoadXml(hiddenItems);
			// The deep import copies the whole dialog subtree into xmlDocument. Without it,
			// ReplaceNode would receive a node owned by innerxmlDocument.
			innerNode = xmlDocument.ImportNode(innerxmlDocument.DocumentElement, true);
			ReplaceNode(xpathConditionalConfirm, innerNode, xmlDocument);
		}

		// Hidden items are generated only for container nodes. For any other node, the HiddenItems
		// placeholder goes through AddKBObjectNode instead.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return IsContainer;
		}

		// Replaces the HiddenItems text block with an invisible container table, the popover
		// controls and an open KB block named HiddenItems. As with ConditionalConfirm, a missing
		// placeholder throws before anything is changed.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathHiddenItems = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(xpathHiddenItems.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Can't find XML node in iAction to add hidden items");
			}

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				AddKBObjectNode(xpathHiddenItems, xmlDocument);
				return;
			}

			StringBuilder hiddenItemsPopOver = new StringBuilder();

			// The table uses the hidden name of Table_LineSeparator_ContextHelp_Container and is
			// given the LanviRaTable_Invisible class.
			hiddenItemsPopOver.Append(GetTableTag(GetHidden("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (IsContainer)
			{
				hiddenItemsPopOver.Append(GetAbstractPopOverControls());
			}
			hiddenItemsPopOver.Append(GetOpenKB("HiddenItems"));

			XmlDocument innerxmlDocument = new XmlDocument();
			innerxmlDocument.LoadXml(hiddenItemsPopOver.ToString());
			// Only the parsed document's root element is imported, so any top-level sibling
			// produced by the concatenation would not reach the target.
			XmlNode innerNode = xmlDocument.ImportNode(innerxmlDocument.DocumentElement, true);
			ReplaceNode(xpathHiddenItems, innerNode, xmlDocument);
		}

		// Appends each string in htmlFormSections as a new last child of the root element, in
		// enumeration order. Each string is parsed on its own and must have a single root element,
		// otherwise LoadXml throws and sections already appended stay in place. An empty
		// collection leaves the document unchanged.
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string strSection in htmlFormSections)
			{
				XmlDocument innerxmlDocument = new XmlDocument();
				innerxmlDocument.LoadXml(strSection);
				XmlNode innerNode = xmlDocument.ImportNode(innerxmlDocument.DocumentElement, true);
				// AppendChild adds sections after all existing root children, so earlier sections
				// come before later ones. For example, sections S1 and S2 end up as the last two
				// children, in that order.
				xmlDocument.DocumentElement.AppendChild(innerNode);
			}
		}
	}
}
