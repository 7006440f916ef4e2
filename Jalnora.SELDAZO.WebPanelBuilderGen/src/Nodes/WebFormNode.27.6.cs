/*
 * Defines the design-time part of a web form root node. The class-level attributes declare the
 * variables, controls and methods that a generated form can reference, and the members expose them
 * to the designer through the implemented generator interfaces. Much of the work walks the node
 * tree below this form and picks out ActionNode instances, which supply event methods, hidden
 * extended variables and, through the ActionNodes property, a plain enumeration. Tooltip and
 * description tables are built on first read and cached in private fields, while commands, custom
 * actions and form factors are created fresh on each call. Property visibility and the
 * restore-entry limit are decided from the node's own flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SSCCD = Artech.Common.Controls.Diagram;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Drawing;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a logical Name with a Value that is the
    // name used in the form; the description table below looks entries up by that Name. Where
    // Value is omitted, only the Name is given. Three variable entries carry an {InternalName}
    // placeholder instead of a fixed name. The NodeDefinition sets the designer icon, hides the
    // internal name and takes the caption from the Title property.
    [NodeDefinition(
           EditorImageList = "LanviRa.Resources.Icons, WebPanel",
           EditorImageListType = typeof(LanviRa.Resources.Icons),
           Name = "WebForm",
           IsKnowledgeBase = false,
           InternalNameVisible = false,
           CaptionProperties = "Title"
           )]
    [VariableDef(Name="AttributeName" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "AttributeName")]
    [VariableDef(Name="FoundColumn" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "FoundColumn")]
    [VariableDef(Name="Session")]
    [VariableDef(Name="OutFile")]
    [VariableDef(Name="HttpRequest", UseInDesignTime = false, VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "HttpRequest")]
    [VariableDef(Name="ActivityList", Value = "ActivityList")]
    [VariableDef(Name="ActivityListItem", Value = "ActivityListItem")]
    [VariableDef(Name="ActivityLogProperties")]
    [VariableDef(Name="ActivityLogProperty")]
    [VariableDef(Name="GridStateKey", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridStateKey")]
    [VariableDef(Name="GridState", Value = "GridState")]
    [VariableDef(Name="GridStateFilterValue" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridStateFilterValue")]
    [VariableDef(Name="WizardMainSDT", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "WizardMainSDT")]
    [VariableDef(Name="WizardData", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "WizardData")]
    [VariableDef(Name="WizardItemIndex", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "WizardItemIndex")]
    [VariableDef(Name="WizardItemInCollection", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "WizardItemInCollection")]
    [VariableDef(Name="ConfirmMessage" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ConfirmMessage")]
    [VariableDef(Name="StepCompleted" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "WizardStepCompleted")]
    [VariableDef(Name="ConfirmationSubId" , Value = "ConfirmationSubId")]
    [VariableDef(Name="ConfirmationRequired" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ConfirmationRequired")]
    [VariableDef(Name="SelectedByDefault" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridColumnSelectedByDefault")]
    [VariableDef(Name="ModalWindowOrigin" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ModalWindowOrigin")]
    [VariableDef(Name="ModalEventReturnValues" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ModalEventReturnValues")]
    [VariableDef(Name="ModalEventProgramName" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ModalEventProgramName")]
    [VariableDef(Name="GridColumns" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridColumns")]
    [VariableDef(Name="GridColumn" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridColumn")]
    [VariableDef(Name="CurrentColumn" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "CurrentColumn")]
    [VariableDef(Name="ColumnTitle" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ColumnTitle")]
    [VariableDef(Name="Guid")]
    [VariableDef(Name="SavedGridView" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "SavedGridView")]
    [VariableDef(Name="ServerNowVariable" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ServerNowVariable")]
    [VariableDef(Name="ServerDateVariable" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ServerDateVariable")]
    [VariableDef(Name="GridConfiguration" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "GridConfiguration")]
    [VariableDef(Name="PopOverSelectedUrl", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "PopOverSelectedUrl")]
    [VariableDef(Name="PopOverControlsSDT", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "PopOverControls")]
    [VariableDef(Name="PopOverControlsSDTItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "PopOverControlsItem")]

    [VariableDef(Name="MultipleFilterItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "MultipleFilterItem_{InternalName}")]
    [VariableDef(Name="K2BFilterValuesSDT", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef(Name="K2BFilterValuesSDTItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "K2BFilterValuesSDTItem_{InternalName}")]

    [VariableDef(Name = "MultiRowCurrentIndex", Value = "MultiRowCurrentIndex")]

    [VariableDef(Name = "LineSeparatorControlsListItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "LineSeparatorControlsListItem")]
    [VariableDef(Name = "LineSeparatorControlsList", Value = "LineSeparatorControlsList")]
    [VariableDef(Name = "ContextualHelpControlsList", Value = "ControlsList")]
    [VariableDef(Name = "ContextualHelpControlsListItem", VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "ControlsListItem")]
    [VariableDef(Name = "InCollection", Value = "InCollection")]


    [ControlDef(Name = "ModalWindow", Value = "K2BT_ModalWindow")]
    [ControlDef(Name = "ModalWebComponent", Value = "K2BT_ModalWindowComponent")]
    [ControlDef(Name = "ConditionalConfirmDialog", Value = "K2BT_ConfirmDialog")]
    [ControlDef(Name = "PopOverWebComponent", Value = "PopOver_WC")]
    [ControlDef(Name = "PopOverSection", Value = "PopOver_Section")]
    [ControlDef(Name = "PopOverUserControlName", Value = "PopOver_UC")]
    [ControlDef(Name = "LineSeparatorUserControl", Value = "LineSeparatorUserControl")]
    [ControlDef(Name = "Table_LineSeparator_ContextHelp_Container", Value = "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef(Name = "ContextHelpUserControl", Value = "ContextHelpUserControl")]

    [MethodDef(Name = "ModalWindowCloseEvent", Value = "K2BT_ModalWindow.OnClose", IsInternalObject = true)]
    [MethodDef(Name = "ModalCancelledGlobalEvent", Value = "GlobalEvents.K2BT_ModalCancelled", IsInternalObject = true)]
    [MethodDef(Name = "TransactionConfirmedGlobalEvent", Value = "GlobalEvents.K2BT_ModalConfirmed", IsInternalObject = true)]
    [MethodDef(Name = "PopOverClearComponent", Value = "PopOver_UC.ClearComponent", IsInternalObject = true)]
    [MethodDef(Name = "PopOverActivateComponent", Value = "PopOver_UC.ActivateComponent", IsInternalObject = true)]
    [MethodDef(Name = "ConfirmYes", Value = "'ConfirmYes'")]
    [MethodDef(Name = "ConfirmNo", Value = "'ConfirmNo'")]
    [MethodDef(Name = "ConfirmDialogOK", Value = "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef(Name = "ConfirmDialogCancel", Value = "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef(Name = "GlobalWizardConfirm", Value = "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef(Name = "UserWizardConfirm", MethodVisibilityType = MethodVisibilityType_Enum.InternalUse, Value = "'U_WizardConfirm'", MethodType = MethodType_Enum.CodeFragment)]

    [MethodDef(Name = "Start", Value = "Start", IsInternalObject = true, UseInDesignTime = false)]
    [MethodDef(Name = "Refresh", Value = "Refresh", IsInternalObject = true, UseInDesignTime = false)]
    [MethodDef(Name = "OpenPage", MethodVisibilityType = MethodVisibilityType_Enum.InternalUse, Value = "'U_OpenPage'", MethodType = MethodType_Enum.CodeFragment, UseInDesignTime = false)]
    [MethodDef(Name = "StartPage", MethodVisibilityType = MethodVisibilityType_Enum.InternalUse, Value = "'U_StartPage'", MethodType = MethodType_Enum.CodeFragment, UseInDesignTime = false)]
    [MethodDef(Name = "RefreshPage", MethodVisibilityType = MethodVisibilityType_Enum.InternalUse, Value = "'U_RefreshPage'", MethodType = MethodType_Enum.CodeFragment, UseInDesignTime = false)]

    [VariableDef(Name = "TrnContext" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "TrnContext", UseInDesignTime = false)]
    [VariableDef(Name = "TrnContextAtt" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "TrnContextAtt", UseInDesignTime = false)]
    [VariableDef(Name = "Window" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "Window", UseInDesignTime = false)]
    [VariableDef(Name = "Message" ,VariableVisibilityType = VariableVisibilityType_Enum.InternalUse, Value = "Message", UseInDesignTime = false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		#region IVariablesGenerator Members
		
		// Contributes form variables only for an action node that supports filters. For any other
		// context, including null, the `is` test fails and an empty queue is returned.
		public IEnumerable<FormVariable> GetVariables(IEntity entityForContext)
		{
			Queue<FormVariable> queue = new Queue<FormVariable>();
            if (entityForContext is ActionNode && ((ActionNode)entityForContext).SupportsFilters)
            {
                // Variables go through AddVariableToQueue instead of a direct Enqueue, so whatever
                // rules that helper applies hold for every filter variable.
                foreach (FormVariable variable in GetFilterVariables(entityForContext))
                {
                    AddVariableToQueue(queue, variable);
                }
            }
			return queue;
		}

		#endregion

		#region IMethodsGenerator Members

		// Produces one FormMethod for each editable action node that supports events, found
		// anywhere in the tree returned by Node.GetAllNodes(). The entityForContext argument is
		// not consulted, so every caller gets the same list for the same tree. Action nodes with
		// AllowEdition or SupportsEvents set to false contribute nothing.
		public IEnumerable<FormMethod> GetMethods(IEntity entityForContext)
		{
			Queue<FormMethod> queue = new Queue<FormMethod>();
			// Every node in the tree is tested. The `as` cast after the `is` check cannot produce
			// null here.
			foreach (BaseDesignerNode node in Node.GetAllNodes())
			{
                if (node is ActionNode)
                {
                    ActionNode actionNode = node as ActionNode;
                    if (actionNode.AllowEdition && actionNode.SupportsEvents)
                    {
                        // The method name comes straight from the action node, so two action nodes
                        // with the same MethodName yield two entries with that name.
                        queue.Enqueue(new FormMethod(actionNode.MethodName, false, true));
                    }
                }
			}
			return queue;
		}

		#endregion

		#region IWebFormGenerator and IRulesGenerator Members

		#region ToolTips & Description

		// Cache for the ToolTips table; it stays null until the property is first read.
		private ToolTip _ToolTip;
		public VariablesTable ToolTips
		{
			get
			{
				// Built only once: later reads return the same instance, so the entries are fixed
				// at first access.
				if (_ToolTip == null)
				{
                    _ToolTip = new ToolTip();
					_ToolTip.Add("ConditionalControl");
					_ToolTip.Add("ActionControl");
					_ToolTip.Add("BaseClass");
					_ToolTip.Add("Start");
					_ToolTip.Add("End");
					_ToolTip.Add("Blank");
					_ToolTip.Add("NotSendResult");
					// Only this entry passes a second argument alongside the key.
					_ToolTip.Add("LanviRa_AbortMessage", "CallPage 'UC_AbortMessage' K2BT_ModalWindow");
				}
				return _ToolTip;
			}
		}

		// Cache for DescriptionTooltips, filled on the first read of the property.
		private DescriptionTooltip _DescriptionTooltip;
		public VariablesTable DescriptionTooltips
		{
			get
			{
				if (_DescriptionTooltip == null)
				{
					_DescriptionTooltip = new DescriptionTooltip();
					// Keys match Name values declared in the class attributes, such as
					// ModalWindow, InCollection or ConfirmationSubId. Each key is paired with its
					// description text from Resources.
					_DescriptionTooltip.Add("BaseClass", Resources.NodeControlBaseClassDescription);
					_DescriptionTooltip.Add("ModalWindow", Resources.NodeControlModalWindowDescription);
					_DescriptionTooltip.Add("ModalWebComponent", Resources.NodeControlModalWebComponentDescription);
					_DescriptionTooltip.Add("ModalCancelledGlobalEvent", Resources.NodeModalCancelledGlobalEventDescription);
                    _DescriptionTooltip.Add("ConditionalConfirmDialog", Resources.NodeControlConditionalConfirmDialogDescription);
					_DescriptionTooltip.Add("InCollection", Resources.NodeInCollectionDescription);
					_DescriptionTooltip.Add("ModalWindowCloseEvent", Resources.NodeModalWindowCloseEventDescription);
					_DescriptionTooltip.Add("ConfirmYes", Resources.NodeConfirmYesDescription);
					_DescriptionTooltip.Add("ConfirmNo", Resources.NodeConfirmNoDescription);
					_DescriptionTooltip.Add("ConfirmDialogOK", Resources.NodeConfirmDialogOKDescription);
					_DescriptionTooltip.Add("ConfirmDialogCancel", Resources.NodeConfirmDialogCancelDescription);
					_DescriptionTooltip.Add("TransactionConfirmedGlobalEvent", Resources.NodeTransactionConfirmedGlobalEventDescription);
					_DescriptionTooltip.Add("GlobalWizardConfirm", Resources.NodeGlobalWizardConfirmDescription);
					_DescriptionTooltip.Add("UserWizardConfirm", Resources.NodeUserWizardConfirmDescription);
					_DescriptionTooltip.Add("ConfirmationSubId", Resources.NodeConfirmationSubIDDescription);
					_DescriptionTooltip.Add("GridConfiguration", Resources.NodeGridConfigurationDescription);
					_DescriptionTooltip.Add("GridColumns", Resources.NodeGridColumnsDescription);
					_DescriptionTooltip.Add("GridColumn", Resources.NodeGridColumnDescription);
					_DescriptionTooltip.Add("CurrentColumn", Resources.NodeCurrentColumnDescription);
					_DescriptionTooltip.Add("PopOverUserControlName", Resources.PopOverUserControlNameDescription);
					_DescriptionTooltip.Add("PopOverWebComponent", Resources.PopOverWebComponentDescription);
					_DescriptionTooltip.Add("PopOverUrlWithControls", Resources.PopOverUrlWithControlsDescription);
					_DescriptionTooltip.Add("PopOverActionTypeAttribute", Resources.PopOverActionTypeAttributeDescription);
					_DescriptionTooltip.Add("PopOverControlsType", Resources.PopOverControlsTypeDescription);
					_DescriptionTooltip.Add("PopOverDesignMode", Resources.PopOverDesignModeDescription);
					_DescriptionTooltip.Add("PopOverSection", Resources.PopOverSectionDescription);
					_DescriptionTooltip.Add("PopOverHasConfirmationDialog", Resources.PopOverHasConfirmationDialogDescription);
					_DescriptionTooltip.Add("PopOverHasParameters", Resources.PopOverHasParametersDescription);
					_DescriptionTooltip.Add("PopOverControlsSDTItemNameControl", Resources.PopOverControlsSDTItemNameControlDescription);
					_DescriptionTooltip.Add("PopOverUpdatableControlSDT", Resources.PopOverUpdatableControlSDTDescription);
					_DescriptionTooltip.Add("PopOverModalActivated", Resources.PopOverModalActivatedDescription);
					_DescriptionTooltip.Add("PopOverSelectedEventName", Resources.PopOverSelectedEventNameDescription);
					_DescriptionTooltip.Add("PopOverEventControlsBinding", Resources.PopOverEventControlsBindingDescription);
					_DescriptionTooltip.Add("PopOverActivateComponent", Resources.PopOverActivateComponentDescription);
					_DescriptionTooltip.Add("PopOverClearComponent", Resources.PopOverClearComponentDescription);
					_DescriptionTooltip.Add("PopOverConfirmationExpression", Resources.ConfirmationExpressionDescription);
					_DescriptionTooltip.Add("PopOverConfirmationMessage", Resources.PopOverConfirmationMessageDescription);
					_DescriptionTooltip.Add("PopOverConfirmationEventOk", Resources.ConfirmationEventOkDescription);
					_DescriptionTooltip.Add("PopOverConfirmationEventCancel", Resources.PopOverConfirmationEventCancelDescription);
					_DescriptionTooltip.Add("ModalEventReturnValues", Resources.ModalEventReturnValuesDescription);
					_DescriptionTooltip.Add("ModalEventProgramName", Resources.ModalEventProgramNameDescription);
					_DescriptionTooltip.Add("LineSeparatorUserControl", Resources.LineSeparationUserControlToolTipDescription);
					_DescriptionTooltip.Add("LineSeparatorControlsList", Resources.LineSeparatorControlsListDescription);
					_DescriptionTooltip.Add("Table_LineSeparator_ContextHelp_Container", Resources.Table_LineSeparator_ContextHelp_ContainerDescription);
					_DescriptionTooltip.Add("ContextualHelpControlsList", Resources.ContextualHelpControlsListDescription);

				}
				return _DescriptionTooltip;
			}
		}

		#endregion

		#region Methods

		// The checks are ordered. A node inside a layout processor gets no commands at all, even
		// if it is also root or wizard, and a node that is both root and wizard takes the root
		// branch. Because this is an iterator, the flags and Version are read when the sequence is
		// enumerated, not when GetCommands is called.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            if (ItemInLayoutProcessor)
            {
                yield break;
            }
			else if (IsRoot || IsDynamic)
			{
                // A root or dynamic node offers the layout toggle only when Version is above
                // ThreeDotZero; at or below that value the sequence is empty.
                if ((Version > (int)WebFormVersionNumber.ThreeDotZero))
                {
                    // Root is passed as the target here, whereas every other branch targets this
                    // node itself.
                    yield return new ChangeRootReplaceCommand(this, Root, ReplaceNodeEnum.ToggleLayout);
                }
			}
			else if (IsWizard)
			{
				// For a wizard, the first command passes null as the replace kind together with
				// the sub-root caption. The remaining three commands match the ordinary non-root
				// case.
				yield return new ChangeRootReplaceCommand(this, this, null, Resources.CommandSubRootNodeSubRoot);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.Popup, Resources.CommandPopupText);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.Prompt, Resources.CommandPromptText);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.ModalBox, Resources.CommandModalText);
			}
            else
            {
				// A node that is neither root nor wizard can be turned into root, popup, prompt or
				// modal box, offered in that order.
				yield return new ChangeRootReplaceCommand(this, this, Resources.CommandRootText);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.Popup, Resources.CommandPopupText);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.Prompt, Resources.CommandPromptText);
				yield return new ChangeRootReplaceCommand(this, this, ReplaceNodeEnum.ModalBox, Resources.CommandModalText);
			}
		}
		#endregion

		#region Properties
		// Returns the ConfirmationSubId variable name resolved for the given attribute, without
		// further change.
		public string GetDefaultValueForAttribute1ToAttribute6(IAttribute attribute)
		{
			string subId = VariableNamesResolver.ResolveAttributeVariable(PatternVariablesKeys.ConfirmationSubId, attribute);
            return subId;
		}
		#endregion
		#region ToString()

		// Returns a fixed string regardless of the node's title or state.
		public override string ToString()
		{
			return "WEB FORM'";
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// A new queue is built on every read, holding the single RefreshFilters action with its
		// display text.
		public IEnumerable<CustomAction> CustomActions
		{
			get
			{
				Queue<CustomAction> result = new Queue<CustomAction>();
				result.Enqueue(new CustomAction("RefreshFilters", "Refresh filters"));
				return result;
			}
		}

		#endregion

		#region IGetFormFactors Members

		// Reports only the web form factor, independent of the node's settings.
		public FormFactors GetFormFactors()
		{
			return new FormFactors(FormFactorType.Web);
		}
		#endregion
		#endregion

		// Property names are compared case-insensitively. Any property not caught by the two
		// checks stays visible.
		bool INodeIsVisibleProperty.IsVisibleProperty(IPropertyDefinition property)
		{
			if (IsMain && string.Equals(property.Name, PropertyNames.UserInterfaceDisabled, StringComparison.OrdinalIgnoreCase))
				return false;    //UI (RSP19242) - Main procedure should not have UI option.

			if (!Web && PropertyNames.GeneratedLanguages.Equals(property.Name, StringComparison.OrdinalIgnoreCase))
				return false;    //It is not possible to generate web for Windows forms [bug15225]

			return true;
		}

        // Adds nothing of its own. Keeping the base call preserves the base class's preparation
        // before a refresh.
        protected override void BeforeRefresh()
        {
            base.BeforeRefresh();
        }

        // Walks this node and all its descendants depth-first with an explicit stack and yields
        // each ActionNode lazily. Children are pushed in order and popped in reverse, so for a
        // form whose children are A then B, B and its subtree come before A. A node whose Children
        // is null ends that branch without an exception. The form itself is yielded only if it is
        // an ActionNode.
        public IEnumerable<ActionNode> ActionNodes
        {
            get
            {
                Stack<BaseDesignerNode> nodesStack = new Stack<BaseDesignerNode>();
                nodesStack.Push(this);

                while (nodesStack.Count > 0)
                {
                    BaseDesignerNode currentNode = nodesStack.Pop();

                    if (currentNode is ActionNode)
                    {
                        yield return (ActionNode)currentNode;
                    }

                    if (currentNode.Children != null)
                    {
                        foreach (BaseDesignerNode children in currentNode.Children)
                            nodesStack.Push(children);
                    }
                }
            }
        }

        #region ILanviRaPreview Members
        // Returns null rather than an empty sequence, so callers must check for null before
        // enumerating.
        public IEnumerable<ILanviRaPreview> GetDependeciedNodesPreview()
        {
            return null;
        }

        // Yields the master record control node when one is set, and an empty sequence otherwise.
        public IEnumerable<ILanviRaPreview> GetChildNodesPreview()
        {
            if (MasterRecordControlNode != null)
                yield return MasterRecordControlNode;
        }
        #endregion ILanviRaPreview Members

        // Starts false; while it stays false, the restore limit below is 1.
        bool _groupAllowed = false;
        // Returns -1 when _groupAllowed is true and 1 otherwise.
        public override int MaximumNumberOfRestoreEntries { get { return _groupAllowed ? -1 : 1; } }

        #region IDynamicVariablesGenerator Members

        // Gathers the extended variables of every ActionNode in this.GetAllNodes() and merges them
        // with the base class's list, passing the base list first. Nodes that are not action nodes
        // add nothing, so a form with no action nodes gets the base list merged with an empty
        // queue.
        protected override TFormVariables GetNodeLevelHiddenVariablesList()
        {
            Queue<TFormVariables> hiddenVariables = new Queue<TFormVariables>();

            foreach (BaseDesignerNode node in this.GetAllNodes())
            {
                if (node is ActionNode)
                {
                    foreach (TFormVariables var in ((ActionNode)node).GetExtendedVariables())
                    {
                        hiddenVariables.Enqueue(var);
                    }
                }
            }

            return TFormVariables.Merge(base.GetNodeLevelHiddenVariablesList(), hiddenVariables);
        }
        #endregion IDynamicVariablesGenerator Members

	}
}
