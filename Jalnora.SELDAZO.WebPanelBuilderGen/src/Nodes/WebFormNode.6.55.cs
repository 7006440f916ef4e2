/*
 * Declares WebFormNode, the designer's root node for a web form. It derives from
 * BaseDesignerRootNode and implements generator interfaces for variables, dynamic variables,
 * methods, rules, web forms, commands, default values, property visibility, preview and HTML form
 * processing. Everything this declaration defines sits in attributes stacked on the class:
 * VariableDefAttribute entries for variables, MethodDefAttribute entries for events and
 * subroutines, ControlDefAttribute entries for tables and controls, and one NodeDefinition that
 * gives the node the name "WebForm", its icon and "Title" as its caption property. The class body
 * shown here is empty, so what the node declares here comes from these attributes and the
 * interface list.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Windows.Forms;
	using Artech.Architecture.UI;
	using Connector;
	using Jalnora.SELDAZO.UI.Controls;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Forms;
	using Artech.Architecture.UI.Framework.Services;
	using Jalnora.SELDAZO.Common.Expression;
	using Artech.Common.Collections;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Types;
	using Artech.Genexus.Common.Expressions;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.LanviRa.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.TypeManagers;
	using LanviRa.Resources;
	using Artech.Genexus.Common.FullTextSearch.WebPanel;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
#pragma warning disable S3220 // Method calls should not resolve ambiguously to overloads with "params"

	// Each VariableDefAttribute gives a key, visibility flags, a generated name and a boolean. The
	// flags are combined with |, as in Save|SDT, while RTVariable is used alone. The generated
	// name can differ from the key: ContextualHelpControlsList yields "ControlsList" and
	// SelectedByDefault yields "GridColumnSelectedByDefault", so a search for one string will not
	// find the other. Names such as "SELDAZOFilterValuesSDT_{InternalName}" carry a braced
	// placeholder instead of a fixed name. In the MethodDefAttribute entries further down,
	// subroutine names such as 'U_OpenPage' are written in single quotes, while events such as
	// Refresh and Start are not.
	[VariableDefAttribute ("Window", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "Window", false)]
	[VariableDefAttribute ("Message", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "Message", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.RTVariable, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.RTVariable, "InCollection", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "TrnContext", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.RTVariable, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "GridStateFilterValue", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "GridStateKey", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "HttpRequest", false)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.RTVariable, "ActivityListItem", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.RTVariable, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.RTVariable, "ActivityList", true)]
	[VariableDefAttribute ("LineSeparatorControlsList", VariableVisibilityType_Enum.RTVariable, "LineSeparatorControlsList", true)]
	[VariableDefAttribute ("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute ("ContextualHelpControlsList", VariableVisibilityType_Enum.RTVariable, "ControlsList", true)]
	[VariableDefAttribute ("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ControlsListItem", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ServerDateVariable", true)]

	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "GridColumn", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Others, "Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	
	//Below variables are required to handle multiple selection filter in replacement of the default one due to rename attribute
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "MultipleFilterItem_{InternalName}", true)]

	//This one we are creating an event for auto - selection of grids
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Others, "Start", false)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "AttributeName", true)]

	//Below variables are required to handle the Wizard elements
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT , "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT , "WizardMainSDT", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "ServerNowVariable", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "WizardData", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "WizardItemInCollection", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "CurrentColumn", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "WizardItemIndex", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Save|VariableVisibilityType_Enum.SDT, "FoundColumn", true)]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "Confirm_Hidden_ActionsTable", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Save, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Save, "'ConfirmYes'", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "ContextHelpUserControl", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "TableConditionalConfirm", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Save, "LineSeparatorUserControl", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Save, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
	}
}
