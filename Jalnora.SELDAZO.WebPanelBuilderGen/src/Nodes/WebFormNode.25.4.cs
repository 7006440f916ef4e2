/*
 * Declares the WebForm designer root node and the generated panel members it contributes, then
 * provides a set of internal static one-line helpers. The attributes register controls, variables
 * and methods by logical name. Each one maps that name to the `idPart` or `partName` under which
 * it appears. Each helper reaches exactly one member of another object or type: activity logging,
 * grid nodes, design-system options, pop-over and modal helpers, parsers and layout content. No
 * state is kept between calls. Text-producing helpers write into a caller-supplied
 * `StringBuilder`, so the order in which a caller invokes them fixes the order of the generated
 * text. Most value-returning helpers widen their result to `object`, so callers must cast it back.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Several logical names differ from their `idPart`, for example `StepCompleted` is
    // `WizardStepCompleted` and `PopOverControlsSDT` is `PopOverControls`, so search by `idPart`
    // when tracing generated code. Three variable `idPart`s carry the `{InternalName}`
    // placeholder. `Guid`, `Session`, `OutFile` and both `ActivityLog` entries give only a name.
    // Event method names point at control part names declared here:
    // `K2BT_ConfirmDialog.OnOKClicked` matches `ConditionalConfirmDialog`'s part,
    // `PopOver_UC.ClearComponent` matches `PopOverUserControlName`, and `K2BT_ModalWindow.OnClose`
    // matches `ModalWindow`. Renaming a `partName` therefore also requires updating those method
    // names.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", visibility: ControlVisibilityType.Public, partName: "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", visibility: ControlVisibilityType.Public, partName: "LineSeparatorUserControl")]
    [ControlDef("PopOverWebComponent", visibility: ControlVisibilityType.Public, partName: "PopOver_WC")]
    [VariableDef("ServerDateVariable", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ServerDateVariable")]
    [VariableDef("ServerNowVariable", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ServerNowVariable")]
    [VariableDef("WizardData", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "WizardData")]
    [VariableDef("GridStateFilterValue", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridStateFilterValue")]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, idPart: "TrnContextAtt")]
    [VariableDef("GridStateKey", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridStateKey")]
    [VariableDef("GridState", visibility: VariableVisibilityType.Public, visibleInClass: true, idPart: "GridState")]
    [VariableDef("SavedGridView", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "SavedGridView")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "WizardItemIndex")]
    [VariableDef("StepCompleted", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "WizardItemInCollection")]
    [VariableDef("TrnContext", VariableVisibilityType.Private, idPart: "TrnContext")]
    [VariableDef("ConfirmMessage", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", visibility: VariableVisibilityType.Public, visibleInClass: true, idPart: "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ControlsListItem")]
    [ControlDef("ModalWindow", visibility: ControlVisibilityType.Public, partName: "K2BT_ModalWindow")]
    [VariableDef("ConfirmationSubId", visibility: VariableVisibilityType.Public, visibleInClass: true, idPart: "ConfirmationSubId")]
    [VariableDef("ActivityList", visibility: VariableVisibilityType.Public, visibleInClass: true, idPart: "ActivityList")]
    [VariableDef("ActivityListItem", visibility: VariableVisibilityType.Public, visibleInClass: true, idPart: "ActivityListItem")]
    [ControlDef("ModalWebComponent", visibility: ControlVisibilityType.Public, partName: "K2BT_ModalWindowComponent")]
    [VariableDef("ConfirmationRequired", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ConfirmationRequired")]
    [VariableDef("InCollection", VariableVisibilityType.Public, visibleInClass: true, idPart: "InCollection")]
    [VariableDef("Window", visibility: VariableVisibilityType.Private, visibleInClass: false, idPart: "Window")]
    [VariableDef("Message", visibility: VariableVisibilityType.Private, visibleInClass: false, idPart: "Message")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, visibleInClass: true, idPart: "MultiRowCurrentIndex")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", visibility: ControlVisibilityType.Public, partName: "Table_LineSeparator_ContextHelp_Container")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, visibleInClass: true, idPart: "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, visibleInClass: true, idPart: "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", visibility: VariableVisibilityType.Private, visibleInClass: false, idPart: "HttpRequest")]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridColumn")]
    [VariableDef("ModalWindowOrigin", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ModalWindowOrigin")]
    [MethodDef("Refresh", visibility: MethodVisibilityType.Public, idPart: "Refresh")]
    [ControlDef("PopOverSection", visibility: ControlVisibilityType.Public, partName: "PopOver_Section")]
    [ControlDef("PopOverUserControlName", visibility: ControlVisibilityType.Public, partName: "PopOver_UC")]
    [MethodDef("OpenPage", MethodType.Command, MethodVisibilityType.Protected, "'U_OpenPage'")]
    [MethodDef("Start", visibility: MethodVisibilityType.Public, idPart: "Start")]
    [MethodDef("StartPage", MethodType.Command, MethodVisibilityType.Protected, "'U_StartPage'")]
    [MethodDef("RefreshPage", MethodType.Command, MethodVisibilityType.Protected, "'U_RefreshPage'")]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("UserWizardConfirm", MethodType.Command, MethodVisibilityType.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Private, "'ConfirmYes'", true)]
    [VariableDef("ModalEventReturnValues", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ModalEventProgramName")]
    [VariableDef("GridConfiguration", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridConfiguration")]
    [VariableDef("CurrentColumn", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "CurrentColumn")]
    [VariableDef("GridColumns", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "GridColumns")]
    [VariableDef("PopOverSelectedUrl", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "FoundColumn")]
    [VariableDef("AttributeName", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "AttributeName")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", visibility: VariableVisibilityType.Private, visibleInClass: true, idPart: "PopOverControlsItem")]
    [ControlDef("ConditionalConfirmDialog", visibility: ControlVisibilityType.Public, partName: "K2BT_ConfirmDialog")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Unlike most helpers below, this keeps the member's declared type instead of widening to
        // `object`. A null action throws `NullReferenceException`.
        internal static ActivityLogDefaultItems GetActionActivityLogDefaultItems(BaseStandaloneAction action)
        {
            return action.ActivityLogDefaultItems;
        }

        // The result is widened to `object`, so a caller must cast it before passing it to a
        // logging helper that expects `ActivityLogItemsCollection`.
        internal static object GetActionActivityLogItems(BaseStandaloneAction action)
        {
            return action.ActivityLogItems;
        }

        // Returns the node's `InternalName` as `object`. A null node throws before anything is
        // read.
        internal static object GetNodeInternalName(BaseDesignerNode node)
        {
            return node.InternalName;
        }

        // Supplies the empty grid key as `object`. `LogActionAccessFor` takes a typed
        // `ActivityLog.GridKey`, so the value must be cast back before it is passed there.
        internal static object GetEmptyGridKey()
        {
            return ActivityLog.GridKey.Empty;
        }

        // All seven arguments go through unchanged and in the same order. Nothing is returned,
        // because the generated logging code is written into `builder` at its current end.
        internal static void LogActionAccessFor(string action, ActivityLogValue status, ActivityLogDefaultItems defaultItems, ActivityLogItemsCollection items, string path, ActivityLog.GridKey gridKey, StringBuilder builder)
        {
            ActivityLog.LogActionAccess(action, status, defaultItems, items, path, gridKey, builder);
        }

        // Looks up the event name for `id` on the given node and returns it as `object`.
        internal static object ResolveEventNameFromId(BaseDesignerNode node, string id)
        {
            return node.GetEventNameFromId(id);
        }

        // The grid writes its refresh actions into the shared builder, after whatever text earlier
        // calls have already appended.
        internal static void UpdateRefreshActionsOfGrid(BaseGridNode grid, StringBuilder builder)
        {
            grid.UpdateGridRefreshActions(builder);
        }

        // Returns the same builder instance that `Append` returns, typed as `object`, so chaining
        // requires a cast. A null `value` appends nothing.
        internal static object AppendToBuilder(StringBuilder builder, object value)
        {
            return builder.Append(value);
        }

        // The grid appends its container class settings to `builder`. Nothing is returned.
        internal static void SetClassesToContainerOfGrid(BaseGridNode grid, StringBuilder builder)
        {
            grid.SetClassesToGridContainer(builder);
        }

        // The grid appends the call that saves its state. Placement in the output depends on when
        // this is called relative to other appends on the same builder.
        internal static void AppendSaveGridStateInvokationOfGrid(BaseGridNode grid, StringBuilder builder)
        {
            grid.AppendSaveGridStateInvokation(builder);
        }

        // Returns the shared `ThemeProperty.Instance` as `object`.
        internal static object GetThemePropertyInstance()
        {
            return PropertiesDefinition.ThemeProperty.Instance;
        }

        // Returns the shared `MasterPageObjectProperty.Instance` as `object`.
        internal static object GetMasterPagePropertyInstance()
        {
            return PropertiesDefinition.MasterPageObjectProperty.Instance;
        }

        // Keeps the `bool` result so a caller can test it before deciding whether to call
        // `AppendSetOptionsCode`, which takes only the builder and model.
        internal static bool RequiresSetOptionsCodeFor(KBModel model, KBObjectReference reference, WebPanelReference theme)
        {
            return DesignSystemManagement.RequiresSetOptionsCode(model, reference, theme);
        }

        // Appends the design-system options code for the model to `builder`.
        internal static void AppendSetOptionsCode(StringBuilder builder, KBModel model)
        {
            DesignSystemManagement.SetOptionsCode(builder, model);
        }

        // Asks the pop-over helper whether controls are needed for `generator`. Because this class
        // itself implements `IPopOverGenerator`, a node can pass itself.
        internal static bool ShouldGeneratePopOverControlsFor(IPopOverGenerator generator)
        {
            return PopOverHelper.ShouldGeneratePopOverControls(generator);
        }

        // Mirrors `LogActionAccessFor`, but targets a `KBObject` instead of a path and grid key.
        // The other arguments and the builder are passed through unchanged.
        internal static void LogObjectAccessFor(string action, ActivityLogValue status, ActivityLogDefaultItems defaultItems, ActivityLogItemsCollection items, KBObject kbObject, StringBuilder builder)
        {
            ActivityLog.LogObjectAccess(action, status, defaultItems, items, kbObject, builder);
        }

        // Both strings are forwarded in the given order. `first` and `second` carry no meaning in
        // this class, so keep the argument order used by existing callers.
        internal static void AppendCloseModalCodeTo(StringBuilder builder, string first, string second)
        {
            ModalWindowHelper.AppendCloseModalCode(builder, first, second);
        }

        // The grid appends its own Start event code to `builder`.
        internal static void AppendStartEventCodeOfGrid(BaseGridNode grid, StringBuilder builder)
        {
            grid.AppendGridStartEventCode(builder);
        }

        // Looks up the control name for `id` on the node and returns it as `object`.
        internal static object ResolveControlNameFromId(BaseDesignerNode node, string id)
        {
            return node.GetControlNameFromId(id);
        }

        // Returns the grid's own decision on whether settings are generated, unchanged.
        internal static bool GridShouldGenerateSettings(BaseGridNode grid)
        {
            return grid.ShouldGenerateGridSettings();
        }

        // Reads the expand symbol from the designer settings and returns it as `object`.
        internal static object GetSettingsExpandSymbol(WebPanelDesignerSettings settings)
        {
            return settings.GridSettingsExpandSymbol;
        }

        // Keeps the grid's `bool` answer about whether its settings layout has a textblock title.
        internal static bool GridSettingsLayoutHasTitle(BaseGridNode grid)
        {
            return grid.GridSettingsLayoutHasTextblockTitle();
        }

        // Reads the settings label from the designer settings as `object`.
        internal static object GetSettingsLabel(WebPanelDesignerSettings settings)
        {
            return settings.GridSettingsLabel;
        }

        // The `value` flag is passed straight to the pop-over helper, which appends plain pop-over
        // code for `generator`.
        internal static void AppendPopOverPlainCodeTo(StringBuilder builder, IPopOverGenerator generator, bool value)
        {
            PopOverHelper.AppendPopOverPlainCode(builder, generator, value);
        }

        // The attributes node writes its initialization code into `builder`.
        internal static void AppendAttributesInitializationCode(AttributesNode attributes, StringBuilder builder)
        {
            attributes.AppendInitializationCode(builder);
        }

        // Reports whether the layout carries events code, without reading the code itself.
        internal static bool LayoutHasEventsCode(LayoutObject layout)
        {
            return layout.HasEventsCode;
        }

        // Returns the layout's `Layout` text as `object`.
        internal static object GetLayoutText(LayoutObject layout)
        {
            return layout.Layout;
        }

        // Removes leading and trailing whitespace only, so `"  a b "` becomes `"a b"`. A null
        // `text` throws `NullReferenceException`.
        internal static object TrimText(string text)
        {
            return text.Trim();
        }

        // The grid appends event code derived from the `layout` string to `builder`.
        internal static void AppendEventCodeFromLayoutOfGrid(BaseGridNode grid, StringBuilder builder, string layout)
        {
            grid.AppendGridEventCodeFromLayout(builder, layout);
        }

        // Returns the method code's `Source` as `object`.
        internal static object GetMethodCodeSource(MethodCode code)
        {
            return code.Source;
        }

        // Changes the parser in place, so read `GetParserText` after this call to see the text
        // with the blocks removed.
        internal static void DeleteParserBlocks(BasicParser parser, string[] starts, string[] ends)
        {
            parser.DeleteBlocks(starts, ends);
        }

        // Maps a region name to its slot start expression and returns it as `object`.
        internal static object GetSlotStartExpression(string region)
        {
            return ActionLayoutHelper.GetSlotStartExpressionForRegion(region);
        }

        // Returns the parser's current `Text` as `object`. It reflects any earlier
        // `DeleteParserBlocks` calls on the same parser.
        internal static object GetParserText(BasicParser parser)
        {
            return parser.Text;
        }

        // Asks the content node for the source of the standard method named `methodName` and
        // returns it as `object`.
        internal static object GetContentStandardMethodSource(LayoutContentNode content, string methodName)
        {
            return content.GetStandardMethodSource(methodName);
        }

        // Returns the content node's `DynamicLayout` as `object`.
        internal static object GetContentDynamicLayout(LayoutContentNode content)
        {
            return content.DynamicLayout;
        }
    }
}
