/*
 * Fills in a layout template for a designer root node and returns it as the final web form markup.
 * GetWebForm gets the layout's result data for the designer part and parses it into one
 * XmlDocument. It then goes through the template's placeholder DIVs in a fixed order: title, error
 * viewer, conditional confirm dialog, grid marker, data generation and hidden items. Each DIV is
 * either removed or replaced by an HTML fragment, which is built in a StringBuilder and parsed as
 * XML first. Child nodes that implement IWebFormGenerator add their own markup, in child order, to
 * the data generation section.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Library;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CodeGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Library;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Common.Framework;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// GetWebForm refers to some of the definitions below by name through GetVariableName,
	// GetControlName and GetEventReference: ConfirmationSubId, ConfirmMessage,
	// ContextualHelpControlsList, ConditionalConfirmDialog, ConfirmYes and ConfirmNo.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef ("OutFile")]
    [VariableDef ("Session")]

	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("Guid")]

	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[MethodDef("OpenPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region DataSet Generation

		// Returns the whole filled template as an XML string, or throws WebPanelDesignerException
		// when the layout, its result data or its content is missing or empty. webFormPart is not
		// used to read the template; it is only passed on to child generators.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// The same NoResultData message is used whether the layout object or its result is
			// missing, so the caller cannot tell these two cases apart from the message.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Properties.Resources.NoResultData);

			// The template comes from the designer part, not from the web form part being
			// generated.
			object oResultStr = LayoutObject.GetResultData(WebPanelDesignerPart);
			if (oResultStr == null)
				throw new WebPanelDesignerException(Properties.Resources.NoResultData);
			// A non-null result that converts to an empty string has its own NoContentGenerated
			// message, checked before any XML parsing is tried.
			if (Support.ToString(oResultStr) == string.Empty)
				throw new WebPanelDesignerException(Properties.Resources.NoContentGenerated);

			XmlDocument result = new XmlDocument();
			// Every later section edits this one document in place, so the order of the
			// replacements and removals below matters only where they target the same ids.
			XmlUtil.LoadXml(result, Support.ToString(oResultStr));
			XmlDocument xmlDoc;

			// The builder is reassigned for each section, so one section's markup never leaks into
			// the next fragment.
			StringBuilder sb;

			// Title - DIV: K2BSection_TitleContainer
			if (string.IsNullOrEmpty(this.Title))
				XmlUtil.RemoveNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), result);
			else
			{
				// With a non-empty Title, a text block holding the title replaces the title
				// container DIV. With an empty Title, the branch above removes the DIV whose id
				// has the Delete suffix instead.
				xmlDoc = new XmlDocument();
				XmlUtil.LoadXml(xmlDoc, HtmlDefinitions.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				XmlUtil.ReplaceNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_TitleContainer\"]"), xmlDoc, result, true);
			}

			// Error Viewer - DIV: K2BSection_ErrorViewerContainer
			if (this.NeedErrorView)
			{
				// When NeedErrorView is false, only the error viewer DIV with the Delete suffix is
				// removed, and the unsuffixed container is left untouched.
				xmlDoc = new XmlDocument();
				XmlUtil.LoadXml(xmlDoc, HtmlDefinitions.ErrorViewer("ErrorViewer", "ErrorViewer"));
				XmlUtil.ReplaceNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), xmlDoc, result, true);
			}
			else
				XmlUtil.RemoveNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), result);

			// Confirm Dialog - DIV: K2BSection_ConditionalConfirm
			if (HasConditionalConfirm())
			{
				// The settings are read only when a confirm dialog is needed; they supply the text
				// and tooltip of both buttons.
				WebPanelDesignerSettings webSettings = WebPanelDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb = new StringBuilder();
				sb.Append(HtmlDefinitions.CreateTable(this.GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				// The dialog sits in a single centered table cell, which is closed again after the
				// buttons.
				sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				Dictionary<string, object> myDictionary = new Dictionary<string, object>();
				// ConfirmationSubId is emitted as a hidden variable, so it can carry state without
				// being shown.
				myDictionary.Add("visible", false);
				sb.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, myDictionary));

				// A new dictionary is needed here; reusing the old one would also mark
				// ConfirmMessage as not visible.
				myDictionary = new Dictionary<string, object>();
				myDictionary.Add("ReadOnly", true);
				// Three DIVs are opened here and closed by the three EndDiv appends below. The
				// fragment is parsed as XML, so the opening and closing tags must match.
				sb.Append(GetHtmlDivTag("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				sb.Append(GetHtmlDivTag("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				sb.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, myDictionary));
				sb.Append(GetHtmlDivTag("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is wired to the event reference of ConfirmYes or ConfirmNo, the
				// events declared on the class with those names.
				sb.Append(HtmlDefinitions.CreateInputButton("I_ButtonConfirmYes", webSettings.ConfirmYesButtonText, webSettings.ConfirmYesButtonTooltip, this.GetEventReference("ConfirmYes")));
				sb.Append(HtmlDefinitions.CreateInputButton("I_ButtonConfirmNo", webSettings.ConfirmNoButtonText, webSettings.ConfirmNoButtonTooltip, this.GetEventReference("ConfirmNo")));
				sb.Append(HtmlDefinitions.EndDiv);
				sb.Append(HtmlDefinitions.EndDiv);
				sb.Append(HtmlDefinitions.EndDiv);

				sb.Append("</TD></TR>");
				sb.Append(HtmlDefinitions.EndTable);

				xmlDoc = new XmlDocument();
				XmlUtil.LoadXml(xmlDoc, sb.ToString());
				// Unlike the title and error viewer sections, this one replaces and removes the
				// same unsuffixed ConditionalConfirm id in both branches.
				XmlUtil.ReplaceNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlDoc, result, false);
			}
			else
			{
				XmlUtil.RemoveNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), result);
			}

			// All Grid - DIV: K2BSection_AllGridContainer
			if (XmlUtil.SelectSingleNode(result, "//DIV[@id=\"K2BSection_AllGridContainer\"]") != null)
			{
				// The all-grid DIV only acts as a required marker. It is removed when present, and
				// a template without it is rejected with NoWebPanelDiv, after the earlier sections
				// have already been edited.
				XmlUtil.RemoveNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_AllGridContainer\"]"), result);
			}
			else
			{
				// The exception leaves the partly edited document unused, because nothing is
				// returned.
				throw new WebPanelDesignerException(Properties.Resources.NoWebPanelDiv);
			}

			// Data Gen - DIV: K2BSection_DataGen
			sb = new StringBuilder();
			// GetCommonDiv opens a wrapper DIV that the EndDiv after the loop closes. The
			// children's markup goes inside it, and the whole thing must parse as one XML
			// fragment.
			sb.Append(GetCommonDiv());
			// Children are visited in their stored order, so their markup appears in that order.
			// Children that do not implement IWebFormGenerator add nothing.
			foreach (var item in base.Children)
			{
				if (item is IWebFormGenerator)
				{
					// Each child gets the same webFormPart. Its returned markup is joined as plain
					// text, so one malformed child fragment makes the load below fail for the
					// whole section.
					sb.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
				}
			}
			sb.Append(HtmlDefinitions.EndDiv);

			xmlDoc = new XmlDocument();
			XmlUtil.LoadXml(xmlDoc, sb.ToString());
			XmlUtil.ReplaceNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_DataGen\"]"), xmlDoc, result, false);

			// Hidden Items - DIV: K2BSection_HiddenItemsContainer
			sb = new StringBuilder();
			// A new document is used so that the data generation fragment already inserted is not
			// reloaded or changed.
			xmlDoc = new XmlDocument();
			sb.Append(GetCommonDiv());

			// Both queries look for nodes with a non-empty ContextualHelpValue, one for Variable
			// and one for SDTVariable. Union drops duplicates, and Any only checks whether at
			// least one match exists.
			IEnumerable<BaseDesignerNode> nl = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]").Union(base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]"));
			if (nl.Any())
			{
				// A single contextual help control bound to ContextualHelpControlsList is added
				// however many variables match. For example, three variables with help text still
				// produce one control.
				sb.Append(LayoutUtils.GetContextualHelpControlsGenerator("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
			}
			// With no matches, the hidden items DIV is still replaced, in that case by an empty
			// common wrapper DIV.
			sb.Append(HtmlDefinitions.EndDiv);

			XmlUtil.LoadXml(xmlDoc, sb.ToString());
			XmlUtil.ReplaceNode(XmlUtil.CreateXmlPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), xmlDoc, result, false);

			// OuterXml serializes the entire edited document, including every template content
			// outside the replaced DIVs.
			return result.OuterXml;
		}
		#endregion
	}

}
