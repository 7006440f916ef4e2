/*
 * Builds the source text of a generated web panel's Start event as one string. GenerateStartEvent
 * takes one of two paths, depending on whether the root node counts as a designed web form, and
 * appends code fragments from helpers and node methods in a fixed order. Both paths then end with
 * the layout's dynamic Start code. The emitted lines refer to controls, events and variables by
 * the generated names that the class-level ControlDef, MethodDef and VariableDef attributes
 * declare, looked up by key. AppendGridSettingsInitializationCode reads the part's designer
 * settings to emit per-grid lines, and AppendPopOverControlsCode hands pop-over code to
 * PopOverHelper.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first string of each ControlDef, MethodDef and VariableDef entry is the key that the
	// generator code passes to GetControlName, GetMethodName or GetVariableName, for example
	// "ConditionalConfirmDialog", "OpenPage" or "HttpRequest". Keys used in the methods below must
	// stay in step with these entries.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.AlwaysInvisible, "LineSeparatorUserControl", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.InternalEnd, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalStart, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalStart, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalStart, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalStart, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalStart, "'ConfirmYes'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.InternalEnd, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.InternalEnd, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.InternalEnd, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Unreferenced, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Unreferenced, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Unreferenced, "ModalEventReturnValues", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Unreferenced, "WizardData", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Unreferenced, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Unreferenced, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Unreferenced, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Unreferenced, "ControlsListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Unreferenced, "PopOverControls", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Unreferenced, "WizardStepCompleted", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Unreferenced, "AttributeName", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Unreferenced, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Unreferenced, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Unreferenced, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Unreferenced, "GridColumns", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Unreferenced, "ColumnTitle", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Unreferenced, "SavedGridView", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Unreferenced, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Unreferenced, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Unreferenced, "WizardItemInCollection", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Unreferenced, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Unreferenced, "ServerNowVariable", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Unreferenced, "ModalWindowOrigin", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Unreferenced, "Window", false)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Unreferenced, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Unreferenced, "PopOverSelectedUrl", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Unreferenced, "GridStateFilterValue", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Unreferenced, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Unreferenced, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Unreferenced, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Unreferenced, "HttpRequest", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Unreferenced, "GridColumnSelectedByDefault", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Unreferenced, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Unreferenced, "TrnContextAtt", false)]
	[VariableDef("Session")]
	[VariableDef("Message", VariableVisibilityType_Enum.Unreferenced, "Message", false)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Unreferenced, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region IMethodsGenerator Members

		// Returns the full Start event body. Layout-supplied Start code comes first, then one of
		// the two branches, then the dynamic layout code. Every fragment is appended to the same
		// StringBuilder, so call order here is the order of the generated statements.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb;

			// The `as` cast gives null when the part's root node is not a WebFormNode, and that
			// value is what the helper decides on.
			bool isDesignedWebForm = WebFormNodeHelper.IsDesignedWebForm(Part.RootNode as WebFormNode);
			sb = new StringBuilder();
			// The layout's own Start code is appended before either branch, so it runs ahead of
			// the security, page-open and grid initialization statements.
			AppendEventCodeFromLayout(sb, "Start");

			if (isDesignedWebForm)
			{
				// In this branch the statements from here down to AppendEndObjectSecurityCode lie
				// between the start and end security code; the grid settings and modal window code
				// are appended after the security end.
				AppendStartObjectSecurityCode(sb);

				// Startup object code is emitted only when ModelController accepts this object,
				// given the model's MainProgram and StartupPanel property values.
				if (ModelController.IsPublicSubIntoContender(Part.KBObject, Properties.MainProgram.GetValue((IPropertyBag)Part.Model), Properties.StartupPanel.GetValue((IPropertyBag)Part.Model)))
					ModelController.AppendStartupObjectCode(sb, Part.KBObject);

				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);

				// The wizard SDT is loaded only when the form sits inside a wizard. The wizard
				// main and step start code above are appended in both cases.
				if (IsInsideWizard())
					AppendWizardSDTLoad(sb);

				// Emits a "Do" call to the user event that the OpenPage MethodDef names, so
				// page-open logic runs after the grid rows-per-page and wizard setup.
				sb.AppendLine(String.Format("Do {0}", MethodDefAttribute.GetMethodName(this, "OpenPage")));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();

				// The conditional confirm dialog is hidden at start, and only when the form has
				// one. Otherwise the control may not exist in the generated panel.
				if (HasConditionalConfirm())
					sb.AppendLine(ControlDefAttribute.GetControlName(this, "ConditionalConfirmDialog") + ".Visible=False");

				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);

				// Pop-over code is appended only when PopOverHelper finds pop-over controls on
				// this node.
				if (PopOverHelper.HasPopOverControls(this))
					AppendPopOverControlsCode(sb);

				// Both branches emit the activity log notification from the same four activity log
				// values. In each branch it comes just before the security end code.
				ActivityLogHelper.AppendNotificationCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				AppendGridSettingsInitializationCode(sb);

				// Modal window start code is needed only when a control with an add item exists.
				// It receives the generated names of the ModalWindow and ModalWebComponent
				// controls.
				if (ContainsSELDAZOControlWithAddItem())
				{
					ModalWindowHelper.AppendStartCode(sb, ControlDefAttribute.GetControlName(this, "ModalWindow"), ControlDefAttribute.GetControlName(this, "ModalWebComponent"));
				}
			}
			else
			{
				// The other branch emits the conditional confirm, grids, attributes, multiple
				// selection and variables initialization inline, before any request check.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				this.CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine("If &" + VariableDefAttribute.GetVariableName(this, "HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine(String.Format("Do {0}", MethodDefAttribute.GetMethodName(this, "OpenPage")));

				// Each grid appends its own fetch-start code inside the GET block, in the order
				// SelectGrids returns them.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AddCodeBehindOnFetchStart(sb);
				}

				ActivityLogHelper.AppendNotificationCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				sb.AppendLine("EndIf");
				// StartPage is called after the EndIf, so it runs whether or not the request is a
				// GET.
				sb.AppendLine(String.Format("Do {0}", MethodDefAttribute.GetMethodName(this, "StartPage")));
			}

			// Both branches finish with the layout's standard dynamic code for "Start", which is
			// the last text in the event.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// Emits per-grid style and settings-panel lines. The WebFormGenerator test inside the loop
		// is on the form, not on the grid, so unless it is None every grid is skipped and nothing
		// is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			WebPanelDesignerSettings designerSettings;

			// The designer settings are read once and shared by every grid in the loop.
			designerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode gridControlNode in SelectGrids())
			{
				if (WebFormGenerator != WebFormGenerators_Enum.None)
					continue;

				sb.AppendLine();
				// Every grid that gets past the generator check gets a blank line and a
				// BackColorStyle assignment with the literal value 3, whether or not it has grid
				// settings.
				sb.AppendLine(String.Format("{0}.BackColorStyle = {1}", ControlDefAttribute.GetControlName(gridControlNode, "Grid"), 3));

				// Grids without grid settings stop after the back color line.
				if (!gridControlNode.HasGridSettings)
					continue;

				// The settings content table starts hidden for each grid that has settings.
				sb.AppendLine(ControlDefAttribute.GetControlName(gridControlNode, "GridSettingsContentOuterTable") + ".Visible = False");
				// The caption line is written only when a default grid caption is configured and
				// the grid has a title. Otherwise the loop moves on with the table already hidden.
				if (!String.IsNullOrEmpty(designerSettings.DefaultGridCaption))
				{
					if (!gridControlNode.HasTitle)
						continue;

					// With GridSettingsLabel "Settings" and DefaultGridCaption "Orders", this
					// emits `<label control>.Caption = "Settings" + !" Orders"`. The caption text
					// goes in as given, with no escaping of quotes.
					sb.AppendLine(String.Format("{0}.Caption = \"{1}\" + !\" {2}\"",
						ControlDefAttribute.GetControlName(gridControlNode, "GridSettingsLabel"), designerSettings.GridSettingsLabel, designerSettings.DefaultGridCaption));
				}
			}
		}

		// Hands the whole pop-over code generation to PopOverHelper for this node, passing false
		// as its third argument. GenerateStartEvent calls it only after HasPopOverControls returns
		// true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverControlsCode(sb, this, false);
		}
		#endregion
	}
}
