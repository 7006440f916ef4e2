/*
 * Builds generated procedure code as text for a web form designer node by appending lines such as
 * Do calls, If/EndIf blocks and visibility assignments to a StringBuilder. CodeUpdateSDTRoutines
 * writes the refresh-time routine calls for one grid. It wraps the load call in a restore-state
 * guard for content pages of two-part layouts, and it can close an If block that the surrounding
 * generated text must already have opened. The wizard helpers locate the WizardMain node, resolve
 * which variable holds the wizard state, and emit its loading. AppendWizardSDTLoad collects field
 * and referenced-SDT lists once and passes them to four appenders in a fixed order.
 * AppendRelatedGridRefreshInWizard emits a Refresh call for each grid that the wizard tracks.
 */
using System;
using System.Text;
using System.Diagnostics.SymbolStore;
using System.Security.Cryptography;
using System.Linq;
using System.Runtime.CompilerServices;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ImportExport;
using Jalnora.SELDAZO.ObjectDesigner.Translator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Common.Rules.Runtime;
using Jalnora.SELDAZO.ObjectDesigner.Common.Rules.Adapter;
using Jalnora.SELDAZO.Common;
using LanviRa.ToolsUtils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.Common.Logging;
using Jalnora.SELDAZO.Common.Helpers.Xsl;
using Jalnora.SELDAZO.Common.Naming;
using Jalnora.SELDAZO.Common.CodeParseHelper.WebFormGenerator;
using Jalnora.Packages.Editors.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region NodeDefinition
	// Definition of the WebForm Node

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]

	#endregion
	#region Controls

	// WebForm specific controls.
	[ControlDef(ControlName.CONFIRMYES_BUTTON, ControlType_Enum.Button, ControlVisibilityType_Enum.Area, "I_ButtonConfirmYes")]
	[ControlDef(ControlName.CONFIRMMO_BUTTON, ControlType_Enum.Button, ControlVisibilityType_Enum.Area, "I_ButtonConfirmNo")]
	[ControlDef(ControlName.POPOVER_USERCONTROL_NAME, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Area, Common.Properties.Resources.POPOVER_WC_CONTROL)]
	[ControlDef(ControlName.POPOVER_UC_NAME, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Area, "PopOver_UC")]
	[ControlDef(ControlName.POPOVER_SECTION, ControlType_Enum.Section, ControlVisibilityType_Enum.Area, "PopOver_Section")]
    [ControlDef(ControlName.HIDDEN_DONT_RETURN_ACTIONS_TABLE, ControlType_Enum.Table, ControlVisibilityType_Enum.Area, "Confirm_Hidden_ActionsTable")]
	[ControlDef(ControlName.CONFIRMATION_MESSAGE_TABLE, ControlType_Enum.Table, ControlVisibilityType_Enum.Area, "TableConditionalConfirm")]
	[ControlDef(ControlName.CONFIRMATION_MESSAGE_SECTION, ControlType_Enum.Section, ControlVisibilityType_Enum.Area, "Section_CondConf_Dialog")]
	[ControlDef(ControlName.CONFIRMATION_MESSAGE_SECTION_INNER, ControlType_Enum.Section, ControlVisibilityType_Enum.Area, "Section_CondConf_Dialog_Inner")]
	[ControlDef(ControlName.LINE_SEPARATOR_USERCONTROL, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Area, Common.Properties.Resources.LINE_SEPARATOR_UC_CONTROL)]
	[ControlDef(ControlName.CONTEXT_HELP_USERCONTROL, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Area, Common.Properties.Resources.CONTEXT_HELP_UC_CONTROL)]
	[ControlDef(ControlName.TABLE_LINE_SEPARATOR_CONTEXT_HELP_CONTAINER, ControlType_Enum.Table, ControlVisibilityType_Enum.Area, "Table_LineSeparator_ContextHelp_Container")]
	#endregion
	#region Variables

	// WebForm specific variables
	[VariableDef(VariableName.TRNCONTEXT_ATT)]
	[VariableDef(VariableName.GRIDSTATEKEY, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.TRNCONTEXT)]
	[VariableDef(VariableName.WINDOW)]
	[VariableDef(VariableName.MESSAGE)]
	[VariableDef(VariableName.GRIDSTATE, VariableVisibilityType_Enum.Global)]
	[VariableDef(VariableName.WIZARD_DATA)]
	[VariableDef(VariableName.WIZARD_STEP_COMPLETED)]
	[VariableDef(VariableName.SERVER_NOW)]
	[VariableDef(VariableName.GRIDSTATEFTERVALUE, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.SERVER_DATE)]
	[VariableDef(VariableName.CONFIRM_MESSAGE)]
	[VariableDef(VariableName.CONTEXTUAL_HELP_CONTROLS_LIST, VariableVisibilityType_Enum.Global)]
    [VariableDef(VariableName.CONFIRMATION_SUBID, VariableVisibilityType_Enum.Global)]
    [VariableDef(VariableName.ACTIVITY_LIST, VariableVisibilityType_Enum.Global)]
    [VariableDef(VariableName.ACTIVITY_LIST_ITEM, VariableVisibilityType_Enum.Global)]
    [VariableDef(VariableName.CONTEXTUAL_HELP_CONTROLS_LIST_ITEM, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.MULTI_ROW_GRID_CURRENT_INDEX, VariableVisibilityType_Enum.Global)]
	[VariableDef(VariableName.IN_COLLECTION, VariableVisibilityType_Enum.Global)]
	[VariableDef(VariableName.HTTPREQUEST)]
	[VariableDef(VariableName.LINE_SEPARATOR_CONTROLS_LIST, VariableVisibilityType_Enum.Global)]
	[VariableDef(VariableName.LINE_SEPARATOR_CONTROLS_LIST_ITEM)]
	[VariableDef(VariableName.ADVANCED_FILTER_GRIDCOLUMN, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.ADVANCED_FILTER_K2BFILTERVALUESDT, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.ADVANCED_FILTER_SELECTED_BY_DEFAULT, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.ADVANCED_FILTER_ATTRIBUTE_NAME, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.ADVANCED_FILTER_COLUMN_TITLE, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.ADVANCED_FILTER_K2BFILTERVALUESDT_ITEM, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.MULTIPLE_FILTER_ITEM, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.CONFIRMATION_REQUIRED, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.ACTIVITY_LOG_PROPERTIES)]
    [VariableDef(VariableName.ACTIVITY_LOG_PROPERTY)]
	[VariableDef(VariableName.WIZARD_CURRENT_INDEX, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.WIZARD_SDT_VARIABLE, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.WIZARD_IN_COLLECTION, VariableVisibilityType_Enum.Local)]
	[VariableDef(VariableName.WIZARD_POPOVER_CONTROLS_SDT_VARIABLE, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.GRIDCOLUMNS, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.CURRENTCOLUMN, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.FOUNDCOLUMN, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.POPOVER_CONTROLS_SDT_ITEM, VariableVisibilityType_Enum.Local)]
    [VariableDef(VariableName.POPOVER_SELECTED_URL, VariableVisibilityType_Enum.Local)]
	#endregion

	#region Methods

	// WebForm Standard Methods
	[MethodDef(StandardMethodName.Refresh, MethodType_Enum.AutomaticUserMethod, MethodVisibilityType_Enum.Internal)]
	[MethodDef(StandardMethodName.U_OpenPage.Name, MethodType_Enum.Extension, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
	[MethodDef(StandardMethodName.U_StartPage.Name, MethodType_Enum.Extension, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef(StandardMethodName.Start, MethodType_Enum.AutomaticUserMethod, MethodVisibilityType_Enum.Internal)]
	[MethodDef(StandardMethodName.U_RefreshPage.Name, MethodType_Enum.Extension, MethodVisibilityType_Enum.Public)]
	[MethodDef(StandardMethodName.ConfirmYes.Name, MethodType_Enum.AutomaticGeneratedMethod, MethodVisibilityType_Enum.Public)]
	[MethodDef(StandardMethodName.ConfirmNo.Name, MethodType_Enum.AutomaticGeneratedMethod, MethodVisibilityType_Enum.Public)]
    [MethodDef(Common.CodeParseHelper.WorkWithPlus.MethodNames.PopOverActivateComponent, MethodType_Enum.AutomaticGeneratedMethod, MethodVisibilityType_Enum.Private, true)]
    [MethodDef(Common.CodeParseHelper.WorkWithPlus.MethodNames.PopOverClearComponent, MethodType_Enum.AutomaticGeneratedMethod, MethodVisibilityType_Enum.Private, true)]
	[MethodDef(Common.CodeParseHelper.WorkWithPlus.MethodNames.UserWizardConfirm, MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected)]
	[MethodDef(Common.CodeParseHelper.WorkWithPlus.MethodNames.GlobalWizardConfirm, MethodType_Enum.AutomaticUserMethod, MethodVisibilityType_Enum.None)]	
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// The whole block is skipped for grids inside an SDT-defined wizard, so such grids get
			// no load, paging, no-results or closing EndIf lines from this method.
			if (!baseGridNode.IsInsideSDTDefinedWizard)
			{
				// This condition must stay identical to the one guarding the EndIf below, or the
				// generated code gets an unmatched If or EndIf. It holds only for a grid outside
				// any wizard, inside a master page, in a two-part layout, where not all content
				// belongs to the master page.
				if (!baseGridNode.IsInsideWizard && baseGridNode.IsInsideMasterPage &&
					baseGridNode.Grid.GridInsideLayout.Is2PartsLayout() && !baseGridNode.Grid.GridInsideLayout.AllMasterPageContent())
				{
					//Avoid calling routines when restoring state in 2-parts design and when it's the content page
					sbRefresh.AppendLineIndent("If not &IsRestoringPageState");
				}
			
				// The routine name is qualified by the grid, so forms with several grids call each
				// grid's own UserSDTLoad.
				sbRefresh.AppendLineIndent("Do " + baseGridNode.GetQualifiedMethodName("UserSDTLoad"));

				// Closes the restore-state guard opened above under the same condition, so only
				// the UserSDTLoad call is skipped while state is restored.
				if (!baseGridNode.IsInsideWizard && baseGridNode.IsInsideMasterPage &&
					baseGridNode.Grid.GridInsideLayout.Is2PartsLayout() && !baseGridNode.Grid.GridInsideLayout.AllMasterPageContent())
				{
					//Avoid calling routines when restoring state in 2-parts design and when it's the content page
					sbRefresh.AppendLineIndent("EndIf");
				}

				// This reduces to "not in a wizard, or an SDT grid in a wizard", so non-SDT grids
				// inside wizards get no filter summary, paging or no-results code.
				if ((!baseGridNode.IsInsideWizard) || (baseGridNode.IsInsideWizard && baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid))
				{
					// Checked on its own before the scroll/load-more branch, so
					// UpdateFilterSummary grids fall into the final else and also receive the
					// paging and no-results code.
					if (baseGridNode.SDTLoadAction == BaseGridNode.SDTLoadActionType_Enum.UpdateFilterSummary)
					{
						sbRefresh.AppendLineIndent("Do " + baseGridNode.GetQualifiedMethodName("UpdateFilterSummary"));
					}

					// Scroll-load and load-more grids delegate all their post-load code, so they
					// never get the paging or no-results lines written in the else branch.
					if (baseGridNode.SDTLoadAction == BaseGridNode.SDTLoadActionType_Enum.ScrollLoad)
					{
						AppendSDTLoadAsScrollLoad(sbRefresh, baseGridNode);
					}
					else if (baseGridNode.SDTLoadAction == BaseGridNode.SDTLoadActionType_Enum.LoadMore)
					{
						AppendSDTLoadAsLoadMore(sbRefresh, baseGridNode);
					}
					else
					{
						// Both the multi-row grid feature and pop-over column actions are required
						// before related grids are refreshed.
						if ((IsFeatureEnabled(BIPGeneratorCommonDefinitions.MULTIROWSGRID_FEATURE_CODENAME)) &&
							baseGridNode.AreActionsDefinedInPopOverColumn)
						{
							// These two lines start with // and are written into the generated
							// code as comments, not executed here.
							sbRefresh.AppendLineIndent("//Logic added to deal with collections of editables not getting loaded inside multirows grid control");
							sbRefresh.AppendLineIndent("//Do relationships between grids process if there are 1-N relationship between master / detail grids ");
							// Emits a Refresh call for every grid whose name appears among the
							// wizard grid fields, not only for this grid.
							AppendRelatedGridRefreshInWizard(sbRefresh);
						}

						if (baseGridNode.IsPagingEnabled)
						{
							// Emitted before the no-results check, inside the same branch.
							sbRefresh.AppendLineIndent("Do " + baseGridNode.GetQualifiedMethodName("UpdatePagingControls"));
						}
						// The table is shown only when the grid is on page 1 and its collection is
						// empty. For a page variable CurPage and an SDT variable Items, this
						// writes "If &CurPage = 1 and &Items.Count = 0".
						sbRefresh.AppendLineIndent("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
						sbRefresh.AppendLineIndent(baseGridNode.NoResultsFoundTableName + ".Visible = True");
						sbRefresh.AppendLineIndent("Else");
						sbRefresh.AppendLineIndent(baseGridNode.NoResultsFoundTableName + ".Visible = False");
						sbRefresh.AppendLineIndent("EndIf");
					}
				}

				// Emits an EndIf with no matching If in this method. The If must come from code
				// generated earlier under the same parent-dependency conditions. The two branches
				// are exclusive, because one needs the grid outside a wizard and the other inside
				// one.
				if (!baseGridNode.IsInsideWizard && !baseGridNode.AnyAncestorHasParentDependencies && HasParentDependencies(baseGridNode))
				{
					sbRefresh.AppendLineIndent("EndIf");
				}
				else if ((baseGridNode.IsInsideWizard && !baseGridNode.IsInsideSDTDefinedWizard && HasParentDependencies(baseGridNode) && (IsRootGridNode(baseGridNode) || IsFirstGridInWizardLevel(baseGridNode))))
				{
					sbRefresh.AppendLineIndent("EndIf");
				}
			}
		}

		// Returning null gives no explicit parameter text for any method definition of this node.
		[MethodImpl (MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false for every method tells callers that user-defined parameters are never
		// kept.
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#region Wizards

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			// Returns silently when the form has no WizardMain node, so non-wizard forms get no
			// start code.
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				// Delegates the start-page code to the wizard node, passing true as its first
				// argument.
				wizardMainNode.AppendStartPageWizardMainCode(true, sb);
			}
		}

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetWizardNodesQuantity()
        {
            // Counts every element matched by the path "//WizardMain" under this node.
            return this.SelectElements("//WizardMain").Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WizardMainNode GetWizardMainNode()
        {
            // The as cast yields null both when nothing matches and when the match is not a
            // WizardMainNode, so callers must check for null.
            return this.SelectElement("//WizardMain") as WizardMainNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWizardSDTVariableName() //Returns the SDT which represents the state of the Wizard
        {
            // A form that is itself a wizard step reads the state variable from its own
            // WizardMainSDT property. Otherwise it falls back to the WizardSDT property of the
            // contained WizardMain node. It returns null when neither applies.
            if (IsInsideWizard())
            {
                return (string)this.GetPropertyValue("WizardMainSDT");
            }
            else if(GetWizardMainNode() != null)
            {
                // GetWizardMainNode runs again here, repeating the element search made by the test
                // above.
                return (string)GetWizardMainNode().GetPropertyValue("WizardSDT");
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (IsInsideWizard())
            {
                // Restores the wizard state from its JSON text at step start. For WizardMainSDT
                // "WizState" and WizardData "WizData", this writes "&WizState.FromJSon(&WizData)".
                // Nothing is emitted for forms that are not wizard steps.
                sb.AppendLineIndent("&" + (string)this.GetPropertyValue("WizardMainSDT") + ".FromJSon(&" + (string)this.GetPropertyValue("WizardData") + ")");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            // The four collections start empty and are filled by the two collector calls below.
            // They split plain fields from fields belonging to grids.
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> gridsFields = new BaseCollection<string>();
            BaseCollection<ReferencedSDT> plainAttributesSDT = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> gridsAttributesSDT = new BaseCollection<ReferencedSDT>();

            GetWizardSDTFields(plainFields, gridsFields);
            GetAllReferencedSDTs(plainAttributesSDT, gridsAttributesSDT);

            // Order matters for the generated text. Plain variables come first, then plain
            // attribute SDTs, then layout variables that need both plain lists, and grid content
            // last.
            AppendPlainVariablesWizardSDTLoad(sb, plainFields);
            AppendPlainAttributesSDTWizardSDTLoad(sb, plainAttributesSDT);
            AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainAttributesSDT);
            // Grid loading receives both grid lists, the field names and the referenced SDTs.
            AppendGridsVariablesWizardSDTLoad(sb, gridsFields, gridsAttributesSDT);
        }

		/// <summary>
		/// Appends the code to process, when using a wizard with multirows grids inside, the related grids refresh, because the items not being refreshed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			// Fills the same lists as AppendWizardSDTLoad so that both methods agree on which
			// grids belong to the wizard.
			BaseCollection<string> plainWizardFields = new BaseCollection<string>();
			BaseCollection<string> gridsWizardFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainAttributesSDT = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> gridsAttributesSDT = new BaseCollection<ReferencedSDT>();

			GetWizardSDTFields(plainWizardFields, gridsWizardFields);
			GetAllReferencedSDTs(plainAttributesSDT, gridsAttributesSDT);

			// Visits every grid in the form and compares each grid by name against the wizard's
			// grid fields.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Grids not listed among the wizard grid fields get no Refresh line.
				if (gridsWizardFields.Contains(grid.GridName))
				{
					// Emits the grid control's name followed by ".Refresh()". For a grid control
					// named GridItems, this writes "GridItems.Refresh()".
					sb.AppendLineIndent(grid.Grid + ".Refresh()");
				}
			}
		}
        #endregion Methods

        #endregion
    }
}
