/*
 * Describes one grid node in a panel designer. It declares the controls, methods and variables
 * generated for the grid, keeps the grid settings, shapes the grid's device layout XML and
 * produces code text for the grid's Load and PrepareDataProvider methods. Most settings are read
 * and written through GetPropertyValue/SetPropertyValue under the name of a matching property
 * definition. The pull-to-refresh and empty-grid settings instead go through each definition's
 * Instance. IsVisibleProperty ties property visibility to node state, and the layout it permits
 * for SummaryLocation matches GetGridLayout. GetLayout hands off to GetGridLayout, which adds the
 * summary row only when an AttributesNode child exists.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using static Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders;
using static Jalnora.SELDAZO.SDPanelBuilderGen.Def.DataProviderNode;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Def;
using Jalnora.SELDAZO.SDPanelBuilderGen.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Model;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Validation;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.Patterns;
using System.Text;
using System.Linq.Expressions;
using LanviRa.Utils.Extensions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The last string in each attribute is a name template built around {InternalName}, so one
    // grid's internal name yields differently prefixed names for its summary, grid and filter
    // controls, its methods and its variables.
    [ControlDef("GridSummary", ControlType_Enum.DataControl, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.DataControl, ControlVisibilityType_Enum.Private, "{InternalName}", false)]            
    [ControlDef("GridFilter", ControlType_Enum.DataControl, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]

    [MethodDef("Load", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
    [MethodDef("DefaultAction", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDef("PrepareDataProvider", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_PrepareDataProvider({InternalName})'", true)]

    [VariableDef("ItemSelected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
    abstract public partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            get
            {
                // Caption is read once into a local so the emptiness test and the returned value
                // use the same value.
                var s = Caption;
                // An empty or null caption falls back to GetObjectName, so the caption shown for
                // the grid is not blank as long as GetObjectName returns text.
                return !string.IsNullOrEmpty(s) ? s : GetObjectName();
            }
        }

        #region Properties

        // The allowed values come from the Values string of the definition attribute, and the
        // default is "<default>"; the value is stored under PageProperty.Name.
        [NodePropertyDefinition(Values= "{<default>;<unlimited>;*}")]
        [System.ComponentModel.DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>(PageProperty.Name); }
            set { SetPropertyValue(PageProperty.Name, value); }
        }

        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver(nameof(Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions.GridConditionsProperty.IsVisibleProperty))]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>(GridConditionsProperty.Name); }
            set { SetPropertyValue(GridConditionsProperty.Name, value); }
        }

        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver(nameof(Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions.GridAdvancedConditionsProperty.IsVisibleProperty))]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>(GridAdvancedConditionsProperty.Name); }
            set { SetPropertyValue(GridAdvancedConditionsProperty.Name, value); }
        }

        [BaseDesignerNodeVisibleResolver(nameof(Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions.GridDefinedByProperty.IsVisibleProperty))]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>(GridDefinedByProperty.Name); }
            set { SetPropertyValue(GridDefinedByProperty.Name, value); }
        }

        // Defaults to "100%" when no value has been set, according to the DefaultValue attribute.
        [System.ComponentModel.DefaultValue("100%")]
        [NodePropertyDefinition]
        public string ScrollHeight
        {
            get { return GetPropertyValue<string>(GridScrollHeightProperty.Name); }
            set { SetPropertyValue(GridScrollHeightProperty.Name, value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [System.ComponentModel.Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(DataProviderProperty.Name); }
            set { SetPropertyValue(DataProviderProperty.Name, value); }
        }

        // Shown only when a DataProvider is set, because IsVisibleProperty returns false for this
        // name while DataProvider is null.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>(GridBaseTrnProperty.Name); }
            set { SetPropertyValue(GridBaseTrnProperty.Name, value); }
        }        
        
        [System.ComponentModel.Category("SDT")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>(GridSDTProperty.Name); }
            set { SetPropertyValue(GridSDTProperty.Name, value); }
        }

        // Resolves the GridSDT reference against this node's KBModel; it yields null when GridSDT
        // is null or when the resolved object is not an SDT, because of the "as" cast.
        public SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetObject(this.KBModel) as SDT;
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>(GridLevelGridSDTProperty.Name); }
            set { SetPropertyValue(GridLevelGridSDTProperty.Name, value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>(GridSummaryLocationProperty.Name); }
            set { SetPropertyValue(GridSummaryLocationProperty.Name, value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Refresh timeout")]
        public int Lapse
        {
            get { return GetPropertyValue<int>(GridLapseProperty.Name); }
            set { SetPropertyValue(GridLapseProperty.Name, value); }
        }

        #region pull to refres
        // This setting and the empty-grid settings below are read and written through the
        // singleton Instance of their property definitions, not by property name in the bag.
        public bool PullToRefresh
        {
            get { return GridPullToRefreshProperty.Instance.GetValue(this); }
            set { GridPullToRefreshProperty.Instance.SetValue(this, value); }
        }

        public KBObjectReference EmptyGridBackground
        {
            get { return GridEmptyGridBackground.Instance.GetValue(this); }
            set { GridEmptyGridBackground.Instance.SetValue(this, value); }
        }

        public ClassType EmptyGridBackgroundClass
        {
            get { return GridEmptyGridBackgroundClass.Instance.GetValue(this); }
            set { GridEmptyGridBackgroundClass.Instance.SetValue(this, value); }
        }

        public string EmptyGridText
        {
            get { return GridEmptyGridText.Instance.GetValue(this); }
            set { GridEmptyGridText.Instance.SetValue(this, value); }
        }

        public ClassType EmptyGridTextClass
        {
            get { return GridEmptyGridTextClass.Instance.GetValue(this); }
            set { GridEmptyGridTextClass.Instance.SetValue(this, value); }
        }
        #endregion
        #endregion

        #region ICustomPropertyVisibility Properties Visibility
        // Only two property names are conditional; every other name is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case (GridBaseTrnProperty.Name):
                    // BaseTrn is only meaningful together with a data provider, so it is hidden
                    // while DataProvider is null.
                    return this.DataProvider != null;
                case nameof(SummaryLocation):
                    // SummaryLocation is shown only when an AttributesNode child exists;
                    // GetGridLayout uses the same test before it adds a summary row.
                    return GetChildByType<AttributesNode>() != null;
                default:
                    return true;
            }
        }
        #endregion

        #region

        // Returns the plain grid layout unless there is a FiltersNode child with at least one
        // layout item and its VisualizationMode is FixedPosition. Only in that case are the
        // filters and the grid wrapped together in a table.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var filterNode = GetChildByType<FiltersNode>();
            if (filterNode == null || filterNode.GetAllLayoutItems().IsEmpty())
            {
                return GetGridLayout(s, layoutRoot);
            }
            // A missing VisualizationMode is read as the enum's default value through
            // GetValueOrDefault before it is compared with FixedPosition.
            if (filterNode.VisualizationMode.GetValueOrDefault() != VisualizationModeEnum.FixedPosition)
            {
                return GetGridLayout(s, layoutRoot);
            }

            // The table is named GridFilterName and holds three cells in order: the filter layout,
            // the grid layout and an empty cell. Each cell is closed with Cells.End() and followed
            // by Cells.Start().
            StringBuilder sb = new StringBuilder();

            sb.Append(SDLayoutHelper.BeginTable(GridFilterName));

            sb.Append(Cells.Start());
            sb.Append(Cells.Begin());
            sb.Append(filterNode.GetLayout(s, layoutRoot));
            sb.Append(Cells.End());
            sb.Append(Cells.Start());

            sb.Append(Cells.Begin());
            sb.Append(GetGridLayout(s, layoutRoot));
            sb.Append(Cells.End());
            sb.Append(Cells.Start());


            // This trailing cell has nothing between Begin and End.
            sb.Append(Cells.Begin());
            sb.Append(Cells.End());
            sb.Append(Cells.Start());

            sb.Append(SDLayoutHelper.EndTable());

            return sb.ToString();
        }

        // Requires a FiltersNode child, since fNode.ShowFilters is read without a null check. The
        // button priority is always High, and the button always gets a separator, collapses when
        // invisible and uses a fixed position.
        internal string GetSearchButtonLayout()
        {
            var settings = (this.GetTopPart().GetSettingsProperties<SDPanelDesignerSettings>());
            var fNode = GetChildByType<FiltersNode>();
            var actionsPriority = ToolbarActionPriority.High;

            return SDLayoutHelper.GetLayoutForAction(
                action: null,
                actionRef: null,
                priority: actionsPriority,
                actionType: fNode.ShowFilters == ToolbarActionTypeEnum.ButtonWithCaption || ((ToolbarActionTypeEnum)fNode.ShowFilters == ToolbarActionTypeEnum.ButtonWithImage && settings.DefaultButtonWithImageImagePositionEnum == ImagePositionEnum.ImageAndText) ? ToolbarActionTypeEnum.ButtonWithCaption : ToolbarActionTypeEnum.ButtonWithImage,
                imageKBPath: string.Empty,
                withSeparator: true,
                invisibleMode: InvisibleModeEnum.CollapseSpace,
                fixedPosition: true,
                disabledImageKey: null,
                defaultButtonWithImageImagePositionEnum: settings.DefaultButtonWithImageImagePositionEnum,
                cssProperties: null,
                ImageAlign: ImagePositionEnum.AboveText,
                customProperties: null);
        }

        // Builds the grid's own layout and, when an AttributesNode child exists, appends that
        // node's summary row layout inside the grid element.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // GenerateLayout must return well-formed XML containing a grid element, because the
            // text is parsed with LoadXml below when a summary row is added.
            var gridLayout = GenerateLayout(s, layoutRoot);


            var attNode = GetChildByType<AttributesNode>();

            //if there is no summary row then this function adds nothing and we end here
            if (attNode == null)
                return gridLayout;

            var gridLayoutDoc = new XmlDocument();
            gridLayoutDoc.LoadXml(gridLayout);
            // "//grid" picks the first grid element in document order anywhere in the layout.
            var gridLayoutNode = gridLayoutDoc.SelectSingleNode("//grid");

            // The summary layout is appended after the grid element's existing children. Setting
            // InnerXml re-parses the combined text, so the summary layout must be a well-formed
            // fragment.
            var summaryLayout = attNode.GenerateSummaryRowLayout(s, layoutRoot);
            gridLayoutNode.InnerXml = gridLayoutNode.InnerXml + summaryLayout;

            // Returns the re-serialized document rather than the original gridLayout string.
            return gridLayoutDoc.InnerXml;
        }
        #endregion

        #region Generate Methods

        // Produces an empty body for the SubLoadRowVars subroutine.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Picks one of five generators from GridType; for any other GridType value it returns
        // null.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return GenerateLoadMethodDataProviderGrid();
            }
            return null;
        }

        // Produces text only for DataProviderGrid grids and returns null for every other GridType.
        // The body it generates contains only comment lines telling the user which data provider
        // filters to map.
        [BaseDesignerNodeMethodImplementer("PrepareDataProvider")]
        public string GeneratePrepareDataProviderMethod()
        {
            if (this.GridType != GridType_Enum.DataProviderGrid)
                return null;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"// Use this subroutine to map data provider filters with grid {GridName} filters");
            // Expects DataProvider to be set, because DataProvider.GetObject is called directly.
            // For example, if the provider's non-predefined parameters are named A and B, this
            // line reads "// Variables to map are: A, B".
            sb.AppendLine($"// Variables to map are: {string.Join(", ", NotPredefinedParameters((DataProvider.GetObject(KBModel) as DataProvider)).Select(p => p.Name))}");

            return sb.ToString();
        }

        #endregion
    }
}
