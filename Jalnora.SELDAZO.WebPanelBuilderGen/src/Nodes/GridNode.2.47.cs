/*
 * Defines a grid node for a web panel designer whose attributes declare the per-grid controls,
 * variables and events, each name carrying the {InternalName} placeholder. The node decides which
 * properties are visible and what their defaults are. It writes the grid's web form markup,
 * optionally wrapped in a table that holds a check-all control and an order-by user control, and
 * it can build a selection summary from its grid items. It also decides whether grid key and grid
 * settings code is needed. Most decisions read the owning FormDesignerPart's
 * WebPanelDesignerSettings or the generator of the main WebFormNode.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.UI.Framework.SelectedObject;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities.Attributes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Patterns;
using Jalnora.Genexus.Common.Parts.WebComponents;
using Jalnora.Genexus.Common.Parts.WinForms;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Converters;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Logger;
using Jalnora.SELDAZO.ObjectDesigner.PartDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DependenOn;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DropDataControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Global;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Tools;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and event name below embeds {InternalName}, so two grids on the same
	// panel yield separate names, for example GridOrders_Grid1 and GridOrders_Grid2.
	[NodeDefinition("Grid"
		, false
		, "LanviRa.Resources.Icons, Grid"
		, typeof(LanviRa.Resources.Icons)
		, InternalNameVisible = true
		, InternalNameDescription = "Name"
		, CaptionProperties = "InternalName")]
	[ControlDefAttribute("ExportControl", ControlType_Enum.WebUserControl,
		 ControlVisibilityType_Enum.ClassDeclaration, "Export_{InternalName}", false)]
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.WebUserControl,
		 ControlVisibilityType_Enum.ClassDeclaration, "GridTotalsUC_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.WebUserControl,
		 ControlVisibilityType_Enum.ClassDeclaration, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.WebUserControl,
		 ControlVisibilityType_Enum.ClassDeclaration, "OrderByUC_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.GlobalDefinition, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GlobalDefinition, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.GlobalDefinition, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.GlobalDefinition, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GlobalDefinition, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.GlobalDefinition, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.GlobalDefinition, "GridTotals_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AppliesToAllEvents, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AppliesToAllEvents, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.AppliesToAllEvents, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.MainAndEvents, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AppliesToAllEvents, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AppliesToAllEvents, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Main, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode,
		IVariablesGenerator,
		IGetAvailableConditionalColumnClasses,
		IGrid,
		IGenerateObject
	{
		#region properties stuffs
		// Export-related properties are visible only when export will be generated, and Export
		// itself only when it is supported. CustomRender is hidden when the main form uses the
		// WinForms generator. GenerateOnLineActivateEvent follows the AllowSelection value stored
		// in the property bag. Any other name falls through to the base class.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ExportCondition":
				case "ExportLayout":
					return ShouldGenerateExport();
				case "Export":
					return IsExportSupported();
				case "GeneratedExportObjectName":
					return ShouldGenerateExport();
				case "CustomRender":
					return (FirstOwner.GetMainOwnerObjWeb() as WebFormNode).Generator != WebFormGenerators_Enum.WinForms;
				case "GenerateOnLineActivateEvent":
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Returns true when this node supplies a default. AllowRuntimeColumnSelection and
		// ExportLayout return directly, GeneratedExportObjectName leaves the switch with a value,
		// and every other name is left to the base class.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = GetDefaultWebRuntimeColumnSelection();
					return true;
				case "GeneratedExportObjectName":
					// With object name Customers and InternalName Grid1, exportName is
					// CustomersGrid1. A pattern of Exp<ObjectName> then yields ExpCustomersGrid1.
					string exportName = KBObject.Name + InternalName;
					string exportNamePattern = DefaultGridExportStructure.Instance.GetPropertyDefaultValue<string>(PropertiesNames.DEFAULT_EXPORT_OBJECT_NAME);
					value = exportNamePattern.Replace("<ObjectName>", exportName);
					break;
				case "ExportLayout":
					value = null;
					if (BaseTrn != null)
					{
						value = new KBObjectReference(BaseTrn);
					}
					// Returns true even when BaseTrn is null, so the base class is never asked for
					// an ExportLayout default.
					return true;
			}
			// Only the GeneratedExportObjectName case reaches this point with a value. Unknown
			// names still have value null here and fall back to the base class.
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#endregion

		#region implement new interface

		// The summary is named InternalName plus _SelectionSummary, for example
		// Grid1_SelectionSummary. It is added to the owner before it is filled, and it gets one
		// field node per grid item, each bound to that item's BaseAttribute.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, (FormDesignerPart)FirstOwner);
			summaryNode.InternalName = InternalName + "_SelectionSummary";
			FirstOwner.AddNode(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in GridItems)
			{
				SelectionSummaryFieldNode sfn = new SelectionSummaryFieldNode(summaryNode, (FormDesignerPart)FirstOwner);
				sfn.BaseAttribute = gridItem.BaseAttribute;

				summaryNode.Nodes.Add(sfn);
			}
			return summaryNode;
		}

		#endregion

		#region Implementation of variable generator interface
		// Nested grids never need a key. Other grids need one if any Action under the columns node
		// has Confirm set to Conditional, and otherwise whenever new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;
				if (GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0)
					return true;
				return ShouldGenerateNewRowSelection();
			}
		}
		#endregion

		#region implementation of WinFormNodeBase interface

		// Applies only to non-WinForms forms. The on-hold flag from HasMultirrow is ignored, so
		// check-all is generated only for paginated or infinite-scroll grids.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (!(FirstOwner.GetMainOwnerObjWeb() as WebFormNode).IsWinForms)
			{
				bool onhold;
				bool pagination;
				bool infinitescroll;
				HasMultirrow(out onhold, out pagination, out infinitescroll);
				return pagination || infinitescroll;
			}

			return false;
		}
		#endregion

		// When BusinessAnalysisViewNode.IsSupported is false for this grid, that node type is
		// removed from the child types the base class allows.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		#region Web impl

		// Returns an empty string when runtime column selection is off. The image height comes
		// from the SELDAZOSelectColumn image object.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!AllowRuntimeColumnSelection)
			{
				return string.Empty;
			}
			Image imgSelectionColumns = (Image)ObjectsHelper.Get(FirstOwner.Model, "SELDAZOSelectColumn");
			// The image control takes the SelectColumns control name, and clicking it raises the
			// SelectColumns event.
			return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", imgSelectionColumns.Height.ToString(), GetEventSyntax("SelectColumns"));
		}

		// kwds holds the grid-level keywords passed to BeginGrid. settings applies only to the
		// ItemSelected column that row selection adds.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var prop = ((FormDesignerPart)FirstOwner).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder gridStart = new StringBuilder();
			Dictionary<string, object> kwds = new Dictionary<string, object>(2);
			Dictionary<string, object> settings = new Dictionary<string, object>(2);
			// Row selection always makes the grid unsortable and gives the selection column a
			// fixed width of 20 with auto-resize off. Without row selection, DisableSorting takes
			// precedence over the Sortable setting.
			if (ShouldIncludeRowSelection())
			{
				kwds.Add("Sortable", false);
				settings.Add("ColAutoResize", false);
				settings.Add("ColWidth", 20);
			}
			else
			{
				if (prop.DisableSorting)
				{
					kwds.Add("Sortable", false);
				}
				else
				{
					kwds.Add("Sortable", prop.Sortable);
				}
			}

			if (CustomRender != null)
			{
				kwds.Add("SflRender", CustomRender.Name);
			}

			kwds.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop, whatever the
			// individual flags say.
			if (HasMultipleSelectionDragAndDrop())
			{
				kwds.Add("AllowDrag", true);
				kwds.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					kwds.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					kwds.Add("AllowDrop", true);
				}
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				kwds.Add("SdtColMember", GetSDTCollection());
			}

			// ControlBaseTable is emitted only for WithBaseTable grids that have a base
			// transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				kwds.Add("ControlBaseTable", BaseTrn.GetBaseTableName(FirstOwner.Model));
			}

			// Opens a one-row wrapper table. When check-all is generated it occupies the first
			// cell and the grid moves into the next cell.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				gridStart.AppendLine(WebForm.BeginTable(GetControlName("TableGridContainer"), prop.TableGridContainerClass));
				gridStart.AppendLine(WebForm.BeginRow());
				gridStart.AppendLine(WebForm.BeginCell());
				if (ShouldGenerateNewCheckAll())
				{
					gridStart.AppendLine(WebForm.CheckControl(GetVariableName("CheckAll"), prop.CheckAllClass));
					gridStart.AppendLine(WebForm.EndCell());
					gridStart.AppendLine(WebForm.BeginCell());
				}
			}

			gridStart.AppendLine(WebForm.BeginGrid(GetControlName("Grid"),
				ShowBorderStyle.ToString(),
				conditions, orders, maxRows,
				BackColorStyle_Enum.Uniform, 1, 0, kwds));
			// The ItemSelected variable is written before the columns node output, so it becomes
			// the grid's first column.
			if (ShouldIncludeRowSelection())
			{
				gridStart.AppendLine(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, settings));
			}
			gridStart.AppendLine(base.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));
			gridStart.AppendLine(WebForm.EndGrid());

			// Re-evaluates the same two conditions used when opening, so the wrapper table always
			// closes exactly when it was opened. With check-all only, the layout is table, row,
			// check-all cell, grid cell. The order-by control adds one more cell after the grid.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					gridStart.AppendLine(WebForm.EndCell());
					gridStart.AppendLine(WebForm.BeginCell());
					// GridOrders and SelectedOrderBy are passed as "&amp;" plus the variable name,
					// so the control binds to the per-grid variables declared in the attributes.
					gridStart.AppendLine(string.Format("<gxSELDAZOOrderBy ControlName =\"{0}\" GridOrders=\"&amp;{1}\" SelectedOrderBy=\"&amp;{2}\" />", GetControlName("OrderByUC"), GetVariableName("GridOrders"), GetVariableName("SelectedOrderBy")));
				}
				gridStart.AppendLine(WebForm.EndCell());
				gridStart.AppendLine(WebForm.EndRow());
				gridStart.AppendLine(WebForm.EndTable());
			}
			return gridStart.ToString();
		}

		// OrderByUCClick always keeps the user's parameters, and every other method defers to the
		// base class.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick")
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}
		#endregion

		#region Comgine Web

		// The abstract layout variant returns null, not an empty string, when selection is off,
		// when the grid is asynchronous, or when the SELDAZOSelectColumn image is not found in
		// the model.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!AllowRuntimeColumnSelection)
				return null;
			if (this.IsAsynchronous())
				return null;
			// The image is looked up by class and qualified name in the part's model. Its event
			// syntax goes into an eventGX attribute instead of being passed directly as in the web
			// variant.
			Image imgSelectionColumns = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (imgSelectionColumns == null)
				return null;
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes["eventGX"] = GetEventSyntax("SelectColumns");
			return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", imgSelectionColumns.Height.ToString(), attributes);
		}

		#endregion

		// A true result from the base class always wins. Otherwise grid settings are generated
		// only when ReloadGridOnStart is on and the main form uses the WinForms generator, and
		// then only if runtime column selection is allowed.
		public override bool ShouldGenerateGridSettings()
		{
			var prop = ((FormDesignerPart)FirstOwner).GetSettingsProperties<WebPanelDesignerSettings>();
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			else if (!prop.ReloadGridOnStart)
			{
				return false;
			}
			else if ((FirstOwner.GetMainOwnerObjWeb() as WebFormNode).Generator != WebFormGenerators_Enum.WinForms)
			{
				return false;
			}
			else
			{
				return AllowRuntimeColumnSelection;
			}
		}
	}
}
