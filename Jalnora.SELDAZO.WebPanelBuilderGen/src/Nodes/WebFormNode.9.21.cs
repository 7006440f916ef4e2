/*
 * Builds pieces of generated event source for a web form node by appending text to a
 * caller-supplied StringBuilder, so the output order is the order of the calls. Event code comes
 * from two places. One is the layout object's source, where the event named by an identifier is
 * parsed out and its conditional regions are stripped. The other is the layout-content elements,
 * whose code is wrapped in start and end marker comments. Grid nodes returned by SelectGrids add
 * their own code after the layout's code. For the Start event, date variables are assigned first
 * when a semantic date range filter is present, and then each grid adds its start-up code.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Udm.Framework;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ResponsiveDesign;
using Artech.Udm.Utils;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts.Reorg;
using Artech.Common.Helpers.Drawing;
using Artech.Architecture.UI.Framework.DisplayNames;
using Jalnora.SELDAZO.ObjectDesigner.Blackboard;
using Artech.Core.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Datapersistence;
using Artech.Architecture.Common.Helpers;
using SELDAZO.Packages.Editors.UI.Dialogs;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Procedure;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Artech.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Genexus.Common.Parts.WebForm.Structure;
using Artech.Common.Helpers.Module;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using SELDAZO.Packages.Editors.UI.Service;
using Jalnora.SELDAZO.ObjectDesigner.BlackboardHelpers;
using Jalnora.SELDAZO.ObjectDesigner.DPL;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.WebSL;
using System.Resources;
using Artech.Architecture.Common.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Patterns.GenDesigner.Buttons;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.WebCompInfoHandler;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Source;
using Artech.Common;
using Artech.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare, by identifier, the hidden controls, events, user subroutines and
	// variables this node works with, each paired with the name it takes in generated code.
	// Several variable names, such as MultipleFilterItem_{InternalName}, carry a braced
	// placeholder rather than a fixed name. GetAttributeDefinitionValue<Block> in
	// AppendStartEventGridInitializationCode looks up entries such as ServerDateVariable and
	// ServerNowVariable by these identifiers.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Block, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Block, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Block, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Block, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedPrefix, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedPrefix, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "GlobalEvents.K2B_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "MultiRowCurrentIndex")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "InCollection")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ServerDateVariable")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ServerNowVariable")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "GridStateFilterValue")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "GridStateKey")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridState")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ActivityListItem")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ActivityList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ConfirmationRequired")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ConfirmMessage")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ConfirmationSubId")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "LineSeparatorControlsListItem")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "LineSeparatorControlsList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ControlsList")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ControlsListItem")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "WizardData")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "ColumnTitle")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "GridColumnSelectedByDefault")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "AttributeName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "GridColumns")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "CurrentColumn")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "GridColumn")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedPrefix, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.FixedPrefix, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "MultipleFilterItem_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "K2BFilterValuesSDT_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "K2BFilterValuesSDTItem_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "FoundColumn")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "WizardStepCompleted")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "SavedGridView")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "WizardItemIndex")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "WizardMainSDT")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "WizardItemInCollection")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "PopOverControls")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "PopOverControlsItem")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Block, "PopOverSelectedUrl")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Proyect Extensibility

		// Appends the layout's own code for the event named methodId, then the grids' code for the
		// same identifier. If the layout has no source part of type 1, or none of its parsed
		// fragments has that name, only the grid code is written. For example, with methodId
		// "Refresh", the first fragment named "Refresh" is used and any later fragment with the
		// same name is ignored.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Takes the first source part whose Type is 1. When there is no such part, the
			// null-conditional access and the ?? operator turn the missing source into an empty
			// string, so the parse below is skipped.
			string methodCode = GetLayoutObject().Source.FirstOrDefault<SourceTypePart>(sourcePart => sourcePart.Type == 1)?.Source ?? "";
			if (!Helper.IsNullOrEmpty(methodCode))
			{
				// Matching uses string.Equals, which is case-sensitive and ordinal, so "start"
				// does not match "Start". The as cast gives null when the matching fragment is not
				// a MethodCode, and that case is treated like no match.
				var firstEvent = Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(methodCode).FirstOrDefault(fragment => fragment.Name.Equals(methodId)) as Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;
				if (firstEvent != null)
					AppendUnconditionalEventCodeFromLayout(sb, firstEvent);
			}
			// This runs whether or not the layout had a matching event, so grid code is still
			// emitted for events the layout source does not define. It always comes after the
			// layout's unconditional code.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Lets every grid returned by SelectGrids, in that order, append its own code for methodId
		// to the same builder. With no grids, nothing is written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
				grid.GetCodeFromLayout(sb, methodId);
		}

		// Removes each conditional region from the event body, leaving only the code that is
		// emitted unconditionally, and appends what remains. A region opens with a "//+ If.<name>"
		// line and closes at the next "//-" line.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode currentMethod)
		{
			// The parser holds a working copy of the method text. Each Remove call changes that
			// copy, and GetParserSource reads back the final state, so the removals must all run
			// before it.
			var parser = new BasicParser(currentMethod.Code);

			// The grid and filter regions are dropped here. Grid-related code reaches the output
			// separately, through the per-grid pass in AppendGridRelatedEventCodeFromLayout.
			parser.Remove(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			parser.Remove(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.Remove(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.Remove(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.Remove(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

			// Remove conditional code
			foreach (string region in GetLayoutObject().AvailableActionsRegions)
				parser.Remove(new string[] { "//+ If." + region }, new string[] { "//-" });

			// When every line sat inside removed regions, the result is empty and nothing is
			// appended, so no stray blank line is added.
			string code = parser.GetParserSource();
			if (!Helper.IsNullOrEmpty(code))
				sb.AppendLine(code);
		}

		// Every LayoutContent element matched by ".//LayoutContent", at any depth below this node,
		// is asked for its code for eventId. Each non-empty result is appended between a start
		// marker and an end marker that carry the layout's name. Elements with no code for the
		// event add nothing, not even the markers.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			foreach (LayoutContentNode layoutContent in SelectElements(".//LayoutContent"))
			{
				string methodCode = layoutContent.GetCodeForEvent(eventId);
				if (!Helper.IsNullOrEmpty(methodCode))
				{
					// The blank line keeps each inherited block apart from whatever the builder
					// already holds.
					sb.AppendLine();
					// The markers use the same "//+" and "//-" prefixes as the conditional
					// regions. For a layout named Default, the lines are "//+ Code inherited form
					// layout Default start" and "//- Code inherited form layout Default end", with
					// the wording kept exactly as written here.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.GetLayoutName(GetLayoutObject())));
					sb.AppendLine(methodCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.GetLayoutName(GetLayoutObject())));
				}
			}
		}

		// Writes the start-up code for the Start event: first the optional server date
		// assignments, then each grid's start code, in that order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// The two date variables are only assigned when a semantic date range filter is
			// present; otherwise this step writes nothing.
			if (IncludesSemanticDateRangeFilter())
			{
				// The variable name comes from the ServerDateVariable definition and gets the
				// GeneXus & prefix. With the declared name, the emitted line is
				// "&ServerDateVariable = K2BGetCurrentDate.Udp()". The next line does the same for
				// ServerNowVariable with K2BGetCurrentDateTime.
				sb.AppendLine("&" + GetAttributeDefinitionValue<Block>("ServerDateVariable") + " = K2BGetCurrentDate.Udp()");
				sb.AppendLine("&" + GetAttributeDefinitionValue<Block>("ServerNowVariable") + " = K2BGetCurrentDateTime.Udp()");
			}
			// Each grid appends its own start code after the date assignments, so grid code can
			// use both variables once they are set.
			foreach (BaseGridNode grid in SelectGrids())
				grid.GetCodeOnStart(sb);
		}
		#endregion
	}
}
