/*
 * Produces the web form markup for the designer's root node as an XML string. It gets an XML
 * document from the layout object, then handles a series of placeholder DIVs identified by XPath:
 * title, error viewer, conditional confirm dialog, grid container, generated data and hidden
 * items. Each placeholder either receives a freshly built fragment or, when the feature is not
 * needed, gets a transform that passes the body itself and no fragment. Child nodes that implement
 * IWebFormGenerator supply their own markup for the data placeholder. The finished document is
 * serialized and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Texts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Texts.JSObject;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ViewState;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "WebForm", with its caption taken from the Title property. Each
	// ControlDef, MethodDef and VariableDef pairs a logical key with a generated name. GetWebForm
	// looks up these keys through Control, Event and Variable, for example
	// Control("ConditionalConfirmDialog"), Event("ConfirmYes") and Variable("ConfirmMessage").
	// Renaming a key here without renaming its lookup breaks generation. Some names carry an
	// {InternalName} placeholder, and some entries end with an extra true or false argument.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,CaptionProperties="Title")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "K2BT_ConfirmDialog")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "PopOver_WC")]
    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "PopOver_Section")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "PopOver_UC")]
 
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Generic, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Generic, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked")]  
	[MethodDef("StartPage", MethodType_Enum.Context, MethodVisibilityType_Enum.Context, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Context, MethodVisibilityType_Enum.Context, "'U_OpenPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Generic, MethodVisibilityType_Enum.Internal, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Generic, MethodVisibilityType_Enum.Internal, "'ConfirmYes'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Generic, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Context, MethodVisibilityType_Enum.Context, "'U_WizardConfirm'")]
    [MethodDef("Refresh", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Context, MethodVisibilityType_Enum.Context, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType_Enum.Generic, MethodVisibilityType_Enum.Public, "Start", false)]

    [VariableDef("Guid")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Invisible, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Invisible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Invisible, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Invisible, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Invisible, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Invisible, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window")]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Invisible, "MultiRowCurrentIndex", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Invisible, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT",
                VariableVisibilityType_Enum.Internal,
                "PopOverControls",
                true)]
    [VariableDef("PopOverControlsSDTItem",
                VariableVisibilityType_Enum.Internal,
                "PopOverControlsItem",
                true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // The NoInlining option keeps the JIT from inlining this method. The method changes the
        // layout's XML document step by step, so the order of the transforms below matters. The
        // grid container check, for instance, runs only after the title, error viewer and confirm
        // placeholders have been handled.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
        {
            // Declared outside the branches so that the rest of the method can use the document
            // once it has been validated.
            XmlDocument body;
            // With no layout object there is nothing to build, so generation stops with the
            // empty-document error.
            if (LayoutObject == null)
                throw new WebPanelDesignerException(Errors.CodeGeneration_EmptyDocument_Error);
            else
            {
                // The layout call returns a plain object. It goes through two checks so the caller
                // can tell an empty result from a result of the wrong type.
                object body_object = LayoutObject.Function(x => x.DocumentElement, BuildTree);

                if (body_object == null)
                    throw new WebPanelDesignerException(Errors.CodeGeneration_EmptyDocument_Error);
                else if (!(body_object is XmlDocument))
                    throw new WebPanelDesignerException(Errors.CodeGeneration_NonXMLInterpreter_Error);

                // The cast cannot fail here, because the checks above throw for null and for any
                // type that is not XmlDocument.
                body = (XmlDocument)body_object;
            }

            XmlDocument xDoc_Title;
            // The title text block is only built when Title passes StringHelper.Exists. Otherwise
            // a transform is applied to the separate "Delete" placeholder.
            if (Common.Helpers.StringHelper.Exists(Title))
            {
                xDoc_Title = new XmlDocument();
                // LoadXml throws an XmlException if the text block string is not well-formed, so
                // any change to TextBlockControl output must stay valid XML.
                xDoc_Title.LoadXml(UI.Helpers.WebFormHelper.TextBlockControl("ED_TB_Title", "TextBlock_Title", Title));
                // The title and error viewer transforms pass true as the third argument, while the
                // dialog, data and hidden-items transforms pass false. Keep each flag as it is
                // when moving or copying these calls.
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", xDoc_Title, true);
            }
            else
            {
                // The two-argument form passes the body document itself rather than a new
                // fragment.
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", body);
            }

            // Handled the same way as the title: the error viewer fragment is inserted when
            // NeedErrorView is set, otherwise the "Delete" placeholder is transformed.
            if (NeedErrorView)
            {
                XmlDocument xDoc_ErrorViewer = new XmlDocument();
                xDoc_ErrorViewer.LoadXml(ErrorViewer("ErrorViewer", "ErrorViewer"));
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", xDoc_ErrorViewer, true);
            } else
            {
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", body);
            }

            // The dialog markup is built as one string and parsed at the end. Every open element
            // needs its matching close, or LoadXml throws. The wcSubJS table is closed by
            // EndTable, and the three Section calls are closed by the three EndSection appends.
            if (HasConditionalConfirm())
            {
                // Designer settings supply the text and image for the Yes and No buttons, so those
                // labels come from configuration and not from this code.
                var designerSettings = this.As<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sbc = new StringBuilder();
                sbc.Append(wcSubJS(Control("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                sbc.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // ConfirmationSubId is emitted with visible set to false, so it stays on the form
                // without being shown.
                Dictionary<string, object> hiddenProperties = new Dictionary<string, object>();
                hiddenProperties.Add("visible", false);
                sbc.Append(WebForm.Variable(Variable("ConfirmationSubId"), string.Empty, null, hiddenProperties));

                // The confirmation message is rendered read-only so that the user can read it but
                // not edit it.
                Dictionary<string, object> readOnlyProperties = new Dictionary<string, object>();
                readOnlyProperties.Add("ReadOnly", true);

                sbc.Append(Section("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                sbc.Append(Section("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                sbc.Append(WebForm.Variable(Variable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, readOnlyProperties));

                sbc.Append(Section("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // Each button raises the event mapped by its MethodDef key: "ConfirmYes" here and
                // "ConfirmNo" below.
                sbc.Append(Button("I_ButtonConfirmYes", designerSettings.ConfirmYesText, designerSettings.ConfirmYesImage, Event("ConfirmYes")));

                sbc.Append(Button("I_ButtonConfirmNo", designerSettings.ConfirmNoText, designerSettings.ConfirmNoImage, Event("ConfirmNo")));

                // The closes run innermost first: buttons section, inner dialog section, outer
                // dialog section, then the cell, row and table.
                sbc.Append(EndSection);
                sbc.Append(EndSection);
                sbc.Append(EndSection);
                sbc.Append("</TD></TR>");
                sbc.Append(EndTable);

                XmlDocument xDoc_ConditionalConfirm = new XmlDocument();
                xDoc_ConditionalConfirm.LoadXml(sbc.ToString());
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", xDoc_ConditionalConfirm, false);
            }
            else
            {
                // This else branch transforms the same placeholder id that the true branch fills,
                // unlike the title and error viewer, which target a separate "Delete" id.
                body.ApplyTransform("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", body);
            }

            // A layout without the grid container placeholder is rejected outright. The exception
            // discards the document edited so far, because only the return statement exposes it.
            if (body.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException(Errors.CodeGeneration_GridContainerNotFound_Error);
            body.ApplyTransform("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", body);

            // Child output is wrapped between BeginSection and EndSection before parsing. Children
            // that do not implement IWebFormGenerator add nothing, and the rest are appended in
            // enumeration order. With no generating children, only the wrapper is parsed.
            StringBuilder sb = new StringBuilder();
            sb.Append(BeginSection);
            foreach (var control in this)
            {
                // The child is converted with As<IWebFormGenerator>() after the type test, and its
                // result is appended as raw text. Malformed child markup therefore surfaces as a
                // LoadXml failure at the next step.
                if (control is IWebFormGenerator)
                    sb.Append(control.As<IWebFormGenerator>().GetWebForm(webFormPart));
            }
            sb.Append(EndSection);

            XmlDocument xDoc_DataGen = new XmlDocument();
            xDoc_DataGen.LoadXml(sb.ToString());
            body.ApplyTransform("//DIV[@id=\"SELDAZOSection_DataGen\"]", xDoc_DataGen, false);

            // The builder is replaced rather than cleared, so the data markup already parsed is
            // not carried into the hidden-items fragment.
            sb = new StringBuilder();
            XmlDocument xDoc_HiddenItemsContainer = new XmlDocument();
            sb.Append(BeginSection);

            // Get all the variables with a ContextualHelpValue not null or empty
            IEnumerable<VariableNode> dynamicVars = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
            // In XPath, comparing a missing attribute with "" is false, so nodes that have no
            // ContextualHelpValue attribute are left out as well.
            IEnumerable<SDTVariableNode> sdtDynamicVars = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Union needs a common element type, so both sequences are treated as
            // BaseDesignerNode. Any stops at the first match. A single contextual help user
            // control is added however many variables qualify, and none if no variable qualifies.
            if (dynamicVars.Union<BaseDesignerNode>(sdtDynamicVars).Any())
                sb.Append(UserControl("I_ContextualHelpUserContol", Variable("ContextualHelpControlsList")));
            sb.Append(EndSection);

            // The hidden-items fragment is always inserted, even when it holds only the empty
            // section wrapper.
            xDoc_HiddenItemsContainer.LoadXml(sb.ToString());
            body.ApplyTransform("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]",xDoc_HiddenItemsContainer, false);

            // The whole document, placeholders included, is returned as one serialized string.
            return body.OuterXml;
        }
    }
}
