/*
 * Builds the abstract XML web form for a web panel node. GetAbstractWebForm resets its per-call
 * lists and loads the abstract XML of the part's model. It then runs a fixed sequence of update
 * passes, appends each string held in htmlFormSections under the root element, and runs three
 * cleanup passes before returning the serialized document. The hidden-items pass needs a textblock
 * with controlName "HiddenItems" in the template. It either removes that textblock or replaces it
 * with a generated invisible table. The table holds popover controls and, when a dynamic combo
 * allows adding items, a modal window cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Core.UI.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Connector;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enum;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Manager;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares the controls, methods and variables this node can emit, each
    // under a key with a generated name, and some generated names carry an {InternalName} token.
    // The keys are the strings this file passes to GetControlName, such as
    // "Table_LineSeparator_ContextHelp_Container", "ModalWindow" and "ModalWebComponent".
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "PopOver_Section", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Any, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.Any, "'ConfirmYes'", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.Any, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "LineSeparatorUserControl", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "PopOver_WC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Any, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Any, "GridState", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [ControlDef("ModalWindow", ControlType_Enum.ContextHelp, ControlVisibilityType_Enum.Any, "K2BT_ModalWindow", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Any, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Any, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Any, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Any, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Any, "ControlsList", true)]
    [MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("Session")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Any, "LineSeparatorControlsList", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Either removes the HiddenItems placeholder or swaps it for one generated table element,
        // depending on ShouldGenerateHiddenItemsAbstractForm.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // The path matches every textblock anywhere in the document whose controlName
            // attribute equals HiddenItems. Only its Expression string is used to count matches,
            // while the compiled object goes to RemoveNodes and ReplaceNodes.
            XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
            // The placeholder is required even when nothing will be generated. With zero matches
            // the method throws a WebPanelDesignerException instead of silently producing a form
            // without hidden items.
            if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
            {
                throw new global::Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(GetHiddenItemsNotFoundMessage());
            }
            // When the hidden table is not wanted, the placeholder is removed so no bare
            // HiddenItems textblock reaches the output.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveNodes(xPathExpression, xmlDocument);
                return;
            }
            // The table is assembled as markup text and parsed afterwards, so the appended
            // fragments together must form well-formed XML with a single root, or LoadXml throws.
            StringBuilder stringBuilder = new StringBuilder();
            // The outer table uses the Table_LineSeparator_ContextHelp_Container control name and
            // the LanviRaTable_Invisible class, and every piece below is nested inside it.
            stringBuilder.Append(GetAbstractTableStart(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
            // Popover controls are added only when the node has them, so a form without popovers
            // gets no popover markup here.
            if (HasPopOverControls())
            {
                stringBuilder.Append(GetAbstractPopOverControls());
            }
            // The modal window cell is emitted only when some ControlInfo is a SELDAZODynamicCombo
            // with AddItem set. The format string takes the ModalWindow control name as argument 0
            // and ModalWebComponent as argument 1.
            if (ContainsSELDAZODynamiccomboControlWithAddItem())
            {
                stringBuilder.Append(GetAbstractCellStart());
                stringBuilder.AppendFormat(GetModalWindowAbstractFormat(), GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                stringBuilder.Append(GetAbstractCellEnd());
            }
            // Closing the table here completes the single root element that LoadXml needs.
            stringBuilder.Append(GetAbstractTableEnd());
            // The fragment is parsed in its own document because a node from one XmlDocument can't
            // be inserted into another directly. ImportNode with deep set to true copies it with
            // all descendants into the target document.
            XmlDocument xmlDocument2 = new XmlDocument();
            xmlDocument2.LoadXml(stringBuilder.ToString());
            XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
            // Every matched placeholder is replaced by the imported table node.
            ReplaceNodes(xPathExpression, xmlNode, xmlDocument);
        }

        // Returns true as soon as any ControlInfo element is a dynamic combo with AddItem, and
        // false when there are no ControlInfo elements at all.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsSELDAZODynamiccomboControlWithAddItem()
        {
            return base.SelectElements<ControlInfoNode>("//ControlInfo").Any((ControlInfoNode c) => c.ControlType == ControlType.SELDAZODynamicCombo && c.AddItem);
        }

        // Appends each stored section as the last child of the root element, in list order, so
        // later sections follow earlier ones. Each string is parsed separately, so one malformed
        // section makes LoadXml throw and stops the remaining sections from being appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            foreach (string item in htmlFormSections)
            {
                // A fresh document per section keeps each string's root independent, and the
                // import step copies it into the target document.
                XmlDocument xmlDocument2 = new XmlDocument();
                xmlDocument2.LoadXml(item);
                XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(xmlNode);
            }
        }

        // Returns the finished abstract form as an XML string. The passes share the document in
        // place, so their order matters.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // New lists on every call keep entries from a previous call out of this build. Both
            // fields are reset before any pass runs, so the passes below start from empty lists.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            // The abstract XML comes from the web form part's model, and every later step edits
            // this same document.
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            // The hidden-items pass runs after the children content is filled in and before the
            // conditional confirm pass. It throws if the template has no HiddenItems textblock,
            // which aborts the whole build.
            UpdateHiddenItemsAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            // Sections are appended after all update passes and before cleanup, so the cleanup
            // passes also see the appended markup.
            UpdateHtmlFormSections(xmlDocument);
            // The three cleanup passes run last, on the fully assembled tree: disposable cells
            // first, then empty rows, then redundant tables.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);
            // OuterXml serializes the whole document, including its root element, into the
            // returned string.
            return xmlDocument.OuterXml;
        }
    }
}
