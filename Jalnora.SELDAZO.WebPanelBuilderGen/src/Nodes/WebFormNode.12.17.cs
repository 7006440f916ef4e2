/*
 * Builds the abstract web form XML for a WebFormNode from a web form part, and splices stored HTML
 * form sections into it. GetAbstractWebForm resets the node's NonDeletableTables and
 * htmlFormSections lists, loads a base document from the part's KB model, and runs a fixed series
 * of update steps on it. It then appends the stored section strings and runs three cleanup passes
 * before returning the serialized XML. The two lists are instance state read or filled by these
 * steps, so each call starts them empty. The class attributes declare the controls, methods and
 * variables the node contributes.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Languages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Communication;
using Jalnora.SELDAZO.Common.Utility;
using Jalnora.SELDAZO.Common.Layout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef attribute gives a key, a kind or visibility
	// value, a generated name and a flag. Some generated names are quoted, such as 'ConfirmNo'.
	// Others embed the literal token {InternalName}, as in SELDAZOFilterValuesSDT_{InternalName}.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Common, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Common, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Common, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Common, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Common, MethodVisibilityType_Enum.System, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Common, MethodVisibilityType_Enum.System, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		/// <summary>
		/// Appends the stored Html form sections to the document
		/// </summary>
		/// <param name="xmlDocument"> The document the changes will be applied to</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			// Sections are appended in list order, so the first stored string lands earliest among
			// the new trailing children. An empty list leaves the document unchanged.
			foreach (string sectionXml in htmlFormSections)
			{
				// A separate document is needed because each stored section is a standalone XML
				// string with its own root element.
				XmlDocument xmlDocSection = new XmlDocument();
				// LoadXml throws XmlException for a string that is not well-formed. That ends the
				// loop, and any sections appended before it stay in the document.
				xmlDocSection.LoadXml(sectionXml);
				// The parsed node belongs to xmlDocSection, and AppendChild throws for a node
				// owned by another document. It is therefore deep-copied (true) into xmlDocument,
				// with all its attributes and descendants.
				XmlNode importedSection = xmlDocument.ImportNode(xmlDocSection.DocumentElement, true);
				// Each section becomes the last child of the root element, after everything the
				// earlier update steps put there.
				xmlDocument.DocumentElement.AppendChild(importedSection);
			}
		}

		// Builds the abstract form by running the steps below in a fixed order. Later steps work
		// on what earlier ones produced.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are replaced on every call, so nothing from a previous generation carries
			// over. Any entry htmlFormSections holds when UpdateHtmlFormSections runs was added
			// after this reset, within the same call.
			NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();
			// The base document comes from the part's KB model. Every later step edits this one
			// XmlDocument in place.
			XmlDocument doc = GetAbstractXML(webFormPart.GetKBModel());
			UpdateTitleAbstractForm(doc);
			UpdateErrorViewerAbstractForm(doc);
			UpdateChildrenContentAbstractForm(doc, webFormPart);
			UpdateHiddenItemsAbstractForm(doc);
			// The conditional confirm content is added before the stored sections. In the root
			// element, those sections therefore follow it.
			UpdateConditionalConfirmAbstractForm(doc);
			// Sections are spliced in before cleanup, so the cleanup passes below also process the
			// imported section markup.
			UpdateHtmlFormSections(doc);
			// The three cleanup passes run last so they see the document in its final shape.
			// Disposable cells are removed first, so rows they leave empty can be caught by
			// CleanupEmptyRows.
			CleanupDisposableCells(doc);
			CleanupEmptyRows(doc);
			// Redundant tables are pruned after cells and rows have been cleaned, so tables
			// emptied by those passes are seen here.
			CleanupRedundantTables(doc);
			// OuterXml serializes the whole document, root element and all appended sections, into
			// one string for the caller.
			return doc.OuterXml;
		}
	}
}
