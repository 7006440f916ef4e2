/*
 * Generates the source text of a web form's Start event and merges in event code taken from the
 * form's layout object. GenerateStartEvent fills one StringBuilder in a fixed order, and each
 * helper appends to it, so call order is output order. A form nested inside another WebFormNode
 * gets only the layout's Start code. Any other form gets paging, wizard, confirm, grid, attribute
 * and standalone-action code. AppendEventCodeFromLayout finds the layout method matching an id and
 * passes it to an appender that copies marked sections once per grid, each wrapped in that grid's
 * condition.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Encoders;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.GX;
using Jalnora.Common.IO;
using Jalnora.Common.Properties;
using Jalnora.Core.Common;
using Jalnora.Core.Common.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.WorkWithPlus.WWPBase;
using Jalnora.Genexus.Common.Parts.WorkWithPlus;
using Jalnora.Genexus.Common.Objects.WorkWithPlus.SD;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Menu.Behavior;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.XML;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebForm

	// These attributes attach control, method and variable definitions to the node, each with a
	// visibility type such as UseAlways or UseIfReferenced, which the generated code can refer to.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "Section_CondConf_Dialog", true)]
 [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "Section_CondConf_Dialog_Inner", true)]
 [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "I_ButtonConfirmYes", true)]
 [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "I_ButtonConfirmNo", true)]
 [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "Confirm_Hidden_ActionsTable", true)]
 [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "Table_LineSeparator_ContextHelp_Container", true)]
 [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "ContextHelpUserControl", true)]
 [MethodDef("ConfirmNo", MethodType_Enum.OnClick, MethodVisibilityType_Enum.UseIfReferenced, "'ConfirmNo'", true)]
 [MethodDef("ConfirmYes", MethodType_Enum.OnClick, MethodVisibilityType_Enum.UseIfReferenced, "'ConfirmYes'", true)]
 [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UseWriteIfReferenced, "'U_StartPage'", false)]
 [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UseWriteIfReferenced, "'U_RefreshPage'", false)]
 [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "TableConditionalConfirm", true)]
 [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.UseAlways, "LineSeparatorUserControl", true)]
 [MethodDef("GlobalWizardConfirm", MethodType_Enum.OnClick, MethodVisibilityType_Enum.UseIfReferenced, "GlobalEvents.SELDAZO_WizardConfirm", true)]
 [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UseWriteIfReferenced, "'U_WizardConfirm'", true)]
 [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (LanviRa.Resources.Icons),
     InternalNameVisible = false, CaptionProperties = "Title")]
 [VariableDef("Window", VariableVisibilityType_Enum.UseIfReferenced, "Window", false)]
 [VariableDef("Message", VariableVisibilityType_Enum.UseIfReferenced, "Message", false)]
 [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UseAlways, "MultiRowCurrentIndex", true)]
 [VariableDef("InCollection", VariableVisibilityType_Enum.UseAlways, "InCollection", true)]
 [VariableDef("TrnContext", VariableVisibilityType_Enum.UseIfReferenced, "TrnContext", false)]
 [VariableDef("GridState", VariableVisibilityType_Enum.UseAlways, "GridState", true)]
 [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.UseIfReferenced, "GridStateFilterValue", true)]
 [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.UseIfReferenced, "TrnContextAtt", false)]
 [VariableDef("GridStateKey", VariableVisibilityType_Enum.UseIfReferenced, "GridStateKey", true)]
 [VariableDef("HttpRequest", VariableVisibilityType_Enum.UseIfReferenced, "HttpRequest", false)]
 [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.UseIfReferenced, "ConfirmationRequired", true)]
 [VariableDef("ActivityListItem", VariableVisibilityType_Enum.UseAlways, "ActivityListItem", true)]
 [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.UseIfReferenced, "ConfirmMessage", true)]
 [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UseAlways, "ConfirmationSubId", true)]
 [VariableDef("ActivityList", VariableVisibilityType_Enum.UseAlways, "ActivityList", true)]
 [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UseAlways, "LineSeparatorControlsList", true)]
 [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.UseIfReferenced, "LineSeparatorControlsListItem", true)]
 [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UseAlways, "ControlsList", true)]
 [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.UseIfReferenced, "ControlsListItem", true)]
 [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.UseIfReferenced, "ServerDateVariable", true)]
 [VariableDef("GridColumn", VariableVisibilityType_Enum.UseIfReferenced, "GridColumn", true)]
 [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.UseIfReferenced, "SELDAZOFilterValuesSDT_{InternalName}", true)]
 [VariableDef("ColumnTitle", VariableVisibilityType_Enum.UseIfReferenced, "ColumnTitle", true)]
 [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.UseIfReferenced, "GridColumnSelectedByDefault", true)]
 [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.UseIfReferenced, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
 [MethodDef("Refresh", MethodType_Enum.OnClick, MethodVisibilityType_Enum.UseAlways, "Refresh", false)]
 [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UseWriteIfReferenced, "'U_OpenPage'", false)]
 [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.UseIfReferenced, "MultipleFilterItem_{InternalName}", true)]
 [MethodDef("Start", MethodType_Enum.OnClick, MethodVisibilityType_Enum.UseAlways, "Start", false)]
 [VariableDef("AttributeName", VariableVisibilityType_Enum.UseIfReferenced, "AttributeName", true)]
 [VariableDef("StepCompleted", VariableVisibilityType_Enum.UseIfReferenced, "WizardStepCompleted", true)]
 [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.UseIfReferenced, "WizardMainSDT", true)]
 [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.UseIfReferenced, "ServerNowVariable", true)]
 [VariableDef("WizardData", VariableVisibilityType_Enum.UseIfReferenced, "WizardData", true)]
 [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.UseIfReferenced, "WizardItemInCollection", true)]
 [VariableDef("GridColumns", VariableVisibilityType_Enum.UseIfReferenced, "GridColumns", true)]
 [VariableDef("CurrentColumn", VariableVisibilityType_Enum.UseIfReferenced, "CurrentColumn", true)]
 [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.UseIfReferenced, "WizardItemIndex", true)]
 [VariableDef("FoundColumn", VariableVisibilityType_Enum.UseIfReferenced, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		#region Start Event

		/// <summary>
		/// Generates the code for the Start Events
		/// </summary>
		/// <returns>The generated code</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// Single buffer shared by every helper and by the two lambdas below; the sequence of
			// calls that follows fixes the order of the emitted lines.
			StringBuilder sb = new StringBuilder();

			// Security code and variable initialization are appended before the branch, so both
			// the nested-form path and the full path begin with them.
			AppendMainObjectSecurityCode(sb);

			CodeVariablesInitialization(sb);

			// True when some ancestor of this node is itself a WebFormNode; the is-test also
			// yields false when the lookup gives null.
			bool isDynamicForm = this.AncestorOfType<WebFormNode>() is WebFormNode;

			// Deferred wrappers that capture sb; they run later, at the points where they are
			// invoked, so their output lands in that position.
			Action initializeWizardWorkflow = new Action(() =>
			{
				AppendWizardStepStartCode(sb);
			});

			Action initializeMultiRows = new Action(() =>
			{
				AppendAttributesSectionsInitializationCode(sb);
			});

			// A nested form emits only the layout's Start section and returns early, skipping all
			// grid, wizard, confirm and attribute code.
			if (isDynamicForm)
			{
				AppendEventCodeFromLayout(sb, "Start");
				return sb.ToString();
			}

			// Exactly one grid emits a Do call to the OpenPage method, preceded by a line break.
			// Zero grids or two or more grids take the rows-per-page branch instead.
			if (this.SelectGrids().Count() == 1)
			{
				sb.AppendFormatLine("\r\nDo {0}", Create(WorkWithMethodNames_Enum.OpenPage));
			}
			else
			{
				AppendInitializeGridRowsPerPageCode(sb);
			}

			AppendWizardMainStartCode(sb);

			initializeWizardWorkflow();

			// Wizard-only steps: the wizard SDT is loaded before the conditional-confirm setup
			// that follows.
			if (IsInsideWizard())
			{
				AppendWizardSDTLoad(sb);

				if (HasConditionalConfirm())
				{
					InitializeConditionalConfirm(sb);
				}
				else
				{
					// Without a conditional confirm, the table is hidden by emitting a line such
					// as "<TableConditionalConfirm value>.Visible=False".
					sb.AppendLine(this.TableConditionalConfirm + ".Visible=False");
				}
			}

			initializeMultiRows();
			
			//Grids initialization
			CodeGridsInitialization(sb);

			//Attributes initialization
			CodeAttributesInitialization(sb);

			AppendDynamicLayoutStandardCode(sb, "Start");

			AppendMultipleSelectionInitializationCode(sb);

			// The line separator Start code is added only when that user control is enabled.
			if (IsLineSeparatorUserControlEnabled())
			{
				AppendLineSeparatorUserControlStartCode(sb);
			}

			//Other standalone actions that don't need a wizard and could be contained in the Start event.
			AppendStandaloneActionStartEventInitializationCode(sb);

			return sb.ToString();
		}

		#region Attributes Handling

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Visits every element matched by "//Attributes"; the foreach casts each one to
			// AttributesNode, so an element of another type raises InvalidCastException.
			foreach (AttributesNode attributeNode in this.SelectElements("//Attributes"))
			{
				AppendAttributesSectionInitializationCode(attributeNode, sb);
			}
		}

		#endregion

		#region Custom Events from Layout

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			string generatedCode;
			// The explicit cast throws if the layout object is not a WebPanel.
			WebPanel layoutObject = (WebPanel)GetLayoutObject();

			// Layout types whose property is not true contribute nothing, and the method appends
			// no lines.
			if (layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				EventsPart eventsCode = layoutObject.Parts.Get<EventsPart>();
				// A missing events part is treated like empty source, so the block below is
				// skipped.
				generatedCode = eventsCode != null ? eventsCode.Source : string.Empty;

				if (!string.IsNullOrEmpty(generatedCode))
				{
					// Takes the first parsed event whose Equals accepts methodId; the as-cast
					// gives null when no match exists or the match is not a MethodCode, and then
					// nothing is appended.
					MethodCode currentMethod = CodeFragment.GetParsedEventLines(generatedCode).FirstOrDefault(c => c.Equals(methodId)) as MethodCode;

					if (currentMethod != null)
					{
						// Unconditional lines come first, followed by the per-grid lines built
						// from the same method.
						AppendUnconditionalEventCodeFromLayout(sb, currentMethod);
						AppendGridRelatedEventCodeFromLayout(sb, currentMethod);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			IEnumerable<BaseGridNode> grids = SelectGrids(); 
			// With no grids there is nothing to wrap, so no grid-specific text is emitted.
			if (grids.IsEmpty())
				return;

			// Two independent parses of the same method text: one collects text between "//+
			// If.Grid" and "//-" markers, the other collects text between "//+ If.Filters" and
			// "//-".
			string[] commandLines = (new BasicParser(currentMethod.ToString()))
                        .SelectTextBetween(new string[] { @"//+ If.Grid" }, new string[] { @"//-" });
			string[] filterLines = (new BasicParser(currentMethod.ToString()))
                        .SelectTextBetween(new string[] { @"//+ If.Filters" }, new string[] { @"//-" });

			// Every collected line is repeated per grid in that grid's condition. For example, two
			// grids and three command lines produce six wrapped lines, in grid order.
			foreach (BaseGridNode grid in grids)
			{
				foreach (string commandLine in commandLines)
				{
					sb.AppendLine(grid.WrapInGridCondition(commandLine));
				}

				FiltersNode filters = grid.GetChildByType<FiltersNode>();

				if (filters != null)
				{
					// Filter-marked lines are copied only when the grid's filters are generic; a
					// grid without a FiltersNode skips both filter blocks.
					if (filters.IsGenericFilter())
					{
						foreach (string filterLine in filterLines)
						{
							sb.AppendLine(grid.WrapInGridCondition(filterLine));
						}
					}

					// Only layouts implementing IDetailedFilterLayout get a layout-specific
					// section. The filter layout picks exactly one of the named sections, and any
					// other enum value appends nothing.
					if (GetLayoutObject() is IDetailedFilterLayout)
					{
						var layout = filters.GetFilterLayout();

						switch (layout)
						{
							case FilterLayoutEnum.Combined:
								// The section name is the string receiver, and the section text is
								// taken from the full method text.
								string combinedFiltersSection = "CombinedFilters".GetSectionFromText(currentMethod.ToString());
								sb.AppendLine(grid.WrapInGridCondition(combinedFiltersSection));
								break;
							case FilterLayoutEnum.OnlyGeneric:
								string onlyGenericFilterSection = "OnlyGenericFilter".GetSectionFromText(currentMethod.ToString());
								sb.AppendLine(grid.WrapInGridCondition(onlyGenericFilterSection));
								break;
							case FilterLayoutEnum.OnlyDetailed:
								string onlyDetailedFilterSection = "OnlyDetailedFilter".GetSectionFromText(currentMethod.ToString());
								sb.AppendLine(grid.WrapInGridCondition(onlyDetailedFilterSection));
								break;
							default:
								break;
						}
					}
				}

				var actions = grid.GetChildByType<ActionsNode>();

				if (actions != null)
				{
					// Each region the layout offers is checked separately. Region R adds the
					// section "Actions.R" only when at least one child action belongs to R, so
					// regions without actions emit nothing.
					foreach (string region in GetLayoutObject().AvailableActionsRegions)
					{
						if (actions.ChildNodes.Any(x => x.IsActionOfRegion(region)))
						{
							string actionSection = $@"Actions.{region}".GetSectionFromText(currentMethod.ToString());
							sb.AppendLine(grid.WrapInGridCondition(actionSection));
						}
					}
				}
			}
		}


		#endregion
		#endregion
	}

	#endregion
}
