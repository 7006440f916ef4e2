/*
 * Generates parts of the web panel for the designer's web form root node: the bodies of the
 * handlers bound to the GlobalEvents.K2BT_ModalCancelled and GlobalEvents.K2BT_ModalConfirmed
 * global events, and the abstract XML of the form's responsive layout. Both event generators walk
 * every extended ControlInfo node and collect the controls that are variables or SDT variables.
 * They then append cases for each one inside a single Do Case block, or return null when
 * ContainsSELDAZOControlWithAddItem is false. GetAbstractXML fetches the layout document from the
 * global object factory by the node's Name and validates it. It then stores the largest numeric
 * Form id in the shared m_maxFormId field before returning the document.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.SELDAZO.Common.General;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Schema;
using Jalnora.SELDAZO.Common.Schema.Database.Model;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Events;
using Jalnora.SELDAZO.ObjectDesigner.PageTemplates;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Support;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UI.Controls;
using Jalnora.SELDAZO.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These class attributes declare to the designer the events, user-code methods, variables and
    // layout controls of the generated panel, each with its visibility and generated name; the
    // BaseDesignerNodeMethodImplementer attributes below refer back to these MethodDef names.
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType.UserCode, MethodVisibilityType.Extensible, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType.UserCode, MethodVisibilityType.Extensible, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType.UserCode, MethodVisibilityType.Extensible, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType.UserCode, MethodVisibilityType.Extensible, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Visible, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType.Event, MethodVisibilityType.Private, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Visible, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType.Layout, ControlVisibilityType.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.Layout, ControlVisibilityType.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.Layout, ControlVisibilityType.Visible, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Layout, ControlVisibilityType.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Layout, ControlVisibilityType.Visible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Layout, ControlVisibilityType.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Layout, ControlVisibilityType.Visible, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType.Layout, ControlVisibilityType.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType.Layout, ControlVisibilityType.Visible, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Visible, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType.Visible, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Visible, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Visible, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Visible, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Visible, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Visible, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Visible, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Visible, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Visible, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Visible, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Visible, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Visible, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Visible, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Visible, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Visible, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType.Visible, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Visible, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Visible, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Visible, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Visible, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Visible, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Visible, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Visible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Visible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Visible, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Visible, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Visible, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Visible, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Visible, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Visible, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Visible, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Visible, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Visible, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Supplies the code for the MethodDef named ModalCancelledGlobalEvent, which the class
        // attributes bind to GlobalEvents.K2BT_ModalCancelled.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ModalCancelledGlobalEvent")]
        public string GenerateTransactionCancelledGlobalEvent()
        {
            // When no qualifying control exists the method returns null rather than an empty Do
            // Case block.
            if (ContainsSELDAZOControlWithAddItem())
            {
                var writer = new StringBuilder();
                // The block is opened and closed once here, and each helper call adds its lines in
                // between; with no matching variables the result holds only the Do Case and
                // EndCase lines.
                WriteLineWithCheck(writer, "Do Case");
                // Keeps only extended controls whose GetControl result is a VariableNode, then
                // casts that result; the "//ControlInfo" selection is run again for each of the
                // two loops.
                foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsExtendedControl() && c.GetControl() is VariableNode).Select(c => c.GetControl() as VariableNode))
                {
                    AddGlobalEventTransactionCancelledCases(variable, writer);
                }
                // SDT variables are handled after plain variables, so their cases come later in
                // the generated text.
                foreach (SDTVariableNode sdtVariable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsExtendedControl() && c.GetControl() is SDTVariableNode).Select(c => c.GetControl() as SDTVariableNode))
                {
                    AddGlobalEventTransactionCancelledCases(sdtVariable, writer);
                }
                WriteLineWithCheck(writer, "EndCase");
                return writer.ToString();
            }
            return null;
        }

        // Mirrors the cancelled-event generator for the MethodDef named
        // TransactionConfirmedGlobalEvent, bound to GlobalEvents.K2BT_ModalConfirmed; the same
        // control filter and case order are used, so changes to one usually belong in both.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("TransactionConfirmedGlobalEvent")]
        public string GenerateTransactionConfirmedGlobalEvent()
        {
            // As in the cancelled handler, null is returned when ContainsSELDAZOControlWithAddItem
            // is false, so no event body is produced.
            if (ContainsSELDAZOControlWithAddItem())
            {
                var writer = new StringBuilder();
                WriteLineWithCheck(writer, "Do Case");
                // Each matching variable gets its confirmed-event cases from
                // AddGlobalEventTransactionConfirmedCases, written into the shared writer between
                // the Do Case and EndCase lines.
                foreach (VariableNode variable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsExtendedControl() && c.GetControl() is VariableNode).Select(c => c.GetControl() as VariableNode))
                {
                    AddGlobalEventTransactionConfirmedCases(variable, writer);
                }
                foreach (SDTVariableNode sdtVariable in SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsExtendedControl() && c.GetControl() is SDTVariableNode).Select(c => c.GetControl() as SDTVariableNode))
                {
                    AddGlobalEventTransactionConfirmedCases(sdtVariable, writer);
                }
                WriteLineWithCheck(writer, "EndCase");
                return writer.ToString();
            }
            return null;
        }

        // Returns the responsive layout document after three validity checks, and as a side effect
        // sets m_maxFormId to the highest id attribute found on any Form element in it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDocument GetAbstractXML(KBModel model)
        {
            XmlDocument formXml;
            XPathExpression globalTable;
            IEnumerator formIterator;
            int formId;
            // The node's own ResponsiveLayoutObject must be set before the factory is consulted; a
            // null here raises the same "no form" error as the later checks.
            if (ResponsiveLayoutObject == null)
            {
                throw new WebPanelDesignerException(GXResourceManager.GetString("GXDsgn_AR_NoFormDetected"));
            }
            // The layout is looked up by instruction type and by the node's Name property, so a
            // renamed node without a matching factory entry fails below.
            object responsiveLayoutObject = GlobalObjectsFactory.GetObject(InstructionType.ResponsiveLayoutObject, GetProperty("Name"));
            // default(object) is null, so this rejects a missing factory entry.
            if (responsiveLayoutObject == default(object))
            {
                throw new WebPanelDesignerException(GXResourceManager.GetString("GXDsgn_AR_NoFormDetected"));
            }
            // An entry that exists but is not an XmlDocument is reported with the internal-error
            // resource from CommonResources instead of the "no form" message.
            if (!(responsiveLayoutObject is XmlDocument))
            {
                throw new WebPanelDesignerException(CommonResources.GetString("GXDsgn_AR_InternalError"));
            }
            formXml = responsiveLayoutObject as XmlDocument;
            // A document without a table whose controlName is GlobalGridTable is treated as having
            // no form.
            globalTable = XPath.New("//table[@controlName=\"GlobalGridTable\"]");
            if (formXml.SelectSingleNode(XPath.Value(globalTable)) == null)
            {
                throw new WebPanelDesignerException(GXResourceManager.GetString("GXDsgn_AR_NoFormDetected"));
            }
            // Reset before scanning so a value from an earlier call cannot survive; if no Form has
            // an id, or every id is zero or negative, the field stays 0.
            m_maxFormId = 0;
            // The explicit enumerator with the try/finally below behaves like a foreach loop over
            // the selected Form nodes.
            formIterator = formXml.SelectNodes("//Form").GetEnumerator();
            try
            {
                while (formIterator.MoveNext())
                {
                    var form = formIterator.Current as XmlNode;
                    // Cleared on every pass and overwritten once an id is parsed.
                    formId = 0;
                    var formIdAttribute = form.Attributes["id"];
                    // Form elements without an id attribute are skipped and do not affect the
                    // maximum.
                    if (formIdAttribute == null)
                    {
                        continue;
                    }
                    // Int32.Parse throws FormatException for a non-numeric id and
                    // OverflowException for one outside the int range; the finally still runs, and
                    // m_maxFormId keeps the maximum of the forms already read.
                    formId = Int32.Parse(formIdAttribute.Value);
                    // Running maximum: for ids "3", "7" and "5" the field goes 0, 3, 7 and stays
                    // 7.
                    if (m_maxFormId < formId)
                    {
                        m_maxFormId = formId;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed only if it implements IDisposable, which matches what
                // foreach does.
                var disposable = formIterator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The document returned is the same instance the factory returned, cast rather than
            // copied, so changes the caller makes are made to that object.
            return formXml;
        }
    }
}
