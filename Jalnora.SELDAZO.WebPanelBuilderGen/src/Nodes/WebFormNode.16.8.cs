/*
 * Builds the abstract web form XML for this designer node from a web form part's model.
 * GetAbstractWebForm resets two per-call lists, loads the model's XML and runs a fixed sequence of
 * update steps on that one document, then cleanup passes, and returns the result as indented text.
 * The hidden-items step either deletes its placeholder textblock or fills it with a fragment
 * assembled from string pieces, parsed into a scratch document and imported. The htmlFormSections
 * list is shared state: GetAbstractWebForm creates it empty, and UpdateHtmlFormSections appends
 * each string in it under the root element, so only sections added during the same call reach the
 * output.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using System.Windows.Forms;
using Artech.Common.Framework.Environment;
using Artech.Architecture.Common.Descriptors.Location;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.SELDAZOSystem;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Artech.Common.Controls;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.Dynamics;
using Jalnora.SELDAZO.Common.Framework.Transactions;
using Jalnora.SELDAZO.Common.Helpers.Client;
using Jalnora.SELDAZO.Common.DynamicResources;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares, by key name, the controls, events, subroutines and variables this node works with,
	// each with its kind, visibility and generated name; the keys ModalWindow, ModalWebComponent
	// and Table_LineSeparator_ContextHelp_Container are the ones looked up through GetControlName
	// in this file.
	[ControlDef("PopOverSection", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.LocalVariable, "TrnContext", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractFormMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractFormMethod, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractFormMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractFormMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.AbstractFormMethod, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.LocalVariable, "Message", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalVariable, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AbstractFormVariable, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AbstractFormVariable, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AbstractFormVariable, "InCollection", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AbstractFormVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.LocalVariable, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LocalVariable, "LineSeparatorControlsListItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.LocalVariable, "Window", false)]
	[ControlDef("ModalWindow", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LocalVariable, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AbstractFormVariable, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LocalVariable, "ConfirmationRequired", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.LocalVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.LocalVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LocalVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.LocalVariable, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LocalVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.LocalVariable, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.LocalVariable, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.LocalVariable, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.LocalVariable, "ModalEventProgramName", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "Start", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.LocalVariable, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.LocalVariable, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.LocalVariable, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.LocalVariable, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.LocalVariable, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.LocalVariable, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.LocalVariable, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.LocalVariable, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LocalVariable, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LocalVariable, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.LocalVariable, "WizardStepCompleted", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AbstractFormVariable, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.LocalVariable, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LocalVariable, "WizardItemIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LocalVariable, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AbstractFormVariable, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.LocalVariable, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.LocalVariable, "WizardData", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LocalVariable, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LocalVariable, "ServerDateVariable", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AbstractFormVariable, "ActivityList", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LocalVariable, "ServerNowVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Fills or removes the HiddenItems placeholder of the abstract form. It fails fast if the
		// placeholder is missing, and drops it when hidden items are not needed. Otherwise it
		// concatenates the invisible container table, any popover controls, the dynamic-combo
		// extras and the web utilities control, in that order, and inserts the resulting element
		// at the placeholder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPathExpression = null;
			StringBuilder stringBuilder = null;
			// Matches every textblock whose controlName is HiddenItems, at any depth in the
			// document; the same expression is later handed to RemoveNodes or InsertNodes, so both
			// act on the same placeholder.
			xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// The placeholder is a precondition of the template: a document without it throws
			// here, aborting the whole GetAbstractWebForm call before any later step runs.
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Resources.ErrorHiddenItemsNodeNotFound);
			}
			// When nothing hidden is generated the placeholder is removed rather than left behind
			// as an empty textblock, and the method returns without building a fragment.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveNodes(xPathExpression, xmlDocument);
				return;
			}
			stringBuilder = new StringBuilder();
			// The invisible line-separator and context-help container table always comes first,
			// whichever of the optional pieces below are added.
			stringBuilder.Append(hookLanviRaTable_Invisible(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (HasPopOverControls())
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}
			// The sentinel, modal transaction window and message control are added only when at
			// least one dynamic combo allows adding new items. The modal window pieces serve that
			// add-item case.
			if (ContainsSELDAZODynamiccomboControlWithAddItem())
			{
				stringBuilder.Append(GetJavascriptSentinel());
				// AppendFormat fills the template's {0} with the ModalWindow control name and {1}
				// with the ModalWebComponent control name. Any literal brace in the template text
				// must be doubled, or string formatting throws a FormatException.
				stringBuilder.AppendFormat(GetModalTransactionAbstractForm(), GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				stringBuilder.Append(GetMessageUCAbstractForm());
			}
			// The web utilities control is appended in every case that reaches this point, so it
			// is always the last piece of the fragment.
			stringBuilder.Append(GetWebUtilitiesUCAbstractForm());
			XmlDocument xmlDocument2 = new XmlDocument();
			// Setting InnerXml parses the concatenated text as a whole document. It must therefore
			// be well formed with a single root element, otherwise an XmlException propagates out
			// of the generation.
			xmlDocument2.InnerXml = stringBuilder.ToString();
			// A node created by another XmlDocument cannot be inserted directly. ImportNode with
			// deep set to true copies the root and all its descendants into the target document's
			// ownership first.
			XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
			InsertNodes(xPathExpression, xmlNode, xmlDocument);
		}

		// Returns true as soon as any ControlInfo element is a dynamic combo for which
		// UcSelectionHelper reports that adding new items is allowed. Any stops at the first match
		// and yields false when there are no ControlInfo elements at all.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsSELDAZODynamiccomboControlWithAddItem()
		{
			return SelectElements<ControlInfoNode>("//ControlInfo").Any(c => c.ControlType == ControlInfoType_Enum.SELDAZODynamicCombo && UcSelectionHelper.IsAddingNewItemsAllowedInCombo(c));
		}

		// Appends each collected HTML form section as the last child of the root element, keeping
		// list order. For example, sections [A, B] end up as …, A, B after all existing content.
		// An empty list leaves the document unchanged. Each string is parsed on its own, so each
		// must be a well-formed single-root XML text.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string text in htmlFormSections)
			{
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.InnerXml = text;
				XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
				xmlDocument.DocumentElement.AppendChild(xmlNode);
			}
		}

		// Produces the abstract web form for the given part. The order matters: content is
		// inserted first (title, error viewer, children, hidden items, conditional confirm,
		// collected sections), and only then do the cleanup passes run, so they see the complete
		// document. Exceptions from any step, such as a missing HiddenItems placeholder, propagate
		// to the caller.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are recreated on every call, so tables or sections recorded by an earlier
			// generation cannot leak into this one. They are fields, not locals, so the steps
			// below share them.
			NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();
			// Every later step mutates this single document in place; nothing is copied between
			// steps.
			XmlDocument abstractXML = GetAbstractXML(webFormPart.Model);
			UpdateTitleAbstractForm(abstractXML);
			UpdateErrorViewerAbstractForm(abstractXML);
			UpdateChildrenContentAbstractForm(abstractXML, webFormPart);
			// Runs after the children content has been filled in, so the popover and dynamic combo
			// checks inside it see the node's full set of ControlInfo elements.
			UpdateHiddenItemsAbstractForm(abstractXML);
			UpdateConditionalConfirmAbstractForm(abstractXML);
			// Sections are appended after all other inserted content, so they land at the end of
			// the root element rather than at any placeholder.
			UpdateHtmlFormSections(abstractXML);
			// Cleanup runs only after all insertions. Cells, then rows, then tables are cleaned,
			// from the smallest unit to the largest.
			CleanupDisposableCells(abstractXML);
			CleanupEmptyRows(abstractXML);
			CleanupRedundantTables(abstractXML);
			// Serializes the finished document with indentation; the string returned is the only
			// output, and the XmlDocument itself is not kept.
			return GetIndentedXml(abstractXML);
		}
	}
}
