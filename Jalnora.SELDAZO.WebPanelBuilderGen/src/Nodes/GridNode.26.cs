/*
 * Describes a grid control in a web panel design and decides which supporting pieces are generated
 * for it. The attributes declare the variables, events, subroutines and controls tied to the grid,
 * each named from a template that embeds {InternalName}. Most decisions read settings from the
 * child GridColumnsNode and check the parent WebFormNode's generator, treating a missing child or
 * a MainWeb parent as "off". Property visibility and default values for the export settings are
 * resolved here too. The node can also build a selection summary from its columns and drop
 * business analysis views from its allowed children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Code;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.IO;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Utils;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CallableObjects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Triggers;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BusinessAnalysisUtils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Types;
using Jalnora.SELDAZO.Common.WebPanelHelper;
using Jalnora.SELDAZO.Common.WebPanelHelper.WebComponentHelper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.WebPanel;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Cache;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// OrderByUC and ExtendedGridUC use the same template, so they name one control; the
	// OrderByUCClick and ColumnOrderChanged events are both raised on that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true
		)]
	
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate,
		"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate,
		"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPublic, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormPrivate, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormPrivate, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.FormPrivate, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FormPrivate, "'E_HideShowColumns({InternalName})'", true)]

	[ControlDef("ExportControl", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "Export_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "ExportToCsv_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "ExtendedGridUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Link, ControlVisibilityType_Enum.FormPublic, "ColumnFilterSections_{InternalName}")]

	public class GridNode: BaseGridNode, IGrid, IStandardActionsSecurity, IVariablesGenerator, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Builds a new ImportFromCsvInfo on every read, copying the three generated object names,
		// so changes made to the returned object do not flow back to this node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				ImportFromCsvInfo importInfo = new ImportFromCsvInfo();
				importInfo.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
				importInfo.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
				importInfo.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
				return importInfo; }
		}


		#region Runtime Column Selection
		// The second call is needed only for its result; its three out collections are discarded.
		// Because && short-circuits, it is never evaluated when the column flag is false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> outCompulsoryAttributes;
			IEnumerable<VariableNode> outInputVariables;
			IEnumerable<SDTVariableNode> outInputStructures;
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out outCompulsoryAttributes, out outInputVariables, out outInputStructures);
		}

		// Returns false in four cases, checked in order: grid settings are not generated, the
		// parent is not a WebFormNode, the parent generates MainWeb, or there is no
		// GridColumnsNode child. Only when all four checks pass does the child's
		// AllowRuntimeColumnSelection value decide.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			if (!GenerateGridSettings)
			{
				return false;
			}
			WebFormNode webFormNode = Parent as WebFormNode;
			if (webFormNode == null || webFormNode.WebForm_Generator == WebFormGenerators_Enum.MainWeb)
			{
				return false;
			}

			if (GetChildByType<GridColumnsNode>() == null)
				return false;

			return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string means no form markup is added for the select-columns action.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			// "SelectColumns" matches the ControlDef of that name declared on this class.
			Var selectColumns = Coalesce(webFormPart, "SelectColumns");

			// The cast assumes the knowledge base holds an image named SELDAZOSelectColumn; the
			// image is read without a null check.
			Image selectColumnImage = (Image)Node.GetNode<Jalnora.Genexus.Common.Objects.Image>(this.KBModel, "SELDAZOSelectColumn");
			return selectColumns.Assign("SELDAZOActionGridImage", selectColumnImage.ToString(), ImageLink(selectColumns));
		}
		#endregion

		// Falls back to AgainstTop both when there is no GridColumnsNode and when the columns node
		// is not set to auto. Only the auto case defers to the child's effective value.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if ((GetChildByType<GridColumnsNode>() == null) || !GetChildByType<GridColumnsNode>().FreezeColumnTitlesIsAuto)
				return FreezeColumnTitlesEnum.AgainstTop;
			else
				return GetChildByType<GridColumnsNode>().EffectiveFreezeColumnTitles;
		}

		// Without a GridColumnsNode the grid never scrolls horizontally.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (GetChildByType<GridColumnsNode>() == null)
				return HorizontalScrollEnum.No;
			else
				return GetChildByType<GridColumnsNode>().EffectiveHorizontalScroll;
		}

		// True if any one of three conditions holds. For example, with runtime column selection
		// off and no theme behaviors, a reorder setting other than No still makes this return
		// true.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ShouldGenerateGridConfiguration() {
            return ShouldGenerateAllowRuntimeColumnSelection()
                || Jalnora.SELDAZO.Common.UI.ThemeUtils.ShouldGenerateThemeClassesBehaviors(this)
				|| (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != PropertyDefinitions.RuntimeColumnReorderValue.No);						
		}

		// Reads this node's own FreezeColumnTitles setting. GetEffectiveFreezeColumnTitles instead
		// reads the child's FreezeColumnTitlesIsAuto.
		public override bool IncludeFreezeColumnTitlesUI
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (FreezeColumnTitles == FreezeColumnTitlesEnum.Auto); }
		}

		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Yields null when the grid has no GridColumnsNode child.
				return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					// Visibility here follows the AllowSelection value in the supplied bag, not a
					// field of this node.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");

				case "CustomRender":
					// The null handling is the opposite of GetAllowRuntimeColumnSelectionValue: a
					// parent that is not a WebFormNode makes CustomRender visible here.
					WebFormNode webFormNode = Parent as WebFormNode;
					return webFormNode == null || webFormNode.WebForm_Generator != WebFormGenerators_Enum.MainWeb;

				case "Export":
					return IsExportSupported();

				// These three settings apply only to the report export, so they are shown only
				// when ExportGenerators includes ReportTypes.Report.
				case "GeneratedExportObjectName":
				case "ExportLayout":
				case "ExportCondition":
					return ExportGenerators.Contains(ReportTypes.Report);

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returns true with value set for the two export properties it handles. Every other
		// property is passed to the base class, which decides both the value and the result.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "GeneratedExportObjectName":
					// Uses the node's Name, not InternalName. For an object "Customers" and a grid
					// named "Grid1", "CustomersGrid1" replaces every "<ObjectName>" in the default
					// template.
					string exportObjectName = KBObject.Name + this.Name;
					value = GeneratedExportObjectName_Default.Replace("<ObjectName>", exportObjectName);
					break;

				case "ExportLayout":
					KBObject userExportSDT = UserExportSDT;
					// When UserExportSDT is null, the default layout is null rather than an empty
					// reference.
					value = (userExportSDT == null) ? null : new KBObjectReference(userExportSDT);
					break;

				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			return true;
		}

		#region Selection summary grid
		// Creates the summary node and names its caption after the grid, for example
		// "Grid1_SelectionSummary". The summary is passed to GenerateLine and forced to render as
		// a grid. Fields are appended to it afterwards, one per column.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)PartToGenerate);
			selectionSummary.CaptionRender = this.Name + "_SelectionSummary";
			GenerateLine(PartToGenerate, selectionSummary);
			selectionSummary.ExplicitRenderSummaryGrid = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Only direct children of the columns node that implement IGridItem become fields,
			// added in child order. Other children are skipped.
			foreach (IGridItem gridItem in GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>())
			{
				SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)PartToGenerate);
				fieldNode.Field = gridItem.Name;
				selectionSummary.Children.Add(fieldNode);
			}
			return selectionSummary;
		}


		// A nested grid never needs a grid key. Any other grid needs one if an Action anywhere
		// beneath the columns node (the .// path searches all depths) has Confirm set to
		// "Conditional", or if new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				if (IsNestedGrid)
					return false;

				return GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() ||
					ShouldGenerateNewRowSelection();
			}
		}

		// Insert-in-rows plays no part in this result. Only delete or update in rows counts, and
		// only when the parent does not generate to the main PL and paging is one page at a time.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			bool insertInRows;
			bool deleteInRows;
			bool updateInRows;
			HasMultirrow(out insertInRows, out deleteInRows, out updateInRows);
			return (deleteInRows || updateInRows) && !(((WebFormNode)Parent).GeneratesToMainPL()) && GetPagingMode() == PagingMode.OnePageAtATime;
		}

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			IEnumerable<Type> supportChildsTypes = base.GetSupportChildsTypes();
			// Removes BusinessAnalysisViewNode from the base list when that view is not supported
			// for this grid. All other child types pass through unchanged.
			if (!BusinessAnalysisViewNode.IsSupported(this))
				supportChildsTypes = supportChildsTypes.Where(c => c != typeof(BusinessAnalysisViewNode));

			return supportChildsTypes;
		}
	}
}
