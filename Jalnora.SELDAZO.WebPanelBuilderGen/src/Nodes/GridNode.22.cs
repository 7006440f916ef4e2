/*
 * A designer node for a web-form grid that decides which runtime grid features get generated and
 * how the grid's properties behave in the designer. Most answers come from the child
 * GridColumnsNode, which is looked up again on every call; when it is absent, most checks fall
 * back to off or Never. The node also switches properties' visibility and defaults by name, builds
 * a selection summary with one field per grid column, and decides when a grid key, a new check-all
 * or the column selection markup is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DocObjectHelpers.BasicConfig;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parser;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.GXAppExportModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Events;
using LanviRa.Resources.Editors.UI;
using Jalnora.Udm.Framework.RuleParser;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Controls;
using Jalnora.Common.Framework.Resources;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.GXplorer.Common;
using System.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.GXAppExportModel.AnalyticSuite;
using Jalnora.SELDAZO.Common.CsvStructures;
using Jalnora.SELDAZO.ObjectDesigner.UDM.GridColumns;
using Jalnora.SELDAZO.ObjectDesigner.ExportLayout.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Components.Packages.Editors.LayoutPackage;
using static System.FormattableString;
using static Jalnora.SELDAZO.Common.Entities.Entity;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each method, control and variable name template below embeds {InternalName}, so every grid
	// on a form gets its own generated names; OrderByUC and ExtendedGridUC share the same template
	// and so resolve to the same control name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AnalyticControl, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Form, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Objects names

		// Each read builds a new ImportFromCsvInfo from the three generated object name
		// properties, so changing the returned instance does not change the node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				return new ImportFromCsvInfo()
				{
					GeneratedObjectName = ImportFromCsvGeneratedObjectName,
					GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName,
					GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName
				};
			}
		}

		#endregion

		#region Grid settings

		/// <summary>
		/// Determines if should generate runtime column selection.
		/// </summary>
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			// These three out targets only satisfy the signature of
			// ShouldGenerateRuntimeColumnSelection; the lists it returns are discarded here.
			IEnumerable<AttributeNode> attrList;
			IEnumerable<VariableNode> varList;
			IEnumerable<SDTVariableNode> sdtVarList;

			// The && short-circuits, so when the property value is false,
			// ShouldGenerateRuntimeColumnSelection is never called.
			return GetAllowRuntimeColumnSelectionValue() &&
				ShouldGenerateRuntimeColumnSelection(out attrList, out varList, out sdtVarList);
		}

		/// <summary>
		/// Returns the value of the AllowRuntimeColumnSelection property of the grid columns.
		/// </summary>
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// With grid settings generation off and a form whose generator type is Grid, runtime
			// column selection is reported as off whatever the columns property says.
			if (!GenerateGridSettings)
			{
				WebFormNode webForm = (this.GetObject() as WebFormNode);
				if (webForm.GetGeneratorType() == WebFormGenerators_Enum.Grid)
				{
					return false;
				}
			}

			// A grid with no GridColumnsNode child has no columns to choose from, so the feature
			// is off.
			if (this.GetChildByType<GridColumnsNode>() == null)
			{
				return false;
			}

			// The property value is unboxed straight to bool, so it must hold a bool for this cast
			// to succeed.
			return (bool)this.GetChildByType<GridColumnsNode>().GetPropertyValue(GridColumnsNode.ALLOW_RUNTIME_COLUMN_SELECTION_PROPERTY);
		}

		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			// Only a value set explicitly on the columns node counts; if the property is unset, or
			// there is no columns node, the result is No instead of the node's FreezeColumnTitles
			// value.
			if (this.GetChildByType<GridColumnsNode>() == null || !this.GetChildByType<GridColumnsNode>().IsPropertySet((PropertyDefinition)GridColumnsNode.FREEZE_COLUMN_TITLES_PROPERTY))
			{
				return FreezeColumnTitlesEnum.No;
			}
			return this.GetChildByType<GridColumnsNode>().FreezeColumnTitles;
		}

		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (this.GetChildByType<GridColumnsNode>() == null)
			{
				// Without a columns node the grid never scrolls horizontally.
				return HorizontalScrollEnum.Never;
			}
			return this.GetChildByType<GridColumnsNode>().HorizontalScroll;
		}

		/// <summary>
		/// Determines whether to generate the Grid config subroutine to perform any action on the grid.
		/// </summary>
		public bool ShouldGenerateGridConfiguration()
		{
			// Any one of the three features is enough; for example, with column selection and
			// freezing both off but column reordering set to anything other than DoNotAllow, the
			// configuration subroutine is still generated.
			return (ShouldGenerateAllowRuntimeColumnSelection() || ShouldGenerateFreezeColumnTitles() || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.DoNotAllow);
		}

		/// <summary>
		/// Determines whether to include the UI for Freezing Column Titles
		/// </summary>
		public override bool IncludeFreezeColumnTitlesUI { get { return GetFreezeColumnTitles() == FreezeColumnTitlesEnum.Yes; } }

		/// <summary>
		/// Returns the conditional theme classes of the columns.
		/// </summary>
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				// The null-conditional yields null, not an empty set, when the grid has no columns
				// node.
				return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}
		#endregion

		#region Designer Overrides
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Names are compared ignoring case; the export object name and layout are shown only
			// while the export type is among the selected export or import types.
			if (string.Compare(propertyName, "GeneratedExportObjectName", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(propertyName, "ExportLayout", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return Get<ExportTypeCollection>(ExportGenerators).SelectedExportImportTypes.Any(x => (x == ReportTypes.ExportType));
			}
			else if (string.Compare(propertyName, "Export", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return IsExportSupported();
			}
			else if (string.Compare(propertyName, "GenerateOnLineActivateEvent", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// The OnLineActivate option is read from the property bag being edited, so it is
				// shown only while AllowSelection is true there.
				bool allowSelection = propertyBag.GetPropertyValue<bool>("AllowSelection");
				return allowSelection;
			}
			else if (string.Compare(propertyName, "CustomRender", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// CustomRender is hidden when the form's generator type is Grid.
				return (this.GetObject() as WebFormNode).GetGeneratorType() != WebFormGenerators_Enum.Grid;
			}
			else if (string.Compare(propertyName, "ExportCondition", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return Get<ExportTypeCollection>(ExportGenerators).SelectedExportImportTypes.Any(x => (x == ReportTypes.ExportType));
			}
			// Any other property name keeps the base class visibility rule.
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Returning true marks the default as handled even when no default export layout
			// exists; the value then stays null.
			if (string.Compare(propertyName, "ExportLayout", StringComparison.OrdinalIgnoreCase) == 0)
			{
				KBObject exportLayout = Get<IDefaultDescriptor>(properties).DefaultExportLayout;
				if (exportLayout != null)
				{
					value = new KBObjectReference(exportLayout);
				}

				return true;
			}

			if (string.Compare(propertyName, "GeneratedExportObjectName", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// The object name and grid name are joined and put in place of "<ObjectName>" in
				// the descriptor's default name; for example, object Customers with grid Grid1 and
				// a template "<ObjectName>Export" gives CustomersGrid1Export.
				string preferredName = KBObject.Name + InternalName;
				value = Get<IDefaultDescriptor>(properties).DefaultObjectName.Replace("<ObjectName>", preferredName);

				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary is created with this grid as its parent and the form's designer part,
			// then filled with fields.
			SelectionSummaryNode summary = new SelectionSummaryNode(this, ((WebFormNode)this.GetObject()).GetFormDesignerPart());
			// The summary name is derived from the grid's, so Grid1 yields Grid1_SelectionSummary.
			summary.SetPropertyValue<string>("InternalName", InternalName + "_SelectionSummary");
			summary.SetPropertyValue<SelectionSummaryNode.GridSummaryRender_Enum>(SelectionSummaryNode.GRID_SUMMARY_RENDER_PROPERTY, SelectionSummaryNode.GridSummaryRender_Enum.Grid);
			// One summary field is made for each IGridItem child of the columns node, in child
			// order, with the column's DataItem as the field expression.
			foreach (IGridItem item in this.GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>())
			{
				SelectionSummaryFieldNode _field = new SelectionSummaryFieldNode(summary, ((WebFormNode)this.GetObject()).GetFormDesignerPart());
				_field.SetPropertyValue<string>(SelectionSummaryFieldNode.EXPRESSION_PROPERTY, ((GridItemNode)item).DataItem);
				summary.Children.Add(_field);
			}
			return summary;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never generate a grid key.
				if (this.IsNestedGrid)
				{
					return false;
				}

				// The XPath finds Action nodes at any depth under the columns whose Confirm is
				// Conditional; either such an action or new row selection requires the key.
				return this.GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any()
							|| ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			WebFormNode webForm = (GetObject() as WebFormNode);
			// Mobile forms never get the new check-all.
			if (webForm.IsMobileMode())
			{
				return false;
			}

			bool hasActions, hasRelatedRows, hasLinesOfBusiness;
			// The helper reports three multirow flags; hasActions is ignored here.
			HasMultirrow(out hasActions, out hasRelatedRows, out hasLinesOfBusiness);

			// Check-all is considered only when the grid has related rows or lines of business.
			if (!(hasRelatedRows || hasLinesOfBusiness))
			{
				return false;
			}

			// Even then, it is generated only when paging shows one page at a time.
			return GetPagingMode() == PagingMode.OnePageAtATime;
		}

		#endregion

		#region Override methods

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When BusinessAnalysisViewNode is not supported for this grid, it is filtered out of
			// the allowed child types; otherwise the base list is returned unchanged.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string means no column selection markup is emitted.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
			{
				return string.Empty;
			}

			// The column selection image is found by name among the form's images and cast to
			// Image so its Guid can be embedded.
			Image colSelectImage = (Image)((WebFormNode)GetObject()).LookupImages("SELDAZOSelectColumn");
			// The markup string is built from four pieces in order: the SelectColumns subroutine
			// call, the SELDAZOActionGridImage class name, the image's Guid and the SelectColumns
			// function call.
			return string.Concat(
				this.GetSubroutineCall("SelectColumns"), "SELDAZOActionGridImage", colSelectImage.Guid.ToString(),
				this.GetFunctionCall("SelectColumns"));
		}


		#endregion
	}
}
