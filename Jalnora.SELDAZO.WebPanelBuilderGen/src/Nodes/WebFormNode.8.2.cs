/*
 * The class declares through attributes the variables, methods and controls that a generated web
 * panel needs, and it supplies the text bodies for several of those generated subroutines. Three
 * static implementers return fixed starter text for the RefreshPage, StartPage and OpenPage
 * subroutines. GenerateConfirmCancelEventContents builds the cancel-side handler for a conditional
 * confirmation dialog. It first asks HasConditionalConfirm whether any such handler is needed. It
 * then collects matching Action nodes and the wizard settings and emits a Do Case that dispatches
 * on the confirmation sub id, followed by lines that reset that id and hide the dialog control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Core.FileTypes;
using Jalnora.Core.Helpers;
using Jalnora.Core.Helpers.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers.PatternService;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Internal;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormNodes;
using Jalnora.Common.Services.Editor;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderLib.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.SlimCollections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes carry only metadata, and nothing in the class body reads them directly.
	// Each one pairs a key (such as "ConditionalConfirmDialog" or "ConfirmationSubId") with a name
	// on the generated side, given by VariableName or UserName, and with flags such as
	// OutputToClient, IsStatic, ShouldCheckIfExists or CannotBeDeleted. The keys used in the
	// generator methods below, such as the string passed to GetControlPropertyValue, must match
	// the keys declared here.
	[VariableDef("SelectedByDefault", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridColumnSelectedByDefault", OutputToClient = true)]
	[VariableDef("GridColumn", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridColumn", OutputToClient = true)]
	[VariableDef("SELDAZOFilterValuesSDT", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "SELDAZOFilterValuesSDT_{InternalName}", OutputToClient = true)]
	[VariableDef("ColumnTitle", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ColumnTitle", OutputToClient = true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "SELDAZOFilterValuesSDTItem_{InternalName}", OutputToClient = true)]
	[VariableDef("MultipleFilterItem", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "MultipleFilterItem_{InternalName}", OutputToClient = true)]

	[MethodDef("Start", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, CannotBeDeleted = true)]
	[VariableDef("ModalEventProgramName", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ModalEventProgramName", OutputToClient = true)]
	[VariableDef("ModalEventReturnValues", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ModalEventReturnValues", OutputToClient = true)]
	[VariableDef("ModalWindowOrigin", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ModalWindowOrigin", OutputToClient = true)]
	[MethodDef("StartPage", Type = MethodType.Event, VisibilityType = MethodVisibilityType.Public, IsSubroutine = true, UserName = "'U_StartPage'", CannotBeDeleted = false)]
	[MethodDef("OpenPage", Type = MethodType.Event, VisibilityType = MethodVisibilityType.Public, IsSubroutine = true, UserName = "'U_OpenPage'", CannotBeDeleted = false)]
	[MethodDef("Refresh", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, CannotBeDeleted = true)]
	[NodeDefinition("WebForm", Abstract = false, Model = "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, UserName = "GlobalEvents.K2BT_ModalConfirmed", ShouldCheckIfExists = true)]
	[MethodDef("PopOverClearComponent", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, UserName = "PopOver_UC.ClearComponent", ShouldCheckIfExists = true)]
	[MethodDef("PopOverActivateComponent", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, UserName = "PopOver_UC.ActivateComponent", ShouldCheckIfExists = true)]
	[ControlDef("PopOverWebComponent", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "PopOver_WC", ShouldCheckIfExists = true)]
	[ControlDef("PopOverUserControlName", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "PopOver_UC", ShouldCheckIfExists = true)]
	[ControlDef("PopOverSection", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "PopOver_Section", ShouldCheckIfExists = true)]
	[ControlDef("ConditionalConfirmDialog", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "K2BT_ConfirmDialog", ShouldCheckIfExists = true)]
	[MethodDef("ModalWindowCloseEvent", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, UserName = "K2BT_ModalWindow.OnClose", ShouldCheckIfExists = true)]
	[MethodDef("ModalCancelledGlobalEvent", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Private, UserName = "GlobalEvents.K2BT_ModalCancelled", ShouldCheckIfExists = true)]
	[ControlDef("ModalWebComponent", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "K2BT_ModalWindowComponent", ShouldCheckIfExists = true)]
	[ControlDef("ModalWindow", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "K2BT_ModalWindow", ShouldCheckIfExists = true)]
	[MethodDef("UserWizardConfirm", Type = MethodType.Event, VisibilityType = MethodVisibilityType.Public, IsSubroutine = true, UserName = "'U_WizardConfirm'", CannotBeDeleted = true)]
	[MethodDef("ConfirmDialogCancel", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Protected, UserName = "K2BT_ConfirmDialog.OnCancelClicked", ShouldCheckIfExists = true)]
	[MethodDef("ConfirmDialogOK", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Protected, UserName = "K2BT_ConfirmDialog.OnOKClicked", ShouldCheckIfExists = true)]
	[MethodDef("RefreshPage", Type = MethodType.Event, VisibilityType = MethodVisibilityType.Public, IsSubroutine = true, UserName = "'U_RefreshPage'", CannotBeDeleted = false)]
	[MethodDef("GlobalWizardConfirm", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Protected, UserName = "GlobalEvents.SELDAZO_WizardConfirm", ShouldCheckIfExists = true)]
	[MethodDef("ConfirmYes", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Protected, UserName = "'ConfirmYes'", ShouldCheckIfExists = true)]
	[MethodDef("ConfirmNo", Type = MethodType.Main, VisibilityType = MethodVisibilityType.Protected, UserName = "'ConfirmNo'", ShouldCheckIfExists = true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "Table_LineSeparator_ContextHelp_Container", ShouldCheckIfExists = true)]
	[ControlDef("ContextHelpUserControl", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "ContextHelpUserControl", ShouldCheckIfExists = true)]
	[ControlDef("LineSeparatorUserControl", Type = ControlType.MainProcedure, VisibilityType = ControlVisibilityType.Public, UserName = "LineSeparatorUserControl", ShouldCheckIfExists = true)]
	[VariableDef("TrnContextAtt", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "TrnContextAtt", IsStatic = false, OutputToClient = false)]
	[VariableDef("TrnContext", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "TrnContext", IsStatic = false, OutputToClient = false)]
	[VariableDef("GridStateKey", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridStateKey", OutputToClient = true)]
	[VariableDef("GridStateFilterValue", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridStateFilterValue", OutputToClient = true)]
	[VariableDef("GridState", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "GridState", OutputToClient = true)]
	[VariableDef("OutFile", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("Session", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("Guid", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("Message", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "Message", IsStatic = false, OutputToClient = false)]
	[VariableDef("Window", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "Window", IsStatic = false, OutputToClient = false)]
	[VariableDef("ServerDateVariable", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ServerDateVariable", OutputToClient = true)]
	[VariableDef("SavedGridView", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "SavedGridView", OutputToClient = true)]
	[VariableDef("WizardItemIndex", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "WizardItemIndex", OutputToClient = true)]
	[VariableDef("ContextualHelpControlsList", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "ControlsList", IsStatic = false, OutputToClient = true)]
	[VariableDef("ActivityLogProperty", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("ActivityLogProperties", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("WizardData", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "WizardData", OutputToClient = true)]
	[VariableDef("ServerNowVariable", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ServerNowVariable", OutputToClient = true)]
	[VariableDef("StepCompleted", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "WizardStepCompleted", OutputToClient = true)]
	[VariableDef("WizardItemInCollection", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "WizardItemInCollection", OutputToClient = true)]
	[VariableDef("WizardMainSDT", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "WizardMainSDT", OutputToClient = true)]
	[VariableDef("HttpRequest", GenerateOutsideCollection = VariableVisibilityType.Property)]
	[VariableDef("ConfirmationRequired", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ConfirmationRequired", OutputToClient = true)]
	[VariableDef("ActivityListItem", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "ActivityListItem", IsStatic = false, OutputToClient = true)]
	[VariableDef("AttributeName", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "AttributeName", OutputToClient = true)]
	[VariableDef("ContextualHelpControlsListItem", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ControlsListItem", OutputToClient = true)]
	[VariableDef("CurrentColumn", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "CurrentColumn", OutputToClient = true)]
	[VariableDef("MultiRowCurrentIndex", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "MultiRowCurrentIndex", OutputToClient = true)]
	[VariableDef("LineSeparatorControlsListItem", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "LineSeparatorControlsListItem", OutputToClient = true)]
	[VariableDef("LineSeparatorControlsList", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "LineSeparatorControlsList", OutputToClient = true)]
	[VariableDef("ActivityList", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "ActivityList", IsStatic = false, OutputToClient = true)]
	[VariableDef("ConfirmMessage", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "ConfirmMessage", OutputToClient = true)]
	[VariableDef("PopOverControlsSDTItem", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "PopOverControlsItem", OutputToClient = true)]
	[VariableDef("InCollection", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "InCollection", OutputToClient = true)]
	[VariableDef("PopOverSelectedUrl", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "PopOverSelectedUrl", OutputToClient = true)]
	[VariableDef("FoundColumn", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "FoundColumn", OutputToClient = true)]
	[VariableDef("ConfirmationSubId", GenerateOutsideCollection = VariableVisibilityType.Static, VariableName = "ConfirmationSubId", OutputToClient = true)]
	[VariableDef("PopOverControlsSDT", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "PopOverControls", OutputToClient = true)]
	[VariableDef("GridColumns", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridColumns", OutputToClient = true)]
	[VariableDef("GridConfiguration", GenerateOutsideCollection = VariableVisibilityType.Collection, VariableName = "GridConfiguration", OutputToClient = true)]

	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The attribute ties this static method to the "RefreshPage" MethodDef declared above. The
		// method takes no node state and returns one line of text. That line starts with "//", so
		// it becomes a comment inside the generated subroutine rather than executable code.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// This has the same shape as the RefreshPage implementer, but it is bound to the
		// "StartPage" MethodDef. Only the placeholder wording differs, so the generated subroutine
		// starts out with a comment and no statements.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// This is bound to the "OpenPage" MethodDef and returns a single comment line. Its text is
		// distinct from the StartPage text, so the two generated subroutines can be told apart in
		// the output.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

		// The method returns generated-language source as one string, with lines joined by
		// AppendLine. It returns null instead when there is no conditional confirm. For example,
		// take one action with UserSub "DoDelete" and ConfirmNo "DoDeleteNo", and let
		// ConfirmationSubId yield "SubId". The output is then these lines: Do Case / Case &SubId =
		// !"DoDelete" / Do DoDeleteNo / EndCase / &SubId = "" / <dialog>.Visible = False.
		private string GenerateConfirmCancelEventContents()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder sb = new StringBuilder();
				// This is an XPath query over the descendants of this node. Attribute comparisons
				// in XPath are exact string matches, so the Confirm attribute must be exactly
				// "Conditional" and GenerateConfirmNoSubroutine must be exactly "True". A value of
				// "true" or "conditional" would not be selected. Actions whose confirm is not
				// conditional, or that do not ask for a ConfirmNo subroutine, get no Case branch.
				IEnumerable<ActionNode> controlConditionalActions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
				// The Do Case block is written only when at least one branch will go inside it, so
				// an empty Do Case/EndCase pair is never emitted. The reset and hide lines after
				// the block are emitted in every case once HasConditionalConfirm is true.
				if (controlConditionalActions.Any() || HasWizardWithConfirmNo())
				{
					sb.AppendLine("Do Case");
					// OfType<ActionNode> on a sequence that is already typed as ActionNode only
					// drops null elements. The explicit enumerator inside a using block behaves
					// like a foreach loop, so the enumerator is disposed even if building a line
					// throws.
					using (IEnumerator<ActionNode> enumerator = controlConditionalActions.OfType<ActionNode>().GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ActionNode controlActionNode = enumerator.Current;
							// Each branch compares the confirmation sub id variable with the
							// action's UserSub as a quoted literal. A branch fires only when the
							// variable holds exactly that text. Two actions with the same UserSub
							// would produce two Case lines with the same test.
							sb.AppendLine("Case &" + ConfirmationSubId + " = !\"" + controlActionNode.UserSub + "\"");
							sb.AppendLine("Do " + controlActionNode.ConfirmNo);
						}
					}
					// The wizard branch is appended after all the action branches. This line
					// depends on GetWizardMainNode returning a node whenever
					// HasWizardWithConfirmNo is true, because a null would throw when FinishSub is
					// read.
					if (HasWizardWithConfirmNo())
					{
						WizardMainNode wizardSettings = GetWizardMainNode();
						// The wizard branch matches on the wizard's FinishSub, not on a UserSub.
						// It then runs the wizard's own ConfirmNo subroutine.
						sb.AppendLine("Case &" + ConfirmationSubId + " = !\"" + wizardSettings.FinishSub + "\"");
						sb.AppendLine("Do " + wizardSettings.ConfirmNo);
					}
					sb.AppendLine("EndCase");
				}
				// The sub id is cleared after the dispatch and outside the Case block. This means
				// the id is reset even when no branch matched, and the value does not carry over
				// into the next confirmation.
				sb.AppendLine("&" + ConfirmationSubId + " = \"\"");
				// The key is the same "ConditionalConfirmDialog" one declared by a ControlDef
				// attribute above. The generated line hides whatever control name that lookup
				// returns.
				sb.AppendLine(this.GetControlPropertyValue("ConditionalConfirmDialog") + ".Visible = False");
				return sb.ToString();
			}
			
			// Null, rather than an empty string, signals that no conditional confirm exists, so no
			// cancel event text is produced at all.
			return null;
		}
	}
}
