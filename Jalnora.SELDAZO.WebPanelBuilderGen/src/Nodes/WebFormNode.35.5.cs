/*
 * Declares, through attributes on WebFormNode, the web form node and the variables, methods and
 * controls it can generate, each mapped to the name it gets in generated code. It also adds small
 * private predicates over grid, control, filter and action nodes. Most of them delegate to a
 * method or property on the node they are given, and the rest compare its type or an enum value.
 * None keeps state between calls, so they can be called in any order. RemoveRow is the only member
 * that changes anything: it edits the XML tree it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes pair a key with the generated name, such as StepCompleted with
    // WizardStepCompleted or ContextualHelpControlsList with ControlsList, so a key and its
    // emitted name can differ. Three names, the two SELDAZOFilterValuesSDT names and
    // MultipleFilterItem, carry an {InternalName} token and are not fixed text. Method names come
    // in three forms: quoted user events like 'U_OpenPage', a Control.Event pair like
    // PopOver_UC.ActivateComponent, or a GlobalEvents.Name entry.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Single, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Single, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Single, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [MethodDef("ModalEventConfirmed", MethodType_Enum.Single, MethodVisibilityType_Enum.None, "K2BT_ModalWindow.OnConfirm", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns true only when all three tests pass: the control is a grid, add-item is enabled,
        // and its parent is an SDTVariableNode. The && chain short-circuits, so EnableAddItem is
        // read only for grids. For example, an add-item grid whose parent is any other node type
        // gives false here but true in IsGridWithAddItem.
        private bool IsSdtGridWithAddItem(ControlInfoNode c) { 
            return (((((c.ControlType == LanviRaControlType_Enum.Grid) && (c.EnableAddItem))) && ((c.Parent is SDTVariableNode)))) ; 
        }

        // The as cast yields null when the parent is any other type or is null. When
        // IsSdtGridWithAddItem has returned true for the same control, this result is non-null.
        private SDTVariableNode GetParentSdtVariable(ControlInfoNode c) { 
            return c.Parent as SDTVariableNode; 
        }

        // Detaches the node through its parent, so the row leaves the XML document along with its
        // whole subtree. A node with no parent, such as one already removed, has a null
        // ParentNode, and the call then throws NullReferenceException.
        private void RemoveRow(System.Xml.XmlNode deletableRow) { 
            deletableRow.ParentNode.RemoveChild(deletableRow); 
        }

        // Same test as IsSdtGridWithAddItem without the parent check, so it is true for every
        // add-item grid, whatever node holds it.
        private bool IsGridWithAddItem(ControlInfoNode c) { 
            return (((((c.ControlType == LanviRaControlType_Enum.Grid) && (c.EnableAddItem))))) ; 
        }

        // Reads the grid's flag directly. These one-line wrappers give the grid queries a common
        // private form inside this class.
        private bool NeedsSaveGridState(BaseGridNode grid) { 
            return grid.NeedSaveGridState; 
        }

        private bool IncludesRowSelection(BaseGridNode grid) { 
            return grid.ShouldIncludeRowSelection(); 
        }

        private bool GeneratesFilterSummary(BaseGridNode grid) { 
            return grid.ShouldGenerateFilterSummary(); 
        }

        // Returns false at once when no filter summary is generated, and the filters are then
        // never read. Otherwise it searches the descendants of the grid's FiltersNode child
        // selected by ".//Variable". Any stops at the first match. For example, with the summary
        // on and filters of types other and SemanticDateRange in that order, it returns true on
        // the second. The lambda repeats the test in IsSemanticDateRangeFilter.
        private bool HasSemanticDateRangeFilterInSummary(BaseGridNode grid) { 
            if (grid.ShouldGenerateFilterSummary()) { 
                return System.Linq.Enumerable.Any(grid.GetChildByType<FiltersNode>().SelectElements(".//Variable"), filter => (filter is VariableNode) && ((filter as VariableNode).Type == FilterType.SemanticDateRange)); 
            } 
            return false; 
        }

        // The is check fails for null or for any node that is not a VariableNode, so those inputs
        // give false without reading Type.
        private bool IsSemanticDateRangeFilter(BaseDesignerNode filter) { 
            return (filter is VariableNode) && ((filter as VariableNode).Type == FilterType.SemanticDateRange); 
        }

        private bool GeneratesGridViewPersistence(BaseGridNode grid) { 
            return grid.ShouldGenerateGridViewPersistence(); 
        }

        // IsAutomaticActivityLog and IsAutomaticActivityLogAction apply the same comparison and
        // return the same result for every action.
        private bool IsAutomaticActivityLog(ActionNode x) { 
            return x.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Automatic; 
        }

        private bool IsAutomaticActivityLogAction(ActionNode x) { 
            return x.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Automatic; 
        }

        // Delegates to the grid's own check. Unlike HasSemanticDateRangeFilterInSummary, nothing
        // here depends on whether a filter summary is generated.
        private bool IncludesSemanticDateRangeFilter(BaseGridNode g) { 
            return g.IncludesSemanticDateRangeFilter(); 
        }

        // Both conditions must hold. Because of &&, ShouldGenerateRuntimeColumnSelection runs only
        // when runtime column selection is allowed. Its three out collections of attributes,
        // variables and SDT variables are discarded, and only the bool is used. The as cast gives
        // null for a node that is not a GridNode, and the call then throws NullReferenceException.
        private bool GeneratesRuntimeColumnSelection(BaseDesignerNode grid) { 
            IEnumerable<AttributeNode> a;
            IEnumerable<VariableNode> b;
            IEnumerable<SDTVariableNode> c;
            return ((grid as GridNode).GetAllowRuntimeColumnSelectionValue() && ((grid as GridNode).ShouldGenerateRuntimeColumnSelection(out a, out b, out c))); 
        }

        // Uses the same as cast as GeneratesRuntimeColumnSelection, so it too throws
        // NullReferenceException when the node is not a GridNode.
        private bool GeneratesGridConfiguration(BaseDesignerNode grid) { 
            return ((grid as GridNode)).ShouldGenerateGridConfiguration(); 
        }

        // True when no ancestor is a BaseGridNode. A grid nested inside another grid, such as a
        // subgrid in a grid row, is therefore not top level.
        private bool IsTopLevelGrid(BaseGridNode selectedGridNode) { 
            return !selectedGridNode.IsInsideParentType<BaseGridNode>() ; 
        }

        // The same ancestor test applied to a pop-over: one placed anywhere inside a grid is not
        // top level.
        private bool IsTopLevelPopOver(BaseDesignerNode popOver) { 
            return !popOver.IsInsideParentType<BaseGridNode>() ; 
        }
    }
}
