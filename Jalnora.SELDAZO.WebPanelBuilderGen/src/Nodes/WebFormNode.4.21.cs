/*
 * Builds event source text for a web form node by appending lines to a caller-supplied
 * StringBuilder. AppendEventCodeFromLayout is the entry point for an event id: for Start it takes
 * the layout object's own Start event, keeps only its leading part, and then lets each grid add
 * its layout code; for Refresh only the grids contribute. AppendDynamicLayoutStandardCode wraps
 * the code each LayoutContent element supplies for an event in start and end marker comments.
 * AppendStartEventGridInitializationCode emits a server date or date-time assignment followed by
 * each grid's attribute initialization. Every method here writes through AppendWithNewLine or
 * hands the same builder to grid nodes, so the order of calls is the order of lines in the result.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions.Control;
using LanviRa.Utils.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.UI.CustomControls;
using Jalnora.Genexus.Common.Services;
using Jalnora.Common.Framework.References;
using Jalnora.Common.Framework.Location;
using Jalnora.Architecture.Common;
using Jalnora.Common.Properties;
using WpClient = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definitions.WpClient;
using Jalnora.SELDAZO.Common.Framework.Design.UndoActions;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Form Node and Methods	

	// Registers the node as "WebForm", with its icon resource and its caption taken from the Title
	// property, then lists, feature by feature, the controls, variables and methods it defines,
	// each pairing a definition key with a generated name. Events such as Start and
	// K2BT_ModalWindow.OnClose are ACTION entries, while quoted names such as 'U_StartPage' are
	// SUBROUTINE entries; the multifilter names carry an {InternalName} placeholder.
	[NodeDefinition("WebForm", false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	/* Confirm dialog */
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog", true )]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnOKClicked", true )]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnCancelClicked", true )]
	[MethodDef("ConfirmYes", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true )]
	[MethodDef("ConfirmNo", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true )]
	/* Standard events */
	[MethodDef("Refresh", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "Refresh", false )]
	[MethodDef("Start", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "Start", false )]
	[MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_StartPage'", false )]
	[MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_OpenPage'", false )]
	[MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_RefreshPage'", false )]
	/* Wizard */
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true )]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_WizardConfirm'", true )]

	/* Pop over */
	[ControlDef("PopOverSection", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "PopOver_WC", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]

	/* Context help */
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "ContextHelpUserControl", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]

	/* Modal window */
	[ControlDef("ModalWindow", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.FATHOM, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PRIVATE, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PRIVATE, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PRIVATE, "ModalEventReturnValues", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.ACTION, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
	
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
	
	[VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PRIVATE, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]	
	
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]	
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]	
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]

	/*START EXPORT GRAPH*/
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
	/*END EXPORT GRAPH*/
	[VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]	


	[VariableDef("ActivityLogProperty")]	
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]	
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]			
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]

	//START MULTIFILTER
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	//END MULTIFILTER
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]	
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
	
	/* Services for multiple row */
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]	
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PRIVATE, "GridConfiguration", true)]	
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]	
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]	
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps this and the other helpers below as separate frames rather than letting
		// the JIT fold them into their callers.
		[MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// The event id is compared upper-cased, so "Start", "start" and "START" all take this
			// branch; a null id or any id other than Start or Refresh appends nothing.
			if (methodId != null && methodId.ToUpper() == "START")
			{
				// The layout's own Start code is added only when layouts are enabled and a layout
				// object exists; the grid step after this block runs for Start in either case.
				if (LayoutsEnabled)
				{
					var layout = GetLayoutObject();

					if (layout != null)
					{
						// The whole events source of the layout's knowledge-base object is parsed;
						// an empty source skips straight to the grid step.
						EventsPart ep = layout.KBObject.Parts.Get<EventsPart>();
						string code = ep.Source;
						if (!string.IsNullOrEmpty(code))
						{
							// Picks the first parsed line that is a MethodCode of type EVENT named
							// START, both compared upper-cased, so a layout with several Start
							// events contributes only the first.
							MethodCode layoutStartSubroutine = CodeFragment.GetParsedEventLines(code).FirstOrDefault(x => x is MethodCode && "EVENT".Equals(((MethodCode)x).MethodType.ToUpper()) && "START".Equals(((MethodCode)x).MethodName.ToUpper())) as MethodCode;
							if (layoutStartSubroutine != null)
							{
								// Called only after GetLayoutObject returned non-null above; the
								// callee fetches the layout again to read its action regions.
								AppendUnconditionalEventCodeFromLayout(sb, layoutStartSubroutine);
							}
						}
					}
				}
				// Grid code for Start is appended after the layout's Start code, so grid lines
				// always follow it in the output.
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
			}
			else if (methodId != null && methodId.ToUpper() == "REFRESH")
			{
				// Refresh has no layout-level event code; only grids contribute.
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
			}
		}
		
		
		[MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Each grid receives the same builder in turn, so their code is appended in the order
			// SelectGrids yields them.
			foreach (BaseGridNode grid in SelectGrids())
			{	
				grid.AppendEventCodeFromLayout(sb, methodId);
			}
		}
		
		
		[MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// The parser works over the source of the layout's Start event found by
			// AppendEventCodeFromLayout.
			BasicParser currentMethodParser = new BasicParser(currentMethod.Source);
			
			// Holds the only text this method appends; it stays null if nothing precedes the
			// OnlyGenericFilter keyword.
			string notMatchingRegions = null;
			
			// For each region name R the layout reports, the parser gets "//+ R" as the start
			// marker and "//-" as the end marker; this runs before the read below, so it shapes
			// the text that read returns.
			foreach (string notMatchingControlMarkers in GetLayoutObject().AvailableActionsRegions)
			{
				currentMethodParser.ExpandRegionMarkersIfPresent(new string[] { $"//+ {notMatchingControlMarkers}" }, new string[] { $"//-" });
			}
			
			// Keeps the parser's text up to the "//+ If.OnlyGenericFilter" keyword.
			notMatchingRegions = currentMethodParser.ReadUntilKeywords(null, $"//+ If.OnlyGenericFilter");
			
			currentMethodParser.ExpandRegionMarkersIfPresent(new string[] { $"//+ If.OnlyDetailedFilter" }, new string[] { $"//-" });
			
			currentMethodParser.ExpandRegionMarkersIfPresent(new string[] { $"//+ If.CombinedFilters" }, new string[] { $"//-" });
			
			currentMethodParser.ExpandRegionMarkersIfPresent(new string[] { $"//+ If.Filters" }, new string[] { $"//-" });
			
			currentMethodParser.ExpandRegionMarkersIfPresent(new string[] { $"//+ If.Grid" }, new string[] { $"//-" });
			
			// Nothing is written when the read yields null or an empty string.
			if (!string.IsNullOrEmpty(notMatchingRegions))
			{
				AppendWithNewLine(sb, notMatchingRegions);
			}
		}
		
		[MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			// Visits every LayoutContent element found below this node, in the order
			// SelectElements returns them.
			foreach (LayoutContentNode layoutContent in SelectElements(".//LayoutContent"))
			{
				// Each layout content supplies its own code for the requested event id.
				string currentCode = layoutContent.GetCode(eventId);
				
				// Contents with no code for this event add no markers at all, so empty start/end
				// pairs never appear.
				if (!string.IsNullOrEmpty(currentCode))
				{
					// The start and end marker lines both carry the related object's display name,
					// so each inherited block in the output can be traced back to its layout.
					AppendWithNewLine(sb, $"//+ Code inherited form layout {layoutContent.RelatedObjectGuid.ObjectDisplayName} start");
					AppendWithNewLine(sb, currentCode);
					AppendWithNewLine(sb, $"//- Code inherited form layout {layoutContent.RelatedObjectGuid.ObjectDisplayName} end");
				}
			}
		}
		
		[MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// Exactly one of the two assignments is emitted: with a semantic date range filter the
			// form gets the current date-time in ServerNowVariable, otherwise the current date in
			// ServerDateVariable.
			if (this.IncludesSemanticDateRangeFilter())
			{
				// The variable name is prefixed with "&" to form a variable reference in the
				// generated code, e.g. &ServerNowVariable = SELDAZOGetCurrentDateTime.Udp().
				AppendWithNewLine(sb, "&" + this.ServerNowVariable() + " = SELDAZOGetCurrentDateTime.Udp()");
			}
			else
			{
				// The same "&" prefix is applied to the date variable, giving a line such as
				// &ServerDateVariable = SELDAZOGetCurrentDate.Udp().
				AppendWithNewLine(sb, "&" + this.ServerDateVariable() + " = SELDAZOGetCurrentDate.Udp()");
			}
		
			// Attribute initialization for grids comes after the date assignment, so the date
			// variable is assigned before any grid code in the generated Start event.
			foreach (GridNode grid in this.SelectGrids())
			{
				grid.AppendAttributesInitializationCode(sb);
			}
		}
	}
	#endregion
}
