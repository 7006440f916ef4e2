/*
 * Describes a grid element in a web form designer and decides which optional grid features get
 * generated for it. The class attributes declare the controls, variables, events and subroutines a
 * grid may generate, each named from a template containing {InternalName}. Most feature checks
 * read the grid's GridColumnsNode child and fall back to a fixed default when that child is
 * missing. Property visibility and default values depend on the form's generator, the configured
 * export generators and the property bag being edited. The selection summary and the
 * column-selection form code are built from the same columns child.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template embeds {InternalName}, so two grids on one form declare different names
	// for the members below.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]


	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		// A new instance is built from the three generated-name properties on every read, so
		// changes made to the returned object are not written back to the node.
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				ImportFromCsvInfo importFromCsvInfo = new ImportFromCsvInfo
				{
					GeneratedObjectName = this.ImportFromCsvGeneratedObjectName,
					GeneratedPreviewObjectName = this.ImportFromCsvPreviewGeneratedObjectName,
					GeneratedPreviewPanelObjectName = this.ImportFromCsvPreviewPanelGeneratedObjectName
				};
				return importFromCsvInfo;
			}
		}
		// The stored setting is checked first, so the attribute scan in
		// ShouldGenerateRuntimeColumnSelection runs only when the setting is on; the three
		// attribute lists it returns are discarded here.
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> tableAttributes;
			IEnumerable<VariableNode> nonTableAttributes;
			IEnumerable<SDTVariableNode> nonTableSDTAttributes;
			if (!this.GetAllowRuntimeColumnSelectionValue())
			{
				return false;
			}
			return this.ShouldGenerateRuntimeColumnSelection(out tableAttributes, out nonTableAttributes, out nonTableSDTAttributes);
		}

		// The columns child's flag counts only when grid settings are generated or the form uses a
		// generator other than WebForm; in any other case, or with no GridColumnsNode child, the
		// result is false.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			if (this.GenerateGridSettings || ((this.FormPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm))
			{
				if (this.GetChildByType<GridColumnsNode>() != null)
				{
					return this.GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
				}
			}
			return false;
		}

		// Returns None unless a GridColumnsNode child exists and reports that freeze column titles
		// should be generated.
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			if ((this.GetChildByType<GridColumnsNode>() != null) && this.GetChildByType<GridColumnsNode>().ShouldGenerateFreezeColumnTitles())
			{
				return this.GetChildByType<GridColumnsNode>().FreezeColumnTitles;
			}
			return FreezeColumnTitlesEnum.None;
		}


		// With no columns child, scrolling falls back to Auto.
		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			if (this.GetChildByType<GridColumnsNode>() == null)
			{
				return HorizontalScrollEnum.Auto;
			}
			return this.GetChildByType<GridColumnsNode>().HorizontalScrolling;
		}
		// Any one of three conditions is enough. For example, with column selection off and freeze
		// titles set to None, a reorder value other than Disabled still returns true.
		public bool ShouldGenerateGridConfiguration()
		{
			return (this.ShouldGenerateAllowRuntimeColumnSelection() || this.IncludeFreezeColumnTitlesUI || !(this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == PropertyDefinitions.RuntimeColumnReorderValue.Disabled));
		}

		// Only the All value shows the freeze UI; any other non-None value still freezes titles
		// but adds no UI.
		public override bool IncludeFreezeColumnTitlesUI
		{
			get
			{
				return this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.All;
			}
		}

		// Null when the grid has no GridColumnsNode child.
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}
		// Visibility of GenerateOnLineActivateEvent comes from the AllowSelection value in the
		// property bag being edited, so it tracks unsaved edits rather than the node's stored
		// value.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName.Equals("Export"))
			{
				return this.IsExportSupported();
			}
			if (propertyName.Equals("CustomRender"))
			{
				return ((this.FormPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebForm);
			}
			if (propertyName.Equals("ExportLayout") || (propertyName.Equals("GeneratedExportObjectName") || (propertyName.Equals("ExportCondition"))))
			{
				// These three properties are shown only when PDF is one of the configured export
				// generators.
				return (this.ExportGenerators.IndexOf(Common.Report.ReportTypes.PDF) >= 0);
			}
			if (propertyName.Equals("GenerateOnLineActivateEvent"))
			{
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}


		// value starts as null, so every branch that returns leaves it defined.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ExportLayout")
			{
				KBObject defaultExportLayout = ExportSettings.Get(properties).DefaultExportLayout;
				if (defaultExportLayout != null)
				{
					value = new KBObjectReference(defaultExportLayout);
				}
				// Returns true even when no default layout exists, which reports a null default
				// instead of deferring to the base class.
				return true;
			}
			if (propertyName == "GeneratedExportObjectName")
			{
				// The object name and internal name are joined with no separator and substituted
				// for <ObjectName>. For example, object Customers, grid Grid1 and template
				// <ObjectName>Export give CustomersGrid1Export.
				string layoutObjectName = this.KBObject.Name + this.InternalName;

				value = ExportSettings.Get(properties).ExportObjectNameTemplate.Replace("<ObjectName>", layoutObjectName);
				return true;
			}
			// Every other property name reaches this point with value still null and is resolved
			// by the base class.
			if (value == null)
			{
				return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;

		}

		// The summary is inserted into the form part before its fields are added. The method
		// assumes a GridColumnsNode child is present, because that child is dereferenced without a
		// null check.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionsumary = new SelectionSummaryNode(this, (FormDesignerPart)this.FormPart);
			selectionsumary.GridSummaryRenderProperty = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			selectionsumary.Name = this.InternalName + "_SelectionSummary";
			this.FormPart.InsertObject(selectionsumary);

			// One summary field is added for each IGridItem child, in child order, and each
			// field's VariableName is taken from the item's Text.
			using (System.Collections.Generic.IEnumerator<IGridItem> enuGridItem = this.GetChildByType<GridColumnsNode>().Children.OfType<IGridItem>().GetEnumerator())
			{
				SelectionSummaryFieldNode summaryField;
				while (enuGridItem.MoveNext())
				{
					IGridItem item = enuGridItem.Current;
					summaryField = new SelectionSummaryFieldNode(selectionsumary, (FormDesignerPart)this.FormPart);
					summaryField.VariableName = item.Text;
					selectionsumary.Children.Add(summaryField);
				}
			}
			return selectionsumary;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never generate a grid key, whatever their actions or selection
				// mode.
				if (this.IsNestedGrid)
				{
					return false;
				}
				// The null-conditional call compared with true treats a missing columns child as
				// false. When the child exists, any Action in its subtree with Confirm set to
				// Conditional is enough to require the key.
				return ((this.GetChildByType<GridColumnsNode>()?.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() == true) || (this.ShouldGenerateNewRowSelection()));
			}
		}
		public override bool ShouldGenerateNewCheckAll()
		{
			// Forms that use legacy grids never get the new check-all.
			if ((this.FormPart.RootNode as WebFormNode).UsesLegacyGrids)
			{
				return false;
			}
			// Only the second and third flags from HasMultirrow are used; either flag is enough,
			// but only with one-page-at-a-time paging.
			HasMultirrow(out _, out bool nrs, out bool acol);
			return (this.GetPagingMode()== PagingMode.OnePageAtATime) && (nrs || acol);
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// BusinessAnalysisViewNode is removed from the allowed child types when this grid does
			// not support it; the other base types are kept.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!this.ShouldGenerateAllowRuntimeColumnSelection())
			{
				// Returns no form code when runtime column selection is not generated, so the
				// image lookup below is skipped.
				return string.Empty;
			}
			// The image is looked up in the knowledge base by the name SELDAZOSelectColumn. Its
			// data is passed as a string, together with the expanded SelectColumns method key and
			// the SelectColumns control reference.
			Jalnora.Genexus.Common.Objects.Image base64 = (Jalnora.Genexus.Common.Objects.Image)this.FormPart.KB.GetItem("SELDAZOSelectColumn");
			return Jalnora.SELDAZO.Common.Base64ImageGeneratedCode.LoadNameImageConvertVariable(this.ExpandMethodKey("SelectColumns"),
				"SELDAZOActionGridImage", base64.Data.ToString(),
				this.GetControlRefExpression("SelectColumns"));
	
		}
	}
}
