/*
 * Decides, for a web-form designer node, which variables and methods the generated panel must
 * contain. Variables and Methods are lazy iterators that yield FormVariable and FormMethod entries
 * behind predicate checks. Those checks look at the grids found by SelectGrids, a wizard-step
 * first child, action nodes, activity log and filter settings, the popover control source, and
 * transaction-security controls. Both iterators re-run every check each time they are enumerated,
 * so their output follows the node tree at that moment. The contextual-help and line-separator
 * lookups in the later partial sections behave differently: they cache their first result in
 * fields and return it on every later call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Wizard;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.TypeDescriptor;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DesignSystemCommon;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Filter;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver.ExternalObjectModifier;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Jalnora.SELDAZO.Common.ProcessLogic;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.IntegrationProcedures;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Common.Helpers.PackageResources;
using LanviRa.Resources;
using MultipleOption = Jalnora.SELDAZO.Common.TransactionDesignRules.Properties.MultipleSelectionStyleAsEnum;
using Artech.Common.SQLStatements;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Helpers.Search;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using IK2BDesigner = Jalnora.SELDAZO.Common.IDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WorkWithForWeb;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Globalization;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.Common.KBService;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each MethodDef or VariableDef is the id that Methods looks up with
    // "//MethodDef[@Id='…']". The third argument is the generated name, which the string constants
    // below repeat. For example, the VariableDef id "StepCompleted" carries the name
    // "WizardStepCompleted", the value of STEP_COMPLETED.
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
                       InternalNameVisible = false,
                       CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
                                       IVariablesGenerator,
                                       IMethodsGenerator,
                                       IWebFormGenerator,
                                       IRulesGenerator,
                                       IVariablesDefinitionGenerator,
                                       IGetCommands,
                                       INodeGetDefaultValue,
                                       IAbstractWebFormGenerator,
                                       ISelectWebFormGenerator,
                                       INodeIsVisibleProperty,
                                       ILanviRaPreview,
                                       IHTMLFormProcessor,
                                       IDynamicVariablesGenerator, 
                                       IPopOverGenerator,
                                       IForm
    {

        #region Variables

        // Each value repeats the name given in a VariableDef above and is passed to
        // kbDocument.GetInternalName or VariableExist. Changing one without the matching attribute
        // makes the two refer to different names.
        public static string MULTIPLE_ROW_CURRENT_INDEX = "MultiRowCurrentIndex";
        public static string IN_COLLECTION = "InCollection";
        public static string WIZARD_ITEM_INDEX = "WizardItemIndex";
        public static string WIZARD_DATA = "WizardData";
        public static string WIZARD_MAIN_SDT = "WizardMainSDT";
        public static string WIZARD_ITEM_IN_COLLECTION = "WizardItemInCollection";
        public static string HTTPREQUEST_VARIABLE = "HttpRequest";
        public static string GRIDSTATE_FILTERVALUE_VARIABLE = "GridStateFilterValue";
        public static string STEP_COMPLETED = "WizardStepCompleted";
        public static string TRN_CONTEXT_VARIABLE = "TrnContext";
        public static string TRN_CONTEXT_ATT_VARIABLE = "TrnContextAtt";
        public static string ACTIVITY_LIST = "ActivityList";
        public static string ACTIVITY_LIST_ITEM = "ActivityListItem";
        public static string CONFIRM_MESSAGE = "ConfirmMessage";
        public static string SERVER_NOW_VARIABLE = "ServerNowVariable";
        public static string SERVER_DATE_VARIABLE = "ServerDateVariable";
        public static string CONFIRMATION_REQUIRED = "ConfirmationRequired";
        public static string CONFIRMATION_SUBID = "ConfirmationSubId";
        public static string GRID_STATE = "GridState";
        public static string SAVED_GRID_VIEW = "SavedGridView";
        public static string GRID_STATE_KEY = "GridStateKey";
        public static string SESSION = "Session";
        public static string FILE = "OutFile";
        public static string WZ_ITEM = "WizardItem";
        public static string POPOVER_CONTROLS_SDT = "PopOverControls";
        public static string POPOVER_CONTROLS_ITEM = "PopOverControlsItem";

        //K2BFilterValuesSDT
        public static string VK2BFILTERVALUES_SDT_ITEM = "K2BFilterValuesSDTItem";
        // This form keeps the literal "{InternalName}" placeholder, matching its VariableDef, and
        // Variables passes it to GetInternalName as is. The per-grid names in Variables are
        // instead built by concatenating the base name, QUESTION_BAR_FILTER_NAME_SEPARATOR and
        // grid.InternalName.
        public static string VK2BFILTERVALUES_SDT_ITEM_INTERNAL_NAME = "K2BFilterValuesSDTItem_{InternalName}";
        public static string VMULTIPLEFILTERITEM = "MultipleFilterItem";
        public static string VMULTIPLEFILTERITEM_INTERNAL_NAME = "MultipleFilterItem_{InternalName}";
        public static string VK2BFILTERVALUES_SDT = "K2BFilterValuesSDT";
        public static string VK2BFILTERVALUES_SDT_INTERNAL_NAME = "K2BFilterValuesSDT_{InternalName}";
        public static string MULTIPLE_ADD_LOOP_VARIABLE_PREFIX = "i";
        //Grid Column Configuration
        public static string COLUMN_CONFIGURATION_SELECTEDBYDEFAULT = "GridColumnSelectedByDefault";
        // Same string as GRID_CONFIGURATION_COLUMN. VK2BCURRENT_COLUMN on the next line has the
        // same value as CURRENT_COLUMN.
        public static string COLUMN_CONFIGURATION_GRIDCOLUMN = "GridColumn";
        public static string VK2BCURRENT_COLUMN = "CurrentColumn";
        public static string VK2BGRID_COLUMNS = "GridColumns";
        // Contextual Help
        public static string CONTEXTUAL_HELP_CONTROLS_LIST = "ControlsList";
        public static string CONTEXTUAL_HELP_CONTROLS_LIST_ITEM = "ControlsListItem";

        //Modal
        public static string MODAL_EVENT_RETURN_VALUES = "ModalEventReturnValues";
        public static string MODAL_WINDOW_ORIGIN = "ModalWindowOrigin";
        public static string MODAL_EVENT_PROGRAM_NAME = "ModalEventProgramName";

        public static string WINDOW = "Window";
        public static string MESSAGE = "Message";

        //Grid Configuration
        public static string GRID_CONFIGURATION = "GridConfiguration";
        // Shares the value "GridColumn" with COLUMN_CONFIGURATION_GRIDCOLUMN. In Variables, this
        // one is typed TOKEN_K2BCOLUMN and the other TOKEN_VARCHAR_254.
        public static string GRID_CONFIGURATION_COLUMN = "GridColumn";

        public static string CURRENT_COLUMN = "CurrentColumn";
        public static string COLUMN_TITLE = "ColumnTitle";
        public static string FOUND_COLUMNS = "FoundColumn";

        //Variables 
        public static string VARIABLE_ATTRIBUTE_NAME = "AttributeName";

        //Line Separator
        public static string LINE_SEPARATOR_CONTROLS_LIST = "LineSeparatorControlsList";
        public static string LINE_SEPARATOR_CONTROLS_LIST_ITEM = "LineSeparatorControlsListItem";

        // Read only through OldURI. A non-null value is what makes IsOnUpdateMode true.
        private String _OldURI;
        // OldVariables and OldMethods hand out these list references directly, so callers see, and
        // can change, the same instances.
        private List<String> _oldVariables;
        private List<String> _oldMethods;
        // The readonly modifier fixes only the reference. Callers of MemberContainer can still add
        // to or clear the list.
        private readonly List<String> _MemberContainer = new List<String>();

        // The as-cast yields null when Referenced is not a WizardForm. GetDataPathLocation treats
        // that null as "use WebPath".
        public WizardForm Form
        {
            get
            {
                return Referenced as WizardForm;
            }
        }

        public string OldURI { get { return _OldURI; } }
        // Virtual, so a subclass may decide update mode by some other rule than OldURI being
        // non-null.
        public virtual Boolean IsOnUpdateMode { get { return OldURI != null; } }

        #endregion

        public List<String> OldVariables { get { return _oldVariables; } }
        public List<String> OldMethods { get { return _oldMethods; } }
        public List<string> MemberContainer { get { return _MemberContainer; } }

        public virtual bool HasFilters
        {
            get { return this.SelectSingleElement("/Filters") != null; }
        }

        // The "//" path matches a MultipleSelection element at any depth, not only a direct child.
        public virtual bool HasConditionalConfirm()
        {
            return (this.SelectSingleElement("//MultipleSelection") != null);
        }

        // Checks IsFilterWhitTeam first and scans FilterV2 nodes only when that returns false. A
        // match compares the name taken from a filter's URL property with the postfix of the given
        // path, ignoring case through AreEquals. The loop returns true at the first match; falling
        // out of it returns found, which is false at that point.
        public virtual Boolean IsFilterWhit(String name)
        {
            Boolean found = this.IsFilterWhitTeam(name);
            if (!found)
            {
                foreach (BaseNode node in SelectNodes("/Filters/FilterV2"))
                {
                    if (AreEquals(Utility.GetNameFromUrl(node.GetProperty(GXObjectProperties.URL) as String),
                                       Utility.GetPostfixFromPath(name)))
                        return true;
                }
            }
            return found;
        }

        // Returns true for every node, without looking at its properties.
        public Boolean HasTransactionRange()
        {
            return true;
        }

        // Stops at the first FilterV2 whose URL-derived name equals "GxUserFilter" in any letter
        // case. With no FilterV2 nodes, it returns false.
        public virtual Boolean HasUserFilter()
        {
            foreach (BaseNode node in SelectNodes("/Filters/FilterV2"))
            {
                String filter = Utility.GetNameFromUrl(node.GetProperty(GXObjectProperties.URL) as String);
                if (AreEquals(filter, "GxUserFilter"))
                    return true;
            }
            return false;
        }

        // String.Compare with ignoreCase true and the invariant culture, so "gxuserfilter" and
        // "GxUserFilter" give 0 and count as equal. Two nulls also compare as 0, while a null
        // against any non-null string does not.
        private Boolean AreEquals(String name1, String name2)
        {
            return String.Compare(name1, name2, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        // Wizard membership rests entirely on FoundWizardStep, which looks only at this node's
        // first child.
        public Boolean IsInsideWizard()
        {

            return FoundWizardStep();
        }

        // HasChildren is tested first so FirstChild is never read on an empty node. The is-check
        // guarantees the following as-cast is non-null before ComponentType is read.
        private Boolean FoundWizardStep()
        {
            return (this.HasChildren
                && this.FirstChild is BaseDesignerRootNode
                && (this.FirstChild as BaseDesignerRootNode).ComponentType == K2BItemType.WizardStep);
        }

        // Grids with runtime selection take priority. Outside a wizard the answer is true. Inside
        // one, the answer is true only if no grid uses single or multiple selection and a popover
        // control refers to a variable whose prefixed name matches this grid's PK_FIELD. Otherwise
        // fields receives the WizardData internal name and the answer is false. Without runtime
        // selection, any grid with grid configuration gives true, and everything else gives false.
        public Boolean ShouldGenerateSelectionInitialization(GridNode node, BaseCollection<String> fields)
        {
            if (FoundGridWithRuntimeSelection())
            {
                if (IsInsideWizard())
                {
                    //Si NO tiene Grilla en Modo Edicion de tipo Multiple
                    if (!FoundGridWithMultipleSelection())
                    {
                        //Y tiene memoria en el popover
                        BaseCollection<ControlNode> controls = FoundMultipleSelectionControls();
                        // A null means the node has no popover control source. Control then falls
                        // through to recording WIZARD_DATA.
                        if (controls != null)
                        {
                            //Y el el campo principal no esta en memoria
                            foreach (ControlNode control in controls)
                            {
                                // A hard cast: every popover control is expected to reference a
                                // VariableNode. Any other referenced type throws
                                // InvalidCastException here.
                                VariableNode v = (VariableNode)control.GetReferenced();
                                // The variable name is run through GetWizardSDTItemInternalName
                                // before the case-insensitive comparison. A variable named
                                // "CustomerId" is therefore compared as
                                // SDTTypeDescriptor.PrefixName + STRUCTURE_SEPARATOR +
                                // "CustomerId" against the grid's PK_FIELD value.
                                if (string.Compare(GetWizardSDTItemInternalName((string)v.GetProperty(VariableProperty.Name)),
                                    (String)node.GetProperty(GridProperty.PK_FIELD), true) == 0)
                                    return true;
                            }
                        }
                    }

                    // The only side effect of this method; it happens only on the wizard path that
                    // returns false.
                    fields.AddUnique(kbDocument.GetInternalName(WIZARD_DATA));
                    return false;
                }
                else
                    return true;
            }
            else if (this.FoundGridWithGridConfiguration())
            {
                return true;
            }
            else
                return false;
        }

        // Each of these grid scans returns at the first grid meeting its condition. With no grids,
        // they return false.
        private Boolean FoundGridWithGridConfiguration()
        {
            foreach (GridNode grid in SelectGrids())
                if (grid.HasGridConfiguration)
                    return true;
            return false;
        }

        private Boolean FoundGridWithRuntimeSelection()
        {
            foreach (GridNode grid in SelectGrids())
                if (grid.ShouldUseRuntimeSelection)
                    return true;
            return false;
        }

        private Boolean FoundGridWithMultipleSelection()
        {
            foreach (GridNode grid in SelectGrids())
                if (grid.HasSelectionSingleOrMultiple)
                    return true;
            return false;
        }

        // Returns null, not an empty collection, when there is no popover control source, so
        // callers must test for null before iterating.
        private BaseCollection<ControlNode> FoundMultipleSelectionControls()
        {
            ControlSource popOverControls = PopOverBehavior.GetControlSource(this);
            if (popOverControls == null)
                return null;
            return popOverControls.SelectControls();
        }

        // Yield order is fixed by the sequence of blocks below, and an entry appears only when its
        // block's predicate holds at enumeration time. A FormVariable given a third argument
        // carries that string as its initial value.
        public IEnumerable<FormVariable> Variables
        {
            get
            {
                // Only forms visible at runtime get the HttpRequest variable.
                if (IsVisibleRuntime(RUNTIME_VISIBILITY))
                    yield return new FormVariable(kbDocument.GetInternalName(HTTPREQUEST_VARIABLE),
                                                              TOKEN_HTTPREQUEST);
                yield return new FormVariable(kbDocument.GetInternalName(MULTIPLE_ROW_CURRENT_INDEX), TOKEN_NUMERIC_1);
                // InCollection starts at "0".
                yield return new FormVariable(kbDocument.GetInternalName(IN_COLLECTION), TOKEN_INTEGER, "0");
                yield return new FormVariable(kbDocument.GetInternalName(TRN_CONTEXT_ATT_VARIABLE), TOKEN_VARCHAR_100);

                // A null descriptor means no main wizard SDT, so no SDT-typed TrnContext is
                // yielded here.
                IStructureTypeDescriptor obj = GetMainWizardSDT();
                if (obj != null)
                    yield return new FormVariable(kbDocument.GetInternalName(TRN_CONTEXT_VARIABLE), obj);

                // Search-style grids add a filter-value variable plus one boolean per
                // design-system option variable. Each boolean starts at true.ToString(), which is
                // "True".
                if (SelectGrids().Any(grid => grid is SearchNode || grid is TopSearchNode))
                {
                    yield return new FormVariable(kbDocument.GetInternalName(GRIDSTATE_FILTERVALUE_VARIABLE),
                                                              TOKEN_VARCHAR_60);
                    foreach (VariableDefinition condition in DesignSystemManagement.DefineOptionsCodeVariables())
                        yield return new FormVariable(kbDocument.GetInternalName(condition.Variable), TOKEN_BOOLEAN, true.ToString());
                }

                // Wizard steps get their bookkeeping variables: item index and in-collection start
                // at "0", and step completed starts at "False".
                if (IsInsideWizard())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(WIZARD_ITEM_INDEX),
                                                              TOKEN_NUMERIC_5,
                                                              0.ToString());
                    yield return new FormVariable(kbDocument.GetInternalName(STEP_COMPLETED),
                                                              TOKEN_BOOLEAN,
                                                              false.ToString());
                    yield return new FormVariable(kbDocument.GetInternalName(WIZARD_DATA),
                                                              TOKEN_WIZARD_DATA);
                    yield return new FormVariable(kbDocument.GetInternalName(WIZARD_MAIN_SDT),
                                                              GetMainWizardSDT());
                    yield return new FormVariable(kbDocument.GetInternalName(WIZARD_ITEM_IN_COLLECTION),
                                                              TOKEN_INTEGER,
                                                              0.ToString());
                }

                // Yielded unconditionally. When GetMainWizardSDT returned a descriptor, the same
                // internal name has already been yielded once above, typed with that descriptor.
                yield return new FormVariable(kbDocument.GetInternalName(TRN_CONTEXT_VARIABLE), TOKEN_TRNCONTEXT);

                // GetActionNodes can yield nulls for group children that are not ActionNode, so
                // they are filtered out before MustCreateConfirmVariables. The name lists of all
                // qualifying actions are flattened into one sequence, each name typed
                // TOKEN_VARCHAR_100.
                IEnumerable<IEnumerable<string>> actionVars = GetActionNodes().Where(a => a != null && MustCreateConfirmVariables(a)).Select(a => a.GenerateActionRelatedObjectVariables());
                foreach (string s in actionVars.SelectMany(v => v))
                    yield return new FormVariable(kbDocument.GetInternalName(s), TOKEN_VARCHAR_100);



                // Same gate as the StartPage and ConfirmDialogCancel methods. Inside it,
                // ConfirmationRequired is always yielded with "False", while the other four are
                // yielded only when VariableExist reports them.
                if (ShouldGenerateStartPageGeneralSub())
                {
                    if (VariableExist(CONFIRM_MESSAGE))
                        yield return new FormVariable(kbDocument.GetInternalName(CONFIRM_MESSAGE), TOKEN_VARCHAR_1000);

                    if (VariableExist(SERVER_NOW_VARIABLE))
                        yield return new FormVariable(kbDocument.GetInternalName(SERVER_NOW_VARIABLE), TOKEN_DATETIME);

                    if (VariableExist(SERVER_DATE_VARIABLE))
                        yield return new FormVariable(kbDocument.GetInternalName(SERVER_DATE_VARIABLE), TOKEN_DATE);

                    yield return new FormVariable(kbDocument.GetInternalName(CONFIRMATION_REQUIRED), TOKEN_BOOLEAN, false.ToString());

                    if (VariableExist(CONFIRMATION_SUBID))
                        yield return new FormVariable(kbDocument.GetInternalName(CONFIRMATION_SUBID), TOKEN_INTEGER);
                }

                // Each activity-log property variable is yielded without a type token. Only the
                // list and list-item variables get explicit types, and only when they exist.
                if (IsActivityLogEnabled())
                {
                    IEnumerable<VariableDefinition> activityLogProperties = ActivityLog.Variables();

                    if (VariableExist(ACTIVITY_LIST))
                        yield return new FormVariable(kbDocument.GetInternalName(ACTIVITY_LIST), TOKEN_ACTIVITY_LOG);

                    if (VariableExist(ACTIVITY_LIST_ITEM))
                        yield return new FormVariable(kbDocument.GetInternalName(ACTIVITY_LIST_ITEM), TOKEN_ACTIVITY_LOG_ITEM);

                    foreach (VariableDefinition v in activityLogProperties)
                        yield return new FormVariable(kbDocument.GetInternalName(v.Variable));
                }

                // The is-check is false when GridState is null. GridStateKey is yielded whenever
                // this block runs, and SavedGridView only when some grid asks for grid state.
                if (GridState is GridNode)
                {
                    if (VariableExist(GRID_STATE))
                        yield return new FormVariable(kbDocument.GetInternalName(GRID_STATE), TOKEN_GRID_STATE);
                    yield return new FormVariable(kbDocument.GetInternalName(GRID_STATE_KEY), TOKEN_VARCHAR_60);
                    if (ShouldGenerateGridState())
                        yield return new FormVariable(kbDocument.GetInternalName(SAVED_GRID_VIEW), TOKEN_VARCHAR_60);
                }



                // Session and OutFile are always yielded together, without type tokens.
                if (ShouldGenerateSessionVariable())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(SESSION));
                    yield return new FormVariable(kbDocument.GetInternalName(FILE));
                }

                // Both conditions are needed. The three shared filter variables are yielded once.
                // Each grid with question-bar selectors then adds three more whose names end in
                // the separator plus its InternalName, so a grid named "Grid1" produces
                // "MultipleFilterItem", the separator, then "Grid1".
                if (EnableFilter() && HasRuntimeQuestionBars())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(VK2BFILTERVALUES_SDT), TOKEN_K2BFILTERVALUES);
                    yield return new FormVariable(kbDocument.GetInternalName(VK2BFILTERVALUES_SDT_ITEM_INTERNAL_NAME), TOKEN_K2BFILTERVALUES_ITEM);
                    yield return new FormVariable(kbDocument.GetInternalName(VMULTIPLEFILTERITEM_INTERNAL_NAME), TOKEN_VARCHAR_20);
                    foreach (GridNode grid in SelectGrids())
                    {
                        if (grid.HasQuestionBarFilterSelectors())
                        {
                            yield return new FormVariable(kbDocument.GetInternalName(VMULTIPLEFILTERITEM + Jalnora.SELDAZO.Common.DesignSystemManagement.QUESTION_BAR_FILTER_NAME_SEPARATOR + grid.InternalName), TOKEN_VARCHAR_10);
                            yield return new FormVariable(kbDocument.GetInternalName(VK2BFILTERVALUES_SDT + Jalnora.SELDAZO.Common.DesignSystemManagement.QUESTION_BAR_FILTER_NAME_SEPARATOR + grid.InternalName), TOKEN_K2BFILTERVALUES);
                            yield return new FormVariable(kbDocument.GetInternalName(VK2BFILTERVALUES_SDT_ITEM + Jalnora.SELDAZO.Common.DesignSystemManagement.QUESTION_BAR_FILTER_NAME_SEPARATOR + grid.InternalName), TOKEN_K2BFILTERVALUES_ITEM);
                        }
                    }
                }

                // The trigger is the same search-grid test used earlier for the grid-state filter
                // value.
                if (HasGridWithRuntimeColumnConfiguration())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(COLUMN_CONFIGURATION_SELECTEDBYDEFAULT), TOKEN_BOOLEAN);
                    yield return new FormVariable(kbDocument.GetInternalName(COLUMN_CONFIGURATION_GRIDCOLUMN), TOKEN_VARCHAR_254);
                    yield return new FormVariable(kbDocument.GetInternalName(VK2BCURRENT_COLUMN), TOKEN_VARCHAR_10);
                    yield return new FormVariable(kbDocument.GetInternalName(VK2BGRID_COLUMNS), TOKEN_K2BGRID_COLUMNS);
                    yield return new FormVariable(kbDocument.GetInternalName(VARIABLE_ATTRIBUTE_NAME), TOKEN_VARCHAR_254);
                }

                if (FoundGridWithGridConfiguration())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(GRID_CONFIGURATION), TOKEN_K2BGRID_CONFIGURATION);
                    yield return new FormVariable(kbDocument.GetInternalName(GRID_CONFIGURATION_COLUMN), TOKEN_K2BCOLUMN);
                }

                if (HasContextualHelpControlsInDesign())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(CONTEXTUAL_HELP_CONTROLS_LIST), TOKEN_CONTEXTUALHELPCONTROLLIST);
                    yield return new FormVariable(kbDocument.GetInternalName(CONTEXTUAL_HELP_CONTROLS_LIST_ITEM), TOKEN_CONTEXTUALHELPCONTROLLISTITEM);
                }

                if (IsLineSeparatorHasInDesign())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(LINE_SEPARATOR_CONTROLS_LIST), TOKEN_LINESEPARATORCONTROLLIST);
                    yield return new FormVariable(kbDocument.GetInternalName(LINE_SEPARATOR_CONTROLS_LIST_ITEM), TOKEN_LINESEPARATORCONTROLLISTITEM);
                }

                // Holds when at least one enabled, non-list action without inner actions has a
                // non-empty MODALPROGRAM. The matching modal close, cancel and confirm events in
                // Methods use the same test.
                if (ChildWithModalActionConfigured())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(MODAL_EVENT_RETURN_VALUES), TOKEN_VARCHAR_60);
                    yield return new FormVariable(kbDocument.GetInternalName(MODAL_WINDOW_ORIGIN), TOKEN_VARCHAR_16);
                }

                // Needs both a popover with at least one control and multi-row support. The
                // popover events in Methods need only the first.
                if (HasMultipleSelectionPopOver())
                {
                    yield return new FormVariable(kbDocument.GetInternalName(POPOVER_CONTROLS_SDT), TOKEN_K2BPOPOVER);
                    yield return new FormVariable(kbDocument.GetInternalName(POPOVER_CONTROLS_ITEM), TOKEN_K2BPOPOVER_ITEM);
                }
            }
        }

        // Entries are XPath lookups converted with as, so a yielded value is null when the lookup
        // finds nothing or finds an element that is not a FormMethod. Only the per-grid editing
        // events are null-checked before yielding.
        public IEnumerable<FormMethod> Methods
        {
            get
            {

                // Outside a wizard, on .NET 6, Start is yielded here. The master-page branch below
                // can yield it again in the same enumeration.
                if (!IsInsideWizard() && Utility.IsNET6())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='Start']") as FormMethod;
                }

                // When the module root is a master page, the empty branch suppresses Start if an
                // interceptor exists and ValidationForWeb allows service interception. Otherwise
                // Start collects its user method under this node's InternalName, when Start is
                // found, and is then yielded, even if null.
                ModuleNode moduleRoot = this.GetModuleRootNode();
                if(moduleRoot is MasterPageNode)
                {
                    if (HasInterceptor() && new ValidationForWeb().CheckCanUseServiceIntercept(moduleRoot as MasterPageNode, CurrentBehavior))
                    {
                        
                    }
                    else
                    {
                        FormMethod methodStart = SelectSingleElement("//MethodDef[@Id='Start']") as FormMethod;

                        if (methodStart != null)
                        {
                            methodStart.ColectUserMethod(InternalName);
                        }

                        yield return methodStart;
                    }
                }


                // Grids that cannot generate code are skipped. The method id comes from each
                // grid's editing-event name, and only lookups that found a FormMethod are yielded.
                foreach (GridNode gridNode in SelectGrids())
                {
                    if (!gridNode.CanGenerateCode())
                        continue;
                    String methodId = gridNode.GetEditingEventName();
                    FormMethod editMethod =
                            SelectSingleElement(String.Format("//MethodDef[@Id='{0}']", methodId)) as FormMethod;
                    if (editMethod != null)
                        yield return editMethod;
                }

                yield return SelectSingleElement("//MethodDef[@Id='Refresh']") as FormMethod;//Siempre se tiene que generar

                // RefreshPage and ConfirmDialogOK are yielded unconditionally, like Refresh, with
                // no null check.
                yield return SelectSingleElement("//MethodDef[@Id='RefreshPage']") as FormMethod;

                yield return SelectSingleElement("//MethodDef[@Id='ConfirmDialogOK']") as FormMethod;


                if (ChildWithModalActionConfigured())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='ModalWindowCloseEvent']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='ModalCancelledGlobalEvent']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='TransactionConfirmedGlobalEvent']") as FormMethod;
                }

                // Same gate as the StartPage variable block in Variables.
                if (ShouldGenerateStartPageGeneralSub())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='StartPage']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='ConfirmDialogCancel']") as FormMethod;
                }

                if (IsInsideWizard())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='UserWizardConfirm']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='GlobalWizardConfirm']") as FormMethod;
                }

                // Same search-grid test that adds the grid-state filter value variable.
                if (SelectGrids().Any(grid => grid is SearchNode || grid is TopSearchNode))
                {
                    yield return SelectSingleElement("//MethodDef[@Id='ConfirmYes']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='ConfirmNo']") as FormMethod;
                }

                if (FoundGridWithGridConfiguration())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='SaveGridConfiguration']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='RestoreGridConfigurationToDefault']") as FormMethod;
                }

                // Gated only on the popover having controls; multi-row support is not required
                // here.
                if (FoundUCPopOver())
                {
                    yield return SelectSingleElement("//MethodDef[@Id='PopOverActivateComponent']") as FormMethod;
                    yield return SelectSingleElement("//MethodDef[@Id='PopOverClearComponent']") as FormMethod;
                }
            }
        }

        // Only a parent that is a GxWizardNode is considered. The loop returns on its first
        // iteration, so the result is the parent's first grid, or null when there is no such
        // parent or it has no grids.
        private BaseGridNode GetWizardGrid()
        {
            GxWizardNode pObjParent = Parent as GxWizardNode;

            if (pObjParent != null)
            {
                foreach (BaseGridNode pObjBaseGridNode in pObjParent.SelectGrids())
                {
                    return pObjBaseGridNode;
                }
            }

            return null;
        }

        // Walks a wizard SDT item recursively, adding "internalName" + PropertySeparator + field
        // for each Field item whose flags match pGenType. Code mode uses PromptCode or UpdateCode,
        // Data mode uses PromptData or UpdateData, and any other mode adds nothing. A collection
        // item passes its own prefixed name down as the parent, so "Order" becomes PrefixName +
        // separator + "Order", and its collection items then get PrefixName + separator + that
        // whole string.
        private void GetWizardSDTField(String pParentName, WizardSDTItem pItem, WizardCodeGenerationType_Enum pGenType, ref BaseCollection<String> pFieldCollection)
        {
            String strItemInternalName = this.GetWizardSDTItemInternalName(pParentName);

            if (pItem.IsCollection)
            {
                foreach (WizardSDTItem pObjWizardSDTItem in pItem.CollectionItems)
                {
                    this.GetWizardSDTField(strItemInternalName, pObjWizardSDTItem, pGenType, ref pFieldCollection);
                }
            }
            else
            {
                foreach (WizardItem pObjWizardItem in pItem.Fields)
                {
                    if (pObjWizardItem.ItemType == WizardItemType.Field)
                    {
                        switch (pGenType)
                        {



                            case WizardCodeGenerationType_Enum.Code:
                                if (pObjWizardItem.PromptCode || pObjWizardItem.UpdateCode)
                                {
                                    pFieldCollection.Add(strItemInternalName + ReferenceHelper.References.PropertySeparator + pObjWizardItem.Field);
                                }
                                break;
                            case WizardCodeGenerationType_Enum.Data:
                                if (pObjWizardItem.PromptData || pObjWizardItem.UpdateData)
                                {
                                    pFieldCollection.Add(strItemInternalName + ReferenceHelper.References.PropertySeparator + pObjWizardItem.Field);
                                }
                                break;
                        }
                    }
                }

                // Non-collection items recurse into their sub-items after their own fields, so
                // parent fields come before nested ones in the collection.
                foreach (WizardSDTItem pObjWizardSDTItem in pItem.Items)
                {
                    this.GetWizardSDTField(strItemInternalName, pObjWizardSDTItem, pGenType, ref pFieldCollection);
                }
            }
        }

        // Plain concatenation of the SDT prefix, the structure separator and parentName. A null
        // parentName leaves just the prefix and separator.
        public String GetWizardSDTItemInternalName(String parentName)
        {
            return SDTTypeDescriptor.PrefixName + KnowledgeBaseDocumentStructure.STRUCTURE_SEPARATOR + parentName;
        }

        // Runs only inside a wizard with a wizard node and a main SDT; the SDT descriptor is used
        // only as that gate. Top-level wizard fields feed only pCodeFields, based on their code
        // flags. Every SDT item is then walked twice, once for data fields and once for code
        // fields.
        private void GetWizardSDTFields(BaseCollection<string> pDataFields, BaseCollection<string> pCodeFields)
        {
            if (this.IsInsideWizard())
            {
                GxWizardNode pObjWizardNode = this.GetWizardNode();

                if (pObjWizardNode != null)
                {
                    IStructureTypeDescriptor pObjWizardParameters = pObjWizardNode.GetMainWizardSDT();

                    if (pObjWizardParameters != null)
                    {
                        foreach (WizardItem pObjWizardItem in pObjWizardNode.Items)
                        {
                            if (pObjWizardItem.ItemType == WizardItemType.Field)
                            {
                                if (pObjWizardItem.PromptCode || pObjWizardItem.UpdateCode)
                                    pCodeFields.Add(FormNode.STR_WizardSDT_dot + pObjWizardItem.Field);
                            }
                        }

                        foreach (WizardSDTItem pObjSDTItem in pObjWizardNode.WizardSDT.Items)
                        {
                            this.GetWizardSDTField(pObjSDTItem.Name, pObjSDTItem, WizardCodeGenerationType_Enum.Data, ref pDataFields);
                            this.GetWizardSDTField(pObjSDTItem.Name, pObjSDTItem, WizardCodeGenerationType_Enum.Code, ref pCodeFields);
                        }
                    }
                }
            }
        }

        // Elements matched by XPATH_INLINE_GRID that are not GridNode are skipped. Because this is
        // an iterator, every call re-queries the tree.
        public IEnumerable<GridNode> SelectGrids()
        {
            XmlNodeList pObjXmlNodeList = this.SelectNodesHelper(XPATH_INLINE_GRID);

            foreach (XmlNode pObjNode in pObjXmlNodeList)
            {
                GridNode pObjGridNode = pObjNode as GridNode;

                if (pObjGridNode != null)
                {
                    yield return pObjGridNode;
                }
            }
        }

        // Only direct ActionGroupNode children are opened, and only their direct children are
        // yielded. Children that are not ActionNode come out as null.
        public IEnumerable<ActionNode> GetActionNodes()
        {
            foreach (BaseNode pObjChildNode in ChildNodes)
            {
                if (pObjChildNode is ActionGroupNode)
                {
                    foreach (BaseNode pObjNode in (pObjChildNode as ActionGroupNode).ChildNodes)
                        yield return pObjNode as ActionNode;
                }
            }
        }

        // Always false unless the node runs on the server. Delete actions always qualify, and
        // Individual actions qualify when they have a confirm. Dynamic actions with a confirm
        // qualify on a GridFormNode, or on a non-transaction NewForm whose WEBORWINDOWFORM equals
        // the WEBFORM constant exactly (case-sensitive). Every other combination gives false.
        private Boolean MustCreateConfirmVariables(ActionNode pObjActionNode)
        {
            if (IsRunOnServerNode())
            {
                Boolean blnMustCreateConfirmVariables = false;

                if (pObjActionNode.ActionType == ActionType.Delete ||
                   (pObjActionNode.ActionType == ActionType.Individual && pObjActionNode.HasActionConfirm()))
                {
                    blnMustCreateConfirmVariables = true;
                }
                else if (pObjActionNode.ActionType == ActionType.Dynamic && pObjActionNode.HasActionConfirm())
                {
                    if (BasicNode is GridFormNode)
                    {
                        blnMustCreateConfirmVariables = true;
                    }
                    else if (BasicNode is NewForm && !(BasicNode as NewForm).IsTransactionForm())
                    {
                        String webOrWinForm = pObjActionNode.GetProperty(ActionProperty.WEBORWINDOWFORM) as String;

                        if (webOrWinForm != null && webOrWinForm.Equals(k2bConstants.ApplicationActionConfirm.WEBFORM))
                        {
                            blnMustCreateConfirmVariables = true;
                        }
                    }
                }

                return blnMustCreateConfirmVariables;
            }

            return false;
        }

        // Segmentation is requested only for wizard steps.
        public override bool ShouldIncludeBeSegmented()
        {
            if (IsInsideWizard())
                return true;
            return false;
        }

        // Shared by Variables and Methods, so the StartPage variables and methods appear or
        // disappear together.
        private Boolean ShouldGenerateStartPageGeneralSub()
        {
            return IsVisibleRuntime(RUNTIME_VISIBILITY) && !IsMenuItemForm();
        }

        private Boolean ShouldGenerateGridState()
        {
            foreach (BaseGridNode gridNode in SelectGrids())
                if (gridNode.ShouldGenerateGridState())
                    return true;
            return false;
        }

        public bool IsActivityLogEnabled()
        {
            return ActivityLogValue == ActivityLogValue.Enable;
        }

        #region ISelectWebFormGenerator Members

        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return this.Generator.Value; }
        }

        #endregion

        // True as soon as any grid is a TopSearchNode or SearchNode. This is the same condition as
        // the lambdas used in Variables and Methods.
        private bool HasGridWithRuntimeColumnConfiguration()
        {

            foreach (BaseGridNode pObjBaseGridNode in SelectGrids())
            {

                if (pObjBaseGridNode is TopSearchNode || pObjBaseGridNode is SearchNode)
                {
                    return true;
                }

            }

            return false;
        }

        public bool EnableFilter()
        {
            return this.Filter == FilterWithROFilterActbar.EnableFilter;
        }

        // Bitwise OR of the security attributes of every transaction-security control. For
        // example, one control contributing flag A and another flag B gives A|B. With no such
        // controls, the result stays None, which HasSecurityConfigured reports as false.
        public TransactionSecurityMode GetSecurityMode()
        {
            TransactionSecurityMode transactionSecurityMode = TransactionSecurityMode.None;
            foreach (ControlNode controlNode in GetSecurityNodes())
                transactionSecurityMode |= controlNode.GetTransactionSecurityAttributesAsEnum();
            return transactionSecurityMode;
        }

        public Boolean HasSecurityConfigured()
        {
            return GetSecurityMode() != TransactionSecurityMode.None;
        }

        // Scans Control elements at any depth, skipping anything that is not a ControlNode or is
        // not marked for transaction security.
        public IEnumerable<ControlNode> GetSecurityNodes()
        {
            foreach (BaseNode node in SelectNodes("//Control"))
            {
                ControlNode cnode = node as ControlNode;
                if (cnode == null || !cnode.IsTransactionSecurity())
                    continue;
                yield return cnode;
            }
        }

        // Stops at the first action whose MODALPROGRAM is a non-empty string. A missing or
        // non-string value counts as not configured.
        public Boolean ChildWithModalActionConfigured()
        {
            bool ret = false;
            foreach (ActionNode controlNode in GetModalActionNodes())
            {
                if (controlNode != null)
                {
                    String program = controlNode.GetProperty(ActionProperty.MODALPROGRAM) as String;
                    if (program != null && program.Length > 0)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        // Takes ActionDef elements with no InnerAction descendant, then drops non-ActionNode
        // results, list actions and disabled actions.
        public IEnumerable<ActionNode> GetModalActionNodes()
        {
            foreach (BaseNode node in this.SelectNodes("//ActionDef[not(descendant::InnerAction)]"))
            {
                ActionNode anode = node as ActionNode;
                if (anode == null || anode.ActionType == ActionType.ListAction || !anode.Enabled)
                    continue;
                yield return anode;
            }
        }

        public DataPathLocationTypeAsEnum GetDataPathLocation()
        {
            if (this.Form == null)
                return DataPathLocationTypeAsEnum.WebPath;
            else
                return this.Form.DataPathLocation;
        }

        #region modificacion de popover
        public bool HasMultipleSelectionPopOver()
        {
            return FoundUCPopOver() && FoundMultiRowSupport();
        }

        // Unlike FoundMultipleSelectionControls, a missing control source gives false rather than
        // null. A source with zero controls also gives false.
        private bool FoundUCPopOver()
        {
            ControlSource popOverControls = PopOverBehavior.GetControlSource(this);
            if (popOverControls == null)
                return false;
            return popOverControls.SelectControls().Count > 0;
        }

        public bool FoundMultiRowSupport()
        {
            return FoundGridWithMultiRowSupport() || FoundControlWithMultiRowSupport();
        }

        // A grid supports multiple rows only when it is not single, not grouped and has no paste
        // type.
        private bool FoundGridWithMultiRowSupport()
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (!grid.IsSingle && !grid.IsGrouped && grid.PasteType == GridPaste_Enum.None)
                    return true;
            }

            return false;
        }

        // The XPath pre-selects elements with an Attribute or Variable child whose MultipleSelect
        // is '1'. IsMultipleSelector must then confirm the node.
        private bool FoundControlWithMultiRowSupport()
        {
            foreach (BaseNode node in SelectNodes("//*[Attribute/@MultipleSelect='1' or Variable/@MultipleSelect='1']"))
            {
                ControlNode control = node as ControlNode;
                if (control != null && control.IsMultipleSelector())
                    return true;
            }

            return false;
        }
        #endregion
    }

#region DesignContextualHelp
    public partial class WebFormNode
    {
        /// <summary>
        /// Null means not yet computed. Once built, the list is returned as is on every later call,
        /// so design changes made afterwards are not reflected.
        /// </summary>
        List<ContextualHelpConfigurationNode> _contextualHelpList = null;

        public List<ContextualHelpConfigurationNode> FindContextualHelpPropertiesInDesign()
        {
            if (_contextualHelpList != null)
                return _contextualHelpList;

            _contextualHelpList = new List<ContextualHelpConfigurationNode>();

            {
                // Only RootNode.FirstChild.FirstChild is examined, so the list holds at most one
                // entry. RootNode.FirstChild must be non-null or this line throws
                // NullReferenceException.
                BaseNode contextualHelpConfigurationNode = RootNode.FirstChild.FirstChild;

                if (contextualHelpConfigurationNode != null && contextualHelpConfigurationNode is ContextualHelpConfigurationNode)
                {
                    _contextualHelpList.Add(contextualHelpConfigurationNode as ContextualHelpConfigurationNode);
                }
            }

            return _contextualHelpList;
        } 
    }
    #endregion

#region LineSeparator

    public partial class WebFormNode
    {
        /// <summary>
        /// Same caching rule as the contextual-help list. An empty result is cached too, so later
        /// calls never search again.
        /// </summary>
        List<LineSeparatorPropertiesNode> _ListlineSeparator = null;

        public List<LineSeparatorPropertiesNode> FindLineSeparatorPropertiesInDesign()
        {
            if (_ListlineSeparator != null)
                return _ListlineSeparator;

            _ListlineSeparator = new List<LineSeparatorPropertiesNode>();

            {
                // Collects every LineSeparator element at any depth, keeping only those that are
                // LineSeparatorPropertiesNode, in document order.
                List<BaseNode> listNodes = SelectNodes("//LineSeparator");

                foreach (var lineSeparatorConfigurationNode in listNodes)
                {
                    if (lineSeparatorConfigurationNode != null
                        && lineSeparatorConfigurationNode is LineSeparatorPropertiesNode)
                    {
                        _ListlineSeparator.Add(lineSeparatorConfigurationNode as LineSeparatorPropertiesNode);
                    }
                }
            }

            return _ListlineSeparator;
        }

    }
#endregion

}
