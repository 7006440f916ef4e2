/*
 * Builds, on demand, the form-level variables a web panel needs, each a new Variable on the given
 * variables part, wrapped in a FormVariable under a logical name. A few are produced for every
 * form; the rest appear only when the node tree uses the matching feature, such as grid settings,
 * conditional confirmation, wizard steps, popovers, activity logging or an applied design system.
 * Being an iterator, it runs no check until enumerated, and each enumeration re-reads the tree and
 * creates fresh variables in a fixed order. Most logical names match the first argument of a
 * VariableDef attribute on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.EventArguments;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Morphs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GenerationNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generation;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Rules;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef pairs a logical key, its first argument, with a visibility and a second
    // name. GetVariables hands FormVariable the key, not the second name: it passes StepCompleted
    // rather than WizardStepCompleted. So when renaming a key here, rename the string in the
    // matching yield too, or the two no longer line up.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title",
        InternalNameVisible = false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Readwrite, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Readwrite, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Readwrite, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Readwrite, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Readwrite, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Readwrite, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ReadOnly, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Readwrite, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Readwrite, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Readwrite, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Readwrite, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Readwrite, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Readwrite, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Readwrite, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadOnly, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Readwrite, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadOnly, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ReadOnly, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadOnly, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Readwrite, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ReadOnly, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Readwrite, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Readwrite, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadOnly, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadOnly, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Readwrite, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Readwrite, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Readwrite, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Readwrite, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Readwrite, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Readwrite, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Readwrite, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Readwrite, "ModalWindowOrigin", true)]

    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Readwrite, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Readwrite, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Readwrite, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Readwrite, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Readwrite, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Readwrite, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Readwrite, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Readwrite, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Readwrite, "ColumnTitle", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Readwrite, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Readwrite, "PopOverControlsItem", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow" + ".OnClose", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog" + ".OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog" + ".OnCancelClicked", true)]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                               ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
                ,IPopOverGenerator, IForm
    {

        // Yields variables lazily, so the caller controls when the tree is inspected; enumerating
        // twice runs every condition again and produces new Variable objects each time. The order
        // of yields is fixed by the sequence of blocks below, and conditional blocks simply drop
        // out when their test is false. varPart must belong to a WebPanel, because the result of
        // the as-cast below is dereferenced through current_form.Model without a null check, and
        // that only fails once enumeration reaches the first SDT typing call.
        private IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // SDT types are resolved against this form's model, while the Message SDT and the Url
            // domain further down are looked up through this.Part.Model instead.
            WebPanel current_form = varPart.KBObject as WebPanel;
            string SDTitemInternalName;
            // v and formVar are reused for every item, but v is reassigned to a new Variable
            // before each yield, so a FormVariable already handed to the caller is never changed
            // by later steps.
            Variable v;
            FormVariable formVar;
            BaseCollection<string> mainWizardSDT;

            // Window - To support Inner Message
            v = new Variable(varPart);
            // Types the variable by SDT name looked up in the form's model; the same pattern, with
            // a dotted name such as a collection followed by its item, is used below to type item
            // variables.
            VariableHelper.SetSDTType(current_form.Model, "Window", v);
            formVar = new FormVariable(v, "Window");
            yield return formVar;

            // Message - To support Inner Message
            v = new Variable(varPart);
            // This overload takes the variable first and splits the SDT into a module path and a
            // type name, rather than a single name string as in the surrounding calls.
            VariableHelper.SetSDTType(v, this.Part.Model, "GeneXus.Common.Messages", "Message");
            formVar = new FormVariable(v, "Message");
            yield return formVar;

            // TrnContext
            v = new Variable(varPart);
            VariableHelper.SetSDTType(current_form.Model, "SELDAZOTrnContext", v);
            formVar = new FormVariable(v, "TrnContext");
            yield return formVar;

            // TrnContext.Attribute
            v = new Variable(varPart);
            VariableHelper.SetSDTType(current_form.Model, "SELDAZOTrnContext.Attribute", v);
            formVar = new FormVariable(v, "TrnContextAtt");
            yield return formVar;

            // Contextual help variables are needed only for the Abstract web form generator. The
            // && short-circuits, so the two tree searches are skipped for other generators. The
            // XPath with a leading // matches Variable and SDTVariable nodes anywhere in the tree
            // whose ContextualHelpValue is non-empty; both results are cast to BaseDesignerNode so
            // they can be unioned, and Any stops at the first match.
            if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract &&
               this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]")
               .Union<BaseDesignerNode>(
                  this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]")
              )
              .Any())
            {
                // ContextualHelpControlsList
                v = new Variable(varPart);
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOControlsList", v);
                formVar = new FormVariable(v, "ContextualHelpControlsList");
                yield return formVar;

                // ContextualHelpControlsListItem
                v = new Variable(varPart);
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOControlsList.ControlsListItem", v);
                formVar = new FormVariable(v, "ContextualHelpControlsListItem");
                yield return formVar;
            }

            // HttpRequest
            v = new Variable(varPart);
            VariableHelper.SetSDTType(current_form.Model, "HttpRequest", v);
            formVar = new FormVariable(v, "HttpRequest");
            yield return formVar;

            // SelectGrids is called anew in each condition, and Any stops at the first grid that
            // matches. All three grid state variables are emitted together when at least one grid
            // saves its state.
            if (this.SelectGrids().Any(grid => grid.SavesGridState()))
            {
                // GridStateKey
                v = VariableHelper.Initialize(new Variable(varPart));
                // Only the database type is set here; no length is given for the key string.
                v.SetDBType(eDBType.VARCHAR);
                formVar = new FormVariable(v, "GridStateKey");
                yield return formVar;

                // GridState
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOGridState", v);
                formVar = new FormVariable(v, "GridState");
                yield return formVar;

                // SELDAZOGridState.FilterValue
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOGridState.FilterValue", v);
                formVar = new FormVariable(v, "GridStateFilterValue");
                yield return formVar;
            }

            // MultiRowCurrentIndex
            if (this.SelectGrids().Any(grid => grid.HasMultiRowActions()))
            {
                // One numeric index variable serves all grids with multi-row actions, however many
                // such grids there are.
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.NUMERIC);
                formVar = new FormVariable(v, "MultiRowCurrentIndex");
                yield return formVar;
            }

            // SELDAZOFilterValuesSDT
            // SELDAZOFilterValuesSDTItem
            // MultipleFilterItem
            if (this.SelectGrids().Any(grid => !string.IsNullOrEmpty(grid.AttributeName) || !string.IsNullOrEmpty(grid.ColumnTable)))
            {
                // The filter values collection and its item type are emitted as a pair when any
                // grid has a non-empty AttributeName or ColumnTable. Both get an empty Description
                // after initialization.
                v = VariableHelper.Initialize(new Variable(varPart));
                v.Description = string.Empty;
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOFilterValuesSDT", v);
                formVar = new FormVariable(v, "SELDAZOFilterValuesSDT");
                yield return formVar;

                v = VariableHelper.Initialize(new Variable(varPart));
                v.Description = string.Empty;
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", v);
                formVar = new FormVariable(v, "SELDAZOFilterValuesSDTItem");
                yield return formVar;

                // This test sits inside the previous block, so MultipleFilterItem needs both
                // conditions. For example, a form whose only grid has user filters but an empty
                // AttributeName and ColumnTable gets none of the three filter variables.
                if (this.SelectGrids().Any(grid => grid.HasUserFilters()))
                {
                    v = VariableHelper.Initialize(new Variable(varPart));
                    VariableHelper.SetSDTType(current_form.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", v);
                    formVar = new FormVariable(v, "MultipleFilterItem");
                    yield return formVar;
                }
            }

            // SavedGridView
            if (this.SelectGrids().Any(grid => grid.AllowsSavedGridViews()))
            {
                // One SavedGridView variable is emitted when any grid allows saved views; the type
                // string below is passed to the SDT lookup as written.
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", v);
                formVar = new FormVariable(v, "SavedGridView");
                yield return formVar;
            }

            // ActivityList
            v = VariableHelper.Initialize(new Variable(varPart));
            // ActivityList and its item are emitted for every form, unlike the activity log
            // variables near the end, which depend on the activity log setting.
            VariableHelper.SetSDTType(current_form.Model, "SELDAZOActivityList", v);
            formVar = new FormVariable(v, "ActivityList");
            yield return formVar;

            // ActivityListItem
            v = VariableHelper.Initialize(new Variable(varPart));
            VariableHelper.SetSDTType(current_form.Model, "SELDAZOActivityList.SELDAZOActivityListItem", v);
            formVar = new FormVariable(v, "ActivityListItem");
            yield return formVar;

            // The three confirmation variables are emitted together only when the form has a
            // conditional confirm: a character message, a boolean flag and a character
            // sub-identifier.
            if (this.HasConditionalConfirm())
            {
                // Confirm Message
                v = new Variable(varPart);
                v.SetDBType(eDBType.CHARACTER);
                formVar = new FormVariable(v, "ConfirmMessage");
                yield return formVar;

                // ConfirmationRequired
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.BOOLEAN);
                formVar = new FormVariable(v, "ConfirmationRequired");
                yield return formVar;

                // ConfirmationSubId
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.CHARACTER);
                formVar = new FormVariable(v, "ConfirmationSubId");
                yield return formVar;
            }

            // InCollection
            if (this.SelectElement("//MultipleSelection") != null)
            {
                // SelectElement searches the whole tree for a MultipleSelection node, and any
                // match adds a single boolean flag.
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.BOOLEAN);
                formVar = new FormVariable(v, "InCollection");
                yield return formVar;
            }

            if (this.FoundGridWithRuntimeSelection())
            {
                // HTML Report GridColumns
                v = new Variable(varPart);
                // GridColumns and its item type are a pair, emitted only when some grid allows
                // runtime column selection.
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOGridColumns", v);
                formVar = new FormVariable(v, "GridColumns");
                yield return formVar;

                // GridColumn (for reports)
                v = new Variable(varPart);
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", v);
                formVar = new FormVariable(v, "GridColumn");
                yield return formVar;
            }

            // GridConfiguration - To support Messages Configuration
            if (this.FoundGridWithGridConfiguration())
            {
                // GridConfiguration is emitted once, however many grids use grid configuration.
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOGridConfiguration", v);
                formVar = new FormVariable(v, "GridConfiguration");
                yield return formVar;
            }

            if (this.IncludesSemanticDateRangeFilter())
            {
                // ServerDateVariable
                v = VariableHelper.Initialize(new Variable(varPart));
                // A semantic date range filter gets a DATE variable for the server date and a
                // DATETIME variable for the server's current moment.
                v.SetDBType(eDBType.DATE);
                formVar = new FormVariable(v, "ServerDateVariable");
                yield return formVar;

                // ServerNowVariable
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.DATETIME);
                formVar = new FormVariable(v, "ServerNowVariable");
                yield return formVar;
            }

            #region Wizard inner values
            // The variables in this region exist only when the form is inside a wizard; WizardData
            // and StepCompleted are always emitted in that case.
            if (this.IsInsideWizard())
            {
                // WizardData
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.CHARACTER);
                formVar = new FormVariable(v, "WizardData");
                yield return formVar;

                // StepCompleted
                v = VariableHelper.Initialize(new Variable(varPart));
                v.SetDBType(eDBType.BOOLEAN);
                formVar = new FormVariable(v, "StepCompleted");
                yield return formVar;

                // WizardMainVariable
                mainWizardSDT = this.GetMainWizardSDT();
                // WizardMainSDT is emitted only when GetMainWizardSDT resolves a main wizard SDT;
                // a null result skips just this variable, and the grid loop below still runs.
                if (mainWizardSDT != null)
                {
                    v = VariableHelper.Initialize(new Variable(varPart));
                    VariableHelper.SetWizardSDTType(v, mainWizardSDT);
                    formVar = new FormVariable(v, "WizardMainSDT");
                    yield return formVar;
                }

                // Both collections start empty and are filled by GetWizardSDTFields.
                // wizardCurVariable then drives the per-grid decision in the loop below.
                BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
                BaseCollection<string> wizardCurVariable = new BaseCollection<string>();
                this.GetWizardSDTFields(wizardSDTFields, wizardCurVariable);

                // selectionInitialized records whether any grid received an item variable, so that
                // the shared index variables after the loop are emitted at most once.
                bool selectionInitialized = false;
                foreach (BaseGridNode gridNode in this.SelectGrids())
                {
                    // Each qualifying grid gets its own item variable. Its name comes from the
                    // grid's Collection, and its type is the level of the main wizard SDT that
                    // matches that collection.
                    if (this.ShouldGenerateSelectionInitialization(gridNode, wizardCurVariable))
                    {
                        selectionInitialized = true;
                        SDTitemInternalName = this.GetWizardSDTItemInternalName(gridNode.Collection);
                        v = VariableHelper.Initialize(new Variable(varPart));
                        VariableHelper.SetWizardSDTLevelType(v, mainWizardSDT, this.GetSDTLevelDefinition(mainWizardSDT, gridNode.Collection));
                        formVar = new FormVariable(v, SDTitemInternalName);
                        yield return formVar;
                    }
                }

                // For example, with grids A and B where only B qualifies, the loop yields one item
                // variable for B, and this block then adds WizardItemInCollection and
                // WizardItemIndex once. With no qualifying grid, neither is emitted.
                if (selectionInitialized)
                {
                    // WizardItemInCollection
                    v = VariableHelper.Initialize(new Variable(varPart));
                    v.SetDBType(eDBType.BOOLEAN);
                    formVar = new FormVariable(v, "WizardItemInCollection");
                    yield return formVar;

                    // WizardItemIndex
                    v = VariableHelper.Initialize(new Variable(varPart));
                    v.SetDBType(eDBType.NUMERIC);
                    formVar = new FormVariable(v, "WizardItemIndex");
                    yield return formVar;
                }
            }
            #endregion

            // Popover support adds three variables together: the controls collection, its item,
            // and a variable for the selected URL.
            if (this.UsesPopOver())
            {
                // SELDAZOPopOver
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOPopOver", v);
                formVar = new FormVariable(v, "PopOverControlsSDT");
                yield return formVar;

                // SELDAZOPopOver.SELDAZOPopOverItem
                v = VariableHelper.Initialize(new Variable(varPart));
                VariableHelper.SetSDTType(current_form.Model, "SELDAZOPopOver.SELDAZOPopOverItem", v);
                formVar = new FormVariable(v, "PopOverControlsSDTItem");
                yield return formVar;

                // PopOverSelectedUrl
                v = VariableHelper.Initialize(new Variable(varPart));
                // PopOverSelectedUrl is typed by basing it on the Url domain of the GeneXus
                // module, rather than by an SDT or a database type.
                v.DomainBasedOn = Domain.Get(this.Part.Model, new QualifiedName("GeneXus", "Url"));
                formVar = new FormVariable(v, "PopOverSelectedUrl");
                yield return formVar;
            }

            // Activity log
            if (this.ActivityLogValue == ActivityLogValue.Yes || this.GetActionNodes().Any(action => action.HasActivityLog()))
            {
                // Runs when activity logging is set to Yes on the form, or when any action node
                // has activity logging. Each definition supplies both the logical name and the SDT
                // type name, so the set of variables and their names come from
                // ActivityLog.Variables rather than from this method.
                foreach (VariableDefinition definition in ActivityLog.Variables())
                {
                    v = VariableHelper.Initialize(new Variable(varPart));
                    VariableHelper.SetSDTType(current_form.Model, definition.TypeName, v);
                    formVar = new FormVariable(v, definition.Name);
                    yield return formVar;
                }
            }

            // Design system options
            if (DesignSystemManagement.IsDesignSystemApplied(this.Part.Model,
                                                             WebPanelProperties.DesignSystem.GetValue(this.Part.KBObject),
                                                             WebPanelProperties.MasterPage.GetValue(this.Part.KBObject)))
            {
                // Whether a design system applies depends on the model plus the DesignSystem and
                // MasterPage property values of this part's object. Each definition then types its
                // own variable through AssignType, and the variable is created without
                // VariableHelper.Initialize, unlike most of the variables above.
                foreach (VariableDefinition definition in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    v = new Variable(varPart);
                    definition.AssignType(v);
                    formVar = new FormVariable(v, definition.Name);
                    yield return formVar;
                }
            }
        }
    }
}
