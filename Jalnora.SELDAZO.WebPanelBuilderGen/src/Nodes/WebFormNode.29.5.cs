/*
 * Builds the variables a generated web panel needs and hands them out lazily as FormVariable
 * pairs. Each pair holds a freshly created Variable with its type or domain set, plus a logical
 * name that matches the first argument of a VariableDef attribute on the class. Window, Message,
 * TrnContext, TrnContextAtt, HttpRequest, ActivityList and ActivityListItem are yielded
 * unconditionally. Every other variable depends on what the node holds: its grids, its elements,
 * wizard placement, conditional confirms, pop-overs, activity logging and design system options
 * code. Because GetVariables is an iterator, none of these checks runs until the caller enumerates
 * the result, and each enumeration repeats them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Errors;
using Jalnora.Common.Globalization;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Framework;
using Jalnora.SELDAZO.Common.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Runtime;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef, ControlDef and MethodDef attributes pair a logical name with a generated
    // name and visibility. GetVariables refers to variables only by the logical name, so renaming
    // the first argument of a VariableDef means changing the matching FormVariable string too.
    // Some generated names, such as those for MultipleFilterItem and SELDAZOFilterValuesSDT, carry
    // an {InternalName} placeholder rather than a fixed text.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Invisible, "ConfirmMessage")]
    [ControlDef("PopOverSection", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "PopOver_Section")] //Panel that defines popOver section
    [ControlDef("PopOverUserControlName", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "PopOver_UC")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "PopOver_WC")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Invisible, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Invisible, "WizardData")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Invisible, "ServerDateVariable")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Invisible, "GridStateFilterValue")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Invisible, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Invisible, "SavedGridView")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Invisible, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Invisible, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Invisible, "WizardItemInCollection")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Invisible, "GridStateKey")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Invisible, "LineSeparatorControlsListItem")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Invisible, "HttpRequest", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Invisible, "ControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Invisible, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Invisible, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Invisible, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection")]
    [VariableDef("Window", VariableVisibilityType_Enum.Invisible, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [ControlDef("ModalWindow", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow")]
    [ControlDef("ModalWebComponent", ControlType_Enum.Form, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Invisible, "ConfirmationRequired")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Invisible, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Invisible, "GridColumn")]
    [MethodDef("RefreshPage", MethodType_Enum.SubRoutineReference, MethodVisibilityType_Enum.External, "'U_RefreshPage'")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList")]
    [MethodDef("OpenPage", MethodType_Enum.SubRoutineReference, MethodVisibilityType_Enum.External, "'U_OpenPage'")]
    [MethodDef("StartPage", MethodType_Enum.SubRoutineReference, MethodVisibilityType_Enum.External, "'U_StartPage'")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Invisible, "ModalWindowOrigin")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Invisible, "ModalEventReturnValues")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Invisible, "ModalEventProgramName", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Invisible, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Invisible, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Invisible, "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Invisible, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Invisible, "PopOverControlsItem")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Invisible, "PopOverSelectedUrl")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Invisible, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Invisible, "AttributeName")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Invisible, "GridConfiguration")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Invisible, "FoundColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Invisible, "GridColumns")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SubRoutineReference, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // Expects varsPart.KBObject to be a WebPanel, because part comes from an "as" cast. With
        // any other object, part is null and the first part.Model access throws
        // NullReferenceException during enumeration, not when GetVariables is called.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
        {
            WebFormNode thisNode = this;
            WebPanel part = varsPart.KBObject as WebPanel;
            // The same local is reused, but a new Variable is assigned before each yield. Every
            // FormVariable the caller has already received therefore keeps its own object and is
            // never changed by later steps.
            Variable variable;

            variable = new Variable(varsPart);

            // Window is typed by looking up an object type of that name in the model of the web
            // panel.
            SetObjectVariableType(part.Model, "Window", variable);

            yield return new FormVariable(variable, "Window");

            variable = new Variable(varsPart);

            // Unlike the other object types, Message is looked up through a module-qualified name,
            // with "GeneXus.Common.Messages" as the module and "Message" as the type.
            SetModuleObjectVariableType(variable, part.Model, "GeneXus.Common.Messages", "Message");

            yield return new FormVariable(variable, "Message");

            variable = new Variable(varsPart);

            SetObjectVariableType(part.Model, "SELDAZOTrnContext", variable);

            yield return new FormVariable(variable, "TrnContext");

            variable = new Variable(varsPart);

            // The dotted name selects the item level of the SELDAZOTrnContext structure. The same
            // pattern is used for every "*.Item" variable below.
            SetObjectVariableType(part.Model, "SELDAZOTrnContext.Attribute", variable);

            yield return new FormVariable(variable, "TrnContextAtt");

            // The contextual help list is added only for the Standard generator and only when some
            // Variable or SDTVariable element has a non-empty ContextualHelpValue. The format
            // strings expand to //Variable[@ContextualHelpValue!=""] and
            // //SDTVariable[@ContextualHelpValue!=""]. Any() stops at the first match, so a single
            // Variable with help text is enough to add both list variables.
            if (thisNode.WebFormGenerator == WebFormGenerators_Enum.Standard
                && thisNode.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"))
                       .Union(thisNode.SelectElements(string.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue")))
                       .Any())
            {
                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOControlsList", variable);

                yield return new FormVariable(variable, "ContextualHelpControlsList");

                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOControlsList.ControlsListItem", variable);

                yield return new FormVariable(variable, "ContextualHelpControlsListItem");
            }

            variable = new Variable(varsPart);

            SetObjectVariableType(part.Model, "HttpRequest", variable);

            yield return new FormVariable(variable, "HttpRequest");

            // Each condition calls SelectGrids() again instead of reusing one result, so every
            // check looks at the grid set as it is at that moment of enumeration. Here one grid
            // that asks for filter variables adds all three grid state variables.
            if (thisNode.SelectGrids().Any(grid => grid.ShouldGenerateFilterVariables()))
            {
                variable = new Variable(varsPart);

                // GridStateKey gets a plain LONGVARCHAR type instead of an object type, so it
                // holds text rather than a structure.
                variable.Type = eDBType.LONGVARCHAR;

                yield return new FormVariable(variable, "GridStateKey");

                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOGridState", variable);

                yield return new FormVariable(variable, "GridState");

                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOGridState.FilterValue", variable);

                yield return new FormVariable(variable, "GridStateFilterValue");
            }

            // One numeric index is shared by all grids. It is added as soon as any grid uses
            // either multiple select mode.
            if (thisNode.SelectGrids().Any(grid => grid.HasMultipleSelectMode() || grid.HasSimpleMultipleSelectMode()))
            {
                //Multi-selection with number of selected records variable
                variable = new Variable(varsPart);

                variable.Type = eDBType.NUMERIC;

                yield return new FormVariable(variable, "MultiRowCurrentIndex");
            }

            // The test is made per grid. A grid that is a simple data setting but also
            // multi-select does not count, yet another grid that is a simple data setting without
            // multi-select still adds the filter value structures.
            if (thisNode.SelectGrids().Any(grid => grid.IsSimpleDataSetting()
                                                   && !(grid.HasMultipleSelectMode() || grid.HasSimpleMultipleSelectMode())))
            {
                variable = new Variable(varsPart);

                // The description of both filter value variables is cleared to an empty string;
                // the other variables keep whatever the constructor gives them.
                variable.Description = string.Empty;

                SetObjectVariableType(part.Model, "SELDAZOFilterValuesSDT", variable);

                yield return new FormVariable(variable, "SELDAZOFilterValuesSDT");

                variable = new Variable(varsPart);

                variable.Description = string.Empty;

                SetObjectVariableType(part.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", variable);

                yield return new FormVariable(variable, "SELDAZOFilterValuesSDTItem");

                // MultipleFilterItem is only reachable inside the outer block. A grid with a
                // multiple values filter therefore adds nothing unless some grid, possibly a
                // different one, met the outer condition.
                if (thisNode.SelectGrids().Any(grid => grid.HasMultipleValuesFilter()))
                {
                    variable = new Variable(varsPart);

                    SetObjectVariableType(part.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", variable);

                    yield return new FormVariable(variable, "MultipleFilterItem");
                }
            }

            if (thisNode.SelectGrids().Any(grid => grid.HasSavedGridViews()))
            {
                variable = new Variable(varsPart);

                // This type name carries a second, comma-separated part, unlike the other names
                // passed here. It goes to SetObjectVariableType exactly as written.
                SetObjectVariableType(part.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);

                yield return new FormVariable(variable, "SavedGridView");
            }

            // The activity list and its item are added whatever the node contains.
            variable = new Variable(varsPart);

            SetObjectVariableType(part.Model, "SELDAZOActivityList", variable);

            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varsPart);

            SetObjectVariableType(part.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);

            yield return new FormVariable(variable, "ActivityListItem");

            // The three confirmation variables are added together when the node has a conditional
            // confirm. The message and sub id are CHARACTER, and the flag is Boolean.
            if (thisNode.HasConditionalConfirm())
            {
                variable = new Variable(varsPart);

                variable.Type = eDBType.CHARACTER;

                yield return new FormVariable(variable, "ConfirmMessage");

                variable = new Variable(varsPart);

                variable.Type = eDBType.Boolean;

                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = new Variable(varsPart);

                variable.Type = eDBType.CHARACTER;

                yield return new FormVariable(variable, "ConfirmationSubId");
            }

            // The // path searches all descendants, so a MultipleSelection element anywhere under
            // the node adds InCollection, whether or not any grid is in a multiple select mode.
            if (thisNode.SelectElement("//MultipleSelection") != null)
            {
                variable = new Variable(varsPart);

                variable.Type = eDBType.Boolean;

                yield return new FormVariable(variable, "InCollection");
            }

            // When a grid offers runtime column selection, the columns collection and its item
            // level are added as a pair.
            if (thisNode.FoundGridWithRuntimeSelection())
            {
                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOGridColumns", variable);

                yield return new FormVariable(variable, "GridColumns");

                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", variable);

                yield return new FormVariable(variable, "GridColumn");
            }

            // Only the configuration structure itself is added for grid configuration; no
            // item-level variable goes with it.
            if (thisNode.FoundGridWithGridConfiguration())
            {
                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOGridConfiguration", variable);

                yield return new FormVariable(variable, "GridConfiguration");
            }

            // A semantic date range filter needs both the server date (DATE) and the server
            // date-time (DATETIME). Both are always added together.
            if (thisNode.IncludesSemanticDateRangeFilter())
            {
                variable = new Variable(varsPart);

                variable.Type = eDBType.DATE;

                yield return new FormVariable(variable, "ServerDateVariable");

                variable = new Variable(varsPart);

                variable.Type = eDBType.DATETIME;

                yield return new FormVariable(variable, "ServerNowVariable");
            }

            // Every variable from here to the end of this block exists only when the node sits
            // inside a wizard.
            if (thisNode.IsInsideWizard())
            {
                variable = new Variable(varsPart);

                variable.Type = eDBType.CHARACTER;

                yield return new FormVariable(variable, "WizardData");

                variable = new Variable(varsPart);

                variable.Type = eDBType.Boolean;

                yield return new FormVariable(variable, "StepCompleted");

                // GetMainWizardSDT can return null. In that case WizardMainSDT is skipped, but the
                // wizard data and step variables above are still added.
                SDT wizardSDT = thisNode.GetMainWizardSDT();

                if (wizardSDT != null)
                {
                    variable = new Variable(varsPart);

                    SetSDTVariableType(variable, wizardSDT);

                    yield return new FormVariable(variable, "WizardMainSDT");
                }

                // GetWizardSDTFields fills two collections. Only the second one, baseCollection,
                // is read below, where it decides which grids need selection initialization.
                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> baseCollection = new BaseCollection<string>();
                thisNode.GetWizardSDTFields(wizardFields, baseCollection);

                // Records whether at least one grid qualified, so the shared wizard item variables
                // are added once after the loop instead of once per grid.
                bool itemInCollection = false;

                foreach (BaseGridNode gridNode in thisNode.SelectGrids())
                {
                    if (thisNode.ShouldGenerateSelectionInitialization(gridNode, baseCollection))
                    {
                        itemInCollection = true;

                        // Each qualifying grid gets its own variable, named through
                        // GetWizardSDTItemInternalName from the internal name of the grid. For
                        // example, two qualifying grids yield two separately named item variables.
                        string gridInternalName = thisNode.GetWizardSDTItemInternalName(gridNode.InternalName);

                        variable = new Variable(varsPart);

                        // The item type is the level of the wizard structure that
                        // GetSDTLevelDefinition finds for the internal name of this grid.
                        SetSDTItemVariableType(variable, wizardSDT, thisNode.GetSDTLevelDefinition(wizardSDT, gridNode.InternalName));

                        yield return new FormVariable(variable, gridInternalName);
                    }
                }

                // WizardItemInCollection (Boolean) and WizardItemIndex (NUMERIC) are added only if
                // the loop found a qualifying grid. With no such grid, neither is added.
                if (itemInCollection)
                {
                    variable = new Variable(varsPart);

                    variable.Type = eDBType.Boolean;

                    yield return new FormVariable(variable, "WizardItemInCollection");

                    variable = new Variable(varsPart);

                    variable.Type = eDBType.NUMERIC;

                    yield return new FormVariable(variable, "WizardItemIndex");
                }
            }

            // A pop-over needs its controls collection, the item level of that collection and a
            // variable for the selected URL.
            if (thisNode.HasPopOver())
            {
                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOPopOver", variable);

                yield return new FormVariable(variable, "PopOverControlsSDT");

                variable = new Variable(varsPart);

                SetObjectVariableType(part.Model, "SELDAZOPopOver.SELDAZOPopOverItem", variable);

                yield return new FormVariable(variable, "PopOverControlsSDTItem");

                variable = new Variable(varsPart);

                // PopOverSelectedUrl gets its type through DomainBasedOn, taken from the GeneXus
                // Url domain, rather than through an object type or a raw eDBType.
                variable.DomainBasedOn = Domain.Get(part.Model, new QualifiedName("GeneXus", "Url"));

                yield return new FormVariable(variable, "PopOverSelectedUrl");
            }

            // Activity logging variables are added when logging is enabled on the node itself or
            // on any of its action nodes. A single enabled action is enough.
            if (thisNode.ActivityLogValue == ActivityLogValue.Enabled
                || thisNode.GetActionNodes().Any(action => action.ActivityLogValue == ActivityLogValue.Enabled))
            {
                // Both the name and the type of each variable come from the definitions that
                // ActivityLog.Variables() returns, so how many are added depends entirely on that
                // list.
                foreach (VariableDefinition activityLogVariable in ActivityLog.Variables())
                {
                    variable = new Variable(varsPart);

                    // The definition's Type is resolved as an object type in the model of the web
                    // panel, the same way the fixed names above are.
                    SetObjectVariableType(part.Model, activityLogVariable.Type, variable);

                    yield return new FormVariable(variable, activityLogVariable.Name);
                }
            }

            // Design system options code variables come last. Their names and definitions come
            // from DesignSystemManagement.DefineOptionsCodeVariables().
            if (UsesDesignSystemOptionsCode())
            {
                foreach (VariableDefinition optionsCodeVariable in DesignSystemManagement.DefineOptionsCodeVariables())
                {
                    variable = new Variable(varsPart);

                    // These variables are typed through SetDesignSystemVariableType, which takes
                    // the whole definition rather than the model and a type name used elsewhere in
                    // this method.
                    SetDesignSystemVariableType(optionsCodeVariable, variable);

                    yield return new FormVariable(variable, optionsCodeVariable.Name);
                }
            }
        }
    }
}
