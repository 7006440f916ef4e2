/*
 * Produces the final web form markup for a web panel. It takes the layout object's part of the
 * same type as this node's part, edits that part's XmlDocument, and returns its outer XML. Fixed
 * placeholder divs in the template are either filled or removed: the title, the error viewer and
 * the conditional confirm dialog depend on node settings, and the all-grid container is always
 * removed. Child nodes that generate web forms then fill the data-generation section, and a
 * contextual help control goes into the hidden items section. Variables, controls and events come
 * from logical keys declared on the class and resolved through GetVariableName, GetControlName and
 * GetMethodName.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a logical key, such as "ConfirmMessage" or
    // "ConfirmYes", with a visibility and a generated name. The lookups in GetWebForm use those
    // keys. Some generated names carry an {InternalName} placeholder in their template string.
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "K2BT_ModalWindowComponent", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "K2BT_ModalWindow", true)]
    [MethodDef("TransactionConfirmedGlobalEvent",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("GlobalWizardConfirm",MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDef("OpenPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [MethodDef("Refresh",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDef("StartPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo",MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes",MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel",MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK",MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "PopOver_WC", true)]
    [MethodDef("Start",MethodType_Enum.Event, MethodVisibilityType_Enum.EventVisible, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "PopOver_UC", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "PopOver_Section", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.TopLayout, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // The document that gets edited is the layout object's web form, not webFormPart.
        // webFormPart is only passed on unchanged to each child generator. The work runs in a
        // fixed order: the title, then the error viewer, then the confirm dialog, then grid
        // removal, then child content, then hidden items. Each step locates its own placeholder in
        // the same Source document.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Without a layout object there is no template to build from, so generation stops with
            // a designer exception rather than producing an empty form.
            if (LayoutObject == null)
            {
                throw new WebPanelDesignerException("LayoutObject is undefined");
            }    

            // The template part is chosen by this node's own part type, so the layout must contain
            // a part of the matching kind.
            KBObjectPart layoutPart = LayoutObject.Parts.Get(Part.Type);
            if (layoutPart == null)
            {
                throw new WebPanelDesignerException("LayoutObject is undefined");
            }
            // A part still at its default state is rejected even though it exists, so only a
            // customised layout template is accepted.
            if (layoutPart.Default)
            {
                throw new WebPanelDesignerException("WebFormPart Source is null");
            }
            // The cast relies on a part of this type being a WebFormPart. All edits below apply to
            // this document, which is then serialized at the end.
            XmlDocument Source = ((WebFormPart)layoutPart).Document;

            // For a null or empty title the outer "Delete" wrapper is removed, so no empty heading
            // markup remains. Otherwise only the inner container is filled. The template is
            // expected to hold both div ids.
            if (String.IsNullOrEmpty(Title))
            {
                Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]").ParentNode.RemoveChild(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"));
            }
            else
            {
                // The title text block is built as XML and copied into a scratch document, because
                // InsertHtmlIntoNode takes an XmlDocument as its source.
                XmlDocument titleSource = new XmlDocument();
                titleSource.InnerXml = BuildInnerHtml("ED_TB_Title", "TextBlock_Title", Title).Source.OuterXml;
                // replaceChildren: true clears whatever the template left inside the title
                // container before the text block goes in.
                InsertHtmlIntoNode(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleSource, Source, replaceChildren: true);
            }

            // The error viewer follows the same fill-or-delete pattern as the title: it fills the
            // inner container when needed and removes the "Delete" wrapper when not.
            if (NeedErrorView)
            {
                XmlDocument errorViewerControlSource = new XmlDocument();
                errorViewerControlSource.InnerXml = ChildrenControls("ErrorViewer", "ErrorViewer");
                InsertHtmlIntoNode(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerControlSource, Source, replaceChildren: true);
            }
            else
            {
                Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]").ParentNode.RemoveChild(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"));
            }

            // The dialog is built as one string: a table, one row and one cell, containing a
            // hidden ConfirmationSubId variable and three nested sections. The innermost section
            // holds the read-only message and the Yes and No buttons. Button captions and CSS
            // classes come from the designer settings of this part.
            if (HasConditionalConfirm())
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder confirmHtml = new StringBuilder();
                confirmHtml.Append(BeginTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                confirmHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");
                // Each Variable call gets its own property set. Here the sub-id variable is
                // hidden, and the dictionary is replaced at the next step so the message variable
                // is read-only instead.
                Dictionary<string, object> properties = new Dictionary<string, object>() { { "visible", false } };
                confirmHtml.Append(WebForm.Variable((string)GetVariableName("ConfirmationSubId"), string.Empty, (ControlInfo)null, properties));
                properties = new Dictionary<string, object>() { { "ReadOnly", true } };
                confirmHtml.Append(BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmHtml.Append(BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmHtml.Append(WebForm.Variable((string)GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", (ControlInfo)null, properties));
                confirmHtml.Append(BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                confirmHtml.Append(Button("I_ButtonConfirmYes", settings.ConfirmYesButtonCaption, settings.ConfirmYesButtonClass, GetMethodName("ConfirmYes")));
                confirmHtml.Append(Button("I_ButtonConfirmNo", settings.ConfirmNoButtonCaption, settings.ConfirmNoButtonClass, GetMethodName("ConfirmNo")));
                // The three EndSection calls close ConditionalConfirmButtons,
                // Section_CondConf_DialogInner and Section_CondConf_Dialog, in that order. Every
                // Begin needs a matching End, or the string will not parse as XML when it is
                // assigned to InnerXml below.
                confirmHtml.Append(EndSection());
                confirmHtml.Append(EndSection());
                confirmHtml.Append(EndSection());
                confirmHtml.Append("</TD></TR>");
                confirmHtml.Append(EndTable());

                XmlDocument confirmSource = new XmlDocument();
                confirmSource.InnerXml = confirmHtml.ToString();
                // This call passes false where the title and error viewer pass replaceChildren:
                // true.
                InsertHtmlIntoNode(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), confirmSource, Source, false);
            }
            else
            {
                // When no confirmation is needed, the placeholder div itself is removed, since
                // this section has no separate "Delete" wrapper.
                Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]").ParentNode.RemoveChild(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"));
            }

            // Only this placeholder is checked explicitly. A template without it fails with a
            // descriptive designer exception before the removal is attempted.
            if (Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException("//DIV[@id=\"SELDAZOSection_AllGridContainer\"] node not found");
            }
            // The all-grid container is removed on every run, whatever the node's settings.
            Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]").ParentNode.RemoveChild(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"));

            // Child output is wrapped in one section so the concatenated string has a single root
            // element, as InnerXml requires. Children are visited in the order they appear under
            // this node. Any that do not implement IWebFormGenerator contribute nothing. With no
            // generating children the result is just an empty section pair, which still parses.
            StringBuilder result = new StringBuilder();
            result.Append(BeginSection());
            foreach (BaseDesignerNode node in this)
            {
                if (node is IWebFormGenerator)
                {
                    result.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            result.Append(EndSection());

            // The entire child output must be well-formed XML. A malformed fragment from any child
            // makes this assignment throw.
            XmlDocument dataGeneratorSource = new XmlDocument();
            dataGeneratorSource.InnerXml = result.ToString();
            InsertHtmlIntoNode(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGeneratorSource, Source, false);

            // The builder is replaced rather than reused, so none of the child content leaks into
            // the hidden items section.
            result = new StringBuilder();
            XmlDocument hiddenItemsSource = new XmlDocument();
            result.Append(BeginSection());
            // Help values are collected from plain variables and SDT variables, and a single user
            // control bound to ContextualHelpControlsList is added if either set is non-empty. For
            // example, two variables with help values and no SDT variables still add the control
            // only once.
            IEnumerable<VariableNode> helpVariables = base.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
            IEnumerable<BaseDesignerNode> helpSdtVariables = base.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // The cast to IEnumerable<BaseDesignerNode> lets the VariableNode sequence be combined
            // with the SDT sequence in one Union call.
            if (((IEnumerable<BaseDesignerNode>)helpVariables).Union(helpSdtVariables).Any())
            {
                result.Append(UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }
            // The hidden items section is inserted even when it is empty, so the placeholder
            // always receives at least an empty section.
            result.Append(EndSection());
            hiddenItemsSource.InnerXml = result.ToString();
            InsertHtmlIntoNode(Source.SelectSingleNode("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsSource, Source, false);

            // The returned string is the entire edited layout document, with every placeholder
            // filled or removed as described above.
            return Source.OuterXml;
        }
    }
}
