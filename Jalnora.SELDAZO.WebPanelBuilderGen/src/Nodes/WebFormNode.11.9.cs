/*
 * Builds the list of variables that a generated web panel needs, picking each one from the
 * features found in the designer tree: grid state, filters, multi-row selection, saved views,
 * runtime column selection, conditional confirmation, wizard steps, pop-overs, activity logging
 * and design-system option codes. The attributes on the class declare, by key, the methods,
 * variables and controls this form node works with. GetVariables is a lazy iterator that ties each
 * key to a concrete type. Every fixed name it passes to FormVariable is also the first argument of
 * one of the VariableDef attributes. For each feature it creates a Variable on the owning
 * WebPanel, types it through K2BVariableHelper or directly through eDBType, and yields it paired
 * with that key.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Context;
using Artech.Common.Framework.Data.Tables;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DesignSystems;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UI.Forms.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignSystems;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefDecorators;
using Artech.LanviRa.ObjectDesigner.UDMNodeDefEx;
using Artech.UI.Framework.Global;
using Artech.Udm.Framework.Languages;
using Jalnora.SELDAZO.ObjectDesigner.IntelliSense;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CodeGenerator.GenerationHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Preview;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Common.Collections;
using Artech.Common.Collections.Diff;
using Artech.Common.Framework;
using Artech.Common.Util.HTML;
using Jalnora.SELDAZO.Common.CodeParseHelper.ParseSystems.JavaScript;
using Jalnora.SELDAZO.Common.CodeParseHelper.Semantics;
using Jalnora.SELDAZO.Common.CodeParseHelper.Semantics.Helpers;
using Jalnora.SELDAZO.Common.DesignSystems.UI;
using Jalnora.SELDAZO.Common.DesignSystems.Variables;
using Jalnora.SELDAZO.Common.IntelliSense;
using Jalnora.SELDAZO.Common.IntelliSense.JavaScript;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Arrangement;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Grid.SelectedColumnLogic;
using Jalnora.SELDAZO.ObjectDesigner.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Jade;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Structure.Protocol.Variables;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.Collections;
using System.ComponentModel;
using Variable = Artech.Genexus.Common.Variable;
using WebPanel = Artech.Genexus.Common.Objects.WebPanel;
using Domain = Artech.Genexus.Common.Objects.Domain;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute block is the node's declaration table. NodeDefinition registers the node under
	// the name WebForm and takes its caption from the Title property. Each MethodDef pairs a
	// logical method key with the event text it stands for: quoted user events such as
	// 'U_StartPage', dotted control events such as K2BT_ConfirmDialog.OnOKClicked, or plain Start
	// and Refresh. In most VariableDef and ControlDef entries the key and the emitted name are
	// equal, but a few differ (StepCompleted becomes WizardStepCompleted,
	// ContextualHelpControlsList becomes ControlsList). Some emitted names carry an {InternalName}
	// placeholder. A few VariableDef entries give only a key.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute(@"WebForm"
				, false
				, "LanviRa.Resources.Icons, WebPanel"
				, typeof(LanviRa.Resources.Icons)
				, InternalNameVisible=false
				, CaptionProperties=@"Title")]
	[
	CodeParseHelper.MethodDef("RefreshPage"
				, CodeParseHelper.MethodType_Enum.User
				, CodeParseHelper.MethodVisibilityType_Enum.Visible
				, @"'U_RefreshPage'"
				, false)]
	[CodeParseHelper.MethodDef("ModalCancelledGlobalEvent"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"GlobalEvents.K2BT_ModalCancelled"
				, true)]
	[CodeParseHelper.MethodDef("StartPage"
				, CodeParseHelper.MethodType_Enum.User
				, CodeParseHelper.MethodVisibilityType_Enum.Visible
				, @"'U_StartPage'"
				, false)]
	[CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"GlobalEvents.K2BT_ModalConfirmed"
				, true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm"
				, CodeParseHelper.MethodType_Enum.User
				, CodeParseHelper.MethodVisibilityType_Enum.Visible
				, @"'U_WizardConfirm'"
				, true)]
	[CodeParseHelper.MethodDef("OpenPage"
				, CodeParseHelper.MethodType_Enum.User
				, CodeParseHelper.MethodVisibilityType_Enum.Visible
				, @"'U_OpenPage'"
				, false)]
	[CodeParseHelper.MethodDef("ModalWindowCloseEvent"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"K2BT_ModalWindow.OnClose"
				, true)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Default
				, @"GlobalEvents.K2B_WizardConfirm"
				, true)]
	[CodeParseHelper.MethodDef("Refresh"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"Refresh"
				, false)]
	[CodeParseHelper.MethodDef("ConfirmDialogCancel"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Default
				, @"K2BT_ConfirmDialog.OnCancelClicked"
				, true)]
	[CodeParseHelper.MethodDef("ConfirmDialogOK"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Default
				, @"K2BT_ConfirmDialog.OnOKClicked"
				, true)]
	[CodeParseHelper.MethodDef("ConfirmNo"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Default
				, @"'ConfirmNo'"
				, true)]
	[CodeParseHelper.MethodDef("ConfirmYes"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Default
				, @"'ConfirmYes'"
				, true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"PopOver_UC.ActivateComponent"
				, true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"PopOver_UC.ClearComponent"
				, true)]
	[CodeParseHelper.MethodDef("Start"
				, CodeParseHelper.MethodType_Enum.Internal
				, CodeParseHelper.MethodVisibilityType_Enum.Invisible
				, @"Start"
				, false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Initialized
	, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "K2BFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default
	, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName"
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default
	, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Default
	, "PopOver_UC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm {
		// Runs lazily: no line executes until a caller enumerates the result, and each new
		// enumeration runs the whole body again. It creates new Variable objects and runs the tree
		// queries again, so edits made to the form between two enumerations show up in the second
		// one. The order of yields is fixed. Window, Message, TrnContext, TrnContextAtt,
		// HttpRequest, ActivityList and ActivityListItem are always yielded. Every other variable
		// depends on one of the feature checks below, so a plain form with no grids, wizard or
		// pop-over gets exactly those seven plus any design-system option variables.
		public IEnumerable<FormVariable> GetVariables()
		{
			 // Requires the part to belong to a WebPanel. The as cast gives null for any other
			 // object, and the first read of webPanel.Model would then throw, on the first
			 // MoveNext rather than at the call.
			 WebPanel webPanel = Part.KBObject as WebPanel;

			 // The same local is reassigned to a fresh Variable before every yield, so type or
			 // description settings made for one entry never land on an object that was already
			 // handed to the caller.
			 Variable variable = new Variable(webPanel);
			 // SetVariableType resolves a type by its name in the model and applies it to the
			 // variable. Most entries below use this call with a different name.
			 K2BVariableHelper.SetVariableType(webPanel.Model, "Window", variable);
			 yield return new FormVariable(variable, "Window");

			 variable = new Variable(webPanel);
			 // Message is typed with SetModuleType, which takes the module path and the type name
			 // as separate arguments, instead of a single type name string.
			 K2BVariableHelper.SetModuleType(variable, Part.Model, "GeneXus.Common.Messages", "Message");
			 yield return new FormVariable(variable, "Message");

			 variable = new Variable(webPanel);
			 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BTrnContext", variable);
			 yield return new FormVariable(variable, "TrnContext");

			 variable = new Variable(webPanel);
			 // A dotted name such as K2BTrnContext.Attribute points at a nested item level of the
			 // named type. Throughout the method a collection variable and its item variable are
			 // yielded as such a pair.
			 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BTrnContext.Attribute", variable);
			 yield return new FormVariable(variable, "TrnContextAtt");

			 // Contextual help variables are considered only when the form uses the Abstract
			 // generator. Under any other WebFormGenerator value this whole block is skipped, even
			 // if variables carry help text.
			 if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
			 {
				 // Both queries use a leading // so they search the whole node tree. They pick
				 // Variable and SDTVariable nodes whose ContextualHelpValue differs from the empty
				 // string.
				 IEnumerable<BaseDesignerNode> helpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
				 IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
				 // Any stops at the first match. One help-bearing variable of either kind is
				 // enough to add the controls-list pair once; ten such variables still add only
				 // the one pair.
				 if (helpVariables.Union(helpSDTVariables).Any())
				 {
					 variable = new Variable(webPanel);
					 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BControlsList", variable);
					 yield return new FormVariable(variable, "ContextualHelpControlsList");

					 variable = new Variable(webPanel);
					 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BControlsList.ControlsListItem", variable);
					 yield return new FormVariable(variable, "ContextualHelpControlsListItem");
				 }
			 }

			 // HttpRequest is yielded whatever the generator or grid setup.
			 variable = new Variable(webPanel);
			 K2BVariableHelper.SetVariableType(webPanel.Model, "HttpRequest", variable);
			 yield return new FormVariable(variable, "HttpRequest");

			 // SelectGrids() is called again for each feature check below, so each check walks the
			 // current grid nodes on its own. A single grid that keeps its state is enough to add
			 // all three grid-state variables.
			 if (SelectGrids().Any(grid => grid.KeepsGridState()))
			 {
				 variable = new Variable(webPanel);
				 // The key is typed directly as VARCHAR instead of through a named model type.
				 // GridState and its FilterValue item then form a collection and item pair.
				 variable.Type = eDBType.VARCHAR;
				 yield return new FormVariable(variable, "GridStateKey");

				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BGridState", variable);
				 yield return new FormVariable(variable, "GridState");

				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BGridState.FilterValue", variable);
				 yield return new FormVariable(variable, "GridStateFilterValue");
			 }

			 // Only one index variable is added, however many grids allow multi-row selection.
			 if (SelectGrids().Any(grid => grid.HasMultiRowSelection()))
			 {
				 variable = new Variable(webPanel);
				 variable.Type = eDBType.NUMERIC;
				 yield return new FormVariable(variable, "MultiRowCurrentIndex");
			 }

			 // The filter SDT pair is added when any grid has filters. Only these two entries
			 // clear Description to the empty string before typing.
			 if (SelectGrids().Any(grid => grid.HasFilters()))
			 {
				 variable = new Variable(webPanel);
				 variable.Description = string.Empty;
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT", variable);
				 yield return new FormVariable(variable, "K2BFilterValuesSDT");

				 variable = new Variable(webPanel);
				 variable.Description = string.Empty;
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				 yield return new FormVariable(variable, "K2BFilterValuesSDTItem");

				 // This check sits inside the filter block and looks at the columns of all grids,
				 // not just the grid that has filters. Example: grid A has filters and grid B has
				 // a column with a multiple-values filter attribute, so MultipleFilterItem is
				 // yielded. If no grid has filters it is never yielded, whatever the columns hold.
				 if (SelectGrids().Any(grid => grid.GetColumns().Any(column => column.HasMultipleValuesFilterAttribute())))
				 {
					 variable = new Variable(webPanel);
					 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					 yield return new FormVariable(variable, "MultipleFilterItem");
				 }
			 }

			 // One grid allowing saved views is enough. The type string has a comma-separated
			 // second part, unlike the other names, and goes to SetVariableType whole.
			 if (SelectGrids().Any(grid => grid.AllowsSavedViews()))
			 {
				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				 yield return new FormVariable(variable, "SavedGridView");
			 }

			 // The activity list pair is unconditional and is separate from the activity-log
			 // variables added near the end.
			 variable = new Variable(webPanel);
			 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BActivityList", variable);
			 yield return new FormVariable(variable, "ActivityList");

			 variable = new Variable(webPanel);
			 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);
			 yield return new FormVariable(variable, "ActivityListItem");

			 // The three conditional-confirmation variables are added together or not at all. The
			 // message and sub-id are CHARACTER and the flag is Boolean.
			 if (HasConditionalConfirm())
			 {
				 variable = new Variable(webPanel);
				 variable.Type = eDBType.CHARACTER;
				 yield return new FormVariable(variable, "ConfirmMessage");

				 variable = new Variable(webPanel);
				 variable.Type = eDBType.Boolean;
				 yield return new FormVariable(variable, "ConfirmationRequired");

				 variable = new Variable(webPanel);
				 variable.Type = eDBType.CHARACTER;
				 yield return new FormVariable(variable, "ConfirmationSubId");
			 }

			 // A single MultipleSelection node anywhere in the tree adds InCollection, whichever
			 // grid or container holds it.
			 if (SelectElement("//MultipleSelection") != null)
			 {
				 variable = new Variable(webPanel);
				 variable.Type = eDBType.Boolean;
				 yield return new FormVariable(variable, "InCollection");
			 }

			 // Runtime column selection on any grid adds the grid-columns collection and its item
			 // type. Grid configuration is checked separately below, so a form can get either set
			 // without the other.
			 if (FoundGridWithRuntimeSelection())
			 {
				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BGridColumns", variable);
				 yield return new FormVariable(variable, "GridColumns");

				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				 yield return new FormVariable(variable, "GridColumn");
			 }

			 if (FoundGridWithGridConfiguration())
			 {
				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BGridConfiguration", variable);
				 yield return new FormVariable(variable, "GridConfiguration");
			 }

			 // A semantic date-range filter adds a DATE variable for the server date and a
			 // DATETIME variable for the server timestamp.
			 if (IncludesSemanticDateRangeFilter())
			 {
				 variable = new Variable(webPanel);
				 variable.Type = eDBType.DATE;
				 yield return new FormVariable(variable, "ServerDateVariable");

				 variable = new Variable(webPanel);
				 variable.Type = eDBType.DATETIME;
				 yield return new FormVariable(variable, "ServerNowVariable");
			 }

			 // Wizard steps always get WizardData (CHARACTER) and StepCompleted (Boolean).
			 // Everything else in this block depends on the wizard SDT and on the grids.
			 if (IsInsideWizard())
			 {
				 variable = new Variable(webPanel);
				 variable.Type = eDBType.CHARACTER;
				 yield return new FormVariable(variable, "WizardData");

				 variable = new Variable(webPanel);
				 variable.Type = eDBType.Boolean;
				 yield return new FormVariable(variable, "StepCompleted");

				 // GetMainWizardSDT can return null. WizardMainSDT is then skipped, but the
				 // selection loop below still runs and passes the same reference on to
				 // SetSDTLevelType.
				 var mainWizardSDT = GetMainWizardSDT();
				 if (mainWizardSDT != null)
				 {
					 variable = new Variable(webPanel);
					 K2BVariableHelper.SetSDTType(variable, mainWizardSDT);
					 yield return new FormVariable(variable, "WizardMainSDT");
				 }

				 BaseCollection<string> wizardFields = new BaseCollection<string>();
				 BaseCollection<string> selectionFields = new BaseCollection<string>();
				 // GetWizardSDTFields fills both collections. Only selectionFields is read here,
				 // as the input to ShouldGenerateSelectionInitialization.
				 GetWizardSDTFields(wizardFields, selectionFields);

				 bool hasSelectionInitialization = false;
				 // Each grid that passes the check adds its own item variable. Its name comes from
				 // GetWizardSDTItemInternalName applied to the grid's InternalName, and its type
				 // is the level of the main wizard SDT that GetSDTLevelDefinition finds for that
				 // grid. Two names are equal only if that helper returns equal names.
				 foreach (BaseGridNode grid in SelectGrids())
				 {
					 if (ShouldGenerateSelectionInitialization(grid, selectionFields))
					 {
						 // The flag lets the shared variables below be yielded once after the
						 // loop. Example: three grids qualify, giving three item variables
						 // followed by one WizardItemInCollection and one WizardItemIndex; if no
						 // grid qualifies, neither shared variable is added.
						 hasSelectionInitialization = true;
						 string itemName = GetWizardSDTItemInternalName(grid.InternalName);
						 variable = new Variable(webPanel);
						 K2BVariableHelper.SetSDTLevelType(variable, mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.InternalName));
						 yield return new FormVariable(variable, itemName);
					 }
				 }

				 if (hasSelectionInitialization)
				 {
					 // WizardItemInCollection is Boolean and WizardItemIndex is NUMERIC, and both
					 // are shared by every grid's item variable.
					 variable = new Variable(webPanel);
					 variable.Type = eDBType.Boolean;
					 yield return new FormVariable(variable, "WizardItemInCollection");

					 variable = new Variable(webPanel);
					 variable.Type = eDBType.NUMERIC;
					 yield return new FormVariable(variable, "WizardItemIndex");
				 }
			 }

			 // A pop-over adds the controls SDT, its item type and a URL variable, always as a
			 // group of three.
			 if (HasPopOver())
			 {
				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BPopOver", variable);
				 yield return new FormVariable(variable, "PopOverControlsSDT");

				 variable = new Variable(webPanel);
				 K2BVariableHelper.SetVariableType(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);
				 yield return new FormVariable(variable, "PopOverControlsSDTItem");

				 variable = new Variable(webPanel);
				 // The URL variable gets no type name. Instead it is based on the Url domain in
				 // the GeneXus module, looked up in the part's model through a qualified name.
				 variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));
				 yield return new FormVariable(variable, "PopOverSelectedUrl");
			 }

			 // The || short-circuits: when ActivityLogValue is All, the action nodes are never
			 // queried. Otherwise a single action that logs activity is enough to add the full
			 // set.
			 if (ActivityLogValue == ActivityLogValue.All || GetActionNodes().Any(action => action.LogsActivity()))
			 {
				 // Names and type names come from the ActivityLog definitions themselves, not from
				 // this class. Each definition adds one variable, typed by its TypeName and
				 // emitted under its Name.
				 foreach (VariableDefinition activityVariable in ActivityLog.Variables())
				 {
					 variable = new Variable(webPanel);
					 K2BVariableHelper.SetVariableType(webPanel.Model, activityVariable.TypeName, variable);
					 yield return new FormVariable(variable, activityVariable.Name);
				 }
			 }

			 // Whether option-code variables are needed depends on the model together with the
			 // MasterPage and ApplicationPanel properties read from the KB object.
			 if (Jalnora.SELDAZO.Common.DesignSystemManagement.UsesOptionsCode(Part.Model, K2BProperties.MasterPage.GetValue(Part.KBObject), K2BProperties.ApplicationPanel.GetValue(Part.KBObject)))
			 {
				 // Each option variable is built with ApplyDefinition, which takes the whole
				 // VariableDefinition rather than just a type name, and is yielded under that
				 // definition's own Name.
				 foreach (VariableDefinition optionVariable in Jalnora.SELDAZO.Common.DesignSystemManagement.DefineOptionsCodeVariables())
				 {
					 variable = new Variable(webPanel);
					 K2BVariableHelper.ApplyDefinition(optionVariable, variable);
					 yield return new FormVariable(variable, optionVariable.Name);
				 }
			 }
		}
	}
}
