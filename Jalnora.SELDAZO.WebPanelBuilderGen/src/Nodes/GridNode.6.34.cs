/*
 * Builds grid-specific pieces of a web panel's generated source: text fragments appended to a
 * StringBuilder during grid refresh and aggregation, an extra GetValue method variable for runtime
 * column selection, and the list of object generators. Export generators are added to that list
 * only when export applies. Export state lives in two lazily created fields, _exportObject and
 * _exportGenerator. Whichever of ExportHelperCode or InitializeExportObjects runs first creates
 * the export object, and the generator is built around that same instance.
 * GetRuntimeColumnSelectionColumns renames inferred export action columns as they are enumerated,
 * and GetVariables uses those names for its parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParser;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Contracts;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.WorkWithNodeExtension;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Udm.Framework.Attributes;
using Jalnora.SELDAZO.Common.Attributes;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.Types.IDataTypes;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.BaseReport;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Control;
using Jalnora.SELDAZO.ObjectDesigner.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the grid's controls, variables and methods, each with a name
	// template containing {InternalName}. The code below refers to them by their first argument
	// through GetIdentifier and GetControlName, for example "GridTotals" or "HideShowColumns".
	[ControlDef("ExportControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Event, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubProcedure, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubProcedure, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGenerateObject, IGrid
	{
		// Returns true as soon as the row-level classes or any attribute, variable or SDT variable
		// column has a non-empty conditional class list. Other column kinds, such as actions,
		// never make this true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{

			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode col in cols)
			{
				if (col is AttributeNode)
				{
					var att = col as AttributeNode;
					if (att.ConditionalClasses != null && !att.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				else if (col is VariableNode)
				{
					var variable = col as VariableNode;
					if (variable.ConditionalClasses != null && !variable.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				else if (col is SDTVariableNode)
				{
					var sdt = col as SDTVariableNode;
					if (sdt.ConditionalClasses != null && !sdt.ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
			}

			return false;
		}

		// Checks each level for null before calling IsEmpty, so a grid without row classes
		// configured yields false rather than failing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool HasConditionalRowClasses()
		{
			return
				ConditionalRowClasses != null &&
				ConditionalRowClasses.ConditionalClasses != null &&
				!ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// Emits the grid-specific statements for refresh in a fixed order. It first syncs the
		// selected order, then refreshes column visibility, then conditional classes, and finally
		// the filters control setup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current order into the order-by control's variable so the control
				// shows the order actually in use.
				sb.AppendFormat("&{0} = &{1}", GetIdentifier("SelectedOrderBy"), GetIdentifier("OrderedBy")).AppendLine();
			}

			if (GetAllowRuntimeColumnSelectionValue())
			{
				// Column Visibility
				sb.AppendFormat("Do {0}", GetIdentifier("HideShowColumns")).AppendLine();
			}

			AppendConditionalRowClassesInitializationCode(sb);

			AppendGridFiltersUCInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(System.Text.StringBuilder sb)
		{
			// Returns early when no conditional classes exist anywhere. This avoids emitting a
			// header class or any per-column styling code for grids that need none.
			var cols = GetChildByType<GridColumnsNode>();

			if (!HasConditionalRowOrCellClasses(cols))
				return;

			if (ShouldIncludeRowSelection())
			{
				// When rows are selectable, the selection column's header gets the theme class of
				// the panel's designer settings.
				sb.AppendFormat("&{0}.ColumnHeaderClass = ThemeClass:{1}",
								GetIdentifier("ItemSelected"),
								(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).Theme).
								AppendLine();
			}

			// The columns are handled in groups by kind rather than in their grid order: all
			// attributes first, then variables, SDT variables, and finally actions.
			foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
			{
				AppendConditionalClasses(att, sb);
			}

			foreach (var variable in cols.GetChildrenByType<VariableNode>())
			{
				AppendConditionalClasses(variable, sb);
			}

			foreach (var sdt in cols.GetChildrenByType<SDTVariableNode>())
			{
				AppendConditionalClasses(sdt, sb);
			}

			foreach (var actionNode in cols.GetChildrenByType<ActionNode>())
			{
				// Action columns get export cell and row style code instead of conditional
				// classes.
				AppendExportColumnCellRowStylesInitializationCode(actionNode, sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// The same ItemSelected identifier fills both {0} placeholders: it is the variable
			// whose title is set and the quoted name passed to checkallgrid. The checkbox class
			// attribute is left empty.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetIdentifier("ItemSelected")));
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
				GetIdentifier("ItemSelected"), string.Empty));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			base.AppendGridRefreshAggregationSpecificCode(sb);

			// The base aggregation code runs before this line. The totals control is then bound to
			// the grid by name, and the totals collection is cleared before being rebuilt.
			sb.AppendFormat("{0}.GridControlName = {1}.InternalName", GetControlName("GridTotalsUC"), GetControlName("Grid")).AppendLine();

			sb.AppendFormat("&{0}.Clear()", GetIdentifier("GridTotals")).AppendLine();

			// Column indexes appear to be 1-based. A row selection checkbox takes the first index,
			// so the first real column starts at 2.
			int i = ShouldIncludeRowSelection() ? 2 : 1;

			foreach (var c in GetChildByType<GridColumnsNode>())
			{
				// Any aggregation other than Nothing or Sum gets the Average caption. Each total's
				// value is the column's variable rendered with ToFormattedString.
				if (c is IGridItem && ((IGridItem)c).IncludeAggregation != IncludeAggregation_Enum.Nothing)
				{
					string totalFormat;

					if (((IGridItem)c).IncludeAggregation == IncludeAggregation_Enum.Sum)
						totalFormat = "K2BT_ColumnAggregation_Sum";
					else
						totalFormat = "K2BT_ColumnAggregation_Average";

					sb.AppendFormat("&{0} = new()", GetIdentifier("GridTotal")).AppendLine();
					sb.AppendFormat("&{0}.ColumnIndex = {1}", GetIdentifier("GridTotal"), i).AppendLine();
					sb.AppendFormat("&{0}.Caption = \"{1}\"", GetIdentifier("GridTotal"), totalFormat).AppendLine();
					sb.AppendFormat("&{0}.Value = &{1}.ToFormattedString()", GetIdentifier("GridTotal"), ((IGridItem)c).Variable).AppendLine();
					sb.AppendFormat("&{0}.Add(&{1})", GetIdentifier("GridTotals"), GetIdentifier("GridTotal")).AppendLine();
				}

				// The index advances for every child of the columns node, whether or not it
				// aggregates. With row selection and columns [A without aggregation, B with Sum],
				// i is 2 for A and 3 for B, so B's total gets ColumnIndex 3.
				i++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields all base variables first. The column selection method is added only when
			// AllowRuntimeColumnSelection is set.
			foreach (var baseVar in base.GetVariables(varPart))
			{
				yield return baseVar;
			}
			if (AllowRuntimeColumnSelection)
			{
				// Describes a GetValue method named selectedColumns_ plus the grid's InternalName,
				// with three fixed Out parameters followed by one Boolean Out parameter per
				// selectable column.
				var mtd = this.CreateMethod();

				mtd.Name = string.Format("selectedColumns_{0}",InternalName);

				mtd.Type = MethodType_Enum.GetValue;

				mtd.Params.AddNewParam(Parameter_ModeType_Enum.Out, "Boolean", "Bool", true);

				mtd.Params.AddNewParam(Parameter_ModeType_Enum.Out, "Int", "Index", true);

				mtd.Params.AddNewParam(Parameter_ModeType_Enum.Out, "Boolean", "$$Column");

				foreach (var col in GetRuntimeColumnSelectionColumns())
				{
					// Each parameter name is DynBool_ followed by the column's variable name with
					// every ampersand removed; for example, a column variable "&Price" gives
					// DynBool_Price.
					mtd.Params.AddNewParam(
						Parameter_ModeType_Enum.Out,
						"Boolean", string.Format("DynBool_{0}", col.variableName.Replace("&","")));
				}

				yield return new FormVariable(mtd);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// The base columns are passed through unchanged, except that inferred export actions
			// are renamed. The rename mutates the column object itself and happens lazily, only
			// while the result is enumerated.
			var baseNodes = base.GetRuntimeColumnSelectionColumns();

			foreach (ICustomizableColumn rt in baseNodes)
			{
				if (rt is ActionNode)
				{
					var action = rt as ActionNode;

					if (action.IsInferedExportAction())
					{
						rt.variableName = Constants.Identifier.GridColumnExport;
					}
				}

				yield return rt;
			}
		}

		// Creates the export object on first access and returns the same instance afterwards.
		// InitializeExportObjects shares this field, so the generator and this helper refer to one
		// object.
		public IBaseReportHelper ExportHelperCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_exportObject == null)
				{
					_exportObject = new ExportObject(this);
				}

				return _exportObject;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateExport()
		{
			// Export must be switched on and also supported by the panel's generator and grid
			// type.
			return Export && IsExportSupported();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			// Supported only for the Default web form generator and for grids with a base table or
			// an inferred for-each without one.
			return (FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default &&
				(GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			List<IObjectGenerator> list = new List<IObjectGenerator>();

			// The grid's own generator is always first. When export applies, the export generator
			// follows, and then the export action's generator if the actions container has one.
			list.Add((IObjectGenerator)this.GetGenerationObjects().First());

			if (ShouldGenerateExport())
			{
				InitializeExportObjects();

				list.Add(_exportGenerator);

				var exportAction = ((ActionsNode)IWebFormActionsContainer).ExportAction();

				if (exportAction != null)
					list.Add((IObjectGenerator)exportAction.GetGenerationObjects().First());
			}

			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeExportObjects()
		{
			// Each field is created only if still null, so repeated calls reuse the existing
			// objects. The object is created before the generator because the generator is
			// constructed with it.
			if (_exportObject == null)
			{
				_exportObject = new ExportObject(this);
			}
			if (_exportGenerator == null)
			{
				_exportGenerator = new ExportGenerator(this, _exportObject);
			}
		}

		public ExportGenerator ExportGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Creates both export objects if needed before returning the generator, so this
				// property never returns the field before it is filled.
				InitializeExportObjects();
				return _exportGenerator;
			}
		}
	}
}
