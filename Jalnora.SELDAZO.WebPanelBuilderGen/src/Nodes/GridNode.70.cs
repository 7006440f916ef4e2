/*
 * Produces the abstract web-form layout text for a grid node by appending WebLayoutHelper
 * fragments to a StringBuilder. GetGridAbstractWebForm builds the grid's property set from
 * designer settings and node flags, emits the grid and its columns, and can wrap it in a table
 * that also holds a check-all variable and an order-by user control.
 * AppendGridContentSettingsAbstractForm adds, after the base output, one row per hideable column
 * when runtime column selection is on. ShouldGenerateOrderByUserControl is evaluated both when the
 * wrapping table is opened and when it is closed, so both calls must agree.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Forms;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Conditional;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Model.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Visitor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Generator.Naming;
using Jalnora.SELDAZO.Common.Model.Actions;
using Jalnora.SELDAZO.Common.Model.Data;
using Jalnora.SELDAZO.Common.Model.Structure;
using Jalnora.SELDAZO.Common.Model.Variables;
using Jalnora.SELDAZO.Common.Model.Stereotypes;
using Jalnora.SELDAZO.Common.Model.Web;
using Jalnora.SELDAZO.Common.Model.Web.Layout;
using Jalnora.SELDAZO.Common.Model.Web.Presentation;
using Jalnora.SELDAZO.Common.Model.Web.Conditions.Editors;
using Jalnora.SELDAZO.Common.Model.Web.Conditions.Visitor;
using Jalnora.SELDAZO.Common.Model.Data.RuleBased;
using Jalnora.SELDAZO.Common.Model.Data.WorkWith;
using Jalnora.SELDAZO.Common.UI.Helpers.ToolWindows.Navigation;
using Jalnora.SELDAZO.Common.UI.Helpers.Dialogs.Common;
using Jalnora.SELDAZO.Common.UI.Helpers.Dialogs.Properties;
using Jalnora.SELDAZO.Common.UI.Helpers.Controls;
using Jalnora.SELDAZO.Common.UI.Helpers;
using Jalnora.SELDAZO.Tools;
using System;
using System.ComponentModel;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   [ControlDef("SelectColumns",ControlType_Enum.USER_CONTROL,ControlVisibilityType_Enum.PUBLIC, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC",ControlType_Enum.USER_CONTROL,ControlVisibilityType_Enum.PUBLIC, "OrderByUC_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.BLOCK, MethodVisibilityType_Enum.PRIVATE, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.BLOCK, MethodVisibilityType_Enum.PUBLIC, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PUBLIC, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PUBLIC, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PUBLIC, "SelectedOrderBy_{InternalName}", true)]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		#region Grid.ascx

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// Base settings are written first, so the column-selection rows below always follow
			// them.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			if (AllowRuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSDTVariables;
				// The three sets decide which columns get a selector row; a column of a matching
				// type that is absent from its set is skipped.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);

				// Children of the columns node that are none of the three node types produce no
				// output.
				foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>())
				{
					// The type test comes before Contains, so the cast passed to Contains is never
					// null here; the checks run in order, and the first type that matches decides
					// the branch.
					if (column is AttributeNode && hideableAttributes.Contains(column as AttributeNode))
					{
						AttributeNode attributeNode = column as AttributeNode;

						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(Environment.NewLine);
						// Each row holds a caption text block followed by the column's visibility
						// variable, and each element is followed by the EndIfSimpleVariable
						// fragment.
						sb.Append(WebLayoutHelper.TextBlock(attributeNode.RunTimeSelectionTextBlock, null, attributeNode.AttributeName));
						sb.Append(WebLayoutHelper.EndIfSimpleVariable());
						sb.Append(Environment.NewLine);

						Dictionary<string, object> props = new Dictionary<string, object>();

						// The variable gets no label of its own, so the text block in the same row
						// serves as its caption.
						props.Add("labelPosition", "None");

						sb.Append(WebLayoutHelper.Variable(attributeNode.IsVisibleVariable, null, attributeNode.AttributeName, null, props));
						sb.Append(WebLayoutHelper.EndIfSimpleVariable());
						sb.Append(WebLayoutHelper.EndRow());

					}
					else if (column is VariableNode && hideableVariables.Contains(column as VariableNode))
					{
						VariableNode variableNode = column as VariableNode;

						sb.Append(WebLayoutHelper.BeginRow());
						sb.Append(Environment.NewLine);
						sb.Append(WebLayoutHelper.TextBlock(variableNode.VarRunTimeSelectorTextBlock, null, variableNode.Description));
						sb.Append(WebLayoutHelper.EndIfSimpleVariable());
						sb.Append(Environment.NewLine);

						Dictionary<string, object> props = new Dictionary<string, object>();

						props.Add("labelPosition", "None");

						sb.Append(WebLayoutHelper.Variable(variableNode.IsVisibleVariable, null, variableNode.Description, null, props));
						sb.Append(WebLayoutHelper.EndIfSimpleVariable());
						sb.Append(WebLayoutHelper.EndRow());

					}
					else
					{
						// SDT variable columns use the same row shape but take their caption from
						// SDTDescription and bind IsVisibleSDTVariable.
						if (column is SDTVariableNode && hideableSDTVariables.Contains(column as SDTVariableNode))
						{
							SDTVariableNode variableNode = column as SDTVariableNode;

							sb.Append(WebLayoutHelper.BeginRow());
							sb.Append(Environment.NewLine);
							sb.Append(WebLayoutHelper.TextBlock(variableNode.RunTimeSelectorTextBlock, null, variableNode.SDTDescription));
							sb.Append(WebLayoutHelper.EndIfSimpleVariable());
							sb.Append(Environment.NewLine);

							Dictionary<string, object> props = new Dictionary<string, object>();

							props.Add("labelPosition", "None");

							sb.Append(WebLayoutHelper.Variable(variableNode.IsVisibleSDTVariable, null, variableNode.SDTDescription, null, props));
							sb.Append(WebLayoutHelper.EndIfSimpleVariable());
							sb.Append(WebLayoutHelper.EndRow());

						}

					}

				}


			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override String GetGridAbstractWebForm(WebFormPart webFormPart, string orders, String conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();

			// The capacity is only an initial size, and the dictionary grows as the optional
			// entries below are added.
			Dictionary<string, object> gridProps = new Dictionary<string, object>(2);

			bool isWebPanel;
			bool hasWorkWithConditions;
			bool hasMultipleRows;
			// Only the combined result is used here; the out values are ignored.
			bool hasMultirrow = HasMultirrow(out isWebPanel, out hasWorkWithConditions, out hasMultipleRows);
			// For a multirow grid, sorting is turned off and BackStyle is forced. Otherwise
			// Sortable follows settings.Sortable unless the order-by user control is enabled. For
			// example, UseOrderByUserControl true with no multirow gives Sortable false.
			if (hasMultirrow)
			{
				gridProps.Add("Sortable", false);
				gridProps.Add("BackStyle", 3);
			}
			else if (!settings.UseOrderByUserControl)
			{
				gridProps.Add("Sortable", settings.Sortable);
			}
			else
			{
				gridProps.Add("Sortable", false);
			}

			gridProps.Add("AllowSelection", AllowSelection);

			// A collection is bound only for SDT grids, and a base table is set only when a base
			// transaction exists and the grid type is WithBaseTable.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				gridProps.Add("collection", GetSDTCollection());
			}

			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				gridProps.Add("ControlBaseTable", WebLayoutHelper.GetBaseTable(BaseTrn, Part.Model));
			}

			gridProps.Add("MaxRows", maxRows);

			// Drag-and-drop multiple selection turns on both drag and drop whatever AllowDrag and
			// AllowDrop say; otherwise each flag is added on its own and is left out when false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProps.Add("AllowDrag", true);
				gridProps.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					gridProps.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					gridProps.Add("AllowDrop", true);
				}
			}

			StringBuilder sb = new StringBuilder();
			// The class string starts from the theme class and gets a prefix when selection is
			// allowed. For example, a theme class "GridTheme" becomes "Grid_AllowSelection
			// GridTheme".
			String gridPropsString = GridThemeClass.ToString();
			if (AllowSelection)
			{
				gridPropsString = "Grid_AllowSelection " + gridPropsString;
			}
			// This condition must match the one before the closing fragments below; otherwise the
			// table and row opened here would be left unclosed or closed twice.
			if (HasMultipleSelection() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.BeginTable(TableGridContainer, settings.GridClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(Environment.NewLine);
				if (HasMultipleSelection())
				{
					Dictionary<string, object> chkAllProperties = new Dictionary<string, object>();
					chkAllProperties["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(CheckAll, settings.CheckAllClass, String.Empty, null, chkAllProperties));
					sb.Append(WebLayoutHelper.EndIfSimpleVariable());
					sb.Append(Environment.NewLine);
				}
			}
			// The orders and conditions received by this method are passed straight into the
			// grid's opening fragment.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(Grid, gridPropsString, conditions, orders, gridProps));

			// A multirow grid gets a fixed-width checkbox column bound to ItemSelected, placed
			// before all the regular columns.
			if (hasMultirrow)
			{
				Dictionary<String, object> attProperties = new Dictionary<string, object>();

				attProperties.Add("ColAutoResize", false);
				attProperties.Add("ColWidth", 20);
				attProperties.Add("Height", 17);
				attProperties.Add("ColVisible", true);
				attProperties.Add("ColumnClass", settings.ColumnClass);

				sb.Append(WebLayoutHelper.SimpleGridVariable(ItemSelected, "CheckBoxInGrid", String.Empty, null, attProperties));
			}

			// The regular columns are built from the children of the columns node after any
			// checkbox column.
			sb.Append(BuildGridColumns(GetChildByType<GridColumnsNode>(), webFormPart));

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			if (HasMultipleSelection() || ShouldGenerateOrderByUserControl())
			{
				// The order-by user control goes after the grid, in the same row of the wrapping
				// table.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndIfSimpleVariable());
					sb.Append(Environment.NewLine);

					Dictionary<String, object> controlProperties = new Dictionary<String, object>();
					// The "&" prefix makes the control properties refer to the GridOrders and
					// SelectedOrderBy variables rather than to literal text.
					controlProperties["GridOrders"] = "&" + GridOrders;
					controlProperties["SelectedOrderBy"] = "&" + SelectedOrderBy;

					sb.Append(WebLayoutHelper.UserControl(Part.Model, OrderByUC, "SELDAZOOrderBy", controlProperties));
				}
				// These closing fragments end the row and table opened when the same wrap
				// condition held above.
				sb.Append(WebLayoutHelper.EndIfSimpleVariable());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		#endregion

		#region Properties

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldGenerateOrderByUserControl()
		{
			// The result is true only when all of these hold: the work-with pattern applies, the
			// settings enable the order-by user control, an orders node exists with
			// ShowOrderOptions set, and at least one order option has a non-null Ascending.
			WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();

			if (IsWorkWithPattern())
			{
				if (settings.UseOrderByUserControl)
				{
					OrdersNode ordersNode = GetChildByType<OrdersNode>();

					if (ordersNode != null && ordersNode.ShowOrderOptions)
					{
						// The key test does not depend on the option being checked, so it requires
						// at least one key attribute or key variable anywhere in the grid. An
						// empty option list gives false.
						return ordersNode.GecyviLorptions().Any(@or => @or.Ascending != null && (GridAttributes.Any(a => a.IsKey) || GridVariables.Any(v => v.IsKey)));
					}
				}
			}

			return false;
		}

		#endregion
	}

}
