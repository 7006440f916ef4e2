/*
 * Builds the abstract XML form of a web panel designer node by starting from the model's abstract
 * XML and splicing generated fragments into placeholder textblocks. GetAbstractWebForm drives the
 * pipeline: it resets the per-call lists, loads the base document, runs the title, error viewer,
 * children, hidden-items and conditional-confirm updates, appends the collected HTML form
 * sections, then cleans cells, rows and tables before serializing. The hidden-items and
 * conditional-confirm steps each find a textblock by its controlName and throw a
 * WebPanelDesignerException if it is missing. They then either parse a generated fragment into its
 * own XmlDocument, import it and pass it to AddTextBlockToXmlDocumentWebForm, or clear the
 * placeholder when nothing is generated. The class attributes declare the controls, methods and
 * variables whose generated names these fragments are built from.
 */
using System.Text;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Design;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

using Artech.Udm.Framework;
using Artech.Common.Helpers.Errors;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Categories;
using Artech.Architecture.UI.Framework.Services;
using System.Linq;
using System.Xml.XPath;
using Artech.Common.Exceptions;
using LanviRa.Resources;
using Artech.Common.Helpers.Popovers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Generator Attributes

	// The first argument of each ControlDef, MethodDef and VariableDef is the key later passed to
	// GetControlName, GetMethodName or GetVariableName. For example,
	// GetControlName("ButtonConfirmYes") below relies on the declaration here, so renaming a key
	// means changing every lookup that uses it.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]

	[MethodDef("RefreshPage", MethodType_Enum.CallReference, MethodVisibilityType_Enum.PublicInternal, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.CallReference, MethodVisibilityType_Enum.PublicInternal, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.CallReference, MethodVisibilityType_Enum.PublicInternal, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternalAndMethodParameters, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternalAndMethodParameters, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.CallReference, MethodVisibilityType_Enum.PublicInternal, "'U_WizardConfirm'", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "Window", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "GridColumn", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternalAndMethodParameters, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternalAndMethodParameters, "Refresh", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "WizardItemInCollection", true)]

	//PopOver Operations
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Dynamic_AlwaysInternalNames, "PopOverSelectedUrl", true)]

	//Activity log
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	#endregion

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
	IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
	ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the hidden markup for the conditional confirmation dialog as an XML string, or
		// null when the node has no conditional confirm.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.ParentPart).GetSettingsProperties<WebPanelDesignerSettings>();
				
				StringBuilder result = new StringBuilder();
				// Every name comes from the declared keys, so the table, both dialog sections, the
				// message variable, the actions table, the Yes/No buttons and their events all use
				// the generated names of this node. The helper appends the markup to result in
				// place.
				AppendConfirmMessageControlHiddenAbstractForm(result,
					GetControlName("TableConditionalConfirm"),
					GetControlName("Section_CondConf_Dialog"),
					GetControlName("Section_CondConf_DialogInner"),
					GetVariableName("ConfirmMessage"),
					GetControlName("Confirm_Hidden_ActionsTable"),
					GetControlName("ButtonConfirmYes"),
					GetControlName("ButtonConfirmNo"),
					GetMethodName("ConfirmYes"),
					GetMethodName("ConfirmNo"));
				return result.ToString();
			}
			// Null means there is nothing to insert; UpdateConditionalConfirmAbstractForm treats
			// null and empty alike and clears the placeholder.
			return null;
		}


		// Replaces or clears the ConditionalConfirm placeholder textblock in the form being built.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The fragment is generated before the placeholder check, but it is only parsed if the
			// placeholder exists.
			string xmlString = GenerateConditionalConfirmHiddenAbstractForm();
			// The compiled expression is reused: its Expression string drives the presence check,
			// and the expression object itself is passed to the insert or clear helper.
			XPathExpression conditionalConfirmExpr = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// A missing placeholder means the base form from GetAbstractXML lacks this textblock.
			// The exception propagates out of GetAbstractWebForm, so no form string is returned at
			// all.
			if (xmlDocument.SelectNodes(conditionalConfirmExpr.Expression).Count == 0)
			{
				//this should never happen...
				throw new WebPanelDesignerException("Can't update Conditional Confirm empty form; 'hiddenitems' expression can't be compiled");
			}
			if (!string.IsNullOrEmpty(xmlString))

			{
				// The fragment must be a well-formed XML string with a single root element, or
				// LoadXml throws an XmlException.
				XmlDocument newDoc = new XmlDocument();
				newDoc.LoadXml(xmlString);
				// A node parsed into newDoc belongs to that document and cannot be inserted into
				// xmlDocument directly; ImportNode with deep set to true copies the element and
				// all its descendants into the target document.
				XmlNode newNode = xmlDocument.ImportNode(newDoc.DocumentElement, true);
				conditionalConfirmExpr.AddTextBlockToXmlDocumentWebForm(newNode, xmlDocument);
			}
			else
			{
				// Without a confirm fragment, the placeholder is cleared rather than left in the
				// output.
				conditionalConfirmExpr.ClearTextBlockFormXmlDocumentWF(xmlDocument);
			}
		}

		// Hidden items are generated only for the search pattern, so the HiddenItems placeholder
		// is filled for search pattern nodes and cleared for all others.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return IsSearchPattern();

		}


		// Fills or clears the HiddenItems placeholder, following the same locate, check, then
		// insert-or-clear sequence as the conditional confirm update.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression hiddenItemsExpr = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// As with the confirm placeholder, a form without a HiddenItems textblock stops the
			// whole abstract form generation with an exception.
			if (xmlDocument.SelectNodes(hiddenItemsExpr.Expression).Count == 0)
			{
				//this should never happen...
				throw new WebPanelDesignerException("Can't update hidden items empty form; 'hiddenitems' expression can't be compiled");
			}
			if (ShouldGenerateHiddenItemsAbstractForm())
			{
				StringBuilder xmlHidden = new StringBuilder();

				// The fragment opens with an invisible table named after the line separator and
				// context help container control, using the LanviRaTable_Invisible class.
				xmlHidden.Append(GetControlName("Table_LineSeparator_ContextHelp_Container").ToKeywordBeginningTable("LanviRaTable_Invisible"));

				if (IsSearchPattern())
				{
					// Pop-over controls are placed inside that invisible table, between its
					// opening and the resource text appended next.
					xmlHidden.Append(GetAbstractPopOverControls());
				}

				// The resource text is appended last, after the table opening and any pop-over
				// controls.
				xmlHidden.Append(/*Text*/CommonResources.GetString("Table_DummyTable_Class_HiddenItems"));

				XmlDocument doc = new XmlDocument();
				// The concatenated pieces must parse as one single-rooted XML document; if the
				// resource text or pop-over markup breaks that, LoadXml throws and no form is
				// produced.
				doc.LoadXml(xmlHidden.ToString());

				// As in the conditional confirm update, the parsed root is imported deeply so it
				// can be placed into the target document.
				XmlNode newNode = xmlDocument.ImportNode(doc.DocumentElement, true);
				hiddenItemsExpr.AddTextBlockToXmlDocumentWebForm(newNode, xmlDocument);
			}
			else
			{
				//eliminate the text block test as it isn't used anywhere
				hiddenItemsExpr.ClearTextBlockFormXmlDocumentWF(xmlDocument);
			}
		}

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// provides to the interface the methods to get the abstract for the web component
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are shared with other steps of this pipeline. Fresh lists on each call
			// keep entries from a previous generation out of this one.
			NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();
			// Every later step edits this one document in place, and its final state is what the
			// method returns.
			XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);
			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			// This runs before the hidden-items and conditional-confirm updates; all of these
			// steps edit the same document in turn.
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			UpdateHiddenItemsAbstractForm(xmlDocument);
			// Each of these two updates throws if its placeholder textblock is missing, which ends
			// generation before any cleanup runs.
			UpdateConditionalConfirmAbstractForm(xmlDocument);
			// Appends whatever HTML form sections earlier steps placed in htmlFormSections; if
			// none were added after the reset above, nothing is appended.
			UpdateHtmlFormSections(xmlDocument);
			CleanupDisposableCells(xmlDocument); //cleanup cells after table operations cause row inconsistencies
			CleanupEmptyRows(xmlDocument); //cleanup rows after table operations cause empty rows
			// Cleanup runs after every insertion, so it also covers the fragments added by the
			// hidden-items, confirm and HTML section steps.
			CleanupRedundantTables(xmlDocument);
			// The result is the serialized XML of the whole document, root element included.
			return xmlDocument.OuterXml;
		}
		#endregion

		// Appends each collected HTML form section string, parsed and imported, as a new last
		// child of the root element.
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			// Sections are appended in list order, so later entries end up after earlier ones in
			// the form. An empty list leaves the document unchanged.
			foreach (string htmlFormSection in htmlFormSections)
			{
				XmlDocument doc = new XmlDocument();
				// Each section string must be a well-formed, single-rooted XML document, or
				// LoadXml throws and the whole generation fails.
				doc.LoadXml(htmlFormSection);
				XmlNode newNode = xmlDocument.ImportNode(doc.DocumentElement, true);
				// Sections go under the root element itself, not into a placeholder textblock, so
				// they follow all existing content of the form.
				xmlDocument.DocumentElement.AppendChild(newNode);
			}
		}
	}
}
