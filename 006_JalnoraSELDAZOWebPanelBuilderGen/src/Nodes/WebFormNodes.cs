using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Publishable, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Publishable, "ActivityListItem")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]

    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Publishable, "ConfirmationSubId")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Publishable, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]

    [VariableDef("Guid")]

    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Publishable, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]

    [VariableDef("HttpRequest")]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Publishable, "InCollection")]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Publishable, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Publishable, "MultiRowCurrentIndex")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]

    [VariableDef("OutFile")]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]

    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("Session")]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "LineSeparatorUserControl")]
    [ControlDef("PopOverSection", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "PopOver_Section")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "PopOver_UC")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "PopOver_WC")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "K2BT_ConfirmDialog")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "ContextHelpUserControl")]
    [ControlDef("ModalWebComponent", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "K2BT_ModalWindow")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.RegularProperty, ControlVisibilityType_Enum.Publishable, "Table_LineSeparator_ContextHelp_Container")]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]

    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed")]

    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'")]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]

    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, INodeGetDefaultValue,
                                                     IVariablesDefinitionGenerator, IVariablesGenerator, IAbstractWebFormGenerator,
                                                     ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                                     IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns true if any ControlInfo node anywhere in the node tree resolves to one of the
        // four selector control types and also reports IsFromSELDAZO. Matching either condition
        // alone is not enough. A tree with no ControlInfo nodes yields false.
        private bool ContainsSELDAZOControlWithAddItem()
        {
            // The XPath begins with "//", so the search covers every descendant level and not only
            // the direct children. Any stops at the first control that matches.
            return SelectElements<ControlInfoNode>("//ControlInfo").Any(c =>
            {
                // Controls whose type is not one of the listed selectors fall through to the
                // default branch and never count, whatever their origin.
                switch (c.ResolveControlTypeId())
                {
                    case ControlsMapping.K2BSTDSELECTOR:
                    case ControlsMapping.K2BCOMMANDSELECT:
                    case ControlsMapping.K2BSTDSELECTORDD:
                    case ControlsMapping.K2BSMART_M3:
                        return c.IsFromSELDAZO();

                    default:
                        return false;
                }
            });
        }

        // Appends every stored HTML form section to the root element of the given document. This
        // assumes the document already has a DocumentElement, because otherwise the append
        // dereferences null.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            XmlDocument currentXmlDocument = null;

            foreach (string htmlFormSection in htmlFormSections)
            {
                // The scratch document is created only when at least one section exists, so an
                // empty section list never allocates it and leaves the form unchanged.
                if (currentXmlDocument == null)
                    currentXmlDocument = new XmlDocument();

                // Assigning InnerXml replaces the whole content of the reused scratch document, so
                // one instance can serve every section. Each section must be a well-formed
                // fragment with a single root element, or this assignment throws an XmlException
                // and the rest of the form build stops.
                currentXmlDocument.InnerXml = htmlFormSection;

                // ImportNode with deep set to true copies the section's root and all its
                // descendants into the target document. A node owned by another XmlDocument cannot
                // be appended directly, because AppendChild throws for a node from a different
                // document.
                XmlNode rootNodeFromCurrentDocument = xmlDocument.ImportNode(currentXmlDocument.DocumentElement, true);
                // Imported sections are appended as the last children of the root, in the order
                // held in htmlFormSections, after whatever the layout already contains.
                xmlDocument.DocumentElement.AppendChild(rootNodeFromCurrentDocument);
            }
        }

        // Builds the abstract XML layout for the web form part and returns it serialized as a
        // string. The step order is significant: titles and children are filled in first, then the
        // layout is cleaned, then the stored sections are merged, and finally the dialog and
        // hidden elements are added.
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Both lists are rebuilt on every call so that sections and table names collected in
            // an earlier build do not leak into this one. They have to exist before the update
            // steps below run, because those steps appear to be what fills them.
            htmlFormSections = new List<string>();
            NonDeletableTables = new List<string>();
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);

            // The title and child content must be in place before cleanup runs, because empty rows
            // and disposable cells can only be recognised once the content has been filled in.
            UpdateTitleAbstractForm(xmlDocument);
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);

            CleanupEmptyRows(xmlDocument);
            CleanupDisposableCells(xmlDocument);
            // Sections are merged after empty rows and disposable cells are removed, so those two
            // cleanup passes never touch them. They are merged before redundant tables are cleaned
            // up, so that pass does see them.
            UpdateHtmlFormSections(xmlDocument);
            CleanupRedundantTables(xmlDocument);

            // The error viewer, conditional confirm and hidden items are added only after all
            // cleanup has finished, so none of the cleanup passes can remove or merge what they
            // add.
            UpdateErrorViewerAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            UpdateHiddenItemsAbstractForm(xmlDocument);

            return xmlDocument.OuterXml;
        }
    }
}
