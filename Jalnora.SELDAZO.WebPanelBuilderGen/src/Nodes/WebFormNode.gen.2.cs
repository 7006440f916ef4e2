/*
 * Builds the initialization code text for the web form's grids and paging controls and appends it
 * to a caller-supplied StringBuilder. CodeGridsInitialization walks every grid that SelectGrids
 * returns and writes one block of code per grid: designer-setting assignments, a call that
 * refreshes actions or multiple-selection code, and a call to the grid's standard-actions
 * subroutine. After the loop it adds at most one focus call for the exclusive filter.
 * AppendMultipleSelectionInitializationCode collects code from every MultipleSelection element
 * under the form. The attribute and variable methods pass the builder to the matching Build_
 * method, and CodeUpdatePagingControls writes paging-reset code for a single grid.
 */
#pragma warning disable 169       // Field is never assigned to
#pragma warning disable 618,612,414
#region 

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Artech.Core;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Errors;
using Artech.Udm.Framework.Nodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.LayoutEngines.Web;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validation;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlsDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.K2BCommonRest;
using Jalnora.SELDAZO.Common.DesignPatterns.ORMPatternClasses;
using Jalnora.SELDAZO.Common.Dialogs;
using Jalnora.SELDAZO.Common.LayoutEngines.Web;
using Jalnora.SELDAZO.Common.CollectionClasses;
using Jalnora.SELDAZO.Common.WorkWithHelpers;
using Jalnora.SELDAZO.Common.FilterHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CollectionClasses.GeneXus;
using Jalnora.SELDAZO.Common.CollectionClasses.K2B;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes 
{ 
	#region Partial class
	/// <summary>
	/// UDM Spec: WebForm
	/// </summary>
	[NodeDefinition( "WebForm" , false, "LanviRa.Resources.Icons, WebPanel",typeof(Icons),
         InternalNameVisible=false, CaptionProperties="Title")]
	[ControlDef( "Confirm_Hidden_ActionsTable" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "Confirm_Hidden_ActionsTable" , true)]
	[ControlDef( "ContextHelpUserControl" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "ContextHelpUserControl" , true)]
	[ControlDef( "ButtonConfirmYes" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "I_ButtonConfirmYes" , true)]
	[ControlDef( "LineSeparatorUserControl" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "LineSeparatorUserControl" , true)]
	[ControlDef( "TableConditionalConfirm" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "TableConditionalConfirm" , true)]
	[ControlDef( "PopOverSection" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "PopOver_Section" , true)]
	[ControlDef( "Section_CondConf_DialogInner" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "Section_CondConf_Dialog_Inner" , true)]
	[ControlDef( "PopOverUserControlName" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "PopOver_UC" , true)]
	[ControlDef( "PopOverWebComponent" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "PopOver_WC" , true)]
	[ControlDef( "Table_LineSeparator_ContextHelp_Container" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "Table_LineSeparator_ContextHelp_Container" , true)]
	[ControlDef( "ButtonConfirmNo" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "I_ButtonConfirmNo" , true)]
	[ControlDef( "Section_CondConf_Dialog" , ControlType_Enum.Control , ControlVisibilityType_Enum.None , "Section_CondConf_Dialog" , true)]
	[VariableDef( "GridState" , VariableVisibilityType_Enum.ServerProperty , "GridState" , true)]
	[VariableDef( "ContextualHelpControlsList" , VariableVisibilityType_Enum.ServerProperty , "ControlsList" , true)]
	[VariableDef( "ConfirmationSubId" , VariableVisibilityType_Enum.ServerProperty , "ConfirmationSubId" , true)]
	[VariableDef( "ActivityList" , VariableVisibilityType_Enum.ServerProperty , "ActivityList" , true)]
	[VariableDef( "ActivityListItem" , VariableVisibilityType_Enum.ServerProperty , "ActivityListItem" , true)]
	[VariableDef( "MultiRowCurrentIndex" , VariableVisibilityType_Enum.ServerProperty , "MultiRowCurrentIndex" , true)]
	[VariableDef( "InCollection" , VariableVisibilityType_Enum.ServerProperty , "InCollection" , true)]
	[VariableDef( "LineSeparatorControlsList" , VariableVisibilityType_Enum.ServerProperty , "LineSeparatorControlsList" , true)]
	[VariableDef( "LineSeparatorControlsListItem" , VariableVisibilityType_Enum.ServerClientProperties , "LineSeparatorControlsListItem" , true)]
	[VariableDef( "ActivityLogProperties" )]
	[VariableDef( "ActivityLogProperty" )]
	[VariableDef( "WizardItemIndex" , VariableVisibilityType_Enum.ServerClientProperties , "WizardItemIndex" , true)]
	[VariableDef( "WizardMainSDT" , VariableVisibilityType_Enum.ServerClientProperties , "WizardMainSDT" , true)]
	[VariableDef( "WizardItemInCollection" , VariableVisibilityType_Enum.ServerClientProperties , "WizardItemInCollection" , true)]
	[VariableDef( "PopOverControlsSDT" , VariableVisibilityType_Enum.ServerClientProperties , "PopOverControls" , true)]
	[VariableDef( "GridColumns" , VariableVisibilityType_Enum.ServerClientProperties , "GridColumns" , true)]
	[VariableDef( "CurrentColumn" , VariableVisibilityType_Enum.ServerClientProperties , "CurrentColumn" , true)]
	[VariableDef( "FoundColumn" , VariableVisibilityType_Enum.ServerClientProperties , "FoundColumn" , true)]
	[VariableDef( "PopOverControlsSDTItem" , VariableVisibilityType_Enum.ServerClientProperties , "PopOverControlsItem" , true)]
	[VariableDef( "PopOverSelectedUrl" , VariableVisibilityType_Enum.ServerClientProperties , "PopOverSelectedUrl" , true)]
	[VariableDef( "TrnContextAtt" , VariableVisibilityType_Enum.ServerClientProperties , "TrnContextAtt" , false)]
	[VariableDef( "GridStateKey" , VariableVisibilityType_Enum.ServerClientProperties , "GridStateKey" , true)]
	[VariableDef( "TrnContext" , VariableVisibilityType_Enum.ServerClientProperties , "TrnContext" , false)]
	[VariableDef( "Window" , VariableVisibilityType_Enum.ServerClientProperties , "Window" , false)]
	[VariableDef( "Message" , VariableVisibilityType_Enum.ServerClientProperties , "Message" , false)]
	[VariableDef( "WizardData" , VariableVisibilityType_Enum.ServerClientProperties , "WizardData" , true)]
	[VariableDef( "StepCompleted" , VariableVisibilityType_Enum.ServerClientProperties , "WizardStepCompleted" , true)]
	[VariableDef( "ServerNowVariable" , VariableVisibilityType_Enum.ServerClientProperties , "ServerNowVariable" , true)]
	[VariableDef( "GridStateFilterValue" , VariableVisibilityType_Enum.ServerClientProperties , "GridStateFilterValue" , true)]
	[VariableDef( "ServerDateVariable" , VariableVisibilityType_Enum.ServerClientProperties , "ServerDateVariable" , true)]
	[VariableDef( "ConfirmMessage" , VariableVisibilityType_Enum.ServerClientProperties , "ConfirmMessage" , true)]
	[VariableDef( "HttpRequest" , VariableVisibilityType_Enum.ServerClientProperties , "HttpRequest" , false)]
	[VariableDef( "GridColumn" , VariableVisibilityType_Enum.ServerClientProperties , "GridColumn" , true)]
	[VariableDef( "K2BFilterValuesSDT" , VariableVisibilityType_Enum.ServerClientProperties , "K2BFilterValuesSDT_{InternalName}" , true)]
	[VariableDef( "SelectedByDefault" , VariableVisibilityType_Enum.ServerClientProperties , "GridColumnSelectedByDefault" , true)]
	[VariableDef( "AttributeName" , VariableVisibilityType_Enum.ServerClientProperties , "AttributeName" , true)]
	[VariableDef( "ColumnTitle" , VariableVisibilityType_Enum.ServerClientProperties , "ColumnTitle" , true)]
	[VariableDef( "K2BFilterValuesSDTItem" , VariableVisibilityType_Enum.ServerClientProperties , "K2BFilterValuesSDTItem_{InternalName}" , true)]
	[MethodDef( "Refresh" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.ServerSide|MethodVisibilityType_Enum.Public , "Refresh" , false)]
	[MethodDef( "OpenPage" , MethodType_Enum.Event , MethodVisibilityType_Enum.ServerSide , "'U_OpenPage'" , false)]
	[MethodDef( "Start" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.ServerSide|MethodVisibilityType_Enum.Public , "Start" , false)]
	[VariableDef( "MultipleFilterItem" , VariableVisibilityType_Enum.ServerClientProperties , "MultipleFilterItem_{InternalName}" , true)]
	[VariableDef( "ConfirmationRequired" , VariableVisibilityType_Enum.ServerClientProperties , "ConfirmationRequired" , true)]
	[VariableDef( "ContextualHelpControlsListItem" , VariableVisibilityType_Enum.ServerClientProperties , "ControlsListItem" , true)]
	[MethodDef( "ConfirmYes" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.None , "'ConfirmYes'" , true)]
	[MethodDef( "PopOverClearComponent" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.ServerSide|MethodVisibilityType_Enum.Public , "PopOver_UC.ClearComponent" , true)]
	[MethodDef( "GlobalWizardConfirm" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.None , "GlobalEvents.K2B_WizardConfirm" , true)]
	[MethodDef( "UserWizardConfirm" , MethodType_Enum.Event , MethodVisibilityType_Enum.ServerSide , "'U_WizardConfirm'" , true)]
	[MethodDef( "StartPage" , MethodType_Enum.Event , MethodVisibilityType_Enum.ServerSide , "'U_StartPage'" , false)]
	[MethodDef( "RefreshPage" , MethodType_Enum.Event , MethodVisibilityType_Enum.ServerSide , "'U_RefreshPage'" , false)]
	[MethodDef( "PopOverActivateComponent" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.ServerSide|MethodVisibilityType_Enum.Public , "PopOver_UC.ActivateComponent" , true)]
	[MethodDef( "ConfirmNo" , MethodType_Enum.SubroutineRaw , MethodVisibilityType_Enum.None , "'ConfirmNo'" , true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
				IMethodsGenerator,
				IWebFormGenerator,
				IRulesGenerator,
				IGetCommands,
				INodeGetDefaultValue,
    		IAbstractWebFormGenerator,
    		ISelectWebFormGenerator,
    		INodeIsVisibleProperty,
    		ILanviRaPreview,
    		Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
    		IDynamicVariablesGenerator,
       	IPopOverGenerator ,
       	IForm
	{
		#region Appended Nodes for GridNode
		// Branch order matters. A master page whose SelfRefresh is Never emits only the
		// LoadOnStart code for each grid and skips all settings-driven code, even when IsSDPanel
		// is also true. Every other step in the loop runs for every grid, whichever branch was
		// taken.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
            // Settings are loaded only for SD panels. When they are absent, settings stays null,
            // the settings block is skipped, and the grid still gets its actions and
            // standard-actions code.
            WebPanelDesignerSettings settings = null;
            
            if (IsSDPanel)
            {
                settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
            }

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (IsMasterPage && SelfRefresh == Jalnora.SELDAZO.ObjectDesigner.Interop.SelfRefresh_Enum.Never)
                {
                    // The grid's local LoadOnStart boolean property writes its own code into the
                    // builder.
                    grid.GetPropertyValueLocalBoolean("LoadOnStart").AppendCode(sb);
                } 
                else if (IsSDPanel && settings != null)
                {
                    // The default title text goes between !" and " unchanged. For example, a
                    // DefaultGridTitle of Orders yields Assign(titleCode, !"Orders") after the
                    // SmartExpression tag line.
                    if (!String.IsNullOrEmpty(settings.DefaultGridTitle))
                    {
                        sb.AppendFormat("{0}\r\nAssign({1}, !\"{2}\")", KB.K2BTag.SmartExpression, grid.GetGridPropertyValue("Title").Code, settings.DefaultGridTitle);                        
                    }

                    // When SelectionColumn is on, two fragments are written. One sets the paging
                    // selectable-options property to 1. The other sets the ItemSelected column
                    // title to the select-all checkbox markup.
                    if (settings.SelectionColumn)
                    {
                        sb.AppendFormat("{0}\r\n{1} = 1", KB.K2BTag.SmartExpression, grid.GetGridPropertyValue("ShowPagingSelectableOptions").Code);
    
                        sb.AppendFormat("{0}\r\nAssign(&{1}.Title, !'<span id=\"_SelectAll\" class=\"Image_Checkbox_Off\"></span>')", KB.K2BTag.SmartExpression, grid.GetGridPropertyValue("ItemSelected").Code);
                    }
    
                    if (!String.IsNullOrEmpty(settings.ActionsHeader))
                    {
                        // The fourth argument is String.Empty, so the generated caption is the
                        // header, a space and an empty string. For example, a header of Actions
                        // gives "Actions" + ' ' +"".
                        sb.AppendFormat("{0}\r\nAssign(&{1}.Caption, \"{2}\" + ' ' +\"{3}\")", KB.K2BTag.SmartExpression,
                                                                                    grid.GetGridPropertyValue("GridSettingsLabel").Code,
                                                                                    settings.ActionsHeader,
                                                                                    String.Empty);
                    }
    
                    // Pagination is compared as the string "1", so null or any other value skips
                    // this block. The generated If/EndIf sets CurrentPage to 1 only when it is
                    // empty, which keeps a page that is already set.
                    if (settings.Pagination == "1")
                    {
                        // AppendLine comes first so that If starts on its own line after whatever
                        // fragment came before it.
                        sb.AppendLine().AppendFormat("If &{0}.IsEmpty()", grid.GetGridPropertyValue("CurrentPage").Code);
                        sb.AppendFormat("\r\n\t&{0} = 1", grid.GetGridPropertyValue("CurrentPage").Code);
                        sb.AppendLine().Append("EndIf");
                    }
                    
                    // Only the presence of a search button caption is checked; the caption text
                    // itself is never written. This fragment uses the Assignment tag, not
                    // SmartExpression.
                    if (!String.IsNullOrEmpty(settings.SearchButtonCaption))
                    {
                        sb.AppendFormat("{0}\r\n&{1} = True", KB.K2BTag.Assignment, grid.GetGridPropertyValue("Reload").Code);
                    }
    
                    // Only GridNode instances have the outer settings table hidden; other
                    // BaseGridNode kinds are left as they are.
                    if (settings.UpperGridSettingsShow == false && grid is GridNode)
                    {
                        sb.AppendLine().Append((grid as GridNode).GetGridSettingsTable("GridSettingsContentOuterTable") + ".Visible = False");
                    }
                }
                
                // A grid that has an ActionsNode child gets an actions refresh call. A grid
                // without one may instead get the form's multiple-selection code.
                ActionsNode actions = grid.GetChildByType<ActionsNode>();
    
                if (actions != null)
                {
                    sb.AppendFormat("{0}\r\nDo {1}", KB.K2BTag.DoCall, (grid as BaseGridNode).GetRefreshGridPanelActionsCallName());
    
                    IEnumerable<IWebFormAction> standardActions = actions.GetStandardActions();
                    // Region visibility updates are invoked only when the grid has at least one
                    // standard action. A null or empty set adds nothing after the refresh call.
                    if (standardActions != null && standardActions.Count() > 0)
                    {
                        grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions.GetStandardActions());
                    }
                }
                else
                {
                    // A scratch builder holds the multiple-selection code so it can be dropped
                    // when it is empty or the grid has no multiple-selection controls. The code is
                    // collected from the whole form, not just this grid. For example, two
                    // action-less grids that both have such controls each receive the same code.
                    StringBuilder aux = new StringBuilder();
                    
                    AppendMultipleSelectionInitializationCode(aux);
                    
                    if ((aux.Length > 0) && grid.HasMultipleSelectionControls())
                    {
                        AppendCode(sb, aux.ToString());
                    }
                }
            
                // Every grid gets a call to its standard-actions initialization subroutine,
                // whichever branch above ran.
                sb.AppendFormat("{0}\r\nDo {1}", KB.K2BTag.DoCall, grid.GetStandardActionsInitializationSubroutine().Name);
                
                // Master link control references exist only for the concrete GridNode type.
                if (grid is GridNode)
                {
                    (grid as GridNode).AppendMasterLinkControlsReferences(sb);
                }
            }

            // Runs once after all grids, not once per grid. It adds a single focus call when the
            // exclusive filter is visible.
            if (this.GetExclusiveFilterVisible())
                sb.AppendLine().Append("Do 'ExclusiveFilterSetFocus'");
		}
	
	// The ".//MultipleSelection" query matches elements at any depth under this form node, and
	// each match appends its own code in the order it is found. With no matches the builder is
	// left unchanged, which the caller treats as nothing to emit.
	private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
	{
		foreach (MultipleSelectionNode muti_selectinNode in this.SelectElements(".//MultipleSelection"))
		{
			muti_selectinNode.AppendMultipliSelectionInitializationCodeToOperate(sb);
		}
	}
	
		#endregion
		#region Node: Attributes
		// Passes the same builder to Build_Attributes, so attribute code lands after whatever the
		// caller has already written.
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			Build_Attributes(sb) ; 
		}

		// Passes the same builder to Build_Variables, so variable code is written in place in the
		// caller's sequence.
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			Build_Variables(sb) ; 
		}

		// Writes nothing unless the grid has paging. Each line begins with "\r\n", so the output
		// always starts on a new line after the existing content.
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
            if (baseGridNode.HasPaging())
            {
                // Grids with a base table delegate the paging update to their own subroutine. Any
                // other grid type gets literal resets instead.
                if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetUpdatePagingControlsSubroutineName());
                }
                else
                {
                    // The name and "= 0" are joined with no space between them. For example, a
                    // property named RecordCount produces &RecordCount= 0, and the next line sets
                    // the has-next-page property to False in the same way.
                    sb.AppendFormat("\r\n&{0}{1}", baseGridNode.GetRecordCountPropertyName(), "= 0");
                    sb.AppendFormat("\r\n&{0}{1}", baseGridNode.GetHasNextPagePropertyName(), "= False");
                }
            }

		}
		#endregion
	}
	#endregion
}
