/*
 * Builds fragments of generated event code for a web form node by appending text to a
 * StringBuilder that the caller owns. The fragments cover grid paging resets, restoring
 * multiple-selection items from XML, hiding and showing run-time columns, toggling the conditional
 * confirm table, initializing combos, running security checks and initializing actions for the
 * Start event. Each helper appends nothing when its condition fails, so callers can run them one
 * after another without checks of their own. Every statement this code writes itself starts with a
 * line break, while text returned by Initialize calls is appended unchanged. Control and variable
 * names are looked up through GetControl and GetVariableName by their declared keys, not written
 * in literally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Util;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Storage;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Enums;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Library;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.UI.Control;
using DesignerResources = Jalnora.SELDAZO.ObjectDesigner.Resources.DesignerResources;
using LanviRa.Utils;
using static Jalnora.SELDAZO.Common.Library.Requires;
using static Jalnora.Common.Resources.StringUtil;
using static LanviRa.Utils.SELDAZOStringUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node which defines a WebPanel object. A WebPanel object has its own layout, with header, content and footer area.
	/// See the SELDAZO.WebPanel_PropertyCategories for more information.
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
	CaptionProperties = "Title")]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Confirm_Hidden_ActionsTable", true)]
	[MethodDef("ConfirmYes", default(MethodType_Enum), default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", default(MethodType_Enum), default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("Start", default(MethodType_Enum), MethodVisibilityType_Enum.InternalMethod, "Start", false)]
	[MethodDef("Refresh", default(MethodType_Enum), MethodVisibilityType_Enum.InternalMethod, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Client, MethodVisibilityType_Enum.UserMethod, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Client, MethodVisibilityType_Enum.UserMethod, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Client, MethodVisibilityType_Enum.UserMethod, "'U_OpenPage'", false)]
	[MethodDef("GlobalWizardConfirm", default(MethodType_Enum), default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.UserMethod, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_UC", true)]
	[MethodDef("PopOverClearComponent", default(MethodType_Enum), MethodVisibilityType_Enum.InternalMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", default(MethodType_Enum), MethodVisibilityType_Enum.InternalMethod, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), default(ControlVisibilityType_Enum), "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternalVariableOnly, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InternalVariableOnly, "Window", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternalVariableOnly, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalVariableOnly, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalVariableOnly, "HttpRequest", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.NotInternal, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalVariableOnly, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalVariableOnly, "GridStateFilterValue", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalVariableOnly, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalVariableOnly, "GridColumn", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NotInternal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalVariableOnly, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NotInternal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalVariableOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternalVariableOnly, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternalVariableOnly, "PopOverControlsItem", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalVariableOnly, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalVariableOnly, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalVariableOnly, "WizardItemIndex", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NotInternal,"ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalVariableOnly,"ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalVariableOnly,"ConfirmMessage", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InternalVariableOnly,"WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalVariableOnly,"WizardStepCompleted", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NotInternal, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.NotInternal, "InCollection", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalVariableOnly, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalVariableOnly, "FoundColumn", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternalVariableOnly,"PopOverSelectedUrl", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.NotInternal, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotInternal, "ActivityListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalVariableOnly, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalVariableOnly, "ServerDateVariable", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InternalVariableOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InternalVariableOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalVariableOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternalVariableOnly, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalVariableOnly, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalVariableOnly, "GridColumnSelectedByDefault", true)]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands
		, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview
		, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		#region ISelectWebFormGenerator Members
		// Emits the paging refresh for a grid: an optional reset of the load counter and next-page
		// flag, followed by a Do call to the grid's paging-update routine.
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Both conditions must hold, so a grid without a base table or with paging turned off
			// gets no paging code, and the builder is left unchanged.
			if (baseGridNode.PagingType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging)
			{
				// When the grid loads all rows, the counter and flag are not reset, but the Do
				// call below is still emitted for it.
				if (!baseGridNode.LoadAll)
				{
					// Each generated statement starts with a leading line break here, as does
					// the Do line below.
					sb.Append("\r\n&" + baseGridNode.LoadCount + "= 0");
					sb.Append("\r\n&" + baseGridNode.HasNextPage + "= False");
				}
				// UpdatePagingControls supplies the routine name, so a result of UpdPaging gives a
				// new line holding "Do UpdPaging".
				sb.AppendFormat("\r\nDo {0}", baseGridNode.UpdatePagingControls());
			}
		}

		// Emits a statement that rebuilds the grid's multiple-selection collection from its
		// serialized XML variable.
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The type test also fails on a null result, so grids with no multiple-selection node
			// emit nothing. GetMultipleSelectionNode is called again for each property below.
			if (baseGridNode.GetMultipleSelectionNode() is MultipleSelectionNode)
			{
				// With Items named Sel and XMLItems named SelXml, this writes
				// "&Sel.FromXml(&SelXml)".
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.GetMultipleSelectionNode().Items, baseGridNode.GetMultipleSelectionNode().XMLItems);
			}
		}

		// Emits a Do call to the grid's hide/show-columns routine, but only when the grid has
		// run-time column selection and at least one column can be hidden.
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
		{
			IEnumerable<AttributeNode> hideableAttributes;
			IEnumerable<VariableNode> hideableVariables;
			IEnumerable<SDTVariableNode> hideableSDT;
			// Only a GridNode with RunTimeSelection set continues, and every other BaseGridNode
			// subtype returns here, so the cast on the next line is reached only for a GridNode.
			if (!(baseGridNode is GridNode && ((GridNode)baseGridNode).RunTimeSelection))
				return;
			((GridNode)baseGridNode).GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDT);
			// When no column of any kind can be hidden, the hide/show routine would have nothing
			// to act on, so no call is emitted.
			if (hideableAttributes.IsEmpty() && hideableVariables.IsEmpty() && hideableSDT.IsEmpty())
				return;
			sb.AppendFormat("\r\nDo {0}", baseGridNode.HideShowColumns());
		}
		#endregion

		#region ConditionalConfirm

		/// <summary>
		/// Append conditional confirm variables initialization code.
		/// </summary>
	  
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			// Nothing is emitted unless the form uses conditional confirmation, so forms without
			// it carry no references to the confirm table or its variables.
			if (HasConditionalConfirm())
			{
				// The generated If tests the ConfirmationRequired flag at run time. When the flag
				// is True, the confirm table is shown and the ConfirmationSubId variable is
				// hidden; otherwise the Else branch below hides the table.
				sb.AppendFormat("\r\nIf &{0} = True", GetVariableName("ConfirmationRequired"));
				sb.AppendFormat("\r\n\t{0}.Visible = True", this.GetControl("TableConditionalConfirm"));		
				sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableName("ConfirmationSubId"));
				sb.Append("\r\nElse");
				// The Else branch only hides the table and leaves the visibility of
				// ConfirmationSubId as it is.
				sb.AppendFormat("\r\n\t{0}.Visible = False", this.GetControl("TableConditionalConfirm"));
				sb.Append("\r\nEndIf");
			}
		}
		#endregion
	
		#region Combo functions

		/// <summary>
		/// Include calls to the Combo.Initialize() method in the SDT initialization code.
		/// </summary>
		/// <param name="sb">SDT initialization parameter.</param>
		protected void CodeInitializeComboActions(StringBuilder sb)
		{
			// The XPath ".//Combo" selects Combo elements at any depth below this node, and each
			// one is treated as a ComboNode by the foreach cast.
			foreach(ComboNode combo in this.SelectElements(".//Combo"))
			{
				// Combos for which Search_Actions returns true are skipped, and only the remaining
				// ones receive Refresh-event initialization here.
				if(!Search_Actions(combo))
				{
					// The combo's Initialize builds the code text with an empty first argument,
					// the Refresh event, an empty third argument and null, and that text is
					// appended unchanged.
					sb.Append(combo.Initialize("", Event_Type.Refresh, "", null));
				}
			}
		}
		#endregion

		#region  Security
		
		/// <summary>
		/// Code related to launch the security checks.
		/// </summary>
		/// <param name="sb"></param>
		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			// prefix and suffix receive the code that surrounds the authorization call, and
			// deepSearchLevel is filled by the call but not read in this method.
			string prefix, suffix;
			int deepSearchLevel;
			// The security check is requested for the whole document (an empty name with
			// Control_Type.Document). When GetSecurityCode returns false, no security code is
			// emitted at all.
			if(this.GetSecurityCode("", Control_Type.Document, out prefix, out suffix, out deepSearchLevel))
			{
                // The generated code creates a fresh activity list before the prefix runs. The
                // prefix can then add activities to it before SELDAZOIsAuthorizedActivityList is
                // called with that list.
                sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", GetVariableName("ActivityList"));
				// The prefix must come after the list is created and before the authorization
				// call, because it works on the list passed to SELDAZOIsAuthorizedActivityList.
				sb.AppendFormat("\r\n{0}", prefix);
                // The same ActivityList variable is passed by name, so the call receives the
                // activities that the prefix added.
                sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetVariableName("ActivityList"));
                // The suffix follows the call, so it runs after the authorization result is known.
                sb.AppendFormat("\r\n{0}", suffix);
			}
		}

   		// Appends Start-event initialization code for every Action element and then for every
   		// Actions element below this node, in that order.
   		protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
		{
			// ".//Action" matches only elements named exactly Action, so Actions groups are not
			// included here and are handled by the second loop.
			foreach(IInitialize iAction in this.SelectElements(".//Action"))
			{
				// Each Initialize call gets an empty first argument, the Start event and two
				// nulls, and its returned text is appended without an added line break.
				sb.Append(iAction.Initialize("", Event_Type.Start, null, null));
			}
			// This loop runs after the Action loop, so the code for Actions groups always follows
			// the code for single actions.
			foreach(IInitialize iActions in this.SelectElements(".//Actions"))
			{
				sb.Append(iActions.Initialize("", Event_Type.Start, null, null));
			}
		}
		#endregion
	}

}
