/*
 * Declares the methods, controls and variables that a generated web form may carry, and answers
 * model queries about the form. GetVariables adds modal-window and activity-log variable
 * definitions only when the form needs them. To decide that, GetActionNodes walks every event's
 * action tree, including Then and Else branches. GetDynamicVariables adds one wizard SDT item
 * variable per qualifying grid, but only when the panel belongs to a wizard. The other predicates
 * search descendant nodes with XPath selectors or read properties of the KB object, and keep no
 * state between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Artech.Common.Scenario;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.LoadBalancing;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.DefaultProperties;
using Jalnora.SELDAZO.Common.Helpers.ModalWindows;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebForms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using SELDAZO.Tools.Utils;
using SELDAZO.Tools.Utils.Helpers;
using SELDAZO.Tools.Utils.Helpers.UserControlsList;
using LanviRa.Utils;
using LanviRa.ExternalCharting.InternalModelGenerators;
using LanviRa.Resources;
using LoadBalanceHelper;
using PartsHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Declarations
	// Each MethodDef, ControlDef and VariableDef attribute gives the designer framework a key, a
	// kind or visibility, and a generated name for something the form may include; the node-level
	// metadata then follows in NodeDefinition.
	[MethodDef("Refresh", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "Refresh", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.REGULAR, MethodVisibilityType_Enum.OVERRIDE, "Start", false)]
	//Controls
	[ControlDef("ContextHelpUserControl", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "PopOver_Section", true)]
	[ControlDef("ModalWindow", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PRIVATE, ControlVisibilityType_Enum.PRIVATE, "Table_LineSeparator_ContextHelp_Container", true)]
	//Variables
	[VariableDef("Guid")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.STATIC, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.TMP, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.TMP, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.TMP, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.TMP, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.STATIC, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.TMP, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.TMP, "GridStateFilterValue", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.TMP, "SavedGridView", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.STATIC, "MultiRowCurrentIndex", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.TMP, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.TMP, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.TMP, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.TMP, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.TMP, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.STATIC, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.TMP, "ControlsListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.TMP, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.TMP, "PopOverControlsItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.TMP, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.STATIC, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.STATIC, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.STATIC, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.TMP, "ConfirmationRequired", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.STATIC, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.TMP, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.TMP, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.TMP, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.TMP, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.TMP, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.TMP, "GridColumns", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.TMP, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.TMP, "GridColumn", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.TMP, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.TMP, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.TMP, "AttributeName", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.TMP, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.TMP, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.TMP, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.TMP, "HttpRequest", false)]
	[VariableDef("OutFile")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.TMP, "ModalWindowOrigin", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.TMP, "ColumnTitle", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.TMP, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.TMP, "ServerNowVariable", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ISelectWebFormGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	#endregion
	{
		#region Model Info
		// Builds the result by set union, so a definition that comes from both sources appears
		// once under default equality.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Starting from an empty sequence means a form with no add-item control and no
			// change-only logging gets an empty result, not null.
			IEnumerable<VariableDefinition> variableDefinitionsParentGenerators = Enumerable.Empty<VariableDefinition>();

			if (ContainsSELDAZOControlWithAddItem())
			{
				variableDefinitionsParentGenerators = variableDefinitionsParentGenerators.Union(ModalWindowHelper.GetVariableDefinitions(Model));
			}
			// The form's own setting is tested first, and Any stops at the first matching action;
			// because GetActionNodes is an iterator, the tree is only walked as far as that match.
			if (ActivityLogValue == ActivityLogValue.CHANGES_ONLY || GetActionNodes().Any(x => x.ActivityLogValue == ActivityLogValue.CHANGES_ONLY))
			{
				variableDefinitionsParentGenerators = variableDefinitionsParentGenerators.Union(ActivityLog.Variables());
			}
			// The union is lazy, so the queries above run again each time the caller enumerates
			// the result.
			return variableDefinitionsParentGenerators;
		}

		// Yields actions depth-first in pre-order: each action, then its Then branch, then its
		// Else branch, then its next sibling. For example, action A whose Then holds B, followed
		// by sibling C, yields A, B, C.
		private IEnumerable<ActionNode> GetActionNodes()
		{
			foreach (var eventNode in SelectEvents())
			{
				// Events without an ActionContainer element contribute nothing.
				ActionContainerNode actionContainerNode = eventNode.SelectSingleElement<ActionContainerNode>("ActionContainer");
				if (actionContainerNode != null)
				{
					ActionNode actionNode = actionContainerNode.FirstChild as ActionNode;
					// The sibling walk ends at the first sibling that is not an ActionNode,
					// because the as-cast then yields null.
					while (actionNode != null)
					{
						yield return actionNode;
						// A branch is descended only when it exists, has an action list and that
						// list reports actions; each null check guards the next member access.
						if (actionNode.Then != null && actionNode.Then.Actions != null && actionNode.Then.Actions.HasActions)
						{
							// Nested actions come from the GetActionNodes overload that takes a
							// branch, so arbitrarily deep Then chains are flattened into this one
							// sequence.
							foreach (var subActionNode in GetActionNodes(actionNode.Then))
							{
								yield return subActionNode;
							}
						}
						if (actionNode.Else != null && actionNode.Else.Actions != null && actionNode.Else.Actions.HasActions)
						{
							foreach (var subActionNode in GetActionNodes(actionNode.Else))
							{
								yield return subActionNode;
							}
						}
						// Advances along the same level after both branches of the current action
						// have been fully yielded.
						actionNode = actionNode.NextSibling as ActionNode;
					}
				}
			}
		}

		private string GetAbstractPopOverControls()
		{
			// Combines the pop-over controls selected on this node with the form definition to
			// build one complete list string.
			return GetCompletePopOverControlList(SelectPopOverControls(), WebForm);
		}

		/// <summary>
		/// Gets a list of dynamic variables used on this web form
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// A new collection is built on every call, so callers may modify it; it stays empty
			// when the panel is not part of a wizard.
			System.Collections.ObjectModel.Collection<VariableDefAttribute> variableCollection = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();

			if (IsInsideWizard())
			{
				BaseCollection<string> sdtFieldNames = new BaseCollection<string>();
				BaseCollection<string> sdtFieldPatternNames = new BaseCollection<string>();
				// Fills both collections from the wizard SDT; only the pattern names are consulted
				// below.
				GetWizardSDTFields(sdtFieldNames, sdtFieldPatternNames);

				foreach (BaseGridNode grid in SelectGrids())
				{
					// Each grid is checked separately against the wizard's SDT pattern names, so
					// grids that do not qualify add no variable.
					if (ShouldGenerateSelectionInitialization(grid, sdtFieldPatternNames))
					{
						// For a grid named Grid1, both the internal name and the pattern come out
						// as WizardSDT_Grid1.
						string sdtItemName = GetWizardSDTItemInternalName(grid.InternalName);
						string sdtItemPattern = GetWizardSDTItemPatternName(grid.InternalName);

						// Declared with TMP visibility, like the wizard variables listed among the
						// class attributes.
						VariableDefAttribute sdtItemVariable = new VariableDefAttribute(sdtItemName, VariableVisibilityType_Enum.TMP, sdtItemPattern, true);

						variableCollection.Add(sdtItemVariable);
					}
				}
			}
			return variableCollection;
		}

		/// <summary>
		/// Gets the internal name of the Grid Row, always prefixed by WizardSDT_
		/// </summary>
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			// Plain concatenation: Orders becomes WizardSDT_Orders; a null argument yields just
			// the prefix.
			return "WizardSDT_" + sdtItemName;
		}

		/// <summary>
		/// Gets the Grid Row name, always prefixed by WizardSDT_
		/// </summary>
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			// Uses the same prefix as the internal name, so a grid's dynamic variable has
			// identical name and pattern.
			return "WizardSDT_" + sdtItemName;
		}
		internal bool HasConditionalConfirm()
		{
			// The leading // makes the XPath match Action elements anywhere in the document whose
			// Confirm attribute equals Conditional exactly.
			return SelectSingleElement("//Action[@Confirm = \"Conditional\"]") != null;
		}

		private bool IncludesSemanticDateRangeFilter()
		{
			// True as soon as any grid of any kind reports a semantic date range filter.
			return SelectGrids().Any(g => g.FoundSemanticDateRangeFilter());
		}

		private bool FoundGridWithRuntimeSelection()
		{
			// Only plain Grid elements are checked; the out values are discarded, and && skips the
			// runtime-selection test for grids without model interaction.
			return SelectElements<GridNode>(".//Grid").Any(grid => grid.IsModelInteractionEnabled && grid.ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdtVariables));
		}

		private bool FoundGridWithGridConfiguration()
		{
			// True if at least one descendant Grid element wants a grid configuration generated.
			return SelectElements<GridNode>(".//Grid").Any(grid => grid.ShouldGenerateGridConfiguration());
		}
		internal bool HasSmoothUX()
		{
			// Exact, case-sensitive comparison; a missing or differently cased WebUX value counts
			// as not smooth.
			return this.Part.KBObject.GetPropertyValue<string>("WebUX") == "SMOOTH";
		}
		internal bool HasAutomaticRefresh()
		{
			// Only the variables-change refresh mode counts; every other enum value returns false.
			return this.AutomaticRefreshValue == RefreshAutomaticallyValue_Enum.VARS_CHANGE;
		}
		internal IEnumerable<BaseGridNode> SelectGrids()
		{
			// The XPath union returns Grid, FreeStyleGrid and LayoutGrid elements anywhere below
			// this node, including grids nested inside other grids.
			return SelectElements<BaseGridNode>(".//Grid | .//FreeStyleGrid | .//LayoutGrid");
		}
		private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
		{
			// Drops grids that have a BaseGridNode ancestor, so only grids directly inside the
			// form remain.
			return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
		}

		internal Common.LayoutObject GetLayoutObject()
		{
			// The traditional generator uses LayoutObject, and every other generator uses
			// ResponsiveLayoutObject.
			KBObjectReference layoutObjectReference = WebFormGenerator == WebFormGenerators_Enum.TRADITIONAL ? LayoutObject : ResponsiveLayoutObject;
			// The referenced object is resolved when a reference exists and passed to the part
			// definition's GetOrCreateWizardLayoutObject; the outcome is then converted by
			// GetWizardLayoutObject.
			return ((this.Part as FormDesignerPart)?.Definition.GetOrCreateWizardLayoutObject(layoutObjectReference?.GetObject())).GetWizardLayoutObject();
		}

		internal bool IsInsideWizard()
		{
			// A panel with no wizard main panel reference is never considered inside a wizard.
			if (WizardMainPanel != null)
			{
				// Resolves the main panel within this part's model and takes its form designer
				// part.
				FormDesignerPart wizardMainPanelPart = WizardMainPanel.GetObject(this.Part.Model).Parts.Get<FormDesignerPart>();
				// The is-test also fails for a null definition, so panels whose main panel is not
				// a web form designer return false.
				if (wizardMainPanelPart != null && wizardMainPanelPart.Definition is WebFormNode)
				{
					//If the model is a Panel, we check if the panel node is inside the wizard panel as a wizard subpanel
					if ((wizardMainPanelPart.Definition as WebFormNode).GetWizardRelatedPanels().Contains(this.Part.KBObject as Genexus.Common.Objects.WebPanel))
					{
						// Membership is decided only by the main panel's list of related panels,
						// so a reference alone is not enough.
						return true;
					}
				}
			}
			return false;
		}
		#endregion
	}
}
