/*
 * Builds the web form markup for the root node of a web panel designer. It clones the layout
 * template read from LayoutObject and either fills or removes DIV placeholders, found by XPath on
 * their id, for the title, the error viewer, the conditional confirmation dialog and the hidden
 * items. It then fills the data placeholder with markup from each child element that implements
 * IWebFormGenerator. Every fragment is built as a string by WebForm helpers and parsed into its
 * own XmlDocument before it replaces a placeholder, so each fragment must be well-formed XML with
 * a single root element. The edited clone is finally converted into an HTML string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Props;
using WebpanelHelper = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebPanelHelper;
using ObjectPropertyNames = Artech.Genexus.Common.Objects.Properties.PropertyNames;
using LayoutNodeProperties = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutNodeProperties;
using WebpanelControlsProperties = Jalnora.SELDAZO.WebPanelBuilderGen.ControlsProperties.WebPanelControlsProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls.Dialogs;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParseHelper;
using WebPanelMessage = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Messages.WebPanelMessage;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{    
    // The first argument of each VariableDef, MethodDef and ControlDef attribute is the key that
    // the code below passes to GetVariableName, GetMethodCall or GetControlName, as with
    // ConfirmationSubId, ConfirmYes and TableConditionalConfirm.
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
    CaptionProperties = "Title",
    InternalNameVisible = false
    )]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Code, "GridStateKey", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.UserAndCode, "GridState", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Code, "WizardData", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Code, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Code, "WizardItemInCollection", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Code, "WizardMainSDT", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Code, "WizardStepCompleted", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Code, "ServerNowVariable", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Code, "ServerDateVariable", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Code, "GridStateFilterValue", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Code, "GridColumns", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Code, "GridColumn", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Code, "CurrentColumn", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Code, "FoundColumn", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Code, "AttributeName", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Code, "ColumnTitle", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Code, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Code, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Code, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Code, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.UserAndCode, "ControlsList", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Code, "ConfirmationRequired", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Code, "ConfirmMessage", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Code, "ControlsListItem", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.UserAndCode, "ConfirmationSubId", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.UserAndCode, "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.UserAndCode, "ActivityListItem", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserAndCode, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.UserAndCode, "InCollection", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Code, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.UserAndCode, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Code, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Code, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Code, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Code, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Code, "Window", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Code, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Code, "TrnContextAtt", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Code, "Message", false)]
    [MethodDef("Start", MethodType_Enum.Def, MethodVisibilityType_Enum.AfterRefresh, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Def, MethodVisibilityType_Enum.AfterRefresh, "Refresh", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Def, MethodVisibilityType_Enum.FirstExceptUser, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Def, MethodVisibilityType_Enum.FirstExceptUser, "'ConfirmNo'", true)]
    [MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_OpenPage'", false)]    
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.UserCode, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Def, MethodVisibilityType_Enum.FirstExceptUser, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Def, MethodVisibilityType_Enum.AfterRefresh, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Def, MethodVisibilityType_Enum.AfterRefresh, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Empty, ControlVisibilityType_Enum.Code, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
                                        IVariablesGenerator,
                                        IMethodsGenerator,
                                        IWebFormGenerator,
                                        IRulesGenerator,
                                        IGetCommands,
                                        INodeGetDefaultValue,
										IAbstractWebFormGenerator,
										ISelectWebFormGenerator,
										INodeIsVisibleProperty,
										ILanviRaPreview,
										IHTMLFormProcessor,
										IDynamicVariablesGenerator,
                                        IPopOverGenerator,
                                        IForm
    {
		// Returns the complete HTML for the panel. The template must carry a
		// K2BSection_AllGridContainer DIV, otherwise a WebPanelDesignerException is thrown; the
		// same exception type is raised when the layout markup is missing or is XmlNull. The steps
		// run in a fixed order, and the data section is generated only after the title, error and
		// confirmation placeholders have been handled.
		public String GetWebForm(WebFormPart webFormPart)
        {
			XmlDocument xmlPart;

            // A missing LayoutObject and a null markup value both end in the
            // LayoutMarkupNotDefined message, so callers cannot tell the two cases apart.
            if (LayoutObject != null)
            {
                // The markup is read for the current model environment, so different environments
                // can yield different templates.
                object webFormMarkup = LayoutObject.GetProperty(base.CurrentModelEnvironment);
                if ( webFormMarkup == null )
                    throw new WebPanelDesignerException(WebPanelMessage.LayoutMarkupNotDefined());

                // XmlNull gets its own message (XMLTemplateNotDeclared), separate from a plain
                // null value.
                if (webFormMarkup is XmlNull)
                    throw new WebPanelDesignerException(WebPanelMessage.XMLTemplateNotDeclared());

                // The edits below work on a clone, so the template object returned by the property
                // is not changed. The cast assumes the property value is an XmlDocument; any other
                // type raises InvalidCastException here.
                xmlPart = (XmlDocument)((XmlDocument)webFormMarkup).Clone();
            }
            else			
            {
                throw new WebPanelDesignerException(WebPanelMessage.LayoutMarkupNotDefined());
            }

            // With a non-empty Title, the DIV with id K2BSection_TitleContainer is replaced by a
            // title text block. With a null or empty Title, the DIV with id
            // K2BSection_TitleContainerDelete is removed instead.
            if (!String.IsNullOrEmpty(this.Title))
            {
                XmlDocument titleSection = new XmlDocument();
                titleSection.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
                WebpanelHelper.ReplaceXMLNode("//DIV[@id=\"K2BSection_TitleContainer\"]", titleSection, xmlPart, true);
            }
            else
                WebpanelHelper.RemoveXMLNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", xmlPart);

			// When NeedErrorView is false, the DIV with id K2BSection_ErrorViewerContainerDelete
			// is removed. When it is true, the DIV with id K2BSection_ErrorViewerContainer is
			// replaced by an ErrorViewer control.
			if (!this.NeedErrorView)
			{
				WebpanelHelper.RemoveXMLNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", xmlPart);
			}
			else
			{
				XmlDocument errorViewerHTML = new XmlDocument();
				errorViewerHTML.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				WebpanelHelper.ReplaceXMLNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerHTML, xmlPart, true);
			}

			// Builds the confirmation dialog as a single table: a hidden ConfirmationSubId
			// variable, then a read-only ConfirmMessage variable, then Yes and No buttons that
			// call the ConfirmYes and ConfirmNo events. When the node has no conditional confirm,
			// the placeholder is removed in the else branch.
			if (this.HasConditionalConfirm())
			{
				// The button captions and CSS classes come from the designer settings of the
				// owning part, which is cast to FormDesignerPart.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmHtml = new StringBuilder();
				confirmHtml.Append(WebForm.BeginTable(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// A fresh dictionary is used for each control. Otherwise the hidden variable's
				// "visible" entry would also reach the read-only ConfirmMessage control created
				// with the next dictionary.
				Dictionary<string, object> controlProperties = new Dictionary<string, object>();
				controlProperties.Add("visible", false);
				confirmHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), String.Empty, null, controlProperties));

				controlProperties = new Dictionary<string, object>();
				controlProperties.Add("ReadOnly", true);
				// Three sections are opened here, from outer to inner: dialog, inner dialog and
				// buttons. The three EndSection calls below close them in reverse order, and the
				// table tags are closed after them; changing this nesting makes the LoadXml call
				// below fail.
				confirmHtml.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmHtml.Append(WebForm.BeginSection(this.GetControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				confirmHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, controlProperties));
				confirmHtml.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				confirmHtml.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesButtonCaption, settings.ConfirmYesButtonClass, this.GetMethodCall("ConfirmYes")));
				confirmHtml.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoButtonCaption, settings.ConfirmNoButtonClass, this.GetMethodCall("ConfirmNo")));
				confirmHtml.Append(WebForm.EndSection());
				confirmHtml.Append(WebForm.EndSection());
				confirmHtml.Append(WebForm.EndSection());
				confirmHtml.Append("</TD></TR>");
				confirmHtml.Append(WebForm.EndTable());

				XmlDocument ConditionalConfirmSection = new XmlDocument();
				// LoadXml throws an XmlException if the concatenated fragment is not well-formed,
				// for example when a Begin/End pair is unbalanced.
				ConditionalConfirmSection.LoadXml(confirmHtml.ToString());
				WebpanelHelper.ReplaceXMLNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", ConditionalConfirmSection, xmlPart, false);
			}
			else
			{
				WebpanelHelper.RemoveXMLNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", xmlPart);
			}

            // The AllGridContainer DIV is required, yet it is removed right after the check. A
            // template without it is rejected, even though none of its content ends up in the
            // output.
            if (xmlPart.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException(WebPanelMessage.AllGridContainerNotDefined());

            WebpanelHelper.RemoveXMLNode("//DIV[@id=\"K2BSection_AllGridContainer\"]", xmlPart);

			// Wrapping the children's output in one section gives the fragment a single root
			// element. With no generating children, the result is an empty section, which still
			// parses.
			StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginSection());
            // Children are emitted in the order of Elements. Elements that do not implement
            // IWebFormGenerator contribute nothing.
            foreach (BaseDesignerNode node in Elements)
            {
                if (node is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }
            sb.Append(WebForm.EndSection());

			XmlDocument dataSection = new XmlDocument();
			dataSection.LoadXml(sb.ToString());
			// The generated data section takes the place of the K2BSection_DataGen DIV.
			WebpanelHelper.ReplaceXMLNode("//DIV[@id=\"K2BSection_DataGen\"]", dataSection, xmlPart, false);

			// Builds the hidden-items section. It is always wrapped in a section, so the
			// placeholder is replaced even when nothing is added inside.
			sb = new StringBuilder();
			XmlDocument generalConfirmSection = new XmlDocument();
			sb.Append(WebForm.BeginSection());

			// The XPath searches the whole node tree for Variable and SDTVariable elements that
			// have a non-empty ContextualHelpValue attribute.
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSDTVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// The help user control is added when at least one such element exists. For example,
			// one Variable and zero SDTVariables give a sum of 1, so the control bound to
			// ContextualHelpControlsList is emitted; with none, the section stays empty.
			if (helpVariables.Count + helpSDTVariables.Count > 0)
				sb.Append(WebForm.UserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));

			sb.Append(WebForm.EndSection());
			generalConfirmSection.LoadXml(sb.ToString());
			WebpanelHelper.ReplaceXMLNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", generalConfirmSection, xmlPart, false);

            // The edited clone, with every placeholder now filled or removed, is serialized as the
            // HTML returned for the web form part.
            return WebpanelHelper.ConvertToHtmlString(xmlPart);
        }
    }
}
