/*
 * Builds the text of the form's Start event by appending generated fragments to one StringBuilder
 * in a fixed order and returning the result. The layout's own Start code comes first, followed by
 * initialization of grids, attributes, variables, multiple selection, conditional confirm and
 * wizard data. After that comes a GET-only block that calls OpenPage inside object security code,
 * and then pop-over, line-separator, dynamic-layout and activity-log code. The layout lookup reads
 * the layout web panel's events source, parses it into fragments and copies only the fragment
 * whose method id matches the event being generated.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations.StrongTyping;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations.SameObjectCallTransformation;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.DynamicLayout.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Activity;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers.Transformations.SameObjectCallTransformation;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.DynamicLayout;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations.Resources;
using Jalnora.SELDAZO.Common.Helpers.Transformations.MultiItemResourcesTransformation;
using Jalnora.SELDAZO.Common.Helpers.Transformations.Capabilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations.MultiItemResourcesTransformation;
using Jalnora.SELDAZO.Common.Helpers.Transformations.FormatColumns;
using Jalnora.SELDAZO.Common.Helpers.Transformations.ColumnResources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations.ImageResources;
using Jalnora.SELDAZO.Common.Helpers.Transformations.ImageResources;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Definitions

	// Declares the variables, methods and controls this node contributes, each with the name used
	// in generated code; some names hold an {InternalName} token instead of a fixed name, and the
	// PopOver_UC.* event names refer to the PopOver_UC control declared below.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.WebFormEvent, MethodVisibilityType_Enum.Literal, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebFormEvent, MethodVisibilityType_Enum.Literal, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "PopOver_UC")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner")]
	[MethodDef("StartPage", MethodType_Enum.WebFormEvent, MethodVisibilityType_Enum.Literal, "'U_StartPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm")]
	[MethodDef("RefreshPage", MethodType_Enum.WebFormEvent, MethodVisibilityType_Enum.Literal, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl")]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The implementer attribute ties this method to the "Start" MethodDef declared on the
		// class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Layout code is appended before everything else, so in the generated event it runs
			// before StartPage and all initialization.
			AppendEventCodeFromLayout(sb, "Start");

			// The leading \r\n puts a blank line before the call, and AppendLine ends it;
			// StartPage is declared above with the literal 'U_StartPage'.
			sb.AppendLine(String.Format("\r\nDo {0}", GetReferenceMethod("StartPage")));

			// Hiding the confirm table is emitted right after StartPage and before grid setup,
			// while its initialization is emitted later in the sequence.
			if (this.HasConditionalConfirm())
			{
				sb.AppendLine(ControlReferenceById("TableConditionalConfirm") + ".Visible=False");
			}
			// Grids, then attributes, then variables are initialized in this order, and the grid
			// rows-per-page code follows only after general grid initialization.
			CodeGridsInitialization(sb);

			CodeAttributesInitialization(sb);

			CodeVariablesInitialization(sb);

			AppendStartEventGridInitializationCode(sb);

			AppendInitializeGridRowsPerPageCode(sb);

			AppendAttributesSectionsInitializationCode(sb);
			
			AppendMultipleSelectionInitializationCode(sb);

			// The same check is repeated here, so a form without conditional confirm gets neither
			// the hide line nor the initialization block.
			if (this.HasConditionalConfirm())
			{
				this.InitializeConditionalConfirm(sb);
			}

			AppendWizardMainStartCode(sb);

			// Wizard SDT loading is emitted before the step start code, so it runs first in the
			// generated event; a form outside a wizard gets only the main wizard code above.
			if (IsInsideWizard())
			{
				AppendWizardSDTLoad(sb);
                AppendWizardStepStartCode(sb);
            }

			// The emitted If skips OpenPage on any request whose method is not GET, while the rest
			// of the Start code still runs on every request.
			sb.AppendLine(String.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", VariableByIdReference("HttpRequest")));
			// The security start and end fragments are appended between the If and EndIf lines, so
			// they must stay paired around the OpenPage call to keep the generated block balanced.
			AppendStartObjectSecurityCode(sb);
			sb.AppendLine(String.Format("\r\n\tDo {0}", GetReferenceMethod("OpenPage")));
			AppendEndObjectSecurityCode(sb);
			sb.AppendLine("\r\nEndIf");

			AppendStandaloneActionStartEventInitializationCode(sb);

			AppendPopOverControlsCode(sb);

			AppendLineSeparatorUserControlStartCode(sb);

			AppendDynamicLayoutStandardCode(sb, "Start");

			// The activity-log code is appended last, using the node's class, value, default
			// items, items and logging version.
			AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.VersionForLoggingActivities, sb);

			return sb.ToString();
		}

		// Delegates to the overload that takes the node to process, passing this form node and
		// false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			AppendPopOverControlsCode(sb, this, false);
		}
		#region StartEvent Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Selects every Attributes element below this node and appends its sections code in
			// selection order; with no such element nothing is appended. The foreach casts each
			// selected element to AttributesNode, so any element of another type throws
			// InvalidCastException.
			foreach (AttributesNode attributesNode in this.SelectElements("//Attributes"))
			{
				AttributesGeneratorHelper.AppendAttributesSectionsCode(attributesNode, sb);
			}
		}

		// Copies into sb the code that the layout object defines for the event named by methodId,
		// or nothing when the layout has no matching event code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// The explicit cast throws InvalidCastException if the layout object is not a
			// WebPanel.
			WebPanel layoutKbObject = (WebPanel)GetLayoutObject();

			// Only layouts whose LanviRa_LayoutTypeHasEventsCode property is true are read; for
			// every other layout the method appends nothing.
			if (layoutKbObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				string source = layoutKbObject.Parts.Get<EventsPart>().Source;

				// An empty or whitespace-only events source returns before parsing, leaving sb
				// unchanged.
				if (String.IsNullOrWhiteSpace(source))
					return;

				// FirstOrDefault keeps only the first MethodCode with a matching id, and the
				// as-cast yields null when there is none. For example, if the source holds Start
				// and Refresh blocks and methodId is "Start", only the Start block is selected,
				// and a second Start block would be ignored.
				MethodCode methodCode = CodeFragment.GetParsedEventLines(source).
					FirstOrDefault(fragment => fragment is MethodCode && ((MethodCode)fragment).methodId == methodId) as MethodCode;

				if (methodCode != null)
				{
					// The unconditional part of the matched code is appended before its
					// grid-related part, so the two keep that order in the output.
					AppendUnconditionalEventCodeFromLayout(sb, methodCode);
					AppendGridRelatedEventCodeFromLayout(sb, methodCode);
				}				
			}				
		}
		#endregion

	}
}
