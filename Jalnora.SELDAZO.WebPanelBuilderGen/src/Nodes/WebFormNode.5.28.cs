/*
 * Builds the GeneXus-style source text of a web form's Start event by appending generated lines to
 * one StringBuilder. GenerateStartEvent always starts with any Start code the user wrote in the
 * layout's Events part, together with grid-related layout code. It then takes one of two fixed
 * sequences, chosen by the live-grid-like-subform property, and always ends with the
 * dynamic-layout standard code. The private Append helpers each write one concern into the shared
 * builder, so the order of calls is the order of the emitted statements. Object-security start and
 * end code bracket the page-opening steps in both branches.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Events;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.ActionSearch;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutEditor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa;
using LanviRa.Constants;
using LanviRa.Resources;
using LanviRa.Treelist.Enums;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Root node of the tree representation of a WebForm object. 
	/// </summary>
	[NodeDefinition
	(
		"WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"
	)]
	[VariableDef("Message", VariableVisibilityType_Enum.AlwaysRequired, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.AlwaysRequired, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.AlwaysRequired, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.IfRequired, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.IfRequired, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.AlwaysRequired, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.AlwaysRequired, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.AlwaysRequired, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.AlwaysRequired, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.AlwaysRequired, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.IfRequired, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.IfRequired, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.IfRequired, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AlwaysRequired, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AlwaysRequired, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.IfRequired, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AlwaysRequired, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.AlwaysRequired, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.IfRequired, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.IfRequired, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AlwaysRequired, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.AlwaysRequired, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.AlwaysRequired, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.AlwaysRequired, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.AlwaysRequired, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.AlwaysRequired, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.AlwaysRequired, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AlwaysRequired, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.Active, "Start", globalUserEvent: false)]
	[MethodDef("Refresh", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.Active, "Refresh", globalUserEvent: false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AlwaysRequired, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.AlwaysRequired, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.AlwaysRequired, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.AlwaysRequired, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.AlwaysRequired, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.AlwaysRequired, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.AlwaysRequired, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.AlwaysRequired, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.AlwaysRequired, "WizardItemInCollection", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.AlwaysRequired, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.AlwaysRequired, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.AlwaysRequired, "PopOverSelectedUrl", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, realName: "'U_OpenPage'", globalUserEvent: false)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, realName: "'U_StartPage'", globalUserEvent: false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, realName: "'U_RefreshPage'", globalUserEvent: false)]
	[MethodDef("ConfirmYes", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.HiddenAllowCustomize, "'ConfirmYes'", globalUserEvent: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.HiddenAllowCustomize, "'ConfirmNo'", globalUserEvent: true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.Active, "PopOver_UC.ActivateComponent", globalUserEvent: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.Active, "PopOver_UC.ClearComponent", globalUserEvent: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.WFEvent, MethodVisibilityType_Enum.HiddenAllowCustomize, "GlobalEvents.K2B_WizardConfirm", globalUserEvent: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Hidden, "'U_WizardConfirm'", globalUserEvent: true)]
	[ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "PopOver_UC", isVisible: true)]
	[ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "PopOver_WC", isVisible: true)]
	[ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "I_ButtonConfirmYes", isVisible: true)]
	[ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "I_ButtonConfirmNo", isVisible: true)]
	[ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "LineSeparatorUserControl", isVisible: true)]
	[ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "ContextHelpUserControl", isVisible: true)]
	[ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "Section_CondConf_Dialog", isVisible: true)]
	[ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "Section_CondConf_Dialog_Inner", isVisible: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "Table_LineSeparator_ContextHelp_Container", isVisible: true)]
	[ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "PopOver_Section", isVisible: true)]
	[ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "Confirm_Hidden_ActionsTable", isVisible: true)]
	[ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Other, visibility: ControlVisibilityType_Enum.HiddenAllowCustomize, defaultValue: "TableConditionalConfirm", isVisible: true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region IWebPanelGenerator Members

		// The implementer attribute carries the same "Start" id as the WFEvent MethodDef declared
		// on the class, and the returned string is the whole body of that event.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb;

			// The property is read from this node's own object.
			bool liveGridLikeSubform = this.Object.GetPropertyValueBoolean(GenNames.LanviRa.PROPERTY_LIVE_GRID_LIKE_SUBFORM);

			sb = new StringBuilder();
			// Layout code goes first, so the user's own Start statements come before every
			// generated line in both branches.
			AppendEventCodeFromLayout(sb, "Start");

			// When true, OpenPage runs unconditionally. When false, OpenPage and the grid
			// refreshes run only inside an If on the HTTP GET method, and StartPage is called
			// afterwards.
			if (liveGridLikeSubform)
			{
				// Opens the object-security block, which AppendEndObjectSecurityCode closes
				// further down; everything emitted in between sits inside it.
				AppendStartObjectSecurityCode(sb);

				AppendInitializeGridRowsPerPageCode(sb);

				AppendWizardMainStartCode(sb);

				AppendWizardStepStartCode(sb);

				// The wizard SDT is loaded only for a node inside a wizard, and before OpenPage,
				// so the page code can see the loaded data.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}

				// Calls the hidden OpenPage user event by the name GetMethodName resolves, after
				// the wizard and rows-per-page set-up and before the grid and action
				// initialization.
				sb.AppendLine("Do " + this.GetMethodName("OpenPage"));

				AppendStartEventGridInitializationCode(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);

				if (HasConditionalConfirm())
				{
					// The conditional-confirm table starts hidden, and only forms that have a
					// conditional confirm emit this line.
					sb.AppendLine(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
				}

				AppendLineSeparatorUserControlStartCode(sb);

				AppendAttributesSectionsInitializationCode(sb);

				// Pop-over code is emitted only when HasPopOverControls finds pop-over controls
				// among this node's pop-over descendants.
				if (HasPopOverControls(this.SelectPopOverDescendants()))
				{
					AppendPopOverControlsCode(sb);
				}

				AppendEndObjectSecurityCode(sb);

				// Grid settings are written after the security block is closed, so they end up
				// outside it.
				AppendGridSettingsInitializationCode(sb); //must be after AppendStartObjectSecurityCode.
			}
			else
			{
				// This branch runs when the live-grid-like-subform property is false. Its set-up
				// steps run ahead of the If, so they execute whatever the request method.
				InitializeConditionalConfirm(sb);

				CodeGridsInitialization(sb);

				CodeAttributesInitialization(sb);

				AppendMultipleSelectionInitializationCode(sb);

				CodeVariablesInitialization(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens an If that the "EndIf" further down closes; the security block, the
				// OpenPage call and the grid refreshes emitted between them run only when the
				// request method is GET.
				sb.AppendLine("\r\nIf &" + HttpRequest.Name + ".Method = K2BHttpMethod.Get");

				AppendStartObjectSecurityCode(sb);

				// The tab only indents the call inside the If block; the line is prefixed with a
				// newline because the previous append may not end in one.
				sb.AppendLine(string.Format("\r\n\tDo {0}", this.GetMethodName("OpenPage")));

				// Each grid gets a refresh that skips the bind event, and this happens after
				// OpenPage, so the grids reflect whatever OpenPage set.
				foreach (BaseGridNode grid in SelectGrids())
				{
					AppendRefreshGridWithoutBindEventCode(grid, sb);
				}

				AppendEndObjectSecurityCode(sb);

				sb.Append("\r\nEndIf");

				// StartPage is emitted after EndIf, so it runs on every request, GET or not.
				sb.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
			}

			// Runs after both branches, so dynamic-layout code is always the last part of the
			// Start event.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}

		#endregion

		// Emits the grid settings panel set-up, and only for the LanviRaGX15 generator. The
		// generator check does not depend on the grid, so with any other generator every grid is
		// skipped.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// Settings are read once, from the UDM.Root that GetFirstParent returns, cast to
			// FormDesignerPart. They are read even when the generator check below skips every
			// grid.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)GetFirstParent<UDM.Root>()).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode grid in SelectGrids())
			{
				if (WebFormGenerator != WebFormGenerators_Enum.LanviRaGX15)
				{
					continue;
				}

				// Every grid that passes the generator check gets this line, whether or not it is
				// collapsible. The value 3 is written as it stands.
				sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3);

				// The checks are cumulative. The caption is set only for a grid that passes the
				// generator check, is collapsible, has a non-empty separator symbol and has the
				// hide-1000-rows property set.
				if (!grid.CollapsibleEnabled)
				{
					continue;
				}

				// A collapsible grid starts with its settings content table hidden.
				sb.Append("\r\n" + grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");

				if (string.IsNullOrEmpty(webPanelSettings.SettingsLabelGroupsSeparatorSymbol))
				{
					continue;
				}

				if (!grid.GetPropertyValueBoolean(GenNames.LanviRa.PROPERTY_GRIDSETTINGS_HIDE1000ROWSDIV))
				{
					continue;
				}

				// With a label name of "Settings" and a symbol of "|", this emits
				// GridSettingsLabel.Caption = "Settings" + !" |": the name in a normal string,
				// then a space and the symbol in a !"..." literal.
				sb.Append("\r\n" + grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + webPanelSettings.SettingsLabelName + "\" + !\" " +
					webPanelSettings.SettingsLabelGroupsSeparatorSymbol + "\"");
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			// Writes the pop-over code for this whole node into the same builder; the false flag
			// is passed as it stands.
			LayoutNodes.HTMLFormProcessor.AppendPopOverCode(sb, this, false);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{

			// Matches Attributes elements anywhere below this node, and each one writes its own
			// section initialization in the order SelectElements returns them.
			foreach (AttributesNode attributes in SelectElements("//Attributes"))
			{
				attributes.AppendAttributesSectionInitializationCode(sb);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// The layout object must be a FormDesignerBase to contribute code. Any other object,
			// or null, skips straight to the grid-related step.
			Jalnora.Genexus.Common.Objects.FormDesignerBase form = GetLayoutObject() as Jalnora.Genexus.Common.Objects.FormDesignerBase;
			if (form != null)
			{
				string code = (string)form.Parts.Get<EventsPart>().Source;

				// A blank or whitespace-only Events source is not parsed.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					// Only the first parsed fragment whose identifier equals methodId is taken. If
					// that fragment is not a MethodCode, the cast gives null and nothing from the
					// layout is appended.
					var methodCode = CodeFragment.GetParsedEventLines(code).FirstOrDefault(i => i.GetIdentifierExpression().Identifier == methodId) as MethodCode;
					if (methodCode != null)
					{
						// Only the unconditional part of the matched event is copied here.
						AppendUnconditionalEventCodeFromLayout(sb, methodCode);
					}
				}
			}

			// Runs even when there is no layout form or no matching event, so grid-related layout
			// code for methodId is always considered.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}
	}
}
