/*
 * Builds pieces of a generated web panel's start-up and refresh code as plain text, appending
 * statements to a StringBuilder that the caller supplies. No method returns anything, and the
 * builder is the only thing written. The node's own properties (entity, transaction and activity
 * names, generator kind, the part's designer settings) decide which statements appear. Grids come
 * from SelectGrids, and attributes, variables and multiple selections come from descendant nodes
 * found by path; each statement uses names that the node reports through GetControlName,
 * GetVariableName and GetMethodName. Statements land in the builder in the order the caller
 * invokes these methods.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Text;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.WebPanelEvent, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.WebPanelEvent, "'U_StartPage'", false),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.WebPanelEvent, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.WebPanelEvent, "'U_RefreshPage'", false),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true),
	Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.WebPanelEvent, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.WebPanelEvent, "'U_WizardConfirm'", true)
	]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "Window", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "Message", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "InCollection", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "TrnContext", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridState", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "GridStateFilterValue", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "TrnContextAtt", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "GridStateKey", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "HttpRequest", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ConfirmationRequired", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityListItem", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ConfirmMessage", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationSubId", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityList", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "LineSeparatorControlsListItem", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsList", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ControlsListItem", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ServerDateVariable", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "GridColumn", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "SELDAZOFilterValuesSDT_{InternalName}", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ColumnTitle", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "GridColumnSelectedByDefault", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "Refresh", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.WebPanelEvent, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.WebPanelEvent, "'U_OpenPage'", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "MultipleFilterItem_{InternalName}", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "Start", false),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "AttributeName", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "WizardStepCompleted", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "WizardMainSDT", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "ServerNowVariable", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "WizardData", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "WizardItemInCollection", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "GridColumns", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "CurrentColumn", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "WizardItemIndex", true),
    Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalVariable, "FoundColumn", true)
    ]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Appends an If block to the page's start-up code. The block calls SELDAZONotAuthorized
		// when SELDAZOIsAuthorizedActivityName returns False for this page's entity, transaction,
		// activity type and activity. &PgmName is passed to both calls.
		protected void AppendMainObjectSecurityCode(StringBuilder sb)
		{
			// Nothing is emitted only when all three names are empty. If just one or two are
			// empty, the check is still written with empty quoted strings in those places.
			if (String.IsNullOrEmpty(ActivityName) && String.IsNullOrEmpty(TransactionName) && String.IsNullOrEmpty(EntityName))
			{
				return;
			}

			// The placeholders are, in order, entity, transaction, standard activity type and
			// activity name. For example, with entity "Customer", transaction "Customer", type
			// "Display" and activity "WWCustomer" this line becomes If
			// (SELDAZOIsAuthorizedActivityName.Udp(!"Customer",!"Customer",
			// SELDAZOStandardActivityType.Display, !"WWCustomer" , &PgmName) = False).
			string conditionalStatementFormat = "If (SELDAZOIsAuthorizedActivityName.Udp(!\"{0}\",!\"{1}\", SELDAZOStandardActivityType.{2}, !\"{3}\" , &PgmName) = False)";
			// Takes the same four arguments in the same order as the condition, so both calls name
			// the same activity.
			string notAuthorizedSentence = "SELDAZONotAuthorized.Call(!\"{0}\", !\"{1}\", SELDAZOStandardActivityType.{2}, \"{3}\", &PgmName)";

			string conditionalStatement = String.Format(conditionalStatementFormat, EntityName, TransactionName, StandardActivityType, ActivityName);
			sb.AppendLine(conditionalStatement);
			string notAuthorized = String.Format(notAuthorizedSentence, EntityName, TransactionName, StandardActivityType, ActivityName);
			sb.AppendLine(notAuthorized);
			// Closes the If opened at 90, so the two lines above form one complete conditional
			// block in the output.
			sb.AppendLine("EndIf");
		}

		// Writes per-grid start-up statements for every grid returned by SelectGrids, in
		// enumeration order. Each statement starts with "\r\n", so the first one begins on a new
		// line after whatever the builder already holds. The Abstract-generator styling, the
		// CurrentPage default, the Reload flag and the actions refresh apply to any BaseGridNode.
		// The multi-row header checkbox applies only to GridNode instances.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings are read once, before the loop, and shared by every grid. The cast
			// expects Part to be a FormDesignerPart and throws InvalidCastException otherwise.
			WebPanelDesignerSettings webPanelDesignerSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			IEnumerator<BaseGridNode> baseGridNodeEnumerator = this.SelectGrids().GetEnumerator();

			try
			{
				while (baseGridNodeEnumerator.MoveNext())
				{
					BaseGridNode baseGridNode = baseGridNodeEnumerator.Current;

					// Back colour style and grid-settings statements are generated only for the
					// Abstract web form generator. Other generators skip straight to the paging
					// default.
					if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
					{
						sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", baseGridNode.GetControlName("Grid"), 3));

						if (baseGridNode.HasGridSettings)
						{
							// Hides the settings panel's outer table at start-up. This applies
							// only to grids that have grid settings.
							sb.Append(string.Concat("\r\n", baseGridNode.GetControlName("GridSettingsContentOuterTable"), ".Visible = False"));

							// The label caption is written only when CaptionParameters is
							// non-empty, so an empty value leaves the caption as it is.
							if (!string.IsNullOrEmpty(webPanelDesignerSettings.CaptionParameters))
							{
								// Produces a line of the form <label>.Caption = "<Caption>" + !"
								// <CaptionParameters>". For example, Caption "Settings" and
								// CaptionParameters "x" give <label>.Caption = "Settings" + !" x".
								sb.Append(string.Concat(new string[]{"\r\n", (string)baseGridNode.GetControlName("GridSettingsLabel"), ".Caption = \"", (string)webPanelDesignerSettings.Caption, "\" + !\" ", (string)webPanelDesignerSettings.CaptionParameters, "\""}));
							}
						}
					}

					// Sets the grid's current page to 1 when the page variable is empty, and
					// leaves a value it already holds untouched. This is emitted for every grid.
					sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetVariableName("CurrentPage"));
					sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetVariableName("CurrentPage"));
					sb.Append("\r\nEndIf");

					BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
					// Grids fed by session parameters or with no base table get their Reload
					// variable set to True at start-up. WithBaseTable grids do not.
					if (gridType == BaseGridNode.GridType_Enum.WithSessionParameters || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetVariableName("Reload"));
					}

					ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();

					// The Do call is emitted only when an ActionsNode child exists, has at least
					// one child, and the grid has no custom template. A missing or empty actions
					// node produces no call.
					if (actionsNode != null && actionsNode.Children.Count > 0 && !baseGridNode.HasCustomTemplate)
					{
						sb.Append(string.Format("\r\nDo {0}", baseGridNode.GetMethodName("RefreshGridPanelActions")));
					}

					// Grid kinds other than GridNode stop here, so the multi-row header below is
					// never generated for them.
					if (!(baseGridNode is GridNode))
					{
						continue;
					}

					bool flag;
					bool isMultiRowGrid;
					bool flag2;
					// Only the second out value, which reports a multi-row grid, is used. The
					// first and third are ignored.
					baseGridNode.HasMultirrow(out flag, out isMultiRowGrid, out flag2);
					if (isMultiRowGrid && !baseGridNode.HasCustomTemplate)
					{
						// Sets the selection column's TitleFormat to 1 before the title below is
						// assigned.
						sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetVariableName("ItemSelected"));
						// {0} is filled in twice, both as the variable whose Title is set and
						// inside the quoted argument to checkallgrid. {1} is string.Empty, so the
						// class attribute comes out empty. For a variable name N the result is
						// &N.Title = !'<input name="allbox" ... checkallgrid(event,' + !"'N'" +
						// !');" class="" >'.
						sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetVariableName("ItemSelected"), string.Empty);
					}
				}
			}
			finally
			{
				// Disposes the enumerator even if building a grid's text throws, so the loop
				// leaves nothing open.
				if (baseGridNodeEnumerator != null)
				{
					baseGridNodeEnumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// Appends the multiple selection variables initialization code.
		/// </summary>
		/// <param name="sb">The sb.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The ".//MultipleSelection" path selects MultipleSelection elements at any depth
			// below this node. Each match is then cast to MultipleSelectionNode, and the cast
			// throws if a match is of another type.
			IEnumerator<BaseDesignerNode> enumerator = this.SelectElements(".//MultipleSelection").GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					// Each selection node appends its own initialization statements, so the text
					// produced depends entirely on that node's AppendInitializationCode.
					BaseDesignerNode item = enumerator.Current;
					((MultipleSelectionNode)item).AppendInitializationCode(sb);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

/// <summary>
/// Codes the attributes initialization.
/// </summary>
/// <param name="sb">The sb.</param>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
protected void CodeAttributesInitialization( System.Text.StringBuilder sb)
{
// Starts a new line first, so the attribute statements do not join onto whatever text the builder
// already ends with.
sb.AppendLine();

// Every Attribute element at any depth below this node is visited and cast to AttributeNode, and
// each one writes its own initialization code.
IEnumerator<BaseDesignerNode> en = this.SelectElements(".//Attribute").GetEnumerator();

try
{
while (en.MoveNext())
{
BaseDesignerNode element = en.Current;
((AttributeNode)element).AppendInitializationCode(sb);
}
} finally
{
// Releases the enumerator whether or not an attribute's code generation throws.
if (en != null)
{
en.Dispose();
}
}
}

/// <summary>
/// Codes the variables initialization.
/// </summary>
/// <param name="sb">The sb.</param>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
protected void CodeVariablesInitialization( System.Text.StringBuilder sb)
{
	// The leading blank line separates variable initialization from earlier text in the builder.
	sb.AppendLine();

	// Plain Variable nodes are handled first. All of their statements come before any SDT variable
	// statements in the output.
	IEnumerator<BaseDesignerNode> enumerator = this.SelectElements(".//Variable").GetEnumerator();

		try
			{
				while (enumerator.MoveNext())
				{
BaseDesignerNode current = enumerator.Current;
((VariableNode)current).AppendInitializationCode(sb);
}
} finally
{
// The first enumerator is disposed before the same local is reused for the SDT pass below.
if (enumerator != null)
{
enumerator.Dispose();
}
}

// A second, separate pass selects SDTVariable elements at any depth and lets each SDTVariableNode
// append its own initialization.
enumerator = this.SelectElements(".//SDTVariable").GetEnumerator();

try
			{
				while (enumerator.MoveNext())
				{
BaseDesignerNode element = enumerator.Current;
((SDTVariableNode)element).AppendInitializationCode(sb);
}
} finally
{
// Releases the second enumerator even when an SDT variable's code generation throws.
if (enumerator != null)
{
enumerator.Dispose();
}
}
}

/// <summary>
/// Codes the update paging controls.
/// </summary>
/// <param name="sb">The sb.</param>
/// <param name="baseGridNode">The grid.</param>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
protected void CodeUpdatePagingControls( StringBuilder sb, BaseGridNode baseGridNode)
{
// Paging code is produced only for grids that have a base table and paging switched on. Any other
// grid returns here with nothing appended.
if (baseGridNode.GridType != BaseGridNode.GridType_Enum.WithBaseTable || !baseGridNode.HasPaging)
{
return;
}

// Unless the grid keeps its paging state, the load counter is reset to 0 and the next-page flag to
// False before the controls are updated. A grid that keeps state gets only the Do call below.
if (!baseGridNode.KeepsPagingState)
{
// AppendLine ends each reset statement with a line break. The Do call below adds its own leading
// "\r\n", so a blank line separates them in the output.
sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("LoadCount"), "= 0"));
sb.AppendLine(string.Concat("&", baseGridNode.GetVariableName("HasNextPage"), "= False"));
}

// Emitted for every grid that passes the first check, whether or not the two resets above were
// written.
sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
}

/// <summary>
/// Codes the update multiple selection variables.
/// </summary>
/// <param name="sb">The sb.</param>
/// <param name="baseGridNode">The grid.</param>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
protected void CodeUpdateMultipleSelectionVariables( StringBuilder sb, BaseGridNode baseGridNode)
{
// Only a MultipleSelectionNode selection produces output. A grid with any other kind of selection
// gets no statement.
if (baseGridNode.SelectionNode is MultipleSelectionNode)
{
// Writes &<Items>.FromXml(&<XMLItems>), which refills the selection's item collection from its XML
// variable. Both names come from the selection node, not from the grid.
sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.SelectionNode.GetVariableName("Items"), baseGridNode.SelectionNode.GetVariableName("XMLItems"));
}
}
}
}
