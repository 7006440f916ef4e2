/*
 * Builds the abstract web form XML for a web panel node. GetAbstractWebForm loads a base abstract
 * XML from the part's model and runs a fixed sequence of update passes over that one XmlDocument.
 * It then runs cleanup passes and returns the serialized markup. The hidden-items pass either
 * inserts generated hidden content after the HiddenItems textblock or removes that textblock, and
 * it throws if the textblock is absent. The HTML-section pass appends each string held in
 * htmlFormSections as a fixed-width table at the end of the root. NonDeletableTables and
 * htmlFormSections are reset at the start of every GetAbstractWebForm call, so the passes only see
 * state from the current generation.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each class-level attribute pairs a logical name with the value written into generated code.
	// Several values carry the {InternalName} token, and a few VariableDef entries give only a
	// name.
	[MethodDef(name: "ModalCancelledGlobalEvent", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "GlobalEvents.K2BT_ModalCancelled", alignToLeft: true)]
	[MethodDef(name: "PopOverClearComponent", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "PopOver_UC.ClearComponent", alignToLeft: true)]
	[MethodDef(name: "TransactionConfirmedGlobalEvent", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "GlobalEvents.K2BT_ModalConfirmed", alignToLeft: true)]
	[MethodDef(name: "ModalWindowCloseEvent", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "K2BT_ModalWindow.OnClose", alignToLeft: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	[MethodDef(name: "PopOverActivateComponent", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "PopOver_UC.ActivateComponent", alignToLeft: true)]
	[MethodDef(name: "ConfirmDialogCancel", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Public, code: "K2BT_ConfirmDialog.OnCancelClicked", alignToLeft: true)]
	[MethodDef(name: "RefreshPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Protected, code: "'U_RefreshPage'", alignToLeft: false)]
	[MethodDef(name: "ConfirmDialogOK", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Public, code: "K2BT_ConfirmDialog.OnOKClicked", alignToLeft: true)]
	[MethodDef(name: "ConfirmNo", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Public, code: "'ConfirmNo'", alignToLeft: true)]
	[MethodDef(name: "UserWizardConfirm", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Protected, code: "'U_WizardConfirm'", alignToLeft: true)]
	[MethodDef(name: "GlobalWizardConfirm", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Public, code: "GlobalEvents.SELDAZO_WizardConfirm", alignToLeft: true)]
	[MethodDef(name: "ConfirmYes", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Public, code: "'ConfirmYes'", alignToLeft: true)]
	[VariableDef(name: "ModalEventReturnValues", visibility: VariableVisibilityType_Enum.Private, value: "ModalEventReturnValues", alignToLeft: true)]
	[VariableDef(name: "ModalEventProgramName", visibility: VariableVisibilityType_Enum.Private, value: "ModalEventProgramName", alignToLeft: true)]
	[VariableDef(name: "GridConfiguration", visibility: VariableVisibilityType_Enum.Private, value: "GridConfiguration", alignToLeft: true)]
	[VariableDef(name: "CurrentColumn", visibility: VariableVisibilityType_Enum.Private, value: "CurrentColumn", alignToLeft: true)]
	[VariableDef(name: "GridColumns", visibility: VariableVisibilityType_Enum.Private, value: "GridColumns", alignToLeft: true)]
	[VariableDef(name: "PopOverSelectedUrl", visibility: VariableVisibilityType_Enum.Private, value: "PopOverSelectedUrl", alignToLeft: true)]
	[VariableDef(name: "FoundColumn", visibility: VariableVisibilityType_Enum.Private, value: "FoundColumn", alignToLeft: true)]
	[VariableDef(name: "ServerDateVariable", visibility: VariableVisibilityType_Enum.Private, value: "ServerDateVariable", alignToLeft: true)]
	[VariableDef(name: "ServerNowVariable", visibility: VariableVisibilityType_Enum.Private, value: "ServerNowVariable", alignToLeft: true)]
	[VariableDef(name: "WizardData", visibility: VariableVisibilityType_Enum.Private, value: "WizardData", alignToLeft: true)]
	[VariableDef(name: "GridStateFilterValue", visibility: VariableVisibilityType_Enum.Private, value: "GridStateFilterValue", alignToLeft: true)]
	[VariableDef(name: "TrnContextAtt", visibility: VariableVisibilityType_Enum.Private, value: "TrnContextAtt", alignToLeft: false)]
	[VariableDef(name: "GridStateKey", visibility: VariableVisibilityType_Enum.Private, value: "GridStateKey", alignToLeft: true)]
	[VariableDef(name: "GridState", visibility: VariableVisibilityType_Enum.Public, value: "GridState", alignToLeft: true)]
	[VariableDef(name: "SavedGridView", visibility: VariableVisibilityType_Enum.Private, value: "SavedGridView", alignToLeft: true)]
	[VariableDef(name: "AttributeName", visibility: VariableVisibilityType_Enum.Private, value: "AttributeName", alignToLeft: true)]
	[VariableDef(name: "Session")]
	[VariableDef(name: "OutFile")]
	[VariableDef(name: "WizardItemIndex", visibility: VariableVisibilityType_Enum.Private, value: "WizardItemIndex", alignToLeft: true)]
	[VariableDef(name: "StepCompleted", visibility: VariableVisibilityType_Enum.Private, value: "WizardStepCompleted", alignToLeft: true)]
	[VariableDef(name: "WizardMainSDT", visibility: VariableVisibilityType_Enum.Private, value: "WizardMainSDT", alignToLeft: true)]
	[VariableDef(name: "WizardItemInCollection", visibility: VariableVisibilityType_Enum.Private, value: "WizardItemInCollection", alignToLeft: true)]
	[VariableDef(name: "TrnContext", visibility: VariableVisibilityType_Enum.Private, value: "TrnContext", alignToLeft: false)]
	[VariableDef(name: "ConfirmMessage", visibility: VariableVisibilityType_Enum.Private, value: "ConfirmMessage", alignToLeft: true)]
	[VariableDef(name: "ContextualHelpControlsList", visibility: VariableVisibilityType_Enum.Public, value: "ControlsList", alignToLeft: true)]
	[VariableDef(name: "ContextualHelpControlsListItem", visibility: VariableVisibilityType_Enum.Private, value: "ControlsListItem", alignToLeft: true)]
	[VariableDef(name: "ConfirmationSubId", visibility: VariableVisibilityType_Enum.Public, value: "ConfirmationSubId", alignToLeft: true)]
	[VariableDef(name: "ActivityList", visibility: VariableVisibilityType_Enum.Public, value: "ActivityList", alignToLeft: true)]
	[VariableDef(name: "ActivityListItem", visibility: VariableVisibilityType_Enum.Public, value: "ActivityListItem", alignToLeft: true)]
	[VariableDef(name: "ConfirmationRequired", visibility: VariableVisibilityType_Enum.Private, value: "ConfirmationRequired", alignToLeft: true)]
	[VariableDef(name: "ActivityLogProperties")]
	[VariableDef(name: "ActivityLogProperty")]
	[VariableDef(name: "InCollection", visibility: VariableVisibilityType_Enum.Public, value: "InCollection", alignToLeft: true)]
	[MethodDef(name: "OpenPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Protected, code: "'U_OpenPage'", alignToLeft: false)]
	[MethodDef(name: "Start", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "Start", alignToLeft: false)]
	[MethodDef(name: "Refresh", type: MethodType_Enum.Web, visibility: MethodVisibilityType_Enum.Internal, code: "Refresh", alignToLeft: false)]
	[MethodDef(name: "StartPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Protected, code: "'U_StartPage'", alignToLeft: false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[VariableDef(name: "SELDAZOFilterValuesSDTItem", visibility: VariableVisibilityType_Enum.Private, value: "SELDAZOFilterValuesSDTItem_{InternalName}", alignToLeft: true)]
	[VariableDef(name: "MultipleFilterItem", visibility: VariableVisibilityType_Enum.Private, value: "MultipleFilterItem_{InternalName}", alignToLeft: true)]
	[VariableDef(name: "SELDAZOFilterValuesSDT", visibility: VariableVisibilityType_Enum.Private, value: "SELDAZOFilterValuesSDT_{InternalName}", alignToLeft: true)]
	[VariableDef(name: "SelectedByDefault", visibility: VariableVisibilityType_Enum.Private, value: "GridColumnSelectedByDefault", alignToLeft: true)]
	[VariableDef(name: "GridColumn", visibility: VariableVisibilityType_Enum.Private, value: "GridColumn", alignToLeft: true)]
	[VariableDef(name: "ColumnTitle", visibility: VariableVisibilityType_Enum.Private, value: "ColumnTitle", alignToLeft: true)]
	[ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[VariableDef(name: "Guid")]
	[VariableDef(name: "ModalWindowOrigin", visibility: VariableVisibilityType_Enum.Private, value: "ModalWindowOrigin", alignToLeft: true)]
	[VariableDef(name: "Window", visibility: VariableVisibilityType_Enum.Private, value: "Window", alignToLeft: false)]
	[VariableDef(name: "Message", visibility: VariableVisibilityType_Enum.Private, value: "Message", alignToLeft: false)]
	[VariableDef(name: "PopOverControlsSDT", visibility: VariableVisibilityType_Enum.Private, value: "PopOverControls", alignToLeft: true)]
	[VariableDef(name: "PopOverControlsSDTItem", visibility: VariableVisibilityType_Enum.Private, value: "PopOverControlsItem", alignToLeft: true)]
	[VariableDef(name: "MultiRowCurrentIndex", visibility: VariableVisibilityType_Enum.Public, value: "MultiRowCurrentIndex", alignToLeft: true)]
	[VariableDef(name: "LineSeparatorControlsList", visibility: VariableVisibilityType_Enum.Public, value: "LineSeparatorControlsList", alignToLeft: true)]
	[VariableDef(name: "LineSeparatorControlsListItem", visibility: VariableVisibilityType_Enum.Private, value: "LineSeparatorControlsListItem", alignToLeft: true)]
	[VariableDef(name: "HttpRequest", visibility: VariableVisibilityType_Enum.Private, value: "HttpRequest", alignToLeft: false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Every method shown carries NoInlining, so the JIT keeps each one as a separate call
		// rather than folding it into its caller.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpath;
			// The expression matches any textblock, at any depth, whose controlName is exactly
			// HiddenItems. The existence check, the insertion and the removal all use this same
			// expression, so they address the same placeholder.
			xpath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// A form with no matching placeholder is treated as malformed and reaches the
			// exception below; one or more matches pass this check.
			if (xmlDocument.SelectNodes(xpath.Expression).Count != 0)
			{
				// When no hidden items are needed, the placeholder is removed so that no empty
				// textblock stays in the form.
				if (ShouldGenerateHiddenItemsAbstractForm())
				{
					StringBuilder content;
					content = new StringBuilder();
					// This fragment is emitted in every generating case and comes first, giving
					// the container control the invisible table class before any optional
					// fragment.
					StringBuilderUtils.AppendWithIndentation(content, SourceCode.SetControlClass(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
					if (ShouldGeneratePopOver())
					{
						// The pop-over controls are added only when pop-over generation applies,
						// and they sit between the container class and the modal block.
						StringBuilderUtils.AppendWithIndentation(content, GetAbstractPopOverControls());
					}
					// The modal block is emitted only when at least one control of the listed
					// types offers add-item. Its three steps are appended in a fixed order: Hack,
					// then the modal window controls built from the program name and two control
					// names, then HideVariablesToShowWindow.
					if (ContainsSELDAZOControlWithAddItem())
					{
						StringBuilderUtils.AppendWithIndentation(content, SourceCode.Hack);
						AppendModalWindowControls(content, GetModalWindowProgramName(), GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
						StringBuilderUtils.AppendWithIndentation(content, SourceCode.HideVariablesToShowWindow);
					}
					// Show is appended last, after whichever optional fragments were added above.
					StringBuilderUtils.AppendWithIndentation(content, SourceCode.Show);
					XmlDocument itemXmlDocument;
					itemXmlDocument = new XmlDocument();
					// LoadXml needs the concatenated fragments to form well-formed XML with a
					// single root element. Otherwise an XmlException escapes this method and
					// aborts the whole abstract form generation.
					itemXmlDocument.LoadXml(content.ToString());
					XmlNode fixedWidthTable;
					// The parsed root belongs to a separate document, so it is passed together
					// with the target document to ConvertToFixedWidthTable. The node that call
					// returns is what goes into the form.
					fixedWidthTable = ConvertToFixedWidthTable(xmlDocument, itemXmlDocument.DocumentElement, true);
					// The new table goes after the matched placeholder, and in this branch the
					// placeholder itself stays in the document.
					InsertAfterNode(xpath, fixedWidthTable, xmlDocument);
				}
				else
				{
					// Only this branch deletes the HiddenItems textblock.
					RemoveNode(xpath, xmlDocument);
				}
			}
			else
			{
				// Raised only when the placeholder is absent, which stops generation for this
				// form.
				throw new WebPanelDesignerException("Controls: HiddenItems was not found in Abstract form");
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ContainsSELDAZOControlWithAddItem()
		{
			// The control type is cast to int and checked against three fixed values, and
			// HasAddItem must also be true. Any stops at the first match and gives false when
			// there are no ControlInfo elements. For example, a control of type 401 with
			// HasAddItem false does not count, while one of type 403 with HasAddItem true makes
			// the result true.
			return base.SelectElements<ControlInfoNode>("//ControlInfo").Any(c => new int[] { 408, 401, 403 }.Contains((int)c.ControlType) && c.HasAddItem);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			// Each string is parsed into its own document, converted, and appended as the last
			// child of the root in list order. An empty list leaves the form unchanged, and a
			// malformed entry throws an XmlException.
			foreach (string htmlFormSection in htmlFormSections)
			{
				XmlDocument doc;
				XmlNode parameter;
				doc = new XmlDocument();
				doc.LoadXml(htmlFormSection);
				parameter = ConvertToFixedWidthTable(xmlDocument, doc.DocumentElement, true);
				// Appending to the root places each section after everything already in the form,
				// including the hidden-items table inserted earlier.
				xmlDocument.DocumentElement.AppendChild(parameter);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			XmlDocument xmlDocument;
			// Both lists are recreated per call so that entries from an earlier generation cannot
			// leak into this one. They must exist before the update passes below run.
			NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();
			// Model is cast to KBModel, so a part whose model is another type fails here with an
			// InvalidCastException before any pass runs.
			xmlDocument = GetAbstractXML((KBModel)webFormPart.Model);
			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			// Hidden items are handled after the title, error viewer and children content passes.
			// It throws if the abstract XML lacks the HiddenItems textblock.
			UpdateHiddenItemsAbstractForm(xmlDocument);
			UpdateConditionalConfirmAbstractForm(xmlDocument);
			// HTML sections are appended only after the other update passes, so they use whatever
			// the list holds by then and land at the end of the root.
			UpdateHtmlFormSections(xmlDocument);
			// The cleanup passes run last so they see the tree after every insertion and removal.
			// Running them earlier would leave cells, rows or tables added by later passes
			// untouched.
			CleanupDisposableCells(xmlDocument);
			CleanupEmptyRows(xmlDocument);
			CleanupRedundantTables(xmlDocument);
			// OuterXml serializes the whole modified document, root element included, as the
			// result.
			return xmlDocument.OuterXml;
		}
	}
}
