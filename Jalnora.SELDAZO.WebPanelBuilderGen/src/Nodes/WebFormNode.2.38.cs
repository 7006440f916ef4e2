/*
 * Generates text fragments of web form event code for this node: per-grid startup statements,
 * attribute and variable definitions, multiple-selection setup and paging-control refresh calls.
 * Each method appends to a StringBuilder that the caller supplies and returns nothing, so the
 * generated text follows the order in which callers invoke these methods. Grid output is built by
 * asking each grid node for its control, variable and subroutine names, so the emitted identifiers
 * come from those nodes and not from this class. The class attributes declare the controls,
 * methods and variables this node contributes.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Handlers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validations;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.OwnershipInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers.Data;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef entries pair a logical key with a generated name
	// and visibility; ActivityLogProperties and ActivityLogProperty are the only VariableDef
	// entries given just a name.
	[NodeDefinition(
		"WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.UserDefined, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.Core, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.UserDefined, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.Core, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.Core, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Core, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Core, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Core, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Core, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Core, "Message", false)]	
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Core, "WizardData", true)]	
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Core, "WizardStepCompleted", true)]	
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Core, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Core, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Core, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Core, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Core, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Core, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Core, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Core, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Core, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Core, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Core, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Core, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Core, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.UserDefined, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.AjaxOnly, MethodVisibilityType_Enum.UserDefined, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Core, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Core, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Core, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Core, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Core, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Core, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Core, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Core, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Core, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Core, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Core, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends one block of startup statements for each grid returned by SelectGrids, in that
		// order. The BackColorStyle and grid-settings statements are emitted only when the
		// generator is WorkWithTransaction. The paging, reload, action and selection statements
		// depend only on the grid itself.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings are read once, before the loop, because every grid uses the same
			// caption values; the cast throws InvalidCastException if Part is not a
			// FormDesignerPart.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				if (WebFormGenerator == WebFormGenerators_Enum.WorkWithTransaction)
				{
					// The literal 3 is passed as format argument {1}, so for a grid control named
					// N the output line is "N.BackColorStyle = 3".
					sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", baseGridNode.GetControlName("Grid"), 3);

					if (baseGridNode.HasGridSettings())
					{
						// Starts the grid-settings content table hidden; this is emitted only for
						// grids that report HasGridSettings.
						sb.AppendFormat("\r\n{0}.Visible = False", baseGridNode.GetControlName("GridSettingsContentOuterTable"));

						// When GetGridOptions returns null or empty, no Caption line is emitted
						// and the label keeps whatever caption it already has.
						if (!string.IsNullOrEmpty(webPanelDesignerSettings.GetGridOptions()))
						{
							// Produces a GeneXus expression that joins the quoted
							// GridOptionsCaption with a second literal holding a space and the
							// grid options text.
							sb.AppendFormat("\r\n{0}.Caption = \"{1}\" + !\" {2}\"", baseGridNode.GetControlName("GridSettingsLabel"), webPanelDesignerSettings.GridOptionsCaption, webPanelDesignerSettings.GetGridOptions());
						}
					}
				}

				// The If guard sets CurrentPage to 1 only when it is empty, so a page number that
				// already has a value is kept.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetVariableName("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetVariableName("CurrentPage")); 
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = baseGridNode.GetGridType();
			
				// Only WithBaseTable and WithoutBaseTable grids get a Reload = True line; any
				// other grid type emits nothing here.
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetVariableName("Reload"));
				}

				if (baseGridNode.HasStandardActions())
				{
					// The generated Do line calls the grid's standard-actions initialization
					// subroutine by the name that the grid node supplies.
					sb.Append("\r\nDo " + baseGridNode.GetSubroutineName("StandardActionsInitializationSubroutine"));
				}

				ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();

				// The branches are exclusive. A non-simple grid with additional actions calls
				// RefreshGridPanelActions. Otherwise, a grid whose actions node has one or more
				// standard actions gets region-visibility update calls. With no ActionsNode child,
				// neither branch emits anything.
				if (actionsNode != null && ActionsNode.GetTotalAdditionalActions(actionsNode) > 0 && !baseGridNode.IsSimple())
				{
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubroutineName("RefreshGridPanelActions"));
				}
				else if (actionsNode != null)
				{
					// The null check must come first because Count() would throw on a null
					// sequence; GetStandardActions is called again on each use.
					if (actionsNode.GetStandardActions() != null && actionsNode.GetStandardActions().Count() > 0)
					{
						baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actionsNode.GetStandardActions());
					}
				}

				// Only GridNode instances that allow multiple selection and are not simple get a
				// select-all checkbox in the selection column header.
				if (baseGridNode is GridNode && baseGridNode.HasMultipleSelection() && !baseGridNode.IsSimple())
				{
					// The title format is set to 1 before the HTML title is assigned, so that the
					// title is taken as markup instead of plain text.
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetVariableName("ItemSelected"));					
					// Format argument {0} appears twice, so for a variable named N the output is
					// &N.Title = followed by a checkbox whose onClick calls
					// checkallgrid(event,'N'). Argument {1} is string.Empty, so the class
					// attribute is always empty.
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetVariableName("ItemSelected"), string.Empty);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// Visits every descendant MultipleSelection element, not only direct children. The
			// typed foreach casts each element, so an element of another type would throw
			// InvalidCastException.
			foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements(".//MultipleSelection"))
			{
				multipleSelectionNode.MultipleSelectionInit(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The leading AppendLine separates the definitions from whatever the builder already
			// holds; it is written even when no Attribute elements exist.
			sb.AppendLine();
			foreach (AttributeNode attributeNode in base.SelectElements(".//Attribute"))
			{
				attributeNode.AppendAttributeDefinition(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			// Plain Variable elements are written before SDTVariable elements, so all plain
			// definitions come first in the generated text whatever their order in the tree.
			foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
			{
				variableNode.AppendVariableDefinition(sb);
			}

			foreach (SDTVariableNode sdtVariableNode in base.SelectElements(".//SDTVariable"))
			{
				sdtVariableNode.AppendVariableDefinition(sb);
			}

		}

		// Emits paging updates only for WithBaseTable grids that use paging; every other grid gets
		// no output. When ShowPage is false, LoadCount is reset to 0 and HasNextPage to False
		// before the UpdatePagingControls subroutine call. When ShowPage is true, only the Do line
		// is emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				if (baseGridNode.UsesPaging())
				{
					if (!baseGridNode.ShowPage())
					{
						sb.AppendFormat("\r\n&{0}= 0", baseGridNode.GetVariableName("LoadCount"));
						sb.AppendFormat("\r\n&{0}= False", baseGridNode.GetVariableName("HasNextPage"));
					}
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubroutineName("UpdatePagingControls"));
				}
			}
		}
	}
}
