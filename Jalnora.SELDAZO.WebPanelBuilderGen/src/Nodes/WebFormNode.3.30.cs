/*
 * Builds, as one string, the source of the Refresh event that the generator emits for a web form
 * node, and declares the variables, controls and methods the node contributes.
 * GenerateRefreshEvent chooses one of two paths by whether the parent form uses a control bound to
 * the pop-over URL variable. On each path many helper methods append their code to one shared
 * StringBuilder, so the order of the calls is the order of the emitted code. The grid loops walk
 * SelectGrids with an explicit enumerator and dispose it in a finally block. The wizard and
 * start-page endings call generated handlers by the names that GetGenDynHandlerName returns.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.Core;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.DesignerConditionals;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The third argument of each VariableDef and ControlDef is the name used in generated code,
	// which can differ from the key, as ContextualHelpControlsList maps to ControlsList. Some
	// names carry a braced {InternalName} token. The RefreshPage and StartPage MethodDef entries
	// are the ones whose handler names GenerateRefreshEvent looks up at its end.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType.Hidden, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType.Hidden, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Visible, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Hidden, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Hidden, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Hidden, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Hidden, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Hidden, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType.Visible, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Visible, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Visible, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Visible, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Hidden, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Visible, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Hidden, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType.Hidden, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Hidden, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Hidden, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Hidden, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Hidden, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Hidden, "GridColumn", true)]
	[MethodDef("Start", MethodType.Function)]
	[MethodDef("Refresh", MethodType.Function)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Hidden, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Hidden, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Hidden, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Hidden, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Hidden, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
    [ControlDef("ButtonConfirmYes", ControlType.Button, ControlVisibilityType.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType.Button, ControlVisibilityType.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.UserControl, ControlVisibilityType.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.UserControl, ControlVisibilityType.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.HtmlSection, ControlVisibilityType.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.HtmlTable, ControlVisibilityType.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType.HtmlSection, ControlVisibilityType.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.UserControl, ControlVisibilityType.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.WebObjectComponent, ControlVisibilityType.Visible, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.HtmlSection, ControlVisibilityType.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType.HtmlTable, ControlVisibilityType.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType.HtmlTable, ControlVisibilityType.Visible, "TableConditionalConfirm", true)]
    [MethodDef("OpenPage", MethodType.Function, MethodVisibilityType.Hidden, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType.Function, MethodVisibilityType.Hidden, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType.Function, MethodVisibilityType.Hidden, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType.Function, MethodVisibilityType.Hidden, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType.Extended, MethodVisibilityType.Visible, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType.Extended, MethodVisibilityType.Visible, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Extended, MethodVisibilityType.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Extended, MethodVisibilityType.Visible, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType.Extended, MethodVisibilityType.Visible, "PopOver_UC.ClearComponent", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The attribute ties this method to the "Refresh" MethodDef declared on the class. It
		// returns plain text, with no side effects on the node apart from the helper calls it
		// makes.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
            StringBuilder body = new StringBuilder();

            // This assumes Parent is a WebFormNode. The flag records whether the parent uses a
            // control bound to KBObjectProperty.POPOVER_URL, and it alone picks between the two
            // generation paths below.
            bool PopOver = (this.Parent as WebFormNode).ExistsUsedControlByVariable(KBObjectProperty.POPOVER_URL);            
            body = new StringBuilder();
            // On both paths the layout's own Refresh code is emitted first, ahead of any security
            // or grid code.
            AppendEventCodeFromLayout(body, "Refresh");
            // When the pop-over URL variable is not used, the security and initialization code is
            // emitted once, and the grid-update code once for every grid.
            if (!PopOver)
            {
                // The security check is emitted once on this path, whatever the number of grids.
                CodeCheckAllSecurity(body);

                // Variable initialization comes after the security check and before the dynamic
                // layout code, so the emitted event checks access before it touches any variable.
                CodeVariablesInitialization(body);

                // The standard dynamic-layout code for Refresh is emitted only on this path. The
                // pop-over path leaves it out.
                AppendDynamicLayoutStandardCode(body, "Refresh");

                // The enumerator is walked by hand, and the finally block disposes it even when a
                // helper throws partway through the grids.
                IEnumerator<BaseGridNode> enumerator = this.SelectGrids().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        BaseGridNode grid = enumerator.Current;
                        
                        // Each pass emits the paging, SDT, selection and confirm code for the
                        // current grid only.
                        BaseGridNode grid2 = grid;
                        {
                            CodeUpdatePagingControls(body, grid2);
                            CodeUpdateSDTRoutines(body, grid2);
                            CodeUpdateMultipleSelectionVariables(body, grid2);
                            // This call takes no grid, so its code is emitted once per grid. With
                            // two grids the conditional-confirm update appears twice in the body.
                            CodeUpdateConditionalConfirmVariables(body);

                            // The check looks at this node and not at the grid, so its result is
                            // the same on every pass. When it is true, each grid's run-time
                            // selection code is followed by a second run of its SDT routines.
                            if (Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormPluginEditor.IsRunTimeSelectionPresent(this))
                            {
                                CodeUpdateRunTimeSelection(body, grid2);
                                CodeUpdateSDTRoutines(body, grid2);
                            }
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed only when it implements IDisposable.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                // Combo actions are initialized once, after every grid has been emitted, and also
                // when there are no grids.
                CodeInitializeComboActions(body);
            }
            else
            {
                // On the pop-over path the security check is emitted here, before the grid code,
                // and again after the combo actions.
                CodeCheckAllSecurity(body);

                // When run-time selection is absent, no per-grid code is emitted before the combo
                // actions, whatever the number of grids.
                if (Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormPluginEditor.IsRunTimeSelectionPresent(this))
                {

                    IEnumerator<BaseGridNode> enumerator = this.SelectGrids().GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            BaseGridNode grid = enumerator.Current;
                            // Each grid gets its own header builder for its filter values.
                            StringBuilder header = new StringBuilder();
                            // For each grid the run-time selection code comes first and its SDT
                            // routines second, the reverse of the order used on the non-pop-over
                            // path.
                            CodeUpdateRunTimeSelection(body, grid);
                            CodeUpdateSDTRoutines(body, grid);


                            // Filter values are written only when an advanced data selector is
                            // also present, and this check too depends on the node, not on the
                            // grid.
                            if (Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormPluginEditor.IsAdvancedDataSelectorPresent(this))
                            {
                                // The header holds only this grid's filter values.
                                WriteFilterValues(grid, header);

                                // A grid with no filter values adds nothing. Otherwise its values
                                // are wrapped in a condition on the request method, so the
                                // generated code applies them only to GET requests.
                                if (!Util.IsNullOrEmpty(header.ToString()))
                                {
                                    body.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                                    body.AppendLine(header.ToString());
                                    body.AppendLine("EndIf");
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }

                // Combo-action initialization follows the whole grid loop and runs whether or not
                // that loop ran.
                CodeInitializeComboActions(body);

                CodeCheckAllSecurity(body);

                // A wizard main node picks the wizard ending, which calls the RefreshPage handler.
                // Without one, the stand-alone ending calls StartPage inside the object security
                // code.
                if (this.GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(body);
                    // The attributes SDT routines are emitted both before the grid loop and after
                    // it, so both copies surround the per-grid code.
                    CodeUpdateAttributesSDTRoutines(body);

                    IEnumerator<BaseGridNode> enumerator = this.SelectGrids().GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            BaseGridNode grid = enumerator.Current;
                            // Attribute initialization is emitted once per grid, even when
                            // run-time selection is absent. With three grids it appears three
                            // times.
                            CodeAttributesInitialization(body);

                            if (Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormPluginEditor.IsRunTimeSelectionPresent(this))
                            {
                                // Here the SDT routines are emitted both before and after the
                                // run-time selection code for each grid.
                                CodeUpdateSDTRoutines(body, grid);
                                CodeUpdateRunTimeSelection(body, grid);
                                CodeUpdateSDTRoutines(body, grid);
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    CodeUpdateAttributesSDTRoutines(body);
                    // AppendFormat adds no line break of its own, so the leading CRLF puts the Do
                    // call on a fresh line after the preceding output.
                    body.AppendFormat("\r\nDo {0}", GeneratorUtils.GetGenDynHandlerName(this, "RefreshPage"));
                }
                else
                {
                    // The stand-alone ending sets up conditional confirmation and refreshes the
                    // stand-alone actions before the attributes SDT routines.
                    InitializeConditionalConfirm(body);
                    CodeInitializeStandAloneActionsRefresh(body);
                    CodeUpdateAttributesSDTRoutines(body);
                    // The StartPage call must stay between the start and end object security code.
                    // Moving it outside would leave it unguarded in the generated event.
                    AppendStartObjectSecurityCode(body);

                    body.AppendFormat("\r\nDo {0}", GeneratorUtils.GetGenDynHandlerName(this, "StartPage"));

                    AppendEndObjectSecurityCode(body);
                }
            }

            // On either path the result holds all the appended fragments in call order. It is
            // never null, though it can be short when no helper emits anything.
            return body.ToString();

        }
    }//end class
}//end namespace
