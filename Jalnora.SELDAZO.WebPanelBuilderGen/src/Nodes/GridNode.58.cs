/*
 * Defines the designer node for a data grid in a web panel and turns its settings into generated
 * layout markup. The class attributes declare the controls, variables, events and subroutines the
 * grid brings along, each under an alias with a name template built from InternalName. Property
 * visibility and default values depend on the bound object (BasedOn), the container web form's
 * generator and the export helpers. GridWebForm writes the grid markup into one string, wrapping
 * it in a one-row table when a check-all box or an order-by control must sit beside it. Several
 * methods read WebPanelDesignerSettings from the FormDesignerPart that serves as DataProvider.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Diagnostics;
using System.Collections;

using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.References.Parsers;
using Artech.Udm.Framework.References.Types;
using Artech.Udm.Framework.References.Types.HyperLink;
using Artech.Udm.Framework.References.Types.Path;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Dialogs;
using Artech.Architecture.UI.Framework.Explorers.Providers;
using Artech.Architecture.UI.Framework.HelpSystem;
using Artech.Architecture.UI.Framework.Items;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.UIModel.Designer;
using Artech.Architecture.UI.Framework.UIModel.Models;
using Artech.Architecture.UI.Framework.UIModel.Validations;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Factories;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Visitors;
using Artech.Genexus.Common.Visitors.Parameters;
using Artech.Genexus.Common.Parts.SDT;
using GeneXusAttributes = Artech.Genexus.Common.Attributes;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.ContextHelp;
using Artech.Genexus.Common.Objects.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.GridColumn;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Part;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Events.WaitActions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Command;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Event.Actions;
using KB = Jalnora.SELDAZO.ObjectDesigner.UDM.Models;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Expressions.ExpressionParser;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Jalnora.SELDAZO.ObjectDesigner.Conversion;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Interop;
using Artech.Common.Caching;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using Artech.Common.Commands;
using LibObject = Artech.Architecture.Common.Objects.Object;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Properties.HTMLSFL;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The aliases declared here, such as SelectColumns, OrderByUC, GridOrders, SelectedOrderBy and
	// OrderByUCClick, are the names the methods below pass to GetDesignerControlByName,
	// GetDesignerVariableByName, GetDesignerMethodByName and KeepUserParameters, so renaming one
	// requires changing both places.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Prototype, "'Export_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Prototype, "Export_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Prototype, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Prototype, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Prototype, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Prototype, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Prototype, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Prototype, "GridColumn_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Prototype, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Prototype, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Prototype, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Prototype, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Prototype, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Prototype, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Prototype, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Handles the properties specific to this grid and passes every other name to the base
		// class; the first matching branch decides.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "GenerateOnLineActivateEvent")
			{
				// Reads AllowSelection from the property bag being edited rather than from this
				// node, so visibility follows the value currently in that bag.
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			else if (propertyName == "CustomRender")
			{
				// CustomRender is offered only when the web form containing the grid uses a
				// generator other than the enum's default value.
				WebFormNode webFormNode = (this.DataProvider.VariableContainer as WebFormNode);
				return webFormNode.WebFormGenerator != default(WebFormGenerators_Enum);
			}
			else if (propertyName == "Export")
			{
				return IsExportSupported();
			}
			else if (propertyName == "GeneratedExportObjectName" || propertyName == "ExportLayout" || propertyName == "ExportCondition")
			{
				// The three export detail properties are shown or hidden together, all through
				// ShouldGenerateExport.
				return ShouldGenerateExport();
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		// Returns true when this class supplies the default itself; each handled branch returns
		// true even when the value stays null, so the base class is not consulted for those names.
		[MethodImpl(MethodImplOptions.NoInlining)]

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// AllowRuntimeColumnSelection defaults to true only when a BasedOn object exists
				// and is based on an abstract data provider; with no BasedOn it defaults to false.
				value = this.BasedOn != null && this.BasedOn.IsAbstractDataProviderBased();
				return true;
			}
			else if (propertyName == "ExportLayout")
			{
				value = null;
				if (this.BasedOn != null)
				{
					// ExportLayout defaults to a reference to the BasedOn object, or to null when
					// there is none.
					value = new KBObjectReference(this.BasedOn);
				}
				return true;
			}
			else if (propertyName == "GeneratedExportObjectName")
			{
				// For example, prefix "X" and PatternName "Orders" give "XOrders", and an export
				// pattern "<ObjectName>Proc" then yields "XOrdersProc".
				var linkedObject = this.Environment.ExportObjectPrefix + this.PatternName;
				value = this.Environment.ExportObjectPattern.Replace("<ObjectName>", linkedObject);
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}
		/// <summary>
		/// Generates the selection summary node.
		/// </summary>
		/// <returns>The selection summary node.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary node is named after PatternName plus "_SelectionSummary" and is passed
			// to InitializeNode before any field nodes are attached.
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)DataProvider);
			selectionSummaryNode.Name = this.PatternName + "_SelectionSummary";
			this.DataProvider.InitializeNode(selectionSummaryNode);
			selectionSummaryNode.GridSummaryToRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Adds one summary field per grid item, in GridItems order; each item is cast to
			// BaseNode, so every grid item must derive from it.
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)DataProvider);
				selectionSummaryFieldNode.GridItemNode = (BaseNode)gridItem;

				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Removes BusinessAnalysisViewNode from the allowed child types when that view is not
			// supported for this grid; otherwise returns the base list unchanged.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				IEnumerable<Type> childTypes = base.GetSupportChildsTypes();
				IEnumerable<Type> filteredChildTypes = childTypes.Where(c => c != typeof(BusinessAnalysisViewNode));
				return filteredChildTypes;
			}
			return base.GetSupportChildsTypes();
		}



		// Nested grids never need a grid key. Other grids need one when any column action asks for
		// conditional confirmation or when new-row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.IsNestedGrid)
				{
					return false;
				}
				// The XPath ".//" searches every descendant of the columns node, so actions at any
				// depth count.
				return this.GetChildByType<GridColumnsNode>().SelectElements(@".//Action[@Confirm = ""Conditional""]").Count() > 0 || ShouldGenerateNewRowSelection();
			}
		}

        // Grid-template layouts never get the new check-all. Otherwise it is generated only when a
        // multirow or horizontal XGrid is in use; a standard XGrid alone returns false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {

			WebFormNode webForm = (this.DataProvider.VariableContainer as WebFormNode);

			// When the container is not a WebFormNode, webForm is null and the template check is
			// skipped.
			if (webForm != null && webForm.Layout.IsGridTemplate())
			{
				return false;
			}

			bool standardXGridUsed;
			bool multirowXGridUsed;
			bool horizontalXGridUsed;

			HasMultirrow(out standardXGridUsed, out multirowXGridUsed, out horizontalXGridUsed);
			return multirowXGridUsed || horizontalXGridUsed;
		}

        // Returns image markup bound to the SelectColumns event, or an empty string when runtime
        // column selection is off or the model has no image named K2BSelectColumn.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!this.AllowRuntimeColumnSelection)
            {
                return string.Empty;
            }
            Image image = (Image)Image.Get(this.DataProvider.Model, "K2BSelectColumn");
            if (image == null)
            {
                return string.Empty;
            }
            return WebForm.Image(this.GetDesignerControlByName("SelectColumns"), "K2BActionGridImage", image.Id.ToString(), this.GetDesignerMethodByName("SelectColumns"));
        }
        // Unlike the method above, this variant returns null rather than an empty string, also
        // returns null for grids based on an SDT, and passes the event through an attribute
        // dictionary under the key "eventGX".
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.AllowRuntimeColumnSelection && !this.IsBasedOnSdt())
            {
                Image image = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
                if (image == null)
                {
                    return null;
                }
                var attributes = new Dictionary<string, object>();
                attributes["eventGX"] = this.GetDesignerMethodByName("SelectColumns");
                return WebLayoutHelper.Image(this.GetDesignerControlByName("SelectColumns"), "K2BActionGridImage", image.Id.ToString(), attributes);
            }
            return null;
        }


        // Output order is: optional wrapper table and check-all cell, the grid start, the optional
        // selection variable, the columns, the grid end, then the optional order-by cell and
        // wrapper close.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {

			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.DataProvider).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();


			StringBuilder sb = new StringBuilder();



			Dictionary<string, object> gxAttributes;
			gxAttributes = new Dictionary<string, object>(2);

			Dictionary<string, object> gxMetadataAttrs;
			gxMetadataAttrs = new Dictionary<string, object>(2);

			// Row selection takes precedence over both sorting settings: sorting is turned off and
			// the selection checkbox gets a fixed width of 20 with auto-resize off.
			// gxMetadataAttrs is applied only to that checkbox variable.
			if (ShouldIncludeRowSelection())
			{
				gxAttributes.Add("Sortable", false);
				gxMetadataAttrs.Add("ColAutoResize", false);
				gxMetadataAttrs.Add("ColWidth", 20);
			}
			else if (designerSettings.DisableGridColumnSorting)
			{
				gxAttributes.Add("Sortable", false);
			}
			else
			{
				gxAttributes.Add("Sortable", designerSettings.AutoSortGridColumns);
			}

			if (this.CustomRender != null)
			{
				gxAttributes.Add("SflRender", this.CustomRender.ToString());
			}

			gxAttributes.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop on; otherwise
			// each flag is added only when its own property is true.
			if (HasMultipleSelectionDragAndDrop())
			{
				gxAttributes.Add("AllowDrag", true);
				gxAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag == true)
				{
					gxAttributes.Add("AllowDrag", true);
				}

				if (this.AllowDrop == true)
				{
					gxAttributes.Add("AllowDrop", true);
				}
			}

			// SDT grids name their collection member, while base-table grids name their base
			// transaction's web control; a grid gets at most one of these attributes.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				gxAttributes.Add("SdtColMember", this.GetSDTCollection());
			}

			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				gxAttributes.Add("ControlBaseTable", WebForm.GetWebControlName(BaseTrn, this.DataProvider.Model));
			}

			// The wrapper table is opened under the same condition that closes it below, so the
			// two conditions must stay identical. When both features are on, the row holds three
			// cells: check-all, grid, order-by.
			if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
			{
				// When check-all is not generated, the grid shares the first cell of the row.
				sb.Append(PackageSmartLayoutWriter.TableGridBegin(this.GetDesignerControlByName("TableGridContainer"), designerSettings.CssForGridContainer));
				sb.Append(PackageSmartLayoutWriter.RowBegin());
				sb.Append(PackageSmartLayoutWriter.CellBegin());

				if (ShouldGenerateCheckAll())
				{
					sb.Append(PackageSmartLayoutWriter.CheckAll(this.GetDesignerVariableByName("CheckAll"), designerSettings.CheckAllText));
					sb.Append(PackageSmartLayoutWriter.CellEnd());
					sb.Append(PackageSmartLayoutWriter.CellBegin());
				}
			}

			// BeginGrid receives both the MaxRows property, as a string, and the maxRows argument
			// passed into this method.
			sb.Append(WebForm.BeginGrid(this.GetDesignerControlByName("Grid"), this.MaxRows.ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, gxAttributes));

			// The selection variable is written before the columns, so it becomes the first column
			// of the grid.
			if (ShouldIncludeRowSelection())
			{
				sb.Append(WebForm.GridVariable(this.GetDesignerVariableByName("ItemSelected"), string.Empty, string.Empty, true, null, gxMetadataAttrs));
			}

			// Column markup is produced entirely by the GridColumnsNode child.
			sb.Append(base.GetChildByType<GridColumnsNode>().ColumnsWebForm(webFormPart));
			sb.Append(PackageSmartLayoutWriter.EndGrid());

			if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
			{
				// The cell holding the grid is closed and a new one opened for the order-by
				// control, so the control renders to the grid's right.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(PackageSmartLayoutWriter.CellEnd());
					sb.Append(PackageSmartLayoutWriter.CellBegin());
					// The OrderByUC control is written as raw markup, not through the layout
					// writer, so attribute quoting and the "&amp;" prefix before each variable
					// name must be kept by hand; the variables it binds are GridOrders and
					// SelectedOrderBy.
					sb.Append(@"<gxK2BOrderBy ControlName =""" + this.GetDesignerControlByName("OrderByUC") + @""" GridOrders=""&amp;" + this.GetDesignerVariableByName("GridOrders") + @""" SelectedOrderBy=""&amp;" + this.GetDesignerVariableByName("SelectedOrderBy") + @""" />");
				}
				// This closes whichever cell was opened last: the order-by cell, or the grid's
				// cell when only check-all is generated.
				sb.Append(PackageSmartLayoutWriter.CellEnd());
				sb.Append(PackageSmartLayoutWriter.RowEnd());
				sb.Append(PackageSmartLayoutWriter.TableEnd());
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// The order-by change event keeps the parameters the user gave it; every other method
			// follows the base rule.
			if (method.Alias == "OrderByUCClick")
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}


		// Grid settings are generated when the base class requires them. Otherwise they require
		// EnableGridEditing, the default web form generator and runtime column selection to be on.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateGridSettings()
		{
			// Settings are read before the base check, although they are used only when that check
			// returns false.
			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.DataProvider).GetSettingsProperties<WebPanelDesignerSettings>();


			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			if (!designerSettings.EnableGridEditing)
			{
				return false;
			}

			// Any non-default generator returns false here, even when runtime column selection is
			// on.
			if ((this.DataProvider.VariableContainer as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
			{
				return AllowRuntimeColumnSelection;
			}
			return false;
		}
	}
}
