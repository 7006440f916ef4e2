/*
 * Builds the initialization part of a web form's generated source by appending lines to a
 * StringBuilder that the caller passes in. The attributes on the class declare the variables,
 * methods and controls that the form node uses. CodeGridsInitialization goes through each grid and
 * picks its lines from the grid type and the designer settings BackActions and ExtractionMessages.
 * It then adds multiple-selection setup and, when BackActions is on, a call to the standard
 * actions subroutine. The attribute and variable methods each start with a blank line and let
 * every matching node write its own lines, so the output order follows the call order and the
 * order in which nodes are returned.
 */
using System;
using System.Windows.Forms;

using System.Text;

using Artech.Core.Helpers.Grids;
using Jalnora.SELDAZO.Core.Grids;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Binding;
using Jalnora.SELDAZO.Common.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelGeneral;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using LanviRa.Base64Utils;

using Artech.Common;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Services.Code;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a key with visibility, type and a target name; some targets contain
	// the {InternalName} placeholder, such as MultipleFilterItem_{InternalName}, while others are
	// fixed names or quoted event names such as 'U_OpenPage'.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]

	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]

	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Protected, "Refresh", false)]

//popovers

	[ControlDef("PopOverSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]					
	[ControlDef("PopOverWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]				
	[ControlDef("PopOverUserControlName", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]						

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog", true)]

	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner", true)]
	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

	//popover text variables
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]

	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

	//confirm-when variables

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]

	//auto-filter variables

	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

	//new popovers

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]



	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]	
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]	

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]


	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, 
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
        IPopOverGenerator, IForm
	{			
		#region code generation
		// NoInlining keeps this method out of line, so it always shows up as its own frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			//Handling design-specific initialization here (message above grid, no-results found, etc).
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode g in SelectGrids())
			{
				// Each grid takes exactly one branch; WithoutBaseTable has its own case, and every
				// other value falls through to the WithBaseTable block.
				switch(g.GridType)
				{
					case BaseGridNode.GridType_Enum.WithoutBaseTable:
					{
						// A grid without a base table starts with its footer table, label cell and
						// grid all hidden.
						sb.AppendLine(g.GetVal("GridSettingsFooterTable") + ".Visible = False");
						sb.AppendLine(g.GetVal("GridSettingsLabelCell") + ".Visible = False");
						sb.AppendLine(g.GetVal("Grid") + ".Visible = False");

						// With BackActions on, the grid's reload variable is set to True and the
						// empty cell keeps its default visibility; with it off, the empty cell is
						// shown instead and no reload is set.
						if(settings.BackActions)
						{
							sb.AppendFormatLine("&{0} = True", g.GetVal("Reload"));
						}
						else
						{
							sb.AppendLine(g.GetVal("GridSettingsEmptyCell") + ".Visible = True");
						}
						break;
					}

					case BaseGridNode.GridType_Enum.WithBaseTable:
					default:
					{
						// Root grids always get paging and select-all setup. Other grids get it
						// only when BackActions is on and Order is "" or "NONE". For example, a
						// non-root grid with Order "" and BackActions on qualifies, but one with
						// Order "X" does not.
						if(g.IsRoot || (settings.BackActions && (g.Order == "" || g.Order == "NONE")))
						{
							// The page is set to 1 only when CurrentPage is empty, so a page
							// number that is already set is kept.
							g.AppendFormatLine(sb, "If &{0}.IsEmpty()", g.GetVal("CurrentPage"));
							g.AppendFormatLine(sb, "\t&{0} = 1", g.GetVal("CurrentPage")); //By default, active page 1 for recently loaded grids
							g.AppendLine(sb, "EndIf");

							// {0} is the ItemSelected name and appears twice: once as the Title
							// variable and once quoted inside the checkallgrid call. {1} is
							// string.Empty, so the checkbox is emitted with class="".
							g.AppendFormatLine(sb, "&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", g.GetVal("ItemSelected"), string.Empty);
							// The title holds HTML markup, and TitleFormat 1 is set right after
							// the title text for that reason.
							g.AppendFormatLine(sb, "&{0}.TitleFormat = 1", g.GetVal("ItemSelected"));
						}

						if(settings.ExtractionMessages)
						{
							// The caption is made of GridLabelPre in one literal and
							// GridLabelPost, with a leading space, in a second literal marked with
							// !.
							g.AppendFormatLine(sb, "{0}.Caption = \"{1}\" + !\" {2}\"", g.GetVal("GridSettingsLabel"), settings.GridLabelPre, settings.GridLabelPost);
						}

						#region actions initialization
						if(settings.BackActions)
						{
							// The grid may have no ActionsNode child, so the null check comes
							// before anything counts its properties.
							ActionsNode actions = g.GetChildByType<ActionsNode>();

							// Visibility update calls are appended only when at least one action
							// carries an ACTCOMM property; otherwise nothing is written for them.
							if(actions != null && actions.CountProperties(ActionNode.Properties.ACTCOMM) > 0)
							{
								g.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions.GetStandardActions());
							}

							// An empty string is passed unless ModeList is NoAdds and
							// IfDynamicGridConditions holds for the grid; only then does the
							// standard refresh call line go out.
							g.AppendLine(sb, g.ModeList != BaseGridNode.ModeList_Enum.NoAdds? "" : 
								IfDynamicGridConditions(g)? ActionsNode.GetStandardRefreshCallLine(g) : ""); //Refreshing standard actions in load/view dynamic grids
						}						
						#endregion
						break;
					}
				}
			}

			// This runs once, after all grids are handled, so the selection setup lines follow
			// every grid's lines.
			AppendMultipleSelectionInitializationCode(sb);

			// The standard actions initialization call is the last line this method emits, and
			// only when BackActions is on.
			if(settings.BackActions)
			{
				// The subroutine is called by its InternalName, wrapped by Call.
				sb.AppendLine(Call(RelatedPanelDesignerPart.StandardActionsInitializationSubroutine.InternalName));
			}
		}

		// NoInlining keeps this helper as a frame of its own.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{						
			// Each node found on the .//MultipleSelection path writes its own initialization code;
			// if no node matches, nothing is appended.
			foreach(MultipleSelectionNode mSelNode in base.SelectElements(".//MultipleSelection"))
			{
				mSelNode.AppendSelectionInitializationCode(sb);
			}
		}
				
		// NoInlining keeps this method as a frame of its own.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		protected void CodeAttributesInitialization(StringBuilder sb)
		{			
			// The blank line is always written, even when no attribute node is found, and it keeps
			// these lines apart from earlier output.
			sb.AppendLine();

			// Every node found on the .//Attribute path appends its own initialization, in the
			// order SelectElements returns the nodes.
			foreach(AttributeNode a in base.SelectElements(".//Attribute"))
			{
				a.AppendAttributeInitialization(sb);
			}
		}

		// NoInlining keeps this method as a frame of its own.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		protected void CodeVariablesInitialization(StringBuilder sb)
		{						
			// The blank line comes first even if the form has no variables at all.
			sb.AppendLine();

			// Plain Variable nodes are handled first, so all of their initialization lines come
			// before those of any SDT variable.
			foreach(VariableNode v in base.SelectElements(".//Variable"))
			{
				v.AppendVariableInitialization(sb);
			}

			// SDTVariable nodes are found in a second pass and append their initialization after
			// the plain variables.
			foreach(SDTVariableNode sdtv in base.SelectElements(".//SDTVariable"))
			{
				sdtv.AppendVariableInitialization(sb);
			}
		}
		#endregion
	}
}
