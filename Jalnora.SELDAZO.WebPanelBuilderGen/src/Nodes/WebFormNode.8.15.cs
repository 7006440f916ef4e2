/*
 * Builds the abstract web form XML for a designer root node. GetAbstractWebForm loads an abstract
 * XML template from the part's model, runs a fixed sequence of update steps on it, then runs three
 * cleanup passes and returns the serialized XML. The hidden-items step builds an HTML fragment
 * from a hidden container table, pop-over controls, optional contextual-help and line-separator
 * sections, and common resource links. It parses that fragment and grafts it into the template
 * beside the HiddenItems textblock. State shared between steps lives in the NonDeletableTables and
 * htmlFormSections fields, which GetAbstractWebForm resets at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Drawing.Design;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Architecture.UI.Framework.EditableProperties;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UIXml;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Configurations;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.DynamicView;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Events;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.HTMLForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources.UIXml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Styles;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Types.UIHints;
using LanviRa.Dynamic.Views;
using LanviRa.Dynamic.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Reorganization;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.MultipleFilters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DynamicView;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Misc;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Reorganization.RenameAttribute;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Types.Panel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the node and the named variables, events and controls it
	// contributes to the generated object. Control names such as
	// "Table_LineSeparator_ContextHelp_Container", "ModalWindow" and "ModalWebComponent" are the
	// same keys passed to this[...] when the hidden-items HTML is assembled, so renaming one side
	// without the other changes what that lookup receives.
	[NodeDefinition("WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]

	[VariableDef("ModalEventProgramName",
				 VariableVisibilityType.Protected,
				 "ModalEventProgramName",
				 true)]

	[VariableDef("ModalEventReturnValues",
				 VariableVisibilityType.Protected,
				 "ModalEventReturnValues",
				 true)]

	[VariableDef("ConfirmMessage",
				 VariableVisibilityType.Protected,
				 "ConfirmMessage",
				 true)]

	[VariableDef("ConfirmationSubId",
				 VariableVisibilityType.Regular,
				 "ConfirmationSubId",
				 true)]

	[VariableDef("ConfirmationRequired",
				 VariableVisibilityType.Protected,
				 "ConfirmationRequired",
				 true)]

	[VariableDef("ColumnTitle",
				 VariableVisibilityType.Protected,
				 "ColumnTitle",
				 true)]

	[VariableDef("StepCompleted",
				 VariableVisibilityType.Protected,
				 "WizardStepCompleted",
				 true)]

	[VariableDef("ServerNowVariable",
				 VariableVisibilityType.Protected,
				 "ServerNowVariable",
				 true)]

	[VariableDef("ServerDateVariable",
				 VariableVisibilityType.Protected,
				 "ServerDateVariable",
				 true)]

	[VariableDef("ActivityLogProperty")]

	[VariableDef("Message",
				 VariableVisibilityType.Protected,
				 "Message",
				 false)]

	[VariableDef("InCollection",
				 VariableVisibilityType.Regular,
				 "InCollection",
				 true)]

	[VariableDef("AttributeName",
				 VariableVisibilityType.Protected,
				 "AttributeName",
				 true)]

	[VariableDef("LineSeparatorControlsListItem",
				 VariableVisibilityType.Protected,
				 "LineSeparatorControlsListItem",
				 true)]

	[VariableDef("LineSeparatorControlsList",
				 VariableVisibilityType.Regular,
				 "LineSeparatorControlsList",
				 true)]

	[VariableDef("HttpRequest",
				 VariableVisibilityType.Protected,
				 "HttpRequest",
				 false)]

	[VariableDef("ContextualHelpControlsList",
				 VariableVisibilityType.Regular,
				 "ControlsList",
				 true)]

	[VariableDef("ContextualHelpControlsListItem",
				 VariableVisibilityType.Protected,
				 "ControlsListItem",
				 true)]

	[VariableDef("MultiRowCurrentIndex",
				 VariableVisibilityType.Regular,
				 "MultiRowCurrentIndex",
				 true)]

	[VariableDef("GridState",
				 VariableVisibilityType.Regular,
				 "GridState",
				 true)]

	[VariableDef("GridStateFilterValue",
				 VariableVisibilityType.Protected,
				 "GridStateFilterValue",
				 true)]

	[VariableDef("GridStateKey",
				 VariableVisibilityType.Protected,
				 "GridStateKey",
				 true)]

	[VariableDef("TrnContext",
				 VariableVisibilityType.Protected,
				 "TrnContext",
				 false)]

	[VariableDef("TrnContextAtt",
				 VariableVisibilityType.Protected,
				 "TrnContextAtt",
				 false)]

	[VariableDef("Window",
				 VariableVisibilityType.Protected,
				 "Window",
				 false)]

	[VariableDef("SavedGridView",
				 VariableVisibilityType.Protected,
				 "SavedGridView",
				 true)]

	[VariableDef("ModalWindowOrigin",
				 VariableVisibilityType.Protected,
				 "ModalWindowOrigin",
				 true)]

	[VariableDef("SelectedByDefault",
				 VariableVisibilityType.Protected,
				 "GridColumnSelectedByDefault",
				 true)]

	[VariableDef("ActivityLogProperties")]

	[VariableDef("ActivityList",
				 VariableVisibilityType.Regular,
				 "ActivityList",
				 true)]

	[VariableDef("ActivityListItem",
			     VariableVisibilityType.Regular,
			     "ActivityListItem",
			     true)]

	[VariableDef("GridConfiguration",
				 VariableVisibilityType.Protected,
				 "GridConfiguration",
				 true)]

	[VariableDef("FoundColumn",
				 VariableVisibilityType.Protected,
				 "FoundColumn",
				 true)]

	[VariableDef("WizardItemIndex",
				 VariableVisibilityType.Protected,
				 "WizardItemIndex",
				 true)]

	[VariableDef("WizardItemInCollection",
				VariableVisibilityType.Protected,
				"WizardItemInCollection",
				true)]

	[VariableDef("WizardMainSDT",
				VariableVisibilityType.Protected,
				"WizardMainSDT",
				true)]

	[VariableDef("WizardData",
				VariableVisibilityType.Protected,
				"WizardData",
				true)]

	[VariableDef("GridColumns",
				VariableVisibilityType.Protected,
				"GridColumns",
				true)]

	[VariableDef("GridColumn",
				VariableVisibilityType.Protected,
				"GridColumn",
				true)]

	[VariableDef("CurrentColumn",
				VariableVisibilityType.Protected,
				"CurrentColumn",
				true)]

	[VariableDef("MultipleFilterItem",
				 VariableVisibilityType.Protected,
				 "MultipleFilterItem_{InternalName}",
				 true)]

	[VariableDef("SELDAZOFilterValuesSDT",
				 VariableVisibilityType.Protected,
				 "SELDAZOFilterValuesSDT_{InternalName}",
				 true)]

	[VariableDef("SELDAZOFilterValuesSDTItem",
				 VariableVisibilityType.Protected,
				 "SELDAZOFilterValuesSDTItem_{InternalName}",
				 true)]

	[VariableDef("PopOverControlsSDT",
				 VariableVisibilityType.Protected,
				 "PopOverControls",
				 true)]

	[VariableDef("PopOverControlsSDTItem",
				 VariableVisibilityType.Protected,
				 "PopOverControlsItem",
				 true)]

	[VariableDef("Session")]

	[VariableDef("Guid")]

	[VariableDef("OutFile")]

	[VariableDef("PopOverSelectedUrl",
				 VariableVisibilityType.Protected,
				 "PopOverSelectedUrl",
				 true)]

	[MethodDef("ConfirmYes",
			MethodType.Event,
			MethodVisibilityType.Protected,
			"'ConfirmYes'",
			true)]

	[MethodDef("ConfirmNo",
			MethodType.Event,
			MethodVisibilityType.Protected,
			"'ConfirmNo'",
			true)]

	[MethodDef("RefreshPage",
			MethodType.UserEvent,
			MethodVisibilityType.Dynamic,
			"'U_RefreshPage'",
			false)]

	[MethodDef("ConfirmDialogOK",
			MethodType.Event,
			MethodVisibilityType.Protected,
			"K2BT_ConfirmDialog.OnOKClicked",
			true)]

	[MethodDef("OpenPage",
			MethodType.UserEvent,
			MethodVisibilityType.Dynamic,
			"'U_OpenPage'",
			false)]

	[MethodDef("ConfirmDialogCancel",
			MethodType.Event,
			MethodVisibilityType.Protected,
			"K2BT_ConfirmDialog.OnCancelClicked",
			true)]


	[MethodDef("StartPage",
			MethodType.UserEvent,
			MethodVisibilityType.Dynamic,
			"'U_StartPage'",
			false)]

	[MethodDef("ModalCancelledGlobalEvent",
			MethodType.Event,
			MethodVisibilityType.Private,
			"GlobalEvents.K2BT_ModalCancelled",
			true)]

	[MethodDef("TransactionConfirmedGlobalEvent",
			MethodType.Event,
			MethodVisibilityType.Private,
			"GlobalEvents.K2BT_ModalConfirmed",
			true)]

	[MethodDef("ModalWindowCloseEvent",
			MethodType.Event,
			MethodVisibilityType.Private,
			"K2BT_ModalWindow.OnClose",
			true)]

	[MethodDef("GlobalWizardConfirm",
			MethodType.Event,
			MethodVisibilityType.Protected,
			"GlobalEvents.SELDAZO_WizardConfirm",
			true)]

	[MethodDef("UserWizardConfirm",
			MethodType.UserEvent,
			MethodVisibilityType.Dynamic,
			"'U_WizardConfirm'",
			true)]

	[MethodDef("Start",
			MethodType.Event,
			MethodVisibilityType.Private,
			"Start",
			false)]

	[MethodDef("Refresh",
			MethodType.Event,
			MethodVisibilityType.Private,
			"Refresh",
			false)]

	[MethodDef("PopOverClearComponent",
	MethodType.Event,
	MethodVisibilityType.Private,
	"PopOver_UC.ClearComponent",
	true)]

	[MethodDef("PopOverActivateComponent",
	MethodType.Event,
	MethodVisibilityType.Private,
	"PopOver_UC.ActivateComponent",
	true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"Table_LineSeparator_ContextHelp_Container",
				true)]

	[ControlDef("ConditionalConfirmDialog",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"K2BT_ConfirmDialog",
				true)]

	[ControlDef("LineSeparatorUserControl",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"LineSeparatorUserControl",
				true)]

	[ControlDef("ContextHelpUserControl",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"ContextHelpUserControl",
				true)]

	[ControlDef("ModalWindow",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"K2BT_ModalWindow",
				true)]

	[ControlDef("ModalWebComponent",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"K2BT_ModalWindowComponent",
				true)]


	[ControlDef("PopOverUserControlName",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"PopOver_UC",
				true)]

	[ControlDef("PopOverSection",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"PopOver_Section",
				true)]

	[ControlDef("PopOverWebComponent",
				ControlType.WindowControl,
				ControlVisibilityType.Regular,
				"PopOver_WC",
				true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{		
		
		// Injects hidden-only markup into the template. The HiddenItems lookup and its exception
		// come before the ShouldGenerateHiddenItemsAbstractForm check, so a template without that
		// control fails even when nothing would be generated.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Matches textblock elements anywhere in the document whose controlName attribute is
			// exactly HiddenItems; the compiled expression only supplies its string to
			// SelectNodes.
			XPathExpression xPathContentExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

            XmlNodeList contentControlNodes = xmlDocument.SelectNodes(xPathContentExpression.Expression);

            // An empty match list is treated as a broken template and stops the whole
            // GetAbstractWebForm call, since this exception is not caught here.
            if (contentControlNodes.Count == 0) throw new WebPanelDesignerException("HiddenItems control not found in the abstract XML");

			if (this.ShouldGenerateHiddenItemsAbstractForm())
			{
				// The order of the Append calls below is the order the fragments appear in the
				// output markup.
				StringBuilder htmlContent = new StringBuilder();

                // The hidden table is built around the control registered under the container name
                // declared in the ControlDef attributes.
                htmlContent.Append(LanviRaTable.Hidden(this["Table_LineSeparator_ContextHelp_Container"]));

                htmlContent.Append(this.GetAbstractPopOverControls());

				// The contextual-help and line-separator sections are added only when some control
				// qualifies under ContainsSELDAZOControlWithAddItem.
				if (this.ContainsSELDAZOControlWithAddItem())
				{
                    // Contextual help and the line separator share the same condition, so either
                    // both sections are emitted or neither is.
                    htmlContent.Append(this.GetAbstractContextualHelpSection());

                    // The line separator section depends on the current language and on the modal
                    // window and modal web component controls looked up by name.
                    htmlContent.Append(this.GetLineSeparatorSection(this.Language, this["ModalWindow"], this["ModalWebComponent"]));
				}

				// Resource links are appended last, after every conditional section.
				htmlContent.Append(this.GetCommonResourceLinks());

				XmlDocument htmlContentNode = new XmlDocument();

				// InnerXml needs the concatenated string to be well-formed XML with exactly one
				// root element; otherwise it throws an XmlException, and because nothing has been
				// appended yet, xmlDocument is left unchanged.
				htmlContentNode.InnerXml = htmlContent.ToString();

				// ImportNode with deep set to true copies the element and all its descendants into
				// xmlDocument's ownership; appending a node still owned by the temporary document
				// would throw.
				XmlNode localizedImportedHtmlContentNode = xmlDocument.ImportNode(htmlContentNode.DocumentElement, true);

				foreach (XmlNode contentControlNode in contentControlNodes)
				{
					// The fragment is added as the last child of the textblock's parent, not as a
					// child of the textblock itself.
					contentControlNode.ParentNode.AppendChild(localizedImportedHtmlContentNode);
				}
			}
        }

        // Returns true when at least one ControlInfo node anywhere in the tree has type code 401
        // or 403 and HasAddItem set; the cast compares the enum's underlying integer value. It
        // returns false when there are no ControlInfo nodes at all.
        private bool ContainsSELDAZOControlWithAddItem()
        {
            return this.SelectElements<ControlInfoNode>("//ControlInfo").Any(c => ((int)c.Type == 401 || (int)c.Type == 403) && c.HasAddItem);

        }

        // Parses each string in htmlFormSections as its own XML document and appends it as the
        // last child of the root element, in list order. Each string must be well-formed with a
        // single root. If one fails, sections appended before it stay in the document and the rest
        // are skipped.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string htmlFormSection in htmlFormSections)
			{
				XmlDocument htmlContentNode = new XmlDocument();
				htmlContentNode.InnerXml = htmlFormSection;

                XmlNode localizedImportedHtmlContentNode = xmlDocument.ImportNode(htmlContentNode.DocumentElement, true);

				xmlDocument.DocumentElement.AppendChild(localizedImportedHtmlContentNode);
			}
		}		

		
		// Produces the finished abstract form markup for the given part. The steps mutate one
		// shared XmlDocument in sequence, and the fields reset at the top are read by the steps
		// below, so this method is the entry point that prepares them.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The tables list starts empty on each call so entries from a previous generation do
			// not carry into this one.
			NonDeletableTables = new List<string>();

			// Cleared here for the same reason: UpdateHtmlFormSections appends whatever this list
			// holds when it runs.
			htmlFormSections = new List<string>();
			
			// The template comes from the part's model; every later step edits this same document
			// in place.
			XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);

			this.UpdateTitleAbstractForm(xmlDocument);

			this.UpdateErrorViewerAbstractForm(xmlDocument);

			// This is the only update step that receives the part as well as the document.
			this.UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);

			// May throw if the template has no HiddenItems control, which aborts generation before
			// any later step runs.
			this.UpdateHiddenItemsAbstractForm(xmlDocument);

			this.UpdateConditionalConfirmAbstractForm(xmlDocument);

            // Runs after the earlier update steps, so these sections are appended to the root
            // after anything those steps placed there.
            this.UpdateHtmlFormSections(xmlDocument);

			// The three cleanup passes run only after all content has been inserted, so they act
			// on the final tree, including the injected hidden items and HTML sections.
			this.CleanupDisposableCells(xmlDocument);

			this.CleanupEmptyRows(xmlDocument);

			this.CleanupRedundantTables(xmlDocument);
			
			// Serializes the whole modified document, including every node added and removed
			// above, as the returned string.
			return xmlDocument.InnerXml;
		}		
	}
}
