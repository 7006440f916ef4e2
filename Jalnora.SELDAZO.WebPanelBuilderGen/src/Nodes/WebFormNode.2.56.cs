/*
 * Builds pieces of generated web-panel source text into a caller-supplied StringBuilder: an
 * authorization guard, per-grid startup lines, attribute and variable control code, paging updates
 * and multiple-selection setup. Every method shown returns nothing and only appends, so the order
 * of the emitted code follows the order in which the caller invokes them. Most methods walk
 * descendant nodes, found through SelectGrids or SelectElements, and either write lines directly
 * or hand the builder to each child's own code-appending method. The class-level attributes
 * declare the controls, events, subroutines and variables this node contributes to the generated
 * object.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ControlProperties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Command;
using Jalnora.SELDAZO.ObjectDesigner.Commands.WebPanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Core.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Commands;
using Artech.Common.Controls;
using Artech.Common.Framework;
using Artech.Genexus.Common;
using Artech.Common.Util;
using System.Drawing.Design;
using MetaData = Jalnora.SELDAZO.ObjectDesigner.Generator.Metadata;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resources;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.FormMetaData;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.UI.Framework.CommandManager;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Commands.Designer;
using Artech.Genexus.Common.Links;
using Connector;
using LanviRa.Resources.Commands.LineSeparator;
using Artech.Architecture.UI.Framework.Services;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef pairs a key with a name string and a kind. For
    // example, the key ConfirmYes is paired with the event 'ConfirmYes', and StartPage with the
    // subroutine 'U_StartPage'.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'")]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Standard, "Window")]
    [VariableDef("Message", VariableVisibilityType_Enum.Standard, "Message")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Standard, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Standard, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Standard, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Standard, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Standard, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Standard, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Standard, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Standard, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Standard, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Standard, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Standard, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Standard, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Standard, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Standard, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "Refresh")]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Standard, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "Start")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Standard, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Standard, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Standard, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Standard, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Standard, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Standard, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Standard, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Standard, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Standard, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Standard, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        #region Protected Methods
        // Emits the authorization guard only when at least one of EntityName, TransactionName or
        // ActivityName is non-empty. With all three empty, nothing is appended. The guard passes
        // the same three names, the StandardActivityType member and &PgmName both to the check and
        // to the not-authorized call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendMainObjectSecurityCode(StringBuilder sb)
        {
            if (!String.IsNullOrEmpty(EntityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(ActivityName))
            {
                // Example: with EntityName "Customer", an empty TransactionName and
                // StandardActivityType Update, this line starts If
                // (K2BIsAuthorizedActivityName.Udp(!"Customer",!"",
                // K2BStandardActivityType.Update, and so on.
                sb.NL("If (K2BIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
                sb.NL("K2BNotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", \"" + ActivityName + "\", &PgmName)");
                // Closing the If here makes the K2BNotAuthorized call run only when the check
                // returns False.
                sb.NL("EndIf");
            }
        }

		// Emits startup code for each grid returned by SelectGrids, in that order. The steps are
		// optional styling and settings lines, a default current page, a reload flag, a refresh of
		// grid actions and a select-all checkbox header.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings are read once and reused for every grid's settings label in the loop
			// below.
			WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
            
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Styling and grid-settings lines are emitted only when WebFormGenerator holds the
				// enum's default value. For any other generator, this block is skipped and the
				// remaining steps still run.
				if (WebFormGenerator == default(WebFormGenerators_Enum))
				{
					sb.Append("\r\n" + grid.GetPropertyValueByStringCheckGxNoReference("Grid") + ".BackColorStyle = 3");
					if (grid.HasGridSettings())
					{
						sb.Append("\r\n" + grid.GetPropertyValueByStringCheckGxNoReference("GridSettingsContentOuterTable") + ".Visible = False");
						// The caption is written only if ServerGridSettingsLabel is non-empty. It
						// joins ClientGridSettingsLabel as a plain literal with
						// ServerGridSettingsLabel as a "!"-prefixed literal preceded by a space.
						// For example, client "Show" and server "Columns" give .Caption = "Show" +
						// !" Columns".
						if (!String.IsNullOrEmpty(settings.ServerGridSettingsLabel))
						{
							sb.Append("\r\n" + grid.GetPropertyValueByStringCheckGxNoReference("GridSettingsLabel")  + ".Caption = \"" + settings.ClientGridSettingsLabel + "\" + !\" " + settings.ServerGridSettingsLabel + "\"");
						}
					}
				}

				// These three lines default the grid's current-page variable to 1 only while it is
				// empty, so a page value that is already set is kept.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()",
					grid.GetSafeFullYieldPropertyValue("CurrentPage"));
				sb.AppendFormat("\r\n	&{0} = 1", grid.GetSafeFullYieldPropertyValue("CurrentPage"));
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = grid.GetGridType();
				// Reload is forced True only for the default grid type or WithoutBaseTable. Other
				// grid types leave the reload variable untouched.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", grid.GetSafeFullYieldPropertyValue("Reload"));
				}

				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
				// The RefreshGridPanelActions subroutine is called only if the grid has an actions
				// child with at least one XML child and the grid is not free-style.
				if (actionsNode != null && actionsNode.XmlChildrenCount() > 0 && !grid.IsFreeStyle())
				{
					sb.AppendFormat("\r\nDo {0}", grid.GetFullYieldPropertyValue("RefreshGridPanelActions", BasePropertyValue.RunOptionEnum.WinnerRecursive));
				}

				// The select-all checkbox header applies only to GridNode instances. HasMultirrow
				// reports through three out parameters, of which only addCheckbox decides whether
				// the header is emitted.
				if (grid is GridNode)
				{
					bool isAlways;
					bool addCheckbox, addCheckbox2;
					grid.HasMultirrow(out isAlways, out addCheckbox, out addCheckbox2);
					if (addCheckbox && !grid.IsFreeStyle())
					{
						sb.AppendFormat("\r\n&{0}.TitleFormat = 1", grid.GetSafeFullYieldPropertyValue("ItemSelected"));
						// The format argument {0} is substituted twice: once as the variable whose
						// Title is set, and once as the single-quoted name passed to checkallgrid.
						// {1} receives String.Empty, so the class attribute is emitted empty.
						sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
							grid.GetSafeFullYieldPropertyValue("ItemSelected"), String.Empty);
					}
				}
			}
		}

        // Writes a blank line, then lets every Attribute element anywhere below this node append
        // its own control code. The ".//" path selects descendants at any depth, not only direct
        // children.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            foreach (AttributeNode atributeNode in SelectElements(".//Attribute"))
            {
                atributeNode.AppendControlCode(sb);
            }
        }

        // All Variable descendants are emitted before any SDTVariable descendants. As a result,
        // plain variables always precede SDT variables in the output, whatever their order in the
        // tree.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            foreach (VariableNode variableNode in SelectElements(".//Variable"))
            {
                variableNode.AppendControlCode(sb);
            }
            foreach (SDTVariableNode sdtVariableNode in SelectElements(".//SDTVariable"))
            {
                sdtVariableNode.AppendControlCode(sb);
            }
        }

        // Appends paging updates only for WithBaseTable grids that report paging; any other grid
        // adds nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging())
            {
                // When LoadCountOnLoad is false, the count and next-page flag are reset before the
                // update call. For a grid whose LoadCount name is GridLoadCount, the output is
                // &GridLoadCount= 0, followed by the HasNextPage reset and Do of the
                // UpdatePagingControls subroutine. When LoadCountOnLoad is true, only the Do line
                // is emitted.
                if (!baseGridNode.GetPropertyValueBooleanCheckGxNoReference("LoadCountOnLoad"))
                {
                    sb.NL("&" + baseGridNode.GetSafeFullYieldPropertyValue("LoadCount") + "= 0");
                    sb.NL("&" + baseGridNode.GetSafeFullYieldPropertyValue("HasNextPage") + "= False");
                }
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetFullYieldPropertyValue("UpdatePagingControls", BasePropertyValue.RunOptionEnum.WinnerRecursive));
            }
        }

        // Acts only when the grid sits directly under a MultipleSelectionNode. In that case it
        // rebuilds the parent's Items collection from its XMLItems string via FromXml; for any
        // other parent, nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.Parent is MultipleSelectionNode)
            {
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.Parent.GetSafeFullYieldPropertyValue("Items"), baseGridNode.Parent.GetSafeFullYieldPropertyValue("XMLItems"));
            }
        }
        #endregion



		// Lets every MultipleSelection descendant, at any depth, append its own initialization
		// code, in document order. With no such descendants, nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements(".//MultipleSelection"))
            {
                multipleSelectionNode.AppendMultipleSelectionInitializationCode(sb);
            }
		}
    }
}
