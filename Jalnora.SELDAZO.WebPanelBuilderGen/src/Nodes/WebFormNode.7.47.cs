/*
 * Produces the final web form XML for this designer node from the HTML of a referenced layout web
 * panel. It loads that layout into an XmlDocument, rejects multi-form layouts, and then fills or
 * removes each known DIV section: title, error viewer, conditional confirmation dialog, generated
 * data area and hidden items. Along the way it stores the inner markup of the grid container
 * section in GridLayout and removes that section from the page. The data area is built by
 * concatenating the GetWebForm output of each IWebFormGenerator node in the UDM subtree. The class
 * attributes declare the controls, methods and variables the node contributes, including the
 * confirmation pieces referenced here (TableConditionalConfirm, ConfirmationSubId, ConfirmMessage,
 * ConfirmYes, ConfirmNo).
 */
using Artech.Architecture.Common.DataModel;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Util;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Resources;

#pragma warning disable 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the design-time controls, events and variables of the web form node; several of
	// these names are resolved through GetControlName, GetVariableName and GetMethodName when the
	// form markup is generated below.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.Design, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Static, MethodVisibilityType_Enum.Design, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Dynamic, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Dynamic, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.STatic, ControlVisibilityType_Enum.Design, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Static, MethodVisibilityType_Enum.Design, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Dynamic, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Dynamic, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Dynamic, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Design, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Design, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Dynamic, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Design, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Dynamic, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Dynamic, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Dynamic, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Dynamic, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Dynamic, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Design, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Dynamic, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Design, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Design, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Design, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Design, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Dynamic, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Dynamic, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Dynamic, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Dynamic, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Dynamic, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Dynamic, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Static, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Dynamic, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Dynamic, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Static, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Dynamic, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Dynamic, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Dynamic, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Dynamic, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Dynamic, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Dynamic, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Dynamic, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Dynamic, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		#region Webform Generation methods

		// Returns the layout panel's form XML with each K2B section filled in or cleaned according
		// to the node's state. As a side effect it sets GridLayout from the layout's grid
		// container. Any missing or unsupported layout ends in a WebPanelDesignerException rather
		// than a partial result.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			KBObjectReference layoutReference = LayoutObject;
			// A node with no layout reference cannot produce a form, so generation stops here.
			if (layoutReference == null)
			{
				throw new WebPanelDesignerException(K2BBuilderResources.LayoutNotFound);
			}
			// The reference may resolve to an object that is not a WebPanel; the as cast then
			// yields null and fails with the same LayoutNotFound message.
			WebPanel webPanel = layoutReference.GetObject(webFormPart.Model) as WebPanel;
			if (webPanel == null)
			{
				throw new WebPanelDesignerException(K2BBuilderResources.LayoutNotFound);
			}

			XmlDocument xmlPanel = new XmlDocument();
			// The layout's editable form content must be well-formed XML, or LoadXml throws before
			// any section is processed.
			xmlPanel.LoadXml(webPanel.WebForm.EditableContent);
			// A GxMultiForm root ends generation with MultiFormNotSupported before any section of
			// the document is changed.
			if (xmlPanel.DocumentElement.Name == "GxMultiForm")
			{
				throw new WebPanelDesignerException(K2BBuilderResources.MultiFormNotSupported);
			}

			// Set the Page Title value in the page header.
			if (!string.IsNullOrEmpty(Title))
			{
				// The title text block is parsed into its own document so it can be grafted into
				// the K2BSection_TitleContainer DIV of the layout.
				var title = new XmlDocument();
				title.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				WebForm.SetWebFormPart(new XPathSelector("//DIV[@id=\"K2BSection_TitleContainer\"]"), title, xmlPanel, true);
			}
			else
			{
				// With no title, the cleaned section is K2BSection_TitleContainerDelete, a
				// different DIV id from the one filled when a title exists.
				WebForm.CleanPageHtmlSection(new XPathSelector("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), xmlPanel);
			}

			// Set the error viewer in the page.
			if (NeedErrorView)
			{
				// The error viewer markup is parsed separately and inserted into
				// K2BSection_ErrorViewerContainer only when NeedErrorView is set.
				var errorViewer = new XmlDocument();
				errorViewer.LoadXml(WebForm.ErrorViewerGenerate("ErrorViewer", "ErrorViewer"));
				WebForm.SetWebFormPart(new XPathSelector("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewer, xmlPanel, true);
			}
			else
			{
				// Without an error viewer, the K2BSection_ErrorViewerContainerDelete DIV is
				// cleaned instead, again a separate id from the one filled.
				WebForm.CleanPageHtmlSection(new XPathSelector("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), xmlPanel);
			}

			if (HasConditionalConfirm())
			{
				// Button labels and tooltips of the confirmation dialog come from the web panel
				// designer settings of the owning FormDesignerPart.
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmationLayout = new StringBuilder();
				// The dialog is assembled as a markup string and parsed only at the end, so every
				// opening tag appended here needs its matching end. The table opened here is
				// closed by TableEnd, the TR/TD by the literal end tags, and the three Div calls
				// by the three DivEnd calls.
				confirmationLayout.Append(WebForm.Table(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmationLayout.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				Dictionary<string, object> hiddenItems = new Dictionary<string, object>();
				// ConfirmationSubId is placed on the form but marked not visible.
				hiddenItems.Add("visible", false);
				confirmationLayout.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, hiddenItems));

				Dictionary<string, object> readOnlyItems = new Dictionary<string, object>();
				// ConfirmMessage is rendered read-only inside the inner dialog section.
				readOnlyItems.Add("ReadOnly", true);
				confirmationLayout.Append(WebForm.Div("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmationLayout.Append(WebForm.Div("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmationLayout.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, readOnlyItems));
				confirmationLayout.Append(WebForm.Div("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is wired to the confirm event name resolved through GetMethodName,
				// so Yes raises ConfirmYes and No raises ConfirmNo.
				confirmationLayout.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConditionalConfirmDialog_Yes_Label, settings.ConditionalConfirmDialog_Yes_Comment, GetMethodName("ConfirmYes")));
				confirmationLayout.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConditionalConfirmDialog_No_Label, settings.ConditionalConfirmDialog_No_Comment, GetMethodName("ConfirmNo")));
				// These three DivEnd calls close, in reverse order, the buttons div, the inner
				// dialog div and the outer dialog div.
				confirmationLayout.Append(WebForm.DivEnd());
				confirmationLayout.Append(WebForm.DivEnd());
				confirmationLayout.Append(WebForm.DivEnd());
				confirmationLayout.Append("</TD></TR>");
				confirmationLayout.Append(WebForm.TableEnd());

				XmlDocument confirmationDoc = new XmlDocument();
				confirmationDoc.LoadXml(confirmationLayout.ToString());
				// Fill and clean both target the K2BSection_ConditionalConfirm id, so this section
				// is either populated or removed.
				WebForm.SetWebFormPart(new XPathSelector("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), confirmationDoc, xmlPanel, false);
			}
			else
			{
				WebForm.CleanPageHtmlSection(new XPathSelector("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlPanel);
			}

			// The layout must contain a K2BSection_AllGridContainer DIV; without it generation
			// fails with GridContainerNotFound.
			XmlNode gridContainerNode = xmlPanel.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
			if (gridContainerNode == null)
			{
				throw new WebPanelDesignerException(K2BBuilderResources.GridContainerNotFound);
			}
			// The grid container markup is stored in GridLayout before the section is cleaned,
			// because cleaning first would discard that markup.
			GridLayout = gridContainerNode.InnerXml;
			WebForm.CleanPageHtmlSection(new XPathSelector("//DIV[@id=\"K2BSection_AllGridContainer\"]"), xmlPanel);

			StringBuilder layoutBuilder = new StringBuilder();
			// Child fragments are wrapped in one outer div so the concatenated output has a single
			// root element that LoadXml can parse.
			layoutBuilder.Append(WebForm.DivBegin());
			// Children appear in the data section in the order GetAllUDMSubTree returns them;
			// nodes that do not implement IWebFormGenerator add nothing.
			foreach (BaseDesignerNode child in this.GetAllUDMSubTree())
			{
				if (child is IWebFormGenerator)
				{
					layoutBuilder.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
			}
			layoutBuilder.Append(WebForm.DivEnd());

			XmlDocument layoutWebFormDoc = new XmlDocument();
			layoutWebFormDoc.LoadXml(layoutBuilder.ToString());
			// The generated layout goes into K2BSection_DataGen; if no child contributes markup,
			// only the empty wrapper div is inserted.
			WebForm.SetWebFormPart(new XPathSelector("//DIV[@id=\"K2BSection_DataGen\"]"), layoutWebFormDoc, xmlPanel, false);

			// Set the hidden items into the view.
			StringBuilder hiddenItemsBuilder = new StringBuilder();
			XmlDocument hiddenItemsWebFormDoc = new XmlDocument();
			// As with the data section, the hidden items are wrapped in a single div so the
			// fragment parses as one document.
			hiddenItemsBuilder.Append(WebForm.DivBegin());
			IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// The contextual help control is added only when at least one Variable or SDTVariable
			// node has a non-empty ContextualHelpValue. For example, zero such variables and one
			// such SDT variable gives 0 + 1 > 0, so the control is added.
			if (helpVariables.Count + helpSdtVariables.Count > 0)
			{
				hiddenItemsBuilder.Append(WebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			// The wrapper div is closed and inserted even when it holds no contextual help
			// control.
			hiddenItemsBuilder.Append(WebForm.DivEnd());
			hiddenItemsWebFormDoc.LoadXml(hiddenItemsBuilder.ToString());
			WebForm.SetWebFormPart(new XPathSelector("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItemsWebFormDoc, xmlPanel, false);

			// The result is the serialized, modified layout document, not the original
			// EditableContent string.
			return xmlPanel.InnerXml;
		}
		#endregion
	}
}
