/*
 * Builds generated source text into a caller-supplied StringBuilder for the web form's
 * initialization and event code. The grid-settings step writes lines for each grid from
 * SelectGrids using one WebPanelDesignerSettings object, while the pop-over and attributes-section
 * steps hand the same builder to PopOverCode and to each AttributesNode. The layout step searches
 * the layout object's events source for a method whose logical name matches methodId and appends
 * it. Grid-related layout code is then appended after it, so the order in which these helpers are
 * called decides the order of the generated lines.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Properties = Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Environment;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Reorganization;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using SELDAZO.Packages.Editors.UI.UI.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.Common.DataTypes;
using Jalnora.SELDAZO.Common.BuilderOptions;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragments;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.SubNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DataTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerators;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Editor.DataAccess;
using Jalnora.Architecture.Common.Exceptions;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.SQLSentenceGenerator;
using LanviRa.ReflectionHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, ControlDef and MethodDef attributes pair each logical name with a target
	// name and visibility. Some target names, such as SELDAZOFilterValuesSDT_{InternalName},
	// contain an {InternalName} placeholder in braces rather than a fixed name.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]

	[ControlDef("ModalWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.LocalFormUserEvents, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.LocalFormUserEvents, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.LocalFormUserEvents, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.LocalFormUserEvents, "'U_OpenPage'", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Emits, per grid, a BackColorStyle line and, for grids with settings, lines that hide the
		// settings table and set a settings label caption. NoInlining keeps this method out of JIT
		// inlining, as on the other Append helpers here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// An AbstractWebPanel generator gets no grid lines at all, not even the BackColorStyle
			// line that other forms get for every grid.
			if (WebFormGenerator == WebFormGenerators_Enum.AbstractWebPanel)
				return;

			// Settings are read once before the loop and shared by all grids. The cast requires
			// RootPart to be a FormDesignerPart, otherwise an InvalidCastException is thrown.
			WebPanelDesignerSettings settings = ((FormDesignerPart)RootPart).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode grid in SelectGrids())
			{
				// The blank line separates each grid's block from the code before it, so N grids
				// yield N blank-line-prefixed blocks.
				sb.AppendLine();
				// Written for every grid whether or not it has settings; if grid["Grid"] yields
				// Grid1, the emitted text is Grid1.BackColorStyle = 3.
				sb.AppendLine($"{grid["Grid"]}.BackColorStyle = 3");

				// Grids without settings stop here, so their block holds only the BackColorStyle
				// line.
				if (!grid.HasGridSettings)
					continue;

				// The outer settings table starts hidden in the generated code for each grid that
				// has settings.
				sb.AppendLine($"{grid["GridSettingsContentOuterTable"]}.Visible = False");

				// A null or empty AdditionalGridSettingsLabel skips the caption for every grid,
				// because the setting is global rather than per grid.
				if (string.IsNullOrEmpty(settings.AdditionalGridSettingsLabel))
					continue;

				// Both setting values are placed inside generated string literals, and the
				// separating space lives in the second literal. With default Settings and
				// additional (saved), the output is Lbl.Caption = "Settings" + !" (saved)" when
				// grid["GridSettingsLabel"] yields Lbl.
				if (grid.HasGridSettingsLabel)
					sb.AppendLine($"{grid["GridSettingsLabel"]}.Caption = \"{settings.GridSettingsDefaultLabel}\" + !\" {settings.AdditionalGridSettingsLabel}\"");
			}
		}

		// Appends the pop-over user control initialization by delegating entirely to PopOverCode,
		// passing this node and false as the flag argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOverCode.AppendPopOverUserControlInitializationCode(sb, this, false);
		}

		// Lets every element matched by the //Attributes query append its own table visibility
		// code, in the order SelectElements returns them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The foreach casts each match to AttributesNode, so a matched element of another type
			// throws InvalidCastException.
			foreach (AttributesNode node in SelectElements("//Attributes"))
				node.AppendAttributesTableVisibilityCode(sb);
		}

		// Appends the layout object's own handler for methodId, if one exists, then the grid
		// handlers for the same id. Grid code is appended even when there is no layout object or
		// no matching method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Without a layout object the layout search is skipped and control goes straight to
			// the grid step.
			if (HasLayoutObject())
			{
				// The events part is read as raw source text and parsed below on each call;
				// nothing here caches the parse.
				string eventsPartCode = GetLayoutObject().Parts.Get<EventsPart>().Source;

				// A null or empty source skips parsing, which leaves only grid code to be
				// appended.
				if (!string.IsNullOrEmpty(eventsPartCode))
				{
					// Takes the first parsed fragment that is a MethodCode whose LogicalName
					// equals methodId ignoring case. For example, methodId refresh matches a
					// method named Refresh. Any later method with the same name is ignored, and
					// FirstOrDefault gives null when nothing matches.
					MethodCode method = CodeFragment.GetParsedEventLines(eventsPartCode).FirstOrDefault(o =>
					{
						MethodCode methodCode = o as MethodCode;
						return (methodCode != null && methodCode.LogicalName.EqualsIgnoreCase(methodId));
					}) as MethodCode;

					// No matching method means nothing is appended for the layout object itself.
					if (method != null)
					{
						// The matched method's code is appended without any condition attached.
						AppendUnconditionalEventCodeFromLayout(sb, method);
					}
				}
			}

			// Runs on every call, after any layout method code, so grid handlers always follow the
			// form-level handler in the output.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Appends grid handlers for methodId by asking each grid to write its own layout event
		// code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Grids are visited in SelectGrids order, which fixes the order of their code blocks
			// in the builder.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Each grid decides for itself whether it has code for methodId; this loop only
				// passes the shared builder along.
				grid.AppendGridEventCodeFromLayout(sb, methodId);
			}
		}
	}
}
