/*
 * Decides, for a grid node in a panel designer, which grid features get generated, and supplies
 * the grid's property rules, defaults and derived design elements. Most feature checks ask the
 * child GridColumnsNode and fall back to false or No when there is no such child. Several checks
 * also depend on whether the top web form is a WebFormNode. The remaining members show or hide
 * properties, give default export values, build a selection summary from the grid's columns and
 * produce the column-selection action text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UDM.Nodes;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.SD_Panel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Gx;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerator.Clauses;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerator.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerator.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerator.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common.ComponentsManagement;
using GXPatternsShared;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Printers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Printers.WebFormControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Printers.WebFormControls.SDPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Describes the hierarchy of a form part that inherits from <see cref="Jalnora.Genexus.Common.Parts.SDPanel.GridPart"/>.
	/// </summary>
	[NodeDefinition( "Grid", false, "LanviRa.Resources.Icons, Grid", typeof( LanviRa.Resources.Icons ), InternalNameVisible = true, InternalNameDescription = @"Name", CaptionProperties = @"InternalName", ManagesChildrenSet = true )]
	[ControlDef( "SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}" )]
	[ControlDef( "ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}" )]
	[ControlDef( "ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}" )]
	[ControlDef( "ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}" )]
	[ControlDef( "ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Export_{InternalName}" )]
	[ControlDef( "ExtendedGridUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}" )]
	[ControlDef( "OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}" )]
	[VariableDef( "GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}" )]
	[VariableDef( "GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}" )]
	[VariableDef( "ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}" )]
	[VariableDef( "FreezeColumnTitles", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}" )]
	[VariableDef( "SelectedColumnOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}" )]
	[VariableDef( "SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}" )]
	[VariableDef( "GridMetadataColumnGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}" )]
	[VariableDef( "GridMetadataActionGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}" )]
	[VariableDef( "GridMetadata", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}" )]
	[VariableDef( "GridMetadataColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}" )]
	[VariableDef( "ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}" )]
	[ControlDef( "FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}" )]
	[MethodDef( "ApplyGridConfiguration", MethodType_Enum.ActionSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'" )]
	[MethodDef( "ApplyFreezeColumnTitles", MethodType_Enum.ActionSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'" )]
	[MethodDef( "OnLineActivateSubroutine", MethodType_Enum.ActionSubroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'" )]
	[MethodDef( "OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate" )]
	[MethodDef( "ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'" )]
	[MethodDef( "ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'" )]
	[MethodDef( "HideShowColumns", MethodType_Enum.ActionSubroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'" )]
	[MethodDef( "OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged" )]
	[MethodDef( "ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'" )]
	[MethodDef( "SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'" )]
	[MethodDef( "ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged" )]
	[MethodDef( "SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'" )]
	public class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		#region Properties

		// Builds a new ImportFromCsvInfo on every read, copying in the three generated object
		// names, so changes made to the returned object are not stored on the node.
		public Jalnora.SELDAZO.Common.ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				Jalnora.SELDAZO.Common.ImportFromCsvInfo importFromCsvInfo = new Jalnora.SELDAZO.Common.ImportFromCsvInfo();

				importFromCsvInfo.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
				importFromCsvInfo.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
				importFromCsvInfo.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;

				return importFromCsvInfo;
			}
		}

		#endregion

		// True only when the column-selection setting is on and
		// ShouldGenerateRuntimeColumnSelection also agrees; its three out values are discarded.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
		}

		// Reads the setting from the GridColumnsNode child. It returns false when there is no such
		// child, or when the top form is not a WebFormNode and GenerateGridSettings is off. For
		// example, a non-WebFormNode form with GenerateGridSettings on still defers to the child's
		// value.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			if( gridColumnsNode == null )
				return false;

			if( this.GetWebFormTopWebForm() as WebFormNode == null && !GenerateGridSettings )
				return false;

			return gridColumnsNode.GetAllowRuntimeColumnSelectionValue();
		}

		// Returns No unless a GridColumnsNode child exists and that child's
		// IncludeFreezeColumnTitlesUI is true; in that case it returns the child's own effective
		// value.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			return GetChildByType<GridColumnsNode>() != null && GetChildByType<GridColumnsNode>().IncludeFreezeColumnTitlesUI ?
				GetChildByType<GridColumnsNode>().GetEffectiveFreezeColumnTitles() :
				FreezeColumnTitlesEnum.No;
		}

		// A grid without a GridColumnsNode child never scrolls horizontally; otherwise the child's
		// effective value is used.
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			return GetChildByType<GridColumnsNode>() == null ?
				HorizontalScrollEnum.No :
				GetChildByType<GridColumnsNode>().GetEffectiveHorizontalScroll();
		}

		// Grid configuration is needed if any one of three features is active: runtime column
		// selection, column filtering configuration, or a column reorder value other than No.
		public bool ShouldGenerateGridConfiguration()
		{
			return ShouldGenerateAllowRuntimeColumnSelection() || ShouldGenerateColumnFilteringConfiguration( this ) ||
				GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.No;
		}

		// Holds only for OnVerticalScrolling, so this depends on the columns child's freeze
		// setting through GetEffectiveFreezeColumnTitles.
		public override bool IncludeFreezeColumnTitlesUI => GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.OnVerticalScrolling;
		// Null when the grid has no GridColumnsNode child.
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		// Applies rules for particular property names; any other name goes to the base class.
		public override bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			// The OnLineActivate option shows only while AllowSelection in the same property bag
			// is true.
			if( propertyName == "GenerateOnLineActivateEvent" )
				return propertyBag.GetPropertyValue<bool>( "AllowSelection" );

			if( propertyName == "CustomRender" )
				return this.GetWebFormTopWebForm() as WebFormNode != null;

			if( propertyName == "Export" )
				return IsExportSupported();

			// The three table-export properties show only when at least one export generator is of
			// the Table report type.
			if( propertyName == "ExportLayout" || propertyName == "ExportCondition" ||
				propertyName == "GeneratedExportObjectName" )
				return ExportGenerators.Any( e => e.GeneratorType == Jalnora.SELDAZO.Common.Report.ReportTypes.Table );

			return base.IsVisibleProperty( propertyName, propertyBag );
		}

		/// <summary>
		/// Gets the default value of a property given its name.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="properties">Property bag.</param>
		/// <param name="value">Default value.</param>
		/// <returns>True, if the property has a default value. False otherwise.</returns>
		public override bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			// The out parameter must be set on every path, so it starts as null for names handled
			// below.
			value = null;
			if( propertyName == "ExportLayout" )
			{
				// Returns true even when there is no default layout, so the default is then null
				// rather than deferred to the base class.
				if( ExportDefaults.GetDefaultExportLayout() != null )
					value = new KBObjectReference( ExportDefaults.GetDefaultExportLayout() );
				return true;
			}
			else if( propertyName == "GeneratedExportObjectName" )
			{
				// Every "<ObjectName>" in the template is replaced with the model name followed by
				// the grid name. For example, model "Customers" and grid "Grid1" with template
				// "Export<ObjectName>" give "ExportCustomersGrid1".
				string objectName = Model.Name + Name;
				value = ExportDefaults.GetExportObjectNameTemplate().Replace( "<ObjectName>", objectName );
				return true;
			}

			return base.GetDefaultValue( propertyName, properties, out value );
		}

		// Creates a grid-rendered selection summary named after the grid plus "_SelectionSummary"
		// and registers it with the designed part before any fields are added. It expects a
		// GridColumnsNode child to exist.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode( this, ( FormDesignerPart )GetDesignedPart() );

			selectionSummary.StaticCaption = Name + "_SelectionSummary";
			GetDesignedPart().RegisterNode( selectionSummary );
			selectionSummary.SetSummaryRender( SelectionSummaryNode.GridSummaryRender_Enum.Grid );

			// Adds one summary field per column element that is an IGridItem, in column order;
			// elements of other kinds are skipped.
			foreach( IGridItem item in GetChildByType<GridColumnsNode>().Elements.Where( i => ( i is IGridItem ) ) )
			{
				SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode( selectionSummary, ( FormDesignerPart )GetDesignedPart() );
				summaryField.SetSummaryInformationFromGridItem( item.GridItem );
				selectionSummary.Elements.Add( summaryField );
			}

			return selectionSummary;
		}
		//this variable indicates whether the GridPart will require the use of grid's key clause
		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never use the grid key.
				if( IsNestedGrid )
					return false;

				// The XPath matches an Action with Confirm="Conditional" at any depth under the
				// columns node. New-row selection also needs the key.
				return GetChildByType<GridColumnsNode>().SelectElements( ".//Action[@Confirm = \"Conditional\"]" ).Any() || ShouldGenerateNewRowSelection();
			}
		}

		// The massive-action flag is read but not used here. A new check-all needs a WebFormNode
		// top form, an active/inactive or row-selection column, and one-page-at-a-time paging. For
		// example, a grid with row selection but a different paging mode gets no new check-all.
		public override bool ShouldGenerateNewCheckAll()
		{
			bool hasMassive, hasActiveInactive, hasRowSelection;
			HasMultirrow( out hasMassive, out hasActiveInactive, out hasRowSelection );

			return ( this.GetWebFormTopWebForm() as WebFormNode != null
				&& ( hasActiveInactive || hasRowSelection )
				&& GetPagingMode() == PagingMode.OnePageAtATime );
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
            // When BusinessAnalysisViewNode is not supported for this grid, that type is removed
            // from the child types the base class allows.
            if (!BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
            return base.GetSupportChildsTypes();         
		}

		// Returns an empty string when column selection is not generated. Otherwise it returns one
		// line made of the SelectColumns method name, the grid-image ParameterScope and Parameter
		// assignments, and the SelectColumns event name.
		protected override string getRuntimeColumnSelectionWebForm( WebFormPart webFormPart )
		{
			if( !ShouldGenerateAllowRuntimeColumnSelection() )
				return string.Empty;

			// Looks up the predefined image with id "SELDAZOSelectColumn" in the model's knowledge
			// base. Its string form becomes the quoted Parameter value below.
			Jalnora.Genexus.Common.Objects.Image columnSelectionImage = this.GetModelKB().PredefinedImages.FindById( "SELDAZOSelectColumn" ) as Jalnora.Genexus.Common.Objects.Image;
			return $"{GetMethodName( "SelectColumns" )} {Jalnora.SELDAZO.ObjectDesigner.UDM.ActionNode.ActionGridImagePropertyDefinition.Name}.ParameterScope='Form.SELDAZOSelectColumnGridImage' {Jalnora.SELDAZO.ObjectDesigner.UDM.ActionNode.ActionGridImagePropertyDefinition.Name}.Parameter = '{columnSelectionImage.ToString()}' {GetEventName( "SelectColumns" )}";
		}
	}
}
