/*
 * Builds generated program source text for a web form designer node by appending lines to a
 * StringBuilder supplied by the caller. The code covers several pieces: start-event lines for date
 * filters, rows-per-page setup for each grid, and filter code. It also emits layout event code
 * wrapped in marker comments, context-help refresh calls for line separators, and "Do" calls to
 * the user SDT load routines of attribute nodes. Each helper only appends, so the generated code
 * follows the order in which the caller invokes them. They read the node tree through
 * SelectElements, SelectGrids and SelectFilters plus node properties, and keep no state of their
 * own.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Property;
using Artech.Common.Framework.Stage;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper.DataSet.Filters;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework.Analysis;
using Artech.Architecture.BL.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition attribute hides the internal name and uses the Title property as the
    // caption. The MethodDef, VariableDef and ControlDef attributes list the method, variable and
    // control definitions tied to this node type.
    [NodeDefinition(NodeExtensions.WebForm.Type, false, NodeExtensions.WebForm.Description, InternalNameVisible = false, CaptionProperties = NodeExtensions.WebForm.Properties.Title)]
	[MethodDef(MethodDefinitions.Properties.OnCancelClickMethodDef)]
    [MethodDef(MethodDefinitions.Properties.ConfirmNoMethodDef)]
    [MethodDef(MethodDefinitions.Properties.RefreshPageMethodDef)]
    [MethodDef(MethodDefinitions.Properties.OnOKClickMethodDef)]
    [MethodDef(MethodDefinitions.Properties.GeneralWizardConfirmMethodDef)]
    [MethodDef(MethodDefinitions.Properties.UserWizardConfirmMethodDef)]
    [MethodDef(MethodDefinitions.Properties.ConfirmYesMethodDef)]
    [MethodDef(MethodDefinitions.Properties.PopOverClearComponentMethodDef)]
    [MethodDef(MethodDefinitions.Properties.StartPageMethodDef)]
	[VariableDef(VariablesDefinitions.Properties.K2BFilterValuesSDTItemVariable)]
    [VariableDef(VariablesDefinitions.Properties.MultipleFilterItemVariable)]
    [VariableDef(VariablesDefinitions.Properties.K2BFilterValuesSDTVariable)]
    [VariableDef(VariablesDefinitions.Properties.ModalWindowOriginVariable)]
	[MethodDef(MethodDefinitions.Properties.RefreshMethodDef)]
	[MethodDef(MethodDefinitions.Properties.OpenPageMethodDef)]
	[MethodDef(MethodDefinitions.Properties.StartMethodDef)]
	[VariableDef(VariablesDefinitions.Properties.ModalEventReturnValuesVariable)]
	[VariableDef(VariablesDefinitions.Properties.ModalEventProgramNameVariable)]
	[ControlDef(ControlsDefinitions.Properties.PopOverWebComponentControl)]
	[ControlDef(ControlsDefinitions.Properties.PopOverUserControlNameControl)]
	[ControlDef(ControlsDefinitions.Properties.ModalWindowControl)]
	[ControlDef(ControlsDefinitions.Properties.ModalWebComponentControl)]
	[ControlDef(ControlsDefinitions.Properties.LineSeparatorUserControlControl)]
	[ControlDef(ControlsDefinitions.Properties.ConditionalConfirmDialogControl)]
	[ControlDef(ControlsDefinitions.Properties.ContextHelpUserControlControl)]
	[ControlDef(ControlsDefinitions.Properties.PopOverSectionControl)]
	[ControlDef(ControlsDefinitions.Properties.Table_LineSeparator_ContextHelp_ContainerControl)]
	[MethodDef(MethodDefinitions.Properties.ModalWindowCloseEventMethodDef)]
	[MethodDef(MethodDefinitions.Properties.TransactionConfirmedGlobalEventMethodDef)]
	[MethodDef(MethodDefinitions.Properties.ModalCancelledGlobalEventMethodDef)]
	[VariableDef(VariablesDefinitions.Properties.ActivityListVariable)]
    [VariableDef(VariablesDefinitions.Properties.TrnContextVariable)]
	[VariableDef(VariablesDefinitions.Properties.MessageVariable)]
	[VariableDef(VariablesDefinitions.Properties.TrnContextAttVariable)]
	[VariableDef(VariablesDefinitions.Properties.GridStateVariable)]
	[VariableDef(VariablesDefinitions.Properties.GridStateKeyVariable)]
	[VariableDef(VariablesDefinitions.Properties.LineSeparatorControlsListItemVariable)]
	[VariableDef(VariablesDefinitions.Properties.GuidVariable)]
	[VariableDef(VariablesDefinitions.Properties.MultiRowCurrentIndexVariable)]
	[VariableDef(VariablesDefinitions.Properties.WindowVariable)]
	[VariableDef(VariablesDefinitions.Properties.InCollectionVariable)]
	[VariableDef(VariablesDefinitions.Properties.GridStateFilterValueVariable)]
	[VariableDef(VariablesDefinitions.Properties.WizardItemIndexVariable)]
	[VariableDef(VariablesDefinitions.Properties.WizardItemInCollectionVariable)]
	[VariableDef(VariablesDefinitions.Properties.SavedGridViewVariable)]
	[VariableDef(VariablesDefinitions.Properties.ActivityLogProperty)]
	[VariableDef(VariablesDefinitions.Properties.ActivityLogPropertiesVariable)]
	[VariableDef(VariablesDefinitions.Properties.ServerNowVariableVariable)]
	[VariableDef(VariablesDefinitions.Properties.ServerDateVariableVariable)]
	[VariableDef(VariablesDefinitions.Properties.WizardDataVariable)]
	[VariableDef(VariablesDefinitions.Properties.WizardMainSDTVariable)]
	[VariableDef(VariablesDefinitions.Properties.StepCompletedVariable)]
	[VariableDef(VariablesDefinitions.Properties.LineSeparatorControlsListVariable)]
	[VariableDef(VariablesDefinitions.Properties.ContextualHelpControlsListItemControlsListItem)]
	[VariableDef(VariablesDefinitions.Properties.GridColumnVariable)]
	[VariableDef(VariablesDefinitions.Properties.ColumnTitleVariable)]
	[VariableDef(VariablesDefinitions.Properties.SelectedByDefaultVariable)]
	[VariableDef(VariablesDefinitions.Properties.ConfirmationRequiredVariable)]
	[VariableDef(VariablesDefinitions.Properties.ActivityListItemVariable)]
	[VariableDef(VariablesDefinitions.Properties.ConfirmationSubIdVariable)]
	[VariableDef(VariablesDefinitions.Properties.ContextualHelpControlsListVariable)]
	[VariableDef(VariablesDefinitions.Properties.ConfirmMessageVariable)]
	[VariableDef(VariablesDefinitions.Properties.AttributeNameVariable)]
	[VariableDef(VariablesDefinitions.Properties.PopOverControlsSDTVariable)]
	[VariableDef(VariablesDefinitions.Properties.PopOverControlsSDTItemVariable)]
	[VariableDef(VariablesDefinitions.Properties.HttpRequestVariable)]
	[VariableDef(VariablesDefinitions.Properties.OutFileVariable)]
	[VariableDef(VariablesDefinitions.Properties.SessionVariable)]
	[MethodDef(MethodDefinitions.Properties.PopOGenerateActivateComponentMethodDef)]
	[VariableDef(VariablesDefinitions.Properties.GridConfigurationVariable)]
	[VariableDef(VariablesDefinitions.Properties.CurrentColumnVariable)]
	[VariableDef(VariablesDefinitions.Properties.GridColumnsVariable)]
	[VariableDef(VariablesDefinitions.Properties.PopOverSelectedURLVariable)]
	[VariableDef(VariablesDefinitions.Properties.FoundColumnVariable)]
    public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		#region Events: Start
		// Emits the code that each nested layout supplies for the event eventId, wrapped in
		// matching "//+" and "//-" marker lines. For example, a layout named Main that returns a
		// body for Start yields "//+ Code inherited form layout Main Start", then the body, then
		// the matching "//-" line.
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode( StringBuilder sb , string eventId )
		{
			foreach ( LayoutContentNode nLayout in SelectElements<LayoutContentNode>( ".//LayoutContent" ) )
			{
				// The result of Dispatch is cast to String, so for this event it must be a string
				// or null.
				string methodBody = ( String )nLayout.Dispatch( eventId );
				// Null or empty bodies are skipped, so no empty marker pair is written for layouts
				// that add nothing.
				if ( !String.IsNullOrEmpty( methodBody ) )
				{
                    sb.AppendLine( "//+ Code inherited form layout " + nLayout.GetPropertyValueAsString( LayoutNodes.Layout.Properties.WebLayoutInternalName ) + " " + eventId );
                    sb.AppendLine( methodBody );
                    sb.AppendLine("//- Code inherited form layout " + nLayout.GetPropertyValueAsString( LayoutNodes.Layout.Properties.WebLayoutInternalName ) + " " + eventId );
                }
			}
		}

        // Appends the start-event setup in a fixed order: the server date and time variables
        // first, then rows-per-page code for every grid, then the code for each filter.
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendStartEventFiltersAndGridInitializationCode(StringBuilder sb)
		{
			#region filters
			// The date-time variable is assigned only when a semantic date-range filter exists and
			// the object is not an RD web service.
			if (IncludesSemanticDateRangeFilter())
			{
				if (!this.IsRDWebService())
					sb.AppendLine("&" + GetSafeStringProperty(VariablesDefinitions.Properties.ServerNowVariableVariable) + " = K2BGetCurrentDateTime.Udp()");
			}

			// append server date var 
			if (IncludesSemanticDateRangeFilter())
			{
				// This uses the same two conditions as the block above, so the date variable is
				// always emitted together with the date-time variable, right after it.
				if (!this.IsRDWebService())
					sb.AppendLine("&" + GetSafeStringProperty(VariablesDefinitions.Properties.ServerDateVariableVariable) + " = K2BGetCurrentDate.Udp()");
			}
			
			// Grids are handled before filters, so the rows-per-page lines come before any filter
			// code in the generated event.
			foreach (BaseGridNode grid in SelectGrids())
				AppendInitializeGridRowsPerPageCode(grid, sb);

            // Each FiltersNode is cast to BaseFilterNode, and a filter that does not derive from
            // it would raise InvalidCastException. For every filter, its necessary code is
            // appended before its save code.
            foreach (FiltersNode filter in SelectFilters())
            {
                ((BaseFilterNode)filter).AppendNecessaryFilterCode(sb);
                ((BaseFilterNode)filter).AppendSaveFilterCode(sb);
            }
			#endregion
		}

        // Takes one of three paths. A grid built by the standard grid output gets a constant
        // assignment; for example, a RowsPerPage of 10 gives "&<RowsPerPageVariable> = 10". A grid
        // that is not source code and has rows per page gets a load-and-check block. Any other
        // grid gets nothing here.
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendInitializeGridRowsPerPageCode(BaseGridNode grid, StringBuilder sb)
		{
            //if RowsPerPage is Empty, Calculate maxrows View and Initialize the RowsPerPage
            //if it is source code, calculate it in BeforeStart
            if (IsGeneratedByStandardGridOutput(grid))
				sb.AppendLine("&" + grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageVariable) + " = " + this.RowsPerPage.ToString());
			else if (!grid.IsSourceCode && grid.HasRowsPerPage())
			{
				// With RowsPerPageELSEncapsulate set, a K2BLoadRowsPerPage.Call is written first.
				// It passes &PgmName, the grid name as a "!"-prefixed literal, and the
				// rows-per-page and loaded-flag variables, so the flag tested next can be set by
				// that call.
				if (this.RowsPerPageELSEncapsulate)
					sb.AppendLine("K2BLoadRowsPerPage.Call(&PgmName, !\"" + grid.GetSafeStringProperty(BaseGridNode.Properties.Grid) + "\", &" + grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageVariable) + ", &" + grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageLoadedVariable) + ")");
					
				// The If line and the EndIf below are always written as a pair in this branch. The
				// line between them runs only when the loaded flag is false.
				sb.AppendLine("If not &" + grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageLoadedVariable));
					
				// SDT grids copy the rows-per-page variable into the grid settings variable.
				// Base-table grids assign it to the grid's Rows property. Any other grid type gets
				// a value computed by WebFormGeneratorProxy.GetRowsPerPageCalculation.
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					sb.AppendLine($"&{grid.GetSafeStringProperty(BaseGridNode.Properties.GridSettingsRowsPerPageVariable)} = &{grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageVariable)}");
				else if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					sb.AppendLine($"{grid.GetSafeStringProperty(BaseGridNode.Properties.Grid)}.Rows = &{grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageVariable)}");
				else
					sb.AppendLine("&" + grid.GetSafeStringProperty(BaseGridNode.Properties.RowsPerPageVariable) + " = " + WebFormGeneratorProxy.GetRowsPerPageCalculation(grid));
                sb.AppendLine("EndIf");
			}
		}
		#endregion

		#region User Control: LineSeparator

        // Appends one K2BT_ContextHelp.Refresh call per LineSeparator node, each followed by a
        // blank line. Each call passes that separator's container and separator variables plus
        // LineSeparatorListIndex.
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			// The LowCode_AzureKid generator gets no line separator refresh code at all.
			if (WebFormGenerator == WebFormGenerators_Enum.LowCode_AzureKid)
				return;

			// This selection path starts with "//", while the other selections in this class start
			// with ".//".
			foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements<LineSeparatorNode>("//LineSeparator"))
			{
				// The two formats differ only in variable prefix and spacing. For a separator
				// named Main, the older one gives
				// "K2BT_ContextHelp.Refresh(&LineSeparator_Main_Container, &LineSeparator_Main,
				// &LineSeparatorListIndex)". The Net5-and-up one uses "@" prefixes with spaces
				// inside the parentheses.
				if (!ShowNewFormatForNet5AndUp)
					sb.AppendLine(String.Concat(new string[] { "K2BT_ContextHelp.Refresh(&LineSeparator_", lineSeparatorNode.GetPropertyValueAsString(LineSeparatorNode.Properties.LineSeparatorName), "_Container, &LineSeparator_", lineSeparatorNode.GetPropertyValueAsString(LineSeparatorNode.Properties.LineSeparatorName), ", &LineSeparatorListIndex)" }));
				else
					sb.AppendLine(String.Concat(new string[] { "K2BT_ContextHelp.Refresh( @LineSeparator_", lineSeparatorNode.GetPropertyValueAsString(LineSeparatorNode.Properties.LineSeparatorName), "_Container, @LineSeparator_", lineSeparatorNode.GetPropertyValueAsString(LineSeparatorNode.Properties.LineSeparatorName), ", @LineSeparatorListIndex )" }));
				sb.AppendLine();
			}

		}

		#endregion

		#region General Routines
		
		// Writes a "Do" call to the user SDT load routine of every Attributes node that suits the
		// current mode and that Check_UserSDTLoad_IsNeeded accepts.
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The context checks below decide which nodes are skipped. In input mode, a node is
			// skipped if it has an input-mode setting, or if it has a grid-mode setting while
			// RunInInsertMode is Default. Outside input mode, any grid-mode setting skips it.
			foreach (AttributesNode attrNode in base.SelectElements<AttributesNode>(".//Attributes"))
			{
				//Context Mode
				if (InputMode && (attrNode.ContextSettings.SetAttributeInGridMode != null) && RunInInsertMode == BasicRunInInsertMode_Enum.Default)
					continue;
				// Any input-mode setting skips the node in input mode, whatever RunInInsertMode
				// is.
				if (InputMode && (attrNode.ContextSettings.SetAttributeInInputMode != null))
					continue;
				// Outside input mode, a grid-mode setting skips the node regardless of
				// RunInInsertMode.
				if (!InputMode && (attrNode.ContextSettings.SetAttributeInGridMode != null))
					continue;
             
                // The routine name comes from the UserSDTLoad property as it stands. For example,
                // a value of LoadUserData produces "Do LoadUserData".
                if (Check_UserSDTLoad_IsNeeded(attrNode))
                    sbRefresh.AppendLine("Do "+ attrNode.GetPropertyValueAsString(AttributesNode.Properties.UserSDTLoad));
 
            }
		}
		#endregion
	}
}
