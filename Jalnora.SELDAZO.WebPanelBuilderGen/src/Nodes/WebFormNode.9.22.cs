/*
 * Declares, through class attributes, the controls, events, code sections and variables that a
 * generated web form may contain, each mapped from a logical name to the internal name used in the
 * output. It also implements the variable side of that contract for WebFormNode. GetVariables
 * walks the node's own tree (grids, action nodes, wizard context, pop-over use, conditional
 * confirmations) and lazily yields one FormVariable per needed variable. Each one pairs a new
 * Variable, bound to the caller's VariablesPart, with one of those logical names. A fixed core of
 * variables is produced for every form, and the rest appear only when some element of the form
 * calls for them, so the variable set follows the form's design.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Core.UI;
using Artech.Common.Framework.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Definitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Designers.Common.TreeView;

using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Strategies;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Designers.Common.DefinitionsTree;
using Artech.Genexus.Common.AssetsMaterializations;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeParts;
using Artech.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Definitions

	// Each ControlDef, MethodDef and VariableDef attribute pairs a logical name, used by the
	// node's code, with the internal name written into the generated object. The two can differ:
	// ContextualHelpControlsList has the internal name ControlsList, and SelectedByDefault has
	// GridColumnSelectedByDefault. A few internal names, such as
	// MultipleFilterItem_{InternalName}, hold a braced token rather than a final name. The
	// NodeDefinition attribute registers the node as WebForm with its icon and takes its caption
	// from the Title property.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute(@"TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SourceCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, @"'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SourceCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, @"'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SourceCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, @"'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, @"GlobalEvents.K2B_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SourceCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, @"'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, @"PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, internalName: "Message")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, internalName: "TrnContext")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, internalName: "Window")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"Start")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, @"Refresh")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "HttpRequest")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]

	#endregion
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
		IPopOverGenerator,		
		IForm
	{
		#region IMethodsGenerator Members

		// Runs as a C# iterator, so none of the body executes until the result is enumerated, and
		// each enumeration re-evaluates every condition against the node's current tree. Each
		// FormVariable pairs a new Variable with a logical name that matches one of the
		// VariableDef attributes on the class. The yield order is the order the caller receives
		// them, and a conditional group simply drops out when its test fails.
		IEnumerable<FormVariable> IMethodsGenerator.GetVariables(VariablesPart varsPart)
		{
			// The part is expected to belong to a WebPanel: its Model supplies the SDT definitions
			// for most typed variables, and it is dereferenced as soon as the first variable is
			// produced.
			WebPanel wpWebForm = varsPart.KBObject as WebPanel;
			Variable variable;

			#region Window
			// Every block starts from a new Variable on the same part, so a type or domain set for
			// one logical name never carries over to the next.
			variable = new Variable(varsPart);
			// The SDT is named by a string and looked up against the WebPanel's model; dotted
			// names further down, such as K2BTrnContext.Attribute, name a nested item of the type
			// before the dot.
			SetSDTType(wpWebForm.Model, "Window", variable);
			yield return new FormVariable(variable, "Window");
			#endregion

			#region Message
			variable = new Variable(varsPart);
			// Unlike the other SDT-typed variables, Message is typed through the knowledge base's
			// design model, as an item of the Messages collection type, not through the WebPanel's
			// model.
			SetSDTCollectionItemType(variable, this.GetKB().DesignModel, "GeneXus.Common.Messages", "Message");
			yield return new FormVariable(variable, "Message");
			#endregion

			#region TrnContxt
			variable = new Variable(varsPart);
			SetSDTType(wpWebForm.Model, "K2BTrnContext", variable);
			yield return new FormVariable(variable, "TrnContext");
			#endregion

			#region TrnContextAtt
			variable = new Variable(varsPart);
			SetSDTType(wpWebForm.Model, "K2BTrnContext.Attribute", variable);
			yield return new FormVariable(variable, "TrnContextAtt");
			#endregion

			#region ContextualHelpControlsList
			// Contextual-help list variables are only considered for the Abstract generator; for
			// any other WebFormGenerator value this whole group is skipped, whatever controls are
			// present.
			if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The two queries match Variable and SDTVariable elements anywhere below this node
				// whose ContextualHelpValue attribute is non-empty; after formatting, the first
				// query reads //Variable[@ContextualHelpValue!=""].
				IBaseCollection<BaseDesignerNode> helpVariables = ((BaseDesignerNode)this).SelectElements(String.Format("//{0}[@{1}!=\"\"]", "Variable", "ContextualHelpValue"));
				IBaseCollection<BaseDesignerNode> helpSDTVariables = ((BaseDesignerNode)this).SelectElements(String.Format("//{0}[@{1}!=\"\"]", "SDTVariable", "ContextualHelpValue"));
				// The list and its item variable are emitted together once at least one
				// help-bearing control exists. For example, 0 plain variables and 2 SDT variables
				// give a sum of 2, enough to produce the pair, while 0 and 0 produce neither.
				if (helpVariables.Count + helpSDTVariables.Count > 0)
				{
					variable = new Variable(varsPart);
					SetSDTType(wpWebForm.Model, "K2BControlsList", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsList");

					#region ContextualHelpControlsListItem
					variable = new Variable(varsPart);
					SetSDTType(wpWebForm.Model, "K2BControlsList.ControlsListItem", variable);
					yield return new FormVariable(variable, "ContextualHelpControlsListItem");
					#endregion
				}
			}
			#endregion

			#region HttpRequest
			// HttpRequest is unconditional, like Window, Message and the TrnContext pair above.
			variable = new Variable(varsPart);
			SetSDTType(wpWebForm.Model, "HttpRequest", variable);
			yield return new FormVariable(variable, "HttpRequest");
			#endregion

			#region GridState
			// One grid is enough: Any stops at the first grid for which NeedsGridStateVariables
			// returns true, and the three grid-state variables are then declared once for the
			// whole form, not once per grid.
			if (this.SelectGrids().Any(NeedsGridStateVariables))
			{
				#region GridStateKey
				variable = new Variable(varsPart);
				// The key is plain long text rather than an SDT, so it needs only a base type and
				// no model lookup.
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "GridStateKey");
				#endregion

				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BGridState", variable);
				yield return new FormVariable(variable, "GridState");

				#region GridStateFilterValue
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BGridState.FilterValue", variable);
				yield return new FormVariable(variable, "GridStateFilterValue");
				#endregion
			}
			#endregion

			#region MultiRowCurrentIndex
			// A single INT index serves all grids; it appears when any grid passes
			// NeedsMultiRowIndexVariable.
			if (this.SelectGrids().Any(NeedsMultiRowIndexVariable))
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "MultiRowCurrentIndex");
			}
			#endregion

			#region K2BFilterValuesSDT
			// The filter-value collection and its item always come as a pair whenever some grid
			// needs filter values.
			if (this.SelectGrids().Any(NeedsFilterValuesVariables))
			{
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BFilterValuesSDT", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDT");

				#region K2BFilterValuesSDTItem
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);
				yield return new FormVariable(variable, "K2BFilterValuesSDTItem");
				#endregion

				#region MultipleFilterItem
				// Because this test is nested inside the filter-values test, MultipleFilterItem
				// needs two conditions: some grid needs filter values and some grid needs a
				// multiple filter item. The two grids need not be the same one. A form where only
				// this second test would pass gets no MultipleFilterItem.
				if (this.SelectGrids().Any(NeedsMultipleFilterItemVariable))
				{
					variable = new Variable(varsPart);
					SetSDTType(wpWebForm.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);
					yield return new FormVariable(variable, "MultipleFilterItem");
				}
				#endregion
			}
			#endregion

			#region SavedGridView
			if (this.SelectGrids().Any(NeedsSavedGridViewVariable))
			{
				variable = new Variable(varsPart);
				// The type name is passed to SetSDTType exactly as written, including the text
				// after the comma; it is not split or parsed here.
				SetSDTType(wpWebForm.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);
				yield return new FormVariable(variable, "SavedGridView");
			}
			#endregion

			#region ActivityList
			// The activity list and its item are declared for every form, unlike the Activity Log
			// variables at the end, which depend on the ActivityLogValue property and the action
			// nodes.
			variable = new Variable(varsPart);
			SetSDTType(wpWebForm.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");
			#endregion

			#region ActivityListItem
			variable = new Variable(varsPart);
			SetSDTType(wpWebForm.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");
			#endregion

			// Conditional confirmation brings three variables: the message text and sub-id as
			// VARCHAR and the required flag as BOOLEAN. They are emitted together or not at all.
			if (this.HasConditionalConfirm())
			{
				#region ConfirmMessage
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmMessage");
				#endregion
				#region ConfirmationRequired
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ConfirmationRequired");
				#endregion
				#region ConfirmationSubId
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "ConfirmationSubId");
				#endregion
			}

			#region InCollection
			// Any MultipleSelection element anywhere under the node turns on the InCollection
			// flag; the element's content is not inspected.
			if (this.SelectSingleElement("//MultipleSelection") != null)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "InCollection");
			}
			#endregion

			// When FoundGridWithRuntimeSelection reports a match, one GridColumns collection and
			// one GridColumn item are declared for the whole form, however many grids led to it.
			if (this.FoundGridWithRuntimeSelection())
			{
				#region GridColumns
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BGridColumns", variable);
				yield return new FormVariable(variable, "GridColumns");
				#endregion

				#region GridColumn
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BGridColumns.K2BGridColumnsItem", variable);
				yield return new FormVariable(variable, "GridColumn");
				#endregion
			}

			#region ServerDate
			// ServerDateVariable is typed DATE and ServerNowVariable DATETIME; both appear only
			// when IncludesSemanticDateRangeFilter is true, and never one without the other.
			if (this.IncludesSemanticDateRangeFilter())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.DATE;
				yield return new FormVariable(variable, "ServerDateVariable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.DATETIME;
				yield return new FormVariable(variable, "ServerNowVariable");
			}
			#endregion

			// When IsInsideWizard is true, WizardData and StepCompleted are always produced,
			// WizardMainSDT is produced when a main SDT is found, and then one item variable
			// follows for each qualifying grid.
			if (this.IsInsideWizard())
			{
				#region WizardData
				variable = new Variable(varsPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "WizardData");
				#endregion

				#region StepCompleted
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "StepCompleted");
				#endregion

				#region WizardMainSDT
				variable = new Variable(varsPart);
				// WizardMainSDT is skipped when GetMainWizardSDT returns null. Its type comes from
				// SetWizardSDTType rather than SetSDTType, because the SDT object itself is at
				// hand instead of a name.
				var mainWizardSDT = this.GetMainWizardSDT();
				if (mainWizardSDT != null)
				{
					variable = new Variable(varsPart);
					SetWizardSDTType(variable, mainWizardSDT);
					yield return new FormVariable(variable, "WizardMainSDT");
				}
				#endregion

				// GetWizardSDTFields fills both collections in place; only selectionFields is read
				// below, to decide for each grid whether a selection-initialization item variable
				// is needed.
				BaseCollection<string> sdtFields = new BaseCollection<string>();
				BaseCollection<string> selectionFields = new BaseCollection<string>();
				this.GetWizardSDTFields(sdtFields, selectionFields);
				bool hasSelectionItems = false;
				// Unlike the single-instance groups above, this loop can yield several variables,
				// one per grid that passes ShouldGenerateSelectionInitialization. Each is named by
				// GetWizardSDTItemInternalName(grid.Name) rather than by a fixed logical name. For
				// example, two qualifying grids produce two item variables with distinct names,
				// each typed by the SDT level found for its own grid name.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (!this.ShouldGenerateSelectionInitialization(grid, selectionFields))
					{
						continue;
					}

					// The flag records that at least one item variable was yielded, so the shared
					// membership and index variables below are emitted once after the loop instead
					// of once per grid.
					hasSelectionItems = true;
					string itemInternalName = this.GetWizardSDTItemInternalName(grid.Name);
					variable = new Variable(varsPart);
					SetWizardSDTLevelType(variable, mainWizardSDT, this.GetSDTLevelDefinition(mainWizardSDT, grid.Name));
					yield return new FormVariable(variable, itemInternalName);
				}

				// With zero qualifying grids, neither WizardItemInCollection nor WizardItemIndex
				// is declared, even though WizardData and StepCompleted already were.
				if (hasSelectionItems)
				{
					#region WizardItemInCollection
					variable = new Variable(varsPart);
					variable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(variable, "WizardItemInCollection");
					#endregion
					#region WizardItemIndex
					variable = new Variable(varsPart);
					variable.Type = eDBType.INT;
					yield return new FormVariable(variable, "WizardItemIndex");
					#endregion
				}
			}

			// Pop-over use brings three variables: the K2BPopOver collection, its item, and a URL
			// variable for the selected entry.
			if (this.UsesPopOver())
			{
				#region PopOverControlsSDT
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BPopOver", variable);
				yield return new FormVariable(variable, "PopOverControlsSDT");
				#endregion
				#region PopOverControlsSDTItem
				variable = new Variable(varsPart);
				SetSDTType(wpWebForm.Model, "K2BPopOver.K2BPopOverItem", variable);
				yield return new FormVariable(variable, "PopOverControlsSDTItem");
				#endregion

				#region PopOverSelectedUrl
				variable = new Variable(varsPart);
				// The URL variable gets no base type of its own; it is based on the GeneXus Url
				// domain, looked up in the design model by its qualified name.
				variable.DomainBasedOn = Domain.Get(this.GetKB().DesignModel, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(variable, "PopOverSelectedUrl");
				#endregion
			}

			#region Activity Log
			// Activity-log variables are needed either when the form's own ActivityLogValue is Yes
			// or when any action node passes NeedsActivityLogVariables. The set of variables
			// itself comes from ActivityLog.Variables, so this method does not fix their names or
			// their count.
			if (this.ActivityLogValue == ActivityLogValue.Yes || this.GetActionNodes().Any(NeedsActivityLogVariables))
			{
				foreach (var activityLogVariable in ActivityLog.Variables())
				{
					variable = new Variable(varsPart);
					// Each entry carries both the SDT type name and the logical name, so one loop
					// covers whatever ActivityLog.Variables returns; an empty sequence yields
					// nothing here.
					SetSDTType(wpWebForm.Model, activityLogVariable.SDTType, variable);
					yield return new FormVariable(variable, activityLogVariable.Name);
				}
			}
			#endregion
		}

		#endregion
	}
}
