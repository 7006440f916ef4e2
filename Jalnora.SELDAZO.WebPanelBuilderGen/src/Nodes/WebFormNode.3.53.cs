/*
 * Builds the text of the generated Start event for a web form node by appending code fragments to
 * one StringBuilder, in a fixed order, and returning the result. Inside a wizard it takes a short
 * path: it loads the wizard data and step code, initializes attributes and variables, then adds
 * layout event code. Otherwise it emits confirmation, section, separator, selection, variable,
 * grid and security setup, then a call to either the open-page or start-page user routine. After
 * that it adds per-grid, pop-over, dynamic-layout, layout-event and activity-log code. Standalone
 * actions get a closing EndIf as the last line.
 */
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Organization;
using Jalnora.Common.Helpers.ObjReferences;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeSample;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.Attributes;
using Jalnora.SELDAZO.Common.Helpers.Events;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Primitives;
using Jalnora.SELDAZO.Panels.Layout.Common.Design.Contracts;
using Jalnora.SELDAZO.Panels.Layout.Common.Objects.BaseObject;
using Jalnora.SELDAZO.Panels.Layout.Common.Objects.Panels;
using Jalnora.SELDAZO.Panels.Layout.Common.Properties;
using Jalnora.SELDAZO.Panels.Layout.Common.Properties.Names;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.Genexus.Common.Nodes;
using LanviRa.Useful;
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Data.Datasets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.CodeGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.CodeGeneration.VariableGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Database;
using Jalnora.Common.Framework.Environment;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Properties;
using Jalnora.Genexus.Common.Outline;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers.FilterEditor;
using Jalnora.Architecture.UI.Framework.Designers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.DataMappings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Sdts;
using Jalnora.SELDAZO.ObjectDesigner.Imports;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Framework.Fonts;
using Jalnora.Genexus.Common.Types.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, controls and methods this node contributes, each with
	// an id and a generated name. Ids such as TableConditionalConfirm, OpenPage and StartPage are
	// the same strings passed to GetControlName and GetMethodName below. Names containing
	// {InternalName} carry a placeholder that is part of the declared name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	#region Wizard variables
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	#endregion
	[ControlDef("ButtonConfirmYes", ControlType_Enum.String, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.String, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.String, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.String, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.String, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.String, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.String, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.String, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.String, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	#region Pop-Over Generation
	[ControlDef("PopOverSection", ControlType_Enum.String, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.String, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.String, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	#endregion

	#region User confirmation
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Generic, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generic, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Generic, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	#endregion

	[MethodDef("Start", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Generic, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Produces the body used for the "Start" method declared in the MethodDef attributes. The
		// order of appends matters, because the emitted lines run in that order in the generated
		// event.
		[BaseDesignerNodeMethodImplementer("Start")]
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			StringBuilder code;

			// The wizard path returns early, so none of the grid, security, page-call, pop-over or
			// activity-log code below is emitted for wizard steps.
			if (IsInsideWizard())
			{
				code = new StringBuilder();

				// The wizard SDT load comes first, so the step and main wizard code appended next
				// can rely on it in the generated event.
				AppendWizardSDTLoad(code);

				AppendWizardStepStartCode(code);
				AppendWizardMainStartCode(code);
				CodeAttributesInitialization(code);
				CodeVariablesInitialization(code);
				AppendEventCodeFromLayout(code, "Start");

				return code.ToString();
			}

			// True when the document's master page node is a WebFormNode, and false when it is
			// null or of another type. This flag decides whether grid initialization may be
			// skipped and which user routine the generated code calls.
			bool isMasterPage = (this.Document.MasterPageNode as WebFormNode != null);
			
			code = new StringBuilder();

			if (HasConditionalConfirm())
			{
				// Emits a line such as "TableConditionalConfirm.Visible=False", using the resolved
				// control name, so the conditional confirmation table starts hidden.
				code.AppendLine(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
			}
			AppendAttributesSectionsInitializationCode(code);
			AppendLineSeparatorUserControlStartCode(code);
			AppendMultipleSelectionInitializationCode(code);
			CodeVariablesInitialization(code);

			// The standalone-action initialization and the closing EndIf near the end test the
			// same condition, so both are emitted together or not at all.
			if (GetRootNode().IsStandaloneAction())
			{
				AppendStandaloneActionStartEventInitializationCode(code);
			}
			// Grid initialization is skipped only when a master page node exists and this node has
			// no grids of its own. With no master page node, grids are always initialized.
			if (!isMasterPage || this.HasOwnGrids())
			{
				AppendStartEventGridInitializationCode(code);
				CodeGridsInitialization(code);
			}
			AppendInitializeGridRowsPerPageCode(code);
			// Security start code is placed before the page call and the per-grid code. Its
			// counterpart, AppendEndObjectSecurityCode, comes after them, so those lines fall
			// between the two.
			AppendStartObjectSecurityCode(code);

			// With no master page node, the generated event calls the OpenPage routine. For
			// example, if the name resolves to 'U_OpenPage', the emitted text is a newline, a tab,
			// "Do 'U_OpenPage'" and a trailing newline. Otherwise it calls StartPage, with no tab
			// and no trailing newline.
			if (isMasterPage == false)
			{
				code.AppendLine(string.Format("\r\n\tDo {0}", this.GetMethodName("OpenPage")));
			}
			else
			{
				code.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
			}

			// Each grid appends its own rows-per-page user control load code after the page
			// routine call.
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				gridNode.AppendGridRowsPerPageUserControlLoadEventCode(code);
			}

			AppendEndObjectSecurityCode(code);

			AppendPopOverControlsCode(code);
			AppendDynamicLayoutStandardCode(code, "Start");
			AppendEventCodeFromLayout(code, "Start");

			// Activity logging is appended only when some node is marked for it. It draws on this
			// node's activity log value, its default and configured items, and the document's
			// KBObject.
			if (this.HasNodeToLogActivity())
			{
				ActivityLogHelper.AppendActivityLogCode(this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.KBObject, code);
			}

			if (GetRootNode().IsStandaloneAction())
			{
				// Appended last, after the layout event code and activity log, so every fragment
				// above it sits inside the standalone-action block.
				code.Append("\r\nEndIf");
			}

			return code.ToString();
		}

		// Shortcut to the document's KBObject. The activity log helper receives it in
		// GenerateStartEvent.
		private KBObject KBObject
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get{ return this.Document.KBObject; }
		}

		// Delegates pop-over control code to the shared helper for this node. The false argument
		// is passed unchanged to the helper.
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverControlsCode(sb, this, false);
		}

		// Visits every AttributesNode matched by the "//Attributes" selection, in the order
		// returned. Each one appends its own section initialization code. When there are no
		// matches, nothing is added.
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode attributesNode in base.SelectElements("//Attributes"))
			{
				attributesNode.AppendSectionInitializationCode(sb);
			}
		}

		// Copies the code that the layout object's own Events part defines for the given method id
		// (for example "Start") into the generated event. It does nothing when there is no usable
		// layout or no such code.
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			WebPanel layoutObject = this.GetLayoutObject() as WebPanel;

			// Nothing is added when the layout object is not a WebPanel, or when its
			// LanviRa_LayoutTypeHasEventsCode property is false.
			if (layoutObject == null || !layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				return;
			}

			string eventsCode = layoutObject.Parts.Get<EventsPart>().Source;
			// Source text that is empty or only whitespace yields no code.
			if (string.IsNullOrEmpty(eventsCode.Trim()))
			{
				return;
			}
			// The events source is parsed into entries, and only the first entry whose MethodId
			// equals methodId is used, so a duplicate entry for the same id is ignored. If the
			// match is not a MethodCode, the cast gives null and nothing is appended.
			MethodCode methodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment.GetParsedEventLines(eventsCode).FirstOrDefault(c => (c.MethodId == methodId)) as MethodCode;
			if (methodCode != null)
			{
				//Unconditional Event code is the first, Grid Events are added afterwards.
				this.AppendUnconditionalEventCodeFromLayout(sb, methodCode);
				this.AppendGridRelatedEventCodeFromLayout(sb, methodCode);
			}
		}
	}
}
