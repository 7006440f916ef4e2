/*
 * Builds the final web form markup for a root designer node by taking the layout XmlDocument
 * stored on LayoutObject and editing it in place. GetWebForm finds placeholder DIVs by their id
 * attribute and, for each one, either loads a generated fragment into it or hands a "Delete"
 * placeholder to SELDAZOReplaceElement. The placeholders are the title, the error viewer, the
 * conditional confirm dialog, the all-grid container, the data section and the hidden items
 * section. The data section is made by concatenating the GetWebForm output of every child element
 * that also implements IWebFormGenerator. The edited document is then serialized and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // The class attributes declare the variables, controls and events the node contributes to the
    // generated object. GetWebForm looks several of them up by the same name: ConfirmationSubId,
    // ConfirmMessage, ContextualHelpControlsList, ConditionalConfirmDialog, ConfirmYes and
    // ConfirmNo. Renaming a declaration here means changing the matching string in GetWebForm as
    // well.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("StepCompleted", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "WizardStepCompleted", IsNamespaceInAlias = true)]
    [VariableDef("GridColumns", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridColumns", IsNamespaceInAlias = true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "CurrentColumn", IsNamespaceInAlias = true)]
    [VariableDef("AttributeName", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "AttributeName", IsNamespaceInAlias = true)]
    [VariableDef("WizardItemInCollection", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "WizardItemInCollection", IsNamespaceInAlias = true)]
    [VariableDef("WizardItemIndex", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "WizardItemIndex", IsNamespaceInAlias = true)]
    [VariableDef("SavedGridView", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "SavedGridView", IsNamespaceInAlias = true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ColumnTitle", IsNamespaceInAlias = true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "SELDAZOFilterValuesSDTItem_{InternalName}", IsNamespaceInAlias = true)]
    [VariableDef("WizardMainSDT", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "WizardMainSDT", IsNamespaceInAlias = true)]
    [ControlDef("ModalWebComponent", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "K2BT_ModalWindowComponent", UserContext = true)]
    [VariableDef("SelectedByDefault", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridColumnSelectedByDefault", IsNamespaceInAlias = true)]
    [VariableDef("GridConfiguration", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridConfiguration", IsNamespaceInAlias = true)]
    [VariableDef("SELDAZOFilterValuesSDT", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "SELDAZOFilterValuesSDT_{InternalName}", IsNamespaceInAlias = true)]
    [VariableDef("GridColumn", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridColumn", IsNamespaceInAlias = true)]
    [ControlDef("ModalWindow", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "K2BT_ModalWindow", UserContext = true)]
    [MethodDef("TransactionConfirmedGlobalEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "GlobalEvents.K2BT_ModalConfirmed", UserContext = true)]
    [MethodDef("ModalCancelledGlobalEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "GlobalEvents.K2BT_ModalCancelled", UserContext = true)]
    [MethodDef("PopOverClearComponent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "PopOver_UC.ClearComponent", UserContext = true)]
    [MethodDef("UserWizardConfirm", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Global, InternalName = "'U_WizardConfirm'", UserContext = true)]
    [MethodDef("PopOverActivateComponent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "PopOver_UC.ActivateComponent", UserContext = true)]
    [MethodDef("ModalWindowCloseEvent", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "K2BT_ModalWindow.OnClose", UserContext = true)]
    [VariableDef("ContextualHelpControlsList", Visibility = VariableVisibilityType_Enum.Private, Namespace = "ControlsList", IsNamespaceInAlias = true)]
    [VariableDef("ContextualHelpControlsListItem", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ControlsListItem", IsNamespaceInAlias = true)]
    [VariableDef("ConfirmMessage", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ConfirmMessage", IsNamespaceInAlias = true)]
    [ControlDef("ConditionalConfirmDialog", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "K2BT_ConfirmDialog", UserContext = true)]
    [VariableDef("ConfirmationSubId", Visibility = VariableVisibilityType_Enum.Private, Namespace = "ConfirmationSubId", IsNamespaceInAlias = true)]
    [MethodDef("GlobalWizardConfirm", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, InternalName = "GlobalEvents.SELDAZO_WizardConfirm", UserContext = true)]
    [VariableDef("ConfirmationRequired", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ConfirmationRequired", IsNamespaceInAlias = true)]
    [MethodDef("OpenPage", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Global, InternalName = "'U_OpenPage'")]
    [VariableDef("ActivityListItem", Visibility = VariableVisibilityType_Enum.Private, Namespace = "ActivityListItem", IsNamespaceInAlias = true)]
    [MethodDef("Refresh", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "Refresh")]
    [VariableDef("ActivityList", Visibility = VariableVisibilityType_Enum.Private, Namespace = "ActivityList", IsNamespaceInAlias = true)]
    [MethodDef("StartPage", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Global, InternalName = "'U_StartPage'")]
    [MethodDef("ConfirmNo", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, InternalName = "'ConfirmNo'", UserContext = true)]
    [MethodDef("ConfirmYes", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, InternalName = "'ConfirmYes'", UserContext = true)]
    [MethodDef("ConfirmDialogCancel", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, InternalName = "K2BT_ConfirmDialog.OnCancelClicked", UserContext = true)]
    [MethodDef("RefreshPage", Type = MethodType_Enum.Subroutine, Visibility = MethodVisibilityType_Enum.Global, InternalName = "'U_RefreshPage'")]
    [MethodDef("ConfirmDialogOK", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Internal, InternalName = "K2BT_ConfirmDialog.OnOKClicked", UserContext = true)]
    [VariableDef("LineSeparatorControlsList", Visibility = VariableVisibilityType_Enum.Private, Namespace = "LineSeparatorControlsList", IsNamespaceInAlias = true)]
    [VariableDef("GridStateFilterValue", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridStateFilterValue", IsNamespaceInAlias = true)]
    [ControlDef("PopOverWebComponent", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "PopOver_WC", UserContext = true)]
    [MethodDef("Start", Type = MethodType_Enum.Event, Visibility = MethodVisibilityType_Enum.Private, InternalName = "Start")]
    [ControlDef("PopOverUserControlName", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "PopOver_UC", UserContext = true)]
    [VariableDef("GridState", Visibility = VariableVisibilityType_Enum.Private, Namespace = "GridState", IsNamespaceInAlias = true)]
    [ControlDef("PopOverSection", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "PopOver_Section", UserContext = true)]
    [VariableDef("ModalEventProgramName", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ModalEventProgramName", IsNamespaceInAlias = true)]
    [VariableDef("ModalWindowOrigin", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ModalWindowOrigin", IsNamespaceInAlias = true)]
    [VariableDef("WizardData", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "WizardData", IsNamespaceInAlias = true)]
    [VariableDef("ModalEventReturnValues", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ModalEventReturnValues", IsNamespaceInAlias = true)]
    [VariableDef("ServerNowVariable", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ServerNowVariable", IsNamespaceInAlias = true)]
    [VariableDef("MultipleFilterItem", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "MultipleFilterItem_{InternalName}", IsNamespaceInAlias = true)]
    [VariableDef("PopOverControlsSDTItem", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "PopOverControlsItem", IsNamespaceInAlias = true)]
    [VariableDef("ServerDateVariable", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "ServerDateVariable", IsNamespaceInAlias = true)]
    [VariableDef("FoundColumn", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "FoundColumn", IsNamespaceInAlias = true)]
    [VariableDef("MultiRowCurrentIndex", Visibility = VariableVisibilityType_Enum.Private, Namespace = "MultiRowCurrentIndex", IsNamespaceInAlias = true)]
    [VariableDef("PopOverSelectedUrl", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "PopOverSelectedUrl", IsNamespaceInAlias = true)]
    [VariableDef("GridStateKey", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "GridStateKey", IsNamespaceInAlias = true)]
    [ControlDef("ContextHelpUserControl", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "ContextHelpUserControl", UserContext = true)]
    [VariableDef("HttpRequest", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "HttpRequest", IsNamespaceInAlias = false)]
    [VariableDef("TrnContext", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "TrnContext", IsNamespaceInAlias = false)]
    [VariableDef("TrnContextAtt", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "TrnContextAtt", IsNamespaceInAlias = false)]
    [VariableDef("Message", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "Message", IsNamespaceInAlias = false)]
    [VariableDef("InCollection", Visibility = VariableVisibilityType_Enum.Private, Namespace = "InCollection", IsNamespaceInAlias = true)]
    [VariableDef("Window", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "Window", IsNamespaceInAlias = false)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "Table_LineSeparator_ContextHelp_Container", UserContext = true)]
    [ControlDef("LineSeparatorUserControl", Type = ControlType_Enum.Variable, Visibility = ControlVisibilityType_Enum.Private, Alias = "LineSeparatorUserControl", UserContext = true)]
    [VariableDef("LineSeparatorControlsListItem", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "LineSeparatorControlsListItem", IsNamespaceInAlias = true)]
    [VariableDef("PopOverControlsSDT", Visibility = VariableVisibilityType_Enum.Hidden, Namespace = "PopOverControls", IsNamespaceInAlias = true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor , IDynamicVariablesGenerator, IPopOverGenerator, IForm {
        #region IWebFormGenerator Members

        // Validates the layout first, so nothing is touched if it is missing or of the wrong type.
        // Sections are then filled in a fixed order and the serialized layout is returned. The
        // same webFormPart is passed down to every child generator.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
            // Without a layout object there is no template to fill, so generation stops with a
            // designer exception.
            if (LayoutObject == null) {
                throw new WebPanelDesignerException(WebPanelBuilderNodes.LayoutObjectNull);
            }

            // The property key comes from Part cast to FormDesignerPart. If Part is of another
            // type, the cast throws InvalidCastException before any designer exception can be
            // raised.
            object webFormLayout = LayoutObject.GetPropertyValue(((FormDesignerPart)Part).BuildWebFormProperty());

            // A missing web form value reports the same LayoutObjectNull message as a missing
            // layout object.
            if (webFormLayout == null) {
                throw new WebPanelDesignerException(WebPanelBuilderNodes.LayoutObjectNull);
            }

            // A value that exists but is not an XmlDocument gets its own WebFormLayout message.
            // The null case is caught earlier, so the two failures stay distinguishable.
            if (!(webFormLayout is XmlDocument)) {
                throw new WebPanelDesignerException(WebPanelBuilderNodes.WebFormLayout);
            }

            // Every later edit works on this XmlDocument instance, the one returned by
            // GetPropertyValue, and the method returns its OuterXml.
            XmlDocument currentWebForm = (XmlDocument)webFormLayout;

            // Each section gets its own fresh document. LoadXml expects exactly one root element,
            // so each fragment is parsed separately before it is inserted.
            XmlDocument docWebFormContainer = new XmlDocument();

            XmlDocument docHiddenItemsContainer = new XmlDocument();

            XmlDocument docErrorViewerContainer = new XmlDocument();

            XmlDocument docConditionalConfirmContainer = new XmlDocument();

            XmlDocument docTitleContainer = new XmlDocument();

            // Collects the data section markup first and is later replaced to collect the hidden
            // items markup.
            StringBuilder dataGenerator = new StringBuilder();

            // Used only when the node has a conditional confirm. It holds the dialog table before
            // it is parsed.
            StringBuilder tableModalCondConfirm = new StringBuilder();

            // Both a null Title and an empty string take the else branch, so the title placeholder
            // is dropped instead of showing an empty text block.
            if(!string.IsNullOrEmpty(this.Title)) {
            	docTitleContainer.LoadXml(WebFormNode.TitleBlock("ED_TB_Title", "TextBlock_Title", this.Title));
            	// The title text block is loaded into its own document and placed into the
            	// TitleContainer DIV. The lookup is an XPath on the id attribute, and
            	// SelectSingleNode returns null if the template has no such DIV.
            	WebFormHelper.SELDAZOSetElementInContainer(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), docTitleContainer, currentWebForm, true);
            } else {
                // With no title, the separate TitleContainerDelete placeholder is passed to
                // SELDAZOReplaceElement instead of the TitleContainer DIV.
                WebFormHelper.SELDAZOReplaceElement(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), currentWebForm);
            }

            // When NeedErrorView is true, an ErrorViewer label is generated. Otherwise the
            // ErrorViewerContainerDelete placeholder is handled instead, mirroring the title
            // logic.
            if (NeedErrorView) {
                docErrorViewerContainer.LoadXml(WebFormHelper.LabelControl("ErrorViewer", "ErrorViewer"));
                WebFormHelper.SELDAZOSetElementInContainer(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), docErrorViewerContainer, currentWebForm, true);
            } else {
                WebFormHelper.SELDAZOReplaceElement(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), currentWebForm);
            }

            // The dialog markup is built only when HasConditionalConfirm returns true. Otherwise
            // the same ConditionalConfirm DIV goes to SELDAZOReplaceElement, so this DIV id serves
            // both outcomes.
            if (this.HasConditionalConfirm()) {
                // Settings are read only in this branch because the two buttons are the only
                // consumers of WebThemeName and CssClass.
                WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                // HtmlBox opens the outer table named after the ConditionalConfirmDialog control.
                // CloseTable near the end closes it, so any rows added between them must keep the
                // nesting balanced or LoadXml will fail.
                tableModalCondConfirm.Append(WebFormNode.HtmlBox(this.GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                tableModalCondConfirm.Append("<TR align=\"center\" valign=\"middle\"><TD>");
                // The ConfirmationSubId variable is written with an empty class and visible set to
                // false, so it travels with the dialog without being shown.
                tableModalCondConfirm.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), String.Empty, null, new Dictionary<string, object>() { { "visible", false } }));
                // This is the first of three nested OpenRow calls: dialog, inner dialog and
                // buttons. They are matched by the three CloseRow calls below; for example,
                // removing one OpenRow leaves an extra closing tag, and parsing throws.
                tableModalCondConfirm.Append(WebFormNode.OpenRow("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                tableModalCondConfirm.Append(WebFormNode.OpenRow("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                // The confirm message is written as a read-only variable with the
                // Attribute_ConditionalConfirm class, placed inside the inner dialog row.
                tableModalCondConfirm.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, new Dictionary<string, object>() { { "ReadOnly", true } }));
                tableModalCondConfirm.Append(WebFormNode.OpenRow("ConditionalConfirmButtons","Section_CondConf_Buttons"));
                // Null WebThemeName or CssClass values are passed as empty strings. For example, a
                // settings object with WebThemeName null and CssClass "Btn" yields ("", "Btn") for
                // both buttons. Control attributes come from the ConfirmYes and ConfirmNo
                // declarations.
                tableModalCondConfirm.Append(WebFormNode.InputButton("I_ButtonConfirmYes", webPanelSettings.WebThemeName != null ? webPanelSettings.WebThemeName: "", webPanelSettings.CssClass != null ? webPanelSettings.CssClass : "", this.GetDefaultControlAttributes("ConfirmYes")));
                tableModalCondConfirm.Append(WebFormNode.InputButton("I_ButtonConfirmNo", webPanelSettings.WebThemeName!= null ? webPanelSettings.WebThemeName: "", webPanelSettings.CssClass != null ? webPanelSettings.CssClass : "", this.GetDefaultControlAttributes("ConfirmNo")));
                // These three CloseRow calls close, in order, the buttons row, the inner dialog
                // row and the dialog row opened above.
                tableModalCondConfirm.Append(WebFormNode.CloseRow());
                tableModalCondConfirm.Append(WebFormNode.CloseRow());
                tableModalCondConfirm.Append(WebFormNode.CloseRow());
                tableModalCondConfirm.Append("</TD></TR>");
                tableModalCondConfirm.Append(WebFormNode.CloseTable());
                // LoadXml throws XmlException if the assembled string is not well-formed. Any
                // change to the appended pieces must keep a single balanced root element.
                docConditionalConfirmContainer.LoadXml(tableModalCondConfirm.ToString());
                // The last argument to SELDAZOSetElementInContainer is false here and for the
                // data and hidden items sections, but true for the title and error viewer. Keep
                // each value as it is when adding a new section of the same kind.
                WebFormHelper.SELDAZOSetElementInContainer(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), docConditionalConfirmContainer, currentWebForm, false);
            } else {
                // Without a conditional confirm, the placeholder itself is passed to
                // SELDAZOReplaceElement.
                WebFormHelper.SELDAZOReplaceElement(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), currentWebForm);
            }

            // This is the only placeholder whose absence is turned into a specific designer
            // exception before it is used. A template without it stops generation here.
            if (currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null) {
                throw new WebPanelDesignerException(WebPanelBuilderNodes.AllGridContainerNotFound);
            }
            // After the existence check, the all-grid container is always passed to
            // SELDAZOReplaceElement; nothing is generated into it in this method.
            WebFormHelper.SELDAZOReplaceElement(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), currentWebForm);

            // The child fragments are wrapped in one OpenRow and CloseRow pair, which gives
            // LoadXml a single root even when there are several children or none.
            dataGenerator.Append(WebFormNode.OpenRow());
            // Children contribute in the order of Elements, so reordering elements reorders the
            // generated markup. Elements that do not implement IWebFormGenerator add nothing.
            foreach (BaseDesignerNode node in Elements) {
                if (node is IWebFormGenerator) {
                    dataGenerator.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            // Each child's markup must be balanced on its own, because a stray tag from any child
            // makes the LoadXml below fail for the whole section.
            dataGenerator.Append(WebFormNode.CloseRow());
            docWebFormContainer.LoadXml(dataGenerator.ToString());
            // The combined child markup goes into the DataGen DIV.
            WebFormHelper.SELDAZOSetElementInContainer(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_DataGen\"]"), docWebFormContainer, currentWebForm, false);

            // A new builder drops the data section text, so the hidden items section starts empty
            // apart from its own wrapping row.
            dataGenerator = new StringBuilder();
            dataGenerator.Append(WebFormNode.OpenRow());
            // Under XPath rules, the predicate selects only Variable and SDTVariable nodes whose
            // ContextualHelpValue attribute exists and is not empty.
            IEnumerable<BaseDesignerNode> contextualHelpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
            IEnumerable<BaseDesignerNode> contextualHelpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Union removes duplicates and Any stops at the first match, so a single contextual
            // help control is emitted however many variables carry help text.
            if (contextualHelpVariables.Union(contextualHelpSDTVariables).Any()) {
                // The user control is bound to the ContextualHelpControlsList variable declared on
                // the class.
                dataGenerator.Append(this.UserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
            }
            dataGenerator.Append(WebFormNode.CloseRow());
            // The wrapping row is always added, so the hidden items section receives an empty row
            // even when no variable has contextual help.
            docHiddenItemsContainer.LoadXml(dataGenerator.ToString());
            // The hidden items fragment is placed into the HiddenItemsContainer DIV, which
            // completes the last edit before serialization.
            WebFormHelper.SELDAZOSetElementInContainer(currentWebForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), docHiddenItemsContainer, currentWebForm, false);

            // Returns the whole edited layout as markup, including every section filled or removed
            // above.
            return currentWebForm.OuterXml;
        }

        #endregion
    }
}
