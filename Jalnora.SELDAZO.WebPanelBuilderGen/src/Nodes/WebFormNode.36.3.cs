/*
 * Declares the designer node for a web form and what the designer needs to know about it. The
 * class attribute registers the node under the name WebForm, with its caption taken from the Title
 * property, and lists by key the controls, variables and methods the node carries. The explicit
 * GetCommands iterator supplies the commands offered on the node. It yields them lazily and in a
 * fixed order, so nothing is created until a caller enumerates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Policies;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Common.Attributes;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Language;
using Artech.Compatibility;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Policies;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.PatternNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with a generated name, plus a
    // visibility or type setting and a trailing flag. Several MethodDef names are built from
    // control names declared here: PopOver_UC.ClearComponent and PopOver_UC.ActivateComponent use
    // the PopOverUserControlName control's name, K2BT_ConfirmDialog.OnOKClicked and
    // OnCancelClicked use the ConditionalConfirmDialog control's name, and
    // K2BT_ModalWindow.OnClose uses the ModalWindow control's name. Renaming one of those controls
    // without editing the matching method strings would leave them pointing at a name no control
    // has. Three variable names embed {InternalName} in braces, so they are templates rather than
    // fixed strings. ActivityLogProperties, ActivityLogProperty, Session, OutFile and Guid use the
    // one-argument VariableDef form.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title" }), ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "K2BT_ModalWindowComponent", true), ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "K2BT_ConfirmDialog", true), ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_UC", true), ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_WC", true), ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_Section", true), ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "K2BT_ModalWindow", true), ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true), ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true), ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true), VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true), VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true), VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false), VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true), VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true), VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true), VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true), VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true), VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true), VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true), VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false), VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true), VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true), VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true), VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true), VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false), VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true), VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true), VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true), VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false), VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true), VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true), VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true), VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true), VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true), VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true), VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true), VariableDef("ActivityLogProperties"), VariableDef("ActivityLogProperty"), VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true), VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true), VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true), VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true), VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true), VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true), VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false), VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true), VariableDef("Session"), VariableDef("OutFile"), VariableDef("Guid"), VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true), VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true), VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true), VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true), VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true), VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true), MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalCancelled", true), MethodDef("RefreshPage", MethodType_Enum.Utility, MethodVisibilityType_Enum.Utility, "'U_RefreshPage'", false), MethodDef("StartPage", MethodType_Enum.Utility, MethodVisibilityType_Enum.Utility, "'U_StartPage'", false), MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true), MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalConfirmed", true), MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true), MethodDef("ConfirmDialogCancel", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "K2BT_ConfirmDialog.OnCancelClicked", true), MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "'ConfirmNo'", true), MethodDef("ModalWindowCloseEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "K2BT_ModalWindow.OnClose", true), MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "Refresh", false), MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "GlobalEvents.K2B_WizardConfirm", true), MethodDef("ConfirmDialogOK", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "K2BT_ConfirmDialog.OnOKClicked", true), MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "Start", false), MethodDef("UserWizardConfirm", MethodType_Enum.Utility, MethodVisibilityType_Enum.Utility, "'U_WizardConfirm'", true), MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "'ConfirmYes'", true), MethodDef("OpenPage", MethodType_Enum.Utility, MethodVisibilityType_Enum.Utility, "'U_OpenPage'", false)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Implemented explicitly, so it is reachable only through an IGetCommands reference and
        // not as a public method on WebFormNode. As an iterator it runs from the top on every
        // enumeration. Each pass builds fresh command objects, so instances are not shared between
        // callers or between two loops over the same result.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // The grid commands come first, one for each data source in the order transaction,
            // data provider, SDT. Callers that show the commands in sequence list them in this
            // order, so moving a line changes what users see.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The attribute commands repeat the same three sources in the same order as the grid
            // commands above, which keeps the two groups aligned position by position.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // Adding an SDT stands alone, without a grid or attribute variant, and sits after the
            // six source-based commands.
            yield return new CommandAddSDT();
            // Multiple selection is the last command yielded, so a consumer that takes the
            // sequence as-is receives it eighth.
            yield return new CommandAddMultipleSelection();
            // Ends the sequence after eight commands. A new command must be yielded before this
            // statement to be returned, since nothing after it in the method ever runs.
            yield break;
        }
    }
}
