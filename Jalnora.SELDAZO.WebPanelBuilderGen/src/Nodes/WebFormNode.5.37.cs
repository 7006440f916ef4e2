/*
 * Builds generated procedural source text for a web form by appending lines to a StringBuilder
 * passed in by the caller. Each method finds its nodes with path selectors: grids through
 * SelectGrids, and LineSeparator, WizardMain and Attributes elements through SelectElements or
 * SelectSingleNode. It then writes statements such as Call, If/Else/EndIf, property assignments
 * and Do routine invocations, built from the node's properties. Some methods hand each node to a
 * same-named overload. Two members answer method-parameter queries with fixed values.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Entities;
using System;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Log;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Run;
using Jalnora.SELDAZO.DesignerCommands;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Selection;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using System.CodeDom;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.HTMLForm.Design;
using Jalnora.Genexus.Common.Objects.Properties.Values;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.CodeGenerationMacro;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Common.Framework.Warnings;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Framework.Tasks;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Common.Framework.Selection.Engine;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Controls;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ExtensionPoints;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.StyleGuide;
using LanviRa.Utils.CSharp;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DynamicWC;
using Jalnora.Common.Helpers.CodeSecurity;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils.Java;
using UdmObject = Jalnora.SELDAZO.Common.UdmObject;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes pair a key with a name string. Some
	// names carry single quotes inside the string, such as 'U_StartPage'. Others contain the
	// {InternalName} placeholder, such as SELDAZOFilterValuesSDT_{InternalName}. The last two
	// VariableDef attributes give only a key.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.A, ControlVisibilityType_Enum.A, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.A, ControlVisibilityType_Enum.A, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.A, ControlVisibilityType_Enum.A, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.A, ControlVisibilityType_Enum.A, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.A, MethodVisibilityType_Enum.D, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.A, MethodVisibilityType_Enum.A, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.N, MethodVisibilityType_Enum.N, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.A, MethodVisibilityType_Enum.D, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.A, ControlVisibilityType_Enum.A, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.A, ControlVisibilityType_Enum.A, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.A, ControlVisibilityType_Enum.A, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.A, ControlVisibilityType_Enum.A, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.A, ControlVisibilityType_Enum.A, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.A, ControlVisibilityType_Enum.A, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.A, ControlVisibilityType_Enum.A, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.A, ControlVisibilityType_Enum.A, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.A, MethodVisibilityType_Enum.A, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.N, MethodVisibilityType_Enum.N, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.N, MethodVisibilityType_Enum.N, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.A, MethodVisibilityType_Enum.A, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.C, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.C, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.C, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.C, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.C, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.A, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.C, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.C, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.C, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.C, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.C, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.C, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.A, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.A, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.A, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.A, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.C, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.A, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.A, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.C, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.A, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.C, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.C, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.C, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.C, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.C, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.C, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.C, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.A, MethodVisibilityType_Enum.D, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.N, MethodVisibilityType_Enum.N, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.A, MethodVisibilityType_Enum.D, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.C, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.C, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.C, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.C, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.C, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.C, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.C, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.C, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.C, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.C, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.C, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Handles only grids with both ShowPagingControls and PersistRowsPerPage set. For each one
		// it emits a load call, a fallback to the grid's Rows value when nothing was loaded, and a
		// copy into the grid-settings variable. For example, Rows 10 and RowsPerPage
		// "GridRowsPerPage" give a fallback line "&GridRowsPerPage = 10".
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				if (baseGridNode.ShowPagingControls && baseGridNode.PersistRowsPerPage)
				{
					// The grid name goes inside !"..." with escaped quotes, while the RowsPerPage
					// and RowsPerPageLoaded names get a leading &. PgmName is always the first
					// argument.
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.Grid + "\", &" + baseGridNode.RowsPerPage + ", &" + baseGridNode.RowsPerPageLoaded + ")");
					sb.AppendLine("If not &" + baseGridNode.RowsPerPageLoaded);
					// Rows is formatted directly into the text, so the fallback is a numeric
					// literal and not a variable reference.
					sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.RowsPerPage, baseGridNode.Rows));
					sb.AppendLine("EndIf");
					// This assignment comes after EndIf, so it runs whether the value was loaded
					// or defaulted.
					sb.AppendLine("&" + baseGridNode.GridSettingsRowsPerPage + " = &" + baseGridNode.RowsPerPage);
					// Only WithBaseTable and SDTGrid grids get their Rows property set from the
					// variable. Other grid types stop after the settings copy.
					if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine(baseGridNode.Grid + ".Rows = &" + baseGridNode.RowsPerPage);
					}
				}
			}
		}
		// Appends nothing unless WebFormGenerator is CS80. In that case each LineSeparator node
		// found anywhere below this node is passed, in selection order, to the overload that takes
		// the node.
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb) 
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.CS80)
			{
				foreach (LineSeparatorNode lineSepNode in SelectElements("//LineSeparator"))
				{
					AppendLineSeparatorUserControlStartCode(lineSepNode, sb);
				}
			}
		}
		// Appends nothing when no WizardMain node exists. Otherwise only the single node returned
		// by GetWizardMainNode is passed to the overload.
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				AppendWizardMainStartCode(wizardMainNode, sb);
			}
		}
		// Counts every WizardMain element anywhere below this node. GetWizardMainNode, by
		// contrast, returns a single match.
		internal int GetWizardNodesQuantity()
		{
			return SelectElements("//WizardMain").Count;
		}
		internal WizardMainNode GetWizardMainNode()
		{
			// The as cast yields null when the selected node is not a WizardMainNode, which is why
			// AppendWizardMainStartCode checks for null.
			return this.SelectSingleNode("//WizardMain") as WizardMainNode;
		}
		// Writes refresh code only for SDT grids that are not preloaded. Any other grid leaves
		// sbRefresh unchanged, with not even the leading blank line. The steps run in a fixed
		// order: default routines, filter summary, the user load routine, filter controls,
		// autorefresh, the no-results toggle and the paging update. Because the no-results check
		// and the paging update come after the Do of UserSDTLoad, in the generated code they run
		// after the load routine.
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				if (!baseGridNode.IsPreloaded)
				{
					sbRefresh.AppendLine();
					// Default SDT routines are emitted only when the grid has a base table. An SDT
					// grid without one relies on the user load routine alone.
					if (baseGridNode.HasBaseTable)
					{
						DefaultSDTRoutines(baseGridNode, sbRefresh);
					}
					if (baseGridNode.ShowFiltersToUser)
					{
						sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
					}
					sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
					// Filter control code is skipped when the grid uses a server data store, even
					// if ShowGridFilters is set.
					if (baseGridNode.ShowGridFilters && !baseGridNode.UsingServerDataStore)
					{
						AppendFilterControlsCode(baseGridNode, sbRefresh);
					}
					// The extra blank line separates the autorefresh block from the preceding
					// statements.
					if (baseGridNode.HasAutorefresh)
					{
						sbRefresh.AppendLine();
						AppendAutorefreshCode(baseGridNode, sbRefresh);
					}
					if (baseGridNode.ShowNoResultsFoundWhenResultEmptyAndPageOne)
					{
						// With CurrentPage "GridCurrentPage" and SDTVariable "Products", this
						// emits "If &GridCurrentPage = 1 and &Products.Count = 0". The no-results
						// table is shown only on page one with an empty collection and is hidden
						// in every other case.
						sbRefresh.AppendLine(string.Format("If &{0} = 1 and &{1}.Count = 0", baseGridNode.CurrentPage, baseGridNode.SDTVariable));
						sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
						sbRefresh.AppendLine("Else");
						sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
						sbRefresh.AppendLine("EndIf");
					}
					// A Rows value of zero or less emits no paging update call.
					if (baseGridNode.Rows > 0)
					{
						sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls);
					}
				}
			}
		}
		// Returns null for every method, whatever attribute is passed.
		public string GetMethodParameters(MethodDefAttribute method) 
		{
			return null;
		}
		// Returns false for every method, whatever attribute is passed.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// Selects Attributes elements relative to this node (.//) and emits a Do of each
		// qualifying node's UserSDTLoad routine.
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode att in base.SelectElements(".//Attributes"))
			{
				// Only an empty AttributeType or the literal "RoutineCall" qualifies. Any other
				// type is skipped.
				if (att.AttributeType == String.Empty || att.AttributeType == "RoutineCall")
				{
					// The node's Directive is passed to HasNoAS, and the Do line is written only
					// when that returns false.
					if (!this.HasNoAS(att.Directive))
					{
						// The line break is written before the statement, so each Do starts on its
						// own line and nothing follows the last one.
						sbRefresh.AppendFormat("\r\nDo {0}", att.UserSDTLoad);
					}
				}
			}
		}
	}
}
