/*
 * Builds the abstract web form text for a grid node in a web panel designer. The class attributes
 * declare generated methods, controls and variables whose name templates embed {InternalName}.
 * AppendGridContentSettingsAbstractForm extends the base settings with one selector row per
 * hideable column when runtime column selection is on. GetGridAbstractWebForm turns designer
 * settings and node flags into grid properties, emits the grid and its columns, and can wrap them
 * in a table container holding a check-all variable and an order-by user control.
 * ShouldGenerateOrderByUserControl decides whether that order-by control is emitted, and
 * GetGridAbstractWebForm calls it again when closing the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Pickers;
using Jalnora.Common.Framework.Validation;
using LanviRa.Utils;
using Jalnora.Common.Framework.Localization;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The OrderByUC control and the GridOrders and SelectedOrderBy variables declared here are the
	// keys GetGridAbstractWebForm later passes to GetControlName and GetVariableName when it
	// builds the order-by user control.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Sub, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Subroutine, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Sub, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Pub, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Uc, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Uc, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// Generates the variable code when the grid is in the abstract form part.
		/// </summary>
		/// <param name="webFormPart">The part where the grid is.</param>
		/// <param name="sb">The stringbuilder where the code will be written.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]

		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			IEnumerable<AttributeNode> hideableAttributes;
			IEnumerable<VariableNode> hideableVariables;
			IEnumerable<SDTVariableNode> hideableSDTVariables;

			// The base content is written first, so any column selector rows follow it in the same
			// builder.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			if (AllowRuntimeColumnSelection)
			{
				// The hideable sets are computed only inside this branch; when runtime selection
				// is off, nothing beyond the base content is written.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);

				// Children are visited in the order they sit under the columns node, so selector
				// rows follow column order. Children that are not attribute, variable or SDT
				// variable nodes, or that are not in the matching hideable set, produce no row.
				foreach (BaseDesignerNode control in GetChildByType<Nodes.GridColumnsNode>().Children)
				{
					AttributeNode attr = control as AttributeNode;
					if (attr != null)
					{
						// Contains here is the LINQ extension over the sequence from
						// GetHideableColumns, so it uses default equality for the node.
						if (hideableAttributes.Contains(attr))
						{
							sb.Append(WebLayoutHelper.BeginRow());
							sb.Append(WebLayoutHelper.BeginCell());
							sb.Append(WebLayoutHelper.TextBlock(attr.GetControlName("RunTimeSelectionTextBlock"), null, attr.CaptionWebName));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.BeginCell());
							// The label is suppressed because the text block in the previous cell
							// already shows the same caption.
							sb.Append(WebLayoutHelper.Variable(attr.GetVariableName("IsVisibleVariable"), null, attr.CaptionWebName, null,
								new Dictionary<string, object>
								{
									{ "labelPosition", "None" }
								}));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.EndRow());
						}
					}
					else if (control is VariableNode)
					{
						VariableNode var = control as VariableNode;
						if (hideableVariables.Contains(var as VariableNode))
						{
							sb.Append(WebLayoutHelper.BeginRow());
							sb.Append(WebLayoutHelper.BeginCell());
							// Each row has two cells: a caption text block, then the column's
							// visibility variable.
							sb.Append(WebLayoutHelper.TextBlock(var.GetControlName("VarRunTimeSelectorTextBlock"), null, var.CaptionWebName));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.BeginCell());
							sb.Append(WebLayoutHelper.Variable(var.GetVariableName("IsVisibleVariable"), null, var.CaptionWebName, null,
								new Dictionary<string, object>
								{
									{ "labelPosition", "None" }
								}));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.EndRow());
						}
					}
					else if (control is SDTVariableNode)
					{
						SDTVariableNode sdt = control as SDTVariableNode;
						if (hideableSDTVariables.Contains(sdt as SDTVariableNode))
						{
							sb.Append(WebLayoutHelper.BeginRow());
							sb.Append(WebLayoutHelper.BeginCell());
							// The SDT branch uses its own keys, "RunTimeSelectorTextBlock" and
							// "IsVisibleSDTVariable", which differ from the attribute and variable
							// branches.
							sb.Append(WebLayoutHelper.TextBlock(sdt.GetControlName("RunTimeSelectorTextBlock"), null, sdt.CaptionWebName));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.BeginCell());
							sb.Append(WebLayoutHelper.Variable(sdt.GetVariableName("IsVisibleSDTVariable"), null, sdt.CaptionWebName, null,
								new Dictionary<string, object>
								{
									{ "labelPosition", "None" }
								}));
							sb.Append(WebLayoutHelper.EndCell());
							sb.Append(WebLayoutHelper.EndRow());
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the webpanel's grid code for the Web or AbstractWeb forms.
		/// </summary>
		/// <param name="webFormPart">The part where the grid is.</param>
		/// <param name="orders">All possible orders (filters) expresion.</param>
		/// <param name="conditions">Default grid filters (static conditions).</param>
		/// <param name="maxRows">Number of rows per grid.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)WebFormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> addProperties = new Dictionary<string, object>();
			StringBuilder sb = new StringBuilder();

			bool isMultirrow, sortable, allowSelection;
			// Only the returned flag is used here; the three out values are ignored.
			bool multirrow = HasMultirrow(out isMultirrow, out sortable, out allowSelection);

			// Sortable is set exactly once. Multirow forces false and adds BackStyle 3. Otherwise,
			// with DataSelectorOnGrid off, it copies EnableSortingOnGrids. With DataSelectorOnGrid
			// on, it is false.
			if (multirrow)
			{
				addProperties.Add("Sortable", false);
				addProperties.Add("BackStyle", 3);
			}
			else if (!webPanelDesignerSettings.DataSelectorOnGrid)
			{
				addProperties.Add("Sortable", webPanelDesignerSettings.EnableSortingOnGrids);
			}
			else
				addProperties.Add("Sortable", false);

			addProperties.Add("AllowSelection", AllowSelection);

			// SDT grids receive their collection, and base-table grids receive a control base
			// table only when a base transaction exists. A grid can get at most one of these
			// properties, since the two GridType checks exclude each other.
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)//SDT
			{
				addProperties.Add("collection", this.GetSDTCollection());
			}		
			if(this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				addProperties.Add("ControlBaseTable", this.BaseTrn.GetControlBaseTable(WebFormDesignerPart.Model));
			}

			addProperties.Add("MaxRows", maxRows);

			// Multiple-selection drag and drop turns on both flags. Otherwise AllowDrag adds drag
			// and, when AllowDrop is also set, drop. AllowDrop alone adds only drop. For example,
			// AllowDrag false and AllowDrop true gives only "AllowDrop".
			if(HasMultipleSelectionDragAndDrop())
			{
				addProperties.Add("AllowDrag", true);
				addProperties.Add("AllowDrop", true);
			}
			else if(this.AllowDrag)
			{
				addProperties.Add("AllowDrag", true);
				if(this.AllowDrop)
					addProperties.Add("AllowDrop", true);
			}	
			else if(this.AllowDrop)
				addProperties.Add("AllowDrop", true);

			string classValue = this.GridClass.ToString();

			// The selection class is prepended to the configured class, so a GridClass of "Grid"
			// becomes "Grid_AllowSelection Grid".
			if (AllowSelection)
				classValue = "Grid_AllowSelection " + classValue;

			// The same two conditions are checked again after the grid to close the row and the
			// container, so both checks must stay in step or the markup is left unbalanced. With
			// HasOrderByUC true, the first cell holds the CheckAll variable and the grid goes in
			// the next cell. Otherwise the grid shares the first cell.
			if ((HasOrderByUC()) || (ShouldGenerateOrderByUserControl()))
			{
				sb.Append(WebLayoutHelper.BeginTableContainer(GetControlName("TableGridContainer"), webPanelDesignerSettings.GridStyle));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				if (HasOrderByUC())
				{
					Dictionary<string, object> props = new Dictionary<string, object>();
					props.Add("labelPosition", "None");
					sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), webPanelDesignerSettings.TeaserBlockStyle, "",
							null, props));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), classValue, conditions, orders, addProperties));

			// In multirow mode, a fixed-width checkbox column for ItemSelected goes before the
			// regular columns.
			if (multirrow)
			{
				Dictionary<string, object> varAttributes = new Dictionary<string, object>();
				varAttributes.Add("ColAutoResize", false);
				varAttributes.Add("ColWidth", 20);
				varAttributes.Add("Height", 17);
				varAttributes.Add("ColVisible", true);
				varAttributes.Add("ColumnClass", webPanelDesignerSettings.MRMCCheckClass);
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, varAttributes));
			}

			// The columns node renders the regular grid columns. This assumes the grid has a
			// GridColumnsNode child.
			sb.Append(GetChildByType<Nodes.GridColumnsNode>().GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			if ((HasOrderByUC()) || (ShouldGenerateOrderByUserControl()))
			{
				// When the order-by control is generated, the grid's cell is closed and a new cell
				// is opened for it. The cell opened after the table container is then closed at
				// the end either way.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());

					Dictionary<string, object> orderByOptions = new Dictionary<string, object>();
					// Each option value is the variable's generated name prefixed with "&", so the
					// user control is bound to the GridOrders and SelectedOrderBy variables
					// declared on the class.
					orderByOptions["GridOrders"] = "&" + GetVariableName("GridOrders");
					orderByOptions["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");

					sb.Append(WebLayoutHelper.UserControl(
						this.WebFormDesignerPart.Model, GetControlName("OrderByUC"),
						"SELDAZOOrderBy", orderByOptions));
				}
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndTableContainer());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Tells if the webpanel designer is enable to have a user control for changing orders on grids (SELDAZOGridOrderBy).
		/// </summary>
		/// <returns>true: there is a SELDAZOGridOrderBy.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]

		internal bool ShouldGenerateOrderByUserControl()
		{
			// Settings are read again on each call, and GetGridAbstractWebForm calls this method
			// up to three times while building one grid.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)WebFormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			OrdersNode orders = this.GetChildByType<OrdersNode>();
			WebFormNode webFormNode = this.WebFormDesignerPart.RootNode as WebFormNode;
			// Every one of these must hold: the form shows the order-by control, the data selector
			// is on grids, and an orders node with order options exists. Then at least one order
			// option with a non-null Attribute must pass the grid test. A grid attribute passes
			// when it has the same attribute and direction, a non-"0" Order, is not code-behind
			// only, and is visible. A grid attribute that is code-behind only or not visible
			// passes on its own. Grid variables are matched by name against the option's Attribute
			// cast to VariableNode, with the same extra cases.
			return webFormNode.ShowOrderByUserControl && webPanelDesignerSettings.DataSelectorOnGrid && orders != null && orders.HasOrderOptions &&
				 orders.GecyviLorptions().Any(or => or.Attribute != null &&
					 (GridAttributes.Any(ga => (ga.Attribute == or.Attribute && ga.Descending == or.Descending && ga.Order != "0" && ga.OnlyCodeBehind == false && ga.Visible) || ga.OnlyCodeBehind || !ga.Visible)
					 || GridVariables.Any(gv => (gv.Name == (or.Attribute as VariableNode)?.Name && gv.Descending == or.Descending && gv.Order != "0" && gv.OnlyCodeBehind == false && gv.Visible || gv.OnlyCodeBehind || !gv.Visible))));
		}
	}
}
