/*
 * Builds the abstract XML form of a web panel. GetAbstractWebForm loads XML from the web form
 * part's model, then runs a fixed chain of steps on that one XmlDocument: title, error viewer,
 * children content, hidden items, conditional confirm, appended HTML sections, and three cleanup
 * passes. The hidden-items and conditional-confirm steps each find a named textblock placeholder,
 * throw if it is missing, and then either remove it or replace it with generated markup. That
 * markup is parsed into a separate XmlDocument and imported before insertion. NonDeletableTables
 * and htmlFormSections are shared state and are recreated at the start of every call.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CoreSpecific;
using Artech.Genexus.Common.Handlers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Attributes;
using Jalnora.SELDAZO.Common.Helpers.AttributeVariables;
using Jalnora.SELDAZO.Common.Helpers.Data;
using Jalnora.SELDAZO.Common.Helpers.Logging;
using Jalnora.SELDAZO.Common.Helpers.Generation;
using Jalnora.SELDAZO.Common.Helpers.General;
using Jalnora.SELDAZO.Common.Helpers.KBObjects;
using Jalnora.SELDAZO.Common.Helpers.KBObjects.Collections;
using Jalnora.SELDAZO.Common.Helpers.KBObjects.Collections.Contracts;
using Jalnora.SELDAZO.Common.Helpers.KBObjects.Contracts;
using Jalnora.SELDAZO.Common.Helpers.KBObjects.Forms;
using Jalnora.SELDAZO.Common.Helpers.KBReflection;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.SDT;
using Jalnora.SELDAZO.Common.Logging;
using Jalnora.SELDAZO.Common.TransactionHelpers;
using Jalnora.SELDAZO.Common.Values;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlFactories;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Registration.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Registration.HtmlComponent;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.KBHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Logic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridClassic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridClassic.Contracts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridClassic.GridColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Popup;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Selector;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Splitter;
using HtmlParsing;
using HtmlParsing.Web;
using LanviRa.ControlsCommonLib.ConfirmTable;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare, by name, the variables, methods and controls this node works with;
	// for example the "ConfirmMessage" variable read in
	// GenerateConditionalConfirmHiddenAbstractForm is declared here.
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InitializeFromExternalName, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InitializeFromExternalName, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InitializeFromExternalName, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InitializeFromExternalName, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InitializeFromExternalName, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InitializeFromExternalName, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InitializeFromExternalName, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InitializeFromExternalName, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InitializeFromExternalName, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InitializeFromExternalName, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InitializeFromExternalName, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InitializeFromExternalName, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InitializeFromExternalName, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.BaseAndInitializeFromInternalName, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InitializeFromExternalName, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InitializeFromExternalName, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InitializeFromExternalName, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InitializeFromExternalName, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InitializeFromExternalName, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InitializeFromExternalName, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InitializeFromExternalName, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Keyword, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.InitializeFromExternalName, MethodVisibilityType_Enum.InitializeFromExternalName, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Keyword, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InitializeFromExternalName, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InitializeFromExternalName, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InitializeFromExternalName, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InitializeFromExternalName, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InitializeFromExternalName, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InitializeFromExternalName, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InitializeFromExternalName, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InitializeFromExternalName, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InitializeFromExternalName, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InitializeFromExternalName, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InitializeFromExternalName, "PopOverSelectedUrl", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Keyword, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Base, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.InitializeFromExternalName, MethodVisibilityType_Enum.InitializeFromExternalName, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Keyword, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Special, ControlVisibilityType_Enum.Remove, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Base, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.InitializeFromExternalName, MethodVisibilityType_Enum.InitializeFromExternalName, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.InitializeFromExternalName, MethodVisibilityType_Enum.InitializeFromExternalName, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Base, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        // Returns the markup for the hidden conditional-confirm dialog, or null when
        // HasConditionalConfirm is false. It collects three container control values, the
        // ConfirmMessage variable value, the actions table and Yes/No button control values, and
        // the ConfirmYes/ConfirmNo method values, and passes them in that order to
        // AppendConditionalConfirm on an empty StringBuilder. The null result is what makes
        // UpdateConditionalConfirmAbstractForm remove its placeholder instead of replacing it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (HasConditionalConfirm())
            {
                var webPanelDesignerSettings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                var sb = new StringBuilder();
                sb.AppendConditionalConfirm(
                    this.GetControlValue(WebFormControlNames.TableConditionalConfirm),
                    this.GetControlValue(WebFormControlNames.Section_CondConf_Dialog),
                    this.GetControlValue(WebFormControlNames.Section_CondConf_DialogInner),
                    this.GetVariableValue("ConfirmMessage"),
                    this.GetControlValue(WebFormControlNames.Confirm_Hidden_ActionsTable),
                    this.GetControlValue(WebFormControlNames.ButtonConfirmYes),
                    this.GetControlValue(WebFormControlNames.ButtonConfirmNo),
                    this.GetMethodValue(WebFormMethodNames.ConfirmYes),
                    this.GetMethodValue(WebFormMethodNames.ConfirmNo));
                // The builder is new and only AppendConditionalConfirm writes to it, so the result
                // is exactly that helper's output.
                return sb.ToString();
            }
            return null;
        }

        // Swaps the ConditionalConfirm placeholder for the generated dialog markup, or deletes the
        // placeholder when there is nothing to generate.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string html = GenerateConditionalConfirmHiddenAbstractForm();

			// The leading "//" matches a textblock whose controlName is ConditionalConfirm
			// anywhere in the document, not only directly under the root.
			XPathExpression xPath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The placeholder is checked before the generated markup is looked at, so a document
			// without it throws even when no confirm dialog would be produced.
			if (xmlDocument.SelectNodes(xPath.Expression).Count == 0)
				throw new WebPanelDesignerException("Invalid file structure; the 'ConditionalConfirm' element has been removed");

		    // Covers both the null returned when there is no conditional confirm and an empty
		    // string from the helper; in either case the placeholder is dropped so it does not
		    // stay in the output.
		    if (string.IsNullOrEmpty(html))
		    {
				xPath.RemoveNode(xmlDocument);
				return;
		    }

			// The generated string is parsed on its own; it must be well-formed XML with a single
			// root element, otherwise LoadXml throws an XmlException.
			var xmlDocument2 = new XmlDocument();
			xmlDocument2.LoadXml(html);

			// A node from another XmlDocument cannot be inserted directly, so it is imported into
			// the target document; passing true copies the whole subtree, not just the root
			// element.
			XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
			xPath.ReplaceNode(xmlNode, xmlDocument);
		}

		// Decides whether the hidden-items block is emitted; at present that is the case only when
		// the form has pop-over controls.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverControls();
		}

		// Replaces the HiddenItems placeholder with an invisible table holding the pop-over
		// controls, or removes it when ShouldGenerateHiddenItemsAbstractForm returns false. The
		// same missing-placeholder check and parse/import/replace sequence as the conditional
		// confirm step apply.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPath;
			xPath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// As with ConditionalConfirm, a missing placeholder is reported before deciding
			// whether anything is generated.
			if (xmlDocument.SelectNodes(xPath.Expression).Count == 0)
				throw new WebPanelDesignerException("Invalid file structure; the 'HiddenItems' element has been removed");

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				xPath.RemoveNode(xmlDocument);
				return;
			}

			var sb = new StringBuilder();

			// The hidden items are wrapped in a table with the LanviRaTable_Invisible class.
			// The pop-over controls are then present in the form without showing up as visible
			// layout.
			sb.AppendLine(HtmlConstants.BeginTable.GetFormattedString(
				this.GetControlValue(WebFormControlNames.Table_LineSeparator_ContextHelp_Container), "LanviRaTable_Invisible"));
			// Reaching this line means ShouldGenerateHiddenItemsAbstractForm, and so
			// HasPopOverControls, already returned true, so this check passes as long as
			// HasPopOverControls returns the same value twice.
			if (HasPopOverControls())
			{
				sb.AppendLine(GetAbstractPopOverControls());
			}
			// BeginTable and EndTable must pair up so that the built string parses as the single
			// root element LoadXml requires below.
			sb.AppendLine(HtmlConstants.EndTable);

			// Parsed separately and imported for the same reason as in
			// UpdateConditionalConfirmAbstractForm: a node has to belong to the target document
			// before it can be inserted.
			var xmlDocument2 = new XmlDocument();
			xmlDocument2.LoadXml(sb.ToString());

			XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
			xPath.ReplaceNode(xmlNode, xmlDocument);
		}

		// Appends each string in htmlFormSections, in list order, as a new last child of the
		// document's root element. Each string is parsed as its own document, so each must be
		// well-formed XML with one root, or LoadXml throws. An empty list leaves the document
		// unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (var section in htmlFormSections)
			{
				var sectionDocument = new XmlDocument();
				sectionDocument.LoadXml(section);

				XmlNode xmlNode = xmlDocument.ImportNode(sectionDocument.DocumentElement, true);
				// Appending puts the sections after all existing root content and the placeholders
				// already handled. Because this runs before the cleanup passes, those passes also
				// see the appended sections.
				xmlDocument.DocumentElement.AppendChild(xmlNode);
			}
		}

		#region GetTable
		// Produces the final abstract form XML for the given web form part. The order of steps
		// matters: the content steps run first, so placeholders are either filled or removed
		// before CleanupDisposableCells, CleanupEmptyRows and CleanupRedundantTables inspect the
		// document. Moving a cleanup pass earlier would let it run on a document that still holds
		// placeholders and lacks the appended sections.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            // Both lists are replaced with new empty ones on every call, so entries gathered for
            // one form do not carry over into the next call on the same node.
            NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();
            // The document is built from the part's Model; all later steps modify this single
            // instance in place.
            var xmlDocument = GetAbstractXML(webFormPart.Model);

			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            // Like the conditional-confirm step after it, this throws a WebPanelDesignerException
            // if its placeholder is missing from the document, which stops the remaining steps.
            UpdateHiddenItemsAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument);
			// Runs after every placeholder step, so whatever sections are in htmlFormSections by
			// now are added after the content those steps produced.
			UpdateHtmlFormSections(xmlDocument);
			CleanupDisposableCells(xmlDocument);
			CleanupEmptyRows(xmlDocument);
			CleanupRedundantTables(xmlDocument);

			// OuterXml returns the serialized whole document, including the root element and
			// everything the steps above inserted or left in place.
			return xmlDocument.OuterXml;
		}
		#endregion
	}
}
