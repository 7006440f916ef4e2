/*
 * Emits generated event-code text into a caller's StringBuilder for a web form designer node. It
 * covers initializing every grid's paging, reload, actions and multi-selection header, and
 * delegates initialization code to each multiple selection, attribute, variable and SDT variable
 * node under the form. Each method walks descendant nodes, either through SelectGrids or through
 * SelectElements with a `.//Name` path, and appends text in the order the nodes are returned. The
 * only state the methods share is the StringBuilder passed in, so the caller's call order fixes
 * the order of the generated statements. CodeUpdatePagingControls and
 * CodeUpdateMultipleSelectionVariables handle one given grid and leave the builder untouched when
 * that grid fails their checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Layouts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Storages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Services.EditorOpeningManager;
using Artech.Common.Util;
using Artech.Core.UI.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Events;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Processor;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builders;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutEntities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties.GetValues;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AIAgent;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Chart;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using LanviRa.Resources;


#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list ties the form node to named variables, controls and events or procedures.
	// Each entry pairs a key with visibility settings and a name string. Several keys differ from
	// their name string, such as SelectedByDefault with GridColumnSelectedByDefault or
	// StepCompleted with WizardStepCompleted. Some name strings carry an {InternalName}
	// placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "I_ButtonConfirmYes", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Gui, "'ConfirmYes'", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "I_ButtonConfirmNo", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Gui, "'ConfirmNo'", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "LineSeparatorUserControl", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "ContextHelpUserControl", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "Section_CondConf_Dialog_Inner", true)]
	[SuppressMessage("SELDAZOCode", "SELDAZO10033:Sonar_Code_AvoidReferencingControlsInEvent", Justification="The supression is at the controls since the message is not oriented to a event.  Message for each control initialized and in the Attributes collection.")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "TableConditionalConfirm", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Gui, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "PopOver_UC", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Vanilla, ControlVisibilityType_Enum.Gui, "PopOver_WC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// For each grid, appends a CurrentPage default, an optional Reload flag, action
		// initialization and, for multi-selection grids, a select-all checkbox column title. Most
		// statements are written with a leading CRLF instead of a trailing one, so each one starts
		// on a new line after whatever the builder already holds.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// Grids are handled one at a time, so all statements for one grid appear together
			// before the next grid's statements.
			foreach (var node in this.SelectGrids())
			{
				// Guards the default so a page number that already has a value is kept, and only
				// an empty one becomes 1.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", node.GetGridVariable("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", node.GetGridVariable("CurrentPage"));
				sb.Append("\r\nEndIf");
				// default(BaseGridNode.GridType_Enum) is the enum's zero value. C# rejects
				// duplicate case labels, so it must be a different member from WithoutBaseTable.
				// Grids of either type get Reload = True, and all other grid types get nothing
				// here.
				switch (node.GridTypeProperty)
				{
					case default(BaseGridNode.GridType_Enum):
					case BaseGridNode.GridType_Enum.WithoutBaseTable:
						sb.AppendFormat("\r\n&{0} = True", node.GetGridVariable("Reload"));
						break;
					default:
						break;
				}
				// AppendLine first ends the current line, because the previous text was written
				// without a trailing line break. The Do statement then ends with its own line
				// break.
				if (node.HasStandardActions())
				{
					sb.AppendLine();
					sb.AppendLine("Do " + node.GetSubroutineName("StandardActionsInitializationSubroutine"));
				}
				// The actions child is looked up by type and may be null when the grid has none.
				ActionsNode gridNodeActions = node.GetChildByType<ActionsNode>();
				// The panel-actions refresh needs three things: an actions child, at least one
				// action in it, and actions not hidden. When any of these fails, including a grid
				// with hidden actions, control falls to the standard-actions branch below.
				if (gridNodeActions != null && gridNodeActions.GetActions().Count > 0 && !node.HideActionsProperty)
				{
					sb.Append(string.Format("\r\nDo {0}", node.GetSubroutineName("RefreshGridPanelActions")));
				}
				else if (node.GetGridActionsNode() != null)
				{
					// Region visibility updates are appended only when the grid actions node
					// yields at least one standard action. With an empty or null set, nothing is
					// written for this branch.
					var standardActions = ((ActionsNode)node.GetGridActionsNode()).GetStandardActions();
					if (standardActions != null && standardActions.Count() > 0)
					{
						node.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)node.GetGridActionsNode()).GetStandardActions());
					}
				}
				// Only GridNode instances are checked, so other BaseGridNode kinds never get the
				// select-all header even with hidden actions off.
				if (node is GridNode && ((GridNode)node).HasMultiSelectionColumn() && !node.HideActionsProperty)
				{
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", node.GetGridVariable("ItemSelected"));
					// Format slot {0} is filled with the ItemSelected variable name twice: once as
					// the target of the assignment and once inside the quoted argument to
					// checkallgrid. Slot {1} is string.Empty. For a variable name V, the title
					// becomes the markup input name="allbox" type="checkbox"
					// onClick="checkallgrid(event,'V');" class="".
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", node.GetGridVariable("ItemSelected"), string.Empty);
				}
			}
		}


		// Delegates to each multiple selection node, which appends its own initialization text to
		// the same builder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The foreach casts every match to MultipleSelectionNode, so an element of another
			// type under that path would throw InvalidCastException.
			foreach (MultipleSelectionNode msNode in base.SelectElements(".//MultipleSelection"))
			{
				msNode.AppendMultipleSelectionInitializationCode(sb);
			}
		}

		// Attribute nodes anywhere under the form each write their own initialization code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The leading line break separates the attribute block from whatever text precedes it
			// in the builder.
			sb.AppendLine();
			foreach (AttributeNode node in base.SelectElements(".//Attribute"))
			{
				node.AppendAttributeInitializationCode(sb);
			}
		}

		// Writes variable initialization for plain variable nodes and then SDT variable nodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{

			// Starts the block on a fresh line, as the attribute initialization does.
			sb.AppendLine();
			// All plain variables are emitted before any SDT variable, regardless of how the two
			// kinds are interleaved in the form.
			foreach (VariableNode node in base.SelectElements(".//Variable"))
			{
				node.AppendVariableInitializationCode(sb);
			}
			// The cast to SDTVariableNode throws InvalidCastException if a matched element is not
			// that type.
			foreach (SDTVariableNode node in base.SelectElements(".//SDTVariable"))
			{
				node.AppendVariableInitializationCode(sb);
			}

		}

		// Emits paging update code for a single grid. It writes nothing for grids without a base
		// table or with the current-page option off.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if ((baseGridNode.GridTypeProperty == BaseGridNode.GridType_Enum.WithBaseTable))
			{
				if (baseGridNode.CurrentPageProperty)
				{
					// Without the has-next-page option, LoadCount is reset to 0 and HasNextPage is
					// forced to False before the paging subroutine runs. Because these are written
					// with AppendLine, the following Do starts after an extra line break.
					if (!baseGridNode.HasNextPageProperty)
					{
						sb.AppendLine("&" + baseGridNode.GetGridVariable("LoadCount") + "= 0");
						sb.AppendLine("&" + baseGridNode.GetGridVariable("HasNextPage") + "= False");
					}
					// The UpdatePagingControls subroutine call is emitted for every WithBaseTable
					// grid with current-page enabled, whether or not the reset lines above were
					// written.
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubroutineName("UpdatePagingControls"));
				}
			}

		}

		// Emits one statement that reloads a multiple selection grid's Items collection from its
		// XMLItems variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// QuestionsGrid() is evaluated again for each variable name. The statement is written
			// only when it returns a MultipleSelectionNode; any other result, including null,
			// writes nothing.
			if (baseGridNode.QuestionsGrid() is MultipleSelectionNode)
			{
				// The generated line deserializes the XML text held in the XMLItems variable into
				// the Items variable, so Items takes the contents of XMLItems.
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.QuestionsGrid().GetGridVariable("Items"), baseGridNode.QuestionsGrid().GetGridVariable("XMLItems"));
			}

		}
	}
}
