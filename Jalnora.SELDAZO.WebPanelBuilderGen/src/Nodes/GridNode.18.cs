/*
 * Validates a grid node's settings and exposes the properties a designer edits on it.
 * InternalValidateData runs the base checks first, then a chain of checks that are each guarded by
 * the running result, and writes its errors to the output tied to a FormDesignerPosition for this
 * node. Most properties read and write through GetPropertyValue/SetPropertyValue, keyed by the
 * property's own name. The export, CSV export and CSV import properties instead go through the
 * shared Instance of a property definition type, which holds their storage and, for CSV import,
 * their validation.
 */
using System;
using System.ComponentModel;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Comparers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AttributeBuilders;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Search;
using Jalnora.SELDAZO.ObjectDesigner.UDM.SearchPatterns;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.WebElements.TransactionToPanel;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeResolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid",
		false,
		"Grid",
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		ManagesChildrenSet = true,
		CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		/// <summary>
		/// Returns true only when the base validation and every later check pass. Each check after
		/// the base call is skipped once result is false, so the messages for one grid stop at the
		/// first check that fails.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool result = base.InternalValidateData(output);

			if (result)
			{
				// This conflict adds an error message but leaves result unchanged, so the checks
				// further down still run for the same grid.
				if (this.GetPagingMode() == PagingMode.InfiniteScrolling && GridContainsAggregations())
				{
					output.Add(new OutputError(SELDAZOResources.MESSAGE_INFINITE_SCROLLING_CANT_BE_USED_WITH_AGGREGATIONS, MessageLevel.Error, new FormDesignerPosition(this)));
				}

				// Unlike the check above, this one returns false at once, which skips the
				// transaction-relation and CSV-import checks entirely.
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.CustomRender && !this.GenerateGridSettings)
				{
					output.Add(new OutputError(SELDAZOResources.MESSAGE_FREEZING_CUSTOMRENDER_REQUIRES_GRID_SETTINGS, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			if (result)
			{
				bool isValid;
				// Transaction relations are checked on the layout object only when some descendant
				// is a BusinessAnalysisViewNode. A grid without one counts as valid at this step.
				if (this.GetDescendant(typeof(BusinessAnalysisViewNode)) is BusinessAnalysisViewNode)
				{
					isValid = this.GetLayoutObject().ValidateTransactionRelations(output);
				}
				else
				{
					isValid = true;
				}

				result = isValid;
			}

			if (result)
			{
				// The generator type comes from the nearest WebFormNode ancestor. Only the
				// Responsive generator makes isResponsive true.
				bool isResponsive = (this.GetFirstAncestorOfType(typeof(WebFormNode)) as WebFormNode).GeneratorType == WebFormGenerators_Enum.Responsive;
				// The CSV-import definition validates the layout that GridLayoutHelper finds under
				// this grid's InternalName. When ResponsiveLayoutObject is null, the ?. operator
				// passes null as the layout source.
				result = ImportFromCsvEnabledProperty.Instance.ValidateData(GridLayoutHelper.GetGridLayout(ResponsiveLayoutObject?.Get(), this.InternalName), this, isResponsive, output, new FormDesignerPosition(this));
			}

			return result;
		}

		#region Designer properties

		/// <summary>
		/// The stored value is cast to ClassType rather than read through the generic getter. The
		/// designer default is "Grid_WorkWith".
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), DefaultValue("Grid_WorkWith"),
			BaseDesignerNodeVisibleResolver("Scroll"), BaseClassType(BaseClassTypesEnum.Table),
			Description("Class")]
		public override ClassType Theme
		{
			get { return (ClassType)GetPropertyValue("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender
		{
			get { return GetPropertyValue<UserControlReference>("CustomRender"); }
			set { SetPropertyValue("CustomRender", value); }
		}

		[NodePropertyDefinition, DefaultValue(false), Category("Behavior")]
		public bool AllowSelection
		{
			get { return GetPropertyValue<bool>("AllowSelection"); }
			set { SetPropertyValue("AllowSelection", value); }
		}

		/// <summary>
		/// Defaults to true, and its visibility resolver is keyed to AllowSelection, so this option
		/// is tied to the selection setting.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), Category("Behavior"), BaseDesignerNodeVisibleResolver("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
		}

		/// <summary>
		/// Storage is delegated to the ExportToSpreadsheetProperty singleton. The same type is
		/// named as the Definition, so designer metadata and value access come from one place.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ExportToSpreadsheetProperty))]
		public bool Export
		{
			get { return ExportToSpreadsheetProperty.Instance.GetValue(this); }
			set { ExportToSpreadsheetProperty.Instance.SetValue(this, value); }
		}

		/// <summary>
		/// Visibility is keyed to Export, and the default is resolved on "OnParentChange", so the
		/// value depends on where the grid sits rather than being a fixed constant.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Export")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Export to spreadsheet")]
		public String GeneratedExportObjectName
		{
			get { return GetPropertyValue<String>("GeneratedExportObjectName"); }
			set { SetPropertyValue("GeneratedExportObjectName", value); }
		}

		[NodePropertyDefinition, Category("Export to spreadsheet")]
		[BaseDesignerNodeVisibleResolver("Export")]
		public string ExportCondition
		{
			get { return GetPropertyValue<String>("ExportCondition"); }
			set { SetPropertyValue("ExportCondition", value); }
		}

		/// <summary>
		/// The reference is limited to Procedure objects and, like the other spreadsheet export
		/// settings, its visibility is keyed to Export.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure))]
		[BaseDesignerNodeVisibleResolver("Export")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Export to spreadsheet")]
		public KBObjectReference ExportLayout
		{
			get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
			set { SetPropertyValue("ExportLayout", value); }
		}

		/// <summary>
		/// Each CSV export property forwards get and set to its own definition singleton, which
		/// supplies that property's defaults and visibility.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ExportToCsvProperty))]
		public bool ExportToCsv
		{
			get { return ExportToCsvProperty.Instance.GetValue(this); }
			set { ExportToCsvProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvGeneratedObjectNameProperty))]
		public string ExportToCsvGeneratedObjectName
		{
			get { return ExportToCsvGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ExportToCsvGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvConditionProperty))]
		public Code ExportToCsvCondition
		{
			get { return ExportToCsvConditionProperty.Instance.GetValue(this); }
			set { ExportToCsvConditionProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ExportToCsvLayoutObjectProperty))]
		public KBObjectReference ExportToCsvLayoutObject
		{
			get { return ExportToCsvLayoutObjectProperty.Instance.GetValue(this); }
			set { ExportToCsvLayoutObjectProperty.Instance.SetValue(this, value); }
		}

		/// <summary>
		/// Unlike its neighbours, this property carries no NodePropertyDefinition attribute. Its
		/// definition's ValidateData is the last check run by InternalValidateData.
		/// </summary>
		public bool ImportFromCsvEnabled
		{
			get { return ImportFromCsvEnabledProperty.Instance.GetValue(this); }
			set { ImportFromCsvEnabledProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvGeneratedObjectNameProperty))]
		public string ImportFromCsvGeneratedObjectName
		{
			get { return ImportFromCsvGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ImportFromCsvGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewGeneratedObjectName
		{
			get { return ImportFromCsvPreviewGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ImportFromCsvPreviewGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvPreviewPanelGeneratedObjectNameProperty))]
		public string ImportFromCsvPreviewPanelGeneratedObjectName
		{
			get { return ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance.GetValue(this); }
			set { ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance.SetValue(this, value); }
		}
		/// <summary>
		/// Selects how import errors are handled, through the ImportErrorManagementPolicyProperty
		/// singleton like the other import settings.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ImportErrorManagementPolicyProperty))]
		public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy
		{
			get { return ImportErrorManagementPolicyProperty.Instance.GetValue(this); }
			set { ImportErrorManagementPolicyProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImportFromCsvLayoutObjectProperty))]
		public KBObjectReference ImportFromCsvLayoutObject
		{
			get { return ImportFromCsvLayoutObjectProperty.Instance.GetValue(this); }
			set { ImportFromCsvLayoutObjectProperty.Instance.SetValue(this, value); }
		}

        /// <summary>
        /// Each read builds a new ImportFromCsvInfo from the three generated object names. Changing
        /// the returned object does not write anything back to this node.
        /// </summary>
        public ImportFromCsvInfo ImportFromCsvInfo
        {
            get
            {
                ImportFromCsvInfo importInfo = new ImportFromCsvInfo();
                importInfo.GeneratedObjectName = this.ImportFromCsvGeneratedObjectName;
                importInfo.GeneratedPreviewObjectName = this.ImportFromCsvPreviewGeneratedObjectName;
                importInfo.GeneratedPreviewPanelObjectName = this.ImportFromCsvPreviewPanelGeneratedObjectName;
                return importInfo;
            }
        }

		#endregion
	}
}
