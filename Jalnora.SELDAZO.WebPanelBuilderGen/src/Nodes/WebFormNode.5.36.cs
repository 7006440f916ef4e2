/*
 * Part of a designer node for a web panel form; these members write lines of generated event code
 * into a caller-supplied StringBuilder and read the node tree through SelectElements, SelectSingle
 * and SelectGrids. The start-time helpers cover three things: rows-per-page set-up for paged
 * grids, runtime references for line separators, and runtime references for the wizard. The
 * refresh helpers emit calls that reload SDT grids and attribute SDTs. Every helper only appends
 * and keeps no state between calls. When nothing qualifies, the builder is left unchanged, so
 * callers can call them unconditionally.
 */
#region Using directives
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Utils;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Text;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Printers;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers.TreeFunctions;
using Artech.GXplorer.Common;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Actions;
using Artech.Architecture.UI.Framework.Interest;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.OTAHelpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UDMExtensions;
using Artech.LanviRa.Resources.WizardControl;
using Artech.LanviRa.Resources.GridControl;
using Artech.LanviRa.Resources.PopOverControl;
using Artech.LanviRa.Resources.TimerControl;
using Artech.LanviRa.Utils;
using Artech.Udm.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Repositories.V8;
using Jalnora.SELDAZO.ObjectDesigner.Actions.TableGenerationSettings;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Reference;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.ComponentInfo;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;

using LanviRa.Utils;
using Resources = LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Business;
using Jalnora.SELDAZO.ObjectDesigner.Business;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PlatformEditors;
using Jalnora.SELDAZO.Common.HTMLProcessor;
using Artech.Architecture.Common.Exceptions;
using Artech.Udm.Framework.Platform;
using Artech.Core.UI.Dialogs;

using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Control;

#endregion



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Classes

	// The MethodDef, VariableDef and ControlDef attributes on the class declare, by metadata
	// rather than code, the event routines, native methods, variables and controls tied to this
	// node, each with a visibility kind and a quoted name string; some variable names contain an
	// {InternalName} placeholder.
	[MethodDef("StartPage", MethodType_Enum.EventRoutine, MethodVisibilityType_Enum.Coded, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.EventRoutine, MethodVisibilityType_Enum.Coded, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.EventRoutine, MethodVisibilityType_Enum.Coded, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Native, MethodVisibilityType_Enum.Raw, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Native, MethodVisibilityType_Enum.Raw, "Refresh", false)]

	[VariableDef("GridState", VariableVisibilityType_Enum.Fixed, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Inherited, "GridStateFilterValue", true)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.Inherited, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Inherited, "TrnContextAtt", false)]

	[VariableDef("Window", VariableVisibilityType_Enum.Inherited, "Window", false)]

	[VariableDef("Message", VariableVisibilityType_Enum.Inherited, "Message", false)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Inherited, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Fixed, "ConfirmationSubId", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Inherited, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Inherited, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Inherited, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Inherited, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Inherited, "WizardStepCompleted", true)]

	[VariableDef("ActivityList", VariableVisibilityType_Enum.Fixed, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Fixed, "ActivityListItem", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Fixed, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Inherited, "ControlsListItem", true)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Fixed, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Inherited, "LineSeparatorControlsListItem", true)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Inherited, "GridStateKey", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Inherited, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Inherited, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Inherited, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Inherited, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Inherited, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Inherited, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Inherited, "ColumnTitle", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Inherited, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Inherited, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Inherited, "PopOverSelectedUrl", true)]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Inherited, "ConfirmationRequired", true)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Fixed, "MultiRowCurrentIndex", true)]

	[VariableDef("InCollection", VariableVisibilityType_Enum.Fixed, "InCollection", true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Inherited, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Inherited, "ServerNowVariable", true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.Inherited, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Inherited, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Inherited, "FoundColumn", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Inherited, "HttpRequest", false)]

	/// <summary>
	/// Represents a WebPanel network node.
	/// </summary>
    [NodeDefinition("WebForm", false,
        "LanviRa.Resources.Icons, WebPanel", typeof(Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "PopOver_Section", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Native, MethodVisibilityType_Enum.Raw, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Native, MethodVisibilityType_Enum.Raw, "PopOver_UC.ClearComponent", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmNo", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventRoutine, MethodVisibilityType_Enum.Coded, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Native, MethodVisibilityType_Enum.Fixed, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Variable, ControlVisibilityType_Enum.Fixed, "TableConditionalConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Native, MethodVisibilityType_Enum.Fixed, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Native, MethodVisibilityType_Enum.Fixed, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{

		// Returns null whatever method is passed, so this node supplies no parameter text of its
		// own for any declared method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method passed in.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#region Dependencies
		// Emits the refresh-time code for one grid, and only for a grid that is an SDT grid and is
		// not in default mode. Steps are appended in a fixed order: filter refresh code and filter
		// summary update come before the call to the user load routine, so in the emitted routine
		// they run first. After the load come, in order, order refresh, totalizers, the no-results
		// table toggle and the paging update.
		private void CodeUpdateSDTRoutines(System.Text.StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Grids of any other type get nothing appended, not even the leading blank line.
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}
			// A default-mode SDT grid is also skipped entirely.
			if (baseGridNode.DefaultMode)
			{
				return;
			}

			sbRefresh.AppendLine();
			if (baseGridNode.HasFilters)
			{
				baseGridNode.AppendFiltersRefreshCode(sbRefresh);
			}
			if (baseGridNode.HasFilterSummary)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummaryRoutineName);
			}
			sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoadRoutineName);
			// Order refresh code is added only when the grid has orders that are not themselves in
			// default mode.
			if (baseGridNode.HasOrders && !baseGridNode.OrdersDefaultMode)
			{
				baseGridNode.AppendOrdersRefreshCode(sbRefresh);
			}
			if (baseGridNode.HasTotalizers)
			{
				// A blank line separates the totalizer code from what precedes it.
				sbRefresh.AppendLine();
				baseGridNode.AppendTotalizersRefreshCode(sbRefresh);
			}
			if (baseGridNode.HasNoResultsFoundTable)
			{
				// The no-results table shows only on the first page of an empty collection. For
				// example, with CurrentPage named CurrentPage, the SDT variable named Items and
				// the table named TblNoResults, this emits "If &CurrentPage = 1 and &Items.Count =
				// 0", then "TblNoResults.Visible = True", then Else, "TblNoResults.Visible =
				// False" and EndIf.
				sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage.Name + " = 1 and &" + baseGridNode.SDTVariable.Name + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// With DefaultRowsPerPage zero or negative, no paging-control update call is emitted.
			if (baseGridNode.DefaultRowsPerPage > 0)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControlsRoutineName);
			}
		}
		
		// Appends one Do line per Attributes node found under this node by the relative path
		// ".//Attributes". Nodes in default mode and nodes with no AttributesSDT are skipped.
		private void CodeUpdateAttributesSDTRoutines(System.Text.StringBuilder sbRefresh)
		{
			foreach (AttributesNode item in SelectElements(".//Attributes"))
			{
				if ((item.DefaultMode) || (item.AttributesSDT == null))
				{
					continue;
				}

				// The line break is written before each call rather than after it, so each Do
				// starts on a fresh line but the last one is left unterminated. If no node
				// qualifies, nothing at all is appended.
				sbRefresh.AppendFormat("\r\nDo {0}", item.UserSDTLoad);
			}
		}
