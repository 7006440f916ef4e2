/*
 * Uses attributes on the partial WebFormNode class to declare the methods, variables and controls
 * that the web form node works with, and supplies the commands the node offers in the designer.
 * The class-level NodeDefinition registers the node as "WebForm", hides its internal name and
 * names "Title" in CaptionProperties. Each VariableDef and ControlDef pairs a key with a
 * visibility and a target name. Some keys and target names differ (StepCompleted maps to
 * "WizardStepCompleted", ContextualHelpControlsList to "ControlsList"), so code must look these up
 * by key, not by target name. Three filter variables use an {InternalName} placeholder instead of
 * a fixed name.
 */
using System;
using System.Collections.Generic;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Architecture.Common.Categories;
using System.Collections;
using Jalnora.Genexus.Common.Objects.Forms;
using Jalnora.Genexus.Common.Objects.Widgets;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Variables;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.PatternInstances.ConfigurationParts;
using Jalnora.Genexus.Common.Objects.Patterns.PartsDefinition.DataProvider;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Folders;
using LanviRa.Utils.UI;
using Jalnora.Common.Classes.Help;
using Jalnora.Genexus.Common.Parts.Controls;
using Jalnora.Genexus.Common.Objects.Widgets.Grids;
using LanviRa.Utils.Helpers.Guid;
using Jalnora.Genexus.Common.Parts.Conditions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts.Behaviors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Core.UI.Extensibility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Refactoring;
using Jalnora.SELDAZO.WebPanelBuilderGen.Sections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Forms.AdvancedInrichment;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method definitions
	// Each MethodDef gives a key, a method type, a visibility, an event or routine name, and a
	// flag. Several event names refer to controls declared in the ControlDef block below.
	// "PopOver_UC.ActivateComponent" and "PopOver_UC.ClearComponent" match the
	// PopOverUserControlName control, "K2BT_ConfirmDialog.OnOKClicked" and "OnCancelClicked" match
	// ConditionalConfirmDialog, and "K2BT_ModalWindow.OnClose" matches ModalWindow. If one of
	// those ControlDef names is renamed, the matching event strings here must change with it.
	// Quoted names such as "'U_WizardConfirm'" and "'ConfirmYes'" differ from dotted control or
	// GlobalEvents names and from bare "Refresh" and "Start".
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm",true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "GlobalEvents.K2BT_ModalCancelled",true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "GlobalEvents.K2BT_ModalConfirmed",true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "PopOver_UC.ActivateComponent",true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "PopOver_UC.ClearComponent",true)]
	[MethodDef("ConfirmYes", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'",true)]
	[MethodDef("RefreshPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked",true)]
	[MethodDef("OpenPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked",true)]
	[MethodDef("Refresh", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "Refresh",false)]
	[MethodDef("ConfirmNo", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'",true)]
	[MethodDef("Start", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "Start",false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.UNVISIBLE, "K2BT_ModalWindow.OnClose",true)]
	#endregion
	#region Variable definitions
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PUBLIC, "ModalEventProgramName", true)]
	[VariableDef("ConfirmMessage",VariableVisibilityType_Enum.PUBLIC, "ConfirmMessage", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PUBLIC, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PUBLIC, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PUBLIC, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PRIVATE, "GridState", true)]
	[VariableDef("GridStateFilterValue",VariableVisibilityType_Enum.PUBLIC, "GridStateFilterValue",true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PUBLIC, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PUBLIC, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PUBLIC, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PUBLIC, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PUBLIC, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PUBLIC, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PUBLIC, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList",VariableVisibilityType_Enum.PRIVATE, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem",VariableVisibilityType_Enum.PUBLIC, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex",VariableVisibilityType_Enum.PRIVATE, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext",VariableVisibilityType_Enum.PUBLIC, "TrnContext", false)]
	[VariableDef("TrnContextAtt",VariableVisibilityType_Enum.PUBLIC, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PUBLIC, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PRIVATE, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PUBLIC, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PUBLIC, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PRIVATE, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PRIVATE, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PUBLIC, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PUBLIC, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PRIVATE, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin",VariableVisibilityType_Enum.PUBLIC, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PUBLIC, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem",VariableVisibilityType_Enum.PUBLIC, "MultipleFilterItem_{InternalName}",true)]
	[VariableDef("SELDAZOFilterValuesSDT",VariableVisibilityType_Enum.PUBLIC, "SELDAZOFilterValuesSDT_{InternalName}",true)]
	[VariableDef("SELDAZOFilterValuesSDTItem",VariableVisibilityType_Enum.PUBLIC, "SELDAZOFilterValuesSDTItem_{InternalName}",true)]
	[VariableDef("ColumnTitle",VariableVisibilityType_Enum.PUBLIC, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT",VariableVisibilityType_Enum.PUBLIC, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem",VariableVisibilityType_Enum.PUBLIC, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl",VariableVisibilityType_Enum.PUBLIC, "PopOverSelectedUrl",true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PUBLIC, "CurrentColumn", true)]
	[VariableDef("AttributeName",VariableVisibilityType_Enum.PUBLIC, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PUBLIC, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PUBLIC, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PUBLIC, "GridColumns", true)]
	
	#endregion
	#region Controls definitions
	[ControlDef("PopOverSection",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC,"PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WIDGET ,ControlVisibilityType_Enum.PUBLIC, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent",ControlType_Enum.WIDGET,ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindowComponent", true)]
	#endregion
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region IGetCommands Members

		// Lists the commands the designer offers on this node, which add grids or attribute sets
		// to the form. Grid and attribute commands each come in three sources: transaction, data
		// provider and SDT. They are followed by one command that adds an SDT and one that adds
		// multiple selection. Because this is an iterator, nothing is built until a caller
		// enumerates the sequence.
		public IEnumerable<IBaseDesignerNodeCommand> Commands
		{
			// The getter is an iterator, so each enumeration runs the body again and creates new
			// command objects. Two enumerations never share instances, and a caller that needs to
			// keep a command must hold its own reference. The yield order is the order consumers
			// receive, with all grid commands before all attribute commands.
			get 
			{
				yield return new CommandAddGridFromTransaction();//Grilla de Trns
				// Grid built from a data provider, placed between the transaction and SDT variants
				// so the three grid sources stay grouped together.
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();//Grilla de SDT
				// The attribute commands follow the same transaction, data provider, SDT order as
				// the grid commands above, so paired entries stay aligned in any list built from
				// this sequence.
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				// Adds an SDT on its own, as opposed to the grid or attribute commands that take
				// an SDT as their source.
				yield return new CommandAddSDT();
				// Last item yielded; enumeration ends after it, so the sequence always has eight
				// commands in this fixed order.
				yield return new CommandAddMultipleSelection();
			}
		}

		#endregion
	}
}
