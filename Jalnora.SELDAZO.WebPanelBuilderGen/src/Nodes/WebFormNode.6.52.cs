/*
 * Declares, through class attributes, the controls, methods and variables that a WebForm node
 * carries, and supplies the node's command list through an explicit IGetCommands implementation.
 * The variable declarations follow the same key-then-written-name pattern as the control ones, and
 * a few of those names differ as well. For example, ContextualHelpControlsList is written as
 * ControlsList, ContextualHelpControlsListItem as ControlsListItem, SelectedByDefault as
 * GridColumnSelectedByDefault and StepCompleted as WizardStepCompleted. A few written names, such
 * as SELDAZOFilterValuesSDT_{InternalName} and MultipleFilterItem_{InternalName}, carry the
 * {InternalName} token inside the string, while the rest are plain names. The only member with a
 * body is the Commands getter, which yields command objects in a fixed order.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Declarations
	// Every control below uses the same layout type and Fixed visibility. The first argument is
	// the key these declarations go by, and the third is the name written out. The two differ in
	// several places, such as Section_CondConf_DialogInner against Section_CondConf_Dialog_Inner,
	// and ButtonConfirmYes against I_ButtonConfirmYes, so renaming one does not rename the other.
	// Event names are kept exactly as written. Some are quoted ('ConfirmNo'), some are bare
	// (Start, Refresh) and one is qualified (GlobalEvents.SELDAZO_WizardConfirm), and the quotes
	// belong to the declared name string.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventEnd, MethodVisibilityType_Enum.Fixed, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventEnd, MethodVisibilityType_Enum.Fixed, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.EventBegin, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.EventBegin, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.AbsoluteLayoutSection, ControlVisibilityType_Enum.Fixed, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventEnd, MethodVisibilityType_Enum.Fixed, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.EventBegin, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Fixed, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Fixed, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Fixed, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Fixed, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Fixed, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Fixed, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Fixed, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Fixed, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.EventEnd, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.EventBegin, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.EventEnd, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Commands is implemented explicitly, so it can be reached only through an IGetCommands
		// reference and not as a member of a WebFormNode-typed variable. The getter is an
		// iterator, so each enumeration builds eight new command objects. Two passes over the same
		// sequence therefore give different instances, and no command object returned here is
		// shared between calls or between nodes.
		System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.Commands
		{
			// Nothing in this body runs until the caller starts to enumerate. A caller that stops
			// after the first few items never constructs the later commands. Calling ToList or
			// Count on the sequence forces all eight constructors to run, one after another, in
			// the order written below.
			get
			{
				// The first three commands are named for adding a grid, one for each source:
				// transaction, data provider, then SDT. Callers receive them in exactly this yield
				// order, so reordering these lines changes the order every consumer sees.
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
				// The next three repeat the grid trio's source order: transaction, data provider,
				// SDT. By source, position 1 pairs with 4, 2 with 5, and 3 with 6. Keeping the two
				// trios aligned keeps that correspondence intact.
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
				// Unlike the six before it, this command has no per-source variant. It is the
				// seventh item of eight in the sequence.
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
				// This is the last item; after it the iterator ends, so a full foreach over
				// Commands finishes with exactly eight items. Any further command must be added as
				// another yield return inside this getter to appear in the list, and its position
				// among these lines decides where callers see it.
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
			}
		}

	}
}
