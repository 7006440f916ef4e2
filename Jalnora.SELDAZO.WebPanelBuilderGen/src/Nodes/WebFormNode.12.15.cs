/*
 * Builds the abstract web form XML for a web form part and registers, through its attributes, the
 * controls, events, subroutines and variables the WebForm node declares. GetAbstractWebForm is the
 * entry point. It first replaces NonDeletableTables and htmlFormSections with empty lists, then
 * loads the abstract XML from the part's model. Next it runs a fixed chain of update passes that
 * edit that one XmlDocument in place. UpdateHtmlFormSections then appends whatever XML fragments
 * htmlFormSections holds at that point, and the cleanup passes run last. The finished document is
 * returned as a string.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Resources;
using System.Xml;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Helpers.EventHandlers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers.Licensing;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Attributes;
using Jalnora.Architecture.UI.Framework.Property_Editors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Assemblies;
using Jalnora.Genexus.Common.Objects.Common;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Extensions;
using Jalnora.SELDAZO.Common.GeneXus.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator.RuleStructure;
using Jalnora.SELDAZO.ObjectDesigner.ProjectPanel.Design;
using Jalnora.SELDAZO.ObjectDesigner.ProjectPanel.Specialization;
using Jalnora.SELDAZO.ObjectDesigner.PropertyEditors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Toolbox;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.SectionMembers;
using Jalnora.SELDAZO.Common.Helpers.Goals;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Library;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name "WebForm", with its caption taken from the Title property
    // and its internal name hidden. The ControlDef, MethodDef and VariableDef attributes below map
    // a key to the generated name that is used for it. Names containing "{InternalName}", such as
    // "MultipleFilterItem_{InternalName}", hold a placeholder rather than a fixed text. Some
    // variables map to a different generated name than their key, for example
    // ContextualHelpControlsList to "ControlsList", so look up the generated name through the
    // attribute rather than assuming it matches.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverSection", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "Table_LineSeparator_ContextHelp_Container", true)]

    [ControlDef("ButtonConfirmNo", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "Section_CondConf_Dialog_Inner", true)]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Harcoded, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Harcoded, "Refresh", false)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Harcoded, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Harcoded, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Harcoded, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Harcoded, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Harcoded, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Harcoded, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Instance, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Instance, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Harcoded, "TrnContextAtt", false)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Harcoded, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Harcoded, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Harcoded, "GridStateKey", true)]

    [VariableDef("GridState", VariableVisibilityType_Enum.Instance, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Harcoded, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Harcoded, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Instance, "ConfirmationSubId", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Instance, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Instance, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Harcoded, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Instance, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Harcoded, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Instance, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Harcoded, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Harcoded, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Harcoded, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Harcoded, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Harcoded, "FoundColumn", true)]

    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Harcoded, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Harcoded, "PopOverSelectedUrl", true)]

    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Harcoded, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Harcoded, "PopOver_UC.ActivateComponent", true)]

    [MethodDef("OpenPage", MethodType_Enum.GeneratorSub, MethodVisibilityType_Enum.Direct, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.GeneratorSub, MethodVisibilityType_Enum.Direct, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.GeneratorSub, MethodVisibilityType_Enum.Direct, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.GeneratorSub, MethodVisibilityType_Enum.Direct, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.FromKB, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.FromKB, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.FromKB, "'ConfirmYes'", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Composite, ControlVisibilityType_Enum.Harcoded, "TableConditionalConfirm", true)]

    [VariableDef("Window", VariableVisibilityType_Enum.Harcoded, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Harcoded, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Harcoded, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Harcoded, "ColumnTitle", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Harcoded, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Harcoded, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Harcoded, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Harcoded, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Harcoded, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Harcoded, "PopOverControls", true)]

    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Appends each string in htmlFormSections, in list order, as a new last child of the
        // target document's root element. Each string must be a complete, well-formed XML document
        // with one root element, because LoadXml throws XmlException otherwise. That exception
        // ends the whole GetAbstractWebForm call before any cleanup runs. An empty list leaves the
        // document unchanged. NoInlining only stops the JIT from inlining this method and has no
        // effect on its result.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(System.Xml.XmlDocument xmlDocument)
        {
            // The list is iterated directly, so it must not be changed while this loop runs, or
            // the enumerator throws InvalidOperationException.
            foreach (string section in htmlFormSections)
            {
                // A separate XmlDocument is needed for each fragment because LoadXml parses a
                // whole document, not a node that could be added to an existing tree.
                System.Xml.XmlDocument sectionDocument = new System.Xml.XmlDocument();
                sectionDocument.LoadXml(section);
                // ImportNode with deep set to true copies the fragment's root element and its
                // whole subtree into xmlDocument's context. Appending sectionDocument's node
                // directly would throw ArgumentException, because a node cannot be inserted into a
                // document other than the one that owns it.
                System.Xml.XmlNode importedNode = xmlDocument.ImportNode(sectionDocument.DocumentElement, true);
                // AppendChild places each section after every child that the earlier passes put
                // under the root. For example, sections A and B end up as the last two children,
                // in that order.
                xmlDocument.DocumentElement.AppendChild(importedNode);
            }
        }

        // Returns the abstract form as serialized XML. The order of the calls matters: all content
        // passes, including the appended HTML sections, finish before the three cleanup passes
        // run, so the cleanups act on the complete content. A null webFormPart fails with
        // NullReferenceException when Model is read. Each call rebuilds the document from the
        // model and does not reuse one from an earlier call.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Fresh lists on every call, so entries left by a previous call are never seen by this
            // one. Without this reset, UpdateHtmlFormSections would append sections from earlier
            // calls a second time.
            NonDeletableTables = new System.Collections.Generic.List<string>();
            htmlFormSections = new System.Collections.Generic.List<string>();
            // Every later step edits this single XmlDocument in place; none of them returns a new
            // one.
            System.Xml.XmlDocument abstractDocument = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(abstractDocument);
            UpdateErrorViewerAbstractForm(abstractDocument);
            // This is the only update pass that also receives the web form part, besides the
            // document.
            UpdateChildrenContentAbstractForm(abstractDocument, webFormPart);
            UpdateHiddenItemsAbstractForm(abstractDocument);
            UpdateConditionalConfirmAbstractForm(abstractDocument);
            // Runs after UpdateConditionalConfirmAbstractForm and before the cleanups, so any
            // sections added to htmlFormSections up to this point are included in the output and
            // are also subject to cleanup.
            UpdateHtmlFormSections(abstractDocument);
            CleanupDisposableCells(abstractDocument);
            CleanupEmptyRows(abstractDocument);
            CleanupRedundantTables(abstractDocument);
            // OuterXml serializes the entire document, from the root element down, as one string.
            return abstractDocument.OuterXml;
        }
    }
}
