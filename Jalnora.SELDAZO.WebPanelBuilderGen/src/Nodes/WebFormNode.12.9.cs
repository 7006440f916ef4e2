/*
 * Part of a partial class for the root node of a web-form designer tree. It builds text for the
 * form's generated event code, mostly through AppendRefreshLine. Class-level attributes declare
 * the variables, events and controls the form can own. The refresh helper adds loading, clearing,
 * paging and empty-result lines for grids backed by an SDT. The process members supply extra
 * parameters for two global events. The wizard helpers find the WizardMain node in the tree and
 * emit its standalone code and the step that restores the wizard SDT from JSON.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using LanviRa.Resources;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.ObjClass;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Pattern;
using Artech.Common.Properties;
using Artech.Common.Helpers.Xaml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Abstractions;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Udm.Framework.Handlers;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.ComboBoxes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Packages.Editors.UI.ControlHelpers;
using Jalnora.SELDAZO.Common.Helpers.HTML;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.GridNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Translator;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessRuleNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind "WebForm" with its icon and takes the caption from the Title
    // property. Each following VariableDef, MethodDef and ControlDef pairs a property name that
    // code reads through Get<string> with a default generated name. Some default names carry an
    // {InternalName} placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
   
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotRequired, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator , IForm
    {
        #region Refresh

        // Adds refresh code for one grid, but only when it is an SDT grid whose SDT the user does
        // not load; any other grid adds nothing. Lines go into sbRefresh in a fixed order: blank
        // line, optional filter-summary call, SDT load call, optional grid clear, optional
        // result-visibility block, optional no-results toggle, optional paging update. The
        // no-results test reads the SDT's Count, so it has to come after the load call in the
        // emitted code. Every name written is read from the grid node's properties.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
            {
                if (!IsSDTLoadedByUser(baseGridNode))
                {
                    // Blank line that separates this grid's block from earlier refresh code.
                    sbRefresh.AppendLine();
                    // The summary call is emitted only when the grid has combo filters.
                    if (HasComboFilters(baseGridNode))
                    {
                        AppendRefreshLine(sbRefresh, "Do " + baseGridNode.Get<string>("UpdateFilterSummary"));
                    }
                    // Each call is written as "Do <name>", where the name is the grid's
                    // UserSDTLoad property, so the generated code runs that routine.
                    AppendRefreshLine(sbRefresh, "Do " + baseGridNode.Get<string>("UserSDTLoad"));
                    // Clear code is added only when a grid control is visible in the filters and
                    // the user does not clear the grid themselves, so the grid is not cleared
                    // twice.
                    if (IsAnyGridControlVisibleInFilters(baseGridNode) && !IsGridClearedByUser(baseGridNode))
                    {
                        baseGridNode.AppendGridClearCode(sbRefresh);
                    }
                    // Only grids that use footer paging get the result-visibility block, and it
                    // follows its own blank line.
                    if (IsUsingFooterPagingNEW(baseGridNode))
                    {
                        sbRefresh.AppendLine();
                        baseGridNode.AppendResultVisibilityCode(sbRefresh);
                    }
                    // With CurrentPage "PageNo", SDTVariable "Items" and table "NoResults", the
                    // lines below emit "If &PageNo = 1 and &Items.Count = 0", then
                    // "NoResults.Visible = True", "Else", "NoResults.Visible = False", "EndIf".
                    // The table shows only for an empty first page; an empty later page hides it.
                    if (HasNoResultsFoundTable(baseGridNode))
                    {
                        AppendRefreshLine(sbRefresh, "If &" + baseGridNode.Get<string>("CurrentPage") + " = 1 and &" + baseGridNode.Get<string>("SDTVariable") + ".Count = 0");
                        AppendRefreshLine(sbRefresh, baseGridNode.Get<string>("NoResultsFoundTableName") + ".Visible = True");
                        AppendRefreshLine(sbRefresh, "Else");
                        AppendRefreshLine(sbRefresh, baseGridNode.Get<string>("NoResultsFoundTableName") + ".Visible = False");
                        AppendRefreshLine(sbRefresh, "EndIf");
                    }
                    // Paginated grids end the block with a call to the grid's UpdatePagingControls
                    // routine.
                    if (IsPaginated(baseGridNode))
                    {
                        string lhp = baseGridNode.Get<string>("UpdatePagingControls");
                        AppendRefreshLine(sbRefresh, "Do " + lhp);
                    }
                }
            }
        }
        #endregion


        #region Process

        // Returns the extra parameter text for a method declared by a MethodDef attribute, matched
        // on its PropertyName. TransactionConfirmedGlobalEvent gets two variables: with default
        // names this gives "&ModalEventProgramName, &ModalEventReturnValues".
        // ModalCancelledGlobalEvent gets just the program name. Any other method returns null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            string methodName = null;
            methodName = method.PropertyName;
            if (methodName == "TransactionConfirmedGlobalEvent")
            {
                return "&" + Get<string>("ModalEventProgramName") + ", &" + Get<string>("ModalEventReturnValues");
            }
            if (methodName == "ModalCancelledGlobalEvent")
            {
                return "&" + Get<string>("ModalEventProgramName");
            }

            return null;
        }

        // Returns false for every method, whatever it is passed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region Wizard

        // Asks the WizardMain node to add its standalone method to sb. When the tree has no
        // WizardMain node, sb is left unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.GenerateStandaloneMethod(sb);
            }
        }

        // Counts the elements that the path "//WizardMain" matches.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            // Count() walks the whole selection each time this is called; nothing is cached.
            return SelectElements("//WizardMain").Count();
        }

        // Looks up the node matched by "//WizardMain". The "as" cast gives null both when nothing
        // matches and when the match is not a WizardMainNode, so callers must check for null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            return SelectNode("//WizardMain") as WizardMainNode;
        }
        // Picks the name of the SDT variable that holds the wizard's data. Inside a wizard it is
        // this form's own WizardMainSDT variable. Otherwise it is the WizardMain node's WizardSDT
        // property. With neither, it returns null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName()
        {
            if (IsInsideWizard())
            {
                return Get<string>("WizardMainSDT");
            }
            // GetWizardMainNode runs once for the null check and again for the value, so the tree
            // is searched twice.
            if (GetWizardMainNode() != null) return GetWizardMainNode().Get<string>("WizardSDT");
            return null;
        }

        // For a form inside a wizard, emits one line that fills the wizard SDT from the JSON held
        // in the WizardData variable. With default names the line is
        // "&WizardMainSDT.FromJSon(&WizardData)". Outside a wizard nothing is added.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (IsInsideWizard())
            {
                AppendRefreshLine(sb, "&" + Get<string>("WizardMainSDT") + ".FromJSon(&" + Get<string>("WizardData") + ")");
            }
        }
        #endregion
    }
}
