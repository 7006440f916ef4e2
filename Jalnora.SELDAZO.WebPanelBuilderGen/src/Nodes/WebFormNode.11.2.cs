/*
 * Builds the source text of the generated object's Start event by appending statements to one
 * StringBuilder in a fixed order. GenerateStartEvent first adds the Start code that comes from the
 * layout, then follows one of two paths depending on whether the root node is a layout form, and
 * finishes both paths with dynamic layout code. The layout path emits security, theme, grid,
 * wizard, filter, context, confirm, separator, collection view, popover, activity log and grid
 * settings code. The other path initializes grids, attributes and variables, wraps page opening in
 * a check for a GET request, and then calls StartPage. Two helpers let every CollectionView node
 * under the form append its own code, one for Start and one for Refresh.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef begins with a key string, and the generator code
    // passes such keys to GetControlName and GetMethodName, for example "OpenPage", "StartPage",
    // "ModalWindow" and "ConditionalConfirmDialog". Several VariableDef names contain an
    // {InternalName} placeholder inside the string itself.
    [ControlDef("ModalWebComponent", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OnClient, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.OnClient, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OnClient, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.OnClient, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OnClient, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OnClient, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.OnClient, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, @"Start")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.OnClient, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.OnClient, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientOnly, "'U_StartPage'")]
    [MethodDef("OpenPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientOnly, "'U_OpenPage'")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh")]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible=false, CaptionProperties="Title")]
    [MethodDef("TransactionConfirmedGlobalEvent",  MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, @"GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Others, ControlVisibilityType_Enum.Always, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientOnly, "'U_WizardConfirm'",true)]  
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnCancelClicked", true)]    
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnOKClicked", true)]    
    [MethodDef("RefreshPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientOnly, "'U_RefreshPage'")]    
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OnClient, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.OnClient, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.OnClient, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OnClient, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.All, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.OnClient, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.OnClient, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OnClient, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.OnClient, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OnClient, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.All, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.OnClient, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OnClient, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.OnClient, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OnClient, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OnClient, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OnClient, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.All, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.OnClient, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OnClient, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.OnClient, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.All, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OnClient, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.All, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.All, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OnClient, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.OnClient, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.All, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.OnClient, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.OnClient, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.All, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.OnClient, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.OnClient, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.OnClient, "GridConfiguration", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm        
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sbStart;
            sbStart = new StringBuilder();
            // Code supplied by the layout comes before every generated statement, in both
            // branches.
            AppendEventCodeFromLayout(sbStart, "Start");
            
            // Decides on the instance's root node cast to WebFormNode. If the root node is of
            // another type, the cast yields null and IsLayoutForm receives null.
            bool isLayoutForm = IsLayoutForm(this.Instance.RootNode as WebFormNode);

            if (isLayoutForm)
            {
                // The start and end object security calls, the second at the end of this branch,
                // enclose most of the branch. Keep them paired and in this order when adding code
                // between them.
                AppendStartObjectSecurityCode(sbStart);

                // Theme change code is emitted only when MustChangeTheme, given the KB object and
                // the Theme and MasterPage property values, returns true.
                if (MustChangeTheme(this.Instance.KBObject, ThemeProperty.GetValue(this.Instance.Properties), MasterPageProperty.GetValue(this.Instance.Properties)))
                {
                    AppendChangeThemeCode(sbStart, this.Instance.KBObject);
                }

                AppendInitializeGridRowsPerPageCode(sbStart);

                // Wizard main and step code is appended in every layout form. The wizard SDT load
                // below is added only when IsInsideWizard holds.
                AppendWizardMainStartCode(sbStart);
                AppendWizardStepStartCode(sbStart);
                if ((IsInsideWizard()))
                {
                    AppendWizardSDTLoad(sbStart);
                }

                // OpenPage is called after the wizard setup and before the filter, grid and
                // context initialization that follows.
                sbStart.AppendLine("Do " + GetMethodName("OpenPage"));

                AppendStartEventFiltersAndGridInitializationCode(sbStart);

                AppendStandaloneActionStartEventInitializationCode(sbStart);

                AppendContextInitializationCode(sbStart);

                // When a conditional confirm exists, the generated Start hides the dialog,
                // emitting "<control name>.Visible=False" with the name resolved from the
                // "ConditionalConfirmDialog" key.
                if (HasConditionalConfirm())
                {
                    sbStart.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sbStart);

                AppendAttributesSectionsInitializationCode(sbStart);

                AppendCollectionViewInitializationCodeStartEvent(sbStart);

                // PopOver code is emitted only when the form has popover controls, so forms
                // without them get no popover statements in Start.
                if (HasPopOverControls())
                {
                    AppendPopOverControlsCode(sbStart);
                }

                // Activity log code is added with the form's own ObjectName, before the security
                // section is closed.
                AppendActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ObjectName, sbStart);

                AppendEndObjectSecurityCode(sbStart);

                // Grid settings initialization comes after the security section has closed.
                AppendGridSettingsInitializationCode(sbStart);

                // Only forms containing a control with add item get this code. It receives the
                // resolved names of the modal window and the modal web component controls.
                if(ContainsSELDAZOControlWithAddItem())
                {
                    AppendGHControl(sbStart, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                }
            }
            else
            {
                // In the non-layout branch, confirm, grid, attribute, multiple selection, variable
                // and standalone action initialization is emitted before the GET check, so in the
                // generated event it runs whatever the request method.
                InitializeConditionalConfirm(sbStart);

                CodeGridsInitialization(sbStart);
                CodeAttributesInitialization(sbStart);
                AppendMultipleSelectionInitializationCode(sbStart);
                CodeVariablesInitialization(sbStart);

                AppendStandaloneActionStartEventInitializationCode(sbStart);

                // Emits "If <HttpRequest reference>.Method = HttpMethod.Get". Everything up to the
                // "EndIf" below runs only for GET requests, so on a POST the security check,
                // OpenPage, the grid variable initialization and the activity log are skipped.
                sbStart.AppendLine("If " + StandardVariables.HttpRequest.Reference + ".Method = HttpMethod.Get");
                AppendStartObjectSecurityCode(sbStart);
                sbStart.AppendLine("Do " + GetMethodName("OpenPage"));

                // Each grid returned by SelectGrids appends its AppendInitializeVariableWithOC
                // code inside the GET block. With no grids, nothing is appended here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                        grid.AppendInitializeVariableWithOC(sbStart);
                }

                AppendActivityLogStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ObjectName, sbStart);

                AppendEndObjectSecurityCode(sbStart);
                sbStart.AppendLine("EndIf");

                // StartPage is called after the EndIf, so unlike OpenPage it runs for every
                // request method.
                sbStart.AppendLine("Do " + GetMethodName("StartPage"));
            }

            // Both branches end with the dynamic layout code for "Start", appended after
            // everything else.
            AppendDynamicLayoutStandardCode(sbStart, "Start");

            return sbStart.ToString();
        }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AppendCollectionViewInitializationCodeStartEvent(StringBuilder sbStart)
            {
                foreach (CollectionViewNode collectionViewInGrid in this.SelectElements<CollectionViewNode>("//CollectionView"))
                {
                    collectionViewInGrid.AppendInitializableCollectionCode(sbStart);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AppendCollectionViewInitializationCodeRefreshEvent(StringBuilder sbStart)
            {
                foreach (CollectionViewNode collectionViewInGrid in this.SelectElements<CollectionViewNode>("//CollectionView"))
                {
                    collectionViewInGrid.AppendInitializableCollectionViewCodeInRefreshEvent(sbStart);
                }
            }
        }
}
