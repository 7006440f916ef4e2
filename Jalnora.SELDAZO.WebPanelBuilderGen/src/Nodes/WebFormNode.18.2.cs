/*
 * Part of the web form designer node. It declares, through class attributes, the controls,
 * variables and events the node can contribute. It also builds and tidies the web form XML.
 * AddHTMLFormSection wraps caller XML in a numbered html Form element and keeps it in the
 * htmlFormSections list. The id comes from the m_maxFormId counter, which is shared with the rest
 * of the class. Two cleanup passes take an XmlDocument and prune it in place: one hands cells and
 * section items to RemoveXmlNodesIfEmpty, the other drops rows that carry no content elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Web;
using Jalnora.SELDAZO.ObjectDesigner.Web.Nodes;
using Jalnora.SELDAZO.Transactions;
using Jalnora.SELDAZO.Transactions.LayoutNodes;
using Jalnora.SELDAZO.Panels;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Wizards;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Visualization;
using Jalnora.Genexus.Common.Parts.Web;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts.Variables;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
        // Each ControlDef attribute pairs a designer key with a control name, a selection type and
        // a visibility. Each VariableDef pairs a key with a variable name. Each MethodDef names an
        // event, such as 'U_StartPage' or K2BT_ConfirmDialog.OnOKClicked, with its ordering type.
        // A few variable names carry an {InternalName} placeholder, unlike the fixed names
        // elsewhere. Some VariableDef attributes give only a key, and the NodeDefinition attribute
        // registers the node itself under "WebForm".
        [ControlDefAttribute("ModalWebComponent",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "K2BT_ModalWindowComponent")]
        [ControlDefAttribute("ModalWindow",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "K2BT_ModalWindow")]
        [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "Table_LineSeparator_ContextHelp_Container")]
        [ControlDefAttribute("ContextHelpUserControl",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "ContextHelpUserControl")]
        [ControlDefAttribute("LineSeparatorUserControl",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "LineSeparatorUserControl")]
        [ControlDefAttribute("PopOverWebComponent",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "PopOver_WC")]
        [ControlDefAttribute("PopOverUserControlName",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "PopOver_UC")]
        [ControlDefAttribute("PopOverSection",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "PopOver_Section")]
        [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault")]
        [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn")]
        [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}")]
        [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle")]
        [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}")]
        [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}")]
        [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.NotVisible, "ModalWindowOrigin")]
        [MethodDefAttribute("Start", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "Start", false)]
        [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.NotVisible, "ModalEventProgramName")]
        [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.NotVisible, "ModalEventReturnValues")]
        [MethodDefAttribute("StartPage", MethodType_Enum.SelectAutoIncluded, MethodVisibilityType_Enum.NotVisible, "'U_StartPage'", false)]
        [MethodDefAttribute("OpenPage", MethodType_Enum.SelectAutoIncluded, MethodVisibilityType_Enum.NotVisible, "'U_OpenPage'", false)]
        [MethodDefAttribute("Refresh", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "Refresh", false)]
        [NodeDefinition("WebForm",false, "WebPanel", InternalNameVisible=false, CaptionProperties="Title")]
        [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "GlobalEvents.K2BT_ModalConfirmed", true)]
        [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "PopOver_UC.ClearComponent", true)]
        [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "PopOver_UC.ActivateComponent", true)]
        [ControlDefAttribute("ConditionalConfirmDialog",ControlType_Enum.SelectOne, ControlVisibilityType_Enum.Removable, "K2BT_ConfirmDialog")]
        [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "K2BT_ModalWindow.OnClose", true)]
        [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Removable, "GlobalEvents.K2BT_ModalCancelled", true)]
        [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.SelectAutoIncluded, MethodVisibilityType_Enum.NotVisible, "'U_WizardConfirm'", true)]
        [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Editable, "K2BT_ConfirmDialog.OnCancelClicked", true)]
        [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Editable, "K2BT_ConfirmDialog.OnOKClicked", true)]
        [MethodDefAttribute("RefreshPage", MethodType_Enum.SelectAutoIncluded, MethodVisibilityType_Enum.NotVisible, "'U_RefreshPage'", false)]
        [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Editable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
        [MethodDefAttribute("ConfirmYes", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Editable, "'ConfirmYes'", true)]
        [MethodDefAttribute("ConfirmNo", MethodType_Enum.SelectOrdered, MethodVisibilityType_Enum.Editable, "'ConfirmNo'", true)]
        [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.NotVisible,"TrnContextAtt", false)]
        [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.NotVisible,"TrnContext",  false)]
        [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey" )]
        [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue" )]
        [VariableDefAttribute("GridState", VariableVisibilityType_Enum.AlwaysVisible, "GridState")]
        [VariableDefAttribute("OutFile")]
        [VariableDefAttribute("Session")]
        [VariableDefAttribute("Guid")]
        [VariableDefAttribute("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
        [VariableDefAttribute("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
        [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable" )]
        [VariableDefAttribute("SavedGridView",  VariableVisibilityType_Enum.NotVisible, "SavedGridView")]
        [VariableDefAttribute("WizardItemIndex",  VariableVisibilityType_Enum.NotVisible, "WizardItemIndex")]
        [VariableDefAttribute("ContextualHelpControlsList",  VariableVisibilityType_Enum.AlwaysVisible, "ControlsList")]
        [VariableDefAttribute("ActivityLogProperty"  )]
        [VariableDefAttribute("ActivityLogProperties"  )]
        [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData")]
        [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable" )]
        [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted" )]
        [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection")]
        [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT")]
        [VariableDefAttribute("HttpRequest")]
        [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired")]
        [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.AlwaysVisible, "ActivityListItem")]
        [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName")]
        [VariableDefAttribute("ContextualHelpControlsListItem",  VariableVisibilityType_Enum.NotVisible, "ControlsListItem")]
        [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn")]
        [VariableDefAttribute("MultiRowCurrentIndex",  VariableVisibilityType_Enum.AlwaysVisible, "MultiRowCurrentIndex")]
        [VariableDefAttribute("LineSeparatorControlsListItem",  VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem")]
        [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysVisible, "LineSeparatorControlsList")]
        [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.AlwaysVisible, "ActivityList")]
        [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage")]
        [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem" )]
        [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.AlwaysVisible, "InCollection" )]
        [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl" )]
        [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn")]
        [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysVisible, "ConfirmationSubId")]
        [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls")]
        [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns")]
        [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.NotVisible, "GridConfiguration")]

    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
                        IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                    INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Returns the id given to the new section so the caller can refer to that form later. The
        /// section is only queued in htmlFormSections; this method does not insert it into any
        /// XmlDocument.
        /// </summary>
        public int AddHTMLFormSection(string innerXml)
        {
            // Pre-increment means the new id is one past the last id handed out, and the field is
            // left holding it. For example, if m_maxFormId is 3, the section gets id 4 and the
            // field becomes 4. Two calls therefore never share an id through this path.
            var result = ++m_maxFormId;
            var htmlFormSection = new StringBuilder();

            // innerXml is appended as-is with no escaping, so it must already be well-formed XML
            // for the stored Form element to be valid.
            htmlFormSection.Append(string.Format("<Form id=\"{0}\" type=\"html\">", result));
            htmlFormSection.Append(innerXml);
            htmlFormSection.Append("</Form>");
            htmlFormSections.Add(htmlFormSection.ToString());
            return result;
        }
        /// <summary>
        /// Passes every cell, and then every item directly under a section, to
        /// RemoveXmlNodesIfEmpty. The two XPath expressions are compiled again on each call.
        /// </summary>
        void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
            RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
        }

        /// <summary>
        /// Prunes rows whose subtree holds nothing but layout scaffolding, meaning nested rows,
        /// cells, tables, sections and items. A row is kept if any table inside it is in the set
        /// returned by GetNonDeletableTables.
        /// </summary>
        void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
        {
            // Rows are collected during the scan and removed only after it, so the document is not
            // modified while the SelectNodes result is being enumerated.
            var deletableRows = new List<XmlNode>();
            var nonDeletableTables = GetNonDeletableTables();

            foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
                    continue;

                // Gathers every table anywhere below the row, including tables inside nested rows,
                // so a protected table deep in the subtree still protects the outer row.
                var currentTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

                // The double negation reads as "some table here is non-deletable". Example: with
                // tables A and B, where only B is in the set, All(...) is false, the condition is
                // true, and the row is kept. A row with no tables skips this test entirely.
                if (currentTables.Count() != 0 && !currentTables.All(table => !nonDeletableTables.Contains(table)))
                    continue;

                // Guards the later RemoveChild call, which needs a parent to act on.
                if (row.ParentNode != null)
                    deletableRows.Add(row);
            }
            // Candidates are removed in document order, so an outer row comes before a nested row
            // that also qualified. Removing the outer row detaches its whole subtree. The inner
            // row still has its parent inside that detached subtree, so its own removal runs
            // without error and has no further effect on the document.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }
    }
}
