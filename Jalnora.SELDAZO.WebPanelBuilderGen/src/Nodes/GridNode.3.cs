/*
 * Part of the GridNode class: decides which optional grid features get generated, mostly by
 * reading the grid's child GridColumnsNode and the generator of the enclosing WebFormNode. The
 * runtime column selection checks feed ShouldGenerateGridConfiguration and
 * GetRuntimeColumnSelectionWebForm, so changing one changes what the others report. The class also
 * controls which designer properties are visible, what their defaults are and which child node
 * types are allowed. It can build a selection summary from the grid's columns and emit the image
 * action HTML for the column selection button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute pairs a key with a name template
	// containing {InternalName}. GetControlName and GetMethodName are called with these keys, for
	// example "SelectColumns" further down.
	[NodeDefinitionAttribute("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.PrivateNaming, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.PrivateNaming, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.PrivateNaming, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.PrivateNaming, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.PrivateNaming, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.PrivateNaming, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.PrivateNaming, "ExcelErr_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "Export_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "'ExportToCsv_{InternalName}'", true)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "'Export_{InternalName}'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "ExtendedGridUC_{InternalName}", false)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateNaming, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.PrivateNaming, "SelectedOrderBy_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.PrivateNaming, "ExcelFileName_{InternalName}", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Form, MethodVisibilityType_Enum.PrivateNaming, "{InternalName}.OnLineActivate", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.PrivateNaming, "GridOrder_{InternalName}", true)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.PrivateNaming, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateNaming, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateNaming, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.PrivateNaming, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		// Both conditions must hold. Because && short-circuits,
		// ShouldGenerateRuntimeColumnSelection runs only when the property is enabled. Its three
		// out collections are discarded here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			IEnumerable<AttributeNode> attributeNodes;
			IEnumerable<VariableNode> groupVariableNodes;
			IEnumerable<SDTVariableNode> sdtVariableNodes;
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out attributeNodes, out groupVariableNodes, out sdtVariableNodes);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// The ancestor lookup runs only when GenerateGridSettings is false. The code expects
			// that ancestor to be a WebFormNode. For Filter2 forms, the feature is then off
			// whatever the columns node says.
			if (!this.GenerateGridSettings && (this.GetFirstAncestorByCheckingParentNodeIfRowStyle() as WebFormNode).Generator == WebFormGenerators_Enum.Filter2)
				return false;
			// A grid without a GridColumnsNode child never offers runtime column selection.
			if (this.GetChildByType<GridColumnsNode>() == null)
				return false;
			return this.GetChildByType<GridColumnsNode>()?.AllowRuntimeColumnSelection == true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			// `!x?.GenerateHorizontalStyle == true` negates the nullable flag first and then
			// compares it with true. A GenerateHorizontalStyle of false therefore gives None, so
			// the freeze setting only takes effect with the horizontal style.
			if (this.GetChildByType<GridColumnsNode>() == null || !this.GetChildByType<GridColumnsNode>()?.GenerateHorizontalStyle == true)
				return FreezeColumnTitlesEnum.None;
			else
				return this.GetChildByType<GridColumnsNode>()?.FreezeColumnTitles ?? FreezeColumnTitlesEnum.None;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			// Without a columns node there is nothing to scroll, so None is returned rather than
			// dereferencing null.
			if (this.GetChildByType<GridColumnsNode>() == null)
				return HorizontalScrollEnum.None;
			return this.GetChildByType<GridColumnsNode>().HorizontalScroll;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateGridConfiguration()
		{
			// Any one of the three features is enough to need grid configuration. The checks run
			// left to right and stop at the first true result.
			return ShouldGenerateAllowRuntimeColumnSelection() || this.ShouldGenerateRowSelection() || this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.Disabled;
		}
		
		public override bool IncludeFreezeColumnTitlesUI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The freeze titles UI is included only for the Uncongeal value. Because it goes
				// through GetEffectiveFreezeColumnTitles, it also needs a columns node with the
				// horizontal style.
				return this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Uncongeal;
			}
		}
		
		public ConditionalThemeClasses ConditionalRowClasses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Yields null when the grid has no GridColumnsNode child.
				return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The three export settings are shown only while Export is on.
				case "ExportLayout":
				case "GeneratedExportObjectName":
				case "ExportCondition":
					return this.Export;
				case "CustomRender":
					// CustomRender is hidden on Filter2 forms and shown for every other generator.
					return (this.GetFirstAncestorByCheckingParentNodeIfRowStyle() as WebFormNode).Generator != WebFormGenerators_Enum.Filter2;
				case "GenerateOnLineActivateEvent":
					// Reads AllowSelection from the property bag passed in, not from this node, so
					// visibility follows the value currently being edited.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ExportLayout":
					value = null;
					// With no ExportLayout in the settings, the default stays null. Otherwise the
					// settings object is wrapped in a KBObjectReference.
					if (properties.GetSettings().ExportLayout != null)
					{
						value = new KBObjectReference((KBObject)properties.GetSettings().ExportLayout);
					}
					break;
				case "GeneratedExportObjectName":
					// For example, object "Customers" and grid "Grid1" give "CustomersGrid1". A
					// settings template "Export<ObjectName>" would then become
					// "ExportCustomersGrid1".
					string objectName = this.KBObject.Name + this.Name;
					value = properties.GetSettings().GeneratedExportObjectName.Replace("<ObjectName>", objectName);
					break;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			// Reached only for the two names handled above, and reports that a default was
			// supplied. Other names defer to the base result.
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// When BusinessAnalysisViewNode is unsupported, it is filtered out of the base list of
			// allowed child types. Every other type passes through unchanged.
			if (!this.SupportsBusinessAnalysisViewNode())
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			return base.GetSupportChildsTypes();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary;
			IEnumerator<IGridItem> enumerator = default(IEnumerator<IGridItem>);
			SelectionSummaryFieldNode fieldNode = default(SelectionSummaryFieldNode);

			// The summary is named after the grid, so "Grid1" gives "Grid1_SelectionSummary". It
			// is rendered as a grid and registered on the part as its managed summary before any
			// fields are added.
			selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			selectionSummary.InternalName = this.Name + "_SelectionSummary";
			selectionSummary.SelectionSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			this.Part.ManagedSelectionSummaryNode = selectionSummary;
			// Expects a GridColumnsNode child. One field is added per IGridItem, so three columns
			// give three fields.
			using (enumerator = this.GetChildByType<GridColumnsNode>().Items.OfType<IGridItem>().GetEnumerator())
				while (enumerator.MoveNext())
				{
					IGridItem gridItem = enumerator.Current;
		
					fieldNode = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)this.Part);
					// The `as` cast leaves AttributeNode null for items whose data node is not an
					// AttributeNode, but the field is still added.
					fieldNode.AttributeNode = gridItem.GetGridItemDataNode() as AttributeNode;
					selectionSummary.Items.Add(fieldNode);
				}

			return selectionSummary;
		}

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Nested grids never generate a grid key.
				if (this.IsNestedGrid)
					return false;
				// Otherwise a key is needed when any Action under the columns has Confirm set to
				// "Conditional", or when new row selection is generated.
				return this.GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() || this.ShouldGenerateNewRowSelection();
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			bool hasMultirow;
			bool hasSpecificControlName;
			bool isOnlyOneFreeGridSelectController;
			// Vertical pattern forms never get the new check all.
			if ((this.GetFirstAncestorByCheckingParentNodeIfRowStyle() as WebFormNode).IsVerticalPattern())
				return false;
			// Only the specific control name and single free selector outputs are used here. The
			// hasMultirow result is ignored.
			HasMultirrow(out hasMultirow, out hasSpecificControlName, out isOnlyOneFreeGridSelectController);
			// Even then, check all is generated only with one page at a time paging. Any other
			// paging mode gives false.
			if (hasSpecificControlName || isOnlyOneFreeGridSelectController)
				return this.GetPagingMode() == PagingMode.OnePageAtATime;
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string when the feature is off, so callers can append the result
			// unconditionally.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;
			// The button image is fetched from the model by the name "SELDAZOSelectColumn". Its
			// Guid is passed into the HTML together with the SelectColumns control name and the
			// SelectColumns method name declared in the class attributes.
			Image image = this.Part.Model.Get<Image>("SELDAZOSelectColumn");
			return WebFormHelper.GetImageActionHtml(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Guid.ToString(), this.GetMethodName("SelectColumns"));
		}
	}
}
