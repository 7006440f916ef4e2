/*
 * These methods write generated event code for a web form node as text into a shared
 * StringBuilder, with one helper per concern: grid paging, restoring a multiple selection,
 * run-time column hiding, the conditional confirm dialog, combo refresh, activity security and
 * action Start initialization. Most helpers first check whether their feature applies and return
 * without touching the builder if not, so a caller can run all of them in a row. Most fragments
 * are written with AppendFormat and a leading line break, so each one starts on its own line and
 * leaves no trailing newline. Variable, control and subroutine names come from the node's
 * GetVariableName, GetControlName and GetMethodName lookups rather than being written literally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Drawing;
using Artech.Common.TextFormat;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts.Visual;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.UDxSupport;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Customizations;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using System.Resources;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicFilter;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayout;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PartProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver.ArrangementComponents;
using Jalnora.SELDAZO.ObjectDesigner.PanelBuilder.PanelElements;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridReconstructor;
using System.ComponentModel.Design;
using Artech.Genexus.Common.Objects.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys that the methods below pass to GetVariableName, GetControlName and GetMethodName,
    // such as ActivityList, ConfirmationRequired, ConfirmationSubId and TableConditionalConfirm,
    // are the first arguments of these attributes. Several generated names, such as
    // SELDAZOFilterValuesSDT_{InternalName}, contain an InternalName placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Request, "TrnContextAtt", false)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Request, "GridStateKey", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Request, "TrnContext", false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Request, "Window", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Request, "Message", false)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Request, "WizardData", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Request, "WizardStepCompleted", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Request, "ServerNowVariable", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Request, "GridStateFilterValue", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Request, "ServerDateVariable", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Request, "ConfirmMessage", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Request, "ControlsListItem", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Request, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Request, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Request, "GridColumn", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Request, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Request, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Request, "AttributeName", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Request, "ColumnTitle", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Request, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameters, "Refresh", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameters, "Start", false)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Request, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Request, "ConfirmationRequired", true)]
    [ControlDefAttribute("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog_Inner", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameters, "PopOver_UC.ClearComponent", true)]
    [ControlDefAttribute("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
    [ControlDefAttribute("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Request, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Request, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Request, "WizardItemInCollection", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Parameters, "PopOver_UC.ActivateComponent", true)]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDefAttribute("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
    [ControlDefAttribute("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
    [ControlDefAttribute("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmYes", true)]
    [ControlDefAttribute("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmNo", true)]
    [ControlDefAttribute("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog", true)]
    [ControlDefAttribute("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'ConfirmYes'", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'ConfirmNo'", true)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Request, "PopOverControls", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Request, "GridColumns", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Request, "CurrentColumn", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Request, "FoundColumn", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Request, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Request, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Emits paging refresh code only for grids that have a base table and paging. Any other
        /// grid type, or a grid without paging, leaves the builder unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.WithBaseTable)
            {
                return;
            }
            if (!baseGridNode.HasPaging)
            {
                return;
            }
            // Without infinite scrolling, the loaded row count is set to 0 and HasNextPage to
            // False before the paging subroutine runs. For a paged base-table grid, that gives two
            // assignment lines and then the Do line. With infinite scrolling on, only the Do line
            // is written.
            if (!baseGridNode.HasInfiniteScrolling)
            {
                // AppendLine ends each assignment with a newline. The Do fragment below still
                // begins with its own line break.
                sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
            }
            sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
        }

        /// <summary>
        /// Restores the multiple selection collection from its XML copy, so the selected items
        /// survive into the refresh. Only a MultipleSelectionNode passes the type test, so a null
        /// or single-selection node emits nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.SelectionNode is MultipleSelectionNode)
            {
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.SelectionNode.GetVariableName("Items"), baseGridNode.SelectionNode.GetVariableName("XMLItems"));
            }
        }

        /// <summary>
        /// Calls the grid's HideShowColumns subroutine only when the grid is a GridNode with
        /// RunTimeSelection on and at least one hideable column exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            GridNode gridNode = baseGridNode as GridNode;
            if (gridNode == null || !gridNode.RunTimeSelection)
            {
                return;
            }
            IEnumerable<AttributeNode> attributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> sdtVariables;
            // Hideable columns come back in three separate groups: attributes, plain variables and
            // SDT variables.
            gridNode.GetHideableColumns(out attributes, out variables, out sdtVariables);
            // The call is skipped only when all three groups are empty. For example, 0 attributes,
            // 0 variables and 2 SDT variables still produce the Do line.
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes)
                && Jalnora.Common.Collections.Enumerable.IsEmpty(variables)
                && Jalnora.Common.Collections.Enumerable.IsEmpty(sdtVariables))
            {
                return;
            }
            sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("HideShowColumns"));
        }

        /// <summary>
        /// Emits nothing unless HasConditionalConfirm reports that the form uses a conditional
        /// confirmation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (!HasConditionalConfirm())
            {
                return;
            }
            // The generated If shows the confirm table when ConfirmationRequired is True and hides
            // it otherwise. ConfirmationSubId is set invisible only in the True branch; the Else
            // branch changes only the table.
            sb.AppendFormat("\r\nIf &{0} = True", GetVariableName("ConfirmationRequired"));
            sb.AppendFormat("\r\n\t{0}.Visible = True", GetControlName("TableConditionalConfirm"));
            sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableName("ConfirmationSubId"));
            sb.Append("\r\nElse");
            sb.AppendFormat("\r\n\t{0}.Visible = False", GetControlName("TableConditionalConfirm"));
            sb.Append("\r\nEndIf");
        }

        /// <summary>
        /// Appends the Refresh-event initialization code of every Combo element found under this
        /// node, in the order SelectElements returns them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ComboNode comboNode in SelectElements(".//Combo"))
            {
                // Empty combos are skipped, so they add no code at all.
                if (comboNode.IsEmpty)
                {
                    continue;
                }
                sb.Append(comboNode.Initialize("", Event_Type.Refresh, "", null));
            }
        }

        /// <summary>
        /// Emits the authorization check for the page's activities. The ActivityList is created
        /// first, the generated declarations fill it, one SELDAZOIsAuthorizedActivityList call
        /// evaluates it, and then the check code runs on the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string declarationCode;
            string checkCode;
            int securityCode;
            // When GetSecurityCode reports no security code, nothing is written: no ActivityList
            // creation and no authorization call. The declaration and check fragments it returns
            // are inserted as-is around the generated call.
            if (!this.GetSecurityCode("", 1, out declarationCode, out checkCode, out securityCode))
            {
                return;
            }
            sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", GetVariableName("ActivityList"));
            sb.AppendFormat("\r\n{0}", declarationCode);
            sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetVariableName("ActivityList"));
            sb.AppendFormat("\r\n{0}", checkCode);
        }

        /// <summary>
        /// Appends the Start-event initialization of every Action element under this node, and then
        /// that of every Actions element. All single-action code therefore comes before any
        /// Actions-group code in the output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            foreach (IInitialize action in SelectElements(".//Action"))
            {
                // Unlike the combo refresh above, Start initialization passes null rather than an
                // empty string as the third argument.
                sb.Append(action.Initialize("", Event_Type.Start, null, null));
            }
            foreach (IInitialize actions in SelectElements(".//Actions"))
            {
                sb.Append(actions.Initialize("", Event_Type.Start, null, null));
            }
        }
    }
}
