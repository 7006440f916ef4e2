/*
 * Builds the abstract web form XML for a WebFormNode from a web form part's model and returns it
 * as a string. GetAbstractWebForm resets two per-call lists, loads the base document, runs a fixed
 * series of update steps on that one XmlDocument, appends the collected HTML form sections, and
 * then runs three cleanup passes. The htmlFormSections list starts empty on each call, so whatever
 * UpdateHtmlFormSections appends was added during that same call, by GetAbstractXML or the update
 * steps that run before it. Each step changes the shared document in place, so later steps see the
 * output of earlier ones.
 */
using Artech.Genexus.Common.Outputs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataModel;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WFC;
using Jalnora.SELDAZO.Common.Helpers.WFC.AttributeProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GxMetadataSystem;
using LanviRa.Resources;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Parts = Artech.Genexus.Common.Parts;
    using Objects = Artech.Genexus.Common.Objects;
    using Artech.Udm.Framework;
    using Jalnora.SELDAZO.ObjectDesigner.Properties.WebForm.Design;
    using Jalnora.SELDAZO.ObjectDesigner.Properties.WebForm.Common;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Events;
    using Artech.Common.Helpers.Structure;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using global::System.IO;
    using global::System.Xml;
    using Jalnora.SELDAZO.Common.Helpers;
    using Artech.Architecture.Common.Diagnostics;
    using Jalnora.SELDAZO.ObjectDesigner.Properties.WebForm.Data;
    using Jalnora.SELDAZO.Common.Helpers.WFC.FilesManagement;

    // The attributes on this partial class register its methods, variables and controls. Each
    // entry pairs a key with a kind, a visibility and a name string. Some of those names carry an
    // {InternalName} placeholder, as in MultipleFilterItem_{InternalName}.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Appends each collected section, in list order, as a new last child of the target
        // document's root element. For example, sections "<a/>" and "<b/>" end up as ...,<a/>,<b/>
        // after whatever the root already held. An empty list leaves the document unchanged.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            foreach (string formSection in htmlFormSections)
            {
                // Each entry is parsed as a separate document, so it must be well-formed XML with
                // a single root. Otherwise LoadXml throws an XmlException, which escapes through
                // GetAbstractWebForm and no form string is returned.
                XmlDocument xmlDocument2 = new XmlDocument();
                xmlDocument2.LoadXml(formSection);
                // A node that belongs to a different XmlDocument cannot be appended directly,
                // because AppendChild throws for a foreign document context. ImportNode makes a
                // copy owned by the target document, and passing true copies the whole subtree
                // rather than just the element.
                XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
                // Only the parsed root element is imported, so text outside it, such as an XML
                // declaration, is not carried over.
                xmlDocument.DocumentElement.AppendChild(xmlNode);
            }
        }

        // Produces the serialized abstract form for the given part. The call order matters:
        // content is built first, then sections are appended, and only then does cleanup run. A
        // new XmlDocument comes from GetAbstractXML on every call, so repeated calls do not build
        // on an earlier result.
        public string GetAbstractWebForm(Parts.WebFormPart webFormPart)
        {
            // Both lists are replaced rather than kept, so table names and sections gathered
            // during a previous call cannot leak into this one. Without this reset, calling the
            // method twice would append the earlier sections a second time.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            // Everything that follows edits this one document in place. The model is read only
            // here and through the part passed to UpdateChildrenContentAbstractForm.
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);

            UpdateTitleAbstractForm(xmlDocument);

            UpdateErrorViewerAbstractForm(xmlDocument);

            // This is the only update step that receives the part as well as the document.
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);

            UpdateHiddenItemsAbstractForm(xmlDocument);

            UpdateConditionalConfirmAbstractForm(xmlDocument);
            // Sections are appended after all content updates, so they come after that content
            // under the root. They are also appended before the cleanup passes, so those passes
            // process the sections as well.
            UpdateHtmlFormSections(xmlDocument);
            // The cleanup passes run in a fixed order: cells, then rows, then tables. Each pass
            // works on the document as the previous pass left it.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);

            // OuterXml serializes the root element together with everything appended and left
            // after cleanup.
            return xmlDocument.OuterXml;
        }
    }
}
