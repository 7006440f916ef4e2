/*
 * Defines the designer node for a grid and decides, from its settings and child nodes, which
 * runtime grid features get generated. The class attributes declare the variables, controls and
 * events the node contributes, each named from a template that embeds the node's InternalName.
 * Most decisions read the single GridColumnsNode child and fall back to a "feature off" value when
 * that child is missing. Nested grids are treated specially throughout: they get no column
 * selection, no grid key, no property defaults, and a selection summary built directly from their
 * columns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Platforms;
using Artech.Architecture.Common.Visitor.Model;
using Artech.Architecture.Common.Visitor;
using Artech.Architecture.Language.Index;
using Artech.Architecture.UI.Framework.CodeManagement;
using Artech.Architecture.Language.CodeParser;
using Artech.Architecture.Language.Common;
using Artech.Architecture.Language.Expressions.Language;

using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts.UI.Native;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.View;
using Artech.Genexus.Common.CodeParser.AST;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Binding;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.WebFormTemplate;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Impl;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Util;

using TWin = Artech.Genexus.Common.Entities.Win;
using TWeb = Artech.Genexus.Common.Entities.Web;
using MasterPage = Artech.Genexus.Common.Objects.MasterPage;
using WorkWith = Artech.Packages.Patterns.Objects.WorkWith;

using SD = System.Diagnostics;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each "{InternalName}" placeholder in these attributes is replaced by the node's name, so two
	// grids in one panel get distinct variables, controls and events (for example GridOrders_Grid1
	// and GridOrders_Grid2).
	[NodeDefinition("Grid", false, "Grid", InternalNameDescription = "Name", InternalNameVisible=true, ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "K2BSelectColumns{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "Export_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.BasePanel, ControlVisibilityType_Enum.Invisible, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	public class GridNode : BaseGridNode,
		IGrid,
		Jalnora.SELDAZO.Common.IStandardActionsSecurity,
		Jalnora.SELDAZO.Common.IFilterContext,
		Jalnora.SELDAZO.Common.ICollectionView
	{
		#region ICollectionView Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateAllowRuntimeColumnSelection()
		{
			// The && short-circuits, so the base check and its three discarded out values are only
			// evaluated when the property itself is enabled.
			return GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out _, out _, out _);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// These exclusions are checked before reading the child, so nested grids, the Native
			// widget provider and grids with GenerateGridSettings off report false even if the
			// columns node has the flag set.
			if (this.IsNestedGrid || GetWidgetProvider() == WebFormGenerators_Enum.Native || !GenerateGridSettings)
				return false;

			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			if (gridColumnsNode == null)
				return false;
			return gridColumnsNode.AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			// Freezing titles only applies with Paging vertical scroll; for any other scroll mode
			// the stored FreezeColumnTitles setting is ignored and No is returned.
			if (gridColumnsNode == null || !(gridColumnsNode.VerticalScroll == VerticalScrollEnum.Paging))
				return FreezeColumnTitlesEnum.No;
			else
				return gridColumnsNode.FreezeColumnTitles;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override HorizontalScrollEnum GetEffectiveHorizontalScroll()
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			// A grid with no columns node is treated as having no horizontal scroll.
			if (gridColumnsNode == null)
				return HorizontalScrollEnum.No;
			return gridColumnsNode.HorizontalScroll;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateGridConfiguration()
		{
			// Grid configuration code is needed if any one of the three features needs it: runtime
			// column selection, frozen titles, or a Custom runtime column reorder value.
			return ShouldGenerateAllowRuntimeColumnSelection() ||
					this.ShouldGenerateFreezeColumnTitles() ||
					GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Custom;
		}

		/// <summary>
		/// Gets a value indicating whether include the UI for freezing columns titles.
		/// </summary>
		/// <value>
		///   <c>true</c> if [include freeze column titles UI]; otherwise, <c>false</c>.
		/// </value>
		public override bool IncludeFreezeColumnTitlesUI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Because this compares the effective value, a grid set to freeze titles but not
				// using Paging scroll still returns false here.
				return this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Yes;
			}
		}

		public ConditionalThemeClasses ConditionalRowClasses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses; }
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Property names are matched case-insensitively; GenerateOnLineActivateEvent is read
			// from the bag passed in, so it follows the AllowSelection value being edited rather
			// than a stored one.
			if (propertyName.EqualsIgnoreCase("GenerateOnLineActivateEvent"))
			{
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			if (propertyName.EqualsIgnoreCase("CustomRender"))
			{
				// CustomRender is offered only when the template ancestor is a WebPanel.
				return this.GetTemplateAncestor() is WebPanel;
			}
			if (propertyName.EqualsIgnoreCase("ExportLayout") || propertyName.EqualsIgnoreCase("GeneratedExportObjectName") ||
				propertyName.EqualsIgnoreCase("ExportCondition"))
			{
				// The three export properties are hidden whenever Export is off.
				return this.Export;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// For nested grids every property reports a null default and the base class is never
			// consulted.
			if (this.IsNestedGrid)
			{
				 value = null;
				 return true;
			}

			if (propertyName.EqualsIgnoreCase("ExportLayout"))
			{
				string exportObjectName = (string)GeneratorUtil.GetGeneratedName(this, (GridColumnsNode.CreateExportObjName(this)));
				// The ExportObjectName property acts as a pattern: each "<ObjectName>" in it is
				// replaced by the generated export object name, e.g. "<ObjectName>Layout" with
				// generated name "ExportGrid1" gives "ExportGrid1Layout".
				value = properties.GetPropertyValue<string>(K2BPropertyDef.ExportObjectName).Replace("<ObjectName>", exportObjectName);
			}
			else if(propertyName.EqualsIgnoreCase("GeneratedExportObjectName"))
			{
				value = (string)GeneratorUtil.GetGeneratedName(this, GridColumnsNode.CreateExportObjName(this));
			}
			else
			{
				// For any other property, the base default is used only when ExportObjectName has
				// a value; when it is null, null is returned as the default and the base is
				// skipped.
				if(properties.GetPropertyValue<string>("ExportObjectName") != null)
				{
					value = null;
				}
				else
				{
					value = null;
					return true;
				}
			}

			// A non-null computed value ends the lookup; a null one falls through to the base
			// class.
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// BusinessAnalysisViewNode is filtered out of the base list of allowed child types
			// when this grid does not support it.
			if (!SupportsBusinessAnalysisViewNode())
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = null;
			// Only nested grids build their summary here; other grids use the base implementation.
			if (this.IsNestedGrid)
			{
				// The lock and the null check together mean that, under concurrent calls, at most
				// one caller builds a summary; a call that finds SelectionSummary already set
				// returns null.
				lock (this.Sync)
				{
					// Guarantee single create to parallel calls to this function
					if (this.SelectionSummary == null)
					{
						summaryNode = new SelectionSummaryNode(this, (FormDesignerPart)GetWebFormTemplateBasedOnScope());
						summaryNode.InternalName = this.SelectionSummaryInternalName;

						// One summary field is created per IGridItem in the columns node, in the
						// same order, each copying that item's NativeDefinition through Port after
						// it is added to the summary.
						foreach (IGridItem gridItemNode in GetChildByType<GridColumnsNode>().OfType<IGridItem>())
						{
							SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(summaryNode, (FormDesignerPart)GetWebFormTemplateBasedOnScope());
							summaryNode.Add(summaryFieldNode);
							summaryFieldNode.Port(gridItemNode.NativeDefinition);
						}
					}
					return summaryNode;
				}
			}

			return base.GenerateSelectionSummaryBasedOnContent();
		}

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Nested grids never generate a grid key.
				if (this.IsNestedGrid)
					return false;
				// A key is needed if any Action anywhere under the columns node has Confirm set to
				// "Conditional", or if new row selection is generated.
				return GetChildByType<GridColumnsNode>().SelectElements<ActionNode>(@".//Action[@Confirm = ""Conditional""]").Any() || 
					this.ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			bool find, _;

			// Outside web component loading, the decision comes from the first out value of
			// HasMultirrow; inside it, it depends only on the paging mode being OnePageAtATime.
			if (!WebFormGenerator.IsLoadingWebComponent(this.GetWebPanel()))
			{
				this.HasMultirrow(out find, out _, out _);
				return find;
			}

			return this.GetPagingMode() == PagingMode.OnePageAtATime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string means no select-columns control is added to the web form.
			if (!ShouldGenerateAllowRuntimeColumnSelection())
				return string.Empty;

			// The icon is looked up by qualified name in the pattern knowledge base of the next
			// version and cast to Image.
			Image icon = (Image)(GetNextVersion().KnowledgeBase.GetObject(new QualifiedName(PatternConstants.PATTERN_KBNAME, "K2BSelectColumn")));
			// The icon's Id is formatted with the "x" format specifier under the invariant
			// culture, and that text is passed with the control and class names to build the image
			// URL.
			string image = this.GetImageRelativeURL(webFormPart, "SelectColumns", "K2BActionGridImage", Invariant.Format("{0:x}", icon.Id));
			// The control is emitted under the SelectColumns name, matching the SelectColumns
			// control declared on the class, with its own caption.
			return ControlName("SelectColumns", image, Caption("SelectColumns"));
		}
	}
}
