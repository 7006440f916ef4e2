/*
 * Declares, through attributes on a partial designer root node, the controls, methods and
 * variables that a generated web panel form can use. GetVariables is a lazy iterator that builds
 * each concrete variable against varsPart, sets its type and yields it as a FormVariable under a
 * definition key. Some keys, such as Window, Message, TrnContext, HttpRequest and ActivityList,
 * are emitted for every form. The rest appear only when the node's content needs them: grid flags,
 * help values, conditional confirm, multiple selection, semantic date filters, wizard membership,
 * pop-overs or activity logging. Because it is an iterator, no variable is created until
 * enumeration, and every enumeration creates new Variable objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes are the node's catalogue of controls, methods and variables, each keyed by
    // its first argument. The fixed variable keys yielded by GetVariables, such as Window or
    // GridState, match a VariableDef first argument here. The SELDAZOFilterValuesSDT,
    // SELDAZOFilterValuesSDTItem and MultipleFilterItem definitions carry an {InternalName} token
    // in their generated name instead of a fixed name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef("Section_CondConf_DialogInner"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "Section_CondConf_Dialog_Inner"
        , true
       )]

    [ControlDef("TableConditionalConfirm"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "TableConditionalConfirm"
        , true
       )]

    [ControlDef("LineSeparatorUserControl"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "LineSeparatorUserControl"
        , true
       )]

    [ControlDef("ContextHelpUserControl"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "ContextHelpUserControl"
        , true
       )]

    [MethodDef("PopOverClearComponent"
        , MethodType_Enum.Method
        , MethodVisibilityType_Enum.OnlyInDesigner
        , "PopOver_UC.ClearComponent"
        , true
       )]

    [MethodDef("GlobalWizardConfirm"
                , MethodType_Enum.Method
                , MethodVisibilityType_Enum.ReadOnly
                , "GlobalEvents.SELDAZO_WizardConfirm"
                , true
               )]

    [MethodDef("UserWizardConfirm"
                , MethodType_Enum.Event
                , MethodVisibilityType_Enum.NormalEditable
                , "'U_WizardConfirm'"
                , true
               )]

    [MethodDef("PopOverActivateComponent"
        , MethodType_Enum.Method
        , MethodVisibilityType_Enum.OnlyInDesigner
        , "PopOver_UC.ActivateComponent"
        , true
       )]

    [ControlDef("Confirm_Hidden_ActionsTable"
              , ControlType_Enum.TableWithNoProtection
              , ControlVisibilityType_Enum.Default
              , "Confirm_Hidden_ActionsTable"
              , true
             )]

    [ControlDef("Table_LineSeparator_ContextHelp_Container"
              , ControlType_Enum.TableWithNoProtection
              , ControlVisibilityType_Enum.Default
              , "Table_LineSeparator_ContextHelp_Container"
              , true
             )]

    [ControlDef("PopOverSection"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "PopOver_Section"
        , true
       )]

    [ControlDef("PopOverWebComponent"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "PopOver_WC"
        , true
       )]

    [ControlDef("ButtonConfirmYes"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "I_ButtonConfirmYes"
        , true
       )]

    [ControlDef("ButtonConfirmNo"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "I_ButtonConfirmNo"
        , true
       )]

    [ControlDef("Section_CondConf_Dialog"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "Section_CondConf_Dialog"
        , true
       )]

    [ControlDef("PopOverUserControlName"
        , ControlType_Enum.TableWithNoProtection
        , ControlVisibilityType_Enum.Default
        , "PopOver_UC"
        , true
       )]

    [MethodDef("ConfirmYes"
        , MethodType_Enum.Method
        , MethodVisibilityType_Enum.ReadOnly
        , "'ConfirmYes'"
        , true
       )]

    [MethodDef("StartPage",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.NormalEditable,
        "'U_StartPage'",
        false)]

    [MethodDef("RefreshPage"
        , MethodType_Enum.Event
        , MethodVisibilityType_Enum.NormalEditable
        , "'U_RefreshPage'"
        , false
       )]

    [MethodDef("ConfirmNo"
        , MethodType_Enum.Method
        , MethodVisibilityType_Enum.ReadOnly
        , "'ConfirmNo'"
        , true
       )]

    [VariableDef("TrnContextAtt"
		,VariableVisibilityType_Enum.Local
		,"TrnContextAtt"
		,false)]
		
    [VariableDef("GridStateKey",
		VariableVisibilityType_Enum.Local,"GridStateKey", true)]
		
	[VariableDef("TrnContext"
		,VariableVisibilityType_Enum.Local
		,"TrnContext"
		,false)]

    [VariableDef("Window"
		,VariableVisibilityType_Enum.Local
		,"Window"
		,false)]
		
    [VariableDef("Message"
		,VariableVisibilityType_Enum.Local
		,"Message"
		,false)]
	
	[VariableDef("GridState",
		VariableVisibilityType_Enum.NormalEditable,"GridState", true)]

    [VariableDef("WizardData",
        VariableVisibilityType_Enum.Local, "WizardData", true)]

    [VariableDef("StepCompleted",
        VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]

	[VariableDef("ServerNowVariable",
		VariableVisibilityType_Enum.Local,"ServerNowVariable", true)]
		
	[VariableDef("GridStateFilterValue",
		VariableVisibilityType_Enum.Local,"GridStateFilterValue", true)]
		
	[VariableDef("ServerDateVariable",
		VariableVisibilityType_Enum.Local,"ServerDateVariable", true)]	
		
	[VariableDef("ConfirmMessage",
		VariableVisibilityType_Enum.Local,"ConfirmMessage", true)]
	
	[VariableDef("ContextualHelpControlsList",
		VariableVisibilityType_Enum.NormalEditable,"ControlsList", true)]
		
	[VariableDef("ConfirmationSubId",
		VariableVisibilityType_Enum.NormalEditable,"ConfirmationSubId", true)]
	
	[VariableDef("ActivityList",
		VariableVisibilityType_Enum.NormalEditable,"ActivityList", true)]
		
	[VariableDef("ActivityListItem",
		VariableVisibilityType_Enum.NormalEditable,"ActivityListItem", true)]
		
	[VariableDef("ContextualHelpControlsListItem",
		VariableVisibilityType_Enum.Local,"ControlsListItem", true)]
		
    [VariableDef("MultiRowCurrentIndex",
		VariableVisibilityType_Enum.NormalEditable,"MultiRowCurrentIndex", true)]
		
    [VariableDef("InCollection",
		VariableVisibilityType_Enum.NormalEditable,"InCollection", true)]
		
	[VariableDef("HttpRequest",
		VariableVisibilityType_Enum.Local,"HttpRequest", false)]	
		
	[VariableDef("LineSeparatorControlsList",
		VariableVisibilityType_Enum.NormalEditable,"LineSeparatorControlsList", true)]
		
	[VariableDef("LineSeparatorControlsListItem",
		VariableVisibilityType_Enum.Local,"LineSeparatorControlsListItem", true)]

    [VariableDef("GridColumn", 
        VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    [MethodDef("Refresh",
        MethodType_Enum.Method, MethodVisibilityType_Enum.OnlyInDesigner, "Refresh", false)]
    
    [MethodDef("OpenPage",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.NormalEditable,
        "'U_OpenPage'",
        false)]

    [MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.OnlyInDesigner, "Start", false)]

        [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]

        [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]

        [VariableDef("ActivityLogProperties")]
        [VariableDef("ActivityLogProperty")]

        [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
        [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
        [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]

        [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]

        [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
        [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
        [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
        [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
        [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]


        
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
    {
        /// <summary>
        /// Yields one FormVariable per variable the form needs, in a fixed order. Each block
        /// creates a fresh Variable on varsPart, gives it an SDT, collection, domain or primitive
        /// type, and yields it with its definition key. Conditional blocks test node state when the
        /// enumerator reaches them, so results reflect the node as it is during enumeration.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables()
        {
            // The `as` cast gives null when the owning object is not a WebPanel. wp.Model is read
            // below with no null check, so varsPart must belong to a WebPanel.
            var wp = varsPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

            // A single local is reused throughout. Each block assigns a new instance before
            // yielding, so no two yielded FormVariables share a Variable.
            Jalnora.Genexus.Common.Variable vars;

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            // SDT types are resolved by name in the web panel's model. A dotted name such as
            // "SELDAZOTrnContext.Attribute" below addresses an item level inside an SDT.
            VariableUtils.SetSDTType(wp.Model, "Window", vars);
            yield return new FormVariable(vars, "Window");

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            // Unlike the SDT lookups, this one uses ActiveArtechObject.Model and a collection type
            // from the GeneXus.Common.Messages namespace.
            VariableUtils.SetCollectionType(vars, ActiveArtechObject.Model, "GeneXus.Common.Messages", "Message");
            yield return new FormVariable(vars, "Message");

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            VariableUtils.SetSDTType(wp.Model, "SELDAZOTrnContext", vars);
            yield return new FormVariable(vars, "TrnContext");

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            VariableUtils.SetSDTType(wp.Model, "SELDAZOTrnContext.Attribute", vars);
            yield return new FormVariable(vars, "TrnContextAtt");

            // The contextual-help list pair is considered only for the Abstract web form
            // generator; other generators never receive these two variables.
            if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                // The format call produces the XPath //Variable[@ContextualHelpValue!=""], which
                // matches Variable elements anywhere below the node whose help value is non-empty.
                // The next line does the same for SDTVariable elements.
                var helpVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
                var helpSDTVariables = SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
                // The two counts are summed, so one match of either kind is enough. For example, 0
                // plain plus 1 SDT variable gives 1, and the list and item variables are added
                // once.
                if (helpVariables.Count + helpSDTVariables.Count > 0)
                {
                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    VariableUtils.SetSDTType(wp.Model, "SELDAZOControlsList", vars);
                    yield return new FormVariable(vars, "ContextualHelpControlsList");

                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    VariableUtils.SetSDTType(wp.Model, "SELDAZOControlsList.ControlsListItem", vars);
                    yield return new FormVariable(vars, "ContextualHelpControlsListItem");
                }
            }

            // HttpRequest is added regardless of generator or grids.
            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            VariableUtils.SetSDTType(wp.Model, "HttpRequest", vars);
            yield return new FormVariable(vars, "HttpRequest");

            /* GridState*/
            if (this.SelectGrids().Any(x => x.SaveGridState))
            {
                // GridStateKey is a GUID variable. It and the two GridState variables are emitted
                // together when any grid has SaveGridState set.
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.GUID;
                yield return new FormVariable(vars, "GridStateKey");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOGridState", vars);
                yield return new FormVariable(vars, "GridState");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOGridState.FilterValue", vars);
                yield return new FormVariable(vars, "GridStateFilterValue");
            }

            // Any grid that allows multiple row selection adds a single integer
            // MultiRowCurrentIndex, however many such grids there are.
            if (this.SelectGrids().Any(x => x.AllowMultipleSelection))
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.INT;
                yield return new FormVariable(vars, "MultiRowCurrentIndex");
            }

            // Runtime selection on any grid adds the filter values SDT and its item level.
            if (this.SelectGrids().Any(x => x.RuntimeSelection))
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOFilterValuesSDT", vars);
                yield return new FormVariable(vars, "SELDAZOFilterValuesSDT");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem", vars);
                yield return new FormVariable(vars, "SELDAZOFilterValuesSDTItem");

                // Each Any runs over all grids independently, so the flags need not belong to the
                // same grid. For example, grid A with RuntimeSelection and grid B with
                // HasMultipleValuesFilter still yields MultipleFilterItem. A multiple-values
                // filter with no runtime-selection grid yields nothing here.
                if (this.SelectGrids().Any(x => x.HasMultipleValuesFilter))
                {
                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    VariableUtils.SetSDTType(wp.Model, "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem", vars);
                    yield return new FormVariable(vars, "MultipleFilterItem");
                }
            }

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            VariableUtils.SetSDTType(wp.Model, "SELDAZOActivityList", vars);
            yield return new FormVariable(vars, "ActivityList");

            vars = new Jalnora.Genexus.Common.Variable(varsPart);
            VariableUtils.SetSDTType(wp.Model, "SELDAZOActivityList.SELDAZOActivityListItem", vars);
            yield return new FormVariable(vars, "ActivityListItem");

            // Conditional confirm needs the message text, a required flag and a sub id. All three
            // are emitted together or not at all.
            if (this.HasConditionalConfirm())
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.VARCHAR;
                yield return new FormVariable(vars, "ConfirmMessage");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.Boolean;
                yield return new FormVariable(vars, "ConfirmationRequired");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.VARCHAR;
                yield return new FormVariable(vars, "ConfirmationSubId");
            }

            // This is an XPath search for any MultipleSelection element anywhere in the node tree.
            // It is a separate test from the AllowMultipleSelection grid flag checked above.
            if (SelectSingleElement("//MultipleSelection") != null)
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.Boolean;
                yield return new FormVariable(vars, "InCollection");
            }

            // FoundGridWithRuntimeSelection is a separate helper from the RuntimeSelection Any
            // test above. This block adds the grid column collection and its item type.
            if (this.FoundGridWithRuntimeSelection())
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOGridColumns", vars);
                yield return new FormVariable(vars, "GridColumns");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOGridColumns.SELDAZOGridColumnsItem", vars);
                yield return new FormVariable(vars, "GridColumn");
            }

            // A semantic date range filter gets both a DATE variable and a DATETIME variable,
            // holding the server's date and its current moment.
            if (this.IncludesSemanticDateRangeFilter())
            {
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.DATE;
                yield return new FormVariable(vars, "ServerDateVariable");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.DATETIME;
                yield return new FormVariable(vars, "ServerNowVariable");
            }

            /*Wizard*/
            if (this.IsInsideWizard())
            {
                // Wizard steps carry their data as VARCHAR text plus a Boolean step-completed
                // flag.
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.VARCHAR;
                yield return new FormVariable(vars, "WizardData");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                vars.Type = eDBType.Boolean;
                yield return new FormVariable(vars, "StepCompleted");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                // When GetMainWizardSDT returns null, WizardMainSDT is not yielded. Processing
                // still continues with the field lookup and the grid loop.
                var mainSDT = this.GetMainWizardSDT();
                if (mainSDT != null)
                {
                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    VariableUtils.SetSDTType(vars, mainSDT);
                    yield return new FormVariable(vars, "WizardMainSDT");
                }

                // GetWizardSDTFields fills both collections. Only selectionFields is then used, to
                // decide which grids get an initialization item variable.
                BaseCollection<string> wizardFields = new BaseCollection<string>();
                BaseCollection<string> selectionFields = new BaseCollection<string>();
                this.GetWizardSDTFields(wizardFields, selectionFields);

                bool foundSelectionGrid = false;
                // Each qualifying grid yields its own item variable. Its name comes from
                // GetWizardSDTItemInternalName(grid.InternalName) and its type is the level of the
                // main SDT that matches that grid. Two qualifying grids therefore yield two
                // differently named item variables.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    if (this.ShouldGenerateSelectionInitialization(grid, selectionFields))
                    {
                        foundSelectionGrid = true;
                        string itemInternalName = this.GetWizardSDTItemInternalName(grid.InternalName);
                        vars = new Jalnora.Genexus.Common.Variable(varsPart);
                        VariableUtils.SetSDTLevelType(vars, mainSDT, this.GetSDTLevelDefinition(mainSDT, grid.InternalName));
                        yield return new FormVariable(vars, itemInternalName);
                    }
                }

                // The flag limits the shared helpers to one copy. For example, three qualifying
                // grids give three item variables but a single WizardItemInCollection and a single
                // WizardItemIndex.
                if (foundSelectionGrid)
                {
                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    vars.Type = eDBType.Boolean;
                    yield return new FormVariable(vars, "WizardItemInCollection");

                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    vars.Type = eDBType.INT;
                    yield return new FormVariable(vars, "WizardItemIndex");
                }
            }

            /* PopOverControlsSDT */
            if (this.UsesPopOver())
            {
                // Pop-over use adds the pop-over controls SDT, its item level and a URL variable.
                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOPopOver", vars);
                yield return new FormVariable(vars, "PopOverControlsSDT");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                VariableUtils.SetSDTType(wp.Model, "SELDAZOPopOver.SELDAZOPopOverItem", vars);
                yield return new FormVariable(vars, "PopOverControlsSDTItem");

                vars = new Jalnora.Genexus.Common.Variable(varsPart);
                // The selected URL is typed by basing it on the GeneXus.Url domain from the active
                // object's model, not by an SDT or a primitive type.
                vars.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(ActiveArtechObject.Model, new QualifiedName("GeneXus", "Url"));
                yield return new FormVariable(vars, "PopOverSelectedUrl");
            }

            // Activity logging applies when the node itself is set to Always, or when any action
            // node from GetActionNodes is set to Always. Values other than Always on every node
            // skip the block.
            if (this.ActivityLogValue == ActivityLogValue.Always || this.GetActionNodes().Any(x => x.ActivityLogValue == ActivityLogValue.Always))
            {
                // The names and SDT types come from ActivityLog.Variables(), so this block yields
                // as many variables as that list holds, typed by SDTName and named by Name.
                foreach (VariableDefinition alv in ActivityLog.Variables())
                {
                    vars = new Jalnora.Genexus.Common.Variable(varsPart);
                    VariableUtils.SetSDTType(wp.Model, alv.SDTName, vars);
                    yield return new FormVariable(vars, alv.Name);
                }
            }
        }
    }
}
