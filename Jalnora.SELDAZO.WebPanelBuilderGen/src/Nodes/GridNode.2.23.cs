/*
 * Supplies the Grid node of a web panel designer: attributes declare the subroutines, events,
 * variables and controls generated per grid, each named from a template filled with the grid's
 * InternalName. The class decides which grid properties the designer shows and what some of them
 * default to. It also builds a selection summary from the grid's columns, decides whether a grid
 * key and the new check-all are generated, and filters the child node types a grid accepts.
 * Several answers depend on the grid's GridColumnsNode child, the form that hosts the grid, or the
 * registered export generators, so they change as the design is edited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.UI.TypeEditors;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeGeneration.Core;
using Jalnora.Genexus.Common.CodeGeneration.Templates.CSharp;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CodeGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////DEFINITION METHODS://///////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////

	#region Methods

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]

	#endregion

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////DEFINITION VARIABLES:///////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////

	#region Variable Definitions

	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]

	#endregion

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////DEFINITION CONTROLS:////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////

	#region Control Definitions

	[ControlDef("ColumnFilterSections", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.ControlBlock, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	#endregion

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////NODE DEFINITION:////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////

	#region Node Definition

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	#endregion
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region Overrides

		// Delegates to the GridColumnsNode child; the null-conditional access makes the property
		// null, not an exception, when the grid has no such child.
		public Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
				return gridColumns?.ConditionalRowClasses;
			}
		}

		#endregion

		#region Visibility and Defaults
		// Decides per property name whether the designer shows it; names not matched here fall
		// through to the base node's rules.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					// Read from the property bag being edited rather than from stored state, so
					// turning AllowSelection off hides the option at once.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					// Only a WebFormNode host shows CustomRender; any other form type, or no form
					// at all, makes the type test false and hides it.
					return GetWebForm() is WebFormNode;
				case "Export":
					return IsExportSupported();
				case "ExportLayout":
				case "GeneratedExportObjectName":
				case "ExportCondition":
					// All three export properties share one rule: they are shown when at least one
					// registered export generator supports ComplexDynamicGrid reports; with no
					// generators registered, Exists returns false and they stay hidden.
					return ExportGenerators.Exists((baseGenerator) => baseGenerator.SupportsReportType(ReportTypes.ComplexDynamicGrid));
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returns true with a computed value for GeneratedExportObjectName; every other property,
		// ExportLayout included, ends in the base call, whose out assignment is the value the
		// caller receives.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "GeneratedExportObjectName")
			{
				string referencedObjectName = Objects_legacy.Generation.GetObjectName(OwnerKBObject, this);
				// Every "<ObjectName>" in the preference format is replaced by the generated
				// object name, e.g. a format "Export<ObjectName>" with object name "Customers"
				// gives "ExportCustomers".
				value = PreferenceValues.GeneratedNameFormatPreference.Replace("<ObjectName>", referencedObjectName);
				return true;
			}
			if (propertyName == "ExportLayout")
				value = null;

			return base.GetDefaultValue(propertyName, properties, out value);
		}
		#endregion

		#region SelectionSummary

		// Builds a new summary node named after the grid, e.g. "Grid1_SelectionSummary", set to
		// render as a grid, with one summary field for each IGridItem among the columns, in column
		// order. Non-item children of the columns node are skipped.
		internal override Nodes.SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)GetParentPart());
			selectionSummary.SetName(InternalName + "_SelectionSummary");
			selectionSummary.SetGridSummaryRender(SelectionSummaryNode.GridSummaryRender_Enum.Grid);
			foreach (IGridItem item in GetChildByType<GridColumnsNode>().Where(i => i is IGridItem))
			{
				SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)GetParentPart());
				selectionSummary.SelectionSummaryFieldNodes.Add(summaryField);
				// Each field points at the same object its grid column references, so the summary
				// shows the data the column shows.
				summaryField.ReferencedObject = item.GetReferencedObject();
			}

			// The node is attached to the parent part before being returned, so the caller
			// receives a summary that is already part of the designer tree.
			GetParentPart().AddChild(selectionSummary, true);
			return selectionSummary;
		}

		// Nested grids never need a generated key.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				// The XPath searches every descendant of the columns node for an Action whose
				// Confirm attribute is exactly "Conditional"; one match is enough to require a
				// key, as is new row selection.
				return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Any() ||
						ShouldGenerateNewRowSelection();
			}
		}

		// Master pages never get the new check-all.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (GetWebForm() is MasterPageNode)
				return false;
			// Only the filter and paging flags matter here; the first output is ignored.
			HasMultirrow(out bool dummy, out bool needsFilter, out bool needPagingControl);
			if (needsFilter || needPagingControl)
				return (GetPagingMode() == PagingMode.OnePageAtATime);

			return false;
		}

		// BusinessAnalysisViewNode stays in the allowed child types only when it is supported for
		// this grid; otherwise the base list is returned without it and other types are left
		// alone.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes();
			return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// When runtime column selection is not to be generated, the empty string adds no
			// markup to the web form.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			// The image is looked up in the knowledge base's default model by type "Image" and
			// name; the emitted element stores its Guid, so the markup refers to the image object
			// itself rather than to its name.
			Genexus.Common.Objects.Image image = (Genexus.Common.Objects.Image)KBManager
				.Instance
				.GetByFullyQualifiedName(KnowledgeBase.DefaultModel, "Image", "SELDAZOSelectColumn");

			// Invariant culture keeps the markup independent of the designer's locale; the control
			// name is "Gx_" plus this grid's internal name, so each grid gets its own control.
			return string.Format(CultureInfo.InvariantCulture, "<SELDAZOActionGridImage Object=\"{0}\" Name=\"{1}\" />", image.Guid.ToString(), string.Format(CultureInfo.InvariantCulture, "Gx_{0}", InternalName));
		}

		#endregion
	}
}
