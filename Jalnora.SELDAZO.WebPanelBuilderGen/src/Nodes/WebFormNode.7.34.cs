/*
 * GetWebForm produces the HTML of a web panel form by editing the virtual layout XML of the part's
 * object in place. It checks the layout, then fills or handles in turn the title, error viewer,
 * conditional confirmation, grid data and hidden items sections, each located by a DIV id. Each
 * filled section is built as a markup string, parsed into its own XmlDocument and handed to
 * HandlerHelper.ProcessContent together with the layout document. When a feature is absent, the
 * overload that takes no content is called on a section id instead. The edited layout's InnerXml
 * is the returned HTML, and the attributes on the class list the logical control, method and
 * variable names that the form code refers to.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommandHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constructor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of these declarations is the logical name that GetWebForm passes to
    // GetControlName, GetVariableName and GetMethodName, for example "TableConditionalConfirm",
    // "ConfirmationSubId" and "ConfirmYes"; renaming one here without changing the matching call
    // breaks that lookup pairing.
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.ForceDefault, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.ForceDefault, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Client, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Client, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HiddenAttribute, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.HiddenAttribute, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.HiddenAttribute, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.HiddenAttribute, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.HiddenAttribute, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.HiddenAttribute, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.HiddenAttribute, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HiddenAttribute, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HiddenAttribute, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HiddenAttribute, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HiddenAttribute, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HiddenAttribute, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.HiddenAttribute, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HiddenAttribute, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.HiddenAttribute, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HiddenAttribute, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HiddenAttribute, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.HiddenAttribute, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.HiddenAttribute, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HiddenAttribute, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Client, MethodVisibilityType_Enum.ForceDefault, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Client, MethodVisibilityType_Enum.ForceDefault, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HiddenAttribute, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HiddenAttribute, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HiddenAttribute, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HiddenAttribute, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HiddenAttribute, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HiddenAttribute, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.HiddenAttribute, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.HiddenAttribute, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.HiddenAttribute, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HiddenAttribute, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HiddenAttribute, "PopOverSelectedUrl", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Generates the HTML of the web form from its layout, filling the layout sections
        /// with the generated controls.
        /// </summary>
        /// <param name="webFormPart">WebFormPart that contains the information of the
        /// WebForm to generate</param>
        /// <returns>The string with the processed HTML</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Holds the virtual layout document; every ProcessContent call below edits this same
            // instance, so the order of the steps is the order in which sections are changed, and
            // its InnerXml is the result.
            XmlDocument elementProcessed = null;
            StringBuilder controlCode = null;

            // Each fragment is kept as a separate XmlDocument because ProcessContent receives the
            // generated content as a parsed document rather than as a string.
            XmlDocument error = null;
            XmlDocument title = null;
            XmlDocument data = null;
            XmlDocument hiddenItems = null;
            XmlDocument conditionalConfirmDialog = null;

            WebPanelDesignerSettings dsgProperties = null;
            StringBuilder controlCodeAux = null;
            Dictionary<string, object> controlProperties = null;

            // The same error message is used whether the layout object itself or its virtual
            // layout is missing, so both failures look identical to the caller.
            if (LayoutObject == null)
                throw new WebPanelDesignerException(WPBMessages.ERROR_LAYOUT_GEN_COULDNT_GET_VIRTUAL_LAYOUT);

            // The virtual layout is computed for the KB object that owns this designer part, and
            // it is the only document the rest of the method writes into.
            var virtualLayout = LayoutObject.LayoutPart.GetVirtualLayout(Part.KBObject);
            if (virtualLayout == null)
                throw new WebPanelDesignerException(WPBMessages.ERROR_LAYOUT_GEN_COULDNT_GET_VIRTUAL_LAYOUT);
            // A layout without a control section is rejected before any section is touched, so the
            // caller never receives a partly edited document.
            if (virtualLayout.ControlSectionMissing)
                throw new WebPanelDesignerException(WPBMessages.ERROR_LAYOUT_CONTROL_SECTION_NOT_DEFINED);
            elementProcessed = virtualLayout.XmlDocument;

            // A null or empty Title takes the else branch, which targets the id ending in "Delete"
            // rather than the title container itself.
            if (!string.IsNullOrEmpty(Title))
            {
                title = new XmlDocument();
                // LoadXml needs the text block markup to be well-formed XML; if it is not, an
                // XmlException leaves the method and no HTML is returned.
                title.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_TitleContainer\"]"), title, elementProcessed, true);
            }
            else
            {
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), elementProcessed);
            }

            // The error viewer follows the same pattern as the title: inserted into its container
            // when NeedErrorView is true, otherwise handled through the "Delete" id with no
            // content.
            if (NeedErrorView)
            {
                error = new XmlDocument();
                error.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), error, elementProcessed, true);
            }
            else
            {
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), elementProcessed);
            }

            // The confirmation dialog is nested as table, row and cell, then the hidden
            // ConfirmationSubId variable, then dialog, inner and buttons sections holding the
            // read-only ConfirmMessage and the Yes/No buttons. The closing calls must mirror the
            // opening ones, or LoadXml fails on the assembled string.
            if (HasConditionalConfirm())
            {
                // Button captions and CSS classes come from the part's designer settings; the cast
                // throws InvalidCastException if Part is not a FormDesignerPart.
                dsgProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                controlCodeAux = new StringBuilder();
                controlCodeAux.Append(WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                controlCodeAux.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // A new dictionary is created for each control so that "visible" = false applies
                // only to ConfirmationSubId and ConfirmMessage receives only "ReadOnly" = true.
                controlProperties = new Dictionary<string, object>();
                controlProperties.Add("visible", false);
                controlCodeAux.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, controlProperties));

                controlProperties = new Dictionary<string, object>();
                controlProperties.Add("ReadOnly", true);
                controlCodeAux.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                controlCodeAux.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                controlCodeAux.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, controlProperties));

                controlCodeAux.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is wired to the generated name of its ConfirmYes or ConfirmNo client
                // method, so the event names in the emitted HTML match the declared methods.
                controlCodeAux.Append(WebForm.Button("I_ButtonConfirmYes",
                    dsgProperties.ConfirmYesCaption,
                    dsgProperties.ConfirmYesClass,
                    GetMethodName("ConfirmYes")));
                controlCodeAux.Append(WebForm.Button("I_ButtonConfirmNo",
                    dsgProperties.ConfirmNoCaption,
                    dsgProperties.ConfirmNoClass,
                    GetMethodName("ConfirmNo")));
                // These three calls close, in reverse order of opening, the buttons section, the
                // inner dialog section and the outer dialog section.
                controlCodeAux.Append(WebForm.EndSection());
                controlCodeAux.Append(WebForm.EndSection());
                controlCodeAux.Append(WebForm.EndSection());

                controlCodeAux.Append("</TD></TR>");
                controlCodeAux.Append(WebForm.EndTable());

                conditionalConfirmDialog = new XmlDocument();
                conditionalConfirmDialog.LoadXml(controlCodeAux.ToString());
                // Unlike the title and error viewer insertions, this call passes false as the last
                // argument; the dialog string, the grid data and the hidden items all use false.
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), conditionalConfirmDialog, elementProcessed, false);
            }
            else
            {
                // Without a conditional confirmation, the same container id is used with the
                // content-free overload; no separate "Delete" id is involved here.
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), elementProcessed);
            }

            // The grid container is required. If it is missing, the method throws after the title,
            // error and confirmation sections have already been edited, and that edited document
            // is discarded.
            if (elementProcessed.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") != null)
            {
                // The all-grid container is handled first with the content-free overload, and the
                // DataGen section is filled only afterwards.
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_AllGridContainer\"]"), elementProcessed);

                controlCode = new StringBuilder();
                controlCode.Append(WebForm.BeginSection());
                // Children are visited in their stored order and each receives the same
                // webFormPart. Nodes that do not implement IWebFormGenerator add nothing, so a
                // node with no generating children yields an empty wrapping section.
                foreach (BaseDesignerNode node in Children)
                {
                    if (node is IWebFormGenerator)
                        controlCode.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
                controlCode.Append(WebForm.EndSection());

                // All child output is parsed as one document, so a single child that returns
                // malformed markup makes this LoadXml throw for the whole form.
                data = new XmlDocument();
                data.LoadXml(controlCode.ToString());
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_DataGen\"]"), data, elementProcessed, false);

                // A new builder replaces the grid markup so the hidden items fragment starts
                // empty.
                controlCode = new StringBuilder();
                hiddenItems = new XmlDocument();
                controlCode.Append(WebForm.BeginSection());

                // The XPath test matches only elements that have a non-empty ContextualHelpValue
                // attribute; elements without the attribute are not selected.
                IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
                IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
                // The contextual help control is added at most once, whatever the count. For
                // example, two matching Variables and one SDTVariable give 3 > 0 and one control,
                // while zero matches add nothing.
                if (helpVariables.Count + helpSDTVariables.Count > 0)
                    controlCode.Append(WebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));

                // The wrapping section is always emitted, so the hidden items container receives
                // content even when no contextual help control was added.
                controlCode.Append(WebForm.EndSection());
                hiddenItems.LoadXml(controlCode.ToString());
                HandlerHelper.ProcessContent(XPathExpression.Compile("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItems, elementProcessed, false);
            }
            else
            {
                throw new WebPanelDesignerException(WPBMessages.ERROR_LAYOUT_DIV_ALLGRID_NOTFOUND);
            }

            // InnerXml serializes the whole edited layout, including every section inserted or
            // handled above, as the form's HTML.
            return elementProcessed.InnerXml;
        }
    }
}
