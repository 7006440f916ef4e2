/*
 * Generates the text of event code for a web form node by appending lines to a caller's
 * StringBuilder. The generated language uses "&" variables, "Do" subroutine calls and
 * If/Else/EndIf blocks. The helpers fill start and refresh code: rows-per-page setup for grids,
 * the line separator controls list, SDT load routines for attribute blocks and SDT grids, and
 * wizard SDT setup. Each helper only appends, so the caller decides where its lines land. Wizard
 * helpers find the WizardMain node by searching the node tree, and no state is cached between
 * calls.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Constants;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Core.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Core.CommonUI;
using Jalnora.SELDAZO.ObjectDesigner.UI.GridDesign;
using Jalnora.Architecture.UI.Framework;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.Core.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, methods and variables the node owns, each with a
	// visibility, a generated name and a trailing boolean flag; some generated names carry an
	// {InternalName} placeholder, and GetVariableName, GetControlName and GetMethodName calls
	// elsewhere look up entries by the first string.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),InternalNameVisible = false, CaptionProperties ="Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog",true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner",true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes",true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo",true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable",true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container",true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmNo'",true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm",true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HtmlContainer, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.GenerateHidden, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.GenerateHidden, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Generate, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Generate, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GenerateHidden, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Generate, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GenerateHidden, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GenerateHidden, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GenerateHidden, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GenerateHidden, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GenerateHidden, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Generate, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GenerateHidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Generate, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Generate, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Generate, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GenerateHidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Generate, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GenerateHidden, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GenerateHidden, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateHidden, "GridColumn",true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GenerateHidden, "SELDAZOFilterValuesSDT_{InternalName}",true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GenerateHidden, "ColumnTitle",true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GenerateHidden, "GridColumnSelectedByDefault",true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GenerateHidden, "SELDAZOFilterValuesSDTItem_{InternalName}",true)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Default, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GenerateHidden, "MultipleFilterItem_{InternalName}",true)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Default, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GenerateHidden, "AttributeName",true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GenerateHidden, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GenerateHidden, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GenerateHidden, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GenerateHidden, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GenerateHidden, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateHidden, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GenerateHidden, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GenerateHidden, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GenerateHidden, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Only grids that have both IncludeRowsPerPageSelector and PersistRowsPerPage emit code.
		// For a grid whose RowsPerPage is 10, this emits a load call, then an If block that sets
		// the rows-per-page variable to 10 when nothing was loaded, copies the result into the
		// grid-settings variable, and for base-table or SDT grids sets the Grid control's Rows.
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				if (gridNode.IncludeRowsPerPageSelector && gridNode.PersistRowsPerPage)
				{
					// The grid control name is written inside quotes with a leading "!", while the
					// two variables are passed by reference with "&".
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.GetControlName("Grid") + "\", &" + gridNode.GetVariableName("RowsPerPage") + ", &" + gridNode.GetVariableName("RowsPerPageLoaded") + ")");
					sb.AppendLine("If not &" + gridNode.GetVariableName("RowsPerPageLoaded"));
					// The design-time RowsPerPage is the fallback used only when the load call
					// reports nothing loaded.
					sb.AppendLine(string.Format("&{0} = {1}", gridNode.GetVariableName("RowsPerPage"), gridNode.RowsPerPage));
					sb.AppendLine("EndIf");
					// This copy comes after the fallback, so the settings variable receives the
					// final value, whether it was loaded or defaulted.
					sb.AppendLine("&" + gridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + gridNode.GetVariableName("RowsPerPage"));
					// Grids of any other type get no Rows assignment, only the variable setup
					// above.
					if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine(gridNode.GetControlName("Grid") + ".Rows = &" + gridNode.GetVariableName("RowsPerPage"));
					}
				}
			}
		}
		// Nothing is emitted unless ShouldGenerateLineSeparatorUserControl is true.
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				// The list variable is created before any separator node appends its own code, so
				// those lines follow the initialization.
				sb.AppendLine(string.Format("&{0} = new()", this.GetVariableName("LineSeparatorControlsList")));
				// "//LineSeparator" searches from the document root, so separators anywhere in the
				// form are included, not only those under this node.
				foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements("//LineSeparator"))
				{
					lineSeparatorNode.AppendLineSeparatorAddControl(sb);
				}
			}
		}
		// ".//Attributes" selects descendants of this node. Only blocks with an SDT variable that
		// is loaded by the user get a call to their UserSDTLoad routine.
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributesNode in base.SelectElements(".//Attributes"))
			{
				if (attributesNode.SDTVariable != null && attributesNode.LoadSDTByUser)
				{
					// AppendFormat puts the line break before each "Do", unlike the AppendLine
					// calls elsewhere, so the last call has no trailing newline.
					sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetMethodName("UserSDTLoad"));
				}
			}
		}
		// Skips grids that are not SDT grids and grids loaded manually. Otherwise the emitted
		// steps run in this order: update filter variables, update the filter summary, load the
		// SDT, apply ordering, emit UDM output code, set no-results visibility and update paging.
		// Filter values are therefore in place before the load routine runs.
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid || baseGridNode.IsLoadedManually)
			{
				return;
			}
			sbRefresh.AppendLine();
			if (baseGridNode.HasFilters)
			{
				baseGridNode.AppendFilterVariablesUpdateCode(sbRefresh);
			}
			if (baseGridNode.ShouldGenerateUpdateFilterSummaryMethod)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
			}
			sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
			// Ordering code is emitted only when the grid has orders and the order is not fixed.
			if (baseGridNode.HasOrders && !baseGridNode.IsOrderFixed)
			{
				baseGridNode.AppendOrderSDTCode(sbRefresh);
			}
			if (UDMHelper.GetIsUDM(baseGridNode))
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendSDTGridOutputRelatedCode(sbRefresh);
			}
			// The no-results table is shown only on page 1 with an empty SDT. On page 2 with zero
			// rows, the Else branch hides it.
			if (baseGridNode.ShowNoResultsFoundTable)
			{
				sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// A RowsPerPage of 0 or less emits no paging update.
			if (baseGridNode.RowsPerPage > 0)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
			}
		}
		// Returns null for every method definition, whichever method is passed.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		// Returns false for every method definition.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// Emits nothing when the document has no WizardMain node. Otherwise that node appends its
		// own SDT property initialization.
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = this.GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendInitializeWizardSDTVariableProperties(sb);
			}
		}
		// Counts WizardMain elements across the whole document, starting from the root.
		internal int GetWizardNodesQuantity()
		{
			return this.SelectElements("//WizardMain").Count();
		}
		// Returns the first WizardMain match cast with "as", so the result is null when there is
		// no match or the match is not a WizardMainNode.
		internal WizardMainNode GetWizardMainNode()
		{
			return base.SelectElement("//WizardMain") as WizardMainNode;
		}
		// A form inside a wizard uses its own WizardMainSDT variable. Otherwise it falls back to
		// the WizardSDT variable of the document's WizardMain node, and returns null when neither
		// applies. GetWizardMainNode runs its search again on each call.
		private string GetWizardSDTVariableName()
		{
			if (this.IsInsideWizard())
			{
				return (string)this.GetVariableName("WizardMainSDT");
			}
			if (this.GetWizardMainNode() != null)
			{
				return (string)this.GetWizardMainNode().GetVariableName("WizardSDT");
			}
			return null;
		}
		// Inside a wizard, the start code rebuilds the WizardMainSDT from the JSON held in the
		// WizardData variable. Outside a wizard nothing is emitted.
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (this.IsInsideWizard())
			{
				sb.AppendLine("&" + this.GetVariableName("WizardMainSDT") + ".FromJSon(&" + this.GetVariableName("WizardData") + ")");
			}
		}
	}
}
