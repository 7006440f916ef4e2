/*
 * Supplies the design-time behaviour of a grid in a generated web panel. It decides which grid
 * properties are visible and what their defaults are, and lists the child node types the grid
 * accepts. It builds the grid's web form markup, with an optional wrapping table for a check-all
 * variable and an order-by control, and a column-selection image. It also builds a selection
 * summary node from the grid's items. The class attributes declare the controls, variables, events
 * and subroutines that the grid contributes.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Definition;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these ControlDef, VariableDef and MethodDef attributes includes
	// {InternalName}, so each grid's controls, variables and events get names tied to that grid.
	[NodeDefinition("Grid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = new string[]
	{
		"InternalName"
	}, IconType = typeof(Icons), IconName = "Grid", IsContainer = false), ControlDef("GridFiltersUC", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "GridFiltersUC_{InternalName}", false), VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Code, "ExcelErr_{InternalName}", true), VariableDef("ExcelFileName", VariableVisibilityType_Enum.Code, "ExcelFileName_{InternalName}", true), VariableDef("GridTotal", VariableVisibilityType_Enum.Code, "GridTotal_{InternalName}", true), VariableDef("GridColumns", VariableVisibilityType_Enum.Code, "GridColumns_{InternalName}", true), VariableDef("GridTotals", VariableVisibilityType_Enum.Code, "GridTotals_{InternalName}", true), VariableDef("GridColumn", VariableVisibilityType_Enum.Code, "GridColumn_{InternalName}", true), MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'Export_{InternalName}'", true), MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.UserWrite, "'ToggleContentView_{InternalName}'", true), MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'E_SelectColumns({InternalName})'", true), MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "OrderByUC_{InternalName}.OrderByChanged", true), ControlDef("GridTotalsUC", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "GridTotalsUC_{InternalName}", false), ControlDef("ColumnFilterSections", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "ColumnFilterSections_{InternalName}", false), ControlDef("SelectColumns", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "SELDAZOSelectColumns{InternalName}", false), ControlDef("OrderByUC", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "OrderByUC_{InternalName}", false), VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Code, "SelectedOrderBy_{InternalName}", true), VariableDef("GridOrder", VariableVisibilityType_Enum.Code, "GridOrder_{InternalName}", true), ControlDef("ExportControl", ControlType_Enum.ServerSide, ControlVisibilityType_Enum.SourceControl, "Export_{InternalName}", false), MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OnLineActivate({InternalName})'", true), MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_HideShowColumns({InternalName})'", true), VariableDef("GridOrders", VariableVisibilityType_Enum.Code, "GridOrders_{InternalName}", true), MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Six property names get their own rule and every other name goes to the base class; each
		// rule turns visibility on only when the feature it configures can apply.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool result;
			if (propertyName == "Export")
			{
				result = this.IsExportSupported();
			}
			else if (propertyName == "ExportLayout" || propertyName == "ExportCondition" || propertyName == "GeneratedExportObjectName")
			{
				result = this.ShouldGenerateExport();
			}
			else if (propertyName == "GenerateOnLineActivateEvent")
			{
				// Reads AllowSelection from the bag passed in rather than from the node, so
				// visibility follows the value in the bag being edited.
				result = propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			else if (propertyName == "CustomRender")
			{
				// CustomRender is offered only when the design's web form is a WebFormNode.
				WebFormNode webFormNode = base.Design.WebForm as WebFormNode;
				result = (webFormNode != null);
			}
			else
			{
				result = base.IsVisibleProperty(propertyName, propertyBag);
			}
			return result;
		}

		// Returns true for each name it handles, even when the value it sets is null, so the base
		// class is not consulted for those names.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = ObjectDesignerSettings.Get(base.Design.Model).AllowRuntimeColumnSelection;
				return true;
			}
			if (propertyName == "ExportLayout")
			{
				// When there is no default export layout, the method still returns true with a
				// null value, so ExportLayout gets no default.
				if (ExportLayoutHelper.GetDefaultExportLayout() != null)
				{
					value = new KBObjectReference((KBObject)ExportLayoutHelper.GetDefaultExportLayout());
				}
				return true;
			}
			if (propertyName == "GeneratedExportObjectName")
			{
				// For example, an object named Customers with grid reference Grid1 puts
				// CustomersGrid1 in place of "<ObjectName>" in the pattern.
				string text = base.KBObject.Name + this.GetGridReference();
				value = GridConstants.GeneratedExportObjectNamePattern.Replace("<ObjectName>", text);
				return true;
			}
			// For names not handled above, value is still null here, so the base class decides the
			// default.
			return value != null || base.GetDefaultValue(propertyName, properties, out value);
		}

		// Registers the new summary with the design before filling it, then adds one field child
		// per grid item that carries the item's attribute name. A grid with no items yields a
		// registered summary with no fields.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, base.Design);
			base.Design.RegisterSelectionSummaryNode(selectionSummaryNode);
			selectionSummaryNode.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			selectionSummaryNode.GridReference = this.GetGridReference() + "_SelectionSummary";
			// The enumerator is disposed in the finally block, even if creating a field node
			// throws.
			IEnumerator<IGridItem> enumerator = this.GridItems.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IGridItem current = enumerator.Current;
					SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, base.Design);
					selectionSummaryFieldNode.AttributeName = current.AttributeName;
					selectionSummaryNode.Childs.Add(selectionSummaryFieldNode);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return selectionSummaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never need a key. Otherwise a key is needed when any Action at any
				// depth under the columns node has Confirm="Conditional", or when new row
				// selection is generated.
				return !this.IsNestedGrid && (base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 || this.ShouldGenerateNewRowSelection());
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			bool result;
			if (base.Design.WebForm as WebFormNode == null)
			{
				// The first out value is discarded; the check-all is wanted when there is
				// multi-row support or multi-row actions.
				HasMultirrow(out bool _, out bool hasMultirrow, out bool hasMultirrowActions);
				result = hasMultirrow | hasMultirrowActions;
			}
			else
			{
				result = false;
			}
			return result;
		}

		// BusinessAnalysisViewNode is removed from the allowed child types when it is not
		// supported for this grid.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where((Type c) => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			string result;
			// Returns an empty string when runtime column selection is off or when the
			// SELDAZOSelectColumn image cannot be found. Otherwise it returns an image control
			// wired to the SelectColumns event.
			if (!this.AllowRuntimeColumnSelection)
			{
				result = string.Empty;
			}
			else
			{
				Image image = (Image)ImageHelper.Get(base.Design.Model, "SELDAZOSelectColumn");
				if (image == null)
				{
					return string.Empty;
				}
				result = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.ObjId.ToString(), this.GetOnEventMethodName("SelectColumns"));
			}
			return result;
		}

		// Builds the grid's properties first, then writes the optional opening of the wrapping
		// table, the grid with its columns, and the matching close of the table.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settingsProperties = base.Design.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			// Row selection turns off sorting and gives the ItemSelected column a fixed width of
			// 20 with no auto-resize. Without row selection, DisableColumnSorting takes precedence
			// over AllowColumnSorting.
			if (this.ShouldIncludeRowSelection())
			{
				dictionary.Add("Sortable", false);
				itemSelectedProperties.Add("ColAutoResize", false);
				itemSelectedProperties.Add("ColWidth", 20);
			}
			else if (settingsProperties.DisableColumnSorting)
			{
				dictionary.Add("Sortable", false);
			}
			else
			{
				dictionary.Add("Sortable", settingsProperties.AllowColumnSorting);
			}
			if (this.CustomRender != null)
			{
				dictionary.Add("SflRender", this.CustomRender.Name);
			}
			dictionary.Add("AllowSelection", this.AllowSelection);
			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// added only when its own property is set.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					dictionary.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					dictionary.Add("AllowDrop", true);
				}
			}
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				dictionary.Add("SdtColMember", this.GetSDTCollection());
			}
			if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				dictionary.Add("ControlBaseTable", this.BaseTrn.Resolve(base.Design.Model));
			}
			// The wrapping table has one row. With both features on, the cells are
			// [CheckAll][Grid][OrderBy]; with only order-by they are [Grid][OrderBy]; with only
			// check-all they are [CheckAll][Grid].
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				stringBuilder.AppendLine(WebForm.BeginTable(this.GetControlName("TableGridContainer"), settingsProperties.TableGridContainerClass));
				stringBuilder.AppendLine(WebForm.BeginRow());
				stringBuilder.AppendLine(WebForm.BeginCell());
				if (this.ShouldGenerateNewCheckAll())
				{
					stringBuilder.AppendLine(WebForm.Variable(this.GetVariableName("CheckAll"), settingsProperties.CheckAllClass));
					stringBuilder.AppendLine(WebForm.EndCell());
					stringBuilder.AppendLine(WebForm.BeginCell());
				}
			}
			stringBuilder.AppendLine(WebForm.BeginGrid(this.GetControlName("Grid"), this.GridColumnsCount.ToString(), conditions, orders, new int?(maxRows), new BackColorStyle_Enum?(BackColorStyle_Enum.Uniform), new int?(1), new int?(0), dictionary));
			// The ItemSelected variable is written before the columns node's output, so it becomes
			// the grid's first column.
			if (this.ShouldIncludeRowSelection())
			{
				stringBuilder.AppendLine(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, new bool?(true), null, itemSelectedProperties));
			}
			stringBuilder.AppendLine(base.GetChildByType<GridColumnsNode>().GridColumnsWebForm(webFormPart));
			stringBuilder.AppendLine(WebForm.EndGrid());
			// The closing tags test the same conditions as the opening ones, so both methods must
			// return the same results within one call, or the table markup will not balance.
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					stringBuilder.AppendLine(WebForm.EndCell());
					stringBuilder.AppendLine(WebForm.BeginCell());
					// The "&amp;" prefix escapes the ampersand that marks the variable references
					// inside the attribute values.
					string str = "<gxSELDAZOOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />";
					stringBuilder.AppendLine(str);
				}
				stringBuilder.AppendLine(WebForm.EndCell());
				stringBuilder.AppendLine(WebForm.EndRow());
				stringBuilder.AppendLine(WebForm.EndTable());
			}
			return stringBuilder.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// OrderByUCClick keeps its user parameters in addition to any that the base class
			// keeps.
			return method.Name == "OrderByUCClick" || base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			string result;
			// Unlike getRuntimeColumnSelectionWebForm, this returns null rather than an empty
			// string and is also turned off on mobile. It looks up the image in the web form
			// part's model and passes the event under the "eventGX" key.
			if (!this.AllowRuntimeColumnSelection || this.IsMobile())
			{
				result = null;
			}
			else
			{
				Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (image == null)
				{
					return null;
				}
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["eventGX"] = this.GetOnEventMethodName("SelectColumns");
				result = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.ObjId.ToString(), dictionary);
			}
			return result;
		}
	}
}
