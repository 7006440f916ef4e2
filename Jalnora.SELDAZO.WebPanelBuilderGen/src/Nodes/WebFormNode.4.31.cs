/*
 * Builds the source text of the generated Start event for a web form node and returns it as a
 * string. GenerateStartEvent picks one of three paths: a wizard step, a form whose layout object
 * is itself a WebFormNode, or any other form. On each path the helper methods append text in a
 * fixed order to a single StringBuilder, so the order of the calls is the order of the generated
 * lines. Helpers in this part copy Start code written in the layout's events part, emit per-grid
 * settings lines, initialize attribute sections and hand pop-over code to a shared helper.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Color;
using Jalnora.Genexus.Common.Managers;
using Jalnora.Genexus.Common.Parts.HTMLLayout;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Fonts;
using LanviRa.Utils;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.ControlDefinition;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.PromptWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register the node with the designer and list the controls, methods and
	// variables it contributes; several MethodDef entries carry the event or user-code name they
	// generate, and some VariableDef definitions include an {InternalName} token in their
	// definition text.
	[NodeDefinition("WebForm", Icon = typeof(LanviRa.Resources.Icons), IconFileName = "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[MethodDef("RefreshPage", MethodType = MethodType_Enum.UserCode, MethodVisibility = MethodVisibilityType_Enum.Private, Code = "'U_RefreshPage'", Deletable = false)]
	[MethodDef("ConfirmNo", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.System, Code = "'ConfirmNo'")]
	[MethodDef("OpenPage", MethodType = MethodType_Enum.UserCode, MethodVisibility = MethodVisibilityType_Enum.Private, Code = "'U_OpenPage'", Deletable = false)]
	[MethodDef("StartPage", MethodType = MethodType_Enum.UserCode, MethodVisibility = MethodVisibilityType_Enum.Private, Code = "'U_StartPage'", Deletable = false)]
	[MethodDef("ConfirmYes", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.System, Code = "'ConfirmYes'")]
	[MethodDef("PopOverActivateComponent", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.External, Code = "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.External, Code = "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.System, Code = "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType = MethodType_Enum.UserCode, MethodVisibility = MethodVisibilityType_Enum.Private, Code = "'U_WizardConfirm'")]
	[VariableDef("Message", VariableVisibilityType_Enum.System, Definition = "Message", Deletable = false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.System, Definition = "TrnContext", Deletable = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.System, Definition = "Window", Deletable = false)]
	[VariableDef("MultiRowCurrentIndex")]
	[VariableDef("InCollection")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, Definition = "TrnContextAtt", Deletable = false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, Definition = "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, Definition = "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, Definition = "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.System, Definition = "GridStateKey")]
	[VariableDef("GridState")]
	[VariableDef("ActivityListItem")]
	[VariableDef("ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, Definition = "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, Definition = "ConfirmMessage")]
	[VariableDef("ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, Definition = "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.System, Definition = "HttpRequest", Deletable = false)]
	[VariableDef("LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", Definition = "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, Definition = "ControlsListItem")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.System, Definition = "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, Definition = "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, Definition = "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.System, Definition = "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.System, Definition = "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, Definition = "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.System, Definition = "GridColumn")]
	[MethodDef("Start", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.External, Code = "Start", Deletable = false)]
	[MethodDef("Refresh", MethodType = MethodType_Enum.System, MethodVisibility = MethodVisibilityType_Enum.External, Code = "Refresh", Deletable = false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, Definition = "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, Definition = "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, Definition = "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.System, Definition = "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.System, Definition = "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.System, Definition = "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, Definition = "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, Definition = "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, Definition = "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, Definition = "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, Definition = "PopOverControlsItem")]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, Definition = "PopOverSelectedUrl")]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        // Bound to the "Start" MethodDef declared on the class; the returned string is the whole
        // Start event body.
        [BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
        {
			// Every helper writes into this builder, so the sequence of calls below is the
			// sequence of lines in the output.
			StringBuilder sb = new StringBuilder();

			// The wizard path wraps standalone-action and variable initialization in the object
			// security start and end code; it emits no OpenPage or StartPage call and copies no
			// layout event code.
			if (IsInsideWizard())
			{
				// Wizard step start code goes first, before the security block is opened.
				AppendWizardStepStartCode(sb);
				AppendStartObjectSecurityCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				//if its subform doesnt generate call to evenet start
				bool isSub = GetLayoutObject() is WebFormNode;

				sb = new StringBuilder();

				// Start code declared in the layout's events part is copied before any generated
				// code, so user-written lines run first.
				AppendEventCodeFromLayout(sb, "Start");

				// A non-sub form gets the security start, the OpenPage call and activity log
				// handling; a sub form gets the initialization sequence in the else branch
				// instead.
				if (!isSub)
				{
					AppendStartObjectSecurityCode(sb);

					// Emits a call to the OpenPage user method under the name Nomenclature builds
					// for this object.
					sb.Append($"Do {Nomenclature.GetObjectMethodNameFromObject(this, "OpenPage")}");
					// For multi-part layouts the multiple-selection initialization is appended
					// once for each grid returned by SelectGrids.
					if (this.IsMultiPartLayout())
					{
						foreach (var grid in SelectGrids())
						{
							AppendMultipleSelectionInitializationCode(sb);
						}
					}

					// Passes the activity log settings and the object method name to
					// ActivityLogClass together with the builder.
					ActivityLogClass.CheckAndGenerate(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Nomenclature.GetObjectMethodNameFromObject(this), sb);
				}
				else
				{
					// Conditional-confirm initialization and the line separator start code are
					// alternatives; a form gets one or the other, never both.
					if (HasConditionalConfirm())
					{
						InitializeConditionalConfirm(sb);

						// When IsLifecycle is true an EndIf line follows the conditional-confirm
						// initialization at once, so the two steps must stay adjacent and in this
						// order.
						if (IsLifecycle)
						{
							sb.AppendLine("\r\nEndIf");
						}
					}
					else
					{
						AppendLineSeparatorUserControlStartCode(sb);
					}

					// Attributes, attribute sections, grids, rows per page, grid settings, dynamic
					// layout and pop-over controls are initialized in this order.
					CodeAttributesInitialization(sb);
					AppendAttributesSectionsInitializationCode(sb);
					CodeGridsInitialization(sb);
					AppendStartEventGridInitializationCode(sb);
					AppendInitializeGridRowsPerPageCode(sb);
					AppendGridSettingsInitializationCode(sb);
					AppendDynamicLayoutStandardCode(sb, IVariablesGeneratorConstants.StartEventName);
					AppendPopOverControlsCode(sb);



					// The TableConditionalConfirm control is hidden whether or not
					// HasConditionalConfirm is true; for example it emits "\r\nX.Visible=False",
					// where X is the name Nomenclature returns for that control.
					sb.AppendFormat("\r\n{0}.Visible=False", Nomenclature.GetNameFromNode(this, "TableConditionalConfirm"));
				}

				// Multi-part layouts load the wizard SDT and then add the main wizard start code,
				// on both the sub and the non-sub path.
				if (this.IsMultiPartLayout())
				{
					AppendWizardSDTLoad(sb);
					AppendWizardMainStartCode(sb);
				}

				// The security end code is appended on both paths after all initialization.
				AppendEndObjectSecurityCode(sb);

				// The StartPage call is the last line for a non-sub form, placed after the
				// security end code.
				if (!isSub)
				{
					sb.AppendFormat("\r\nDo {0}", Nomenclature.GetObjectMethodNameFromObject(this, "StartPage"));
				}
			}

			return sb.ToString();
		}

		// Emits per-grid settings lines; the form part is cast to FormDesignerPart to read
		// WebPanelDesignerSettings, so that cast throws if the part is of another type.
		void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)GetFormPart()).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (var item in SelectGrids())
			{
				// Only the first matching branch runs: the WebPanel generator hides the settings
				// table, otherwise a grid with an orientation sets BackColorStyle to 3, otherwise
				// a grid with personalization hides the settings table.
				if (this.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
				{
					sb.AppendLine($"\r\n{Nomenclature.GetNameFromNode(item, "GridSettingsContentOuterTable")}.Visible = False");
				}
				else if (item.HasGridOrientation())
				{
					sb.AppendLine($"\r\n{Nomenclature.GetNameFromNode(item, "Grid")}.BackColorStyle = 3");
				}
				else if (item.HasGridPersonalization())
				{
					sb.AppendLine($"\r\n{Nomenclature.GetNameFromNode(item, "GridSettingsContentOuterTable")}.Visible = False");
				}

				// When advanced table settings are not displayed, the caption line is skipped for
				// this grid, but the lines from the branch above are still kept.
				if (!designerSettings.DisplayAdvancedTableSettings())
				{
					continue;
				}

				// GX 17 or newer wraps the content after "!" in double quotes, older versions in
				// single quotes; with caption C and content T the newer form is Label.Caption =
				// "C" + !" T".
				if (JalnoraSetup.IsGXV17OrNewer)
				{
					sb.AppendLine($"\r\n{Nomenclature.GetNameFromNode(item, "GridSettingsLabel")}.Caption = \"{designerSettings.AdvancedSettingsCaption}\"" + $" + !\" {designerSettings.AdvancedSettingsContent}\"");
				}
				else
				{
					sb.AppendLine($"\r\n{Nomenclature.GetNameFromNode(item, "GridSettingsLabel")}.Caption = \"{designerSettings.AdvancedSettingsCaption}\"" + $" + !'{designerSettings.AdvancedSettingsContent}'");
				}
			}
		}

        // Delegates to PopOverCSharpHelper with this node and the flag set to false.
        void AppendPopOverControlsCode(StringBuilder sb)
        {
			PopOverCSharpHelper.AppendPopOverControlsCodeFromLayout(sb, this, false);
		}

		void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Each element found under //Attributes is cast to AttributesNode by the foreach, and
			// each one gets its section initialization code appended in document order.
			foreach (AttributesNode attributesNode in base.SelectElements("//Attributes"))
			{
				LayoutNodes.AttributesNode.AppendInitializeSectionCode(attributesNode, sb);
			}
		}

		// Copies the code that the layout's events part declares for methodId; names are compared
		// ignoring case, so "start" matches "Start".
		void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			Predicate<CodeFragment> match = (l) => { return l.DeclaredIn.Equals(methodId, StringComparison.OrdinalIgnoreCase); };

			// For multi-part layouts only fragments with InTag set to true can match.
			if (IsMultiPartLayout())
			{
				match = (l) => l.InTag == true && l.DeclaredIn.Equals(methodId, StringComparison.OrdinalIgnoreCase);
			}

			// If the layout part has no EventsPart, null is passed as the code; FirstOrDefault
			// with the "as" cast gives null when no fragment matches or the match is not a
			// MethodCode, and that null is handed on to the next call.
			MethodCode eventOutlet = CodeFragment.GetParsedEventLines(((EventsPart)(this.GetLayoutObject().LayoutPart.Get<EventsPart>()))?.PartCode).FirstOrDefault(l => match(l)) as MethodCode;
			AppendUnconditionalEventCodeFromLayout(sb, eventOutlet);

			// Grid-related event code for the same method is added only when the layout object is
			// a procedure web panel.
			if (GetLayoutObject().IsProcedureWebPanel())
			{
				AppendGridRelatedEventCodeFromLayout(sb, methodId);
			}
		}
	}
}
