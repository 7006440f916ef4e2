/*
 * Appends initialization code, as lines of text, to a caller's StringBuilder for a web form's
 * grids, multiple-selection elements, attributes and variables. The class attributes register the
 * controls, variables and methods the form declares, each keyed by a name and paired with the name
 * it is given. For each grid, the grid method sets a default current page, adds the grid's own
 * setup, sets a reload flag for some grid types, calls action subroutines and, for multi-selection
 * grids, adds a select-all checkbox title. The other methods find descendant nodes with ".//" path
 * queries and let each node append its own code. The builder is the only shared state, so the
 * order of calls fixes the order of the generated text.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with the name used in generated code,
    // as in "ModalWindow" with "K2BT_ModalWindow". Three VariableDef entries carry an
    // {InternalName} placeholder in that name: MultipleFilterItem, SELDAZOFilterValuesSDT and
    // SELDAZOFilterValuesSDTItem. Some VariableDef entries give only the key, and the visibility
    // argument is Global for some and Regular for others.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "K2BT_ConfirmDialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Regular, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Regular, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "ActivityList", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Sub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Regular, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Sub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Sub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Sub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    public partial class WebFormNode :
        Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.Common.IForm,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
    {
        // Emits one block per grid returned by SelectGrids, in that enumeration order. Every block
        // starts with the current-page default, and the remaining steps depend on the grid's
        // flags, type and actions. No text is written when there are no grids.
        protected void CodeGridsInitialization(System.Text.StringBuilder sb)
        {
            ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
            // Each element must be a BaseGridNode, because the foreach casts it and throws
            // InvalidCastException at run time if it is not.
            foreach (Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode baseGridNode in SelectGrids())
            {
                // This If/EndIf guard sets the page only when it is still empty, so a page value
                // set earlier is not replaced. If GetVariableName returns a name N, the three
                // lines read "If &N.IsEmpty()", "&N = 1" and "EndIf".
                sb.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + ".IsEmpty()");
                sb.AppendLine("&" + baseGridNode.GetVariableName("CurrentPage") + " = 1");
                sb.AppendLine("EndIf");
                // The grid's own initialization is appended after the page default, so that
                // generated code can rely on the current page already having a value.
                if (baseGridNode.HasInitializationCode)
                {
                    baseGridNode.AppendInitializationCode(sb);
                }
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
                // Only the WithBaseTable and WithoutBaseTable grid types get the Reload variable
                // set to True. Every other GridType value skips this line.
                if (gridType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum.WithBaseTable || gridType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableName("Reload") + " = True");
                }
                // When the grid reports this flag, a "Do" line is emitted that calls the
                // subroutine named by GetMethodName("StandardActionsInitializationSubroutine").
                if (baseGridNode.HasStandardActionsInitialization)
                {
                    sb.AppendLine("Do " + baseGridNode.GetMethodName("StandardActionsInitializationSubroutine"));
                }
                // This lookup takes the grid's direct child of type ActionsNode. The else branch
                // below looks up actions separately, through GetActionsNode.
                ActionsNode actionsNodeParent = baseGridNode.GetChildByType<ActionsNode>();
                // Three conditions must all hold to emit the RefreshGridPanelActions call: an
                // ActionsNode child exists, it flattens to at least one action, and the grid is
                // not free style. A free-style grid with actions therefore falls through to the
                // else branch.
                if (actionsNodeParent != null && actionsNodeParent.FlattenActions().Count > 0 && !baseGridNode.IsFreeStyle)
                {
                    sb.AppendLine(string.Format("Do {0}", baseGridNode.GetMethodName("RefreshGridPanelActions")));
                }
                else if (baseGridNode.GetActionsNode() != null)
                {
                    // The object returned by GetActionsNode must be an ActionsNode here, or the
                    // cast throws InvalidCastException.
                    var enabledStandardActions = ((ActionsNode)baseGridNode.GetActionsNode()).GetEnabledStandardActions();
                    // A null result and an empty sequence are treated alike and emit nothing.
                    // Enumerable.Count walks the whole sequence to count it.
                    bool value2 = enabledStandardActions != null && System.Linq.Enumerable.Count(enabledStandardActions) > 0;
                    if (value2)
                    {
                        // Passes the enabled standard actions so that the grid can append the code
                        // that updates region visibility after the actions' visibility changes.
                        // This runs only when the panel-actions refresh above was not emitted.
                        baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGridNode.GetActionsNode()).GetEnabledStandardActions());
                    }
                }
                // The select-all header applies only to GridNode instances that allow multiple
                // selection and are not free style. Other BaseGridNode kinds never reach this
                // block.
                if (baseGridNode is GridNode && ((GridNode)baseGridNode).AllowsMultipleSelection && !baseGridNode.IsFreeStyle)
                {
                    // The grid's ItemSelected variable name is used twice: as the target of the
                    // title assignments and inside the checkbox's click handler.
                    string text = baseGridNode.GetVariableName("ItemSelected");
                    // TitleFormat is assigned before Title, so the format value is already in
                    // place when the markup title is set.
                    sb.AppendLine("&" + text + ".TitleFormat = 1");
                    // The emitted right-hand side joins three literals so that the checkbox
                    // handler receives the variable name as a quoted string. For a name S, the
                    // generated line is: &S.Title = !'<input name="allbox" type="checkbox"
                    // onClick="checkallgrid(event,' + !"'S'" + !');" class="" >'. The middle
                    // literal uses double quotes so that it can hold the single quotes around S.
                    sb.AppendLine(string.Concat(new string[]
                    {
                        "&",
                        text,
                        ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'",
                        text,
                        "'\" +  !');\" class=\"\" >'"
                    }));
                }
            }
        }

        // Appends each MultipleSelection descendant's own initialization code, in the order
        // SelectElements returns them. Unlike the attribute and variable methods, it writes no
        // blank line first, so its output directly follows whatever the builder already holds.
        private void AppendMultipleSelectionInitializationCode(System.Text.StringBuilder sb)
        {
            // The foreach casts each match to MultipleSelectionNode, so any other node type
            // matched by this path throws InvalidCastException. No matches means nothing is
            // appended.
            foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements(".//MultipleSelection"))
            {
                multipleSelectionNode.AppendInitializationCode(sb);
            }
        }

        // Writes a blank line and then delegates to each Attribute descendant. The blank line is
        // written even when no attribute is found.
        protected void CodeAttributesInitialization(System.Text.StringBuilder sb)
        {
            sb.AppendLine();
            // The ".//Attribute" query matches descendants at any depth, not only direct children.
            // Each match must be an AttributeNode for the foreach cast to succeed.
            foreach (AttributeNode attributeNode in base.SelectElements(".//Attribute"))
            {
                attributeNode.AppendInitializationCode(sb);
            }
        }

        // Emits variable setup in two passes, first every Variable descendant and then every
        // SDTVariable descendant. So all plain-variable code comes before any SDT-variable code,
        // whatever their order in the node tree.
        protected void CodeVariablesInitialization(System.Text.StringBuilder sb)
        {
            // The blank line separates this block from earlier output and is written even when
            // both queries find nothing.
            sb.AppendLine();
            // Each node matched by ".//Variable" must be a VariableNode, or the foreach cast
            // throws InvalidCastException.
            foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
            {
                variableNode.AppendInitializationCode(sb);
            }
            // This second query runs only after the first loop ends. An SDT variable's code can
            // therefore follow any plain variable's code that it depends on.
            foreach (SDTVariableNode sdtVariableNode in base.SelectElements(".//SDTVariable"))
            {
                sdtVariableNode.AppendInitializationCode(sb);
            }
        }
    }
}
