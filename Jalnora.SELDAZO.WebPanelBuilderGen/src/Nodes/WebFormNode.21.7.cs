/*
 * Declares through its attributes the variables, controls and methods that a web form node adds to
 * generated code, and implements the form's write, tree-walk, command and HTML layout hooks.
 * Writing runs the base step, then validation, and gathers code parts only when both succeed.
 * ProcessForm writes the form tag and an outer table, hands the body to a layout generator, closes
 * the table and, when present, the form, then appends the confirm dialog, pop-over and modal
 * window sections. GetEnumerator walks the node tree with an explicit stack and returns every
 * action node it meets. GetCommands supplies a single preview command.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.K2BT.Common;
using Jalnora.K2BT.Common.Properties;
using Jalnora.K2BT.Common.UI;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a key used by the generator with the name written into generated code.
    // Names containing {InternalName}, such as the filter value variables, get their final text
    // from the form's internal name. Quoted names such as 'U_StartPage' differ in form from dotted
    // ones such as PopOver_UC.ActivateComponent. Entries for one feature are scattered through the
    // list, so search by key rather than by position.
    [ControlDef("PopOverSection", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "ContextHelpUserControl", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
    //Global events wrappers
    [MethodDef("GlobalWizardConfirm", MethodType.External, MethodVisibilityType.Unchanged, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.Internal, MethodVisibilityType.Overridable, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType.External, MethodVisibilityType.External, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType.External, MethodVisibilityType.Unchanged, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType.External, MethodVisibilityType.Unchanged, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType.External, MethodVisibilityType.Unchanged, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType.External, MethodVisibilityType.Unchanged, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "LineSeparatorUserControl", true)]
    [MethodDef("RefreshPage", MethodType.Internal, MethodVisibilityType.Overridable, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType.External, MethodVisibilityType.External, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType.External, MethodVisibilityType.External, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.External, MethodVisibilityType.External, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.External, MethodVisibilityType.External, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Unchanged, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Unchanged, "LineSeparatorControlsList", true)]
    [VariableDef("InCollection", VariableVisibilityType.Unchanged, "InCollection", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Unchanged, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
    [ControlDef("ModalWebComponent", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "PopOver_UC", true)]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [ControlDef("ModalWindow", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType.ExternalControl, ControlVisibilityType.Unchanged, "PopOver_WC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Unchanged, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType.External, MethodVisibilityType.External, "Refresh", false)]
    [MethodDef("OpenPage", MethodType.Internal, MethodVisibilityType.Overridable, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType.Internal, MethodVisibilityType.Overridable, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType.External, MethodVisibilityType.External, "Start", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Unchanged, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType.Unchanged, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Unchanged, "ActivityList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Constructor
        // Does no setup of its own; state comes from the base class and from the attribute
        // metadata above.
        public WebFormNode()
        {
        }
        #endregion

        #region IImplementationNode
        protected override bool OnWriteImplementation()
        {
            // The base step must succeed first. If it fails, validation is never run and no code
            // parts are collected.
            if (!base.OnWriteImplementation())
            {
                return false;
            }

            // Code parts are gathered only for a node that passes validation. A failed validation
            // returns false, just as a failed base step does, so the caller cannot tell the two
            // apart from the result.
            if (ValidationManager.Validate(this))
            {
                GeneratorUtil.GetCodeParts(this);

                return true;
            }

            return false;
        }
        #endregion

        #region Add controls
        /// <summary>
        /// Get the internal name of the web form.
        /// </summary>
        /// <returns>The internal name.</returns>
        protected override string GetDefaultInternalNameValue()
        {
            // The default internal name is the node's Name. The {InternalName} placeholders in the
            // attributes therefore follow Name unless the internal name is set explicitly.
            return Name;
        }
        #endregion

        #region Get children
        // This is an iterator, so the walk is deferred: nothing runs until the caller enumerates,
        // and it runs again on each enumeration, seeing the tree as it is at that moment.
        public IEnumerable<ActionNode> GetEnumerator()
        {
            // A stack gives a depth-first walk in reverse child order. With children A, B and C
            // pushed in that order, C is popped first and its whole subtree is visited before B.
            Stack<BaseDesignerNode> pendingChildrenList = new Stack<BaseDesignerNode>();
            BaseDesignerNode currentNode;
            // The root itself is pushed, so it is tested like any other node before its children
            // are expanded.
            pendingChildrenList.Push(this);
            while (pendingChildrenList.Count > 0)
            {
                currentNode = pendingChildrenList.Pop();
                // An action node is returned and is still expanded below. Action nodes nested
                // inside other action nodes are therefore returned as well.
                if (currentNode is ActionNode)
                {
                    ActionNode node = (ActionNode)currentNode;
                    yield return node;
                }
                // Leaf nodes may have a null Children collection. Without this check the walk
                // would throw on the first such node.
                if (currentNode.Children != null)
                {
                    foreach (BaseDesignerNode node in currentNode.Children)
                    {
                        pendingChildrenList.Push(node);
                    }
                }
            }
        }
        #endregion

        #region IGetDynamicCommands Members
        // An iterator that returns exactly one command, built freshly on each enumeration.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            ProvisionalListLanviRaCommand webPanelPreview = new ProvisionalListLanviRaCommand();
            // The preview command is marked to keep its state between uses.
            webPanelPreview.StoreInState = true;
            webPanelPreview.IconName = "Icons.DebugHS";
            webPanelPreview.ToolTip = DiagramStrings.ExecuteCommandToolTip;
            // The execution delegate is attached before the command is returned, so callers always
            // receive a command that is ready to run.
            SetWebPanelPreviewDelegate(webPanelPreview);
            yield return webPanelPreview;
        }
        #endregion

        #region IHTMLFormProcessor Members
        /// <summary>
        /// This method is the only one responsible for generating the HTML code of this object's layout
        /// </summary>
        public void ProcessForm(HTMLForm htmlForm)
        {
            //Create the <form> tag
            this.CreateFormTag(htmlForm);

            //Create the HTML table
            htmlForm.AddTag(HTMLTag.OpenTable, null);

            // The form node is passed twice, once for each parameter. The layout generator decides
            // how the body cells are laid out inside the outer table opened above.
            ILayoutGenerator layoutGenerator = LayoutGenerator.GetLayoutGenerator(this, this);
            // The returned form replaces the local reference, so the closing tags and trailing
            // sections below go to whatever instance ProcessLayout hands back.
            htmlForm = layoutGenerator.ProcessLayout(htmlForm);

            //Close the HTMLTable tag
            htmlForm.AddTag(HTMLTag.CloseTable);
            // The table is always closed, but the form tag is closed only when HasForm is true.
            // Opening and closing must agree, or the emitted HTML will be unbalanced.
            if (this.HasForm())
            {
                //Close the form tag
                htmlForm.AddTag(HTMLTag.CloseForm, null);
            }

            //Last bits of code we must insert after everything else has been generated
            CreateConditionalConfirmSection(htmlForm);
            // These sections are added after the form has been closed, so they sit outside the
            // form when one exists. Their order decides their order in the output: confirm dialog
            // first, then pop-over, then modal window.
            CreatePopOverSection(htmlForm);
            CreateModalWindowSection(htmlForm);
        }
        #endregion

        #region IDynamicVariablesGenerator members
        public IEnumerable<DynamicVariableDefinition> GetDynamicVariablesDefinition()
        {
            // Dynamic variable definitions are worked out entirely by DynamicVariablesGenerator
            // from this node. Results are not cached here, so each call computes them again.
            return DynamicVariablesGenerator.Get(this);
        }
        #endregion
    }
}
