/*
 * Builds generated event-code text in a caller-supplied StringBuilder to initialize a web form's
 * variables, attributes, grids, multiple selections and infinite-scroll paging. Each method finds
 * its nodes under this node, either by XPath through SelectElements or through SelectGrids. It
 * then appends lines for each node, handing single-node work to helpers such as CodeVariable,
 * CodeSDTVariable, CodeAttribute and CodeMultipleSelection. The emitted lines appear in the order
 * the calls are made, so the caller decides how the blocks are laid out in the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsModel.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.Grids.Model;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using ErrorDescriptor = Jalnora.SELDAZO.ObjectDesigner.Generator.ErrorDescriptor;
using Artech.Genexus.Common.Objects.Metadata;
using Jalnora.SELDAZO.Common.Helpers.Exceptions.Grids;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.Procedures;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers.Variable;
using KeyValue = System.Collections.Generic.KeyValuePair<string, Jalnora.Architecture.Common.Properties.IPropertyWithDefault>;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes register keys with the names they take in the generated object, along with
    // visibility and a boolean flag. A few names, such as SELDAZOFilterValuesSDT_{InternalName},
    // contain a braced token and so are not fixed strings like the rest.
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("Session")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Guid")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]

    [MethodDef("Refresh", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Regular, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
        CaptionProperties = "Title")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Regular, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        #region Consts

        // The ".//" prefix makes each XPath match descendants at any depth below this node, not
        // only its direct children, so nested variables are included too.
        internal const string XPATH_VARIABLE_ELEMENT = ".//Variable";
        internal const string XPATH_SDTVARIABLE_ELEMENT = ".//SDTVariable";
        internal const string XPATH_ATTRIBUTE_ELEMENT = ".//Attribute";
        internal const string XPATH_MULTIPLE_SELECTION_ELEMENT = ".//MultipleSelection";

        #endregion

        #region Common variables generation

        // Writes all plain variables first and all SDT-typed variables second, so plain-variable
        // initialization always comes before SDT-variable initialization in the output.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The leading blank line keeps this block apart from whatever the caller has already
            // written to sb.
            sb.AppendLine();

            //variables without SDT type
            foreach (BaseDesignerNode current in base.SelectElements(XPATH_VARIABLE_ELEMENT))
            {
                // Every node matched by XPATH_VARIABLE_ELEMENT must be a VariableNode; any other
                // type makes this cast throw InvalidCastException.
                CodeVariable((VariableNode)current, sb);
            }

            //SDT type variables
            foreach (BaseDesignerNode current2 in base.SelectElements(XPATH_SDTVARIABLE_ELEMENT))
            {
                // The same rule holds here: every ".//SDTVariable" match must be an
                // SDTVariableNode for the cast to succeed.
                CodeSDTVariable((SDTVariableNode)current2, sb);
            }
        }


        // Same pattern as CodeVariablesInitialization: a blank separator line, then one
        // CodeAttribute call for each descendant Attribute element, in document order.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();

            //attributes
            foreach (BaseDesignerNode current in base.SelectElements(XPATH_ATTRIBUTE_ELEMENT))
            {
                CodeAttribute((AttributeNode)current, sb);
            }
        }


        // For each grid, appends in a fixed order: the default page, the reload flag, the
        // standard-actions subroutine call, the actions refresh, and then the select-all header
        // for toggle grids. Grids that match none of the later conditions still get the
        // current-page default.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            BaseGridNode.GridType_Enum gridType;
            ActionsNode actionsNode;
            string itemSelected;

            ((FormDesignerPart)this.ActiveDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();

            foreach (BaseGridNode current in base.SelectGrids())
            {
                // For example, if CurrentPage resolves to GridCurrentPage, this emits "If
                // &GridCurrentPage.IsEmpty()", "&GridCurrentPage = 1", "EndIf". An existing page
                // number is kept, and only an empty one is set to 1.
                sb.AppendLine("If &" + current.GetProperty("CurrentPage") + ".IsEmpty()");
                sb.AppendLine("&" + current.GetProperty("CurrentPage") + " = 1");
                sb.AppendLine("EndIf");

                gridType = current.GetGridType();
                // Only grids of the WithBaseTable and WithoutBaseTable types get the Reload flag
                // set to True; any other grid type skips this line.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendLine("&" + current.GetProperty("Reload") + " = True");
                }

                // The subroutine name comes from the StandardActionsInitializationSubroutine
                // property and is emitted as a plain "Do <name>" line.
                if (current.HasStandardActionsInitialization())
                {
                    sb.AppendLine("Do " + current.GetPropertyValue<string>("StandardActionsInitializationSubroutine"));
                }

                actionsNode = current.GetChildByType<ActionsNode>();
                // The RefreshGridPanelActions call needs all three conditions: an ActionsNode
                // child, at least one enabled action, and a grid that is not SDGxEvo. If the child
                // is missing, has no enabled actions, or the grid is SDGxEvo, control falls
                // through to the LoadMethod branch instead.
                if (actionsNode != null && actionsNode.GetEnabledActions().Count() > 0 && !current.IsSDGxEvo())
                {
                    sb.AppendLine(string.Format("Do {0}", current.GetPropertyValue<string>("RefreshGridPanelActions")));
                }
                else if (current.LoadMethod != null)
                {
                    // LoadMethod is cast to ActionsNode, so whatever object it holds must be of
                    // that type or the cast throws.
                    IEnumerable<IWebFormAction> enabledStandardActions = ((ActionsNode)current.LoadMethod).GetEnabledStandardActions();
                    // Visibility-update code is appended only when the sequence is non-null and
                    // contains at least one standard action. Count() walks the whole sequence to
                    // check this.
                    if (enabledStandardActions != null && enabledStandardActions.Count() > 0)
                    {
                        current.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)current.LoadMethod).GetEnabledStandardActions());
                    }
                }

                // Only GridNode grids that have the toggle button checked and are not SDGxEvo get
                // a select-all checkbox in the header of the ItemSelected column.
                if (current is GridNode && current.ToggleButtonChecked() && !current.IsSDGxEvo())
                {
                    itemSelected = (string)current.GetProperty("ItemSelected");
                    // TitleFormat is set to 1 before the title text is written.
                    sb.AppendLine("&" + itemSelected + ".TitleFormat = 1");
                    // For an ItemSelected of Sel, the concatenated title becomes <input
                    // name="allbox" type="checkbox" onClick="checkallgrid(event,'Sel');" class=""
                    // >. The variable name is inserted between single quotes as the second
                    // argument to checkallgrid.
                    sb.AppendLine("&" + itemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + itemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
        }

        // Calls CodeMultipleSelection once for each descendant MultipleSelection element, in
        // order. The using block disposes the enumerator when the loop ends, even if a call
        // throws.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            using (IEnumerator<BaseDesignerNode> enumerator = base.SelectElements(XPATH_MULTIPLE_SELECTION_ELEMENT).GetEnumerator())
            {
                while (enumerator.MoveNext()) CodeMultipleSelection((MultipleSelectionNode)enumerator.Current, sb);
            }
        }

        // Emits paging-control code for one grid, but only if it has a base table and uses
        // infinite scroll. Any other combination returns without writing anything to sb.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() != BaseGridNode.GridType_Enum.WithBaseTable || !baseGridNode.UseInfiniteScroll())
            {
                return;
            }

            // When not generating SD, LoadCount is reset to 0 and HasNextPage to False before the
            // paging subroutine runs. For SD generation, these two lines are left out and only the
            // Do call is written.
            if (!baseGridNode.IsGeneratingSD())
            {
                sb.AppendLine("&" + baseGridNode.GetProperty("LoadCount") + "= 0");
                sb.AppendLine("&" + baseGridNode.GetProperty("HasNextPage") + "= False");
            }
            // The text opens with a CRLF so the Do call starts on its own line, but it ends
            // without one, so the next thing appended continues on that same line unless the
            // caller adds a line break.
            sb.AppendFormat("\r\nDo {0}", baseGridNode.GetPropertyValue<string>("UpdatePagingControls"));
        }

        #endregion
    }
}
