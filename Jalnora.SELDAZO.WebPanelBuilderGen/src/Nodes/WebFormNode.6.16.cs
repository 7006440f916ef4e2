/*
 * Builds the HTML for a web panel's form by starting from the layout's form element and filling
 * its fixed DIV placeholders in a set order. The title, error viewer and conditional-confirm
 * sections are each either filled with generated markup or passed to
 * HTMLFormUtil.DeleteNodeInHTML, depending on this node's settings. The grid container placeholder
 * must exist and is then removed. The output of every child web-form generator goes into the
 * DataGen section, and a contextual-help user control goes into the hidden-items section. Every
 * step edits the same XmlDocument, which is serialized and returned at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using System.Text;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DSL.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resources;
using Artech.Common.Util;
using Artech.Genexus.Common;
using System.Reflection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DropManagers.VariableValueDropper;
using WinForm = System.Windows.Forms;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and events this node contributes by name.
	// GetWebForm looks up several of them: the ConfirmationSubId, ConfirmMessage and
	// ContextualHelpControlsList variables, the ConditionalConfirmDialog control, and the
	// ConfirmYes and ConfirmNo events. Renaming an entry here therefore has to be matched there.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoWeb, "ConfirmMessage")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NoWeb, "ModalEventProgramName")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoWeb, "ConfirmationRequired")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NoWeb, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NoWeb, "WizardData")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NoWeb, "ServerDateVariable")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NoWeb, "GridStateFilterValue")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NoWeb, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NoWeb, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoWeb, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoWeb, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoWeb, "WizardItemInCollection")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NoWeb, "GridStateKey")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NoWeb, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NoWeb, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NoWeb, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NoWeb, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NoWeb, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NoWeb, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.NoWeb, "Window", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoWeb, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NoWeb, "GridColumn")]
	[VariableDef("Session")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NoWeb, "ModalWindowOrigin")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NoWeb, "ModalEventReturnValues")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoWeb, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NoWeb, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NoWeb, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NoWeb, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NoWeb, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NoWeb, "PopOverControlsItem")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NoWeb, "PopOverSelectedUrl")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NoWeb, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NoWeb, "AttributeName")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.NoWeb, "GridConfiguration")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NoWeb, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NoWeb, "GridColumns")]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "PopOver_WC")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "K2BT_ConfirmDialog")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "ContextHelpUserControl")]
	[ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Done, "K2BT_ModalWindowComponent")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose")]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region IWebFormGenerator Members

		// Returns the finished form as an XML string. webFormPart is not read here; it is only
		// passed on unchanged to each child generator. Any failed check throws
		// WebPanelDesignerException before a string is produced.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Starts as null and is set in the block below. Every later insert and delete works on
			// this one document, so that block has to run first.
			XmlDocument xHTML = null; 
			StringBuilder sbForm;         
			XmlDocument xDataGen;
			XmlDocument xHiddenGen;
			XmlDocument xErrorViewer;
			XmlDocument xTitleContainer;
			WebPanelDesignerSettings settings;
			StringBuilder sbConditionalConfirm; /*Conditional Confirm HTML Container*/
			// Reassigned to a fresh dictionary for each rendered variable. This keeps the hidden
			// flag of ConfirmationSubId from also applying to ConfirmMessage.
			Dictionary<string, object> properties;
			XmlDocument xConditionalConfirm; /*Conditional Confirm Container*/

			//Xml HTML
			{
				// A missing layout object is reported with the same message as a missing form
				// element.
				if (LayoutObject == null)
					throw new WebPanelDesignerException(Resources.HTMLWebFormElementNotFoundExceptionMessage);

				XmlNode xnHtmlContainer = LayoutObject.SelectSingleNode(LayoutConstants.xPATH_HTML_CONTROL_CONTAINER_DIV);
				// Takes the first element of type BaseLayoutFormTag under the container DIV. The
				// as-cast yields null when no such element is found, which the next check reports.
				var result = xnHtmlContainer.FirstOfTypeElementNotLinqfied<BaseLayoutFormTag>() as BaseDesignerNode;
					
				if (result == null)
					throw new WebPanelDesignerException(Resources.HTMLWebFormElementNotFoundExceptionMessage);
				// Reports an element that is not a form tag with its own message, separate from
				// the not-found case.
				if (result is BaseLayoutFormTag == false)
					throw new WebPanelDesignerException(Resources.NotAHTMLFormExceptionMessage);

				// All later edits and the final OuterXml work on the document obtained here.
				xHTML = (XmlDocument)result.GetXmlDocument();    
			}

			// Both a null and an empty title take the else branch, so no title text block is
			// rendered.
			if (!string.IsNullOrEmpty(this.Title)) 
			{
				xTitleContainer = new XmlDocument();
				// The rendered text block must be well-formed XML, since XmlDocument.LoadXml
				// throws an XmlException otherwise. The title and error-viewer inserts pass true
				// as the last argument, while the later sections pass false.
				xTitleContainer.LoadXml(HTMLGenerator.RenderTextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				HTMLFormUtil.InsertNodeInHTML("//DIV[@id=\"K2BSection_TitleContainer\"]", xTitleContainer, xHTML, true);
			}
			else 
			{
				// Targets the DIV whose id is K2BSection_TitleContainerDelete, which is a
				// different id from the insertion target above.
				HTMLFormUtil.DeleteNodeInHTML("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", xHTML);
			}

			//Error Viewer Container
			if (NeedErrorView)
			{
				// Same pattern as the title: the error viewer markup is parsed into its own
				// document and inserted into its container, or the matching Delete DIV is handed
				// to DeleteNodeInHTML when NeedErrorView is false.
				xErrorViewer = new XmlDocument();
				xErrorViewer.LoadXml(HTMLGenerator.RenderErrorViewer("ErrorViewer", "ErrorViewer"));
				HTMLFormUtil.InsertNodeInHTML("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", xErrorViewer, xHTML, true);
			}
			else
			{
				HTMLFormUtil.DeleteNodeInHTML("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", xHTML);
			}

			//Conditional Confirm Code
			if (HasConditionalConfirm())
			{
				// Settings are read only when a conditional confirm exists. They supply the text
				// and image URL of both confirm buttons.
				settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
				sbConditionalConfirm = new StringBuilder();
				// The markup is a table, then a row and cell, then three nested sections: dialog,
				// inner and buttons. The three LAYOUT_SECTION_END appends below close those
				// sections, and then the cell, row and table are closed. Adding or removing a
				// section without matching its end would make LoadXml fail on unbalanced tags.
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_TABLE_RENDER(this.GetControl("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				sbConditionalConfirm.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				properties = new Dictionary<string, object>();
				// ConfirmationSubId is emitted hidden with no CSS class, while ConfirmMessage
				// below is emitted read-only with the Attribute_ConditionalConfirm class.
				properties.Add("visible", false);
				sbConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariable("ConfirmationSubId"), string.Empty, null, properties));

				properties = new Dictionary<string, object>();
				properties.Add("ReadOnly", true);
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_RENDER("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_RENDER("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				
				sbConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, properties));

				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_RENDER("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// The two buttons fire the ConfirmYes and ConfirmNo events declared in the
				// MethodDef attributes, with labels and images taken from the designer settings.
				sbConditionalConfirm.Append(HTMLGenerator.RenderButton("I_ButtonConfirmYes", settings.ConfirmYesButtonText, settings.ConfirmYesButtonImageUrl, this.GetEvent("ConfirmYes")));

				sbConditionalConfirm.Append(HTMLGenerator.RenderButton("I_ButtonConfirmNo", settings.ConfirmNoButtonText, settings.ConfirmNoButtonImageUrl, this.GetEvent("ConfirmNo")));

				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_END);
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_END);
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_SECTION_END);
				sbConditionalConfirm.Append("</TD></TR>");
				sbConditionalConfirm.Append(LayoutConstants.LAYOUT_TABLE_END);

				xConditionalConfirm = new XmlDocument();
				xConditionalConfirm.LoadXml(sbConditionalConfirm.ToString());
				// Without a conditional confirm, the else branch passes this same
				// K2BSection_ConditionalConfirm DIV to DeleteNodeInHTML instead.
				HTMLFormUtil.InsertNodeInHTML("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", xConditionalConfirm, xHTML, false);
			}
			else
			{
				HTMLFormUtil.DeleteNodeInHTML("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", xHTML);
			}

			// The grid container DIV is required in the layout. If it is missing, generation
			// throws here, before any child generator runs.
			if (xHTML.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Resources.AllGridContainerNotFoundExceptionMessage);

			// The check and this delete both target K2BSection_AllGridContainer, so the check must
			// stay ahead of it.
			HTMLFormUtil.DeleteNodeInHTML("//DIV[@id=\"K2BSection_AllGridContainer\"]", xHTML);

			//Generated Data Container
			sbForm = new StringBuilder();
			// Wrapping all generator output in one section gives LoadXml a single root element.
			// XmlDocument rejects several sibling top-level fragments. With no generators, the
			// result is just the section start and end.
			sbForm.Append(LayoutConstants.LAYOUT_SECTION_START);
			// Items that do not implement IWebFormGenerator are skipped. The others are
			// concatenated in the order GetAllWebFormGenerators yields them.
			foreach (var item in GetAllWebFormGenerators())
			{
				var webFormGenerators = item as IWebFormGenerator;
				
				if(webFormGenerators != null)
				{
					// Each child receives the same webFormPart and returns a fragment that must
					// itself be well-formed. One malformed child makes the LoadXml below throw for
					// the whole form.
					sbForm.Append(webFormGenerators.GetWebForm(webFormPart));
				}
			}
			sbForm.Append(LayoutConstants.LAYOUT_SECTION_END);

			xDataGen = new XmlDocument();
			xDataGen.LoadXml(sbForm.ToString());
			HTMLFormUtil.InsertNodeInHTML("//DIV[@id=\"K2BSection_DataGen\"]", xDataGen, xHTML, false);

			//Hidden Controls Container
			sbForm = new StringBuilder();
			// sbForm is replaced with a new builder so none of the generated data markup carries
			// over into the hidden section.
			xHiddenGen = new XmlDocument();
			sbForm.Append(LayoutConstants.LAYOUT_SECTION_START);
			// In XPath, comparing a missing attribute with a string using != is false. So only
			// Variable and SDTVariable elements that carry a non-empty ContextualHelpValue are
			// selected.
			var variablesNodes = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			var sdtNodes = this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

			// Union also drops duplicates, but only existence matters here. One help user control
			// is rendered however many variables match.
			if (variablesNodes.Union(sdtNodes).Any()) 
			{
				// The user control is bound to the ContextualHelpControlsList variable declared as
				// public in the attributes above.
				sbForm.Append(HTMLGenerator.RenderUserControl("I_ContextualHelpUserContol", this.GetVariable("ContextualHelpControlsList")));
			}
			sbForm.Append(LayoutConstants.LAYOUT_SECTION_END);

			xHiddenGen.LoadXml(sbForm.ToString());
			// The wrapping section is inserted even when no contextual-help variable exists, so
			// the hidden-items DIV always receives at least an empty section.
			HTMLFormUtil.InsertNodeInHTML("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", xHiddenGen, xHTML, false);

			// Serializes the whole edited form document, including every insert and delete made
			// above.
			return xHTML.OuterXml;
		}

		#endregion IWebFormGenerator Members
	}
}
