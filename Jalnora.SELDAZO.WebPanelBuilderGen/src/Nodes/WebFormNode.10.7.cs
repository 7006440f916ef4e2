/*
 * Writes generated event-code text for a web form node into a StringBuilder passed in by the
 * caller. It adds grid settings initialization lines, popover control code, attribute section
 * visibility code, and event code copied from a linked layout object. Every helper appends to the
 * same builder, so the output order matches the order in which the helpers are called. Grid work
 * is passed to each grid returned by SelectGrids, and attribute work to each AttributesNode found
 * under this node. Layout event code is added first for the form, then for its grids, under the
 * same method id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Artech.Common.Helpers;
using Artech.Common.Messages;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Definition;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the external and user-defined methods, the controls and the
	// variables this node works with. Several variable names contain an {InternalName}
	// placeholder, and some definitions pass false as a final argument.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"K2BT_ModalWindow.OnClose")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.Default, @"K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("RefreshPage", MethodType_Enum.MethodUserDefined, MethodVisibilityType_Enum.CodeOnly, @"'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.Default, @"K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.Default, @"'ConfirmNo'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.MethodUserDefined, MethodVisibilityType_Enum.CodeOnly, @"'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.Default, @"GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ConfirmYes", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.Default, @"'ConfirmYes'")]
	[NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_WC")]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Default, "PopOver_UC")]
	[MethodDef("StartPage", MethodType_Enum.MethodUserDefined, MethodVisibilityType_Enum.CodeOnly, @"'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DynamicCode, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DynamicCode, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DynamicCode, "WizardData")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DynamicCode, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DynamicCode, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.DynamicCode, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.DynamicCode, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DynamicCode, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DynamicCode, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DynamicCode, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DynamicCode, "WizardItemInCollection")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.DynamicCode, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DynamicCode, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DynamicCode, "ControlsListItem")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DynamicCode, "ConfirmationRequired")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.DynamicCode, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.DynamicCode, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DynamicCode, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.DynamicCode, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.DynamicCode, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DynamicCode, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.DynamicCode, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DynamicCode, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.DynamicCode, "GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.DynamicCode, "ModalWindowOrigin")]
	[MethodDef("Refresh", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.MethodUserDefined, MethodVisibilityType_Enum.CodeOnly, @"'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.MethodExternal, MethodVisibilityType_Enum.VariableAndCode, @"Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.DynamicCode, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.DynamicCode, "ModalEventProgramName")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.DynamicCode, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.DynamicCode, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DynamicCode, "GridColumns")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DynamicCode, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.DynamicCode, "FoundColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DynamicCode, "AttributeName")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DynamicCode, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DynamicCode, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DynamicCode, "PopOverControlsItem")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
								IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
								ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, PopOver.IPopOverGenerator, IForm
	{

		// NoInlining keeps the JIT from inlining this method, so it shows up as its own frame in
		// stack traces. Output is written only when the generator is WorkWithForWeb; with any
		// other generator the loop still visits every grid but appends nothing. For a qualifying
		// grid, the method writes a blank line and the back color style, and adds settings lines
		// only when ShowGridSettings is true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// The designer settings are read once, before the loop, and the same values are used
			// for every grid.
			WebPanelDesignerSettings gridSettingsProperties = this.GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode item in SelectGrids())
			{
				// The generator check sits inside the loop, but its result is the same for every
				// grid in a single call.
				if (WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb)
				{
					sb.AppendLine();
					// The grid identifier is resolved per grid from the "Grid" category, so each
					// grid gets its own assignment line. If the identifier were G, the line would
					// read G.BackColorStyle = 3.
					sb.AppendLine($"{item.GetSubtypeCategoryIdentifier("Grid")}.BackColorStyle = 3");
					if (item.ShowGridSettings)
					{
						// Hiding the settings content table only happens for grids that show grid
						// settings. Grids without settings get just the blank line and the style
						// line.
						sb.AppendLine($"{item.GetSubtypeCategoryIdentifier("GridSettingsContentOuterTable")}.Visible = False");
						// The caption is set only when both conditions hold. A null or empty temp
						// link skips the caption even if the grid has ShowSettingsTempLabel set,
						// and a grid without that flag skips it even if a link is configured.
						if (!string.IsNullOrEmpty(gridSettingsProperties.GridSettingsTempLink) && item.ShowSettingsTempLabel)
						{
							// The emitted expression joins the quoted label with a second literal
							// that holds a space and then the link. For example, label Temp and
							// link L produce the text "Temp" + !" L" after the caption assignment.
							sb.AppendLine($"{item.GetSubtypeCategoryIdentifier("GridSettingsLabel")}.Caption = \"{gridSettingsProperties.GridSettingsTempLabel}\" + !\" {gridSettingsProperties.GridSettingsTempLink}\"");
						}
					}
				}
			}
		}

		// All of the popover logic lives in the static helper on PopOver.IPopOverGenerator. The
		// helper receives this node, the shared builder and false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOver.IPopOverGenerator.AppendPopOverControlsCode(sb, this, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The "//Attributes" path selects AttributesNode elements under this node. Each one
			// appends its own section visibility code, in the order the selection returns them. If
			// none are found, nothing is written.
			foreach (AttributesNode attrNode in this.SelectElements<AttributesNode>("//Attributes"))
			{
				attrNode.AppendAttributesSectionVisibility(sb);
			}
		}

		// Looks up the layout's Events part source, parses it into fragments, and appends the
		// unconditional code of the first fragment whose description matches methodId. After that,
		// it always lets the grids add their own layout code for the same id.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// When the layout object is not valid, the form-level lookup is skipped entirely, and
			// only grid-related code can be appended.
			if (this.GetLayoutObject().IsValid)
			{
				// The source text is read from the layout object's Events part. The variable keeps
				// its spelling as it stands.
				string layautCode = this.GetLayoutObject().Object.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;
				// A source that is empty or only whitespace is not parsed, so no form-level code
				// is added.
				if (!string.IsNullOrEmpty(layautCode.Trim()))
				{
					// Matching ignores case, so methodId 'U_StartPage' matches a fragment
					// described as 'u_startpage'. Fragments with a null Description never match,
					// because the null-conditional result is compared to true. If the first match
					// is not a MethodCode, the cast yields null and later matches are not
					// considered.
					MethodCode code = CodeFragment.GetParsedEventLines(layautCode).FirstOrDefault(f => f.Description?.Equals(methodId, StringComparison.OrdinalIgnoreCase) == true) as MethodCode;

					if (code != null)
						AppendUnconditionalEventCodeFromLayout(sb, code);
				}
			}
			// This call sits outside the validity check. It runs whether or not the layout was
			// valid or a matching fragment was found.
			this.AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Each grid from SelectGrids appends its own layout code for the given method id, in
		// selection order. With no grids, nothing is written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				grid.AppendGridRelatedEventCodeFromLayout(sb, methodId);
			}
		}
	}
}
