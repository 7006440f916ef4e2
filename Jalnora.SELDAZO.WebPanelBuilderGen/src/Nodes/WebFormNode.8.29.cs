using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UIObjects;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.Services;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Resources;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework.Enums;
using Artech.Udm.Framework.Completions;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Navigation;
using Artech.Common.Properties;
using Artech.Common.WinForm;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Util;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.CoreServices;
using Jalnora.SELDAZO.ObjectDesigner.VSProvider;
using Jalnora.SELDAZO.ObjectDesigner.Views.SearchPanel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Core.UI.Framework.Actions;
using Artech.Common.Controls;
using ObjectDesignerResources = Jalnora.SELDAZO.ObjectDesigner.Properties.Resources;
using LanviRaUtils = LanviRa.Utils;
using K2BCommon = Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Framework.Selection;
using WebPanel = Artech.Genexus.Common.Objects.WebPanel;
using LanviRa.Utils.ExtensionMethods;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#if (VER_17x || VER_16 || VER_15 || VER_14 || VER_13)
	using Jalnora.SELDAZO.ObjectDesigner.Views.UIParts;
#else
	using Jalnora.SELDAZO.ObjectDesigner.Views.V2.UIParts;
#endif

	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Button, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_WC", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_UC", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmYes", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), default(ControlVisibilityType_Enum), "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Confirm_Hidden_ActionsTable", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Button, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Button, default(MethodVisibilityType_Enum), "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Button, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Button, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Desktop, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Desktop, "GridStateKey", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Desktop, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Desktop, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Desktop, "Message", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Hidden, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Desktop, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Desktop, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Desktop, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Desktop, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Desktop, "ServerDateVariable", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Desktop, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Desktop, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Hidden, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Desktop, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Desktop, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Desktop, "GridColumn", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Desktop, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Desktop, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Desktop, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Desktop, "ColumnTitle", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Desktop, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Button, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Button, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Desktop, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Desktop, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Desktop, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Desktop, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Desktop, "WizardItemInCollection", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Desktop, "PopOverControls", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Desktop, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Desktop, "CurrentColumn", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Desktop, "FoundColumn", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Desktop, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Desktop, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue , IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty , ILanviRaPreview , LayoutNodes.IHTMLFormProcessor , IDynamicVariablesGenerator , Common.Helpers.PopOver.IPopOverGenerator , Common.IForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public String GenerateStartEvent()
		{
			bool standaloneActionFromAtGrid = IsUnconditionalEventMethodFromGxw(Upcasting((BaseDesignerNode)Root()) as WebFormNode);
			StringBuilder sb = new StringBuilder();
			AppendEventCodeFromLayout(sb, "Start");
			if (standaloneActionFromAtGrid)
			{
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				sb.Append("Do " + GetNodeProperty("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				if (HasConditionalConfirm())
				{
					sb.Append(GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendFormat("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetVariableName("HttpRequest"));
				AppendStartObjectSecurityCode(sb);
				sb.AppendFormat("\r\n\tDo {0}", GetNodeProperty("OpenPage"));
				foreach (var grid in SelectGrids())
				{
					grid.GenerateStartCode(sb);
				}
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				sb.AppendFormat("\r\nEndIf");
				sb.AppendFormat("\r\nDo {0}", GetNodeProperty("StartPage"));
			}
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

 		[MethodImpl(MethodImplOptions.NoInlining)]
		 		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)		{			foreach (var attributesNode in SelectElements("//Attributes"))			{				CodeAttributesSectionsInitializationCode((AttributesNode)attributesNode, sb);			}		}
 		[MethodImpl(MethodImplOptions.NoInlining)]
		 		private void AppendPopOverControlsCode(StringBuilder sb)		{			AppendPopOverControlsCode(sb, this, false);		}
		 		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			var webPanel = GetLayoutObject() as WebPanel;
			if (!webPanel.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
				return;
			string eventsText = webPanel.Parts.Get<EventsPart>().Text;
			if (String.IsNullOrEmpty(eventsText.Trim()))
				return;
			MethodCode methodCode = CodeFragment.GetParsedEventLines(eventsText).FirstOrDefault( e => e.Id == methodId && ( e.Type == CodeFragment.PREFIX_EVT_UNCONDITIONAL || e.Type == CodeFragment.PREFIX_EVT_ROW_UNCONDITIONAL || e.Type == CodeFragment.PREFIX_EVT_ROW_CONDITIONAL ) ) as MethodCode;
			if (methodCode == null)
				return;
			AppendUnconditionalEventCodeFromLayout(sb, methodCode);
			AppendGridRelatedEventCodeFromLayout(sb, methodCode);
		}
	}
}
