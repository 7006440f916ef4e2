/*
 * Describes one grid on a generated web panel and decides which grid features the generator emits
 * for it. The class attributes declare the variables, controls, events and subroutines the grid
 * contributes, each named from a template. The methods read the child GridColumnsNode and the
 * owning WebFormNode's settings to decide on column selection, reordering, frozen titles,
 * horizontal scroll, row keys and check-all. When the columns child is absent, most of these
 * checks fall back to false or Disabled. The property-grid overrides hide properties that do not
 * apply and fill in export defaults.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Design;
using Artech.Architecture.Common.Diagrams;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.MetadataExplorer;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Tools;
using Artech.Architecture.UI.Framework.Views;
using Artech.Common.Files;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CompositeObjects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Models;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ColumnDefinition;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Forms.ViewModels;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Views;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Core;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template here embeds {InternalName}, so two grids on the same form get separate
	// variables, controls and events.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, @"LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		public ImportFromCsvInfo ImportFromCsvInfo
		{
			get
			{
				// A new value is built from the three generated-name properties on every read.
				// Changing a property is therefore reflected on the next access.
				ImportFromCsvInfo result = default;
				result.GeneratedObjectName = ImportFromCsvGeneratedObjectName;
				result.GeneratedPreviewObjectName = ImportFromCsvPreviewGeneratedObjectName;
				result.GeneratedPreviewPanelObjectName = ImportFromCsvPreviewPanelGeneratedObjectName;
				return result;
			}
		}

		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			// Both parts must hold. The && short-circuits, so ShouldGenerateRuntimeColumnSelection
			// runs only when the setting is on. Its three out values are discarded because only
			// the yes/no answer is needed here.
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
		}

		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// When grid settings are not generated and the form leaves RuntimeColumnReorder as
			// NotDefined, column selection is off whatever the columns node says.
			if (!GenerateGridSettings && (PART_WebFormManager.WebFormNode as WebFormNode).RuntimeColumnReorder == WebFormGenerators_Enum.NotDefined)
			{
				return false;
			}
			// Without a columns child there is nothing to select, so the answer is false rather
			// than a null dereference.
			if (GetChildByType<GridColumnsNode>() == null)
			{
				return false;
			}
			return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}

		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			// The stored FreezeColumnTitles value counts only while the columns node still shows
			// the option. Hiding the option forces Disabled even if a frozen mode was chosen
			// earlier.
			if (GetChildByType<GridColumnsNode>() == null || !GetChildByType<GridColumnsNode>().ShowFreezeColumnTitlesOption)
			{
				return FreezeColumnTitlesEnum.Disabled;
			}
			return GetChildByType<GridColumnsNode>().FreezeColumnTitles;
		}

		protected override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			// A grid without a columns child never scrolls horizontally.
			if (GetChildByType<GridColumnsNode>() == null)
			{
				return HorizontalScrollEnum.Disabled;
			}
			return GetChildByType<GridColumnsNode>().HorizontalScroll;
		}

		public bool ShouldGenerateGridConfiguration()
		{
			// Any one of the three runtime features is enough to require the grid configuration
			// code: column selection, configurable fixed columns, or column reordering that is not
			// Disabled.
			return ShouldGenerateAllowRuntimeColumnSelection() || HasRuntimeConfigurableFixedColumns() || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Disabled;
		}

		// The UI is included only for SelFrozen. Every other value returned by GetIncludeFreeeze
		// leaves it out.
		public override bool IncludeFreezeColumnTitlesUI => GetIncludeFreeeze(this) == FreezeColumnTitlesEnum.SelFrozen;

		// Yields null rather than throwing when the grid has no columns child.
		public Types.ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// CustomRender is shown only once the form defines a RuntimeColumnReorder value.
			if (propertyName == "CustomRender")
			{
				return (PART_WebFormManager.WebFormNode as WebFormNode).RuntimeColumnReorder != WebFormGenerators_Enum.NotDefined;
			}
			if (propertyName == "GenerateOnLineActivateEvent")
			{
				// This reads AllowSelection from the same property bag, so turning selection off
				// in the editor hides the OnLineActivate option at once.
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			if (propertyName == "Export")
			{
				return IsExportSupported();
			}
			// The export detail properties appear only when Excel is among the export generators.
			if (propertyName == "ExportCondition" || propertyName == "ExportLayout" || propertyName == "GeneratedExportObjectName")
			{
				return ExportGenerators.Contains(ReportTypes.Excel);
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ExportLayout")
			{
				// With no DefaultExportLayout the default stays null rather than an empty
				// reference.
				value = null;
				if (DefaultExportLayout != null)
				{
					value = new KBObjectReference((KBObject)DefaultExportLayout);
				}
			}
			else if (propertyName == "GeneratedExportObjectName")
			{
				// For example, form "Customers" and grid "Grid1" give "CustomersGrid1". A template
				// "Export<ObjectName>" then becomes "ExportCustomersGrid1".
				string name = Form.Name + base.InternalName;
				value = ExportGeneratedObjectName.Replace("<ObjectName>", name);
			}
			else
			{
				// Any other property is handed to the base class, and its return value passes
				// through unchanged.
				return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary is registered on the manager before its fields are added, so the manager
			// holds the same instance that gets filled below.
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, PART_WebFormManager);
			selectionSummaryNode.InternalName = base.InternalName + "_SelectionSummary";
			PART_WebFormManager.SelectionSummary = selectionSummaryNode;
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// One summary field is added per IGridItem under the columns node, in child order, and
			// each copies only the Attribute. Other child kinds are skipped by OfType.
			foreach (IGridItem item in GetChildByType<GridColumnsNode>().Nodes.OfType<IGridItem>())
			{
				SelectionSummaryFieldNode node = new SelectionSummaryFieldNode(selectionSummaryNode, PART_WebFormManager)
				{
					Attribute = item.Attribute
				};
				selectionSummaryNode.Nodes.Add(node);
			}
			return selectionSummaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never get their own key.
				if (IsNestedGrid)
				{
					return false;
				}
				// The XPath finds any Action whose Confirm is "Conditional". The == true turns a
				// null result (no columns child) into false, so the check falls through to
				// ShouldGenerateNewRowSelection.
				return GetChildByType<GridColumnsNode>()?.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() == true || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			bool hasSubmitButton = false;
			bool hasExportOption = false;
			bool hasResendOption = false;
			// SD panels never get the new check-all, so HasMultirrow is not consulted for them.
			if (((WebFormNode)PART_WebFormManager.WebFormNode).IsSDPanel)
			{
				return false;
			}
			HasMultirrow(out hasSubmitButton, out hasExportOption, out hasResendOption);
			// Check-all is offered only when a multirow export or resend option exists and the
			// grid pages one page at a time. Any other paging mode returns false.
			if (hasExportOption || hasResendOption)
			{
				return GetPagingMode() == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.OnePageAtATime;
			}
			return false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BusinessAnalysisViewNode.IsSupported(this))
			{
				// When business analysis views are not supported for this grid, that type is
				// removed from the allowed child types, so the editor cannot add one.
				return base.GetSupportChildsTypes().Where((Type c) => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string means no select-columns link goes into the web form.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
			{
				return string.Empty;
			}
			// The link uses the "SELDAZOSelectColumn" image from the model, and its type names
			// the image kind passed to the link.
			Jalnora.Genexus.Common.Objects.Image image = (Jalnora.Genexus.Common.Objects.Image)PART_WebFormManager.Model.GetObject("SELDAZOSelectColumn");
			// The link is tied to this grid's SelectColumns control name and action object, so
			// each grid's link triggers its own E_SelectColumns event.
			return WebFormHelper.GetActionLink(GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Type.ToString(), GetActionObjectName("SelectColumns"));
		}
	}
}
