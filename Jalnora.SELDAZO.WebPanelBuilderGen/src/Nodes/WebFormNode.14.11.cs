/*
 * Builds the abstract web form markup for a WebFormPart. GetAbstractWebForm resets two per-call
 * lists, builds a base XmlDocument from the part's model, and passes that one document through a
 * fixed sequence of steps that edit it in place. One of those steps, UpdateHtmlFormSections,
 * parses each string held in htmlFormSections as a standalone XML fragment and appends it under
 * the root element. The cleanup passes run only after all content has been added, and the finished
 * document is returned as a string. The attributes on the class declare the controls, variables
 * and methods tied to this designer node.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef attribute pairs a designer-side key with a kind
    // and a visibility value, and most also give a generated name and a boolean flag. For example,
    // PopOverUserControlName maps to "PopOver_UC", and the PopOverActivateComponent and
    // PopOverClearComponent events use that same name as a prefix. Generated names containing
    // "{InternalName}", such as "MultipleFilterItem_{InternalName}", embed a placeholder in the
    // name text. The last two VariableDef entries pass only a key. The NodeDefinition attribute in
    // the same list sets "Title" as the caption property and hides the internal name.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedName, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedName, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "GridColumn", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedName, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedName, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Shared, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]

    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, 
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // NoInlining stops the JIT from inlining this method, so it stays a distinct frame in
        // stack traces and profiler output.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(System.Xml.XmlDocument xmlDocument)
        {
            // Entries are appended in list order, so the fragment added first ends up first among
            // the new children. An empty list leaves the document unchanged. Despite the loop
            // variable's name, each entry is parsed as complete XML markup with a single root
            // element, not used as an identifier.
            foreach (string formSectionDivId in htmlFormSections)
            {
                // A fresh XmlDocument for each entry gives every fragment its own parsing context,
                // so one entry's content cannot leak into another's.
                XmlDocument tempDoc = new XmlDocument();
                // LoadXml throws XmlException when an entry is not well-formed or has more than
                // one top-level element. Nothing catches that exception here, so a single bad
                // entry aborts GetAbstractWebForm and no string is returned.
                tempDoc.LoadXml(formSectionDivId);
                // The node must be imported, because XmlNode.AppendChild rejects a node created by
                // a different XmlDocument with an ArgumentException. The deep import (true) copies
                // the whole subtree, including attributes and child elements, into xmlDocument's
                // ownership.
                XmlNode sectionDiv = xmlDocument.ImportNode(tempDoc.DocumentElement, true);
                // The imported section goes after all existing children of the root element.
                // Because GetAbstractWebForm calls this method after the title, error viewer,
                // children content, hidden items and conditional confirm steps, the sections land
                // after whatever those steps placed directly under the root.
                xmlDocument.DocumentElement.AppendChild(sectionDiv);
            }
        }

        // Generates the form in a strict order: reset state, build the base document, apply the
        // content updates, append the collected HTML sections, run the cleanups, then serialize.
        // All steps share the single xmlDocument instance and change it in place. None of them
        // returns a new document, so each one sees every change made by the steps before it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Xml.XmlDocument xmlDocument;
            // A new list on every call means nothing added to NonDeletableTables during an earlier
            // call carries over into this one.
            NonDeletableTables = new List<string>();
            // This list is replaced before any update step runs, and UpdateHtmlFormSections reads
            // it later in the same call. As a result, only entries added during this call get
            // appended. Keeping the previous list would append an earlier call's sections a second
            // time.
            htmlFormSections = new List<string>();
            // The base document comes from the part's Model rather than from the part itself.
            // Every later step assumes xmlDocument has a DocumentElement, because
            // UpdateHtmlFormSections appends straight to it.
            xmlDocument = GetAbstractXML(webFormPart.Model);
            // The title and error viewer updates come first. They run on the freshly built base
            // document before any child content is merged in.
            UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            // This is the only update step that also receives webFormPart. The other steps work
            // from xmlDocument and the object's own state alone.
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            UpdateHiddenItemsAbstractForm(xmlDocument);
            // The conditional confirm update runs after the hidden items step and before the HTML
            // sections are appended. Its output therefore precedes those sections under the root.
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            // The sections are appended after every other content step but before the cleanups.
            // This ordering puts the appended markup through the same three cleanup passes as the
            // rest of the document.
            UpdateHtmlFormSections(xmlDocument);
            // The three cleanup calls come last, so they operate on the fully assembled document,
            // including the imported sections. Moving any of them earlier would leave content
            // added afterwards uncleaned.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);
            // OuterXml serializes the entire document, including the root element and everything
            // appended to it, as a single string. The caller receives markup, not the XmlDocument,
            // so further changes must be made before this line.
            return xmlDocument.OuterXml;
        }
    }
}
