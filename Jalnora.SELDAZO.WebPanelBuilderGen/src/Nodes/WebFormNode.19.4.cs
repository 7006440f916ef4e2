/*
 * Builds the abstract web form XML for this web panel node and returns it as a string.
 * GetAbstractWebForm first recreates the NonDeletableTables and htmlFormSections lists, then loads
 * the abstract XML from the form part's model. It then runs the update steps in a fixed order on
 * that one XmlDocument and finishes with the cleanup passes. The hidden-items step either removes
 * the HiddenItems placeholder or replaces it with an invisible table; that table holds pop-over
 * controls, and also a modal window when an add-item control is present. The htmlFormSections
 * strings are parsed and appended under the document root before cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers this node as WebForm with its icon resource and Title as the
	// caption property; each VariableDef, ControlDef and MethodDef that follows pairs a key with a
	// generated name and visibility settings, and some generated names carry an {InternalName}
	// placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridState", VariableVisibilityType.Predefined, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.DotNet, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.DotNet, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.DotNet, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.DotNet, "ServerNowVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.DotNet, "SavedGridView", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Predefined, "MultiRowCurrentIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("TrnContext", VariableVisibilityType.DotNet, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.DotNet, "TrnContextAtt", false)]
	[VariableDef("Guid")]
	[VariableDef("Window", VariableVisibilityType.DotNet, "Window", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.DotNet, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.DotNet, "ModalEventProgramName", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Predefined, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.DotNet, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Predefined, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.DotNet, "LineSeparatorControlsListItem", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.DotNet, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.DotNet, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.DotNet, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.DotNet, "WizardItemInCollection", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.DotNet, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Predefined, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Predefined, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Predefined, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.DotNet, "ConfirmationRequired", true)]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType.DotNet, "HttpRequest", false)]
	[VariableDef("WizardData", VariableVisibilityType.DotNet, "WizardData", true)]
	[VariableDef("InCollection", VariableVisibilityType.Predefined, "InCollection", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.DotNet, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.DotNet, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.DotNet, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.DotNet, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.DotNet, "GridConfiguration", true)]
	[VariableDef("Message", VariableVisibilityType.DotNet, "Message", false)]
	[VariableDef("CurrentColumn", VariableVisibilityType.DotNet, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.DotNet, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType.DotNet, "GridColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.DotNet, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.DotNet, "PopOverSelectedUrl", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.DotNet, "ColumnTitle", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.DotNet, "FoundColumn", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.DotNet, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.DotNet, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.DotNet, "ModalWindowOrigin", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Standard, ControlVisibilityType.DotNet, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Standard, ControlVisibilityType.DotNet, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWindow", ControlType.Standard, ControlVisibilityType.DotNet, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.Standard, ControlVisibilityType.DotNet, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Standard, ControlVisibilityType.DotNet, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Standard, ControlVisibilityType.DotNet, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", ControlType.Standard, ControlVisibilityType.DotNet, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType.Standard, ControlVisibilityType.DotNet, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.Standard, ControlVisibilityType.DotNet, "PopOver_Section", true)]
	[MethodDef("OpenPage", MethodType.Predefined, MethodVisibilityType.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.Predefined, MethodVisibilityType.Protected, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType.Standard, MethodVisibilityType.Internal, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType.Predefined, MethodVisibilityType.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType.Standard, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Standard, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Standard, MethodVisibilityType.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.Predefined, MethodVisibilityType.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType.Standard, MethodVisibilityType.Internal, "Start", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Standard, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Standard, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Standard, MethodVisibilityType.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType.Standard, MethodVisibilityType.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Standard, MethodVisibilityType.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Standard, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Standard, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Replaces or removes the HiddenItems textblock placeholder, throwing
		// WebPanelDesignerException when the abstract XML has no such placeholder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Matches textblock elements anywhere in the document whose controlName attribute is
			// exactly HiddenItems; the same expression is passed on to RemoveNodes or ReplaceNodes
			// below.
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// The presence check comes before the generate decision, so a document without the
			// placeholder fails even when no hidden items would be generated.
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Resources.HiddenItemsNotFound);
			}
			// When hidden items are not wanted, the placeholder is simply dropped and no table is
			// built.
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveNodes(xPathExpression, xmlDocument);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Everything appended below goes inside this one table, styled LanviRaTable_Invisible,
			// whose name comes from the Table_LineSeparator_ContextHelp_Container key.
			stringBuilder.Append(GetTableStart(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			// Pop-over markup is added only when HasPopOverControls reports controls to host.
			if (HasPopOverControls())
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}
			// The modal window row is added only when some suggest or combo control allows adding
			// items; with no such control the table may hold nothing but its start and end.
			if (ContainsK2BControlWithAddItem())
			{
				stringBuilder.Append(GetRowStart());
				// The window is wired to GetModalWindowProgramName and to the ModalWindow and
				// ModalWebComponent control keys.
				AppendModalWindow(stringBuilder, GetModalWindowProgramName(), GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				stringBuilder.Append(GetRowEnd());
			}
			stringBuilder.Append(GetTableEnd());
			// The built markup must form one well-formed root element, or setting InnerXml throws
			// XmlException.
			XmlDocument newChild = new XmlDocument();
			newChild.InnerXml = stringBuilder.ToString();
			// A node parsed in another XmlDocument cannot be inserted here directly; the deep
			// import copies the whole subtree into this document first.
			XmlNode importedNode = xmlDocument.ImportNode(newChild.DocumentElement, true);
			// Reuses the same expression, so every HiddenItems placeholder is replaced by the
			// imported table.
			ReplaceNodes(xPathExpression, importedNode, xmlDocument);
		}

		// True when any ControlInfo element anywhere in the tree is a Suggest, ComboBox or
		// DynamicComboBox with AddItem set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsK2BControlWithAddItem()
		{
			// Example: one ComboBox with AddItem false and one Suggest with AddItem true gives
			// true; a tree with no ControlInfo elements gives false.
			return base.SelectElements<ControlInfoNode>("//ControlInfo").Any(c =>
				(c.ControlType == ControlInfoType.Suggest || c.ControlType == ControlInfoType.ComboBox || c.ControlType == ControlInfoType.DynamicComboBox)
				&& c.AddItem);
		}

		// Appends each queued section as a new last child of the document root, in list order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string section in htmlFormSections)
			{
				XmlDocument sectionDocument = new XmlDocument();
				// Each section string is parsed on its own, so it must be a single well-formed
				// element or InnerXml throws.
				sectionDocument.InnerXml = section;
				// The import copies the section into the target document; without it AppendChild
				// would reject a node from another document.
				XmlNode importedNode = xmlDocument.ImportNode(sectionDocument.DocumentElement, true);
				xmlDocument.DocumentElement.AppendChild(importedNode);
			}
		}

		// Entry point that produces the abstract web form XML for the given part.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are recreated on every call, so nothing left from an earlier generation
			// reaches this one.
			this.NonDeletableTables = new List<string>();
			// Since this list starts empty here, only sections added during this same call are
			// appended by UpdateHtmlFormSections.
			this.htmlFormSections = new List<string>();
			// All later steps edit this one document in place.
			XmlDocument abstractXML = this.GetAbstractXML(webFormPart.Model);
			// The update steps run in this order; the hidden-items step throws when its
			// placeholder is missing, which ends the call before the later steps run.
			this.UpdateTitleAbstractForm(abstractXML);
			this.UpdateErrorViewerAbstractForm(abstractXML);
			this.UpdateChildrenContentAbstractForm(abstractXML, webFormPart);
			this.UpdateHiddenItemsAbstractForm(abstractXML);
			this.UpdateConditionalConfirmAbstractForm(abstractXML);
			// Sections are appended after the other update steps and before cleanup, so the
			// cleanup passes see them too.
			this.UpdateHtmlFormSections(abstractXML);
			// Cleanup runs only after all content is in place, so rows and tables left empty by
			// earlier steps, such as a removed HiddenItems placeholder, are still visited.
			this.CleanupDisposableCells(abstractXML);
			this.CleanupEmptyRows(abstractXML);
			this.CleanupRedundantTables(abstractXML);
			// OuterXml serializes the whole document, root element included, into the returned
			// string.
			return abstractXML.OuterXml;
		}
	}
}
