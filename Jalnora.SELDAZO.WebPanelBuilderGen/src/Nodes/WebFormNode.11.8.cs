/*
 * Describes the designer's web form root node almost entirely through metadata. A node-definition
 * attribute supplies its name, icon resource and caption property, and stacked attributes list the
 * methods, controls and variables the node contributes, each with a kind, a visibility and a
 * generated name. Method entries name plain events, quoted user events, or events raised by a
 * declared control or by GlobalEvents, so the method and control lists depend on each other. The
 * one member here lazily yields the eight add-commands the node offers, in a fixed order. The
 * class also implements a broad set of generator and designer interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.CombinedGridProperty;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPDataCoupling;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Genexus.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.TableLayoutDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormHTMLGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormRules.Layout;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The internal name is hidden and the caption comes from the Title property. Several method
    // entries point at controls declared further down. ConfirmDialogOK and ConfirmDialogCancel use
    // K2BT_ConfirmDialog, ModalWindowCloseEvent uses K2BT_ModalWindow, and the two PopOver methods
    // use PopOver_UC. Renaming a ControlDef's generated name therefore means updating those
    // MethodDef strings. Some variable keys differ from their generated names, for example
    // StepCompleted becomes WizardStepCompleted and ContextualHelpControlsList becomes
    // ControlsList. Code that looks variables up by key and code that reads generated output use
    // different strings.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), 
        InternalNameVisible = false, CaptionProperties = "Title")]
    #region MethodDefinitionAttributes
    [MethodDef("Start", MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Both, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Both, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Both, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Both, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "K2BT_ModalWindow.OnClose")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Both, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("PopOverActivateComponent",MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent",MethodType_Enum.Both, MethodVisibilityType_Enum.Any, "PopOver_UC.ClearComponent")]


    #endregion MethodDefinitionAttributes
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Server, ControlVisibilityType_Enum.Any,"K2BT_ConfirmDialog")]
    [ControlDef("ModalWindow", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "K2BT_ModalWindow")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "PopOver_Section")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "K2BT_ModalWindowComponent")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "PopOver_WC")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Server, ControlVisibilityType_Enum.Any, "LineSeparatorUserControl")]


    #region VariableDefinitionAttributes
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage")]
    [VariableDef("Window", VariableVisibilityType_Enum.External, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.External, "Message",false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Server, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Server, "ConfirmationSubId")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Server, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Server, "ActivityListItem")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Server, "InCollection")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Server, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Server, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest",false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Server, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin")]
    [VariableDef("PopOverSelectedUrl",VariableVisibilityType_Enum.External, "PopOverSelectedUrl",true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem", true)]
    #endregion VariableDefinitionAttributes
    public class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IPopOverGenerator,
        IForm,
        IDynamicVariablesGenerator
    {
        // This is an iterator, so no command is created until a caller enumerates the result.
        // Because the body runs again from the top on each enumeration, every pass creates new
        // command objects rather than returning earlier ones. A caller that needs the same
        // instances twice has to copy the sequence, for example with ToList. Callers receive the
        // commands in the order of the yields below: grids, then attributes, then the SDT and
        // multiple-selection commands.
        private IEnumerable<IBaseDesignerNodeCommand> getWebPanelCommands()
        {
            // Grid commands come first, one per data source, in the order transaction, data
            // provider, SDT.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The attribute commands follow the same source order as the grid group above. Index
            // positions three to five of the sequence are therefore the attribute variants of
            // positions zero to two.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            // These last two commands are not tied to a data source. CommandAddSDT is yielded
            // before CommandAddMultipleSelection, and the sequence ends after the latter with
            // eight commands in total.
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

    }
}
