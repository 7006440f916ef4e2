/*
 * Generates the source fragments for a web panel grid. The class attributes declare the grid's
 * private variables, controls and event or subroutine methods, each named from its InternalName.
 * The public Generate methods supply the bodies of the methods marked with
 * BaseDesignerNodeMethodImplementer. Grid start code runs the base start code first, then
 * import/export and column-selection setup, then order-by control setup.
 * ShouldGenerateOrderByUserControl gates both the order-by initialization and the order-by click
 * handler, so the two are emitted together or not at all. A Generate method returns null when it
 * has nothing to emit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.KBObjectForm;
using Jalnora.SELDAZO.Common.Security;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each {InternalName} placeholder is replaced by the grid's name, so every grid on a panel
	// gets its own variables, controls and handlers. OrderByUC and ExtendedGridUC both map to
	// ExtendedGridUC_{InternalName}. The OrderByUCClick and ColumnOrderChanged handlers are bound
	// to events of that single control.
	[NodeDefinition("Grid", false, "Grid", InternalNameDescription = "Name", InternalNameVisible = true, ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]

	// Generate variables
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	
	// Generate controls
	[ControlDef("OrderByUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]

	// Methods defined inside the Grid
	[MethodDef("ExportEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	public class GridNode : BaseGridNode,
		IGrid,
		IStandardActionsSecurity,
		IFilterContext,
		ICollectionView,
		IGenerateObject,
		IVariablesDefinitionGenerator,
		IVariablesGenerator
	{
		#region Public Methods

		// Returns true only when all of these hold: designer settings exist, the root node is a
		// WebFormNode, OrderByUIVisible is set, an OrdersNode child exists, and at least one order
		// option refers to something the grid shows. An option matches through its Attribute
		// against GridAttributes. Only when the option has no Attribute does its Variable get
		// checked against GridVariables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode ordersNode = base.GetChildByType<OrdersNode>();
			if (settings != null)
			{
				if (this.RootNode is WebFormNode)
				{
					if (settings.OrderByUIVisible)
					{
						if (ordersNode != null)
						{
							// This check keeps the control from being generated when every order
							// option refers to an attribute or variable that is not in the grid.
							if (ordersNode.GecyviLorptions().Any((OrderOption or) =>
							{
								if (this.GridAttributes.Any((IGridAttributeNode node) => node.Attribute == or.Attribute))
								{
									return true;
								}
								if (or.Attribute == null)
								{
									return this.GridVariables.Any((IGridVariableNode node) => node.Variable == or.Variable);
								}
								return false;
							}))
							{
								return true;
							}
						}
					}
				}
			}
			// Return true if OrderBy is available and selected UI visible property value is true
			return false;
		}

		#endregion Public Methods

		#region Protected Methods

		// The order matters: the base start code is emitted first, and the order-by setup comes
		// last, after import/export and column selection.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);

			AppendImportExportAndColumnSelectionInitialization(sb);
			AppendOrderByUCInitializationCode(sb);
		}

		#endregion Protected Methods

		#region Private Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendOrderByUCInitializationCode(StringBuilder sb)
		{
			// This guard also ensures that an OrdersNode child exists, so the
			// GetChildByType<OrdersNode>() calls in the loop below get a node to search.
			if (this.ShouldGenerateOrderByUserControl())
			{
				// Binds the generated order-by control to the grid by name, so the control knows
				// which grid it sorts.
				sb.AppendLine(string.Format("{0}.{1} = {2}.{3}",  // ie: Ordertrnwc_usersUC.GridControlName = &GRIDusers.InternalName
				  this.GetFullVariableNameNGXSelectorExpression("OrderByUC"), "GridControlName", this.GetFullVariableNameNGXSelectorExpression("Grid"), "InternalName"));

				// Starts an empty collection. Each sortable column is appended to it below.
				sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrders.ExpressionDeclaration + " = new()");

				int idxAttribute;
				IEnumerator<BaseDesignerNode> columnEnum;

				// add for the growable grid columns
				idxAttribute = 0;
				// Only visible columns are walked, in their display order. Hidden columns get no
				// entry.
				using (columnEnum = this.GetChildByType<GridColumnsNode>().VisibleColumns.GetEnumerator())
				{
					while (columnEnum.MoveNext())
					{
						BaseDesignerNode node = columnEnum.Current;
						// A value of -1 means no matching order option. It stays -1 for columns
						// that are neither an AttributeNode nor a VariableNode, so those columns
						// are skipped.
						int ascendingOrder = -1;
						int descendingOrder = -1;

						if (node is AttributeNode)
						{
							// FindIndex returns the zero-based position of the first order option
							// that references this attribute, or -1 when there is none.
							ascendingOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption findIndex)
							{
								return (findIndex.Attribute != null && findIndex.Attribute == (node as AttributeNode)) ? true : false;
							});
							descendingOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption findidx)
							{
								return (findidx.Attribute != null && findidx.Attribute == (node as AttributeNode)) ? true : false;
							});
						}
						else if (node is VariableNode)
						{
							ascendingOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption orderOptfindall)
							{
								return (orderOptfindall.Variable != null && orderOptfindall.Variable == (node as VariableNode)) ? true : false;
							});
							descendingOrder = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(delegate(OrderOption findidx)
							{
								return (findidx.Variable != null && findidx.Variable == (node as VariableNode)) ? true : false;
							});
						}

						// A column is emitted when either lookup found an option. Example: visible
						// columns A (option 2), B (no option), C (option 0). A gets
						// GridColumnIndex 1 with orders 2, and C gets GridColumnIndex 2 with
						// orders 0. B produces nothing.
						if (ascendingOrder != -1 || descendingOrder != -1)
						{
							// The index is incremented before use, so it is 1-based. It counts
							// only emitted columns, not visible positions, so gaps from unsortable
							// columns close up.
							idxAttribute++;
							// A fresh instance is created for each column before its three fields
							// are set and it is added to the collection.
							sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrder.ExpressionDeclaration + " = new()");
							sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrder.ExpressionAppend(String.Empty) + string.Format(".AscendingOrder = {0}", ascendingOrder));
							sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrder.ExpressionAppend(String.Empty) + string.Format(".DescendingOrder = {0}", descendingOrder));
							sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrder.ExpressionAppend(String.Empty) + string.Format(".GridColumnIndex = {0}", idxAttribute));
							sb.AppendLine(VariableDeclarationInfo.OrderByUCGridOrders.ExpressionAppend(String.Empty) + string.Format(".Add({0})", VariableDeclarationInfo.OrderByUCGridOrder.ExpressionAppend(String.Empty))); // Add each order to the grid.orders
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportEvent")]
		public string GenerateExportEvent()
		{
			return GenerateReportEvent(ReportTypes.Xlsx);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
		public string GenerateExportToCsvEvent()
		{
			return GenerateReportEvent(ReportTypes.Csv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ImportFromCsv")]
		public string GenerateImportFromCsvEvent()
		{
			return GenerateReportEvent( ReportTypes.ImportFromCsv);
		}

		// Looks up the generator for the requested report type and returns the event code it
		// already holds.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateReportEvent(ReportTypes exportAction)
		{
			// The direct cast expects that any entry present for this key is an
			// ImportExportGenerator.
			ImportExportGenerator exportGenerator = (ImportExportGenerator)this.ExportGenerators[exportAction];
			if (exportGenerator != null)
				return exportGenerator.CodeGeneratorEvent;

			// Return null means that the report generator was not enabled
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
		public string GenerateColumnOrderChangedEvent()
		{
			// A handler body is produced only in EnableAndSave mode. Every other mode returns
			// null, so no ColumnOrderChanged code is emitted.
			switch (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue())
			{
				case PropertyDefinitions.RuntimeColumnReorderValue.EnableAndSave:
					StringBuilder stringBuilder = new StringBuilder();

					// AppendColumnOrderChangedSubroutineCode writes into a local builder, and the
					// result is returned as this handler's body.
					this.AppendColumnOrderChangedSubroutineCode(stringBuilder);
					return stringBuilder.ToString();
				default:
					return null;
			}
		}

		// Builds the handler for the order-by control's OrderByChanged event. It uses the same
		// gate as the initialization code, so the handler exists only when the control was set up.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			if (this.ShouldGenerateOrderByUserControl())
			{
				StringBuilder sb = new StringBuilder();

				// The user's selection becomes the active ordering before the grid reloads. The
				// reload below then uses it.
				sb.AppendLine(VariableDeclarationInfo.OrderedByReference + " = " + VariableDeclarationInfo.SelectedOrderByReference); //Orderedby=SelectedOrderBy

				// When ShouldGenerateOrderByUI holds, the chosen order is also copied into the
				// grid settings, so it is kept with the rest of the grid configuration.
				if (this.ShouldGenerateOrderByUI())
				{
					sb.AppendLine(VariableDeclarationInfo.GridSettingsOrderedByReference + " = " + VariableDeclarationInfo.OrderedByReference); //GridSettings.orderedby = &Ordertelefono;
				}

				BaseGridNode.GridType_Enum gridType = this.GridType;
				// ShouldGenerateOrderByUserControl already required these settings to be non-null,
				// so ShowMode can be read without a null check.
				WebPanelDesignerSettings settings = this.GetPart().GetSettingsProperties<WebPanelDesignerSettings>();

				// The reload step depends on how the grid gets its rows, and on whether ShowMode
				// asks to return to the first page. string.Equals here is an ordinal,
				// case-sensitive comparison with "GoToFirstPage".
				switch (gridType)
				{
					// These grid types track their own page number, so going back to the first
					// page means resetting that variable to 1 and then refreshing.
					case BaseGridNode.GridType_Enum.WithoutBaseTable:
					case BaseGridNode.GridType_Enum.DataProviderGrid:
						if (string.Equals(settings.ShowMode, "GoToFirstPage"))
						{
							sb.AppendLine(VariableDeclarationInfo.CurrentPageReference + " = 1"); //CurrentPageclientes=1
						}
						sb.AppendLine(this.GetFullVariableNameNGXSelectorExpression("Grid") + ".Refresh()"); //gridclientes.Refresh()
						break;
					// These grid types page through the grid control itself. FirstPage() replaces
					// Refresh() when the mode asks to start over.
					case BaseGridNode.GridType_Enum.WithBaseTable:
					case BaseGridNode.GridType_Enum.SDTGrid:
						if (string.Equals(settings.ShowMode, "GoToFirstPage"))
						{
							sb.AppendLine(this.GetFullVariableNameNGXSelectorExpression("Grid") + ".FirstPage()"); //gridclientes.FirstPage()
						}
						else
						{
							sb.AppendLine(this.GetFullVariableNameNGXSelectorExpression("Grid") + ".Refresh()"); //gridclientes.Refresh()
						}
						break;
					// Any other grid type simply refreshes in place, whatever the ShowMode.
					default:
						sb.AppendLine(this.GetFullVariableNameNGXSelectorExpression("Grid") + ".Refresh()"); //gridclientes.Refresh()
						break;
				}
				return sb.ToString();
			}
			// Return null if nothing is there to generate.
			return null;
		}
		#endregion
	}
}
