using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonFunctions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.DesignerNodes;
using Artech.Packages.Genexus.Common.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Exceptions;
using System.Windows.Forms;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.ModalDialog;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ConfirmationHelper;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.MasterPage;
using Jalnora.SELDAZO.Common.Helpers.ContextualHelp;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ModalDialog;
using Artech.Common.Helpers.Structure;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Control, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Control, "WizardStepCompleted", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Control, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Control, "ServerNowVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Control, "GridStateFilterValue", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Control, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Control, "WizardItemIndex", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Control, "ModalEventProgramName", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Control, "GridStateKey", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Control, "SavedGridView", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Control, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Control, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Control, "ControlsListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Control, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Control, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Control, "TrnContextAtt", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Control, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Session")]
    [VariableDef("Message", VariableVisibilityType_Enum.Control, "Message", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Control, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Control, "GridColumn", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Control, "PopOverSelectedUrl", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Control, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Control, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Control, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Control, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Control, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Control, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Control, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Control, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Control, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Control, "PopOverControlsItem", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Control, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Control, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Control, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Control, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Control, "GridColumns", true)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,ISelectWebFormGenerator,INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            // Emits Start-event code so each grid resumes the page size saved for this program
            // (&PgmName). Grids that are not dynamic with a data provider are skipped entirely.
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (!IsDynamicGridWithDataProviderSelected(grid))
                {
                    continue;
                }

                // Emits a call that loads the saved rows-per-page for this grid into the
                // RowsPerPage variable and sets the RowsPerPageLoaded flag. The grid name is
                // passed as a quoted literal, so it must be the control name as it appears in the
                // generated code.
                AppendLine(sb, "SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + (string)grid.GetProperty("Grid") + "\", &" + grid.GetPropertyValueString("RowsPerPage") + ", &" + grid.GetPropertyValueString("RowsPerPageLoaded") + ")");
                // When nothing was saved for this grid, the flag stays false and the generated
                // code falls back to the grid's design-time default. The If, assignment and EndIf
                // lines must be emitted together, or the generated source will not parse.
                AppendLine(sb, "If not &" + grid.GetPropertyValueString("RowsPerPageLoaded"));
                AppendLine(sb, string.Format("&{0} = {1}", grid.GetPropertyValueString("RowsPerPage"), grid.GetDefaultRowsPerPage()));
                AppendLine(sb, "EndIf");

                if (grid.HasGridSettings() && grid.IncludesRowsPerPageSetting())
                {
                    // Copies the effective page size into the grid-settings variable so the
                    // settings panel opens showing the value in use. This runs after the fallback
                    // so it never copies an unset value.
                    AppendLine(sb, "&" + grid.GetPropertyValueString("GridSettingsRowsPerPage") + " = &" + grid.GetPropertyValueString("RowsPerPage"));
                }

                // Only grids with a base table or SDT grids get their Rows property set here.
                // Other dynamic grids with a data provider stop after loading the setting.
                if (grid.GridType != BaseGridNode.GridType_Enum.WithBaseTable && grid.GridType != BaseGridNode.GridType_Enum.SDTGrid)
                {
                    continue;
                }

                // Applies the page size to the grid control. Because this comes last, the control
                // gets either the saved value or the default, never an uninitialized one.
                AppendLine(sb, grid.GetProperty("Grid") + ".Rows = &" + grid.GetPropertyValueString("RowsPerPage"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            // Line separator user controls are initialized only for the LayoutGeneXusX form
            // generator. Other generators get no start code from this method.
            if (WebFormGenerator != WebFormGenerators_Enum.LayoutGeneXusX)
                return;
            // The absolute path matches LineSeparator nodes anywhere in the document, not only
            // under this form. The cast assumes every match is a LineSeparatorNode.
            foreach (var child in SelectElements("//LineSeparator"))
            {
                AppendLineSeparatorUserControlCode((LineSeparatorNode)child, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (var child in SelectElements(".//Attributes"))
            {
                var attributesNode = (AttributesNode)child;

                // Outside a master page, only Attributes nodes nested in a contextual help node
                // get a load call. In a master page every Attributes node does.
                if (!IsMasterPage && attributesNode.GetParent<ContextualHelpNode>() == null)
                    continue;

                // Attributes nodes with no structure are skipped, because they have nothing to
                // load on refresh.
                if(attributesNode.Structure==null)
                    continue;

                AppendLine(sbRefresh, "Do " + attributesNode.GetDoStatement("&UserSDTLoad", null));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // An SDT grid backed by a data provider is filled by that provider, so no refresh code
            // is emitted for it. Other SDT grids first refresh their column variables.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                if (SDTGridNode.IsDataProviderOrHasDataProvider(baseGridNode))
                {
                    return;
                }
                else
                {
                    AppendRefreshColumnsVariablesForSDT(sbRefresh,baseGridNode);
                }
            }

            // When the grid already has a user-defined SDT load, the generated Do call is skipped.
            // This keeps the load from being emitted twice.
            if (HasUserSDTLoad(baseGridNode))
            {
                return;
            }

            AppendLine(sbRefresh, "Do " + baseGridNode.GetDoStatement("&UserSDTLoad", null));
            return;
        }

        #region IWebGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // The attribute's string conversion yields the method key, which is compared against
            // the names declared in the MethodDef attributes on this class.
            string methodName = (string)method;

            // The modal-cancelled global event receives only the program name, so the handler can
            // tell which modal window was closed.
            if (methodName == "ModalCancelledGlobalEvent")
            {
                return "&" + GetVariableName("ModalEventProgramName");
            }
            else if (methodName == "TransactionConfirmedGlobalEvent")
            {
                // The modal-confirmed event also receives the return values from the modal. Its
                // parameter order must match the global event's signature.
                return "&" + GetVariableName("ModalEventProgramName")  +", &"+ GetVariableName("ModalEventReturnValues");
            }
            // Returning null means every other method is generated without parameters.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Parameters the user added to generated methods are never kept, so the generator
            // always fully defines the signatures.
            return false;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // A form without a WizardMain node gets no wizard start code. If there are several
            // such nodes, only the first is used.
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
                GenerateCodeForWizardMainStructure(wizardMainNode, sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            // Counts every WizardMain node in the document. Callers can use the result to detect
            // more than one wizard, since only the first is ever processed.
            return SelectElements("//WizardMain").Count();
        }

        /// <summary>
        /// Retrieves the WizardMain node of the WebForm.
        /// </summary>
        /// <returns>WizardMainNode Node</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            // The "as" cast returns null, rather than throwing, when there is no match or the
            // match is of another node type.
            return SelectElements("//WizardMain").FirstOrDefault() as WizardMainNode;
        }
    }
}
