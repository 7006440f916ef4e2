/*
 * Rewrites the master-page XML of a web panel's abstract form by finding placeholder elements
 * through their controlName attribute and then removing them or replacing them with generated
 * content. Each Update method compiles an XPath expression and checks that the placeholder exists,
 * throwing WebPanelDesignerException with ItemNotFoundInMasterPage if it does not, before calling
 * RemoveNode or ReplaceNode with that same expression. The content table is filled with script
 * blocks produced by child nodes. The conditional-confirm text block is swapped for dialog markup
 * built from this node's own controls, or dropped when no confirmation is configured. The class
 * attributes declare, by key, the variables, events, subroutines and controls this node
 * contributes to the generated object.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

// The first argument of each attribute is the key the node uses to look the item up, and the
// quoted later string is the name in the generated object. The keys passed to this[...] in
// GenerateConditionalConfirmHiddenAbstractForm, such as TableConditionalConfirm, ButtonConfirmYes
// and ConfirmMessage, are all declared here, and ConfirmYes and ConfirmNo appear as MethodDef
// keys.
[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
[VariableDef("ActivityLogProperty")]
[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
[VariableDef("ActivityLogProperties")]
[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "Refresh", false)]
[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "Start", false)]
[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "K2BT_ModalWindow.OnClose", true)]
[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "GlobalEvents.K2BT_ModalCancelled", true)]
[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "PopOver_UC.ActivateComponent", true)]
[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "GlobalEvents.K2BT_ModalConfirmed", true)]
[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Extensible, "PopOver_UC.ClearComponent", true)]
[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
{
	// Removes the SELDAZOErrorViewer element from the master-page XML when this form does not
	// need an error view; when it does, the document is left untouched.
	private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
	{
		// Because the method returns here before any lookup, a master page that lacks the error
		// viewer goes unreported whenever the form needs an error view; the check below runs only
		// on the removal path.
		if (NeedErrorView)
			return;
		// The expression matches errorviewer elements at any depth whose controlName is
		// SELDAZOErrorViewer. Only its Expression string reaches SelectNodes, while the compiled
		// object is handed on to RemoveNode.
		XPathExpression errorViewerExpression = XPathExpression.Compile(@"//errorviewer[@controlName=""SELDAZOErrorViewer""]");
		// When nothing matches, there is nothing to remove, so the missing placeholder is reported
		// as an error instead of being silently ignored.
		if (xmlDocument.SelectNodes(errorViewerExpression.Expression).Count == 0)
		{
			throw new WebPanelDesignerException(Resources.ItemNotFoundInMasterPage);
		}
		RemoveNode(errorViewerExpression, xmlDocument);
	}

	// Fills the ContentTable placeholder with one script block for each child that implements
	// IAbstractWebFormGenerator, in the order of Children. Children that do not implement the
	// interface add nothing. If no child qualifies, the table's content is set to an empty string.
	private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
	{
		// A missing ContentTable throws before any child is asked to generate, so no generation
		// work is spent on an invalid master page.
		XPathExpression contentTableExpression = XPathExpression.Compile(@"//table[@controlName=""ContentTable""]");
		XmlNode content = xmlDocument.SelectSingleNode(contentTableExpression.Expression);
		if (content == null)
		{
			throw new WebPanelDesignerException(Resources.ItemNotFoundInMasterPage);
		}
		StringBuilder text = new StringBuilder();
		foreach (var node in Children)
		{
			if (node is IAbstractWebFormGenerator abstractWebFormGenerator)
			{
				// Each block is wrapped as ScriptStart, AbstractWebFormScriptStart, the child's
				// text, ScriptClose and ScriptEnd. For example, two qualifying children yield two
				// complete wrappers back to back, each with its own opening and closing tags.
				text.Append(GeneratedTags.ScriptStart);
				text.Append(GeneratedScripts.AbstractWebFormScriptStart);
				text.Append(abstractWebFormGenerator.GenerateAbstractAbstractForm(webFormPart));
				text.Append(GeneratedTags.ScriptClose);
				text.Append(GeneratedTags.ScriptEnd);
			}
		}
		// The node is changed in place first and then passed to ReplaceNode with the same
		// expression that located it.
		content.SetInnerXml(text.ToString());
		ReplaceNode(contentTableExpression, content, xmlDocument);
	}

	// Returns the markup for the hidden conditional-confirmation dialog, or null when
	// HasConditionalConfirm is false. The caller treats null and an empty string alike and removes
	// the placeholder.
	private string GenerateConditionalConfirmHiddenAbstractForm()
	{
		if (HasConditionalConfirm())
		{
			WebPanelDesignerSettings settings = this.FormPart.GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder conditionalConfirmHidden = new StringBuilder();
			// The helper appends to the builder using this node's control and variable entries
			// looked up by key. UniqueMethodName supplies the generated names of the ConfirmYes
			// and ConfirmNo events for the two buttons.
			WebUtils.ConditionalConfirmControlsHidden(conditionalConfirmHidden, this["TableConditionalConfirm"],
				this["Section_CondConf_Dialog"], this["Section_CondConf_DialogInner"], this["ConfirmMessage"],
				this["Confirm_Hidden_ActionsTable"], this["ButtonConfirmYes"],
				this["ButtonConfirmNo"], this.UniqueMethodName("ConfirmYes"), this.UniqueMethodName("ConfirmNo"));
			return conditionalConfirmHidden.ToString();
		}
		return null;
	}

	void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
	{
		// The contents are generated before the placeholder lookup, so they are built even on a
		// master page that will then throw.
		string conditionalConfirmContents = GenerateConditionalConfirmHiddenAbstractForm();

		XPathExpression conditionalConfirmExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
		// The existence check comes before the empty-contents check, so a master page without the
		// ConditionalConfirm text block throws even when this form has no conditional confirm.
		if (xmlDocument.SelectNodes(conditionalConfirmExpression.Expression).Count == 0)
		{
			throw new WebPanelDesignerException(Resources.ItemNotFoundInMasterPage);
		}
		// With nothing to show, the placeholder is removed rather than left in the page.
		if (String.IsNullOrEmpty(conditionalConfirmContents))
		{
			RemoveNode(conditionalConfirmExpression, xmlDocument);
			return;
		}
		XmlDocument conditionalConfirmDoc = new XmlDocument();
		// LoadXml needs the generated string to be a well-formed document with one root element,
		// otherwise it throws XmlException. That root is what replaces the placeholder.
		conditionalConfirmDoc.LoadXml(conditionalConfirmContents);
		// ImportNode is needed because a node created in a separate XmlDocument cannot be inserted
		// into another document directly. Passing true copies the whole subtree, not just the root
		// element.
		XmlNode conditionalConfirmNode = xmlDocument.ImportNode(conditionalConfirmDoc.DocumentElement, true);
		ReplaceNode(conditionalConfirmExpression, conditionalConfirmNode, xmlDocument);
	}
	// True when the form has modal controls or a SELDAZO dynamic combo with an add-item option.
	// Because || short-circuits, the combo check is skipped once modal controls are found.
	private bool ShouldGenerateHiddenItemsAbstractForm() => ContainsModalControls() || ContainsSELDAZODynamiccomboControlWithAddItem();
}
