/*
 * Part of the WebFormNode class, it decides which extra variable definitions the form needs and
 * answers yes/no questions about what the form contains. Variable lists start empty and grow
 * through chained Union calls. Modal-window definitions are added when
 * ContainsSELDAZODynamiccomboControlWithAddItem reports true. Activity-log variables are added
 * when logging is ON for the form itself or for any action found under its events. Dynamic
 * variables add one wizard SDT item per qualifying grid, but only when the node sits inside a
 * wizard. The remaining helpers query the node tree with path expressions or read form properties,
 * and one picks the layout object that matches the active form generator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Editor.WinForms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Windows.Forms;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using System.Resources;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.Schema;
using Artech.Udm.Framework;
using System.Diagnostics;
using Artech.Udm.Constraints;
using Artech.Architecture.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Common.Helpers.GeneXus.Categorization;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes register each method, control and variable the node works with
    // under a logical name, along with its kind, visibility and the name it maps to. Some mapped
    // names embed an {InternalName} token, such as MultipleFilterItem_{InternalName}.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebServiceEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebServiceEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebServiceEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebServiceEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "Refresh", false)]
    [MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "Start", false)]
    [MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Global, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ModalEventReturnValues", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "Window", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ModalWindowOrigin", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateCollectionItem, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ConfirmMessage", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PrivateCollectionItem, "InCollection", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateCollectionItem, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "HttpRequest", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "Message", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateCollectionItem, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateCollectionItem, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateCollectionItem, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateCollectionItem, "LineSeparatorControlsList", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "WizardItemIndex", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "WizardMainSDT", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "CurrentColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridColumns", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridColumn", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "PopOverSelectedUrl", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ServerNowVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PrivateCollectionItem, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "SavedGridView", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GeneratedAsSDTProperty, "ServerDateVariable", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Builds the form-variable list for the given VariablesPart, converting each definition
        // set with ToFormVariables against that part. The conditions here must stay in step with
        // the parameterless GetVariables overload, or the two lists will disagree.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // A zero-capacity list gives Union something to chain onto. When neither condition
            // below holds, the caller receives this empty sequence rather than null.
            IEnumerable<FormVariable> funcs = new List<FormVariable>(0);
            if (ContainsSELDAZODynamiccomboControlWithAddItem())
            {
                // Union drops items that compare equal, so a definition produced twice appears
                // only once in the result.
                funcs = funcs.Union(ModalWindowHelper.GetVariableDefinitions(this.Model).ToFormVariables(varsPart));
            }


            // The || short-circuits, so GetActionNodes is not walked when the form's own setting
            // is already ON. Any stops at the first action whose ActivityLogValue() is ON.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.ON ||
               GetActionNodes().Any(x => x.ActivityLogValue() == LanviRa.Utils.ActivityLogValue.ON) )
            {
                funcs = funcs.Union(ActivityLog.Variables().ToFormVariables(varsPart));
            }

            return funcs;
        }

        // Same decisions as the VariablesPart overload, but it returns the raw VariableDefinition
        // objects without converting them to form variables.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> funcs = new List<VariableDefinition>(0); 

            if (ContainsSELDAZODynamiccomboControlWithAddItem())
            {
                funcs = funcs.Union(ModalWindowHelper.GetVariableDefinitions(this.Model));
            }

            // Activity-log variables are needed if either the whole form or a single action has
            // logging ON. For example, a form set to OFF with one ON action still gets them.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.ON ||
              GetActionNodes().Any(x => x.ActivityLogValue() == LanviRa.Utils.ActivityLogValue.ON))
            {
                funcs = funcs.Union(ActivityLog.Variables());
            }
            return funcs;
        }

        // Lazy iterator over every action of every event. Each call to Any or foreach re-walks
        // AllEvents from the start, since nothing is cached.
        private IEnumerable<ActionNode> GetActionNodes()
        {
            foreach (BaseUINode eventNode in this.AllEvents)
            {
                // Events without an ActionsNode are skipped, so a form with no actions yields an
                // empty sequence.
                ActionsNode act = eventNode.ActionsNode;
                if (act != null)
                {
                    // The foreach casts each child to ActionNode, so any child of a different type
                    // would throw InvalidCastException here.
                    foreach (ActionNode action in act.ChildNodes)
                    {
                        yield return action;
                    }
                }
            }
            yield break;
        }
        #region Web Form Specific

        // Delegates to the first child node. It relies on the node having at least one child,
        // because FirstChild is dereferenced directly.
        private string GetAbstractPopOverControls()
        {
            BaseDesignerNode baseNode = this.FirstChild;
            return baseNode.GetPopOverControls();
        }

        // Returns extra variable definitions that depend on the form's contents. Outside a wizard
        // the returned collection is empty.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

            if (this.IsInsideWizard())
            {
                BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
                BaseCollection<string> fieldsWithWizardPatternToEnable = new BaseCollection<string>();
                // Fills both collections. fieldsWithWizardPatternToEnable is then used to decide
                // which grids need a selection variable.
                this.GetWizardSDTFields(wizardSDTFields, fieldsWithWizardPatternToEnable);

                // Covers Grid, FreeStyleGrid and LayoutGrid nodes at any depth, including grids
                // nested inside other grids.
                foreach (BaseGridNode gridNode in SelectGrids())
                {
                    if (this.ShouldGenerateSelectionInitialization(gridNode, fieldsWithWizardPatternToEnable))
                    {
                        // The internal name and the pattern name come out identical. For a grid
                        // named Grid1, both are WizardSDT_Grid1, and the variable is created as an
                        // SDT property.
                        string sdtItemInternalName = this.GetWizardSDTItemInternalName(gridNode.InternalName);
                        string sdtItemFullPatternName = this.GetWizardSDTItemPatternName(gridNode.InternalName);
                        VariableDefAttribute wizardItem = new VariableDefAttribute(sdtItemInternalName, VariableVisibilityType_Enum.GeneratedAsSDTProperty,
                            sdtItemFullPatternName, true);
                        variables.Add(wizardItem);
                    }
                }
            }
            return variables;
        }

        // Prefixes the grid name with WizardSDT_, so Orders becomes WizardSDT_Orders. It must keep
        // producing the same string as GetWizardSDTItemPatternName, because GetDynamicVariables
        // passes both into the same VariableDefAttribute.
        public string GetWizardSDTItemInternalName(string sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }

        // Uses the same WizardSDT_ prefix as the internal-name helper. If one prefix changes, the
        // other must change with it.
        public string GetWizardSDTItemPatternName(string sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }

        // True as soon as one Action node has its Confirm attribute set to Conditional. The
        // expression starts with // rather than the .// used by the other selectors in this class.
        internal bool HasConditionalConfirm()
        {
            return this.SelectSingleNode("//Action[@Confirm = \"Conditional\"]") != null;
        }

        // Asks each grid in turn whether it includes a semantic date range filter. Any returns on
        // the first grid that does, and an empty form gives false.
        private bool IncludesSemanticDateRangeFilter()
        {
            return this.SelectGrids().Any(g => g.IncludesSemanticDateRangeFilter());
        }

        // Only nodes matched by .//Grid that are actually GridNode instances are checked. Any
        // other type turns into false through the ?? operator.
        private bool FoundGridWithRuntimeSelection()
        {
            return this.SelectElements(".//Grid").Any(grid =>
            {
                IEnumerable<AttributeNode> grdAttList;
                IEnumerable<VariableNode> grdVarList;
                IEnumerable<SDTVariableNode> grdSDTVarList;

                // The attribute, variable and SDT-variable lists filled through the out parameters
                // are discarded. Only the boolean result decides the match.
                return ((grid as GridNode)?.ShouldGenerateRuntimeColumnSelection(out grdAttList, out grdVarList, out grdSDTVarList) ?? false);
            });
        }

        // Same pattern as FoundGridWithRuntimeSelection. A .//Grid match that is not a GridNode
        // counts as false, and the first grid with a configuration ends the search.
        private bool FoundGridWithGridConfiguration()
        {
            return this.SelectElements(".//Grid").Any(grid =>
            {
                return (grid as GridNode)?.HasGridConfiguration() ?? false;
            });
        }

        internal bool HasSmoothUX()
        {
            // An ordinal, case-sensitive string comparison. A missing value, or a different
            // spelling such as "Smooth", gives false.
            return this.PropertiesObject.GetPropertyValue<string>("WebUX") == "SMOOTH";
        }

        internal bool HasAutomaticRefresh()
        {
            // True only when AUTO_REFRESH holds exactly VARS_CHANGE. Any other value, including
            // null, means the form does not refresh automatically on variable changes.
            return this.PropertiesObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
        }

        private IEnumerable<BaseGridNode> SelectGrids()
        {
            // The | in the expression unites three element kinds into one query, and the typed
            // overload returns them as BaseGridNode.
            return this.SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
        }

        private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
        {  
            // Keeps only the outermost grids. For example, a Grid placed inside a FreeStyleGrid is
            // dropped, because it has a BaseGridNode ancestor, while the FreeStyleGrid stays.
            return SelectGrids().Where(selectedGridNode => !(selectedGridNode.IsInsideParentType<BaseGridNode>()));
        }

        internal LayoutObject GetLayoutObject()
        {
            // The STANDARD generator uses LayoutObject, and any other generator uses
            // ResponsiveLayoutObject. If the chosen reference is null, the ?. yields null.
            // Otherwise GetTarget resolves it against the node's Model. The explicit cast throws
            // if the resolved target is not a LayoutObject.
            return (LayoutObject)(this.WebFormGenerator == WebFormGenerators_Enum.STANDARD ? this.LayoutObject : this.ResponsiveLayoutObject)?.GetTarget(this.Model);
        }
        #endregion // Web Form specific

    }
}
