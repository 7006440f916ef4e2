/*
 * Fills named placeholder elements in an XML form document with markup generated for the abstract
 * web form. Each update method finds its placeholder with an XPath query and throws
 * WebPanelDesignerException when it is missing. It then replaces the placeholder's inner XML with
 * newly built text or clears it. The content table takes the concatenated HTML of child nodes that
 * implement IAbstractWebFormGenerator. The conditional-confirm textblock takes a parsed dialog
 * fragment, and the hidden-items textblock takes pop-over and LanviRa control markup. The methods
 * share only the document passed in and this node's children, and none depends on another having
 * run first.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using System.Collections.Generic;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridStateNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Environment;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AuxForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exceptions;
using System.Text;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonNodes.ActivityLog;
using Jalnora.SELDAZO.ObjectDesigner.Commands.NewCommands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Node metadata: the node is registered as "WebForm" with its caption taken from the Title
	// property, and it declares the events, variables and controls it contributes to the generated
	// object. Three filter variables carry an {InternalName} token in their generated names, and
	// several entries pass false as a final argument while the rest leave it out.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false),
	MethodDef("Start", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "Start", false),
	MethodDef("UserWizardConfirm", MethodType_Enum.EVENT_USER, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'"),
	MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPUBLIC, "GlobalEvents.SELDAZO_WizardConfirm"),
	MethodDef("RefreshPage", MethodType_Enum.EVENT_USER, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false),
	MethodDef("OpenPage", MethodType_Enum.EVENT_USER, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false),
	MethodDef("StartPage", MethodType_Enum.EVENT_USER, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false),
	MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "GlobalEvents.K2BT_ModalConfirmed"),
	MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "GlobalEvents.K2BT_ModalCancelled"),
	MethodDef("PopOverClearComponent", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "PopOver_UC.ClearComponent"),
	MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "PopOver_UC.ActivateComponent"),
	MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "K2BT_ModalWindow.OnClose"),
	VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PUBLIC, "ModalEventReturnValues"),
	MethodDef("ConfirmNo", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPUBLIC, "'ConfirmNo'"),
	MethodDef("ConfirmYes", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPUBLIC, "'ConfirmYes'"),
	MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPUBLIC, "K2BT_ConfirmDialog.OnOKClicked"),
	MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPUBLIC, "K2BT_ConfirmDialog.OnCancelClicked"),
	MethodDef("Refresh", MethodType_Enum.EVENT_GLOBAL, MethodVisibilityType_Enum.EVENTPRIVATE, "Refresh", false),
	VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PUBLIC, "ModalEventProgramName"),
	VariableDef("ActivityLogProperty"),
	VariableDef("HttpRequest", VariableVisibilityType_Enum.PUBLIC, "HttpRequest", false),
	VariableDef("Session"),
	VariableDef("TrnContext", VariableVisibilityType_Enum.PUBLIC, "TrnContext", false),
	VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PUBLIC, "TrnContextAtt", false),
	VariableDef("Message", VariableVisibilityType_Enum.PUBLIC, "Message", false),
	VariableDef("WizardData", VariableVisibilityType_Enum.PUBLIC, "WizardData"),
	VariableDef("InCollection", VariableVisibilityType_Enum.PRIVATE, "InCollection"),
	VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PUBLIC, "ServerDateVariable"),
	VariableDef("Guid"),
	VariableDef("OutFile"),
	VariableDef("Window", VariableVisibilityType_Enum.PUBLIC, "Window", false),
	VariableDef("ActivityLogProperties"),
	VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PUBLIC, "ConfirmMessage"),
	VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PUBLIC, "ConfirmationRequired"),
	VariableDef("ActivityListItem", VariableVisibilityType_Enum.PRIVATE, "ActivityListItem"),
	VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PRIVATE, "ConfirmationSubId"),
	VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsList"),
	VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsListItem"),
	VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PUBLIC, "GridColumnSelectedByDefault"),
	VariableDef("GridColumn", VariableVisibilityType_Enum.PUBLIC, "GridColumn"),
	VariableDef("GridState", VariableVisibilityType_Enum.PRIVATE, "GridState"),
	VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PUBLIC, "GridStateFilterValue"),
	VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PUBLIC, "ServerNowVariable"),
	VariableDef("ActivityList", VariableVisibilityType_Enum.PRIVATE, "ActivityList"),
	VariableDef("StepCompleted", VariableVisibilityType_Enum.PUBLIC, "WizardStepCompleted"),
	VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PUBLIC, "WizardMainSDT"),
	VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PUBLIC, "ModalWindowOrigin"),
	VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PUBLIC, "MultipleFilterItem_{InternalName}"),
	VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PUBLIC, "SELDAZOFilterValuesSDT_{InternalName}"),
	VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PUBLIC, "SELDAZOFilterValuesSDTItem_{InternalName}"),
	VariableDef("ColumnTitle", VariableVisibilityType_Enum.PUBLIC, "ColumnTitle"),
	VariableDef("SavedGridView", VariableVisibilityType_Enum.PUBLIC, "SavedGridView"),
	VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PUBLIC, "PopOverControls"),
	VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PUBLIC, "PopOverControlsItem"),
	VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PUBLIC, "PopOverSelectedUrl"),
	VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PRIVATE, "MultiRowCurrentIndex"),
	ControlDef("ModalWindow", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow"),
	ControlDef("ConditionalConfirmDialog", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog"),
	ControlDef("PopOverWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "PopOver_WC"),
	ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Table_LineSeparator_ContextHelp_Container"),
	VariableDef("AttributeName", VariableVisibilityType_Enum.PUBLIC, "AttributeName"),
	VariableDef("CurrentColumn", VariableVisibilityType_Enum.PUBLIC, "CurrentColumn"),
	VariableDef("GridConfiguration", VariableVisibilityType_Enum.PUBLIC, "GridConfiguration"),
	VariableDef("GridStateKey", VariableVisibilityType_Enum.PUBLIC, "GridStateKey"),
	VariableDef("FoundColumn", VariableVisibilityType_Enum.PUBLIC, "FoundColumn"),
	ControlDef("ModalWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindowComponent"),
	VariableDef("GridColumns", VariableVisibilityType_Enum.PUBLIC, "GridColumns"),
	ControlDef("PopOverSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "PopOver_Section"),
	VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PUBLIC, "WizardItemIndex"),
	ControlDef("PopOverUserControlName", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "PopOver_UC"),
	VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PUBLIC, "WizardItemInCollection"),
	ControlDef("LineSeparatorUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "LineSeparatorUserControl"),
	ControlDef("ContextHelpUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "ContextHelpUserControl"),
	VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PRIVATE, "ControlsList"),
	VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PUBLIC, "ControlsListItem")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region UpdateChildrenContent
		// Rebuilds the ContentTable placeholder from the children's abstract HTML. NoInlining
		// stops the JIT from inlining this method into its callers, and the other update and
		// helper methods here carry the same attribute.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XmlNode targetNode;
			StringBuilder sb;

			XPathExpression expression;
			// The expression matches a table at any depth whose controlName attribute is exactly
			// ContentTable.
			expression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			targetNode = (XmlNode)Evaluator.EvaluateNavigator(xmlDocument, XPathEvaluatorExtension.ToString(expression));
			// A null result means the document has no such table, and generation stops with an
			// exception instead of skipping the content.
			if (targetNode == null) throw new WebPanelDesignerException(Resources.GetString(Resources.SELDAZOException.TARGETNODE_NULL));

			sb = new StringBuilder();
			// Children are visited in the order this node's enumerator yields them, and the
			// enumerator is disposed when the loop ends.
			using (IEnumerator<BaseDesignerNode> enNodes = this.GetEnumerator())
			{
				while (enNodes.MoveNext())
				{
					BaseDesignerNode childNode1 = (BaseDesignerNode)enNodes.Current;
					// Children that do not implement IAbstractWebFormGenerator are skipped and add
					// nothing to the output.
					if ((childNode1 as IAbstractWebFormGenerator) != null)
					{
						// Each fragment is followed by a newline, so two generating children with
						// output A and B produce A, newline, B, newline.
						sb.Append(((IAbstractWebFormGenerator)childNode1).ToHtml(webFormPart));
						sb.Append(Environment.NewLine);
					}
				}
			}
			// Setting InnerXml parses the string and replaces all existing content, so malformed
			// child output raises an XmlException. With no generating children the table is left
			// empty.
			targetNode.InnerXml = sb.ToString();
		}
		#endregion UpdateChildrenContent

		#region GenerateConditionalConfirmHidden
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			// Without a conditional confirm the method returns null, and
			// UpdateConditionalConfirmAbstractForm treats that as "clear the placeholder".
			if (HasConditionalConfirm())
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// The application template's pre-HTML comes first, and the dialog's own template
				// HTML follows it in the same string.
				sb.Append(((ILanviRaNode)this).GetAppTemplatePreHtml());
				// A first-level descendant named ConditionalConfirmDialog is expected to exist and
				// to be a ConditionalConfirmDialogNode. Otherwise the cast or the following call
				// fails.
				ConditionalConfirmDialogNode node = (ConditionalConfirmDialogNode)GetFirstLevelDescendantByName("ConditionalConfirmDialog");
				sb.Append(node.GetAppTemplateHtml());
				return sb.ToString();
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string strHtml;

			strHtml = this.GenerateConditionalConfirmHiddenAbstractForm();

			XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

			XmlNode targetNode;
			XmlNode xmlNodeModified;

			targetNode = (XmlNode)Evaluator.EvaluateNavigator(xmlDocument, XPathEvaluatorExtension.ToString(expression));
			if (targetNode == null) throw new WebPanelDesignerException(Resources.GetString(Resources.SELDAZOException.TARGETNODE_NULL));
			// A null or empty result from the generator empties the ConditionalConfirm textblock,
			// so an earlier dialog does not linger.
			if (string.IsNullOrEmpty(strHtml))
			{
				targetNode.InnerXml = string.Empty;
			}
			else
			{
				// The fragment is parsed in a separate document, and LoadXml needs the combined
				// pre-HTML and dialog HTML to form one well-formed root element.
				XmlDocument documentModified = new XmlDocument();
				documentModified.LoadXml(strHtml);
				// A node that belongs to another XmlDocument cannot be appended directly.
				// ImportNode with deep set to true copies the first top-level node and its subtree
				// into the target document.
				xmlNodeModified = xmlDocument.ImportNode(documentModified.ChildNodes[0], true);
				// The placeholder is cleared before appending, so running the update again
				// replaces the dialog instead of adding a second copy.
				targetNode.InnerXml = string.Empty;
				targetNode.AppendChild(xmlNodeModified);
			}
		}
		#endregion GenerateConditionalConfirmHidden

		#region GenerateHiddenItems
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// Hidden items are needed when the form has an HTML head or when it contains a LanviRa
			// control with add-item behaviour. Either condition alone is enough.
			return this.HasHtmlHead() || this.ContainsSELDAZOControlWithAddItem();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression expression;
			
			expression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			XmlNode targetNode;

			targetNode = (XmlNode)Evaluator.EvaluateNavigator(xmlDocument, XPathEvaluatorExtension.ToString(expression));
			if (targetNode == null) throw new WebPanelDesignerException(Resources.GetString(Resources.SELDAZOException.TARGETNODE_NULL));
			// When neither condition holds, the textblock is emptied and nothing is generated.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				targetNode.InnerXml = string.Empty;
				return;
			}
			StringBuilder sb = new StringBuilder();

			// Pop-over markup is added only for forms with an HTML head. A null or empty pop-over
			// string is left out.
			if (HasHtmlHead())
			{
				var popover = GetAbstractPopOverControls();
				if (!string.IsNullOrEmpty(popover))
				{
					sb.Append(popover);
				}
			}
			// The pop-over controls come before the LanviRa controls, and both may appear
			// together. The placeholder string, with its {{ID}} marker, is passed through
			// unchanged to GetAbstractLanviRaControls.
			if (ContainsSELDAZOControlWithAddItem())
			{
				// A new ExternalParser is created for each call.
				sb.Append(GetAbstractLanviRaControls(new ExternalParser(), false, "--LanviRa_CONTROLS_PLACE_HOLDER--{{ID}}--"));
			}

			// A newline always ends the generated text once generation proceeds. For example, a
			// form with an HTML head, an empty pop-over string and no LanviRa add-item control
			// gets a textblock holding only that newline.
			sb.Append(Environment.NewLine);
			// The whole string is parsed as XML when assigned, so the pop-over and LanviRa markup
			// together must be valid XML content.
			targetNode.InnerXml = sb.ToString();
		}
		#endregion GenerateHiddenItems
	}
}
