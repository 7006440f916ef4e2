/*
 * Generates the wizard-related source text for a web-form designer node. Each piece appends lines
 * of generated code to a shared StringBuilder rather than returning strings. AppendWizardSDTLoad
 * works in stages. It first collects the wizard SDT field names and the grids to refresh. It then
 * splits the wizard SDT and the SDTs it references into plain and collection lists. Finally it
 * emits the plain variables, plain referenced SDT attributes, layout variables and grids, in that
 * order. The node's location decides which SDT variable name the generated code uses: whether the
 * form sits inside a wizard, or contains a WizardMain element.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Events;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Properties;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Framework.Commands;
    using Jalnora.Common.Framework.EventLog;
    using Jalnora.Common.Framework.FileExtensions;
    using Jalnora.Common.Framework.Options;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.Structure;
    using Jalnora.Common.Properties;
    using Jalnora.Core.UI.Kernel;
    using Jalnora.GXplorer.Common.Services;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Entities;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Objects.Generators;
    using Jalnora.Genexus.Common.Parts.Layout;
    using Jalnora.Genexus.Common.Parts.Layout.AROffline;
    using Jalnora.Genexus.Common.Parts.Layout.Visualizer;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.Genexus.Common.Parts.SDT.AROffline;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelUDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutParts;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.LanviRa.Utils;
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Text;

    // Declares the node kind and the variables, methods and controls the form makes available to
    // generated code; several generated names carry an {InternalName} token, so each variable name
    // is tied to the node that defines it.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Input, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Input, "ServerNowVariable", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.NonOvenrideable,
        "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.NonOvenrideable,
        "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "Refresh", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "ContextHelpUserControl", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Input, "WizardData", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.NonOvenrideable,
        "'U_StartPage'", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Input, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Input, "TrnContextAtt", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.All, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Input, "GridStateKey", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Input, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Input, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Input, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Input, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Input, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Input, "TrnContext", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.NonOvenrideable,
        "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private,
        "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "PopOver_Section", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "PopOver_UC.ActivateComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "PopOver_UC", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Overrideable,
        "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private,
        "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private,
        "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private,
        "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private,
        "'ConfirmYes'", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private,
        "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Input, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.All, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Input, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.All, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.All, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.All, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Input, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.All, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Input, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Input, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.All, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.All, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Input, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Input, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Input, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Input, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Input, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Input, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Input, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Input, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Input, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Input, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Input, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Input, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Input, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Input, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Input, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Input, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Input, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Input, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Input, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
    {
        // Compared against the integer value of each wizard SDT item's Type in
        // GetAllReferencedSDTs; only items whose type equals this value are resolved as references
        // to another SDT.
        private const int StructureItemType = 254;

        /*******************************/
        /******** WIZARD RELATED *******/
        /*******************************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // A form with no WizardMain element gets no wizard start code at all; otherwise the
            // first WizardMain node found writes its own branch code into the same builder.
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.setWizardBranchRelatedCode(sb);
            }
        }

        // Counts every WizardMain element anywhere below this node, while GetWizardMainNode only
        // returns the first one; with two such elements this returns 2 but only the first is ever
        // used for generation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Int32 GetWizardNodesQuantity()
        {
            return SelectElements<WizardMainNode>("//WizardMain").Count();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            // The as-cast yields null both when no WizardMain element exists and when the first
            // match is not a WizardMainNode, so callers must null-check.
            return SelectFirstElement("//WizardMain") as WizardMainNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName()
        {
            // Resolution order matters. A form that is itself a wizard step uses its own
            // WizardMainSDT property. A form hosting a WizardMain element uses that element's
            // WizardSDT property. Any other form gets null. GetWizardMainNode runs its search
            // twice on the second branch.
            if (IsInsideWizard())
                 return (string)this["WizardMainSDT"];
            else if (GetWizardMainNode() != null)
                return (string)GetWizardMainNode()["WizardSDT"];
            else
                return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            // Emits nothing outside a wizard. For example, with WizardMainSDT "StepData" and
            // WizardData "Json", it writes "&StepData.FromJSon(&Json)", so the step rebuilds its
            // SDT from the serialized wizard data when it starts.
            if (IsInsideWizard())
                AppendLineAndTabs(sb, "&" + (string)this["WizardMainSDT"] + ".FromJSon(&" + (string)this["WizardData"] + ")");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            // Both collections start empty and are filled only by GetWizardSDTFields; the second
            // holds internal names of grids to refresh.
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<string> gridsInPlainLayoutToRefresh = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, gridsInPlainLayoutToRefresh);
            // Plain variables are emitted before any SDT splitting because this step only needs
            // the field names.
            AppendPlainVariablesWizardSDTLoad(sb, collectionFields);
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            // The return value is ignored here; the method's effect is filling both lists, with
            // the plain list always starting with the wizard SDT itself.
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
            AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
            // Layout variables use both the field names and the plain references, so this step
            // must run after GetAllReferencedSDTs.
            AppendPlainLayoutVariablesWizardSDTLoad(sb, collectionFields, plainSDTReferences);
            // The grid-refresh list, not the field list, is passed as the grids step's
            // collectionFields argument, so only grids named in it are loaded from attributes or
            // variables.
            AppendGridsVariablesWizardSDTLoad(sb, gridsInPlainLayoutToRefresh, collectionSDTReferences);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            // Rebuilds the same field and grid lists as AppendWizardSDTLoad, so the refresh set
            // always matches what the load step uses.
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<string> gridsInPlainLayoutToRefresh = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, gridsInPlainLayoutToRefresh);
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

            // Walks every grid in the form and writes a refresh line for each one collected as
            // needing it; grids not in the list produce no output.
            foreach (BaseGridNode columnNode in SelectGrids())
            {
                // Membership is tested by InternalName, but the emitted line uses Name; a grid
                // named "Orders" produces "OrdersGrid.Refresh()".
                if (gridsInPlainLayoutToRefresh.Contains(columnNode.InternalName))
                    AppendLineAndTabs(sb, columnNode.Name + "Grid" + ".Refresh()");
            }
        }
        /***************************************/
        /******** PRIVATE AUXILIAR METHODS *******/
        /***************************************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences,
            BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            // The wizard SDT is assumed to exist here; its structure is dereferenced below without
            // a null check.
            SDT sdt = this.GetMainWizardSDT();

            // The wizard SDT goes in first with an empty item name, ahead of any referenced SDT,
            // so later steps see the main SDT as the first plain entry.
            plainSDTReferences.Add(new ReferencedSDT("", sdt));

            // Get all the referenced SDTs used in the wizard SDT
            foreach (SDTItem item in sdt.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                // Items that are themselves collections are skipped regardless of their type, so a
                // collection of a referenced structure lands in neither list.
                if (!item.IsCollection)
                {
                    if ((int)item.Type == StructureItemType)
                    {
                        // Get the referenced SDT
                        SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(item, this.FormDesignerPart.Model);
                        // References the model cannot resolve are skipped silently instead of
                        // failing generation.
                        if (referencedSDT != null)
                        {
                            // The referenced SDT's own root decides the list. An item "Customer"
                            // pointing at a plain SDT goes to the plain list. An item "Lines"
                            // pointing at an SDT whose root is a collection goes to the collection
                            // list. Both entries keep the item's name.
                            if (!referencedSDT.SDTStructure.Root.IsCollection)
                            {
                                plainSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
                            }
                            else
                            {
                                collectionSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
                            }
                        }
                    }
                }
            }
            // Returns the same instance the caller passed in, already filled, rather than a new
            // collection.
            return plainSDTReferences;
        }

        // Grid type decides the loading path. SDT-based grids always load from the collection SDT
        // references. Any other grid loads only when its InternalName appears in collectionFields.
        // Grids matching neither case emit nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode columnNode in SelectGrids())
            {
                if (columnNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Receives the whole collection reference list; finding the matching SDT for
                    // this grid is left to the called method.
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, columnNode, referenceCollectionSDT);
                }
                else if (collectionFields.Contains(columnNode.InternalName))
                {
                    // Passes along the same list that qualified the grid, so the called method
                    // sees every selected name, not only this grid's.
                    AppendGridsAttVarsWizardSDTLoad(sb, columnNode, collectionFields);
                }
            }
        }

    }
}
