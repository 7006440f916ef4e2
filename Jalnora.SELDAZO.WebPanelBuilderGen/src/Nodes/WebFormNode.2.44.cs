/*
 * Builds the initialization statements of a generated web form as text, appending each statement
 * to a StringBuilder that the caller passes in and keeps. Each method adds to the same builder, so
 * the order in which callers run them sets the order of the emitted statements. Grid setup reads
 * the web panel designer settings and asks each grid node and GridHelper which statements apply.
 * Multiple selections, attributes, variables and SDT variables are found by descendant path
 * queries such as .//Attribute, and each found node writes its own code through
 * AppendInitializationCode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Artech.Common.Properties.Types;
using Artech.Common.Properties.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Abstractions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Objects.SD;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.DynamicCode;
using Jalnora.SELDAZO.WebPanelBuilderGen.EditorUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the controls, methods and variables that this node adds to the
	// generated object, each with a key, a kind, a visibility and a generated name; names such as
	// MultipleFilterItem_{InternalName} carry an InternalName placeholder.
	[NodeDefinition("WebForm", DesignerRoot = false, Image = typeof(Icons), ImageProperty = "WebPanel",
										CaptionProperties = new string[] { "Title" }, InternalNameVisible = false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Resource, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Resource, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Resource, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Resource, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

	// Methods of WebPanel types
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]

	[MethodDef("Refresh", MethodType_Enum.Resource, MethodVisibilityType_Enum.Internal, "Refresh", isRefresh: false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]

	[MethodDef("Start", MethodType_Enum.Resource, MethodVisibilityType_Enum.Internal, "Start", isRefresh: false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Resource, MethodVisibilityType_Enum.Private, "'ConfirmYes'", isRefresh: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Resource, MethodVisibilityType_Enum.Private, "'ConfirmNo'", isRefresh: true)]

	// Variables of WebPanel types
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", isInternal: true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", isInternal: true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", isInternal: true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", isInternal: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", isInternal: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", isInternal: true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", isInternal: true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", isInternal: true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", isInternal: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", isInternal: true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", isInternal: true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", isInternal: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", isInternal: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", isInternal: true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", isInternal: true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", isInternal: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", isInternal: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", isInternal: true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", isInternal: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", isInternal: true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", isInternal: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", isInternal: true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", isInternal: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", isInternal: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", isInternal: true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", isInternal: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", isInternal: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", isInternal: true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", isInternal: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", isInternal: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", isInternal: true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", isInternal: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", isInternal: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", isInternal: true)]
	public partial class WebFormNode : BaseDesignerRootNode, IForm, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IDynamicVariablesGenerator, IAbstractWebFormGenerator, IPopOverGenerator, IHTMLFormProcessor
	{
		// Loops over every grid returned by SelectGrids and writes that grid's start-up statements
		// in a fixed order: generator-specific styling, the current page default, the reload flag,
		// standard action setup, action visibility and the selection column header.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings are read once before the loop and are used only for the grid settings
			// caption.
			WebPanelDesignerSettings properties = (WebPanelDesignerSettings)WebFormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// The back color style and the grid settings statements are written only when the
				// Class web form generator is selected.
				if (WebFormGenerator == WebFormGenerators_Enum.Class)
				{
					// The grid control reference comes from GetSecondLevelMemberReferenceCode, and
					// the style value is written as the literal 3.
					sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", gridNode.GetSecondLevelMemberReferenceCode("Grids", "Grid"), 3);
					if (GridHelper.GetHasGridSettings(gridNode))
					{
						// With grid settings present, the settings content table is emitted as
						// hidden at start.
						sb.AppendFormat("\r\n{0}.Visible = False", gridNode.GetSecondLevelMemberReferenceCode("GridSettingsAndFiltersOuterTable", "GridSettingsContentOuterTable"));
						// The caption is set only when the counter caption is not empty, and the
						// emitted text joins GridSettingsCaption with a space and the counter
						// caption; with "Columns" and "(3)" the output ends in .Caption =
						// "Columns" + !" (3)".
						if (!String.IsNullOrEmpty(properties.GridSettingsCounterCaption))
							sb.Append($"\r\n{gridNode.GetSecondLevelMemberReferenceCode("GridSettingsLabels", "GridSettingsLabel")}.Caption = \"{properties.GridSettingsCaption}\" + !\" {properties.GridSettingsCounterCaption}\"");
					}
				}

				// The generated If keeps a current page that is already set and gives 1 only to an
				// empty one, so a page restored earlier is not reset by this step.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.CtrilVariableName("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", gridNode.CtrilVariableName("CurrentPage"));
				sb.Append("\r\nEndIf");

				// The default value of GridType and WithoutBaseTable get the Reload flag set to
				// True; every other grid type skips this statement.
				BaseGridNode.GridType_Enum gridType = gridNode.GridType;
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					sb.AppendFormat("\r\n&{0} = True", gridNode.CtrilVariableName("Reload"));

				// The blank line makes the Do statement start on a line of its own, because the
				// statements before it begin with CRLF and do not end with one.
				if (GridHelper.GetHasStandardActions(gridNode))
				{
					sb.AppendLine();
					sb.AppendLine("Do " + gridNode.GetTypedVariableValue("StandardActionsInitializationSubroutine"));
				}

				// Grids with at least one grid panel action that are not free style get a call to
				// their RefreshGridPanelActions subroutine; other grids fall back to the region
				// visibility update for their standard actions.
				ActionsNode actionsNode = gridNode.GetChildByType<ActionsNode>();
				if (actionsNode != null && actionsNode.GridPanelActions.Count > 0 && !GridHelper.GetIsFreeStyleGrid(gridNode))
				{
					sb.AppendFormat("\r\nDo {0}",
						gridNode.GetTypedVariableValue("RefreshGridPanelActions"));
				}
				else
				{
					// Without an ActionsNode the null-conditional chain yields null, and a lifted
					// comparison of null with 0 is false, so nothing is emitted for that grid.
					IEnumerable<IWebFormAction> standardActions = gridNode.GetChildByType<ActionsNode>()?.GetStandardActions();
					if (standardActions?.Count() > 0)
						gridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gridNode.GetChildByType<ActionsNode>()).GetStandardActions());
				}

				// Only a GridNode, not any other BaseGridNode type, gets a select-all header, and
				// only when it has a selection column and is not free style.
				if (gridNode is GridNode && GridHelper.GetHasSelectionColumn(gridNode) && !GridHelper.GetIsFreeStyleGrid(gridNode))
				{
					// TitleFormat is set before Title so that the title is written as an HTML
					// checkbox and not as plain text.
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.CtrilVariableName("ItemSelected"));
					// Placeholder {0} appears twice: it names the variable whose title is set and
					// is quoted as the argument of checkallgrid; {1} fills the class attribute and
					// receives an empty string.
					string ctrlXml = "\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'";
					sb.AppendFormat(ctrlXml, gridNode.CtrilVariableName("ItemSelected"), string.Empty);
				}
			}
		}
		// Each element matching .//MultipleSelection is cast to MultipleSelectionNode by the
		// foreach and writes its own initialization code; if nothing matches, nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode multipleSelectionNode in SelectElements(".//MultipleSelection"))
			{
				multipleSelectionNode.AppendInitializationCode(sb);
			}
		}
		// One blank line is written first to separate this block from earlier output, then each
		// element matching .//Attribute is cast to AttributeNode and appends its own code, so a
		// form without attributes adds only that blank line.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (AttributeNode attributeNode in SelectElements(".//Attribute"))
			{
				attributeNode.AppendInitializationCode(sb);
			}
		}
		// Writes a blank line, then the code of every VariableNode, then the code of every
		// SDTVariableNode; because the two loops run in this order, all plain variables come
		// before all SDT variables in the output.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (VariableNode variableNode in SelectElements(".//Variable"))
			{
				variableNode.AppendInitializationCode(sb);
			}
			foreach (SDTVariableNode sdtVariableNode in SelectElements(".//SDTVariable"))
			{
				sdtVariableNode.AppendInitializationCode(sb);
			}
		}
	}
} // namespace
