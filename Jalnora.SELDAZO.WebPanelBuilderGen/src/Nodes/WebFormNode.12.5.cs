/*
 * Declares WebFormNode, a designer root node registered through NodeDefinition under the name
 * "WebForm". Attached to it is a long set of VariableDef, ControlDef and
 * CodeParseHelper.MethodDefAttribute declarations. Most of them pair a key with a visibility and a
 * second name string, and some of those names carry an "{InternalName}" token. The class also
 * declares a long list of generator and designer interfaces. Its only member body is the explicit
 * IGetCommands.GetCommands. That method lazily yields a fixed sequence of eight new command
 * objects for adding grids, attributes, an SDT and a multiple selection.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.CE;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Source type for the Web panel which + vars
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]	
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
	[VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}")]	
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("OutFile")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[VariableDef("Session")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]	
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]		
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]		
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]

    // Contextual help
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]

    // Conditional Confirmation Dialog
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]

    [CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
    [CodeParseHelper.MethodDefAttribute("UserWizardConfirm", MethodType_Enum.SubDefinition, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    [CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalConfirmed")]
    [CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalCancelled")]
    [CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "K2BT_ModalWindow.OnClose")]

    // Contextual help
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

    // PopOver
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
    [CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent")]
    [CodeParseHelper.MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent")]

    // Line separator
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]

    // In Collection
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]    

	//Dynamic grid
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]

    // Transactions
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]

    // Modal window
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]

    [ControlDef("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]


    //Activity log
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]

    [CodeParseHelper.MethodDefAttribute("OpenPage", MethodType_Enum.SubDefinition, MethodVisibilityType_Enum.Private, "'U_OpenPage'",false)]
    [CodeParseHelper.MethodDefAttribute("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
    [CodeParseHelper.MethodDefAttribute("ConfirmYes", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
    [CodeParseHelper.MethodDefAttribute("RefreshPage", MethodType_Enum.SubDefinition, MethodVisibilityType_Enum.Private, "'U_RefreshPage'",false)]
    [CodeParseHelper.MethodDefAttribute("Refresh", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "Refresh",false)]
    [CodeParseHelper.MethodDefAttribute("StartPage", MethodType_Enum.SubDefinition, MethodVisibilityType_Enum.Private, "'U_StartPage'",false)]
    [CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
    [CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
    [CodeParseHelper.MethodDefAttribute("Start", MethodType_Enum.Code, MethodVisibilityType_Enum.External, "Start",false)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    public partial class WebFormNode: BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, 
                        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, 
                        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                        IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{        
		#region Members

		#region IGetCommands Members

        // Explicit interface implementation, so these commands are reachable only through an
        // IGetCommands reference, not through a plain WebFormNode variable. The method is an
        // iterator, so no command is constructed until the caller starts enumerating. Each new
        // enumeration runs the body again and creates fresh instances, so two passes never share
        // command objects. The sequence always holds eight items in the order written. If one
        // constructor throws, the exception surfaces from MoveNext at that point, and the commands
        // already yielded stay with the caller.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // Grid commands come first, in the source order transaction, data provider, SDT. With
            // zero-based positions this one is at index 0 and CommandAddMultipleSelection ends up
            // at index 7. Any caller that takes the items in sequence sees this one before the
            // rest, so moving it changes what comes first.
            yield return new CommandAddGridFromTransaction();
            // Second grid source, at index 1. Its constructor takes no arguments, like every
            // command here, so it gets no reference to this node when it is created.
            yield return new CommandAddGridFromDataProvider();
            // Last of the three grid commands, at index 2. The same three sources then repeat for
            // attributes, so the two groups of three stay parallel.
            yield return new CommandAddGridFromSDT();
            // Attribute commands follow the grid group and use the same source order, transaction
            // first, starting at index 3. Keeping the two orders matched keeps both groups aligned
            // for anyone reading the sequence.
            yield return new CommandAddAttributesFromTransaction();
            // Data provider source for attributes, at index 4, mirroring the grid command at index
            // 1.
            yield return new CommandAddAttributesFromDataProvider();
            // SDT source for attributes, at index 5. It ends the second group of three and mirrors
            // the grid command at index 2.
            yield return new CommandAddAttributesFromSDT();
            // Standalone command for adding an SDT, outside the grid and attribute groups, at
            // index 6. The caller reaches it only after all six source-based commands have been
            // yielded.
            yield return new CommandAddSDT();
            // Eighth and last item, at index 7. Once it is yielded the iterator body finishes, so
            // enumeration stops here and counting the sequence always gives eight.
            yield return new CommandAddMultipleSelection();
        }

		#endregion

		#endregion
	}
}
