/*
 * Declares the designer root node for a web form, and adds one method that stores raw HTML form
 * sections under new numeric ids. The attributes on the class register the node type and list the
 * variables, controls, events and subroutines the node contributes. The class joins many generator
 * interfaces, so one instance serves several generation passes. The method reads and updates two
 * members, the m_maxFormId counter and the htmlFormSections list. Both keep their contents from
 * one call to the next on the same node instance.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Namespaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generation;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Processor;
using Jalnora.SELDAZO.Common.Helpers.Transactions;
using Jalnora.SELDAZO.Common.Helpers.Xml;
using Jalnora.SELDAZO.Common.MultipleSelector;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Property;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.LanviRa_Framework.Helpers.Progress;
using Jalnora.Udm.Framework;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The region below is declarative data, read wherever these attribute types are read. Each
    // VariableDef pairs a key with a visibility and the name to use. Some names carry an
    // {InternalName} token, so those entries are templates rather than literal names. A few
    // entries give only the key, and some add a trailing false. Each ControlDef maps a key to a
    // custom control name. Each MethodDef pairs a key with a kind (Event or Subroutine), a
    // visibility and a name. The names take several forms: a bare event such as Refresh, a
    // single-quoted subroutine or user event such as 'U_StartPage', or a Control.Event or
    // GlobalEvents.Name pair. The strings keep the exact quoting written here, so altering a quote
    // changes the name that is emitted.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    #region Variable/Methods/Controls Definition
    [VariableDef("Guid")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Private, "PopOver_Section")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]
    #endregion
    public partial class WebFormNode : BaseDesignerRootNode,
                                        IVariablesDefinitionGenerator,
                                    IVariablesGenerator,
                                    IMethodsGenerator,
                                    IWebFormGenerator,
                                    INodeGetDefaultValue,
                                    IRulesGenerator,
                                    IGetCommands,
                                    IAbstractWebFormGenerator,
                                    ISelectWebFormGenerator,
                                    INodeIsVisibleProperty,
                                    ILanviRaPreview,
                                    LayoutNodes.IHTMLFormProcessor,
                                    IDynamicVariablesGenerator,
                                    Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
                                    Jalnora.SELDAZO.Common.IForm
    {


        // Wraps the caller's inner XML in a Form element tagged with a new id and type="html". It
        // appends the resulting string to htmlFormSections and returns the id, so the caller can
        // refer to that section later. NoInlining keeps the method out of JIT inlining, so it
        // stays a separate frame in stack traces and reflection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddHTMLFormSection(string innerXml)
        {
            // The counter is incremented before it is read, so each call yields a value one above
            // the last. For example, if m_maxFormId holds 3, then item becomes 4 and m_maxFormId
            // is left at 4. Two calls on one node therefore never return the same id, unless the
            // counter is changed from some other path.
            int item = ++m_maxFormId;
            StringBuilder Builder = new StringBuilder();
            // With item 4 this writes <Form id="4" type="html">. The element name comes from the
            // literal "Form" argument, and the id is the integer's default string form.
            Builder.AppendFormat("<{0} id=\"{1}\" type=\"html\">", "Form", item);
            // The inner XML is appended exactly as given, with no escaping or validation. The
            // caller must supply well-formed content, or the stored section will not parse as XML.
            Builder.Append(innerXml);
            // The closing tag uses the same literal element name as the opening tag. Change both
            // together if the name ever changes.
            Builder.AppendFormat("</{0}>", "Form");
            // Sections are stored as strings in call order. The list only grows here, so nothing
            // in this method removes or replaces an earlier section.
            htmlFormSections.Add(Builder.ToString());
            return item;
        }
    }
}
