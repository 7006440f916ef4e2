/*
 * Builds source text for the generated web panel's events by appending lines to StringBuilders:
 * the refresh code for SDT-based grids, the parameter lists of the two modal global events, and
 * the wizard start, load and grid-refresh snippets. The wizard helpers find the WizardMain node
 * with SelectNode or SelectElements on "//WizardMain" and read its properties. Variable names such
 * as WizardMainSDT and WizardData come from this node's own property values. AppendWizardSDTLoad
 * and AppendRelatedGridRefreshInWizard fill the same field and referenced-SDT collections through
 * GetWizardSDTFields and GetAllReferencedSDTs. The first turns them into load statements; the
 * second turns them into grid Refresh calls.
 */
using System;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.ToolsApi;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Repositories;
using System.Collections.Generic;
using Artech.Udm.Framework;
using System.Linq;
using Artech.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Repositories;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes give each variable, method and control a defined name. Code below refers to
    // several of them by that name: GetPropertyValueStr reads ModalEventProgramName,
    // ModalEventReturnValues, WizardMainSDT and WizardData, and GetMethodParameters matches
    // TransactionConfirmedGlobalEvent and ModalCancelledGlobalEvent against a method's
    // DefinedName.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("TrnContext",                   VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Message",                      VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContextAtt",                VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ActivityList",                 VariableVisibilityType_Enum.Public,  "ActivityList", true)]
    [VariableDef("Guid")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridStateKey",                 VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("MultiRowCurrentIndex",         VariableVisibilityType_Enum.Public,  "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection",                 VariableVisibilityType_Enum.Public,  "InCollection", true)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("Window",              VariableVisibilityType_Enum.Private, "Window", false)]

    [VariableDef("GridState",        VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue",        VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardItemIndex",        VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection",        VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("SavedGridView",       VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable",  VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]

    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("GridColumn",       VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ColumnTitle",      VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault",      VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)] 
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]   // List of contextual help controls

    [VariableDef("ConfirmMessage",           VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]                                      
	[VariableDef("AttributeName",             VariableVisibilityType_Enum.Private, "AttributeName", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)] // GRID COLUMNS SDT
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)] // GRID COLUMNS SDT
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)] // GRID CONFIGURATION SDT

    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)] // GRID COLUMNS

    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("StartPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("Start", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]

    [ControlDef("ModalWindow", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
                              IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                              INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        // Appends the refresh lines for one grid. The custom-code call is always written. The SDT
        // reload part is written only when three guards pass in order: the grid is an SDTGrid, it
        // can reload its SDT, and AttachSessionInQueryViewer is true.
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
       {  
             // This comes before the guards, so grids of every type get the custom-code call even
             // when the early returns skip the rest.
             AppendCallCustomCodeMethod(sbRefresh, baseGridNode);

             // Grids that are not based on an SDT stop here, after their custom-code call.
             if (baseGridNode.GetGridType() != BaseGridNode.GridType_Enum.SDTGrid)
                return;

             if (!baseGridNode.CanReloadSDT())
                 return;

             // When this flag is false, no reload code and no trailing blank line are written.
             bool mustAttachSessionCode = baseGridNode.GetProperty<bool>("AttachSessionInQueryViewer");

             if (!mustAttachSessionCode)
                  return;

             // For example, a UserSDTLoad value of LoadItems produces the line "Do LoadItems". A
             // null or empty value produces no call, but the blank line below is still appended.
             string userSDTLoad = baseGridNode.GetProperty<string>("UserSDTLoad");
             if (!string.IsNullOrEmpty(userSDTLoad))
                sbRefresh.AppendLine("Do "+userSDTLoad); //generate a call if there's an user sub to load sdt's

             // This blank line is only reached when all three guards have passed.
             sbRefresh.AppendLine(); //appending a line for cleaning
        }
        #region IMethodsGenerator Members
        // Matches DefinedName case-insensitively. If the two properties hold ProgName and RetVals,
        // TransactionConfirmedGlobalEvent yields "&ProgName, &RetVals" and
        // ModalCancelledGlobalEvent yields "&ProgName". Each name gets its own ampersand prefix,
        // and the pair is separated by ", ".
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (method.DefinedName.EqualsCI("TransactionConfirmedGlobalEvent"))
                return "&" + GetPropertyValueStr("ModalEventProgramName") + ", &" + GetPropertyValueStr("ModalEventReturnValues");
            else if (method.DefinedName.EqualsCI("ModalCancelledGlobalEvent"))
                return "&" + GetPropertyValueStr("ModalEventProgramName");

            // Any other defined name gets null instead of an empty string.
            return null;
        }

        // Returns false for every method, whatever its name.
        public bool KeepUserParameters(MethodDefAttribute method) { return false; }
        #endregion

        #region Private Methods

        // Passes the builder to the WizardMain node so it can write its own start code. When the
        // panel has no such node, nothing is appended.
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
                wizardMainNode.AppendStartCode(sb);
        }


        // Counts every node matched by "//WizardMain". GetWizardMainNode, by contrast, returns a
        // single result from SelectNode.
        internal int GetWizardNodesQuantity()
        {
            return (from wizardMainNode in SelectElements<WizardMainNode>("//WizardMain") select wizardMainNode).Count<WizardMainNode>();
        }

        // The as cast gives null when nothing matches or when the match is not a WizardMainNode.
        // Callers check for null before using the result.
        internal WizardMainNode GetWizardMainNode()
        {
            return SelectNode("//WizardMain") as WizardMainNode;
        }

        // Chooses the wizard SDT variable name in order of precedence. Inside a wizard it is this
        // node's WizardMainSDT property. Otherwise it is the WizardSDT property of the WizardMain
        // node. When neither applies, or WizardSDT is not a string, it is null.
        private string GetWizardSDTVariableName()
        {
            if (IsInsideWizard())
            {
                return GetPropertyValueStr("WizardMainSDT");
            }

            WizardMainNode wizardMain = GetWizardMainNode();
            if (wizardMain != null)
            {
                return wizardMain.GetProperty("WizardSDT") as string;
            }

            return null;
        }


        // Only inside a wizard, writes the statement that fills the main SDT from the serialized
        // wizard data. If the properties hold MainSDT and Data, the line is
        // "&MainSDT.FromJSon(&Data)". Outside a wizard nothing is appended.
        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (IsInsideWizard())
            {
                sb.AppendLine("&" + GetPropertyValueStr("WizardMainSDT") + ".FromJSon(&" + GetPropertyValueStr("WizardData") + ")");
            }
        }

        // Writes the wizard SDT load statements in a fixed order: plain fields first, then plain
        // referenced SDTs, then plain layout variables, then grid fields and grid SDTs.
        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            BaseCollection<string> plainAttributesToLoad           = new BaseCollection<string>();
            BaseCollection<string> gridAttributesToLoad           = new BaseCollection<string>();

            // Fills both collections in one pass. Fields that belong to grids or multirows go into
            // the second one.
            GetWizardSDTFields(plainAttributesToLoad,gridAttributesToLoad);
            AppendPlainVariablesWizardSDTLoad(sb,plainAttributesToLoad);          // Fields to load that don't belong to grids/multirows

            BaseCollection<ReferencedSDT> plainReferencedSDTsToLoad = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> gridReferencedSDTsToLoad  = new BaseCollection<ReferencedSDT>();

            // Splits the referenced SDTs the same way: those holding only attributes go into the
            // first list and those tied to grids go into the second.
            GetAllReferencedSDTs(plainReferencedSDTsToLoad,gridReferencedSDTsToLoad);

            AppendPlainAttributesSDTWizardSDTLoad(sb,plainReferencedSDTsToLoad);  // Referenced SDT to load that include ONLY attributes (no grids or multirows)
            // This step uses both the plain fields and the plain referenced SDTs, so it needs the
            // results of both collection calls above.
            AppendPlainLayoutVariablesWizardSDTLoad(sb,plainAttributesToLoad,plainReferencedSDTsToLoad);
            AppendGridsVariablesWizardSDTLoad(sb,gridAttributesToLoad,gridReferencedSDTsToLoad);          // SDT and fields to load that pertain to a grid/multirow

        }


        // Rebuilds the same four collections that AppendWizardSDTLoad uses, so the grids refreshed
        // here line up with the grid variables that the load code changes.
        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            BaseCollection<string> allAttributesToLoad           = new BaseCollection<string>();
            BaseCollection<string> allGridAttributesToLoad       = new BaseCollection<string>();

            GetWizardSDTFields(allAttributesToLoad,allGridAttributesToLoad);

            BaseCollection<ReferencedSDT> allReferencedSDTsToLoad      = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> allGridReferencedSDTsToLoad  = new BaseCollection<ReferencedSDT>();

            GetAllReferencedSDTs(allReferencedSDTsToLoad, allGridReferencedSDTsToLoad);

            // We force a refresh to the grids whose variable is loaded from the wizard SDT
            // (these variables would have been changed by the SDT load)
            foreach (BaseGridNode grid in SelectGrids())
            {
                // A grid is refreshed only when its SDT variable name is among the grid fields
                // loaded from the wizard SDT. For example, a grid whose GetSDTVariableName returns
                // Items is refreshed only if Items was collected. Every other grid is skipped.
                if (!allGridAttributesToLoad.Contains(grid.GetSDTVariableName()))
                    continue;

                // The control name comes from the grid's "Grid" property, so a grid control named
                // GridItems produces "GridItems.Refresh()".
                sb.AppendLine(SUR.GetPropertyValue(grid,"Grid")+".Refresh()");
            }
        }
        #endregion
    }
}
