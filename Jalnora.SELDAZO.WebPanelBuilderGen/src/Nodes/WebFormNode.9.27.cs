/*
 * Builds the generated event code and the designer data for a web form node.
 * GetComponentMethodsAsText turns a control type and name into event-handling text by appending a
 * condition, one or more actions, and closing markers into one StringBuilder.
 * GetAllWebFormActionFlows walks the node tree below this form and collects every ActionNode it
 * finds. GetCommands supplies the designer commands offered on the node. ConfigureDatabase builds
 * a grid generator from a wizard entity's attribute when the attribute resolves to a table or to a
 * qualifying entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Exceptions;
using Artech.Common.Folders;
using Artech.Core.UI.Pattern;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BaseControls;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.Compatibility;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataProviders;
using Jalnora.SELDAZO.Common.DefEntities;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.SELDAZO.Common.GUIComponent;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.IntermediateProperty;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.IntermediateProperty;
using Jalnora.SELDAZO.Common.MasterPagesCommon;
using Jalnora.SELDAZO.Common.WizardCommon;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.ServicesEncapsulation;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.ContextClient;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Extensions;
using Jalnora.SELDAZO.Packages.Editors.UI.Panels;
using Jalnora.SELDAZO.Tools.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDesigners.Editors.Condition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardGrid;
using LanviRa.Resources;
using Action = Jalnora.SELDAZO.Common.CodeParseHelper.MethodGUI.Action;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the class as the "WebForm" node with its icon and the "Title"
	// caption property. They also declare the variables, methods and controls the node contributes
	// to the generated object. Several variable names carry an {InternalName} placeholder, such as
	// "K2BFilterValuesSDT_{InternalName}", so those names are built per node rather than being
	// fixed text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Friend, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Friend, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Friend, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Friend, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Friend, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Friend, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Friend, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Friend, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Friend, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Friend, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Friend, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Friend, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Friend, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Friend, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Friend, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Friend, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Friend, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Friend, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Friend, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Friend, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Friend, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Friend, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Friend, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Friend, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Friend, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Friend, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Friend, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Friend, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Friend, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Friend, "PopOverSelectedUrl", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	#region Control Definitions
	[ControlDef("Confirm_Hidden_ActionsTable", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverUserControlName", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[ControlDef("TableConditionalConfirm", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        #region Oculted Components Methods

        // Returns the generated text for one control's hooked methods, or an empty string when
        // nothing matches. A WebComponent produces text only when its name is "KBControl1Control5"
        // or "data_provider_comp". A Grid always produces text. Every other control type returns
        // string.Empty.
        public string GetComponentMethodsAsText(MethodGUI.Hook pHook, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum pControlType, string pControlName, string pPrefix = "")
        {
            // These locals are declared once above the switch because every case of a C# switch
            // shares one declaration scope, so the two cases cannot each declare their own
            // variables with these names.
            LocationCommand lLocationCommand;
            StringBuilder lStbResult;
            bool lIsHttp;
            string Step0;
            switch (pControlType)
            {
                // WebComponent output depends on the control name. An unmatched name still creates
                // the builder but appends nothing, so the method returns an empty string.
                case Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent:
                    // The location command is resolved from this node, the control type and the
                    // name, and it is passed to both the condition and the action appenders, so
                    // both work from the same location.
                    lLocationCommand = WebPanelMethodCommand.GetLocationCommandExtension(this, pControlType, pControlName);
                    lStbResult = new StringBuilder();
                    // Whether the object is generated as a web transaction panel is read once here
                    // and handed to each AppendComponentAction call, so all actions in one block
                    // see the same flag.
                    lIsHttp = this.KBObject.IsGeneratedAsWebTransactionPanel;
                    Step0 = pControlName;
                    // A null control name skips both comparisons and falls through to return the
                    // empty builder text.
                    if (Step0 != null)
                    {
                        // This component gets a Refresh action followed by a Confirm action. All
                        // five appends write into the same builder, so the generated text follows
                        // the call order. Moving AppendEnds or AppendEndCondition ahead of an
                        // action would close the block before that action's text is written.
                        if (Step0 == "KBControl1Control5")
                        {
                            this.AppendComponentCondition(lStbResult, lLocationCommand, pControlName);
                            this.AppendComponentAction(lLocationCommand, Action.Refresh, lStbResult, lIsHttp, pHook, pControlType, pPrefix);
                            this.AppendComponentAction(lLocationCommand, Action.Confirm, lStbResult, lIsHttp, pHook, pControlType, pPrefix);
                            this.AppendEnds(lStbResult);
                            this.AppendEndCondition(lStbResult);
                        }

                        else if (Step0 == "data_provider_comp")
                        {
                            // Same sequence as the branch above, but with only the Refresh action
                            // and no Confirm.
                            this.AppendComponentCondition(lStbResult, lLocationCommand, pControlName);
                            this.AppendComponentAction(lLocationCommand, Action.Refresh, lStbResult, lIsHttp, pHook, pControlType, pPrefix);
                            this.AppendEnds(lStbResult);
                            this.AppendEndCondition(lStbResult);
                        }
                    }

                    return lStbResult.ToString();
                // Grid controls skip the name check, so any grid name gets a Refresh action
                // wrapped in the condition and its closing markers.
                case Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Grid:
                    lLocationCommand = WebPanelMethodCommand.GetLocationCommandExtension(this, pControlType, pControlName);
                    lStbResult = new StringBuilder();
                    lIsHttp = this.KBObject.IsGeneratedAsWebTransactionPanel;
                    this.AppendComponentCondition(lStbResult, lLocationCommand, pControlName);
                    this.AppendComponentAction(lLocationCommand, Action.Refresh, lStbResult, lIsHttp, pHook, pControlType, pPrefix);
                    this.AppendEnds(lStbResult);
                    this.AppendEndCondition(lStbResult);
                    return lStbResult.ToString();
            }

            // Reached only for control types other than WebComponent and Grid, since both of those
            // cases return from inside the switch.
            return string.Empty;
        }

		// Copies the lazy traversal into a new List. This runs the whole walk at once and gives
		// the caller a list it can index or change without affecting the node tree.
		public List<ActionNode> GetAllWebFormActionFlows()
		{
			return new List<ActionNode>(GetActionFlowsRecursive());
		}

        // Walks the tree depth-first using an explicit stack instead of recursion, yielding each
        // node that is an ActionNode. Children are pushed whether or not their parent matched, so
        // ActionNodes nested under other ActionNodes are also returned. Because a stack pops the
        // last child pushed, siblings come out in reverse order. For example, if this node has
        // children A then B, B and its subtree are visited before A. The walk runs only while the
        // result is enumerated.
        private IEnumerable<ActionNode> GetActionFlowsRecursive()
        {
            ActionNode eventNode = null;
            Stack<BaseDesignerNode> queue = new Stack<BaseDesignerNode>();
            // The walk starts at this node itself, so it is also tested against ActionNode before
            // its children are examined.
            queue.Push(this);
            while (queue.Count > 0)
            {
                BaseDesignerNode node = queue.Pop();
                if (node is ActionNode)
                {
                    eventNode = (ActionNode)node;
                    yield return eventNode;
                }
                // Children are pushed after the current node has been yielded. Each node therefore
                // comes before everything below it, in pre-order.
                foreach (BaseDesignerNode child in node.Children)
                {
                    queue.Push(child);
                }
            }
        }
        #endregion
		#region Commands
		// Yields the eight designer commands in a fixed order, which is also the order a consumer
		// that keeps it will show them in. Because this is an iterator, each new enumeration
		// creates fresh command instances rather than reusing earlier ones.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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
		#region Other
		// Returns a GridGenerator for the wizard entity's attribute, or null when the entity or
		// its attribute is null, or when the attribute has neither a table nor an entity that
		// meets the Source condition below. The table path is checked first, so an attribute with
		// both a table and an entity always takes the table path.
		private IGridGenerator ConfigureDatabase(WizardEntity pWizEntity)
		{
			if (pWizEntity != null)
			{
				if (pWizEntity.Attribute != null)
				{
					if (pWizEntity.Attribute.Table != null)
					{
                        // The model defaults to KBModel.Instance when the table carries none. This
                        // guarantees that Helper.GetTrnAttribute always receives a model
                        // reference, which it gets by ref.
                        KBModel lModel;
                        if (pWizEntity.Attribute.Table.Model == null)
                        {
                            lModel = KBModel.Instance;
                        }
                        else
                        {
                            lModel = pWizEntity.Attribute.Table.Model;
                        }

                        // The generator is built from the table, the transaction attribute
                        // resolved from the model, the original attribute, and this node as its
                        // owner.
                        return new GridGenerator(pWizEntity.Attribute.Table, Helper.GetTrnAttribute(pWizEntity.Attribute, ref lModel),pWizEntity.Attribute, this);
                    }
					else if (pWizEntity.Attribute.Entity != null && (int)pWizEntity.Attribute.Entity.Source == 3)
					{
                        KBModel lModel; 
                        // In this branch the fallback reads the attribute's own Model rather than
                        // a table's model, because there is no table to read one from.
                        if (pWizEntity.Attribute.Model == null)
                        {
                            lModel = KBModel.Instance;
                        }
                        else
                        {
                            lModel = pWizEntity.Attribute.Model;
                        }
                        // Same construction as the table path, except that the entity takes the
                        // table's place as the generator's first argument.
                        return new GridGenerator(pWizEntity.Attribute.Entity, Helper.GetTrnAttribute(pWizEntity.Attribute, ref lModel),pWizEntity.Attribute, this);
					}
				}
			}
			// Reached when any of the null checks above fails, or when the attribute has no table
			// and its entity is missing or does not have Source 3.
			return null;
		}
		#endregion
	}
}
