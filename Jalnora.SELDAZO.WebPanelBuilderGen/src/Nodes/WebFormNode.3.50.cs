/*
 * Builds generated event-code text for the web form node by appending lines to a caller-supplied
 * StringBuilder. It covers grid start-up lines, the initialization of multiple-selection filters,
 * attributes, variables and SDT variables, paging resets and the reload of multiple-selection
 * items. The code is gathered from descendant nodes found with SelectGrids and SelectElements, and
 * each node supplies its own control, variable and method names. The WebFormGenerator value
 * decides which generator-specific lines are written. It also decides whether multiple-selection
 * initialization goes out with the attribute block or with the variable block, so a caller that
 * runs both gets it exactly once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Core.UI;
using Artech.Common.UI;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Variables;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Framework.IO;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Artech.Common.Framework;
using Artech.Genexus.Common.Objects.Stubs;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Languports;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Program;
using Artech.Architecture.Common.Exceptions;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.UI.Framework;
using Hash = System.Collections.Generic.Dictionary<string, string>;
using Jalnora.SELDAZO.ObjectDesigner.Generator; 
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare, by key, the controls, methods and variables this node works
	// with, together with the name each one has in generated code.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.U, ControlVisibilityType_Enum.D, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.U, ControlVisibilityType_Enum.D, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.U, ControlVisibilityType_Enum.D, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.U, MethodVisibilityType_Enum.G, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.U, ControlVisibilityType_Enum.D, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.U, ControlVisibilityType_Enum.D, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.U, ControlVisibilityType_Enum.D, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.U, ControlVisibilityType_Enum.D, "Section_CondConf_Dialog_Inner", true)]	
	[ControlDef("ButtonConfirmNo", ControlType_Enum.U, ControlVisibilityType_Enum.D, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.U, ControlVisibilityType_Enum.D, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.S, MethodVisibilityType_Enum.D, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.S, MethodVisibilityType_Enum.D, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.S, MethodVisibilityType_Enum.D, "'U_OpenPage'")]
	[MethodDef("Start", MethodType_Enum.U, MethodVisibilityType_Enum.G, "Start")]
	[MethodDef("Refresh", MethodType_Enum.U, MethodVisibilityType_Enum.G, "Refresh")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.S, MethodVisibilityType_Enum.D, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.U, MethodVisibilityType_Enum.G, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.U, MethodVisibilityType_Enum.D, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.U, MethodVisibilityType_Enum.D, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.U, MethodVisibilityType_Enum.D, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.U, ControlVisibilityType_Enum.D, "PopOver_Section", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.U, ControlVisibilityType_Enum.D, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.U, ControlVisibilityType_Enum.D, "PopOver_WC", true)]
	
	[VariableDef("Message", VariableVisibilityType_Enum.L, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.L, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.L, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.U, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.U, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.L, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.L, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.U, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.L, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.L, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.L, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.L, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.U, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.U, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.U, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.U, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.L, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.L, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.L, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.U, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.L, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.L, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.L, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.L, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.L, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.L, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.L, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.L, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.L, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.L, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.L, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.L, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.L, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.L, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.L, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.L, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.L, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.L, "PopOverControlsItem", true)]	
    [VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.L, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// For each grid, appends its start-up lines in order: first the style and settings lines
		// that are skipped for Angular7, then the page default and the reload flag, then the panel
		// actions refresh, and finally the select-all checkbox title, which is written only for
		// GridNode grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
	        // The designer settings are read once before the loop, and every grid's settings label
	        // uses the same caption and tooltip.
	        WebPanelDesignerSettings wpDesignerSettings = this.Get<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode grid in SelectGrids())
			{
				if (WebFormGenerator != WebFormGenerators_Enum.Angular7)
				{
					sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));
					if (grid.HasGridSettings())
					{
						sb.Append("\r\n" + grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
						// The label caption is written only when a tooltip is set. With caption
						// "Sel" and tooltip "Pick", the emitted line ends with: .Caption = "Sel" +
						// !" Pick".
						if (!string.IsNullOrEmpty(wpDesignerSettings.CheckboxColumnCaptionTooltip))
						{
							sb.Append("\r\n" + grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + wpDesignerSettings.CheckboxColumnCaption + "\" + !\" " + wpDesignerSettings.CheckboxColumnCaptionTooltip + "\"");
						}
					}
				}
				// This is emitted for every grid regardless of the generator: an empty current
				// page starts at 1, and a page that already has a value is kept.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", grid.GetVariableName("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", grid.GetVariableName("CurrentPage"));
				sb.Append("\r\nEndIf");
				BaseGridNode.GridType_Enum gridType = grid.GridType;
				// Only these two grid types get the reload flag set. Any other GridType value
				// leaves Reload untouched.
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", grid.GetVariableName("Reload"));
				}
				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
				// The refresh call needs an actions child that has at least one child of its own,
				// and it is left out for simple grids.
				if (actionsNode != null && actionsNode.Children.Count > 0)
				{
					if (!grid.IsSimpleGrid())
					{
						sb.Append("\r\nDo {0}".FormatInvariant(grid.GetMethodName("RefreshGridPanelActions")));
					}
				}
				// Grids that are not GridNode stop here, after the paging and actions lines.
				if (!(grid is GridNode))
					continue;
				bool hideOuterTable = false;
				bool hasMultirrow;
				bool isReloadRequired;
				// HasMultirrow fills all three out values. Only isReloadRequired is read
				// afterwards, so the initial false given to hideOuterTable has no effect.
				grid.HasMultirrow(out hasMultirrow, out isReloadRequired, out hideOuterTable);
				if (!isReloadRequired)
					continue;
				if (grid.IsSimpleGrid())
					continue;
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", grid.GetVariableName("ItemSelected"));
				// The format uses {0} twice: once as the variable in the title and once quoted
				// inside the generated onClick argument. {1} is string.Empty, so the emitted class
				// attribute is empty. For a variable named ItemSelected_G the handler becomes
				// checkallgrid(event,'ItemSelected_G').
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", grid.GetVariableName("ItemSelected"), string.Empty);
			}
		}
		// Emits initialization for every MultipleSelection descendant in the order SelectElements
		// returns them. Each node's code comes from CodeFilterMultipleItemsInitialization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode item in SelectElements(".//MultipleSelection"))
			{
				CodeFilterMultipleItemsInitialization(item, sb);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// With Angular7, multiple-selection initialization is written ahead of the attribute
			// initialization. CodeVariablesInitialization makes the opposite choice, which keeps
			// the two methods from both emitting it.
			if (WebFormGenerator == WebFormGenerators_Enum.Angular7)
			{
				AppendMultipleSelectionInitializationCode(sb);
			}
			// Every Attribute descendant gets its own initialization through
			// CodeAttributeInitialization, in document order.
			foreach (AttributeNode item in SelectElements(".//Attribute"))
			{
				CodeAttributeInitialization(item, sb);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// This is the counterpart of the Angular7 check in CodeAttributesInitialization. For
			// every other generator, multiple-selection code is placed before the variables.
			if (WebFormGenerator != WebFormGenerators_Enum.Angular7)
			{
				AppendMultipleSelectionInitializationCode(sb);
			}
			// Plain variables are all initialized before any SDT variable, so generated code for
			// SDT variables comes after every Variable line.
			foreach (VariableNode item3 in SelectElements(".//Variable"))
			{
				CodeVariableInitialization(item3, sb);
			}
			foreach (SDTVariableNode item4 in SelectElements(".//SDTVariable"))
			{
				CodeSDTVariableInitialization(item4, sb);
			}
		}
		// Emits the paging refresh for a grid. Grids that are not of the WithBaseTable type, or
		// that have no paging, get no output at all.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
            if (baseGridNode.GridType != BaseGridNode.GridType_Enum.WithBaseTable)
				return;
			if (!baseGridNode.HasPaging())
				return;
			// When paging is not bypassed, LoadCount is reset to 0 and HasNextPage to False before
			// the paging subroutine is called. When it is bypassed, only the call is written.
			if (!baseGridNode.NeedByPassPaging())
			{
				// These two lines use AppendLine, so each ends with a line break, while the Do
				// line below starts with its own "\r\n".
				sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
				sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
			}
			sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
		}
		// For a grid filtered by a multiple-selection node, emits a line that rebuilds the node's
		// Items collection from its XMLItems variable. Any other filter, or a null FilteredBy,
		// fails the type test and writes nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.FilteredBy is MultipleSelectionNode)
			{
				// Both variable names come from the filter node rather than the grid, so the line
				// refers to that node's own Items and XMLItems variables.
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.FilteredBy.GetVariableName("Items"), baseGridNode.FilteredBy.GetVariableName("XMLItems"));
			}
		}
	}
}
