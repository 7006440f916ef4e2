/*
 * Acts as the designer root node of a web form and answers the generator interfaces that the
 * designer and code generators call. Variable queries go to the VariablesGenerator provider.
 * GetAllVariables filters and extends the screen variables depending on the part being generated.
 * Prompt method calls get a trailing work-variable argument. The layout, title and pop-over
 * queries read this node's properties and child layouts, and GetActionNodes walks the whole node
 * tree to return every ActionNode. Two values are computed on first read and then cached: the
 * suggested title and whether a layout holds an application transaction control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using System.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utiltities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessLogicNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BeginnerInteractionFramework;
using Jalnora.SELDAZO.Common.BeginnerInteractionFramework.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Native;
using Jalnora.SELDAZO.ObjectDesigner.UserInterface.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponentBuilder.Nodes.Web;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.FormStructure;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind "WebForm" with its icon, hides the internal name, and shows the
    // Title property as the caption. The VariableDef, ControlDef and MethodDef attributes declare
    // the variables, controls, events and subroutines that belong to the generated form, each with
    // a visibility and a generated name. Three of these names contain an {InternalName}
    // placeholder, so their generated names depend on this node's internal name.
    [NodeDefinition(
            "WebForm",
            false,
            "LanviRa.Resources.Icons, WebPanel",
            typeof(LanviRa.Resources.Icons),
            InternalNameVisible = false,
            CaptionProperties = "Title"
        )]
    [VariableDef("Session")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateStructure, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateStructure, "TrnContextAtt", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.PrivateStructure, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PrivateStructure, "Message", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PrivateStructure, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateStructure, "WizardStepCompleted", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateStructure, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateStructure, "GridStateFilterValue", true)]
    [VariableDef("OutFile")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateStructure, "HttpRequest", false)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateStructure, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateStructure, "WizardItemIndex", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateStructure, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateStructure, "ServerDateVariable", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateStructure, "GridConfiguration", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateStructure, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateStructure, "GridColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateStructure, "FoundColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateStructure, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateStructure, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateStructure, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateStructure, "GridColumnSelectedByDefault", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateStructure, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateStructure, "PopOverSelectedUrl", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateStructure, "WizardMainSDT", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateStructure, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateStructure, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateStructure, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("Guid")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateStructure, "SavedGridView", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateStructure, "PopOverControls", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateStructure, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateStructure, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateStructure, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateStructure, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateStructure, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateStructure, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateStructure, "ModalEventReturnValues", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]


    public partial class WebFormNode : BaseDesignerRootNode,
        ObjectDesigner.Interop.IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        SELDAZO.Common.IForm
    {
        #region Implemented interfaces

        #region IVariablesGenerator

        // Explicit implementation that ignores parentNode. It returns whatever the provider lists
        // as parameter variables, so this node adds nothing of its own.
        IEnumerable<Variable<string>> ObjectDesigner.Interop.IVariablesGenerator.GetParmVariables(VariablesGenerator provider, BaseDesignerNode parentNode)
        {
            return provider.GetParmVariables();
        }

        // Like GetParmVariables, this ignores parentNode and returns the provider's public
        // variables unchanged.
        IEnumerable<Variable<string>> ObjectDesigner.Interop.IVariablesGenerator.GetPublicVariables(VariablesGenerator provider, BaseDesignerNode parentNode)
        {
            return provider.GetPublicVariables();
        }

        #endregion

        #region ISelectWebFormGenerator

        // Exposes the key returned by GetKey, so selection code can identify the object behind
        // this form.
        public string SelectedObjectKey
        {
            get
            {
                return GetKey();
            }
        }

        // Builds a prompt method call whose last argument is always the work-variable value from
        // WorkVar.GetValueForPromptMethod. For example, parameters "&A, &B" become "&A, &B, "
        // followed by that value, while empty parameters give just that value. parameters must not
        // be null, because its Length is read directly.
        public string GetWebPromptMethodCode(BaseDesignerNode node, string method, string parameters, bool insertFieldFG)
        {
            string paramsToUse = parameters;
            // The separator is added only when earlier arguments exist, so an empty list does not
            // produce a leading comma.
            if (paramsToUse.Length > 0)
            {
                paramsToUse += ", " + WorkVar.GetValueForPromptMethod(VariablesGenerator, node, this, insertFieldFG);
            }
            else
            {
                //Param to manage modes exit and cancel
                paramsToUse += WorkVar.GetValueForPromptMethod(VariablesGenerator, node, this, insertFieldFG);
            }
            // The finished argument string is passed to MethodCallBuilder together with the method
            // name to produce the call text.
            return MethodCallBuilder.BuildMethodCall(true, method, paramsToUse, false);
        }

        #endregion

        #region IVariablesDefinitionGenerator

        // Returns the variables to declare for the part the provider is currently generating.
        public IEnumerable<Variable<string>> GetAllVariables(VariablesGenerator provider, BaseDesignerNode parentNode)
        {
            IEnumerable<Variable<string>> listVariables;
            // The Data and LocalUtilityURL parts have no screen variables of their own here, so
            // they reuse the WorkVar part's list. Every other part uses its own list.
            if (provider.Part == Parts.Data_Part || provider.Part == Parts.LocalUtilityURL_Part)
                listVariables = provider.GetScreenVariables(Parts.WorkVar_Part);
            else
                listVariables = provider.GetScreenVariables(provider.Part);

            IList<Variable<string>> vars;
            // For the Data part only, any variable whose description contains the translated
            // ReferencesTables text is dropped. The test is a substring match on the current
            // language's translation, so it depends on that text staying inside the description.
            if (provider.Part == Parts.Data_Part)
            {
                vars = new List<Variable<string>>();
                foreach (Variable<string> var in listVariables)
                {
                    if (!var.Description.Contains(Language.TR(VariableCommon.VariableCommonDescription.ReferencesTables)))
                    {
                        vars.Add(var);
                    }
                }
            }
            else
            {
                // Materialises the sequence into a list so that both branches give
                // InsertDynamicVariables the same IList type.
                vars = listVariables.ToList();
            }
            // Dynamic variables are added only for the Data and Rules parts. The list returned by
            // InsertDynamicVariables replaces vars, so what it returns is what the caller
            // receives.
            if (provider.Part == Parts.Data_Part || provider.Part == Parts.Rules_Part)
            {
                vars = InsertDynamicVariables(vars);
            }
            return vars;
        }

        #endregion

        #region IWebFormGenerator Members

        // Reads the form factor from the control catalog of the platform of the runtime version
        // that ActiveVariations reports for this node. The chain is not null-checked, so every
        // link must be present.
        public string GatherPropFormFactor
        {
            get { return ActiveVariations.TryGetRuntimeVersion(this).SpecificVersion.Platform.ControlCatalog.FormFactor.ToString(); }
        }

        // Returns the control type of the first MainLayoutNode found among this form's layouts for
        // all applicable variations, or an empty string when no layout exists or none is a
        // MainLayoutNode.
        public string Blocks
        {
            get
            {
                IList<ILayout> layouts = GetLayouts(VariationsObjUtility.GetAllTheApplicableVariations(GXModel));
                if (layouts != null && layouts.Count > 0)
                {
                    // Fast path: when the first layout is itself a MainLayoutNode, its control
                    // type is returned without searching the rest.
                    if (layouts[0] is MainLayoutNode)
                    {
                        MainLayoutNode mainLayout = layouts[0] as MainLayoutNode;
                        if (mainLayout != null)
                        {

                            return mainLayout.GetControlType(variationsList);
                        }
                    }
                    else
                    {
                        // Otherwise the layouts are flattened by GetLayoutsRecursively into
                        // resultLayoutNodes, and the first MainLayoutNode in that order wins.
                        // Later main layouts are never consulted.
                        IList<ILayout> resultLayoutNodes = new List<ILayout>();
                        if (layouts != null)
                        {
                            GetLayoutsRecursively(layouts, resultLayoutNodes);
                        }
                        if (resultLayoutNodes.Count > 0)
                        {
                            foreach (var resultlayout in resultLayoutNodes)
                            {
                                if (resultlayout is MainLayoutNode)
                                {
                                    MainLayoutNode mainLayout = resultlayout as MainLayoutNode;
                                    if (mainLayout != null)
                                    {
                                        return mainLayout.GetControlType(variationsList);
                                    }
                                }
                            }
                        }
                    }
                }
                return string.Empty;
            }

        }

        // Caption for the form frame. It falls back to Name when Title is null or empty.
        public string FrameObjectTitle
        {
            get 
            {
                if (string.IsNullOrEmpty(Title))
                {
                    return Name;
                }
                else
                {                    
                    return Title;
                }
            }
        }

        // The form always reports itself as not fixed.
        public bool Fixed
        {
            get { return false; }
        }

        // Holds the suggested title once it has been built. It stays null until GamSuggestedTitle
        // is first read.
        private string gamSuggestedTitle;

        // Builds the text once: Name, a space, then the result of
        // LanviRa_Language.ConvertFromCamelCase on Name. Because the value is cached, renaming the
        // node afterwards does not change what is returned.
        private string GamSuggestedTitle
        {
            get
            {
                if (gamSuggestedTitle == null) gamSuggestedTitle = Name + " " + LanviRa_Language.ConvertFromCamelCase(this.Name);
                return gamSuggestedTitle;
            }
        }

        // True when any direct LayoutNode child has a control whose Controltype is exactly
        // "ApplicationTransactionUserControl". Only direct children are checked, not nested
        // layouts.
        public bool HasApplicationTransactionControl
        {
            get
            {
                // The answer is computed on first access and then reused. A control added or
                // removed later is not reflected until the cached value is reset.
                if (_hasApplicationTransactionControl == null)
                {
                    _hasApplicationTransactionControl = Children.OfType<LayoutNode>().Any(x => x.GetControlsList().Exists(y => y.Controltype == "ApplicationTransactionUserControl"));
                }
                return _hasApplicationTransactionControl.Value;
            }
        }

        #endregion

        #region IRulesGenerator Members

        // Rule nodes are assigned by RulesAssignedHelper, which receives this form as its root.
        public void AddRules()
        {
            RulesAssignedHelper.AssignRuleNodes(this);
        }

        #endregion

        #region IGetCommands Members

        // The tree commands come from CommandFactory, which receives the provider, this node as
        // owner and the parent node.
        public List<IBaseDesignerNodeCommand> GetCommands(ICommandProvider provider, BaseDesignerNode parentNode)
        {
            return WebPanelBuilderGen.Commands.CommandFactory.GetTreeNodeCommands(provider, this, parentNode);
        }

        #endregion

        #region ILanviRaPreview

        // Identifies the preview plugin used for this node, namely the JQTree web panel builder
        // plugin ID.
        public string ToolsPreviewPluginInfo
        {
            get { return LanviRaPlugis.JQTreeWebPanelBuilderID; }
        }

        #endregion

        #region IPopOverGenerator

        // The three pop-over names come from PopOverVar and match the PopOver_WC, PopOver_UC and
        // PopOver_Section controls declared in the ControlDef attributes.
        public string GetPopOverWebComponentName()
        {
            return PopOverVar.PopOver_WC;
        }

        public string GetPopOverUCName()
        {
            return PopOverVar.PopOver_UC;
        }

        public string GetPopOverSectionName()
        {
            return PopOverVar.PopOver_Section;
        }

        // Uses the same Title-or-Name fallback as FrameObjectTitle, so the pop-over section and
        // the frame show the same caption.
        public string GetPopOverSectionTitle()
        {
            return string.IsNullOrEmpty(Title) ? Name : Title;
        }
        #endregion IPopOverGenerator
        #endregion

        #region ActionNode enumeration

        // Iterative depth-first walk with an explicit stack, which avoids recursion depth limits
        // on deep trees. The method is an iterator, so nothing runs until the result is
        // enumerated, and each enumeration walks the tree again in its current state. This node
        // itself is included if it is an ActionNode.
        public IEnumerable<ActionNode> GetActionNodes()
        {
            Stack<BaseDesignerNode> stackDfs = new Stack<BaseDesignerNode>();

            stackDfs.Push(this);

            while (stackDfs.Count > 0)
            {
                BaseDesignerNode thisNode = stackDfs.Pop();
                ActionNode thisEvent = thisNode as ActionNode;
                // A node is yielded before its children are pushed, so a parent ActionNode always
                // comes before any ActionNode below it.
                if (thisEvent != null)
                    yield return thisEvent;
                // Nodes without children are skipped safely. Children are pushed in list order and
                // popped in reverse, so siblings are visited last to first. For children A, B and
                // C, C's subtree is yielded first and A's last.
                if (thisNode.Children != null)
                {
                    foreach (BaseDesignerNode baseDesignerNode in thisNode.Children)
                    {
                        stackDfs.Push(baseDesignerNode);
                    }
                }
            }
        }


        #endregion
    }
}
