/*
 * Describes a web-form root node to the designer framework and supplies the data its generators
 * ask for. The attribute stack declares the variables, events, user methods and controls the node
 * contributes. The class body holds fixed identifier strings for those events and methods, plus a
 * value resolver for the activity-log property. It also implements several interfaces: parm-rules
 * text is stored through IRulesGenerator, commands are built from the node's WebForm, and pop-over
 * controls and the preview window are delegated to helpers. The wizard SDT child node is looked up
 * lazily and cached on first read.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using System.IO.Compression;
using Artech.Architecture.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Logging;
using Artech.Genexus.Common.Parts.Preview;
using LanviRa.Resources.Widgets;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node is registered under "WebForm" with a WebPanel icon from the Icons resource type,
    // its internal name hidden, and its caption taken from the Title property. The attributes down
    // to the class declaration are metadata on the same class. Each VariableDef pairs a key with a
    // visibility and a generated name. The K2BFilterValuesSDT, K2BFilterValuesSDTItem and
    // MultipleFilterItem names carry an {InternalName} token, while every other name is a fixed
    // literal. MethodDef entries split into Event and User types, and each user method's generated
    // name is a quoted 'U_...' literal.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]


    //Local variables

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType.Inherited, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Inherited, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Local, "AttributeName", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Local, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Inherited, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Local, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType.Local, "Window", false)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Inherited, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Local, "ControlsListItem", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Local, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Local, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Local, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Local, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Local, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Local, "GridConfiguration", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Local, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType.Inherited, "InCollection", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Local, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Local, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Local, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Local, "ModalEventProgramName", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Local, "ModalWindowOrigin", true)]
    [VariableDef("Message", VariableVisibilityType.Local, "Message", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Inherited, "MultiRowCurrentIndex", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Local, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Local, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Local, "PopOverSelectedUrl", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Local, "SavedGridView", true)]
    
    [VariableDef("StepCompleted", VariableVisibilityType.Local, "WizardStepCompleted", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType.Local, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Local, "ServerNowVariable", true)]

    [VariableDef("TrnContext", VariableVisibilityType.Local, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Local, "TrnContextAtt", false)]
    
    [VariableDef("GridState", VariableVisibilityType.Inherited, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Local, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Local, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType.Local, "WizardData", true)]

    [VariableDef("WizardMainSDT", VariableVisibilityType.Local, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Local, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Local, "WizardItemInCollection", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Inherited, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Local, "LineSeparatorControlsListItem", true)]

    //Methods

    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.PublicOverride, "Refresh", false)]
    [MethodDef("Start", MethodType.Event, MethodVisibilityType.PublicOverride, "Start", false)]

    [MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType.User, MethodVisibilityType.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType.User, MethodVisibilityType.Public, "'U_OpenPage'", false)]

    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Private, "'ConfirmYes'", true)]
    [MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.PublicOverride, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.PublicOverride, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.PublicOverride, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.PublicOverride, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.PublicOverride, "PopOver_UC.ClearComponent", true)]

    //Controls
    [ControlDef("ModalWebComponent", ControlType.Public, ControlVisibilityType.User, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType.Public, ControlVisibilityType.User, "K2BT_ModalWindow", true)]

    [ControlDef("PopOverUserControlName", ControlType.Public, ControlVisibilityType.User, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.Public, ControlVisibilityType.User, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType.Public, ControlVisibilityType.User, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Public, ControlVisibilityType.User, "Table_LineSeparator_ContextHelp_Container", true)]

    [ControlDef("ButtonConfirmNo", ControlType.Public, ControlVisibilityType.User, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType.Public, ControlVisibilityType.User, "I_ButtonConfirmYes", true)]
    [ControlDef("TableConditionalConfirm", ControlType.Public, ControlVisibilityType.User, "TableConditionalConfirm", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType.Public, ControlVisibilityType.User, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType.Public, ControlVisibilityType.User, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType.Public, ControlVisibilityType.User, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Public, ControlVisibilityType.User, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Public, ControlVisibilityType.User, "LineSeparatorUserControl", true)]

    public partial class WebFormNode
        : BaseDesignerRootNode
            , IVariablesGenerator
            , IMethodsGenerator
            , IWebFormGenerator
            , IRulesGenerator
            , IVariablesDefinitionGenerator
            , IGetCommands
            , INodeGetDefaultValue
            , IAbstractWebFormGenerator
            , ISelectWebFormGenerator
            , INodeIsVisibleProperty
            , ILanviRaPreview
            , LayoutNodes.IHTMLFormProcessor
            , IDynamicVariablesGenerator
            , Common.Helpers.PopOver.IPopOverGenerator
            , Jalnora.SELDAZO.Common.IForm
    {
        // Supplies the activity-log property's value list. Every member passes straight through to
        // LanviRa.Utils.ActivityLog, so name/value mapping stays identical wherever activity-log
        // values are resolved.
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            /// <summary>
            /// Needs no state of its own, so every instance of the resolver gives the same answers.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
            }

            public string GetNameFromValue(object value)
            {
                return LanviRa.Utils.ActivityLog.GetNameFromValue(value);
            }

            public object GetValueFromName(string name)
            {
                return LanviRa.Utils.ActivityLog.GetValueFromName(name);
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // The owner argument PropertiesOwner.WebFormImplementation is the only thing this
                // resolver adds to the shared call, so the value list is requested on behalf of a
                // web form implementation rather than another owner kind.
                return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.WebFormImplementation);
            }
        }


        #region ThemeParameters
        // Holds the same literal as the generated name in the PopOverSection ControlDef,
        // "PopOver_Section", so a rename has to change both places to keep them matching.
        static string popoverSectionControlName = "PopOver_Section";
        #endregion

        #region Generate Parm Rules info

        // Holds whatever text was last passed to SetParmRulesInfo. It is null until that call
        // happens, and a later call replaces the earlier value rather than appending to it.
        private string _parmRulesInfo;

        // Implemented explicitly, so it is reachable only through an IRulesGenerator reference.
        // Called before any set, it returns null.
        string IRulesGenerator.GetParmRulesInfo()
        {
            return this._parmRulesInfo;
        }

        // Overwrites the stored text unconditionally, so passing null clears it.
        void IRulesGenerator.SetParmRulesInfo(string rulesInfo)
        {
            this._parmRulesInfo = rulesInfo;
        }

        #endregion

        #region IGetCommands Members

        // Builds commands only when the node's underlying object is a WebForm. Otherwise it
        // returns null, not an empty sequence, so callers must check for null before enumerating.
        IEnumerable<Command> IGetCommands.GetCommands()
        {
            // The as-cast yields null both when GetObjectBase returns null and when it returns
            // some other object type; both cases end at the null return below.
            WebForm formObject = this.GetObjectBase() as WebForm;
            if (formObject != null)
            {
                return this.DefaultCommands(formObject);
            }
            return null;
        }

        #endregion

        #region ActivateComponent Event
        // The identifier fields below are public static readonly, assigned once when the type
        // initializes. Other code reads them through the class name. Some are hex strings and
        // others are readable tokens; they are used as given.
        public static readonly string activateComponentId = "A4F76E8A908346D5AAA23FEF514BC452";
        #endregion

        #region ConfirmNo Event

        // Pairs with the ConfirmNo event declared by MethodDef, which also has a ButtonConfirmNo
        // control.
        public static readonly string confirmNoId = "460D78D68BA1466E93BD2D6B98065D3F";
        #endregion

        #region ConfirmYes Event
        // Pairs with the ConfirmYes event and its ButtonConfirmYes control.
        public static readonly string confirmYesId = "9914ADF7C26045F3B7A43F9078017681";
        #endregion

        #region PopOverActivateComponent Event
        // Id for the PopOverActivateComponent event, which the MethodDef binds to
        // PopOver_UC.ActivateComponent.
        public static readonly string popOverActivateComponentId = "345C70F8B89347E2BDC2C9277D6CD19D";
        #endregion

        #region PopOverClearComponent Event
        // Id for the PopOverClearComponent event, bound to PopOver_UC.ClearComponent.
        public static readonly string popOverClearComponentId = "5CB9CC7F09FB4EC3981DD228F98F9DEF";
        #endregion

        #region Refresh Event
        // Id for the Refresh event, one of the two events (with Start) declared PublicOverride
        // without a quoted name.
        public static readonly string refreshId = "WRefreshGUID";
        #endregion

        #region ModalWindowCloseEvent

        // Id for ModalWindowCloseEvent, bound to K2BT_ModalWindow.OnClose.
        public static readonly string modalWindowCloseEventId = "KMODALWINDOWCLOSE";
        #endregion

        #region ModalCancelledGlobalEvent

        // Id for ModalCancelledGlobalEvent, bound to GlobalEvents.K2BT_ModalCancelled.
        public static readonly string modalCancelledGlobalEventId = "KMODALCANCELLEDGLOBAL";
        #endregion

        #region TransactionConfirmedGlobalEvent

        // Id for TransactionConfirmedGlobalEvent, bound to GlobalEvents.K2BT_ModalConfirmed
        // despite the transaction wording in the field name.
        public static readonly string transactionConfirmedGlobalEventId = "KMODALCONFIRMEDGLOBAL";
        #endregion


        #region Start Event
        // Id for the Start event.
        public static readonly string startId = "STARTGUID";
        #endregion

        #region GlobalWizardConfirm Event

        // Id for the private GlobalWizardConfirm event bound to GlobalEvents.K2B_WizardConfirm.
        public static readonly string globalWizardConfirmId = "GLOBALWIZARDCONFIRMEVENTGUID";
        #endregion

        #region UserWizardConfirm User

        // UserWizardConfirm carries two distinct ids: this readable one and the userCode one
        // below.
        public static readonly string userWizardConfirmId = "USERWIZARDCONFIRMEVENTGUID";

        // Second id for the same user method, named for its code. Keeping it separate from
        // userWizardConfirmId lets the method and its code be told apart.
        public static readonly string userCodeWizardConfirmId = "1390F520829343B0B72A1D33EC9F670C"; 
        #endregion

        #region U_RefreshPage

        // U_RefreshPage follows the same two-id pattern: this one for the method,
        // uCodeRefreshPageId for its code.
        public static readonly string urefreshPageId = "UREFRESHPAGE";

        // Code id for U_RefreshPage. It must differ from urefreshPageId for the pair to stay
        // distinguishable.
        public static readonly string uCodeRefreshPageId = "WeburefreshpageGuid";
        #endregion
        #region U_StartPage

        // Method id for U_StartPage, paired with uCodeStartPageId below.
        public static readonly string ustartPageId = "USTARTPAGE";

        // Code id for U_StartPage.
        public static readonly string uCodeStartPageId = "WebustartpageGuid";
        #endregion
        #region U_OpenPage

        // Method id for U_OpenPage, paired with uCodeOpenPageId below.
        public static readonly string uopenPageId = "UOPENPAGE";

        // Code id for U_OpenPage.
        public static readonly string uCodeOpenPageId = "WebuopenpageGuid";
        #endregion

        #region ControlsActionsProcedures
        //Method for TabClicked
        public static readonly string tabClickedId = "MTABCLICKED";
        // A second tab-click id with its own string, so it never coincides with tabClickedId.
        public static readonly string tabClickedIdDialogInner1 = "MTABCLICKEDDIALOGINNER1";


        //Method for DropDownClick
        public static readonly string dropDownClickId = "75BFF06650C246E3BF3A6B7ABBE1473E";

        //Method for ButtonClick
        public static readonly string buttonClickId = "MBUTTONCLICK";
        // This and the next two fields are button-click variants, one per grid action named in the
        // field: toggle columns, save grid view and restore the default grid view. Each has its
        // own string, distinct from buttonClickId.
        public static readonly string buttonClickIdToggleColumns = "TOGGLECOLUMNS";
        // Save-grid-view variant of the button-click id.
        public static readonly string buttonClickIdSaveGridView = "K2BSAVEGRIDVIEW";
        // Restore-default-grid-view variant of the button-click id.
        public static readonly string buttonClickIdRestoreDefaultGridView = "K2BRESTOREDEFAULTGRIDVIEW";


        //Method for images
        public static readonly string imageClickId = "MIMAGECLICK";
        // Grid variant of the image-click id, a separate string from imageClickId.
        public static readonly string imageClickIdGrid = "MIMAGECLICKGRID";


        //Method for open window
        public static readonly string openWindowId = "69543D8F89B04432A6298CE16B2E858A";
        #endregion

        #region IPopOverGenerator
        // Holds no logic here: it passes this node and the given model to PopOverHelper and
        // returns that helper's sequence as is.
        IEnumerable<Common.Helpers.PopOver.AbstractPopOverControl> Common.Helpers.PopOver.IPopOverGenerator.GetAbstractPopOverControls(KBModel kbmodel)
        {
            return Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, kbmodel);
        }
        #endregion

        #region Wizard SDT

        // Backing cache for WizardMainSDT. It stays null until a read finds a WizardMainNode
        // child.
        private WizardMainNode _wizardSDT;

        // Looks up the wizard child lazily on first read and returns the cached node afterwards.
        public WizardMainNode WizardMainSDT
        {
            get
            {
                //Load only first time
                if (_wizardSDT == null)
                {
                    // If no WizardMainNode child exists, the field stays null, so every later read
                    // repeats this search and returns null.
                    _wizardSDT = this.FindChildNode<WizardMainNode>();
                    // LoadStructure runs only when the found child already has an SDT. The child
                    // is cached either way, so a node cached with a null SDT is not loaded again
                    // by later reads.
                    if (_wizardSDT != null && _wizardSDT.SDT!=null)
                    {
                        _wizardSDT.LoadStructure();
                    }
                }
                return _wizardSDT;
            }
        }

        #endregion

        #region Preview with Args


        // Explicit implementation that hands the provider instance to the editor UI's static
        // GetPreviewWindow and returns its window unchanged.
        LanviRa.Utils.Preview.LanviRaPreviewWindow LanviRa.Utils.Preview.ILanviRaPreviewProvider.GetPreviewWindow(LanviRa.Utils.Preview.LanviRaPreviewProvider instance)
        {
            return global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(instance);
        }
        #endregion
    }
}
