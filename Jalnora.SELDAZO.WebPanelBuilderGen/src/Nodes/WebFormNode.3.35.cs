/*
 * Part of the WebFormNode designer root node that checks this panel's link to its wizard main
 * panel and writes an authorization guard into generated event code. ValidateWizardReferences
 * resolves the panel named by WizardMainPanel, reads its form designer part and root node, and
 * adds errors or warnings to the supplied output. HasSecurity decides from three name properties
 * whether a guard is needed. AppendStartObjectSecurityCode and AppendEndObjectSecurityCode both
 * ask it, so the If/Else they open and the EndIf they close appear together or not at all. Code
 * appended between the two calls lands in the generated Else branch, which runs when the
 * authorization check does not return False.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register the controls, methods and variables this node contributes,
	// each pairing a key with the text used in generated code. Expression methods carry a quoted
	// event name such as 'U_StartPage', while Literal ones carry plain text. Variable names
	// holding an {InternalName} placeholder are templates rather than fixed names.
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "TableConditionalConfirm", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyCode, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Node, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Expression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyEvent, "\'U_WizardConfirm\'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyCode, "PopOver_UC.ActivateComponent", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "PopOver_WC", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Literal, ControlVisibilityType_Enum.Node, "PopOver_UC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Node, "\'ConfirmYes\'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", MethodType_Enum.Expression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyEvent, "\'U_StartPage\'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", MethodType_Enum.Expression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyEvent, "\'U_RefreshPage\'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Node, "\'ConfirmNo\'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyCode, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", MethodType_Enum.Expression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyEvent, "\'U_OpenPage\'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", MethodType_Enum.Literal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyCode, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyVariable, "PopOverSelectedUrl", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns false only when the reference cannot be resolved, the target has no designer
		// document, or the target root is a WebFormNode without a wizard main. A main panel that
		// does not list this panel back adds warnings but still returns true. Each failure adds
		// two messages: a specific one positioned on this node's WizardMainPanel property, so the
		// designer can point at it, and a generic ReferenceFailed one.
		[MethodImpl(MethodImplOptions.NoInlining)] private bool ValidateWizardReferences(OutputMessages output)
		{
			WebPanel wizardMainPanel; FormDesignerPart wizardMainPart; WebFormNode wizardMainWFN;

			// The as cast turns a found object of another type into null. A name pointing to
			// something other than a web panel is therefore reported the same way as a missing
			// one.
			wizardMainPanel = GetObjectByName(WizardMainPanel, Part.Model) as WebPanel;
			if (wizardMainPanel == null)
			{
				// ReferenceFailed is formatted here with the raw WizardMainPanel text, because no
				// object was found to supply a qualified name. The later failures use the resolved
				// panel's QualifiedName instead.
				output.Add(new OutputError(string.Format(Resources.ReferenceFailed, WizardMainPanel, "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this, "WizardMainPanel") }));
				return false;
			}
			// Both null checks below are needed: a panel without a form designer part, or with a
			// part whose document is null, has no root node to inspect.
			wizardMainPart = wizardMainPanel.Parts.Get<FormDesignerPart>();

			// The main panel must have a designer with content
			if (wizardMainPart == null || wizardMainPart.Document == null)
			{
				output.Add(new OutputError(string.Format(Resources.NoWizardMainFormNodeAttributeWarning, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this, "WizardMainPanel") }));
				// This second message has no position, so it shows as a general error rather than
				// one tied to the property.
				output.Add(new OutputError(string.Format(Resources.ReferenceFailed, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error));
				return false;
			}

			// A designer whose root is some other node type is accepted without further checks.
			// The WizardMain and related-panel checks below therefore run only for WebFormNode
			// roots.
			if (!(wizardMainPart.RootNode is WebFormNode))
				return true;

			// The is test above guarantees this cast succeeds, so wizardMainWFN is not null from
			// here on.
			wizardMainWFN = wizardMainPart.RootNode as WebFormNode;
			// A null WizardMain means the referenced panel has no wizard main node of its own,
			// which makes the reference invalid and returns false.
			if (wizardMainWFN.WizardMain == null)
			{
				output.Add(new OutputError(string.Format(Resources.WizardNodeAttributeWarning, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this, "WizardMainPanel") }));
				output.Add(new OutputError(string.Format(Resources.ReferenceFailed, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error));
				return false;
			}

			// The main panel must list this panel among its related panels
			if (!((WizardMainNode)wizardMainWFN.WizardMain).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
			{
				// Both messages for this case use MessageLevel.Warning, and execution then falls
				// through to return true. Generation can continue even though the main panel does
				// not list this panel back. The cast to WizardMainNode assumes WizardMain holds
				// that type whenever it is non-null.
				output.Add(new OutputError(string.Format(Resources.WizardNodeAttributeWarning, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this, "WizardMainPanel") }));
				output.Add(new OutputError(string.Format(Resources.ReferenceFailed, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Warning));
			}

			return true;

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			// True when deprecated logic is explicitly requested or when the form lacks smooth UX.
			// For example, UseDeprecatedMultirowLogic false combined with HasSmoothUX() false
			// still yields true. Only the flag false together with smooth UX present gives false.
			return UseDeprecatedMultirowLogic || !HasSmoothUX();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool HasSecurity()
		{
			// Any one of the three names being non-null and non-empty is enough. For example, only
			// TransactionName set gives true, while all three null or empty gives false and no
			// guard is generated.
			return (!string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName));
		}
		// Writes the opening of an authorization guard into sb. It emits an If that tests
		// SELDAZOIsAuthorizedActivityName.Udp for False, then the failure branch, then an Else
		// that is left open. StandardActivityType is inserted as text, so its string form must
		// name a member of the domain for the generated code to be valid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			string val;

			// Returning without writing anything keeps the output balanced with
			// AppendEndObjectSecurityCode, which also skips its EndIf in this case.
			if (!HasSecurity())
				return;

			// The names are written inside quoted literals in the generated source.
			// StandardActivityType is appended as the member name of the
			// SELDAZOStandardActivityType domain. For example, with EntityName "Customer", the
			// generated text contains !"Customer".
			sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
			// val holds a call whose name comes from GetNotAuthorizedCallName, with the same
			// arguments as the check. It is passed to ActivityLogClass.Append together with the
			// activity log settings, Location and sb. Any text that call adds to sb therefore
			// falls after the If line and before the NotAuthorized call.
			val = GetNotAuthorizedCallName() + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
			ActivityLogClass.Append(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Location, val, sb);
			// This line sits inside the generated failure branch. It passes the same entity,
			// transaction, activity type and activity values used in the If test, plus &PgmName.
			sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", \"" + ActivityName + "\", &PgmName)");
			// The Else is left open. The caller appends the protected code next and must call
			// AppendEndObjectSecurityCode afterwards to emit the matching EndIf.
			sb.AppendLine("Else");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			// The same HasSecurity test as the start method decides whether EndIf is written.
			// ActivityName, TransactionName and EntityName must not change between the two calls,
			// or the generated If/EndIf pair becomes unbalanced. For example, setting EntityName
			// after the start call emits a lone EndIf.
			if (HasSecurity())
				sb.AppendLine("EndIf");
		}
	}
}
