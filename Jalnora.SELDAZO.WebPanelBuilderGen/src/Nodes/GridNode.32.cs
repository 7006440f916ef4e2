/*
 * Produces the web form markup for a grid node and declares, through attributes, the methods,
 * controls and variables the grid contributes, each with a name template built around
 * {InternalName}. GridWebForm collects grid parameters from the designer settings and the node's
 * own flags, writes the grid and its columns, and wraps them in a table when a check-all header or
 * an order-by control is needed. KeepUserParameters marks two of the declared events as keeping
 * user parameters. GetRuntimeColumnSelectionAbstractWebForm emits a column-selection image only
 * when runtime column selection is allowed and the image exists in the knowledge base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Ext = Artech.Architecture.Common.Objects.NameUtilityExtension;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.HTMLSFL;
using WebLayoutHelper=Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Code Parse Attributes
	// The first argument of each MethodDef is the key that Method(...) and KeepUserParameters use,
	// so "SelectColumns" here is the same key passed to Method("SelectColumns") below.
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	#endregion

	#region Node Definition
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	#endregion

	#region Controls Parse Attributes
	[ControlDef("SelectColumns", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	#endregion

	#region Variables Parse Attributes
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	#endregion
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Overriden methods

		// Builds the grid markup in a fixed order: optional wrapper table and check-all cell, grid
		// start, optional selection column, child columns, grid end, optional order-by cell, then
		// wrapper close.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder str = new StringBuilder();

			// The capacity of 2 is only a starting size; the begin dictionary can collect up to
			// seven entries, but the column dictionary at most two.
			Dictionary<string, object> occurentParametersBegin = new Dictionary<string, object>(2);
			Dictionary<string, object> occurentParametersColumns = new Dictionary<string, object>(2);

			// Row selection takes precedence over the sorting settings: sorting is turned off, and
			// the selection column is fixed at width 20 with no auto-resize; those column
			// parameters are used only for the ItemSelected column.
			if (ShouldIncludeRowSelection())
			{
				occurentParametersBegin.Add("Sortable", false);

				occurentParametersColumns.Add("ColAutoResize", false);

				occurentParametersColumns.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				occurentParametersBegin.Add("Sortable", false);
			}
			else
			{
				// Reached only when there is no row selection and sorting is not disabled, so the
				// designer's Sortable value passes through unchanged.
				occurentParametersBegin.Add("Sortable", settings.Sortable);
			}

			if (CustomRender != null)
			{
				occurentParametersBegin.Add("SflRender", CustomRender.Name);
			}

			occurentParametersBegin.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop; otherwise each
			// is added only when its own flag is set, and never with a false value.
			if (HasMultipleSelectionDragAndDrop())
			{
				occurentParametersBegin.Add("AllowDrag", true);

				occurentParametersBegin.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					occurentParametersBegin.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					occurentParametersBegin.Add("AllowDrop", true);
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				occurentParametersBegin.Add("SdtColMember", GetSDTCollection());
			}

			// A base table is written only for grids with a base table that also have a base
			// transaction; an SDT grid gets the collection member instead.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				occurentParametersBegin.Add("ControlBaseTable", BaseTrn.GetBaseTable(GetFormDesignerPart().KnowledgeBase));
			}

			// This condition is evaluated again before the closing tags, so the opened table, row
			// and cell are always closed by the matching block below.
			if (DoesGridHaveHeaderContent() || ShouldGenerateOrderByUserControl())
			{
				str.Append(WebForm.BeginTable(Control("TableGridContainer"), settings.TableGridContainerClass));
				str.Append(WebForm.BeginRow());
				str.Append(WebForm.BeginCell());

				// With header content the check-all variable takes the first cell and the grid
				// moves to a second cell; with both features, the row reads check-all, grid,
				// order-by.
				if (DoesGridHaveHeaderContent())
				{
					str.Append(WebForm.Variable(Variable("CheckAll"), settings.CheckAllClass));
					str.Append(WebForm.EndCell());
					str.Append(WebForm.BeginCell());
				}
			}

			// Conditions, orders and maxRows are passed straight from the caller; the begin
			// parameters gathered above become the grid's own properties.
			str.Append(WebForm.BeginGrid(Control("Grid"), GetLoadKey().ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, occurentParametersBegin));

			// The ItemSelected column is written before the child columns, so it is the leftmost
			// column of the grid.
			if (ShouldIncludeRowSelection())
			{
				str.Append(WebForm.GridVariable(Variable("ItemSelected"), string.Empty, string.Empty, true, null, occurentParametersColumns));
			}

			str.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			str.Append(WebForm.EndGrid());

			if (DoesGridHaveHeaderContent() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control goes in a cell after the grid's cell. Its GridOrders and
				// SelectedOrderBy attributes reference variables through the &amp; prefix.
				if (ShouldGenerateOrderByUserControl())
				{
					// Closes the grid's cell and opens a new one so the order-by control sits to
					// the right of the grid.
					str.Append(WebForm.EndCell());
					str.Append(WebForm.BeginCell());
					// OrderByUC resolves through the same name template as ExtendedGridUC, so this
					// control is the one whose OrderByChanged event the OrderByUCClick method
					// handles.
					str.Append(string.Format(@"<gxK2BOrderBy ControlName =""{0}"" GridOrders=""&amp;{1}"" SelectedOrderBy=""&amp;{2}"" />", Control("OrderByUC"), Variable("GridOrders"), Variable("SelectedOrderBy")));
				}

				str.Append(WebForm.EndCell());
				str.Append(WebForm.EndRow());
				str.Append(WebForm.EndTable());
			}

			return str.ToString();
		}
		#endregion Overriden methods

		#region Public methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// These two events keep the user's parameters; every other method falls back to the
			// base class decision.
			if (method.ExternallyDefinedName == "OrderByUCClick" || method.ExternallyDefinedName == "ColumnOrderChanged")
			{
				return true;
			}

			return base.KeepUserParameters(method);
		}
		#endregion

		#region Protected methods

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// All three checks must pass: runtime column selection allowed, not an Excel grid, and
			// a K2BSelectColumn object in the knowledge base that is an Image; the pattern match
			// also yields its name.
			if (GetAllowRuntimeColumnSelectionValue() && !IsExcelGrid && KBObject.Get(webFormPart.KnowledgeBase, ObjClass.Image, new QualifiedName("K2BSelectColumn")) is Image img)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();

				// Binds the image to the generated name of the SelectColumns method, the same key
				// declared in the method attributes.
				parameters["eventGX"] = Method("SelectColumns");

				return WebLayoutHelper.Image(Control("SelectColumns"), "K2BActionGridImage", img.Name, parameters);
			}

			// Null is returned whenever any condition fails, including when the image is missing
			// from the knowledge base.
			return null;
		}
		#endregion Protected methods
	}
}