#endregion

		// For each grid that has paging turned on and also uses the rows-per-page filter, emits
		// code to load the stored rows-per-page value and fall back to the grid default if none
		// was loaded. It then copies the result into the grid settings variable. Other grids are
		// skipped.
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				if (!grid.Paging)
				{
					continue;
				}
				if (!grid.UseRowsPerPageFilter)
				{
					continue;
				}
				// The grid name is emitted as a quoted literal preceded by "!". For example, with
				// GridName Grid1 and variables Grid1RowsPerPage and Grid1Loaded, this emits
				// SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &Grid1RowsPerPage,
				// &Grid1Loaded).
				sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + grid.GridName + "\", &" + grid.RowsPerPage.Name + ", &" + grid.RowsPerPageLoaded.Name + ")");
				sb.AppendLine("If not &" + grid.RowsPerPageLoaded.Name);
				// With DefaultRowsPerPage 10, the fallback line reads "&Grid1RowsPerPage = 10" and
				// runs only when nothing was loaded.
				sb.AppendLine(string.Format("&{0} = {1}", grid.RowsPerPage.Name, grid.DefaultRowsPerPage));
				sb.AppendLine("EndIf");
				// This copy comes after the fallback, so the settings variable receives the
				// effective value, whether loaded or default.
				sb.AppendLine($"&{grid.GridSettingsRowsPerPage.Name} = &{grid.RowsPerPage.Name}");
				// Only grids with a base table and SDT grids get their Rows property set from the
				// variable; other paged grid types stop after the settings copy.
				if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					sb.AppendLine(grid.GridName + ".Rows = &" + grid.RowsPerPage.Name);
				}
			}
		}

		// Emits nothing unless the form's generator is DevPatternsAdvanced. Otherwise each line
		// separator appends its own runtime references.
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (WebFormGenerator != WebFormGenerators_Enum.DevPatternsAdvanced)
			{
				return;
			}
			// The absolute path "//LineSeparator" searches the whole document, unlike the relative
			// ".//Attributes" used for attribute SDTs.
			foreach (LineSeparatorNode node in base.SelectElements("//LineSeparator"))
			{
				node.GenerateRuntimeReferences(sb);
			}
		}

		// Delegates to the single wizard main node, if one is found. When none exists, the builder
		// is left unchanged.
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.GenerateRuntimeReferences(sb);
			}
		}

		// Counts every WizardMain element in the document, so callers can detect none, one or
		// several wizards.
		internal int GetWizardNodesQuantity()
		{
			return this.SelectElements("//WizardMain").Count;
		}

		// Returns null when no WizardMain element exists. Because of the "as" cast, it also
		// returns null when the first match is not a WizardMainNode.
		internal WizardMainNode GetWizardMainNode()
		{
			return this.SelectSingle("//WizardMain") as WizardMainNode;
		}
	}
	#endregion
}
