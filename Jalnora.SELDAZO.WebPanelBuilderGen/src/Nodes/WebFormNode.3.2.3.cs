/*
 * Declares through class attributes the variables, events, subroutines and controls of the web
 * form root node, and writes grid and event support code for it. AppendWizardMainSupport adds one
 * line to a data buffer's subroutines code: either a WizardStep_HasParmRule line that points at
 * the wizard main node's control, or a message when no main node is found. AppendActivityLog adds
 * a permission statement only when activity logging is enabled. WriteWebForm walks the node's
 * direct children. For each visible GeneratorGrid it picks support blocks from the grid type, the
 * selection settings and the use of calculated columns, and then adds events from actions and from
 * nodes.
 */
using System.Windows.Forms;

using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;
using Artech.Core.GenexusControls;
using Artech.Common.Objects;
using Artech.Common.Helpers.Forms;
using Artech.Common.Util.UI.Controls.Trees.BaseTrees;

using Jalnora.SELDAZO.ObjectDesigner.Architecture;
using Jalnora.SELDAZO.ObjectDesigner.Architecture.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;

using Artech.Genexus.Common;

using GM = LanviRa.Resources.GeneralMessages;
using LanviRa.Resources;
using LanviRa.Resources.Dialogs;
using LanviRa.Resources.DataModel;
using LanviRa.Resources.DataModel.PopOver;
using LanviRa.Resources.DataModel.WizardData;
using LanviRa.Utils;
using LanviRa.Utils.DataModel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using A = Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Types;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Architecture.Common.Properties;
using LanviRa.Resources.BasePanels;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef pairs a key with a visibility setting and a
	// target name. Some target names, such as MultipleFilterItem_{InternalName}, carry an
	// {InternalName} placeholder, while method targets in quotes such as 'U_StartPage' name
	// subroutines or user events.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NonVisibleAllSheets, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NonVisibleAllSheets, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NonVisibleAllSheets, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NonVisibleAllSheets, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NonVisibleAllSheets, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NonVisibleAllSheets, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NonVisibleAllSheets, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NonVisibleAllSheets, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "Refresh", false)]
	[MethodDef("Start", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NonVisibleAllSheets, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", A.MethodType_Enum.Subroutine, A.MethodVisibilityType_Enum.VisibleEditable, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", A.MethodType_Enum.Subroutine, A.MethodVisibilityType_Enum.VisibleEditable, "'U_StartPage'", false)]
	[MethodDef("OpenPage", A.MethodType_Enum.Subroutine, A.MethodVisibilityType_Enum.VisibleEditable, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NonVisibleAllSheets, "ModalEventReturnValues", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NonVisibleAllSheets, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NonVisibleAllSheets, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NonVisibleAllSheets, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NonVisibleAllSheets, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NonVisibleAllSheets, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NonVisibleAllSheets, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.NonVisibleAllSheets, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NonVisibleAllSheets, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NonVisibleAllSheets, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NonVisibleAllSheets, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NonVisibleAllSheets, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NonVisibleAllSheets, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NonVisibleAllSheets, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NonVisibleAllSheets, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NonVisibleAllSheets, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NonVisibleAllSheets, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NonVisibleAllSheets, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NonVisibleAllSheets, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NonVisibleAllSheets, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NonVisibleAllSheets, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NonVisibleAllSheets, "GridStateKey", true)]
	[MethodDef("ConfirmYes", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", A.MethodType_Enum.Subroutine, A.MethodVisibilityType_Enum.VisibleEditable, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", A.MethodType_Enum.Event, A.MethodVisibilityType_Enum.NonVisible, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NonVisible, ControlVisibilityType_Enum.NonVisible, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region IWebFormGenerator Members

		// Writes the wizard main link into the subroutines code. It writes nothing when this
		// node is a wizard main.
		protected virtual void AppendWizardMainSupport(ObjectDesignerDataBuffer data)
		{
			// A wizard main node itself needs no link back to a main, so the method stops before
			// any lookup.
			if (this.IsWizardMain)
				return;
			// When no main node is found, a message is appended instead of the link. The inner
			// choice uses WizardStep_MainReferenceSuggestion when the KB object has a non-empty
			// environment type. Otherwise it uses WizardStep_MainHasNotReference, formatted with
			// Namespace.Assemblies joined to Name, and with Name.
			if (this.GetWizardMainNode() == null)
			{
				data.SubroutinesCode.AppendLine(string.Format(LanviRa.Resources.Messages.WizardStep_MainHasNotDesigner, !string.IsNullOrEmpty(GeneratorsFormUtils.GetEnvironmentType(GetKB(), KBObject))
					? LanviRa.Resources.Messages.WizardStep_MainReferenceSuggestion
					: string.Format(LanviRa.Resources.Messages.WizardStep_MainHasNotReference, this.Namespace.Assemblies + this.Name, this.Name)));
				// Returning here matters because the lines below dereference GetWizardMainNode()
				// and would fail on the null result just handled.
				return;
			}
			// The control id is built as "BODY", then the user-control item separator, then the
			// main node's FullControlId. For a main node whose FullControlId is "Main", the result
			// is "BODY" + separator + "Main".
			string wizardMainFullControlId = "BODY" + UserControlHelper.UserControlItemSeparator + this.GetWizardMainNode().FullControlId;
			// GetWizardMainNode() is called again here rather than cached, so the name written
			// comes from a fresh lookup, after the one in the null check.
			data.SubroutinesCode.AppendLine(string.Format(LanviRa.Resources.Messages.WizardStep_HasParmRule, wizardMainFullControlId, this.GetWizardMainNode().Name));
		}

		// Appends one statement to the subroutines code, built from the ActivityLog permission
		// element name and the KB object's qualified name.
		protected virtual void AppendActivityLog(ObjectDesignerDataBuffer data)
		{
			// When activity logging is off, nothing is appended, so the data buffer is left
			// unchanged.
			if (this.IsActivityLogEnabled)
				data.SubroutinesCode.AppendLine(SourceCodeHelper.Statement(LanviRa.Utils.ActivityLog.GetPermissionFromActivityElementsName, KBObject.QualifiedName));
		}


		// Writes support code for each visible grid child in child order, then the events. Grid
		// code for children that are not GeneratorGrid, or that are hidden, is never written.
		public void WriteWebForm(IWebFormWriter writer)
		{

			// Only direct children are visited, so a grid nested deeper under another child gets
			// no support code from this loop.
			foreach (BaseDesignerNode node in this.Children)
			{
				// The type test comes before Visible so that the casts below only run on
				// GeneratorGrid instances.
				if (node is GeneratorGrid && node.Visible)
				{
					// Paging and collection support exclude each other: a Collection grid gets
					// only AddCollectionSupport, and every other type gets AddGridPaging.
					if (((GeneratorGrid)node).GridType != BaseGridNode.GridType_Enum.Collection)
					{
						((GeneratorGrid)node).AddGridPaging(writer);
					}
					if (((GeneratorGrid)node).GridType == BaseGridNode.GridType_Enum.Collection)
					{
						((GeneratorGrid)node).AddCollectionSupport(writer);
					}
					// Because Multiple is not Collection, a Multiple grid gets both paging and the
					// multi-set support written here.
					if (((GeneratorGrid)node).GridType == BaseGridNode.GridType_Enum.Multiple)
					{
						((GeneratorGrid)node).AddMultiSetSupport(writer);
					}
					// The selected-records check is written only for Multiple grids whose standard
					// actions subroutine is generated. A Multiple grid without that subroutine
					// gets multi-set support but no check.
					if (((BaseGridNode)node).GridType == BaseGridNode.GridType_Enum.Multiple && ((BaseGridNode)node).GenerateStandardActionsSubroutine())
					{
						((GeneratorGrid)node).AddSelectedRecordsCheck(writer);
					}
					// New-row selection handling depends only on the grid's own
					// ShouldGenerateNewRowSelection and is independent of grid type.
					if (((BaseGridNode)node).ShouldGenerateNewRowSelection())
					{
						((GeneratorGrid)node).ManageNewRowSelection(writer);
					}
					// The row declaration is written here only when the grid has no actions
					// container. The declaration text comes from GetGridRowsDecl, passed as a
					// lambda to IIF with ShouldIncludeRowSelection as the condition.
					if (((BaseGridNode)node).IWebFormActionsContainer == null)
					{
						writer.AppendLine(SourceCodeHelper.IIF(((BaseGridNode)node).ShouldIncludeRowSelection(),
							() => ((GeneratorGridBase)node).GetGridRowsDecl()));
					}
					// Accessors are added when the grid uses fixed calculated columns, whether or
					// not HasCalculatedColumns is true.
					if (((GeneratorGrid)node).UsesFixedCalculatedColumns())
					{
						((GeneratorGrid)node).AddColumnsAccessors(writer);
					}
					// A second, separate test adds accessors when the grid has calculated columns
					// that are visible. When both this test and the fixed-column test pass,
					// AddColumnsAccessors is called twice.
					if (((GeneratorGrid)node).HasCalculatedColumns() && ((GeneratorGrid)node).UsesVisibleCalculatedColumns())
					{
						((GeneratorGrid)node).AddColumnsAccessors(writer);
					}
					// Since && binds tighter than ||, each alternative requires
					// HasCalculatedColumns plus one use: in the selected command, as visible
					// columns, in the add-new command, or in the delete command. A grid with
					// calculated columns used only by its delete command still gets the assignment
					// subroutines.
					if (
						((GeneratorGrid)node).HasCalculatedColumns() && ((GeneratorGrid)node).UsesCalculatedColumnsInCommand(BaseGridNode.ColumnsUsedInCommandType_Enum.SelectedCommand) ||
						((GeneratorGrid)node).HasCalculatedColumns() && ((GeneratorGrid)node).UsesVisibleCalculatedColumns() || ((GeneratorGrid)node).HasCalculatedColumns() && ((GeneratorGrid)node).UsesCalculatedColumnsInCommand(BaseGridNode.ColumnsUsedInCommandType_Enum.AddNewCommand) ||
						((GeneratorGrid)node).HasCalculatedColumns() && ((GeneratorGrid)node).UsesCalculatedColumnsInCommand(BaseGridNode.ColumnsUsedInCommandType_Enum.DeleteCommand)
						)
					{
						((GeneratorGrid)node).AddCalculatedColumnsAssignmentSubroutines(writer);
					}
				}
			}

			// Runs once after the loop, so the events from actions are written after all grid
			// support code.
			SetEventsFromActions(writer);
			// Node events are written last, after the action events from the line above.
			SetAndEnableEventsFromNodes(writer);
		}

		#endregion
	}
}
