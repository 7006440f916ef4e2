/*
 * Declares WebFormNode, a root designer node that derives from BaseDesignerRootNode and implements
 * a long list of generator, command, preview and form-processing interfaces. The class attributes
 * record its metadata: one NodeDefinition, then many VariableDef, MethodDef and ControlDef
 * entries. The NodeDefinition names the node WebForm and pairs the icon string
 * LanviRa.Resources.Icons, WebPanel with typeof(LanviRa.Resources.Icons). It takes its caption
 * from the Title property and sets InternalNameVisible to false. The class body is empty here, so
 * the type carries only this attribute data, its base class and its interface list.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.References;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.References.References;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resources.Comments;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.GeneratorPages;
using Jalnora.SELDAZO.Common.Messages;
using Jalnora.SELDAZO.Files;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.StyleManagement;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlEvents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.StyleSheet;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControlsSDT;
using Jalnora.Packages.SELDAZO.Tools.Resources;
using lanviRa.structure;
using LanviRa.Objects.UI.WorkWithAdvanced.ProV20.UIDefinition;
using LanviRa.Resources;
using System;
using GX = Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef has a first string, then enum values (visibility
	// only for variables, type and visibility for methods and controls), then a name string and a
	// closing flag. The name usually repeats the first string but not always:
	// ContextualHelpControlsList becomes ControlsList, SelectedByDefault becomes
	// GridColumnSelectedByDefault, StepCompleted becomes WizardStepCompleted, and ButtonConfirmYes
	// becomes I_ButtonConfirmYes. Three variable names hold an {InternalName} placeholder.
	// User-defined methods use quoted U_ names such as 'U_OpenPage'. The closing flag is false
	// only on Window, Message, TrnContext, TrnContextAtt, HttpRequest, Refresh, OpenPage,
	// StartPage, RefreshPage and Start.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("Window", VariableVisibilityType.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Private, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Internal, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Internal, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Internal, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Internal, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType.EventHandler, MethodVisibilityType.External, "Refresh", false)]
	[MethodDef("OpenPage", MethodType.UserDefined, MethodVisibilityType.Public, "'U_OpenPage'", false)]
	[ControlDef("Section_CondConf_Dialog", ControlType.PlainControl, ControlVisibilityType.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.PlainControl, ControlVisibilityType.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType.PlainControl, ControlVisibilityType.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType.PlainControl, ControlVisibilityType.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.PlainControl, ControlVisibilityType.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.PlainControl, ControlVisibilityType.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType.PlainControl, ControlVisibilityType.Visible, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType.EventHandler, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.EventHandler, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[ControlDef("TableConditionalConfirm", ControlType.PlainControl, ControlVisibilityType.Visible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.PlainControl, ControlVisibilityType.Visible, "LineSeparatorUserControl", true)]
	[MethodDef("StartPage", MethodType.UserDefined, MethodVisibilityType.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.UserDefined, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType.EventHandler, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.UserDefined, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Internal, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType.EventHandler, MethodVisibilityType.External, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType.Internal, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Internal, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Internal, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Internal, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Internal, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Internal, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
	}
}
