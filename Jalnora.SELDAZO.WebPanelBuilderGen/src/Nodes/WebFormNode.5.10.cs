/*
 * Writes generated event source text for a web form designer node into a StringBuilder that the
 * caller passes in. The class attributes declare the events, controls and variables the node
 * contributes. Event code comes from three places: the linked layout object's Events part, from
 * which only the method with a matching ID is kept and its conditional regions are stripped; each
 * grid's own layout event code; and each LayoutContent node's event code, wrapped in markers that
 * name its layout. Start-event setup assigns server date variables when a semantic date range
 * filter is present and then hands off to every grid. Each method writes into the shared builder
 * and returns nothing, so the order of calls sets the order of the generated text.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.QA;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.PropertyTreeModel;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Text;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.Genexus.Common.Enums;
using Jalnora.SELDAZO.Genexus.Common.Helpers;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.Element;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ObjectDesigner;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Helpers.Rules;
using System.Diagnostics.Contracts;
using Artech.Genexus.Common.Collections;
using Artech.Common;
using Jalnora.SELDAZO.Common.Controls;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Framework.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands.Std;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Artech.Core.UI;
using Jalnora.SELDAZO.Genexus.Common.Entities;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControlsProcessing;
using Layout = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Layout;

using static Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare, by internal id, the events, controls and variables this node
	// contributes to the generated object. Most pair the id with a kind, a visibility and a
	// generated name, and a few VariableDef entries give only the id. Some generated names carry
	// an {InternalName} placeholder, such as "SELDAZOFilterValuesSDT_{InternalName}". Code below
	// refers to these entries by id, for example GetVariableName("ServerDateVariable").
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
							IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
							IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends the initialization code of every AttributesNode returned by the "//Attributes"
		// selection, in the order the selection returns them. If there are none, nothing is
		// written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode attributesNode in base.SelectElements<AttributesNode>("//Attributes"))
			{
				attributesNode.AppendInitializationCode(sb);
			}
		}

        #region IGenerateCode Implementation

        /// <summary>
        /// Appends the code from the layout object to be used in the specified method
        /// or event, taken from the Layout Event Part, and the grid related event code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Layout-level code is read only when the layout object has InheritEvents set. The
			// grid-related code at the end of the method is appended either way.
			if (GetLayoutObject().InheritEvents)
			{
				string eventsSource = GetLayoutObject().KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;
				// An Events part that holds only whitespace is skipped, so nothing is parsed for
				// it.
				if (!string.IsNullOrEmpty(eventsSource.Trim()))
				{
					// Only the first parsed fragment that is a MethodCode with an ID equal to
					// methodId is used. For methodId "Start", a later duplicate "Start" block in
					// the same source would be ignored. If no fragment matches, no layout-level
					// code is appended.
					MethodCode currentMethod = CodeFragment.GetParsedEventLines(eventsSource).FirstOrDefault(fragment => fragment is MethodCode && ((MethodCode)fragment).ID == methodId) as MethodCode;
					if (currentMethod != null)
					{
						AppendUnconditionalEventCodeFromLayout(sb, currentMethod);
					}
				}
			}
			// Grid code is written after any layout-level code. This happens even when the layout
			// does not inherit events or has no matching method.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Lets each grid contribute its own code for the same method id, in the order SelectGrids
		// returns the grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				grid.AppendEventCodeFromLayout(sb, methodId);
			}
		}

		// Keeps the parts of a layout event that apply to every form. The method text is loaded
		// into a BasicParser. The parser is then asked to remove each conditional region, each
		// opened by an "//+ If...." start marker and closed by "//-". What remains is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			BasicParser parser = new BasicParser(currentMethod.ToString());
			// Regions for grids, filters, combined filters, detailed-only filters and generic-only
			// filters are removed here. The grid-related path above appends grid event code
			// separately, so grid content does not come from this unconditional text.
			parser.RemoveFragment(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			parser.RemoveFragment(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.RemoveFragment(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.RemoveFragment(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.RemoveFragment(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			// Each action region that the layout lists in AvailableActionsRegions is removed as
			// well. Its start marker comes from GetActionRegionStartComment, and it uses the same
			// "//-" end marker.
			foreach (string text in GetLayoutObject().AvailableActionsRegions)
			{
				parser.RemoveFragment(new string[] { GetActionRegionStartComment(text) }, new string[] { "//-" });
			}

			string eventCode = parser.ToString();
			// If stripping leaves an empty string, nothing is appended, not even a blank line.
			if (!string.IsNullOrEmpty(eventCode))
			{
				sb.AppendLine(eventCode);
			}
		}

		// For every LayoutContent node found by the ".//LayoutContent" selection, asks the node
		// for its code for eventId. Each non-blank result is written as a block: a blank line, a
		// start marker, the code, and an end marker.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			foreach (LayoutContentNode layoutContentNode in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				string code = layoutContentNode.GetEventCode(eventId);
				// Code that is empty or only whitespace adds no block and no markers.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					// Both markers carry the layout name resolved from LayoutId in this object's
					// model. For a layout named Main, the block opens with "//+ Code inherited
					// form layout Main start" and closes with the matching "//-" line. This
					// follows the same "//+" and "//-" convention as the regions stripped above.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", LayoutHelper.GetLayoutName(layoutContentNode.LayoutId, this.KBObject.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", LayoutHelper.GetLayoutName(layoutContentNode.LayoutId, this.KBObject.Model)));
				}
			}
		}

		// Writes Start-event setup for grids. Shared date variables come first, then each grid's
		// own initialization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// The two assignments are emitted only when IncludesSemanticDateRangeFilter reports
			// such a filter. They are written before any grid's Start code. Variable names come
			// from GetVariableName with the ids declared in the VariableDef attributes. If the
			// name resolves to ServerDateVariable, the first line reads "&ServerDateVariable =
			// SELDAZOGetCurrentDate.Udp()".
			if (IncludesSemanticDateRangeFilter())
			{
				sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");//Date grid filters
				sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
			}
			// Each grid appends its own Start-event initialization, in the order SelectGrids
			// returns the grids. With no grids, only the optional date lines are written.
			foreach (BaseGridNode grid in SelectGrids())
			{
				grid.AppendStartEventInitializationCode(sb);
			}
		}
    }
    #endregion
}
