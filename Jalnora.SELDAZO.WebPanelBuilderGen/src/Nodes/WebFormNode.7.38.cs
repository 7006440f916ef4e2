/*
 * Attaches a fixed catalogue of controls, methods and variables to the WebForm designer root node,
 * declared entirely through attributes on the class. Each ControlDef, MethodDef and VariableDef
 * pairs a key used on the designer side with the name written into the generated panel. Each also
 * carries a visibility value naming the generation loop the item belongs to: full generation and
 * delta, design delta only, or no loop. NodeDefinition registers the node as "WebForm", with its
 * icon taken from the LanviRa icons resource and its caption from the Title property. Generation,
 * rules, commands, preview and pop-over roles come through BaseDesignerRootNode and the interfaces
 * listed on the class.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Entries for the pop-over user control, the confirmation dialog, the wizard, grid state,
    // contextual help and the activity log are interleaved, with only a few inline labels. Some
    // method targets are single-quoted literals such as 'U_StartPage' and 'ConfirmYes', while
    // others are bare, such as PopOver_UC.ClearComponent and Refresh. Keys and generated names
    // need not match: StepCompleted maps to WizardStepCompleted and ContextualHelpControlsList
    // maps to ControlsList. Several filter variables embed {InternalName} in their generated name.
    // ActivityLogProperties and ActivityLogProperty supply only a key.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "ContextHelpUserControl", true)]

    //PopOver User Control
    [MethodDef("PopOverClearComponent", MethodType_Enum.Call, MethodVisibilityType_Enum.NoLoop, "PopOver_UC.ClearComponent", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Call, MethodVisibilityType_Enum.Loop_FullGenerationAndDelta, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventProperty, MethodVisibilityType_Enum.Loop_DesignDeltaGeneration, "'U_WizardConfirm'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "TrnContextAtt", false)]

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "Message", false)]


    
    //PopOver User Control
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Call, MethodVisibilityType_Enum.NoLoop, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "Table_LineSeparator_ContextHelp_Container", true)]

    //PopOver Activation Control
    [ControlDef("PopOverSection", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "PopOver_WC", true)]


    [ControlDef("ButtonConfirmYes", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "I_ButtonConfirmNo", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Call, MethodVisibilityType_Enum.Loop_FullGenerationAndDelta, "'ConfirmYes'", true)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Loop_FullGenerationAndDelta, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("StartPage", MethodType_Enum.EventProperty, MethodVisibilityType_Enum.Loop_DesignDeltaGeneration, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EventProperty, MethodVisibilityType_Enum.Loop_DesignDeltaGeneration, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Call, MethodVisibilityType_Enum.Loop_FullGenerationAndDelta, "'ConfirmNo'", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "GridState", true)]

    [MethodDef("Refresh", MethodType_Enum.Call, MethodVisibilityType_Enum.NoLoop, "Refresh", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "WizardData", true)]
    [MethodDef("OpenPage", MethodType_Enum.EventProperty, MethodVisibilityType_Enum.Loop_DesignDeltaGeneration, "'U_OpenPage'", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ControlsListItem", true)]
    [MethodDef("Start", MethodType_Enum.Call, MethodVisibilityType_Enum.NoLoop, "Start", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ConfirmationRequired", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "ActivityListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Loop_FullGenerationAndDelta, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "MultipleFilterItem_{InternalName}", true)]


    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "FoundColumn", true)]

    //PopOverControls SDT
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Loop_DesignDeltaGeneration, "PopOverSelectedUrl", true)]



    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
                                                     IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                                                     ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                                     IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
