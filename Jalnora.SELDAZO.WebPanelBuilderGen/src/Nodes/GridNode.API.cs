/*
 * Describes one grid inside a web panel designer: the class attributes declare the variables,
 * controls and events it produces, with names built from the node's InternalName. Property
 * visibility and default values depend on export setup, selection and model settings. The grid's
 * web form markup is built from designer settings and the node's own flags, then from the
 * GridColumnsNode child's columns. When a check-all variable or an order-by control is needed, the
 * grid sits in a one-row container table. A selection summary node can also be built from the grid
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration's name pattern substitutes {InternalName}, so the generated variables,
	// controls and events are named per grid node. For example, a node named Orders yields
	// GridTotal_Orders and the event 'Export_Orders'.
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Developer, "ExcelErr_{InternalName}", enableReset: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Developer, "ExcelFileName_{InternalName}", enableReset: true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Developer, "GridTotal_{InternalName}", enableReset: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Developer, "'Export_{InternalName}'", enableReset: true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "'ToggleContentView_{InternalName}'", enableReset: true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "GridFiltersUC_{InternalName}", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Developer, "GridColumns_{InternalName}", enableReset: true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Developer, "GridTotals_{InternalName}", enableReset: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Developer, "GridColumn_{InternalName}", enableReset: true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "ColumnFilterSections_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Developer, "'E_SelectColumns({InternalName})'", enableReset: true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "Export_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Developer, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Developer, "SelectedOrderBy_{InternalName}", enableReset: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Developer, "GridOrder_{InternalName}", enableReset: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Developer, "OrderByUC_{InternalName}.OrderByChanged", enableReset: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OnLineActivate({InternalName})'", enableReset: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Developer, "{InternalName}.OnLineActivate", enableReset: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Developer, "'E_HideShowColumns({InternalName})'", enableReset: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Developer, "GridOrders_{InternalName}", enableReset: true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Properties

		// Visibility depends on other settings rather than on the property alone, and any name not
		// listed here falls through to the base node. The three export-detail properties share one
		// check with ShouldGenerateExport. The Export property itself follows IsExportSupported.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ExportLayout" ||
				propertyName == "GeneratedExportObjectName")
			{
				return ShouldGenerateExport();
			}

			if (propertyName == "CustomRender")
			{
				// CustomRender is offered only when the part's root node is a WebFormNode.
				return GetPart().RootNode is WebFormNode;
			}

			if (propertyName == "Export")
			{
				return IsExportSupported();
			}

			if (propertyName == "GenerateOnLineActivateEvent")
			{
				// Reads AllowSelection from the bag being edited, not from the node, so the option
				// appears or hides as the user toggles selection.
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}

			if (propertyName == "ExportCondition")
			{
				return ShouldGenerateExport();
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Returns true with a computed value for the three export and column-selection properties,
		// and defers every other name to the base.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "GeneratedExportObjectName")
			{
				// Object and grid names are concatenated before substitution. Object "Customers"
				// with grid "Grid1" gives "CustomersGrid1", and a pattern such as
				// "Exp<ObjectName>" would become "ExpCustomersGrid1".
				string objectName = GetObject().Name + GetGridName();
				value = ExportSetupFromObject.SELDAZOExportSetup.TitleExportDefinitionObjectNamePattern.Replace("<ObjectName>", objectName);
				return true;
			}

			if (propertyName == "ExportLayout")
			{
				// When no default export layout is configured, the default is null but still
				// reported as found, so the base is not consulted.
				value = null;
				if (ExportSetupFromObject.SELDAZOExportSetup.DefaultExportLayout != null)
				{
					value = new KBObjectReference(ExportSetupFromObject.SELDAZOExportSetup.DefaultExportLayout);
				}
				return true;
			}

			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// The default comes from the model-level settings, so every new grid starts with
				// the model's choice.
				value = SettingsHelper.GetSettings(GetPart().Model).RuntimeColumnSelection;
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#endregion

		// Builds a Grid-type summary named after the grid plus "_SelectionSummary". It adds one
		// field per grid item, matched by item name and in GridItems order.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selSummaryNode;

			selSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)GetPart());
			selSummaryNode.RootName = GetGridName() + "_SelectionSummary";
			// The summary node is registered with the part before its fields are created and
			// attached.
			GetPart().RegisterNode(selSummaryNode);
			selSummaryNode.Type = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode selSummaryFieldNode;

				selSummaryFieldNode = new SelectionSummaryFieldNode(selSummaryNode, (FormDesignerPart)GetPart());
				selSummaryFieldNode.Name = item.Name;
				selSummaryNode.Childs.Add(selSummaryFieldNode);
			}

			return selSummaryNode;
		}

		#region Settings

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// If this node is inside a NestedGrid, then we don't need
				// to generate a GridKey, since it is provided from the NestedGrid parent
				if (IsNestedGrid)
				{
					return false;
				}

				// If there's at least one conditional action for any of the grid columns,
				// we need to generate a GridKey

				return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0
					|| ShouldGenerateNewRowSelection() ;
			}
		}
		#endregion

		// A new check-all control is used only in web forms, and only when HasMultirrow reports
		// multiwindow or multirow actions. The multiwindow-action flag it returns is not used
		// here.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (GetPart().RootNode is WebFormNode)
			{
				bool hasMultiwindowAction;
				bool bHasMultiwindow;
				bool bHasMultirrow;
				HasMultirrow(out hasMultiwindowAction, out bHasMultiwindow, out bHasMultirrow);
				return bHasMultiwindow || bHasMultirrow;
			}
			return false;
		}

		// BusinessAnalysisViewNode is dropped from the allowed children when it is not supported
		// for this grid. Otherwise the base list is returned unchanged.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		// Returns an empty string when runtime column selection is off. Otherwise it returns a
		// macro for the select-columns image control wired to this grid's SelectColumns event.
		protected override string getRuntimeColumnSelectionWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (!AllowRuntimeColumnSelection)
			{
				return string.Empty;
			}

			Image image = (Image)ImageHelper.GetImage(GetPart().Model, "SELDAZOSelectColumn");
			return MacroBuilder.GetMacro(GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Guid.ToString(), EventNameHelper.GetEventName(this, "SelectColumns"));
		}

		// The first dictionary holds grid properties. The second holds properties for the
		// row-selection variable column, which is only used when row selection is included.
		protected override string GridWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)GetPart()).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringGrid = new StringBuilder();
			Dictionary<string, object> dict = new Dictionary<string, object>(2);
			Dictionary<string, object> dictVariable;

			dictVariable = new Dictionary<string, object>(2);
			// Row selection forces sorting off and fixes the selection column at width 20 without
			// auto-resize. Otherwise DisableColumnsSort overrides ShouldEnableColumnsSort.
			if (ShouldIncludeRowSelection())
			{
				dict.Add("Sortable", false);
				dictVariable.Add("ColAutoResize", false);
				dictVariable.Add("ColWidth", 20);
			}
			else
			{
				if (settings.DisableColumnsSort)
				{
					dict.Add("Sortable", false);
				}
				else
				{
					dict.Add("Sortable", settings.ShouldEnableColumnsSort);
				}
			}
			if (CustomRender != null)
			{
				// Passes the custom render control's full parser name to the grid's SflRender
				// property.
				dict.Add("SflRender", Utility.GetParserFullControlName(CustomRender));
			}
			dict.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each is
			// added only when its own flag is set.
			if (HasMultipleSelectionDragAndDrop())
			{
				dict.Add("AllowDrag", true);
				dict.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					dict.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					dict.Add("AllowDrop", true);
				}
			}
			if (GridType == GridType_Enum.SDTGrid)
			{
				dict.Add("SdtColMember", GetSDTCollection());
			}
			// The control base table is written only for base-table grids that have a base
			// transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				dict.Add("ControlBaseTable", WidgetUtils.GetControlBaseTableText(BaseTrn, GetPart().Model));
			}

			// Opens a one-row container table. With check-all only, the cells are
			// [CheckAll][Grid]; with order-by only, [Grid][OrderBy]; with both,
			// [CheckAll][Grid][OrderBy].
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				stringGrid.Append(WebForm.BeginTable(GetControlName("TableGridContainer"), settings.GridContainerTableClass));
				stringGrid.Append(WebForm.BeginRow());
				stringGrid.Append(WebForm.BeginCell());
				if (ShouldGenerateNewCheckAll())
				{
					stringGrid.Append(WebForm.Variable(GetVariableName("CheckAll"), settings.CheckAllClass));
					stringGrid.Append(WebForm.EndCell());
					stringGrid.Append(WebForm.BeginCell());
				}
			}

			stringGrid.Append(WebForm.BeginGrid(GetControlName("Grid"), GetGridID().ToString(), conditions, orders, maxRows,
				Artech.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report,
				1, 0,
				dict));

			// The selection variable is appended before the column child's markup, so it becomes
			// the grid's first column.
			if (ShouldIncludeRowSelection())
			{
				stringGrid.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, dictVariable));
			}

			stringGrid.Append(base.GetChildByType<GridColumnsNode>().SetGridWebForm(webFormPart));
			stringGrid.Append(WebForm.EndGrid());

			// Must test the same condition as the opening block, or the container table's tags
			// would be left unbalanced.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					stringGrid.Append(WebForm.EndCell());
					stringGrid.Append(WebForm.BeginCell());
					// The "&amp;" prefix is the escaped "&" that marks the value as a variable
					// reference inside the attribute.
					stringGrid.Append("<gxSELDAZOOrderBy ControlName =\"" + GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetVariableName("SelectedOrderBy") + "\" />");
				}
				stringGrid.Append(WebForm.EndCell());
				stringGrid.Append(WebForm.EndRow());
				stringGrid.Append(WebForm.EndTable());
			}

			return stringGrid.ToString();
		}

		// The order-by control's click event keeps the parameters the user gave it; all other
		// methods use the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.AttributeName == "OrderByUCClick")
			{
				return true;
			}

			return base.KeepUserParameters(method);
		}

		// Returns null when the value is abstract-super, when runtime column selection is off, or
		// when no image named SELDAZOSelectColumn exists in the form part's model. Otherwise it
		// returns an image control carrying the SelectColumns event in eventGX.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (!IsAbstractSuperValue())
			{
				if (AllowRuntimeColumnSelection)
				{
					Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
					if (image != null)
					{
						Dictionary<string, object> dict = new Dictionary<string,object>();

						dict["eventGX"] = EventNameHelper.GetEventName(this, "SelectColumns");
						return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Guid.ToString(), dict);
					}
				}
			}
			return null;
		}
	}
}
