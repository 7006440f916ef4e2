/*
 * Builds the text of generated code for a web panel's start and refresh events and declares,
 * through class attributes, the variables, methods and controls this node contributes. Each
 * private Append/Code method takes a shared StringBuilder and adds lines for one feature: grid
 * rows-per-page setup, line separator start code, SDT reload on refresh, and wizard start code.
 * None of them return anything; the order in which a caller invokes them sets the order of the
 * emitted lines. Child nodes found by element queries (grids, Attributes, LineSeparator,
 * WizardMain) supply names and further code through their own methods.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Common.Framework.Library;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.Common.Package;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Items;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Specs;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.SliHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Flow;
using Jalnora.SELDAZO.Common.TypeDescriptor;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeGenerationHelper;
using Jalnora.SELDAZO.Common.SELDAZOTypeSystem;
using Jalnora.SELDAZO.Common.Variable;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.Common.Conditional;
using Jalnora.SELDAZO.Common.ConditionalEvents;
using Jalnora.SELDAZO.Common.SubStatements;
using Jalnora.SELDAZO.Common.Helpers.QueryViewer.VarDef;
using Jalnora.SELDAZO.Common.Sort;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.ObjectConfiguration;
using Jalnora.SELDAZO.Common.ApiSpecHelper;
using Jalnora.SELDAZO.Common.Database;
using Jalnora.SELDAZO.Common.Transactions;
using Jalnora.SELDAZO.Common.WorkWithPlus;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef attribute registers one variable, method or
	// control with a visibility and a generated name; names containing {InternalName} include this
	// node's internal name.
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	//Node definition
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PrivateSlicedHidden, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PrivateSlicedHidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("Start", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PrivateSlicedHidden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.PrivateSlicedHidden, "Refresh", false)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "Section_CondConf_Dialog_Inner", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PrivateHidden, "TableConditionalConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty
	, ILanviRaPreview
	, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor
	, IDynamicVariablesGenerator
	, IPopOverGenerator
	, IForm
	{

		// Emits code for each paging grid that lets users change rows per page. The code calls
		// SELDAZOLoadRowsPerPage with the program name, the grid control name and the RowsPerPage
		// and RowsPerPageLoaded variables, then falls back to the grid's design-time RowsPerPage
		// when nothing was loaded.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach( BaseGridNode gridNode in this.SelectGrids())
			{
				// Grids without paging are skipped entirely, even when AllowChangeRowsPerPage is
				// set.
				if (!gridNode.HasPaging)
				{
					continue;
				}
				// Paging grids that do not allow changing rows per page add no lines here.
				if (gridNode.AllowChangeRowsPerPage)
				{
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.GetControlName("Grid") + "\", &" + gridNode.GetVariableName("RowsPerPage") + ", &" + gridNode.GetVariableName("RowsPerPageLoaded") + ")");
					sb.AppendLine("If not &" + gridNode.GetVariableName("RowsPerPageLoaded"));
					// For example, a grid with RowsPerPage 10 produces "&<RowsPerPage variable> =
					// 10" inside the If block.
					sb.AppendLine(string.Format("&{0} = {1}", gridNode.GetVariableName("RowsPerPage"), gridNode.RowsPerPage));
					sb.AppendLine("EndIf");
					// This copy is emitted after the EndIf, so GridSettingsRowsPerPage receives
					// the effective value whether it was loaded or defaulted.
					sb.AppendLine("&" + gridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + gridNode.GetVariableName("RowsPerPage"));
					// Only base-table and SDT grids get their control's Rows assigned; other grid
					// types still get the variables set but no Rows line.
					if (( gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable) || ( gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid))
					{
						sb.AppendLine(gridNode.GetControlName("Grid") + ".Rows = &" + gridNode.GetVariableName("RowsPerPage"));
					}
				}
			}
		}

		// Appends nothing unless the generator is WorkWithK2BWWP; otherwise each LineSeparator
		// node adds its own start code, in the order SelectElements yields them.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.WorkWithK2BWWP)
			{
				foreach( LineSeparatorNode item in base.SelectElements("//LineSeparator"))
				{
					item.AppendLineSeparatorUserControlStartCode(sb);
				}
			}
		}

		// Adds a "Do <UserSDTLoad method>" call for every Attributes node whose page routines
		// refresh mode is All. The line break is written before each call, so the calls start on
		// fresh lines after existing text and no trailing break is left.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach( AttributesNode attributesNode in base.SelectElements(".//Attributes"))
			{
				// Attributes nodes with no RefreshRoutines are skipped before their PageRoutines
				// is read.
				if (( attributesNode.RefreshRoutines == null))
				{
					continue;
				}
				if (attributesNode.RefreshRoutines.PageRoutines == RefreshModes_Enum.All)
				{
					sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetMethodName("UserSDTLoad"));
				}
			}
		}

		// Emits the refresh-time reload for one SDT grid. It appends nothing for non-SDT grids or
		// grids that load their SDT only once. Filters and the filter summary are emitted before
		// the load call, and ordering, paging and visibility code after it.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}
			if (baseGridNode.LoadSDTOnlyOnce)
			{
				return;
			}
			// The leading empty line separates this grid's block from earlier refresh code in the
			// same builder.
			sbRefresh.AppendLine();
			if (baseGridNode.HasFiltersToLoad)
			{
				baseGridNode.AppendLoadFiltersCode(sbRefresh);
			}
			if (( baseGridNode.HasFiltersForUpdateFilterSummary))
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
			}
			sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
			// Ordering is emitted here only when the grid has orders and UserSDTLoad does not
			// already order, so the collection is not sorted twice.
			if (baseGridNode.HasOrders && !baseGridNode.OrderedInUserSDTLoad)
			{
				baseGridNode.AppendSDTOrderCode(sbRefresh);
			}
			if (baseGridNode.HasSDTPaging)
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendSDTPagingCode(sbRefresh);
			}
			// The generated condition shows the no-results table only when the current page is 1
			// and the SDT is empty. For example, CurrentPage 2 with Count 0 hides it, and
			// CurrentPage 1 with Count 0 shows it.
			if (baseGridNode.HasNoResultsFoundTable)
			{
				sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// UpdatePagingControls is called only for a positive RowsPerPage; a value of zero or
			// below skips it.
			if (baseGridNode.RowsPerPage > 0)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
			}
		}

		// Returns null regardless of the method definition passed.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition, whatever it is.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Passes the builder to the WizardMain node returned by GetWizardMainNode. When none is
		// found, nothing is appended.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMain = this.GetWizardMainNode();
			if (( wizardMain != null))
			{
				wizardMain.AppendWizardMainStartCode(sb);
			}
		}

		/// <summary>
		/// Get the number of WizardMain nodes
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			// Counts all WizardMain elements with LINQ Count, which enumerates the whole
			// selection, while GetWizardMainNode returns just one.
			return base.SelectElements("//WizardMain").Count();
		}

		/// <summary>
		/// Get wizard main node
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			// The as cast yields null both when nothing matches and when the match is not a
			// WizardMainNode, which is why AppendWizardMainStartCode checks for null. With several
			// WizardMain nodes, only the one SelectSingleElement picks is returned.
			return base.SelectSingleElement("//WizardMain") as WizardMainNode;
		}

	}

}
