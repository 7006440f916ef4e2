/*
 * Declares the designer root node for a web form. WebFormNode derives from BaseDesignerRootNode
 * and lists the generator, command, preview, HTML-form and pop-over interfaces it answers to, but
 * its class body here is empty. The attributes stacked on the class register the node and the
 * controls, events, subroutines and variables it brings. Each entry pairs a logical key with a
 * kind, a visibility and the name that appears in the produced object. Some entries refer to each
 * other by those produced names, so they must be edited together.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Windows.Forms;

	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Language.Parser.Nodes;
	using Artech.Architecture.Language.Helpers;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.K2BEditor;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Helpers.Core;
    using Artech.Common.Helpers.UI;
    using Artech.Common.Helpers.UI.ActionList;
	using Artech.Common.Properties;

	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Types;
	using Artech.Genexus.Common.Parts.SDT;

	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Expressions;
	using Artech.Udm.Framework.Impl;
	using Artech.Udm.Framework.References;
	using Artech.Udm.Framework.References.KB;
	using Artech.Udm.Framework.Extensions;
	using Artech.Udm.Language;
	using Artech.Udm.Language.References.Unstructured;
	using Artech.Udm.Language.Semantics;
	using Artech.Udm.Language.References;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Nodes;
	using Jalnora.SELDAZO.Common.Nodes.UIComponents;
	using Jalnora.SELDAZO.Common.Data;
	using Jalnora.SELDAZO.Common.CommandExecution;
	using Jalnora.SELDAZO.Common.Language.Semantics;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.ConsistencyChecking;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;

	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes.UIComponents;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.ControlAnalysis;
    using Jalnora.SELDAZO.ObjectDesigner.CustomHelpers.LogRulesEditor;

	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Artech.Common.Framework.Editors;
	using Jalnora.SELDAZO.CommonUTils;

	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.HtmlScript;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Udm.Framework.Offset;
	using Jalnora.SELDAZO.Common.EventHandling;
	using Jalnora.SELDAZO.WebPanelBuilderGen.CommandExecution;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Jalnora.SELDAZO.Common.Helpers.SDT;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
	using K2BStateFilterGen;
	using K2BWorkWithPlusAttCodeGen;
	using MultipleActions2LinkButtons;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using LanviRa.Resources;
    using Artech.Common.Framework.Commands;
    using Jalnora.SELDAZO.Common.Structures;

	// The node is registered as "WebForm", with its icon given by a resource string plus the Icons
	// type and its caption taken from the Title property. In each ControlDef, MethodDef and
	// VariableDef the first string is the logical key and the fourth is the produced name, and
	// they can differ: "Section_CondConf_DialogInner" yields "Section_CondConf_Dialog_Inner", and
	// "ContextualHelpControlsList" yields "ControlsList". Both PopOver events are qualified by
	// "PopOver_UC", the produced name of PopOverUserControlName, so renaming that control means
	// renaming both events. Three variable names carry an {InternalName} placeholder, and the last
	// two entries use the one-argument form.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generated, "PopOver_WC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Generated, "PopOver_Section", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Input, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Input, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]

	[MethodDefAttribute("Start", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]

	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Reference, "HttpRequest", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Reference, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Parameter, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Parameter, "InCollection", true)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Reference, "Message", false)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Reference, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Parameter, "ConfirmationSubId", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Reference, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Reference, "TrnContextAtt", false)]

	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Parameter, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Reference, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Reference, "ConfirmMessage", true)]

	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Parameter, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Reference, "LineSeparatorControlsListItem", true)]

	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Parameter, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Parameter, "ActivityListItem", true)]

	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Reference, "GridColumns", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Reference, "GridColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Reference, "AttributeName", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Reference, "FoundColumn", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Reference, "CurrentColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Reference, "ColumnTitle", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Reference, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Reference, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Reference, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Reference, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Reference, "ServerNowVariable", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Parameter, "GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Reference, "GridStateKey", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Reference, "GridStateFilterValue", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Reference, "GridColumnSelectedByDefault", true)]

	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Reference, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Reference, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Reference, "PopOverControlsItem", true)]

	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Reference, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Reference, "WizardData", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Reference, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Reference, "WizardItemInCollection", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Reference, "WizardStepCompleted", true)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("ActivityLogProperties")]   
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator
	{
	}
}
