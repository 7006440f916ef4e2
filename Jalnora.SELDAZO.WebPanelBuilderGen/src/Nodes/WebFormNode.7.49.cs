/*
 * Declares part of the partial WebFormNode class, the root designer node for a web form. Its
 * attributes attach declarations as type metadata: named controls, methods, variables and a node
 * definition. Its one method hands out the eight commands offered on the node. Nothing in this
 * part holds state between calls, and no call order is required.
 */
using System.Collections.Generic;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Core;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Packaging;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Events;
using Artech.Common.Checks;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
using Artech.Architecture.Common.Entities;
using System.Windows.Forms;
using Artech.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// Each ControlDef, MethodDef and VariableDef attribute names an entry, then gives its kind or
	// visibility enum, a second string and a flag. The second strings are not uniform: some are
	// quoted forms like 'ConfirmNo', some are bare like Refresh, one is a dotted GlobalEvents
	// name, and the SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem
	// entries carry an {InternalName} placeholder. Reflection does not promise to return
	// attributes in source order, so nothing should depend on how they are listed here.
	// NodeDefinitionAttribute ties the node to the "WebForm" name and an icon from the
	// LanviRa.Resources.Icons type, hides the internal name and takes its caption from the Title
	// property.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Hidden, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Hidden, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator {
		// This is an iterator, so no command exists until the caller advances the sequence, and
		// each command is built at the step that yields it. Every new enumeration builds new
		// instances, so two passes never share objects and nothing is cached on the node. The
		// order is fixed: grids from transaction, data provider and SDT, then attributes from the
		// same three sources, then SDT and multiple selection. For example, a caller that takes
		// only the first two items never constructs CommandAddGridFromSDT or any later command. If
		// a constructor throws, the commands already yielded remain with the caller and the
		// sequence stops there.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {
			// The three grid sources come first and follow the transaction, data provider, SDT
			// order. The attribute commands below repeat that order, so a consumer that pairs the
			// two groups by position will line up.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			// The attribute commands start at the fourth position in the sequence, so zero-based
			// index 3 is CommandAddAttributesFromTransaction.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			// These two commands close the sequence at positions seven and eight. A new command
			// added after them keeps the indexes of all earlier items unchanged. Inserting it
			// anywhere above would shift those indexes.
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
	}
}
