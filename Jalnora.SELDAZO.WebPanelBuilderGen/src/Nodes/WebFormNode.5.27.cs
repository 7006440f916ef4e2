/*
 * Builds pieces of generated event code for a web form node by appending text to a StringBuilder
 * that the caller passes in and owns, so the caller decides where each piece lands. The methods
 * work independently and share no state apart from the node tree and the name lookups. Some append
 * literal lines, each starting with "\r\n": a call that hides or shows grid columns, an If/Else
 * block for a confirmation table, and a security-check sequence. Others collect descendant Combo,
 * Action and Actions nodes with SelectElements and append whatever each node's Initialize returns
 * for the Refresh or Start event. When there is nothing to emit, a method leaves the builder
 * unchanged.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Package.Generators.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Behavior;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.ContextualHelp;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Editors.ComplexEditors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Properties.TypeConverters;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Editors.DataProviders;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.RunTimeMembers;
using Jalnora.SELDAZO.Common.Helpers.Events;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Collections;
using Jalnora.SELDAZO.Package.Generators.WebPanel;
using Jalnora.SELDAZO.Common.Helpers.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes give the node its declared variables, controls and methods. The first
    // argument is the logical key, such as "ActivityList", "ConfirmationRequired" or
    // "TableConditionalConfirm", and the methods below pass those keys to GetVariableName and
    // GetControlName. The fourth argument of a VariableDef or ControlDef is a generated name,
    // which can hold an {InternalName} placeholder, as in "MultipleFilterItem_{InternalName}".
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo", true)]
    [MethodDef("OpenPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Code update for dynamic grids in runtime

        // Appends a call to the grid's HideShowColumns method, but only for a GridNode that allows
        // run-time selection and has at least one hideable column.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Because || short-circuits, the cast to GridNode is evaluated only once the is-check
            // has passed. Any other BaseGridNode, and a GridNode without run-time selection,
            // returns with nothing appended.
            if (!(baseGridNode is GridNode) || !((GridNode)baseGridNode).AllowsRunTimeSelection())
            {
                return;
            }

            // The three sequences are filled by GetHideableColumns through out parameters and are
            // never assigned before that call.
            IEnumerable<AttributeNode> attributeNodes;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sdtVariableNodes;
            ((GridNode)baseGridNode).GetHideableColumns(out attributeNodes, out variableNodes, out sdtVariableNodes);

            // A single non-empty kind is enough. With zero attributes, zero variables and one SDT
            // variable the condition is true and the call is emitted. With all three empty,
            // nothing is added.
            if (!attributeNodes.IsEmpty() || !variableNodes.IsEmpty() || !sdtVariableNodes.IsEmpty())
            {
                // Emits "Do " followed by exactly the text GetMethodCode returns for
                // "HideShowColumns", on a new line.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodCode("HideShowColumns"));
            }
        }

        #endregion Code update for dynamic grids in runtime

        #region Code update for conditional confirmation variables

        // When HasConditionalConfirm is true, emits a generated If/Else/EndIf block that shows or
        // hides TableConditionalConfirm according to the run-time value of the
        // ConfirmationRequired variable. Otherwise it appends nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The condition tests the variable's run-time value, so the visible state is
                // decided each time the generated code runs, not while the code is being
                // generated.
                sb.AppendFormat("\r\nIf &{0} = True", GetVariableName("ConfirmationRequired"));
                // The body lines start with a tab so they sit indented under the generated If.
                sb.AppendFormat("\r\n\t{0}.Visible = True", GetControlName("TableConditionalConfirm"));
                // ConfirmationSubId is hidden in both branches, so it never shows on the page.
                sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableName("ConfirmationSubId"));
                // The Else branch is the mirror case: when ConfirmationRequired is not True the
                // confirmation table is hidden.
                sb.Append("\r\nElse");
                sb.AppendFormat("\r\n\t{0}.Visible = False", GetControlName("TableConditionalConfirm"));
                sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableName("ConfirmationSubId"));
                sb.Append("\r\nEndIf");
            }
            return;
        }
        #endregion Code update for conditional confirmation variables

        #region Code update for action combos
        /// <summary>
        /// Generates the code for combo's with actions
        /// </summary>
        /// <param name="sb">string builder which have current code</param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            // Visits every Combo descendant of this node. The foreach casts each selected element
            // to ComboNode, so an element of another type would throw InvalidCastException.
            foreach (ComboNode comboNode in base.SelectElements(".//Combo"))
            {
                // Combos without actions are skipped, so they add no initialization text here.
                if (!ComboNodeHelper.HasComboActions(comboNode))
                {
                    continue;
                }
                // Passes an empty string, Event_Type.Refresh, another empty string and null, then
                // appends the returned text unchanged. Any line breaks between combos must come
                // from Initialize itself.
                sb.Append(comboNode.Initialize("", Event_Type.Refresh, "", null));

            }

        }

        #endregion

        #region Check All Security

        // Emits an authorization check for an activity list, but only when GetSecurityCode returns
        // true. On false, nothing is appended and the two output strings are ignored.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string securityRequired;
            string lastProperty;

            // Called with an empty string and 1. The securityRequired and lastProperty texts it
            // returns are inserted verbatim in the sequence below.
            if (GetSecurityCode("", 1, out securityRequired, out lastProperty, out int SecurityTypeTableLength))
            {
                // Emits an assignment of a new SELDAZOActivityList to the ActivityList variable as
                // the first generated statement, ahead of the securityRequired text and the
                // authorization call that follow.
                sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", securityRequired);
                // Emits the call to SELDAZOIsAuthorizedActivityList with the ActivityList
                // variable, after the securityRequired text and before the lastProperty text.
                // Changing the order of these four appends changes the order of the generated
                // statements.
                sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", lastProperty);
            }
        }

        #endregion

        #region StandAloneActionStartEventInitialization

        // Appends Start-event initialization for all Action descendants first, then for all
        // Actions descendants. Grouped actions therefore come after single actions in the
        // generated text.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            #region Actions initialization START events
            // Each element selected by ".//Action" is cast to IInitialize by the foreach and
            // called with an empty string, Event_Type.Start and two nulls.
            foreach (IInitialize actionNode in base.SelectElements(".//Action"))
            {
                sb.Append(actionNode.Initialize("", Event_Type.Start, null, null));
            }
            #endregion

            #region Action Groups initialization START events
            // Second pass over ".//Actions" elements. It runs only after every single Action has
            // been appended.
            foreach (IInitialize actionGroupNode in base.SelectElements(".//Actions"))
            {
                sb.Append(actionGroupNode.Initialize("", Event_Type.Start, null, null));
            }
            #endregion
        }
        #endregion StandAloneActionStartEventInitialization

        #region StandAloneActionRefreshEventInitialization

        // Refresh-event counterpart of AppendStandaloneActionStartEventInitializationCode. It uses
        // the same two selections in the same order, Action before Actions, and passes
        // Event_Type.Refresh instead of Start.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            #region Actions initialization REFRESH events
            // The foreach casts each ".//Action" element to IInitialize and appends its Refresh
            // initialization text unchanged.
            foreach (IInitialize actionNode in base.SelectElements(".//Action"))
            {
                sb.Append(actionNode.Initialize("", Event_Type.Refresh, null, null));
            }
            #endregion

            #region Action Groups initialization REFRESH events
            // Action groups come second here too, so the Refresh output follows the same order as
            // the Start output.
            foreach (IInitialize actionGroupNode in base.SelectElements(".//Actions"))
            {
                sb.Append(actionGroupNode.Initialize("", Event_Type.Refresh, null, null));
            }
            #endregion
        }
        #endregion StandAloneActionRefreshEventInitialization
    }
}
