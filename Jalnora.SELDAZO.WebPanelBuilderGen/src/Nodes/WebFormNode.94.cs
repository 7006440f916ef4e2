/*
 * Writes fragments of generated event code into a caller-supplied StringBuilder for the root
 * web-form designer node. The fragments cover an authorization check, per-grid start-up settings,
 * initialization of attributes, variables and multiple-selection columns, paging-control refresh
 * and restoring multiple-selection items. No method here returns a value; each appends to the same
 * builder, so the text comes out in the order the methods are called. They walk the node tree
 * through SelectGrids and XPath-style SelectElements queries and hand each found node to per-node
 * helpers such as VariableAttributeInitCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.WebFormResources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VisualComponents;
using Artech.Udm.Framework;
using Artech.Udm.Framework.ComponentModel;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes list the controls, events and variables
	// this node declares, each with a key, a visibility kind and the name used in generated code;
	// some names, such as SELDAZOFilterValuesSDT_{InternalName}, hold a placeholder in braces.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CustomMethod_Repleaceable, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.CustomMethod_Repleaceable, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserMethod, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserMethod, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.CustomMethod_Repleaceable, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserMethod, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.RefToNonEditableNode, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.RefToNonEditableNode, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.RefToNonEditableNode, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.RefToNonEditableNode, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.RefToNonEditableNode, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.RefToNonEditableNode, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.RefToNonEditableNode, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.RefToNonEditableNode, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.RefToNonEditableNode, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RefToNonEditableNode, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RefToNonEditableNode, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.RefToNonEditableNode, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.RefToNonEditableNode, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RefToNonEditableNode, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.RefToNonEditableNode, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.RefToNonEditableNode, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RefToNonEditableNode, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.CustomMethod_Repleaceable, MethodVisibilityType_Enum.External, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserMethod, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.RefToNonEditableNode, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.CustomMethod_Repleaceable, MethodVisibilityType_Enum.External, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.RefToNonEditableNode, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.RefToNonEditableNode, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.RefToNonEditableNode, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.RefToNonEditableNode, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.RefToNonEditableNode, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.RefToNonEditableNode, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.RefToNonEditableNode, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.RefToNonEditableNode, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.RefToNonEditableNode, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.RefToNonEditableNode, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		#region Methods / Functions


		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendMainObjectSecurityCode(StringBuilder sb)
		{

			// If entity, transaction and activity names are all null or empty, nothing is
			// appended, so such pages get no authorization block at all.
			if (!string.IsNullOrEmpty(this.ActivityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.EntityName))
			{
				// Emits a generated-code check that calls SELDAZOIsAuthorizedActivityName with
				// entity, transaction, activity type and activity name; when it returns False the
				// page calls SELDAZONotAuthorized with the same values. Names are emitted as
				// !"..." literals; a double quote inside any name would break the generated
				// string.
				sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + this.EntityName + "\",!\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\" , &PgmName) = False)");
				sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", \"" + this.ActivityName + "\", &PgmName)");
				// Closes the If opened above; AppendLine ends each of the three lines with a
				// newline, so following code starts on a fresh line.
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// Appends the code that initializes every grid of the form
		/// </summary>
		/// <param name="sb"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// Both locals start as null so the finally block can tell whether the enumerator was
			// ever obtained.
			WebPanelDesignerSettings properties = null;

			IEnumerator<BaseGridNode> lstGrids = null;

			// The settings come from the designer part; the cast throws InvalidCastException if
			// Part is not a FormDesignerPart, before any grid is visited.
			properties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// The enumerator is walked by hand inside try/finally, which disposes it even when
			// building code for a grid throws, just as a foreach would.
			lstGrids = this.SelectGrids().GetEnumerator();

			try
			{
				while (lstGrids.MoveNext())
				{
					BaseGridNode baseGridNode = lstGrids.Current;

					// Back-color style and grid-settings panel lines are only emitted for the Html
					// generator; the paging, reload, actions and select-all steps below run for
					// every generator.
					if (this.WebFormGenerator == WebFormGenerators_Enum.Html)
					{
						sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", baseGridNode.GetControlName("Grid"), 3));
						if (baseGridNode.HasGridSettings())
						{
							// The settings content table is emitted as hidden at start, so the
							// panel begins closed.
							sb.Append("\r\n" + baseGridNode.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
							if (!string.IsNullOrEmpty(properties.GridSettingsLabelSuffix))
							{
								// The caption is written only when a suffix is set, even if a
								// caption exists; with caption Settings and suffix (x) the line
								// reads GridSettingsLabel.Caption = "Settings" + !" (x)", the
								// suffix literal gaining a leading space.
								sb.Append("\r\n" + baseGridNode.GetControlName("GridSettingsLabel") + ".Caption = \"" + properties.GridSettingsLabelCaption + "\" + !\" " + properties.GridSettingsLabelSuffix + "\"");
							}
						}
					}

					// Defaults the grid's CurrentPage variable to 1 when it is empty, so a page
					// restored from earlier state keeps its page number.
					sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetVariableName("CurrentPage"));
					sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetVariableName("CurrentPage"));
					sb.Append("\r\nEndIf");

					BaseGridNode.GridType_Enum grilltype = baseGridNode.GridType;
					// default(GridType_Enum) is the enum member with value 0; grids of that type
					// or WithoutBaseTable get their Reload variable set to True.
					if (grilltype == default(BaseGridNode.GridType_Enum) || grilltype == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetVariableName("Reload"));
					}

					ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();
					// Refreshing panel actions is emitted only if the grid has an Actions child
					// with at least one child and the grid is not read-only.
					if (actionsNode != null && actionsNode.Children.Count > 0 && !baseGridNode.IsReadOnly())
					{
						sb.Append(string.Format("\r\nDo {0}", baseGridNode.GetMethodName("RefreshGridPanelActions")));
					}

					// Only GridNode instances get the select-all header; other BaseGridNode kinds
					// skip this block.
					if (baseGridNode is GridNode)
					{
						bool hasMultirrow, canLoad, loadsFirstPage;
						// HasMultirrow fills all three out values, but only canLoad is used here.
						baseGridNode.HasMultirrow(out hasMultirrow, out canLoad, out loadsFirstPage);

						if (canLoad && !baseGridNode.IsReadOnly())
						{
							sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetVariableName("ItemSelected"));
							// {0} is used twice, for the column variable and inside the script
							// call; {1} is string.Empty, so the class attribute is empty. For
							// variable V the title becomes !'<input name="allbox" type="checkbox"
							// onClick="checkallgrid(event,' + !"'V'" + !');" class="" >'.
							sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetVariableName("ItemSelected"), string.Empty);
						}
					}
				}
			}
			finally
			{
				// Guards against the enumerator never being assigned if an exception came before
				// GetEnumerator returned.
				if (lstGrids != null)
				{
					lstGrids.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// ".//MultipleSelection" matches descendants at any depth; foreach casts each match to
			// MultipleSelectionNode and throws InvalidCastException if one is of another type. The
			// overload taking a node writes each node's code.
			foreach (MultipleSelectionNode multipleSelectionNode in SelectElements(".//MultipleSelection"))
			{
				AppendMultipleSelectionInitializationCode(multipleSelectionNode, sb);
			}
		}

		/// <summary>
		/// Appends all the code needed to initialize all attributes defined at event start
		/// </summary>
		/// <param name="sb"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{

			// Starts the block on a new line so its first statement is not joined to whatever the
			// builder already ends with.
			sb.AppendLine();
			// Each Attribute node anywhere under the form gets its init code in document order;
			// foreach throws if a match is not an AttributeNode.
			foreach (AttributeNode attributeNode in this.SelectElements(".//Attribute"))
			{
				this.VariableAttributeInitCode(attributeNode, sb);
			}
		}

		/// <summary>
		/// Appends all the code needed to initialize all variables defined at event start
		/// </summary>
		/// <param name="sb"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{

			// Starts the block on its own line, as in the attribute initializer above.
			sb.AppendLine();
			// All plain Variable nodes are handled before any SDTVariable node, so in the output
			// plain variables are initialized first.
			foreach (VariableNode variableNode in this.SelectElements(".//Variable"))
			{
				this.VariableVariableInitCode(variableNode, sb);
			}
			// SDT variables use their own helper; a form without such nodes adds nothing after the
			// plain variables.
			foreach (SDTVariableNode sDTVariableNode in this.SelectElements(".//SDTVariable"))
			{
				this.SDTVariableVariableInitCode(sDTVariableNode, sb);
			}
		}



		/// <summary>
		/// Appends the code for updating some controls regarding pagination support
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="baseGridNode"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{

			// Paging code is emitted only for grids with a base table that also have paging; any
			// other grid adds nothing.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging())
			{
				// When the grid does not keep state, the load counter and next-page flag are reset
				// before the paging controls are updated, so they reflect a fresh first load.
				if (!baseGridNode.KeepState())
				{
					sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
					sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
				}
				// The leading \r\n puts Do on its own line whether or not the reset lines were
				// written.
				sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
			}
		}


		/// <summary>
		/// Update the variable that stores the multi selection result (if there is one).
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="baseGridNode"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Only a multiple-selection column needs its items restored; a single-selection column
			// or no selection column adds nothing.
			if (baseGridNode.SelectionColumn() is MultipleSelectionNode)
			{
				// Emits a FromXml call that rebuilds the column's Items collection from its
				// XMLItems variable, the serialized selection.
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.SelectionColumn().GetVariableName("Items"), baseGridNode.SelectionColumn().GetVariableName("XMLItems"));
			}
		}
		#endregion
	}
}
