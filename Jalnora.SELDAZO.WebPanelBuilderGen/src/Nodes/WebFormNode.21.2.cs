/*
 * Builds the abstract web form of a web panel as XML text, and checks whether the designer tree
 * holds an EDIT, COMBOBOX or RADIO_BUTTON control with AddItem set. GetAbstractWebForm clears two
 * shared lists and loads an XML document from the part's model. It then passes that one document
 * through a fixed series of update steps, then a step that appends the collected HTML form
 * sections, then three cleanup steps, and finally pretty-prints it. The htmlFormSections list is
 * shared state: each build clears it at the start and UpdateHtmlFormSections reads it back, so
 * entries must be added between those two points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Meta;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.InfoNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Interchange;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Udm.Framework;

using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using LanviRa.Resources;
using LanviRa.Utils.AbstractForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare, by name, the events, subroutines, variables and controls this node
    // registers, each paired with a target name written exactly as the generated code will see it.
    // The last boolean differs between entries: for example, StartPage, OpenPage and RefreshPage
    // pass false, while ConfirmYes and ConfirmNo pass true. Any change to a name here must match
    // the name used where that method, variable or control is referenced.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]

    #region Control definitions
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    #endregion

    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]

    #region Variable definitions

    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Public, "Refresh", false)]

    #region Context

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]

    #endregion
    #region Grid State

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    #endregion
    #region Html Tools
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    #endregion
    #region Modal

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    #endregion

    //To save the server date's value to avoid time press mismatch
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]

    //To save the server date's value to avoid time press mismatch
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    #region Edit Web Forms

    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    #endregion
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]

    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

    #endregion
    public partial class WebFormNode :
        BaseDesignerRootNode,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IVariablesGenerator,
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
        // Answers true as soon as one matching control is found, because Any stops at the first
        // hit. A tree with no ControlInfo elements, or none of the three listed types, gives
        // false.
        private bool ContainsSELDAZOControlWithAddItem()
        {
            // The XPath "//ControlInfo" searches all descendants, not just direct children, so
            // nested controls count too. A control must be one of the three types and also have
            // AddItem set; for example, an EDIT with AddItem false does not count.
            return this.SelectElements<ControlInfoNode>("//ControlInfo").Any(c => (c.Type == SELDAZOControlType.EDIT ||
                                                                                   c.Type == SELDAZOControlType.COMBOBOX ||
                                                                                   c.Type == SELDAZOControlType.RADIO_BUTTON) &&
                                                                                  c.AddItem);

        }
        // Appends every collected HTML form string, in list order, under the last top-level node
        // of the main document. An empty list leaves the document unchanged.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            // Each entry is a complete XML string and is parsed on its own. A malformed string
            // makes LoadXml throw, which stops the whole GetAbstractWebForm call.
            foreach (string form in htmlFormSections)
            {
                // A fresh document per entry keeps one section's parse separate from the others.
                XmlDocument ensureFormWithIdXMLDoc = new XmlDocument();
                ensureFormWithIdXMLDoc.LoadXml(form);
                // ImportNode is required because XmlDocument refuses to append a node that belongs
                // to another document. The deep flag (true) copies the whole subtree, not just the
                // element itself. Only LastChild of the parsed string is taken, so any earlier
                // top-level nodes in that string, such as a declaration, are dropped.
                XmlNode node = xmlDocument.ImportNode(ensureFormWithIdXMLDoc.LastChild, true);
                // For a normal document, LastChild is the root element, so each section becomes
                // its last child, after everything the earlier update steps added.
                xmlDocument.LastChild.AppendChild(node);
            }
        }
        // Produces the abstract form text for one web form part. All the steps share one
        // XmlDocument and change it in place, so their order decides what each step sees.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Both lists are replaced on every call, so entries from a previous build do not leak
            // into this one's steps.
            NonDeletableTables = new List<string>();
            // Starts empty here. UpdateHtmlFormSections later appends only what the calls between
            // this line and that step put into this list.
            htmlFormSections = new List<string>();
            
            // The model supplies the starting XML, and every later step edits this one instance.
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);

            UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            // This is the only update step that receives the part itself, not just the document.
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            UpdateHiddenItemsAbstractForm(xmlDocument); //update hidden var tables
            // This runs before UpdateHtmlFormSections, so any form sections it collects are still
            // appended in the same build.
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            // Sections are appended only after all the update steps have run, so they end up after
            // the content those steps placed under the last top-level node.
            UpdateHtmlFormSections(xmlDocument);
            // The three cleanup calls come after every update and after the appended sections, so
            // they act on the fully assembled document rather than on part of it.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);

            // Only the formatted string leaves this method. The document and the two lists stay as
            // the last build left them until the next call resets them.
            return PrettyPrint(xmlDocument);
        }
    }
}
