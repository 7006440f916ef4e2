/*
 * Describes the "WebForm" designer node through class-level attributes and supplies the commands
 * the node offers. The attributes on the partial WebFormNode class declare the variables, hidden
 * user controls and methods tied to the node. The class derives from BaseDesignerRootNode and
 * lists many generator interfaces, but the only member given here is the explicit IGetCommands
 * implementation. That member is an iterator, so callers get a lazy sequence of eight command
 * objects in a fixed order, and no command is built until the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Security;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BuilderGen.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Element;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ControlList;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.DynamicProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.ComponentModel;
using Jalnora.SELDAZO.Common.ICD;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Controls;
using Jalnora.SELDAZO.Common.WebPanel;
using Jalnora.SELDAZO.Common.WebPanel.Model;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.SELDAZO.Common.Helpers.GxSpecificCode;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.ActivityLog;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.LiveCode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.GXplorer.Common;
using System.Security.Cryptography;
using Jalnora.Architecture.Common.Entities;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Validation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinitionAttribute registers the node as "WebForm" with an icon taken from the Icons
    // resource type, InternalNameVisible false and CaptionProperties "Title". Each VariableDef
    // pairs a logical name with a visibility and a second name, and the two can differ, as with
    // "SelectedByDefault" and "GridColumnSelectedByDefault" or "ContextualHelpControlsList" and
    // "ControlsList". Three entries carry an "{InternalName}" token in that second name. Several
    // entries, such as "Session" and "Guid", pass only the logical name. All nine ControlDef
    // entries are hidden UserControls. Of the sixteen MethodDef entries, the four Subroutine ones
    // are public and use quoted 'U_' names.
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Window", VariableVisibilityType.Protected, "Window", false)]
    [VariableDef("OutFile")]
    [VariableDef("HttpRequest", VariableVisibilityType.Protected, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Protected, "TrnContextAtt", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Protected, "ServerDateVariable", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Protected, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Protected, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Protected, "ModalEventReturnValues", true)]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Protected, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Protected, "GridStateFilterValue", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Message", VariableVisibilityType.Protected, "Message", false)]
    [VariableDef("FoundColumn", VariableVisibilityType.Protected, "FoundColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Protected, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Protected, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Protected, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Protected, "GridConfiguration", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Protected, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Protected, "ColumnTitle", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("WizardData", VariableVisibilityType.Protected, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Protected, "WizardItemInCollection", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Protected, "SavedGridView", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Protected, "WizardStepCompleted", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Protected, "ControlsListItem", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.UserControl, ControlVisibilityType.Hidden, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWebComponent", ControlType.UserControl, ControlVisibilityType.Hidden, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType.UserControl, ControlVisibilityType.Hidden, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType.UserControl, ControlVisibilityType.Hidden, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType.UserControl, ControlVisibilityType.Hidden, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverSection", ControlType.UserControl, ControlVisibilityType.Hidden, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.UserControl, ControlVisibilityType.Hidden, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.UserControl, ControlVisibilityType.Hidden, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.UserControl, ControlVisibilityType.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
    [MethodDef("Refresh", MethodType.Method, MethodVisibilityType.Protected, "Refresh", false)]
    [MethodDef("ConfirmDialogOK", MethodType.Method, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", removeIfItIsNotDefined: true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Method, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", removeIfItIsNotDefined: true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Method, MethodVisibilityType.Protected, "K2BT_ModalWindow.OnClose", removeIfItIsNotDefined: true)]
    [MethodDef("ConfirmYes", MethodType.Method, MethodVisibilityType.Private, "'ConfirmYes'", removeIfItIsNotDefined: true)]
    [MethodDef("ConfirmNo", MethodType.Method, MethodVisibilityType.Private, "'ConfirmNo'", removeIfItIsNotDefined: true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Method, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", removeIfItIsNotDefined: true)]
    [MethodDef("PopOverClearComponent", MethodType.Method, MethodVisibilityType.Protected, "PopOver_UC.ClearComponent", removeIfItIsNotDefined: true)]
    [MethodDef("PopOverActivateComponent", MethodType.Method, MethodVisibilityType.Protected, "PopOver_UC.ActivateComponent", removeIfItIsNotDefined: true)]
    [MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType.Method, MethodVisibilityType.Protected, "Start", false)]
    [MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Public, "'U_WizardConfirm'", removeIfItIsNotDefined: true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Method, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalCancelled", removeIfItIsNotDefined: true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Method, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalConfirmed", removeIfItIsNotDefined: true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Commands

        #region IGetCommands Members
        /// <summary>  
        /// Retrieves the commands offered for this node
        /// </summary>
        /// <returns>The node's commands</returns>
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // Because this is an explicit interface member, it can only be called through an
            // IGetCommands reference, not through a WebFormNode reference. Because the body is an
            // iterator, each enumeration runs it again from the top and builds new command
            // instances. A caller that enumerates twice therefore gets two distinct sets of
            // objects, and a caller that stops after the first item never builds the other seven.
            // The grid commands come first, in the order transaction, data provider, SDT.
            yield return new CommandAddGridFromTransaction();
            // Second item: the data provider variant of the grid command, placed between the
            // transaction and SDT sources. The attribute group below keeps the same source order.
            yield return new CommandAddGridFromDataProvider();
            // Third item, closing the grid group. Changing the order of these yields changes the
            // order callers receive, because the sequence is produced exactly as written.
            yield return new CommandAddGridFromSDT();
            // The attribute commands repeat the grid group's source order, transaction first, so
            // the sequence holds two parallel groups of three, at positions one to three and four
            // to six.
            yield return new CommandAddAttributesFromTransaction();
            // Fifth item: the data provider variant of the attribute command, mirroring the second
            // item in the grid group.
            yield return new CommandAddAttributesFromDataProvider();
            // Sixth item, closing the attribute group with the SDT source, as the third item
            // closes the grid group.
            yield return new CommandAddAttributesFromSDT();
            // Seventh item, outside both groups. CommandAddSDT is not one of the "from SDT"
            // commands yielded at the third and sixth positions, which are distinct types. Any
            // command added to the node's list has to be yielded in this body, and its place here
            // sets its position for every caller.
            yield return new CommandAddSDT();
            // Eighth and last item. After it the iterator ends, so the sequence always holds
            // exactly these eight commands and is never empty.
            yield return new CommandAddMultipleSelection();
        }
        #endregion
        #endregion
    }
}
