/*
 * Declares, through attributes on the partial WebFormNode class, the web form designer node's
 * metadata and the controls, variables and events linked to it, and supplies two of its interface
 * members. The first walks the web forms reachable from the node and turns every variable of each
 * underlying web panel into a FormVariable. It tags a variable with an SDTDYNAMIC holder string
 * when GetUDMNodeForVariableIfDynamic returns a node that has children. The second exposes a fixed
 * list of eight commands for adding grids, attributes, SDTs and multiple selection. Both members
 * are iterators, so nothing runs until a caller enumerates the result, and each enumeration
 * repeats the work.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.ControlProperties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Util;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.UIProperties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.HL;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Migration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIServices;
using LanviRa.ResourceUtilities;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition takes the node's icon from the Icons resource type, hides the internal name
	// and uses "Title" as the caption property. Each ControlDef, VariableDef and MethodDef that
	// follows pairs a key with a visibility and a name. Three variable names, for
	// SELDAZOFilterValuesSDT, SELDAZOFilterValuesSDTItem and MultipleFilterItem, contain an
	// {InternalName} token, unlike the fixed names of the others.
	[NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),InternalNameVisible = false,CaptionProperties ="Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.URL, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.URL, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.URL, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.URL, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.URL, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.URL, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.URL, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.URL, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.URL, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.URL, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.URL, "ControlsListItem", true)]

	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]

	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_WizardConfirm'", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.URL, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.URL, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.URL, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.URL, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.URL, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.URL, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.URL, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.URL, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.URL, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.URL, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.URL, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.URL, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.URL, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.URL, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.URL, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.URL, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.URL, "FoundColumn", true)]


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
									   IDynamicVariablesGenerator
	{
		// Lazily yields one FormVariable for each variable of every web panel behind the node's
		// forms. subNode is not read here, so the result depends only on this node's state at
		// enumeration time.
		public IEnumerable<FormVariable> GetGeneratedDynamicVariables(BaseDesignerNode subNode)
		{
			// The form designer part is both the root passed to the dynamic lookup and the first
			// segment of any holder string.
			BaseDesignerNode varsPart = this.FormDesignerPart;
			// Without a designer part the loops are skipped, so the method yields an empty
			// sequence instead of throwing.
			if (varsPart != null)
			{
				// Every form returned for this node is visited, and each contributes all of its
				// variables.
				foreach (WebForm wf in UDMNodeUtils.GetForms(this))
				{
					// Variables are read through a direct cast of the form's KBObject to WebPanel.
					foreach (Variable variable in ((WebPanel)wf.KBObject).Variables)
					{
						// A null result means the variable has no dynamic designer node, and its
						// holder stays null.
						BaseDesignerNode sdtDataPart = GetUDMNodeForVariableIfDynamic(varsPart, variable);
						// A holder is built only when the matched node has at least one child. For
						// example, varsPart "Form1" and sdtDataPart "Customer" give
						// "SDTDYNAMIC(Form1.Customer)", while a matched node with zero children
						// gives null, the same as no match.
						string holder = (sdtDataPart != null && sdtDataPart.Children.Count > 0) ? $"SDTDYNAMIC({varsPart.InternalName}.{sdtDataPart.InternalName})" : null;
						// Every variable is yielded whether or not it is dynamic, with null as the
						// second argument. The web panel comes from an as-cast of the same
						// KBObject that was cast directly above.
						yield return new FormVariable(wf.KBObject as WebPanel, null, variable, holder);
					}
				}
			}

		}

		// Creates new command instances on each enumeration, always eight and always in this
		// order: three grid commands, three attribute commands, then the SDT and
		// multiple-selection commands.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The three grid commands differ only in their source, which is a transaction, a data
			// provider or an SDT.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			// The attribute commands follow the same three sources, in the same order as the grid
			// commands.
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
	}
}
