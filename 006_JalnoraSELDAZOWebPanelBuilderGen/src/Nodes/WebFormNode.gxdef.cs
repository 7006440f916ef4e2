using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Workflow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Emitters;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and events this node can contribute to the
	// generated page. Names that contain {InternalName}, such as MultipleFilterItem_{InternalName}
	// and SELDAZOFilterValuesSDT_{InternalName}, take a per-node suffix, so two forms or grids on
	// one page get separate variables instead of sharing one. Names quoted in single quotes, like
	// 'U_StartPage' or 'ConfirmYes', are subroutines or user events, while dotted names like
	// K2BT_ModalWindow.OnClose or GlobalEvents.K2BT_ModalConfirmed bind to a control event or a
	// global event. The argument order of these attributes is fixed by their constructors, so
	// entries must not be reordered when edited.
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "K2BT_ModalWindowComponent", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "K2BT_ModalWindow", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Output, "ActivityListItem", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "PopOver_UC", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Output, "GridState", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "PopOver_Section", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Output, "InCollection", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Output, "ControlsList", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "LineSeparatorUserControl", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "PopOver_WC", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Output, "ActivityList", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Output, "MultiRowCurrentIndex", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Output, ControlVisibilityType_Enum.Output, "K2BT_ConfirmDialog", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Output, "ConfirmationSubId", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Output, "LineSeparatorControlsList", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, 
													IMethodsGenerator, IWebFormGenerator, 
													IRulesGenerator, IVariablesDefinitionGenerator,
													IGetCommands, INodeGetDefaultValue,
													IAbstractWebFormGenerator, 
													ISelectWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region Private Methods

		// Yields, in document order, every LayoutContent element below this node that reports it
		// implements a grid. The path ".//LayoutContent" searches all descendants, not just direct
		// children, so grids nested inside other layout parts are also found. Because this is an
		// iterator, nothing is selected until the result is enumerated, and each new enumeration
		// runs the search again against the current tree. If the tree changes while a caller is
		// enumerating, the outcome depends on SelectElements. When no layout part holds a grid,
		// the sequence is empty rather than null.
		private IEnumerable<LayoutContentNode> ExplicitGridFormLayoutContents()
		{
			foreach (LayoutContentNode lc in SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				// Only layout parts that implement a grid pass through; all other layout content
				// is skipped without being reported.
				if (lc.ImplementsGrid())
				{
					yield return lc;
				}
			}
		}

		// Returns the first entry whose SDT is the same object as sdtToFind, or null when none
		// matches, when the list is empty or when sdtToFind is null and no entry has a null SDT.
		// The comparison uses ==, so it matches by reference unless KBObject overloads the
		// operator. If the list holds two entries for the same SDT, only the earlier one is
		// returned. Callers must pass a non-null list, since FirstOrDefault throws on a null
		// source.
		private ReferencedSDT FindSDT(List<ReferencedSDT> referencesSDTs, KBObject sdtToFind)
		{
			return referencesSDTs.FirstOrDefault(referencedSDT => referencedSDT.SDT == sdtToFind);
		}

		#endregion
	}
}
