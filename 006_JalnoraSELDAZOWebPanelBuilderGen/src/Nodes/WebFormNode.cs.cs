using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
// --------------------------------------------------------------------------------------------------
// Description: WebFormNode component declaration file.
// --------------------------------------------------------------------------------------------------
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverSection", ControlType_Enum.TTable, ControlVisibilityType_Enum.Both, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.TUserControl, ControlVisibilityType_Enum.Both, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.TWebComponent, ControlVisibilityType_Enum.Both, "PopOver_WC", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Both, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Output, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Output, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Output, "Window", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Output, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Output, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Both, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Output, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Output, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Output, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Output, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Both, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Both, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Both, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Both, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Output, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Output, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Output, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Both, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Output, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Output, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Output, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Output, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Output, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Output, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Output, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Output, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Output, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Output, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Output, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Output, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Output, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Output, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Output, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Output, "PopOverControlsItem", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.TButton, ControlVisibilityType_Enum.Both, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.TButton, ControlVisibilityType_Enum.Both, "I_ButtonConfirmNo", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Output, "WizardItemIndex", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.TUserControl, ControlVisibilityType_Enum.Both, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.TUserControl, ControlVisibilityType_Enum.Both, "LineSeparatorUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.TSection, ControlVisibilityType_Enum.Both, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.TSection, ControlVisibilityType_Enum.Both, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.TTable, ControlVisibilityType_Enum.Both, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TTable, ControlVisibilityType_Enum.Both, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TTable, ControlVisibilityType_Enum.Both, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Abstract, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Abstract, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Both, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Both, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Abstract, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Abstract, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Both, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        // True when the form needs at least one hidden item, either a line-separator user control
        // or pop-over controls. This decides whether the HiddenItems placeholder is filled or
        // removed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            bool result;
            result = ShouldGenerateLineSeparatorUserControl() || ShouldGeneratePopOver();
            return result;
        }

        // Fills the HiddenItems placeholder with an invisible table holding the hidden controls,
        // or removes the placeholder when there is nothing to hide. Throws
        // WebPanelDesignerException when the abstract form has no such placeholder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression hiddenItemsXPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

            // The placeholder is checked before deciding whether anything is generated, so a form
            // that lacks the HiddenItems textblock always fails here, even when there are no
            // hidden items to add.
            if (xmlDocument.SelectNodes(hiddenItemsXPathExpression.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Resource.AbstractFormUpdateExceptionWebForm_HiddenItems);
            }

            // When neither the line separator nor the pop-over is needed, the placeholder is
            // removed instead of left in place, so no empty invisible table reaches the output.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveNode(hiddenItemsXPathExpression, xmlDocument);
                return;
            }

            // The fragment is built as text: an invisible container table opened here, the
            // optional line-separator and pop-over parts, then the matching table end. It must
            // parse as a single root element, or LoadXml below throws.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(GetAbstractTableStart(Get("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

            // Each part is added only when its own condition holds. The enclosing check guarantees
            // that at least one of them is present inside the container.
            if (ShouldGenerateLineSeparatorUserControl())
            {
                stringBuilder.Append(GenerateLineSeparatorHiddenAbstractForm());
            }

            if (ShouldGeneratePopOver())
            {
                stringBuilder.Append(GetAbstractPopOverControls());
            }

            stringBuilder.Append(GetAbstractTableEnd());

            // The fragment is parsed in a separate document and imported, because a node can only
            // be inserted into the document that owns it. The deep import also copies the
            // children.
            XmlDocument hiddenItemsXmlDocument = new XmlDocument();
            hiddenItemsXmlDocument.LoadXml(stringBuilder.ToString());
            XmlNode container = xmlDocument.ImportNode(hiddenItemsXmlDocument.DocumentElement, true);
            // Replacing the placeholder puts the hidden container exactly where the HiddenItems
            // textblock sat in the layout.
            ReplaceNode(hiddenItemsXPathExpression, container, xmlDocument);
        }

        // Appends each collected section as a new last child of the root element, in list order.
        // Each entry must be a well-formed XML string with one root element. An empty list leaves
        // the document unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            XmlDocument htmlFormTableSectionDocument;
            XmlNode htmlFormTableSectionNode;
            // These sections go after everything already in the root, so they follow the main
            // layout instead of being nested inside it.
            foreach (string htmlFormSection in htmlFormSections)
            {
                htmlFormTableSectionDocument = new XmlDocument();
                htmlFormTableSectionDocument.LoadXml(htmlFormSection);
                htmlFormTableSectionNode = xmlDocument.ImportNode(htmlFormTableSectionDocument.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(htmlFormTableSectionNode);
            }
        }

        // Builds the abstract layout of the web form from the part's model and returns it as an
        // XML string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            XmlDocument xmlDocumentAbstractForm;

            // Both lists are reset on every call so entries from an earlier form never leak into
            // this one. Steps below fill them, and UpdateHtmlFormSections reads htmlFormSections.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            xmlDocumentAbstractForm = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(xmlDocumentAbstractForm);
            UpdateErrorViewerAbstractForm(xmlDocumentAbstractForm);
            UpdateChildrenContentAbstractForm(xmlDocumentAbstractForm, webFormPart);
            // Hidden items must run before the conditional-confirm update and the appended
            // sections, and all content steps must run before the three cleanups, so the cleanups
            // see the final form and can prune what those steps left empty.
            UpdateHiddenItemsAbstractForm(xmlDocumentAbstractForm);
            UpdateConditionalConfirmAbstractForm(xmlDocumentAbstractForm);
            UpdateHtmlFormSections(xmlDocumentAbstractForm);
            // The cleanups run in this order: disposable cells go first, which can leave rows
            // empty for the row pass, which in turn can leave tables redundant for the table pass.
            CleanupDisposableCells(xmlDocumentAbstractForm);
            CleanupEmptyRows(xmlDocumentAbstractForm);
            CleanupRedundantTables(xmlDocumentAbstractForm);
            return xmlDocumentAbstractForm.OuterXml;
        }
    }
}
