/*
 * Generates the initialization part of a web form's event source code, appending to a
 * caller-supplied StringBuilder. The text uses &-prefixed variables, If/EndIf blocks and Do
 * subroutine calls. One group of methods walks the form's descendant nodes: grids from
 * SelectGrids(), and multiple-selection, attribute, variable and SDT-variable elements from
 * SelectElements queries. Each node's variable and method names come from its own GetVariableName
 * and GetMethodName. The remaining two methods work on a single grid passed in by the caller.
 * Every method only appends, so the order in which callers invoke them on the shared builder is
 * the order of the generated statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Providers;
using Artech.Common.Framework.Utils;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeGen;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.ExtensionProvider;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Wizard;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Menus;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Dom;
using Jalnora.SELDAZO.ObjectDesigner.Layout.HTML;
using Jalnora.SELDAZO.ObjectDesigner.Layout.HTML.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Providers;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Web;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Web.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Web.MobileControls;
using Jalnora.SELDAZO.ObjectDesigner.QuickTags.Common;
using Jalnora.SELDAZO.ObjectDesigner.QuickTags.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.QuickTags.Interop;
using Jalnora.SELDAZO.ObjectDesigner.QuickTags.Providers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Packages.Editors.UI.Commands;
using Jalnora.SELDAZO.Packages.Editors.UI.IntellisenseProviders;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Analyzer;
using Artech.Udm.Framework.Entities;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Layout.HTML.HTMLAnalyzer;
using Jalnora.SELDAZO.ObjectDesigner.UIDynamicModel;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel;
using CM = Jalnora.SELDAZO.ObjectDesigner.CodeModel.CodeGenerator;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Services;
using Jalnora.SELDAZO.Packages.Editors.UI.MemberEditors;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.CodeGen.NG;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, MethodDef and VariableDef attributes pair a logical key with the name
    // emitted for a control, event, trigger or variable of the form. The three filter-related
    // VariableDefs carry an {InternalName} token in their name, unlike the rest.
    // ActivityLogProperties and ActivityLogProperty use the single-argument VariableDef form.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Trigger, MethodVisibilityType_Enum.SystemGenerated, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.UserModifiable, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Trigger, MethodVisibilityType_Enum.SystemGenerated, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Trigger, MethodVisibilityType_Enum.SystemGenerated, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.UserModifiable, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.UserModifiable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Trigger, MethodVisibilityType_Enum.SystemGenerated, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ContentControl, ControlVisibilityType_Enum.UserModifiable, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserModifiable, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.UserModifiable, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.UserModifiable, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.UserModifiable, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.UserModifiable, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UserModifiable, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UserModifiable, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UserModifiable, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, 
                                                     IWebFormGenerator, 
                                                     IRulesGenerator, IGetCommands, 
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
        /// <summary>
        /// Generate Grids Initialization and Events
        /// </summary>
        /// <param name="sb"></param>
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            this.GetSettingsProperties<WebPanelDesignerSettings>();
            
            // The enumerator is advanced by hand inside try/finally, which behaves like a foreach.
            // It is disposed even when code generation for one grid throws, and grids after the
            // failing one are then not processed.
            IEnumerator<BaseGridNode> grids = this.SelectGrids().GetEnumerator();                       
            try
            {
                while (grids.MoveNext())
                {
                    BaseGridNode grid = grids.Current;

                    // The generated code defaults each grid's CurrentPage variable to 1 when it is
                    // empty, so a freshly opened form starts on the first page. A value already
                    // present, for example one restored from state, is left alone.
                    sb.AppendFormat("\r\nIf &{0}.IsEmpty()", grid.GetVariableName("CurrentPage"));
                    sb.AppendFormat("\r\n\t&{0} = 1", grid.GetVariableName("CurrentPage"));
                    sb.Append("\r\nEndIf");

                    // Only grids of type WithBaseTable or WithoutBaseTable get Reload set to True;
                    // any other grid type skips this line.
                    BaseGridNode.GridType_Enum gridType = grid.GridType;
                    if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable) || (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable))
                    {
                        sb.AppendFormat("\r\n&{0} = True", grid.GetVariableName("Reload"));
                    }

                    // The blank line before the Do keeps the subroutine call from being appended
                    // onto the end of the previous generated statement. The trailing newline from
                    // AppendLine then ends the call.
                    if (grid.MustInitializeStandardActions())
                    {
                        sb.AppendLine();
                        sb.AppendLine("Do " + grid.GetMethodName("StandardActionsInitializationSubroutine"));
                    }

                    // The first branch requires a direct ActionsNode child with at least one
                    // standard action on a grid that is not printed. The else branch is reached
                    // for printed grids, for grids without that child, and for grids whose child
                    // has no standard actions. That branch then asks GetActionsNode() instead of
                    // the direct child.
                    ActionsNode gridActions = grid.GetChildByType<ActionsNode>();
                    if ((gridActions != null) && (gridActions.GetStandardActions().Count() > 0) && !grid.IsPrinted) 
                    {
                        // The call is emitted with a leading \r\n rather than a trailing newline,
                        // so it starts on its own line after whatever was appended before.
                        sb.Append(string.Format("\r\nDo {0}", grid.GetMethodName("RefreshGridPanelActions")));
                    }
                    else if (grid.GetActionsNode() != null)
                    {
                        // Here the standard-action list is checked for null and emptiness before
                        // emitting region visibility updates. The helper is then handed a fresh
                        // GetStandardActions() result, not this local.
                        IEnumerable<IWebFormAction> standardActions = grid.GetActionsNode().GetStandardActions();
                        if ((standardActions != null) && (standardActions.Count() > 0))
                        {
                            grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, grid.GetActionsNode().GetStandardActions());
                        }
                    }

                    // Only GridNode instances, not every BaseGridNode, that have multiple
                    // selection and are not printed get a select-all checkbox in the ItemSelected
                    // column title.
                    if ((grid is GridNode) && grid.HasMultipleSelection() && !grid.IsPrinted)
                    {
                        // TitleFormat is set to 1 immediately before the Title assignment, because
                        // the title below is HTML markup rather than plain text.
                        sb.AppendFormat("\r\n&{0}.TitleFormat = 1", grid.GetVariableName("ItemSelected"));
                        // {0} is used twice and {1} is string.Empty, so the checkbox's class
                        // attribute is always empty. For an ItemSelected variable named Sel, the
                        // generated expression produces onClick="checkallgrid(event,'Sel');". The
                        // literal quoting mixes ! prefixes with single and double quotes so the
                        // inner 'Sel' survives inside the outer string.
                        sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", grid.GetVariableName("ItemSelected"), string.Empty);
                    }
                }
            }
            finally
            {
                // The null check is defensive: the enumerator was obtained before the try and is
                // only disposed if it was created.
                if (grids != null)
                {
                    grids.Dispose();
                }
            }
        }

        // Visits every descendant matched by .//MultipleSelection at any depth and delegates each
        // one to AppendMultipleSelectionCode. The direct cast throws InvalidCastException if a
        // matched node is not a MultipleSelectionNode.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
			IEnumerator<BaseDesignerNode> multipleSelectionNodesEnumrator = base.SelectElements(".//MultipleSelection").GetEnumerator();
			try
			{
				while (multipleSelectionNodesEnumrator.MoveNext())
				{
					MultipleSelectionNode multipleSelectionNode = (MultipleSelectionNode)multipleSelectionNodesEnumrator.Current;
					AppendMultipleSelectionCode(multipleSelectionNode, sb); 
				}
			}
			finally
			{
				if (multipleSelectionNodesEnumrator != null)
				{
					multipleSelectionNodesEnumrator.Dispose();
				}
			}

        }

        /// <summary>
        /// Generate Attributes' Initialization
        /// </summary>
        /// <param name="sb"></param>
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // A leading blank line separates attribute initialization from whatever the builder
            // already holds.
            sb.AppendLine();

			// The .//Attribute query matches attribute nodes anywhere below this form, not only
			// direct children. Each match must be an AttributeNode, or the cast throws.
			IEnumerator<BaseDesignerNode> attrsEnumerator = base.SelectElements(".//Attribute").GetEnumerator();
			try 
			{
				while (attrsEnumerator.MoveNext())
				{
					AttributeNode attributeNode = (AttributeNode)attrsEnumerator.Current;
					AppendAttributeInitializationCode(attributeNode, sb);
				}
			}
			finally
			{
				if (attrsEnumerator != null)
				{
					attrsEnumerator.Dispose();
				}
			}

        }

        /// <summary>
        /// Generate Variables' Initialization
        /// </summary>
        /// <param name="sb"></param>
        protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// A leading blank line separates variable initialization from the previous generated
			// block.
			sb.AppendLine();

			// Plain variables are processed in a full pass before SDT variables. All
			// plain-variable initialization therefore precedes SDT-variable initialization in the
			// output, whatever their positions in the tree.
			IEnumerator<BaseDesignerNode> disposableVariableNodesEnumerator = base.SelectElements(".//Variable").GetEnumerator();
			try
			{
				while (disposableVariableNodesEnumerator.MoveNext())
				{
					VariableNode variableNode = (VariableNode)disposableVariableNodesEnumerator.Current;
					AppendVariableInitializationCode(variableNode, sb);
				}
			}
			finally
			{
				if (disposableVariableNodesEnumerator != null)
				{
					disposableVariableNodesEnumerator.Dispose();
				}
			}

			// The second pass covers .//SDTVariable nodes and uses its own enumerator and finally
			// block. An exception in the first pass prevents this pass from running.
			IEnumerator<BaseDesignerNode> disposableSDTVariableNodesEnumerator = base.SelectElements(".//SDTVariable").GetEnumerator();
			try
			{
				while (disposableSDTVariableNodesEnumerator.MoveNext())
				{
					SDTVariableNode sdtVariableNode = (SDTVariableNode)disposableSDTVariableNodesEnumerator.Current;
					AppendSDTVariableInitializationCode(sdtVariableNode, sb);
				}
			}
			finally
			{
				if (disposableSDTVariableNodesEnumerator != null)
				{
					disposableSDTVariableNodesEnumerator.Dispose();
				}
			}
        }
        
        /// <summary>
        /// Update Paging Controls
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="baseGridNode"></param>
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
			// Paging code is emitted only for grids with a base table whose grouping properties
			// are consistent; every other grid produces nothing here.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasConsistentGroupingProperties)
			{
				// Virtual grids skip the reset of LoadCount and HasNextPage but still get the
				// UpdatePagingControls call. For a non-virtual grid the output is the LoadCount
				// reset, the HasNextPage reset, a blank line, then the Do line. The blank line
				// appears because AppendLine already ended the previous line before the \r\n
				// prefix.
				if (!IsGridVirtual(baseGridNode))
				{
					sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
					sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
				}
				sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
			}
        }

        /// <summary>
        /// Update Multiple Selection Variables
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="baseGridNode"></param>
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The as-cast yields null both when the grid has no multiple selection and when it is
            // not a MultipleSelectionNode. In either case nothing is appended.
            MultipleSelectionNode multipleSelection = baseGridNode.GetMultipleSelection() as MultipleSelectionNode;
            if (multipleSelection != null)
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", multipleSelection.GetVariableName("Items"), multipleSelection.GetVariableName("XMLItems"));

        }

    }
}
