/*
 * Produces the web form XML for this root node from its page layout document. It fills or strips
 * fixed placeholder DIVs for the title, the error viewer and the conditional confirm dialog, then
 * drops the grid container. It then inserts the markup of every child that generates web form
 * code, and finally a hidden-items block holding a contextual help control when any variable
 * carries help text. Generation stops with a WebPanelDesignerException if the layout is missing,
 * dirty or lacks the grid container. Control, variable and event names in the markup are resolved
 * through the names declared on the class.
 */
using System;
using System.Xml;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef pairs a logical name with a generated name.
    // GetWebForm resolves several of these by their logical name, for example
    // "ConditionalConfirmDialog" through GetControlName, "ConfirmYes" and "ConfirmNo" through
    // GetMethodName, and "ConfirmMessage", "ConfirmationSubId" and "ContextualHelpControlsList"
    // through ControlGetPropertyValue. A rename here must keep those calls in step.
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Property, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.None, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.None, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.None, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType.UserEvent, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.None, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Property, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType.UserEvent, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Property, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType.UserEvent, MethodVisibilityType.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType.UserEvent, MethodVisibilityType.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Property, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Internal, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.None, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Property, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType.Event, MethodVisibilityType.None, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.None, "K2BT_ModalWindow.OnClose", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = nameof(Title))]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Internal, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType.Visual, ControlVisibilityType.Property, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.Visual, ControlVisibilityType.Property, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.Visual, ControlVisibilityType.Property, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Visual, ControlVisibilityType.Property, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Visual, ControlVisibilityType.Property, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Visual, ControlVisibilityType.Property, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Visual, ControlVisibilityType.Property, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType.Visual, ControlVisibilityType.Property, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType.Visual, ControlVisibilityType.Property, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Internal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType.Internal, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Internal, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType.Property, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Internal, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Internal, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Internal, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Internal, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Internal, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Internal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Property, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Property, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Internal, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Property, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Internal, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Internal, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType.Property, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType.Internal, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Internal, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Property, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Property, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Property, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Internal, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Internal, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Internal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Internal, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Internal, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Internal, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Internal, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns the whole page layout document as an XML string after the edits below. Any
        // fragment that is not well-formed XML makes one of the LoadXml calls throw an
        // XmlException, which is not caught here.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // A null LayoutObject skips the whole body and reaches the final throw, which uses the
            // same message as a missing page layout.
            if (this.LayoutObject != null)
            {
                // The cast throws InvalidCastException if LayoutObject does not implement
                // ILayoutObject. The layout is looked up for the KB object that owns this part.
                var pageLayout = ((ILayoutObject) LayoutObject).GetPageLayout(BelongingPart.KBObject);
                if (pageLayout == null)
                    throw new WebPanelDesignerException(Textual.ErrorGeneratorExceptionNoLayoutPanel());
                // A dirty layout stops generation with NodeIsDirty instead of producing output
                // from it.
                if (pageLayout.IsDirty)
                    throw new WebPanelDesignerException(Textual.NodeIsDirty());
                // Every insert and removal below targets this document, and its OuterXml is the
                // result.
                XmlDocument pageXml = pageLayout.Document;

                //Title
                if (!string.IsNullOrEmpty(Title))
                {
                    // The title becomes an edit box fragment with fixed ids, parsed as its own
                    // document so it can be inserted into the title container. When Title is null
                    // or empty, the separate "...TitleContainerDelete" DIV is removed instead of
                    // the insert target.
                    XmlDocument titleXml = new XmlDocument();
                    titleXml.LoadXml(CreateEditboxDelete("ED_TB_Title", "TextBlock_Title", Title));
                    Jalnora.Common.Helpers.XmlDocumentHelper.InsertNode("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", titleXml, pageXml, true);
                }
                else
                    Jalnora.Common.Helpers.XmlDocumentHelper.RemoveNode("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", pageXml);

                //Error viewer
                if (NeedErrorView)
                {
                    // This follows the same pattern as the title. When NeedErrorView is true, an
                    // ErrorViewer section is inserted; otherwise the
                    // "...ErrorViewerContainerDelete" DIV is removed.
                    XmlDocument errorViewerXml = new XmlDocument();
                    errorViewerXml.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.SectionContainer("ErrorViewer", "ErrorViewer"));
                    Jalnora.Common.Helpers.XmlDocumentHelper.InsertNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", errorViewerXml, pageXml, true);
                }
                else
                    Jalnora.Common.Helpers.XmlDocumentHelper.RemoveNode("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", pageXml);

                //Conditional confirm
                if (HasConditionalConfirm())
                {
                    // The settings supply the image id and transparency flag for the Yes and No
                    // buttons. The cast assumes BelongingPart is a FormDesignerPart.
                    WebPanelDesignerSettings settings = ((FormDesignerPart)BelongingPart).GetSettingsProperties<WebPanelDesignerSettings>();
                    StringBuilder condConfCode = new StringBuilder();
                    // The markup nests as table, then row and cell, then a hidden
                    // ConfirmationSubId variable, then three sections: dialog, inner and buttons.
                    // The three EndDiv calls close those sections innermost first, and the cell,
                    // row and table are closed after them. Any change must keep the tags balanced,
                    // or the LoadXml call further down throws.
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                    condConfCode.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                    // The sub-id variable is emitted with visible set to false, so it is carried
                    // in the form without being shown.
                    Dictionary<string, object> variableAttributes = new Dictionary<string, object>();
                    variableAttributes.Add("visible", false);
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)ControlGetPropertyValue("ConfirmationSubId"), string.Empty, null, variableAttributes));

                    // A fresh dictionary is used so that the confirm message gets only ReadOnly
                    // and does not inherit visible set to false.
                    variableAttributes = new Dictionary<string, object>();
                    variableAttributes.Add("ReadOnly", true);
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)ControlGetPropertyValue("ConfirmMessage"), "Attribute_ConditionalConfirm", null, variableAttributes));
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                    // Each button is wired to the generated name of its event, ConfirmYes or
                    // ConfirmNo, so clicking it raises the matching declared event.
                    condConfCode.Append(WebFormHelper.ConditionalConfirmButtons("I_ButtonConfirmYes", settings.ImgButtonConfirmYes_ID, settings.ImgButtonConfirmYes_Transparent, GetMethodName("ConfirmYes")));
                    condConfCode.Append(WebFormHelper.ConditionalConfirmButtons("I_ButtonConfirmNo", settings.ImgButtonConfirmNo_ID, settings.ImgButtonConfirmNo_Transparent, GetMethodName("ConfirmNo")));
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
                    condConfCode.Append("</TD></TR>");
                    condConfCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

                    XmlDocument condConfXml = new XmlDocument();
                    condConfXml.LoadXml(condConfCode.ToString());
                    // Unlike the title and error viewer, the confirm branch inserts into and
                    // removes the same "SELDAZOSection_ConditionalConfirm" DIV. When there is no
                    // conditional confirm, the placeholder disappears entirely.
                    Jalnora.Common.Helpers.XmlDocumentHelper.InsertNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", condConfXml, pageXml, false);
                }
                else
                    Jalnora.Common.Helpers.XmlDocumentHelper.RemoveNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", pageXml);

                // The grid container is required to exist in the layout, so a layout without it
                // fails here. When it does exist, it is removed from the output on the next line.
                if (pageXml.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                    throw new WebPanelDesignerException(Textual.ErrorGeneratorExceptionMissingContainer());
                Jalnora.Common.Helpers.XmlDocumentHelper.RemoveNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", pageXml);

                //Write other generators
                StringBuilder datagenCode = new StringBuilder();
                // Child output is wrapped in one DIV because LoadXml needs a single root element.
                // With no generating children, the fragment is just an empty DIV.
                datagenCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());

                // Only children that implement IWebFormGenerator contribute, and they are appended
                // in the order of Children. Other children are skipped silently.
                foreach (BaseDesignerNode node in Children)
                {
                    if (node is IWebFormGenerator)
                        datagenCode.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }

                datagenCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());

                XmlDocument dataGenXml = new XmlDocument();
                dataGenXml.LoadXml(datagenCode.ToString());
                // All child markup lands in the "SELDAZOSection_DataGen" placeholder as one block.
                Jalnora.Common.Helpers.XmlDocumentHelper.InsertNode("//DIV[@id=\"SELDAZOSection_DataGen\"]", dataGenXml, pageXml, false);

                //Contextual help
                StringBuilder hiddenItemsCode = new StringBuilder();
                // This section uses the same single-root DIV wrapper as the child output, so an
                // empty wrapper is still inserted when no help control is needed.
                XmlDocument hiddenItemsXml = new XmlDocument();
                hiddenItemsCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());

                // The XPath picks Variable and SDTVariable elements whose ContextualHelpValue is
                // non-empty. Elements without that attribute are not matched, because comparing a
                // missing attribute yields false.
                var contextHelpNodes = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
                var contextHelpSDTNodes = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
                // Union removes duplicates and Any stops at the first element found, so one help
                // control is emitted however many variables have help text.
                if (contextHelpNodes.Union(contextHelpSDTNodes).Any())
                {
                    // The help user control receives the value of the ContextualHelpControlsList
                    // property, declared on the class under the generated name "ControlsList".
                    hiddenItemsCode.Append(WebFormHelper.UserControl("I_ContextualHelpUserContol", ControlGetPropertyValue("ContextualHelpControlsList")));
                }

                hiddenItemsCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
                hiddenItemsXml.LoadXml(hiddenItemsCode.ToString());
                // The hidden-items block is inserted into "SELDAZOSection_HiddenItemsContainer"
                // whether or not it holds the help control.
                Jalnora.Common.Helpers.XmlDocumentHelper.InsertNode("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", hiddenItemsXml, pageXml, false);

                return pageXml.OuterXml;
            }
            // This throw is reached only when LayoutObject is null.
            throw new WebPanelDesignerException(Textual.ErrorGeneratorExceptionNoLayoutPanel());
        }
    }
}
