/*
 * Turns the web panel layout's event code into code for this web form node, and declares through
 * its class attributes the controls, methods and variables the node defines.
 * AppendEventCodeFromLayout is the entry point. It finds the layout event matching a method id,
 * emits the part of its body outside every "//+ If." marker block, and then emits the blocks that
 * apply to each grid, bound to that grid. Everything is written to the caller's StringBuilder and
 * no state is kept on the node. AppendAttributesSectionsInitializationCode separately lets each
 * Attributes node add its section header code to a buffer.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.UI.ControlDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers.DataProviderExpressions;
using Jalnora.Common.Helpers.ExceptionSupport;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Referencing;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Uta;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.Common.LayoutParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.Common.Helpers.Export;
using Jalnora.SELDAZO.Common.Helpers.Import;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef attribute pairs a key with a second string.
	// Several of those strings contain the literal text "{InternalName}". ActivityLogProperties
	// and ActivityLogProperty use the key-only form.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Never, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Never, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Never, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Never, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Never, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Never, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Never, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Never, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Never, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Standalone, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Never, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Never, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Never, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Never, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Never, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Never, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Standalone, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Standalone, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Standalone, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Standalone, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Never, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Standalone, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Standalone, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Never, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Standalone, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Never, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Never, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Never, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Never, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Never, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Never, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Never, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Never, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Never, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Never, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Never, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Never, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Never, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Never, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Never, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Never, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Never, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Never, "PopOverSelectedUrl", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// Delegates entirely to the Attributes nodes: each one found appends its own section
		/// header code in the order SelectElements returns them. If none are found, sb is left
		/// untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The explicit AttributesNode type in the foreach casts every returned element. An
			// element of any other type throws InvalidCastException instead of being skipped.
			foreach(AttributesNode node in SelectElements("//Attributes"))
			{
				node.AppendAttributesSectionsHeadersCode(sb);
			}
		}
		/// <summary>
		/// Appends the layout's code for the event whose owner plus "Start" equals methodId.
		/// Nothing is appended when the layout has no events code, its events source is empty, or
		/// no such event is found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			MethodCode currentMethod;

			// This direct cast runs before any check, so a layout object that is not a WebPanel
			// throws here rather than returning quietly.
			Jalnora.Genexus.Common.Objects.WebPanel webPanelLayout = (Jalnora.Genexus.Common.Objects.WebPanel)GetLayoutObject();
			// When the layout type does not set this flag, the events part is never read and
			// nothing is appended.
			if (!webPanelLayout.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
				return;

			string layoutEventsCode = webPanelLayout.Parts.Get<EventsPart>().Source;
			if (String.IsNullOrEmpty(layoutEventsCode))
				return;

			// Matching ignores case. For example, an event owned by "Grid" matches methodId
			// "GridStart" or "gridstart". Only the first match is considered. If that match is not
			// a MethodCode, the "as" cast yields null and the method returns.
			currentMethod = CodeFragment.GetParsedEventLines(layoutEventsCode)
				.FirstOrDefault(x => methodId.Equals(String.Format("{0}Start", x.Owner), StringComparison.OrdinalIgnoreCase)) as MethodCode;
			if (currentMethod == null)
				return;

			// The unconditional body is appended before any grid-specific blocks, so in sb the
			// shared code always comes ahead of the code bound to each grid.
			AppendUnconditionalEventCodeFromLayout(sb, currentMethod);

			AppendGridRelatedEventCodeFromLayout(sb, currentMethod);
		}

		/// <summary>
		/// Walks every grid and appends, bound to that grid, the "//+ If.Grid" blocks, then the
		/// filter-related blocks, then the blocks for action regions that hold actions. With two
		/// grids, each block is appended twice, once bound to each grid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// PeekCode yields every fragment between a "//+ If.Grid" start marker and the next
				// "//-" end marker. A fresh parser is built from the method text for each pass.
				foreach (string conditionalEventCode in new BasicParser(currentMethod.ToString()).PeekCode(new string[] { "//+ If.Grid" }, new string[] { "//-" }))
				{
					sb.AppendLine(grid.Bind(conditionalEventCode));
				}

				FiltersNode gridFilters = grid.GetChildByType<FiltersNode>();
				// Grids without a Filters child skip both the "//+ If.Filters" blocks and the
				// layout-specific filter code.
				if (gridFilters != null)
				{
					if (gridFilters.IsVisible())
					{
						foreach (string conditionalEventCode in new BasicParser(currentMethod.ToString()).PeekCode(new string[] { "//+ If.Filters" }, new string[] { "//-" }))
						{
							sb.AppendLine(grid.Bind(conditionalEventCode));
						}
					}

					// This check is separate from the visibility test above. A filters node that
					// is not visible still gets its layout-specific code, as long as the grid's
					// parent is a supported container.
					if (LayoutUtils.IsSupportedGridContainer(grid.GetParent()))
					{
						FilterLayoutEnum filterLayout = gridFilters.FilterLayout;
						// Each listed layout selects one named code piece: Generic_Detailed gives
						// "CombinedFilters", GenericOnly gives "OnlyGenericFilter", DetailedOnly
						// gives "OnlyDetailedFilter", and Off gives "OnlyOffSectionFilter". Any
						// FilterLayout value not listed appends nothing.
						switch (filterLayout)
						{
							case FilterLayoutEnum.Generic_Detailed:
								string conditionalEventCodeBoth = (string)currentMethod.GetConditionalEventCode("CombinedFilters");
								sb.AppendLine(grid.Bind(conditionalEventCodeBoth));
								break;
							case FilterLayoutEnum.GenericOnly:
								string conditionalEventCodeGeneric = (string)currentMethod.GetConditionalEventCode("OnlyGenericFilter");
								sb.AppendLine(grid.Bind(conditionalEventCodeGeneric));
								break;
							case FilterLayoutEnum.DetailedOnly:
								string conditionalEventCodeDetailed = (string)currentMethod.GetConditionalEventCode("OnlyDetailedFilter");
								sb.AppendLine(grid.Bind(conditionalEventCodeDetailed));
								break;
							case FilterLayoutEnum.Off:
								string conditionalEventCodeOff = (string)currentMethod.GetConditionalEventCode("OnlyOffSectionFilter");
								sb.AppendLine(grid.Bind(conditionalEventCodeOff));
								break;
						}
					}
				}

				// This direct cast lets a null child through, which skips the actions step. A
				// child of another type throws InvalidCastException.
				ActionsNode gridActions = (ActionsNode)grid.GetChild(GridSectionType.Actions);
				if (gridActions != null)
				{
					foreach (string layoutActionsRegion in GetLayoutObject().AvailableActionsRegions)
					{
						// Only regions where this grid has at least one action get code. For
						// example, region "Top" with one action there fetches the piece named
						// "TOP_ACTNS_CONDITION". A region with no actions is skipped.
						if (gridActions.GetActionsWithPosition(layoutActionsRegion).Any())
						{
							string conditionalEventCode = (string)currentMethod.GetConditionalEventCode(layoutActionsRegion.ToUpper() + "_ACTNS_CONDITION");
							sb.AppendLine(grid.Bind(conditionalEventCode));
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the part of the event body that applies whatever the form contains. It strips the
		/// Grid, Filters and four filter-layout marker blocks, plus one "_Actions" block per layout
		/// region, and appends whatever text remains.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			BasicParser methodParser = new BasicParser(currentMethod.ToString());
			// Each RemoveCode call drops the text from its start marker through the next "//-".
			// The filter-layout markers use the same names that the grid step passes to
			// GetConditionalEventCode.
			methodParser.RemoveCode(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			methodParser.RemoveCode(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			methodParser.RemoveCode(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			methodParser.RemoveCode(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			methodParser.RemoveCode(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			methodParser.RemoveCode(new string[] { "//+ If.OnlyOffSectionFilter" }, new string[] { "//-" });

			// Region names are upper-cased into the marker. For example, region "Bottom" removes
			// blocks starting with "//+ If.BOTTOM_Actions".
			foreach (string layoutActionsRegion in GetLayoutObject().AvailableActionsRegions)
			{
				methodParser.RemoveCode(new string[] { (String.Format("//+ If.{0}_Actions", layoutActionsRegion.ToUpper())) }, new string[] { "//-" });
			}
			string code = (string)methodParser.ToString();
			// When every line of the body sat inside a conditional block, the result is null or
			// empty and nothing is appended, not even a blank line.
			if (!String.IsNullOrEmpty(code))
			{
				sb.AppendLine(code);
			}
		}

	}
}
