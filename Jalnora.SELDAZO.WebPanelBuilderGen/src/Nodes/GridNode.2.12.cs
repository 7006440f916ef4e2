/*
 * Builds the web form markup for a grid node and sets two of its behaviours: which events keep
 * user parameters, and the image used to pick columns at runtime. GridWebForm fills an attribute
 * dictionary from the designer settings and the node's flags, opens the grid with it, and adds an
 * optional row-selection variable. It then adds the markup of the GridColumnsNode child and closes
 * the grid. When a check-all variable or an order-by control is needed, the grid is wrapped in a
 * one-row table. The class attributes declare the per-grid variables, controls and events, whose
 * names are patterns on {InternalName}, and the methods look them up by key through Variables,
 * Controls and Methods.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeWrapper;
using Jalnora.SELDAZO.Common.DataTypes;
using Jalnora.SELDAZO.Common.EntityHandlers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute's first string is the key the code looks up. The string containing
	// {InternalName} is the name pattern for that grid's variable, control or event.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.WebForm, "SelectedOrderBy_{InternalName}", true)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "ExtendedGridUC_{InternalName}", false)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.WebForm, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.WebForm, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "'ExportToCsv_{InternalName}'", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.WebForm, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.WebForm, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.WebForm, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.WebForm, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.WebForm, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.WebForm, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.WebForm, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.WebForm, "GridMetadataActionGroup_{InternalName}", true)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "'E_SelectColumns({InternalName})'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Div, ControlVisibilityType_Enum.WebVisible, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef ("HideShowColumns",  MethodType_Enum.Load, MethodVisibilityType_Enum.WebVisible, "'E_HideShowColumns({InternalName})'", true) ]
	[MethodDef ("SwitchToGridView",  MethodType_Enum.Event, MethodVisibilityType_Enum.WebInternal, "'ToggleContentView_{InternalName}'", true) ]
	[MethodDef ("ImportFromCsv",  MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "'ImportFromCsv_{InternalName}'", true) ]
	[MethodDef ("ApplyGridConfiguration",  MethodType_Enum.Load, MethodVisibilityType_Enum.WebVisible, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef ("OnLineActivateSubroutine",  MethodType_Enum.Load, MethodVisibilityType_Enum.WebPrivate, "'U_OnLineActivate({InternalName})'", true )]
	[MethodDef ("OnLineActivateEvent",  MethodType_Enum.Event, MethodVisibilityType_Enum.WebVisible, "{InternalName}.OnLineActivate", true )] 
	[MethodDef ("ApplyFreezeColumnTitles",  MethodType_Enum.Load, MethodVisibilityType_Enum.WebVisible, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// The orders, conditions and maxRows arguments go unchanged to WebForm.BeginGrid. Every
		// other grid setting comes from the attribute dictionary assembled below.
		[MethodImpl( MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The settings are read once here. They feed the sorting choice and the attribute sets
			// for the wrapper table and the check-all variable.
			var cs = GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new System.Text.StringBuilder();

			// The capacity of 2 is only an initial size, and both dictionaries grow as needed. The
			// first goes to BeginGrid; the second applies only to the ItemSelected column.
			var selectionRowAttributes = new Dictionary<string, object>(2);
			var variableAttributes = new Dictionary<string, object>(2);

			// Sorting precedence: row selection always turns sorting off, then DisableGridSorting
			// does, and only then is GridSortable used. For example, with no row selection,
			// DisableGridSorting false and GridSortable true, Sortable ends up true.
			if (ShouldIncludeRowSelection())
			{
				// Dictionary.Add throws on a duplicate key, so every branch here adds each key at
				// most once.
				selectionRowAttributes.Add("Sortable", false);
				variableAttributes.Add("ColAutoResize", false);
				variableAttributes.Add("ColWidth", 20);
			}
			else if (cs.DisableGridSorting)
				selectionRowAttributes.Add("Sortable", false);
			else
				selectionRowAttributes.Add("Sortable", cs.GridSortable);

			if (CustomRender != null)
				selectionRowAttributes.Add("SflRender", CustomRender.Get<Text>());

			selectionRowAttributes.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever
			// their own flags say. Otherwise a false flag leaves its key out of the dictionary
			// instead of storing false.
			if (HasMultipleSelectionDragAndDrop())
			{
				selectionRowAttributes.Add("AllowDrag", true);
				selectionRowAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					selectionRowAttributes.Add("AllowDrag", true);
				if (AllowDrop)
					selectionRowAttributes.Add("AllowDrop", true);
			}

			// SdtColMember is set only for SDT grids.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				selectionRowAttributes.Add("SdtColMember", GetSDTCollection());

			// ControlBaseTable is set only for base-table grids that have a BaseTrn. That object
			// is resolved against the knowledge base document of the form being built.
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				selectionRowAttributes.Add("ControlBaseTable", BaseTrn.GetObject(webFormPart.KBDocument));

			// Opens the wrapper: a table, one row and a first cell. With check-all, that first
			// cell holds the check-all variable and the grid moves to a second cell. With both
			// features the cells are check-all, grid, order-by; with order-by alone they are grid,
			// order-by.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.Table(Controls["TableGridContainer"].Name, cs.GetTableAttributes()));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				if (ShouldIncludeCheckAll())
				{
					sb.Append(WebLayoutHelper.Variable(Variables["CheckAll"].Name, cs.GetCheckAllAttributes()));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebForm.BeginGrid(Controls["Grid"].Name, QualifiedName.ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 0, selectionRowAttributes));

			// The selection variable is written inside the grid ahead of the child columns. It
			// uses the fixed width and no-autoresize attributes set above.
			if (ShouldIncludeRowSelection())
				sb.Append(WebForm.GridVariable(Variables["ItemSelected"].Name, string.Empty, string.Empty, true, null, variableAttributes));

			// The column markup comes entirely from the GridColumnsNode child, built against the
			// same web form part.
			sb.Append(base.GetChildByType<GridColumnsNode>().GetGridWebForm(webFormPart));

			sb.Append(WebForm.EndGrid());

			// Tests the same condition as the opening step, so the cell, row and table tags always
			// balance.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					// The order-by control gets its own cell after the grid.
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					// The order-by control binds its GridOrders and SelectedOrderBy attributes to
					// form variables, written as "&amp;" plus the variable name so the ampersand
					// survives as markup; renaming either variable attribute on the class changes
					// what this tag binds to.
					sb.Append("<gxSELDAZOOrderBy ControlName =\"" + Controls["OrderByUC"].Name + "\" GridOrders=\"&amp;" + Variables["GridOrders"].Name + "\" SelectedOrderBy=\"&amp;" + Variables["SelectedOrderBy"].Name + "\" />");
				}
				// Closes whichever cell is open last: the grid's cell, or the order-by cell.
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}


		// Called for each declared method to decide whether its user-written parameters are kept.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters (MethodDefAttribute method)
		{
			// Both names are MethodDef keys for events of the ExtendedGridUC control. Every other
			// method is left to the base class.
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
				return true;
			return base.KeepUserParameters(method);
		}
		// Returns the markup for a clickable column-picker image, or null when none should be
		// rendered.
		[MethodImpl( MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm (WebFormPart webFormPart)
		{
			Image selectColumnsImage = default(Image);
			Dictionary<string, object> imageAttributes = default(Dictionary<string, object>);
			// The image is offered only when runtime column selection is allowed and not shown
			// inline. If the image named SELDAZOSelectColumn is not found in the knowledge base,
			// null is returned and no picker is rendered.
			if (GetAllowRuntimeColumnSelectionValue() && !IsColumnSelectionInlined())
			{
				// The image is looked up by its fixed qualified name in the knowledge base of the
				// form's document.
				selectColumnsImage = ((Image)webFormPart.KBDocument.GetObjectByName(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn")));
				if (selectColumnsImage != null)
				{
					imageAttributes = new Dictionary<string, object>();
					// eventGX is set to the generated name of the SelectColumns event, which ties
					// the image to that event.
					imageAttributes["eventGX"] = Methods["SelectColumns"].Name;
					// Renders the image under the SelectColumns control name with the
					// SELDAZOActionGridImage class, referring to the image by its ID.
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(Controls["SelectColumns"].Name, "SELDAZOActionGridImage", selectColumnsImage.ID.ToString(), imageAttributes);
				}
			}
			return null;
		}
	}
}
