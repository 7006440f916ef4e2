using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebPanelBuilder;
using Jalnora.SELDAZO.Common.Helpers.WizardLayout;
using LanviRa.Resources;
using System;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.System, "PopOver_UC.ClearComponent", true)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Dynamic, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.System, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Dynamic, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Dynamic, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[Generator.VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[Generator.VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[Generator.VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[Generator.VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Generator.VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.System, "Refresh", false)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Dynamic, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Fixed, CodeParseHelper.MethodVisibilityType_Enum.System, "Start", false)]
	[Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[Generator.VariableDef("ActivityLogProperties")]
	[Generator.VariableDef("ActivityLogProperty")]
	[Generator.VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[Generator.VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[Generator.VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[Generator.VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[Generator.VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[Generator.VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[Generator.VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[Generator.VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[Generator.VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IVariablesGenerator, IWebFormGenerator, Common.IForm, LayoutNodes.IHTMLFormProcessor, INodeIsVisibleProperty, IRulesGenerator, IAbstractWebFormGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, ISelectWebFormGenerator, ILanviRaPreview, IPopOverGenerator, IDynamicVariablesGenerator
	{
		[BaseDesignerNodeMethodImplementer("Start")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Layout events code goes first, so the page layout's own Start statements run before
			// any generated setup, on both the static and the dynamic layout paths.
			this.AppendEventCodeFromLayout(sb, "Start");
			// Two shapes of start code are produced. The static path runs everything
			// unconditionally. The dynamic path initializes state first and wraps the security,
			// OpenPage and logging steps in an HttpRequest GET check.
			if (!IsDynamicLayout())
			{
				// The start security code opens the block that AppendEndObjectSecurityCode closes
				// later, so every step emitted between the two calls falls inside it. Keep the
				// pair together and in this order.
				this.AppendStartObjectSecurityCode(sb);
				this.AppendInitializeGridRowsPerPageCode(sb);
				this.AppendWizardMainStartCode(sb);
				this.AppendWizardStepStartCode(sb);
				// Wizard SDT loading is emitted only when the page sits inside a wizard. It
				// follows the main and step start code so the wizard variables it uses are already
				// set.
				if (this.IsInsideWizard())
					this.AppendWizardSDTLoad(sb);
				// No line break is written before or after this Do. The grid and standalone action
				// initializers that follow append their own text, and the AppendLine after them
				// closes the line.
				sb.Append($"Do {Generator.Utils.GetGeneratedMethodName(this, "OpenPage")}");
				this.AppendStartEventGridInitializationCode(sb);
				this.AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				// The conditional confirm table starts hidden. Nothing is emitted when the page
				// defines no conditional confirmation.
				if (HasConditionalConfirm())
					sb.Append($"{Generator.Utils.GetGeneratedControlName(this, "TableConditionalConfirm")}.Visible=False");
				this.AppendLineSeparatorUserControlStartCode(sb);
				this.AppendAttributesSectionsInitializationCode(sb);
				if (this.HasPopOverControls())
				{
					this.AppendPopOverControlsCode(sb);
				}
				// Activity logging is written last before the security block closes, so it is only
				// generated code inside the block that reaches it.
				ActivityLogUtils.WriteActivityLogCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, (IDesignerObject)GetLayoutObject(), sb);
				this.AppendEndObjectSecurityCode(sb);
			}
			else
			{
				// On the dynamic path, confirm, grid, attribute, multiple selection and variable
				// initialization come before the GET check. That way this state is set on every
				// request method, not only on GET.
				this.InitializeConditionalConfirm(sb);
				this.CodeGridsInitialization(sb);
				this.CodeAttributesInitialization(sb);
				this.AppendMultipleSelectionInitializationCode(sb);
				this.CodeVariablesInitialization(sb);
				this.AppendStandaloneActionStartEventInitializationCode(sb);
				// The If opened here is closed by the EndIf appended below. Statements emitted
				// between the two are indented with a tab, so they run only for GET requests.
				sb.Append($"\r\nIf &{Generator.Utils.GetGeneratedVariableName(this, "HttpRequest")}.Method = SELDAZOHttpMethod.Get");
				this.AppendStartObjectSecurityCode(sb);
				sb.Append($"\r\n\tDo {Generator.Utils.GetGeneratedMethodName(this, "OpenPage")}");

				// Each grid appends its own start code inside the GET block, in the order
				// SelectGrids returns the grids.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					gridNode.GenerateStartEvent(sb);
				}
				ActivityLogUtils.WriteActivityLogCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, (IDesignerObject)GetLayoutObject(), sb);

				this.AppendEndObjectSecurityCode(sb);
				sb.AppendLine("\r\nEndIf");
				// StartPage is called after EndIf, so it runs for every request method, unlike
				// OpenPage.
				sb.Append($"\r\nDo {Generator.Utils.GetGeneratedMethodName(this, "StartPage")}");
			}

			// The dynamic layout standard Start code is appended after both branches and always
			// closes the generated event.
			this.AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			this.AppendPopOverControlsCodeInner(sb, this, false);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Every Attributes node found anywhere under this form by the "//Attributes" query
			// gets its own initialization. If there are none, nothing is emitted.
			foreach (AttributesNode attributesNode in this.SelectElements("//Attributes"))
			{
				this.AppendAttributesSectionInitializationCodeInner(attributesNode, sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// The cast assumes the layout object is a WebPanel. Any other type throws
			// InvalidCastException here.
			Jalnora.Genexus.Common.Objects.WebPanel layout = (Jalnora.Genexus.Common.Objects.WebPanel)this.GetLayoutObject();
			// Layout event code is merged only when the layout has the
			// LanviRa_LayoutTypeHasEventsCode property set. Otherwise this method appends
			// nothing.
			if (layout.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				String eventCode = layout.Parts.Get<EventsPart>().SourceFragment;

				// An events part that is empty or only whitespace is skipped without parsing.
				if (!String.IsNullOrWhiteSpace(eventCode))
				{
					// Only the first parsed MethodCode whose ShortName equals methodId is used.
					// Any later duplicates with the same name are ignored. The match is case
					// sensitive, so "Start" will not match "start".
					MethodCode eventMethodCode = CodeFragment.GetParsedEventLines(eventCode).FirstOrDefault(p => p is MethodCode && (p as MethodCode).ShortName == methodId) as MethodCode;
					if (eventMethodCode != null)
					{
						// The unconditional part of the layout event is appended before its grid
						// related part, which keeps the order the layout wrote them in.
						this.AppendUnconditionalEventCodeFromLayout(sb, eventMethodCode);
						AppendGridRelatedEventCodeFromLayout(sb, eventMethodCode);
					}
				}
			}
		}
	}
}
