/*
 * Acts as the root designer node of a web panel form. Its class attributes declare the variables,
 * methods and controls the form contributes, and its members either feed the generator interfaces
 * or change the node tree. CustomizeEvents and RemoveEventInstructions work on the transaction
 * descriptor's node container and on this node's direct children; both require Model.Response to
 * be set. Three different walks find action nodes. Actions covers the whole subtree.
 * GetAllActionNodes covers only two levels, and HasPopOver and GetPopOverDescriptors build on it.
 * Validate only adds errors to the list it is given and does not change the tree.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.ExtensibilityPoint;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Primitives;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using deviceTargets;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.Dynamic;
using deviceDependentProperties;
using dataDependentProperties;
using Jalnora.Genexus.Common.Parts.SDT;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.SELDAZO.SELDAZOWebTools.Commons.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Common;
using Jalnora.FrameworkUI.Visual;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using LanviRa.Utils;
using PropertiesCommon = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.PropertiesCommon;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node definition takes its caption from the Title property. Each VariableDef, MethodDef
    // and ControlDef pairs an internal name with a visibility and a generated name. Some generated
    // names contain an {InternalName} token and are kept exactly as written.
    [NodeDefinitionAttribute
        (
            "WebForm",
            false,
            "LanviRa.Resources.Icons, WebPanel",
            typeof(Icons),
            InternalNameVisible = false,
            CaptionProperties = "Title"
        )]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.INTERNAL_USE, "MultiRowCurrentIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "AttributeName", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "GridColumn", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.INTERNAL_USE, "InCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "GridColumns", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "CurrentColumn", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.INTERNAL_USE, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.INTERNAL_USE, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ConfirmMessage", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.INTERNAL_USE, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.INTERNAL_USE, "ActivityList", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "PopOverSelectedUrl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.INTERNAL_USE, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.INTERNAL_USE, "ControlsList", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "WizardItemIndex", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "PopOverControlsItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "PopOverControls", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.EVENTS_RIGHTS_AND_USER_CODE, "GridColumnSelectedByDefault", true)]
    [MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.INTERNAL_USE, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.INTERNAL_USE, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_ACCESS, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_ACCESS, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_ACCESS, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PUBLIC_ACCESS, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PRIVATE_ACCESS, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PRIVATE_ACCESS, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PRIVATE_ACCESS, "'ConfirmNo'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.INTERNAL_USE, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.INTERNAL_USE, "PopOver_UC.ClearComponent", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "I_ButtonConfirmNo", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "TableConditionalConfirm", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "PopOver_WC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.DESIGN, "LineSeparatorUserControl", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
                                INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
                                LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region IGetCommands

        // Commands are yielded lazily, in a fixed order: grids from transaction, data provider and
        // SDT, then attributes from the same three sources, then SDT, then multiple selection.
        // Callers see them in that order.
        public IEnumerable<IBaseDesignerNodeCommand> GetChildrenNodeCommands()
        {

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();

            yield return new CommandAddSDT();

            yield return new CommandAddMultipleSelection();
        }

        #endregion



        // Overrides the base node to name the design tools resource used for this form kind.
        protected override string GetDesignToolsResource()
        {
            return DesignToolsComponents.GX_SELDAZO_WEBPANEL;
        }

        #region Public Context Menu

        // Returns false and changes nothing unless Model, Model.Response and child nodes all
        // exist, and the transaction descriptor is an INodeListContainer. For each direct child
        // that implements IClonableEvent and returns a non-null clone, the clone is collected. For
        // example, if three children include two such clonable events, one new ActionNode holding
        // the two clones is added to the container, and the method returns true.
        public bool CustomizeEvents()
        {
            bool customized = false;

            if (this.Model != null && this.Model.Response != null)
            {
                ITransactionDescriptor parent = GetTransactionDescriptor();
                INodeListContainer container = parent as INodeListContainer;
                if (HasChildren && container != null)
                {
                    List<BaseDesignerNode> cloned = new List<BaseDesignerNode>();
                    foreach (BaseDesignerNode node in Children)
                    {
                        IClonableEvent clonable = node as IClonableEvent;
                        if (clonable != null)
                        {
                            ActionNode clon = clonable.GetClon();
                            if (clon != null)
                            {
                                // Only originals that actually produced a clone get
                                // ExecuteClonedCode set to false. A child whose GetClon returns
                                // null keeps its flag unchanged.
                                clonable.ExecuteClonedCode = false;
                                cloned.Add(clon);
                                customized = true;
                            }
                        }
                    }

                    if (cloned.Count > 0)
                    {
                        // A single wrapper ActionNode holds all the clones. It is attached to the
                        // container first, then the clones are added under it in the order the
                        // children were enumerated.
                        ActionNode addedEvent = new ActionNode();
                        container.AddChild(addedEvent);
                        foreach (ActionNode child in cloned)
                        {
                            addedEvent.AddChild(child);
                        }
                        // The response is marked dirty only when at least one clone was added.
                        // When nothing was cloned, the model is left untouched.
                        Model.Response.Dirty = true;
                    }
                }
            }
            return customized;
        }

        // Has the same preconditions as CustomizeEvents, including a transaction descriptor that
        // is an INodeListContainer, although the container is only checked here. Only direct child
        // ActionNodes with Start event scope are affected. Their own children are cleared, but the
        // action nodes themselves stay in the tree.
        public bool RemoveEventInstructions()
        {
            bool eventInstructionsRemoved = false;

            if (this.Model != null && this.Model.Response != null)
            {
                ITransactionDescriptor parent = GetTransactionDescriptor();

                INodeListContainer container = parent as INodeListContainer;

                if (HasChildren && container != null)
                {
                    foreach (BaseDesignerNode node in Children)
                    {
                        ActionNode action = node as ActionNode;
                        if (action != null &&
                            action.Properties != null &&
                            action.Properties.EventScope == deviceTriggeringScope.Start)
                        {
                            action.Children.Clear();
                            eventInstructionsRemoved = true;
                        }
                    }
                }
            }
            return eventInstructionsRemoved;
        }

        #endregion


        #region Public Properties
        // The cast throws InvalidCastException if Properties holds any other type.
        public WebFormProperties WebFormProperties
        {
            get
            {
                return (WebFormProperties)Properties;
            }
        }
        #endregion

        #region INodeValidate members
        // Runs two independent checks. The first flags a missing transaction reference. The second
        // flags actions that have no HTML layout to render into. When Part is null, neither check
        // adds an error.
        public override void Validate(DesignerErrorList errors)
        {
            string nullTransaction = MsgNoTrn;

            if (this.Part != null && this.Part.TransactionReference.IsEmpty)
            {
                errors.AddError(nullTransaction, this);
            }
            if (this.Part != null)
            {
                bool containsActions = false;
                // The flag becomes true as soon as any direct child node is an ActionNode.
                foreach (BaseNode node in this.ChildrenNodes)
                {
                    if (node is ActionNode)
                    {
                        containsActions = true;
                        break;
                    }
                }
                // With multiple views, any ActionNode among the children resets the flag to false.
                // For example, a multi-view form with one action child never gets the layout
                // error.
                if (CommonUtils.UsesMultipleViews(this))
                {
                    foreach (BaseDesignerNode node in this.Children)
                    {
                        if (node is ActionNode)
                        {
                            containsActions = false;
                            break;
                        }
                    }
                }

                // LayoutItem is tested for null before its HTML layout ID is read. The error is
                // raised when that ID is null or empty.
                if (containsActions && (this.Part.LayoutItem == null || String.IsNullOrEmpty(PropertiesCommon.GetHTMLLayoutID(this.Part.LayoutItem))))
                {
                    errors.AddError(MsgWPNotContainsHtmlLayout, this);
                }
            }
        }
        #endregion

        // Walks the whole subtree depth-first with an explicit stack, so no recursion is needed.
        // The walk starts with this node itself and yields every ActionNode at any depth, lazily.
        // Because children are pushed in order, they are popped in reverse. For example, with
        // children A and B, B and its subtree are visited before A. A node whose Children is null
        // is treated as a leaf.
        private IEnumerable<ActionNode> Actions
        {
            get
            {
                Stack<BaseDesignerNode> nodesToVisit = new Stack<BaseDesignerNode>();
                nodesToVisit.Push(this);

                ActionNode answer = null;

                while (nodesToVisit.Count > 0)
                {
                    BaseDesignerNode node = nodesToVisit.Pop();
                    answer = node as ActionNode;
                    if (answer != null)
                    {
                        yield return answer;
                    }

                    if (node.Children != null)
                    {
                        foreach (BaseDesignerNode childNode in node.Children)
                            nodesToVisit.Push(childNode);
                    }
                }            
            }
        }



        #region IVariablesGenerator Members

        #region ControlPointProvider
        // Each of these provider members passes the value straight through from WebFormProperties.
        public bool SELDAZOProviderVarIsEnabled()
        {
            return this.WebFormProperties.MainProviderIsEnabled();
        }

        public string SELDAZOProviderName()
        {
            return this.WebFormProperties.MainProviderName;
        }

        public string SELDAZOProviderDescription()
        {
            return this.WebFormProperties.MainProviderDescription;
        }

        public short SELDAZOProviderSchema()
        {
            return this.WebFormProperties.MainProviderSchema;
        }

        #endregion

        // Reads the parent's part, not this node's own. A null Parent or Part throws
        // NullReferenceException.
        public string SELDAZOBusinessComponent()
        {
            return Parent.Part.FullyQualifiedName.ToString();
        }

        public bool IsBCGridUri()
        {
            // The full-tree walk over Actions runs first. Because of short-circuiting,
            // BCAttributeVariables is consulted only when no action has an attribute variable
            // placeholder.
            return
                Actions.HasAnyAttributeVariablePlaceholder()
            ||
                BCAttributeVariables.Any();
        }

        public bool HasLastUpdated()
        {
            // True only when the part type symbol is WorkPanel.
            return Part.Type.Symbol == ePartType.WorkPanel;
        }

        public bool HasPopOver()
        {
            // Searches only the two levels returned by GetAllActionNodes. The foreach casts each
            // element to WebFormChildNode. The search stops at the first node whose descriptor
            // collection is non-empty.
            foreach (WebFormChildNode child in GetAllActionNodes(this))
            {
                PopOverCommons popOver_commons = new PopOverCommons(child);
                var collection = popOver_commons.GetPopOverDescriptors();
                if (collection.Any())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion IVariablesGenerator Members

        #region ICallableGenerator Members

        public bool AddsRefreshMethod
        {
            // Constant true, so a refresh method is always requested for this form.
            get { return true; }
        }
        #endregion

        // Any variable whose Name is not INTERNAL_CURRENT_PAGE is ignored. On each match,
        // vars.Current receives the ANY_PAGE constant as a string.
        public void GetVariableDefaults(xVariables vars)
        {
            foreach (VariableDef var in this.Variables)
            {
                switch (var.Name)
                {
                    case VariableNames.INTERNAL_CURRENT_PAGE:
                        vars.Current.Value = Constants.ANY_PAGE.ToString();
                        break;
                }
            }
        }

        #region INodeIsVisibleProperty
        public bool IsVisible(string propertyName)
        {
            // Only the property that ignores commits on API is reported visible. Every other
            // property name returns false.
            return (propertyName == PropertiesWebPanel.IGNORE_COMMITS_ON_API_PROPERTY);
        }
        #endregion
        // Collects direct children and grandchildren only. The node itself and anything deeper are
        // left out, unlike Actions. Each child is followed by its own children: for children A
        // (holding A1 and A2) and B, the list is A, A1, A2, B. Every collected node is cast
        // directly, so a non-ActionNode at either level throws InvalidCastException.
        public List<ActionNode> GetAllActionNodes(BaseDesignerNode node)
        {
            List<ActionNode> allNodes = new List<ActionNode>();

            foreach (BaseDesignerNode childNode in node.ChildrenNodes)
            {
                allNodes.Add((ActionNode)childNode);

                foreach (BaseDesignerNode actNode in childNode.ChildrenNodes)
                {
                    allNodes.Add((ActionNode)actNode);
                }

            }

            return allNodes;
        }

        #region IHTMLFormProcessor Members
        public void RemoveLayoutReferences()
        {
            // All tree changes run through UIServices.CallOnUIThread. The layout node's children
            // are cleared first, if a layout node exists. RemoveEventInstructions then runs either
            // way.
            UIServices.CallOnUIThread(delegate ()
            {
                BaseDesignerNode layout = this.GetLayoutNodeForGenerator();
                if (layout != null)
                {
                    layout.Children.Clear();
                }
                RemoveEventInstructions();
            });
        }
        #endregion

        // Concatenates the descriptors of every node from GetAllActionNodes, in that list's order,
        // into a new collection. The result is empty when no node has descriptors.
        public IPopOverDescriptorCollection GetPopOverDescriptors()
        {
            PopOverDescriptorCollection popOverDescriptorCollection = new PopOverDescriptorCollection();

            List<ActionNode> actionNodes =  GetAllActionNodes(this);

            foreach (ActionNode childNode in actionNodes)
            {
                PopOverCommons popOver_commons = new PopOverCommons(childNode);
                popOverDescriptorCollection.AddRange(popOver_commons.GetPopOverDescriptors()); 
            }

            return popOverDescriptorCollection;
        }
    }
}
