/*
 * Generates source lines for a web panel grid: extra start-event code that initializes the column
 * filters and order-by user controls, an export event that calls a generated export object, that
 * call's argument list, and the handler emitted for the order-by control's change. The Append
 * methods write into a caller's StringBuilder. The methods that return a string return null when
 * their feature is not generated. GenerateExportEvent takes its arguments from
 * GetExportParameters, which extends the list from GetReportBaseParameters. The emitted text
 * refers to variables and controls resolved through GetVariableName and GetProperty, and the class
 * attributes declare many of those names with templates that embed {InternalName}.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GridDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using WebPanelBuilderGenIcons = LanviRa.Resources.Icons;
using UDMAttribute = Jalnora.Architecture.Common.Objects.Attribute;
using UDMIndex = Jalnora.Architecture.Common.Objects.Index;
using UDMIndexAttribute = Jalnora.Architecture.Common.Objects.IndexAttribute;
using UDMVariable = Jalnora.Architecture.Common.Objects.Variable;
using UDMDataTypeAttribute = Jalnora.Architecture.Common.Objects.DataTypeAttribute;
using UDMStructure = Jalnora.Architecture.Common.Objects.Structure;
using EntityRelationship = Jalnora.Architecture.Common.Entities.Relationship;
using EntityAttribute = Jalnora.Architecture.Common.Entities.Attribute;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Several names passed to GetVariableName and GetProperty below, such as "GridColumn",
    // "GridOrders" and "OrderByUC", match the first argument of these VariableDef and ControlDef
    // attributes.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(WebPanelBuilderGenIcons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "OrderByUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.None, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.None, "GridTotal_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.None, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.None, "GridTotals_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.None, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.None, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.None, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.None, "Export_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "OrderByUC_{InternalName}.OrderByChanged", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGenerateObject, IGetAvailableConditionalColumnClasses, IGrid
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb )
		{
			// The base start-event code is emitted first, and the filters block and then the
			// order-by block are appended after it.
			base.AppendGridStartEventCode( sb );
			AppendGridFiltersUCInitializationCode( sb );
			AppendOrderByUCInitializationCode( sb );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb )
		{
			// The index is incremented before use, so it is one-based: the first column emits
			// GridColumnIndex = 1. Every IGridItem is counted, whether or not it has filters.
			int colIdx = 0;
			if ( GridContainsColumnFilters( ))
			{
				FiltersNode fn = GetChildByType<FiltersNode>();
				sb.AppendLine(GetProperty("GridFiltersUC") + ".GridControlName = " + GetProperty("Grid") + ".InternalName");
				// The collection is assigned new() before any Add, so the emitted code builds the
				// list from empty.
				sb.AppendLine( "&" + GetVariableName( "GridColumns" ) + " = new()" );
				foreach ( IGridItem gridItem in GetChildByType<GridColumnsNode>().GetItemsOfType<IGridItem>())
				{
					colIdx++;
					sb.AppendLine( "&" + GetVariableName( "GridColumn" ) + " = new()" );
					// The section node's InternalName is emitted as an expression followed by
					// ".InternalName", so the generated code reads that control's name at run
					// time.
					sb.AppendLine("&" + GetVariableName( "GridColumn" ) + ".ColumnFilterSectionInternalName = " + ( gridItem.GetColumnFilterSectionNode() ).InternalName + ".InternalName");
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName( "GridColumn" ), colIdx));
					// Concatenating the C# bool writes "True" or "False" into the generated line.
					sb.AppendLine( "&" + GetVariableName( "GridColumn" ) + ".ContainsActiveFilter = " + ( fn.ContainsFiltersForItem( gridItem )));
					sb.AppendLine("&" + GetVariableName( "GridColumns" ) + ".Add(&" + GetVariableName( "GridColumn" ) + ")");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendOrderByUCInitializationCode(StringBuilder sb )
		{
			// j and k hold the ascending and descending option indices of the current column.
			int j;
			int k;
			if ( ShouldGenerateOrderByUserControl( ))
			{
				sb.AppendLine(GetProperty( "OrderByUC" ) + ".GridControlName = " + GetProperty( "Grid" ) + ".InternalName" );
				sb.AppendLine( "&" + GetVariableName( "GridOrders" ) + " = new()" );
				int i = 0;
				// This loops over every child of the columns node. Only AttributeNode and
				// VariableNode children can find options; any other child keeps -1 for both and is
				// skipped.
				foreach ( BaseDesignerNode child in GetChildByType<GridColumnsNode>())
				{
					AttributeNode attUDM;
					VariableNode varUDM;
					// Both indices are reset for each child so one column's options never carry
					// over to the next.
					j = -1;
					k = -1;
					if ( child is AttributeNode )
					{
						attUDM = ( child as AttributeNode );
						// Order option indices are zero-based positions in the list returned by
						// GecyviLorptions; -1 means this column has no ascending option. A column
						// can have an ascending option, a descending one, or both.
						j = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex( oo => oo.OrderUDMColumn != null && oo.OrderUDMColumn.Object == attUDM.UDM && oo.Ascending == true );
						// This uses the same match with Ascending == false. FindIndex returns the
						// first matching option, or -1.
						k = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex( oo => oo.OrderUDMColumn != null && oo.OrderUDMColumn.Object == attUDM.UDM && oo.Ascending == false );
					}
					else if ( child is VariableNode)
					{
						varUDM = ( child as VariableNode );
						// A variable column with no UDM keeps both indices at -1 and is skipped
						// below.
						if ( varUDM.UDM != null )
						{
							j = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex( oo => oo.OrderUDMColumn != null && oo.OrderUDMColumn.Object == varUDM.UDM && oo.Ascending == true );
							k = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex( oo => oo.OrderUDMColumn != null && oo.OrderUDMColumn.Object == varUDM.UDM && oo.Ascending == false );
						}
					}

					// A skipped column does not advance i, so GridColumnIndex counts only
					// orderable columns. For example, with column A having no options and column B
					// having ascending at 0 and descending at 1, B emits AscendingOrder 0,
					// DescendingOrder 1 and GridColumnIndex 1. This differs from the filters
					// block, which counts every item.
					if ( j == -1 && k == -1 )
					{
						continue;
					}
					i++;
					sb.AppendLine("&" + GetVariableName( "GridOrder" ) + " = new()");
					sb.AppendLine(string.Format("&{0}.AscendingOrder = {1}", GetVariableName( "GridOrder" ), j));
					sb.AppendLine(string.Format("&{0}.DescendingOrder = {1}", GetVariableName( "GridOrder" ), k));
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", GetVariableName( "GridOrder" ), i));
					sb.AppendLine("&" + GetVariableName( "GridOrders" ) + ".Add(&" + GetVariableName( "GridOrder" ) + ")");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
        public string GenerateExportEvent( )
		{
			StringBuilder sb;
			bool hasCondition;
			string exportObjectName;
			// When export is not generated the method returns null rather than an empty body.
			if ( ShouldGenerateExport( ))
			{
				sb = new StringBuilder();
				hasCondition = false;
				// hasCondition records that an If was opened, so the matching EndIf is written
				// last, after any nested link block.
				if ( ExportReportFileNode.HasExportCondition( this.ExportGenerator ))
				{
					sb.AppendLine( "If " + EOExpression.Transform( this.ExportGenerator ));
					hasCondition = true;
				}
				// The export object's name is qualified against the KBObject of this node's
				// designer part.
				exportObjectName = ObjectNameHelper.GetQualifiedName( GetDesignerPart( ).KBObject, GeneratedExportObjectName );
				sb.AppendLine( exportObjectName + ".Call(" + GetExportParameters( ) + ")" );
				// In link mode, the generated code opens the file when the export returned a file
				// name. When the name is empty it shows the error message variable instead.
				if ( ExportReportFileNode.IsExportToLinkEnabled( this.ExportGenerator ))
				{
					sb.AppendLine( "If &" + GetVariableName( "ExcelFileName" ) + " <> ''");
					sb.AppendLine( "Link(&" + GetVariableName( "ExcelFileName" ) + ")");
					sb.AppendLine( "Else" );
					sb.AppendLine( "msg(&" + GetVariableName( "ErrorMesasge" ) + ")" );
					sb.AppendLine( "EndIf");
				}
				if ( hasCondition )
				{
					sb.AppendLine( "EndIf" );
				}
				return( sb.ToString( ));
			}
			else
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetExportParameters( )
		{
			BaseCollection<string> parms;
			string result;
			// The filter and order arguments come first. The two link-mode variables are appended
			// after them, so they always close the list.
			parms = GetReportBaseParameters( );
			if ( ExportReportFileNode.IsExportToLinkEnabled( this.ExportGenerator ))
			{
				parms.Add( "&" + GetVariableName( "ExcelFileName" ) );
				parms.Add( "&" + GetVariableName( "ErrorMesasge" ) );
			}
			// The parameters are joined with ", ", so ["&A", "&B"] becomes "&A, &B". An empty list
			// yields an empty string, and the emitted call becomes ".Call()".
			if ( parms.Count > 0 )
			{
				result = String.Join(", ", parms.ToArray());
				return( result );
			}
			else
			{
				return( String.Empty );
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public BaseCollection<string> GetReportBaseParameters( )
		{
			BaseCollection<string> parms;
			parms = new BaseCollection<string>();
			// Without a filters node, no filter or generic-filter arguments are added.
			if ( FiltersNode != null )
			{
				FilterHelper.AddFilterRelatedArguments( ( ( IGrid )this ).FilterAttributes, parms, false );
				if ( FiltersNode.ShouldIncludeGenericFilter() )
				{
					parms.Add("&" + ( ( IGrid )this ).GenericFilterVariableName);
				}
			}
			if ( HasOrderSelection )
			{
				// OrderByVariableName is added as it is, with no "&" prefix, unlike the other
				// parameters here.
				parms.Add( OrderByVariableName );
			}
			return( parms );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent( )
		{
			StringBuilder sb;
			BaseGridNode.GridType_Enum gridType;
			WebPanelDesignerSettings settings;
			// The handler is generated only when the order-by control is. Otherwise the method
			// returns null.
			if ( !ShouldGenerateOrderByUserControl( ))
			{
				return null;
			}
			sb = new StringBuilder();
			// The emitted code copies the control's selection into the grid's ordering variable
			// before any refresh.
			sb.AppendLine("&" + GetVariableName( "OrderedBy" ) + " = &" + GetVariableName( "SelectedOrderBy" ) );
			if ( ShouldGenerateGridSettings( ) && this.ShouldGenerateOrderByUI( ))
			{
				// The grid settings copy of the ordering is kept in step only when both grid
				// settings and the order-by UI are generated.
				sb.AppendLine("&" + GetVariableName( "GridSettingsOrderedBy" ) + " = &" + GetVariableName( "OrderedBy" ) );
			}
			gridType = GridType;
			settings = ( ( FormDesignerPart )GetDesignerPart( ) ).GetSettingsProperties<WebPanelDesignerSettings>();
			// The default enum value is handled the same way as WithoutBaseTable and
			// DataProviderGrid grids.
			if ( gridType == default( GridType_Enum ) ||
				 gridType == GridType_Enum.WithoutBaseTable ||
				 gridType == GridType_Enum.DataProviderGrid )
			{
				// In "GoToFirstPage" mode, these grid types reset the page variable to 1 and then
				// refresh. Any other mode only refreshes.
				if ( settings.GetProgressiveSearchMode().Equals("GoToFirstPage"))
				{
					sb.AppendLine( "&" + GetVariableName( "CurrentPage" ) + " = 1" );
					sb.AppendLine( GetProperty("Grid" ) + ".Refresh()" );
				}
				else
				{
					sb.AppendLine( GetProperty("Grid" ) + ".Refresh()" );
				}
			}
			else if ( gridType == GridType_Enum.WithBaseTable ||
					  gridType == GridType_Enum.SDTGrid )
			{
				// For base-table and SDT grids, "GoToFirstPage" is done by calling FirstPage() on
				// the grid rather than by setting a page variable.
				if ( settings.GetProgressiveSearchMode().Equals("GoToFirstPage"))
				{
					sb.AppendLine( GetProperty("Grid" ) + ".FirstPage()" );
				}
				else
				{
					sb.AppendLine( GetProperty("Grid" ) + ".Refresh()" );
				}
			}
			else
			{
				// Any other grid type gets a plain Refresh() regardless of the progressive search
				// mode.
				sb.AppendLine( GetProperty("Grid" ) + ".Refresh()" );
			}
			return( sb.ToString( ));
		}
	}
}
