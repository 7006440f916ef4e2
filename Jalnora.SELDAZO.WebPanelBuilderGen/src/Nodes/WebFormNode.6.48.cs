/*
 * Builds a web form's HTML for this designer node by starting from the layout web panel's form and
 * rewriting its marked sections. The layout reference is resolved, its form is parsed into a
 * separate XmlDocument, and each DIV section found by id is either replaced with generated markup
 * or removed, depending on the node's settings. The grid container markup is saved into GridLayout
 * and taken out of the page, then every child that implements IWebFormGenerator adds its own form
 * to the data section. The class attributes declare the variables, methods and controls the node
 * contributes to the generated object.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes list the variables, events and controls this root node adds to the object,
	// each with its visibility and generated name. Entries whose names hold {InternalName} give
	// one variable per node instance, so two nodes don't share one name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateEditable, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateEditable, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateEditable, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicEditable, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PublicEditable, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateEditable, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateEditable, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PublicEditable, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateEditable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateEditable, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateEditable, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateEditable, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicEditable, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicEditable, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PublicEditable, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicEditable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateEditable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateEditable, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateEditable, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicEditable, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateEditable, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateEditable, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateEditable, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateEditable, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateEditable, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateEditable, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateEditable, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateEditable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PrivateEditable, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateEditable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateEditable, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateEditable, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateEditable, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateEditable, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateEditable, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateEditable, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateEditable, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateEditable, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateEditable, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Script, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
	[MethodDef("Start", MethodType_Enum.Script, MethodVisibilityType_Enum.Private, "Start")]
	[MethodDef("Refresh", MethodType_Enum.Script, MethodVisibilityType_Enum.Private, "Refresh")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Script, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Script, default(MethodVisibilityType_Enum), "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Script, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Script, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum),  ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// NoInlining makes the JIT keep GetWebForm as a separate method call instead of inlining
		// it into its callers.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// The layout panel is required: a missing reference and a reference that does not
			// resolve to a WebPanel both raise the same WebPanelDesignerException.
			WebPanel webPanel;
KBObjectReference layoutObject = LayoutObject;
if (layoutObject == null)
throw new WebPanelDesignerException(LayoutObjectNotFoundMessage());
// The as cast gives null when the referenced object exists but is not a WebPanel, so that case
// falls into the check below.
webPanel = layoutObject.GetKBObject(webFormPart.Model) as WebPanel;
if (webPanel == null)
{
throw new WebPanelDesignerException(LayoutObjectNotFoundMessage());
}
// The form is parsed from its OuterXml into a new document, so the edits below change only this
// copy and not the layout panel's own form.
XmlDocument htmlObject = new XmlDocument();
htmlObject.LoadXml(webPanel.WebForm.Document.OuterXml);
// A layout whose root is GxMultiForm is rejected before any section is touched, because the
// sections are looked up in a single form.
if (htmlObject.DocumentElement.Name == "GxMultiForm")
throw new WebPanelDesignerException(MultiFormNotSupportedMessage());
// A non-empty Title is put in place of the title container as a text block. With no title, the
// section removed has the id ending in Delete, which is a different id from the one replaced.
if (!string.IsNullOrEmpty(Title))
{
XmlDocument xmlTitle = new XmlDocument();
xmlTitle.LoadXml(TextBlockHtml("ED_TB_Title", "TextBlock_Title", Title));
ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_TitleContainer\"]"), xmlTitle, htmlObject, true);
}
else
{
RemoveSection(SectionPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), htmlObject);
}
// The error viewer follows the same pattern as the title: when NeedErrorView is set it fills its
// container, otherwise the container with the Delete id is removed.
if (NeedErrorView)
{
XmlDocument xml = new XmlDocument();
xml.LoadXml(ErrorViewerHtml("ErrorViewer", "ErrorViewer"));
ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), xml, htmlObject, true);
}
else
{
RemoveSection(SectionPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), htmlObject);
}
// Conditional Confirmation
if (HasConditionalConfirm())
{
// Button types and sizes for the Yes and No buttons come from the designer part's settings, so the
// Part must be a FormDesignerPart here.
WebPanelDesignerSettings wbSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
StringBuilder wpForm = new StringBuilder();
// The markup is a table with one centred cell that holds the hidden subscription id, then a dialog
// section. The dialog holds an inner section with the message and a buttons section. The three
// CloseSectionHtml calls below close the buttons, inner and dialog sections in that order before
// the cell and table close.
wpForm.Append(OpenTableHtml(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
wpForm.Append("<TR align=\"center\" valign=\"middle\"><TD>");
var parameters = new Dictionary<string, object>();
parameters.Add("visible", false);
// ConfirmationSubId is rendered hidden, with visible=false and no theme class.
wpForm.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, parameters));
// A new dictionary is made so visible=false is not passed to the message variable, which gets only
// ReadOnly=true.
parameters = new Dictionary<string, object>();
parameters.Add("ReadOnly", true);
wpForm.Append(OpenSectionHtml("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
wpForm.Append(OpenSectionHtml(GetControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
wpForm.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, parameters));
wpForm.Append(OpenSectionHtml("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
// Each button is bound to the name generated for the ConfirmYes or ConfirmNo method, so clicking
// it raises that node event.
wpForm.Append(ButtonHtml("I_ButtonConfirmYes", wbSettings.ConfirmYesButtonType, wbSettings.ConfirmYesButtonSize, GetMethodName("ConfirmYes")));
wpForm.Append(ButtonHtml("I_ButtonConfirmNo", wbSettings.ConfirmNoButtonType, wbSettings.ConfirmNoButtonSize, GetMethodName("ConfirmNo")));
wpForm.Append(CloseSectionHtml());
wpForm.Append(CloseSectionHtml());
wpForm.Append(CloseSectionHtml());
wpForm.Append("</TD></TR>");
wpForm.Append(CloseTableHtml());
XmlDocument xmlCondConf = new XmlDocument();
// The builder output must be well-formed XML, because any unclosed tag from the helpers makes
// LoadXml throw.
xmlCondConf.LoadXml(wpForm.ToString());
// Without a conditional confirm, the same section id is removed instead of being filled.
ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlCondConf, htmlObject, false);
}
else
{
RemoveSection(SectionPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), htmlObject);
}
// The grid container is required in the layout. Without it generation stops with an exception
// rather than producing a form with no grid.
XmlNode divGridLayout = htmlObject.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
if (divGridLayout == null)
{
throw new WebPanelDesignerException(GridContainerNotFoundMessage());
}
// The grid container's whole markup is kept in GridLayout before its section is removed from the
// page, so it is no longer part of the returned HTML.
GridLayout = divGridLayout.OuterXml;
RemoveSection(SectionPath("//DIV[@id=\"K2BSection_AllGridContainer\"]"), htmlObject);
StringBuilder sb = new StringBuilder();
// OpenContainerHtml is paired with CloseSectionHtml below, so the data section always gets one
// wrapping element even when no child produces markup.
sb.Append(OpenContainerHtml());
// Children are visited in their order, and only those implementing IWebFormGenerator add markup.
// Every child gets the same webFormPart.
foreach (BaseDesignerNode node in Children)
{
IWebFormGenerator generator = node as IWebFormGenerator;
if (generator != null)
sb.Append(generator.GetWebForm(webFormPart));
}
sb.Append(CloseSectionHtml());
XmlDocument xmlDataGen = new XmlDocument();
xmlDataGen.LoadXml(sb.ToString());
ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_DataGen\"]"), xmlDataGen, htmlObject, false);
sb = new StringBuilder();
var htmlContextualHelp = new XmlDocument();
sb.Append(OpenContainerHtml());
// Contextual help is needed when any Variable or SDTVariable element has a non-empty
// ContextualHelpValue. For example, 0 variables and 2 SDT variables give 2 > 0, so one help user
// control bound to ContextualHelpControlsList is added. With none, the empty container still
// replaces the hidden items section.
var variableControls = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
var sdtControls = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
if (variableControls.Count + sdtControls.Count > 0)
{
sb.Append(UserControlHtml("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
}
sb.Append(CloseSectionHtml());
htmlContextualHelp.LoadXml(sb.ToString());
ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), htmlContextualHelp, htmlObject, false);
// The result is the full rewritten document serialized as XML text, with the root element
// unchanged from the layout's form.
return htmlObject.OuterXml;
		}

	}
}
