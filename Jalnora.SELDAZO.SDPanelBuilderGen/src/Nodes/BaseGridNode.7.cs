/*
 * Defines a grid node's designer properties, decides which of them the property grid shows, builds
 * the grid's layout XML and emits generated code for the grid's methods. Most properties read and
 * write this node's property bag by key; the empty-grid and pull-to-refresh ones go through shared
 * property helper instances over the same Properties collection. GetLayout picks between the bare
 * grid layout and a table that stacks fixed-position filters above it, and GetGridLayout appends
 * the attributes node's layout inside the grid element. GenerateLoadMethod dispatches on GridType
 * to a per-type generator, and GeneratePrepareDataProvider only emits text for data-provider
 * grids.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Collections.Generic;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Services.Notifications;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Parameters;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.File;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Property;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions;
using LanviRa.GXUtils;
using LanviRa.Utils;
using LanviRa.Utils.Collections;
using LanviRa.Utils.Helper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each method, variable and control declared here has a name template built around
    // {InternalName}; the BaseDesignerNodeMethodImplementer attributes further down tie generator
    // methods in this class to the "SubLoadRowVars", "Load" and "PrepareDataProvider" entries by
    // their first argument.
    [MethodDef("SubLoadRowVars", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("Load", MethodType_Enum.PerRuntime, MethodVisibilityType_Enum.Public, "{InternalName}.Load")]
    [MethodDef("UserDefaultAction", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
    [MethodDef("DefaultAction", MethodType_Enum.PerRuntime, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("PrepareDataProvider", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
    [ControlDef("Grid", ControlType_Enum.DependentHashCode, ControlVisibilityType_Enum.Private, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.DependentHashCode, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.DependentHashCode, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
    {
        /// <summary>
        /// Falls back to the node's Name when the base caption is null or empty, so the caption is
        /// never blank while a name exists.
        /// </summary>
        public override string InternalCaption => StringUtil.IsNullOrEmpty(base.InternalCaption) ? base.Name : base.InternalCaption;

        /// <summary>
        /// Values are chosen from the listed set, and the default "&lt;default&gt;" applies when
        /// nothing has been stored under the "Page" key.
        /// </summary>
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get
            {
                return base.GetPropertyValue<string>("Page");
            }
            set
            {
                base.SetPropertyValue("Page", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get
            {
                return base.GetPropertyValue<ConditionType>("Conditions");
            }

            set
            {
                base.SetPropertyValue("Conditions", value);
            }
        }

        /// <summary>
        /// Optional additional conditions
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public Code AdvancedConditions
        {
            get
            {
                return base.GetPropertyValue<Code>("AdvancedConditions");
            }

            set
            {
                base.SetPropertyValue("AdvancedConditions", value);
            }
        }

        /// <summary>
        /// Optional advanced defined by attributes
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get
            {
                return base.GetPropertyValue<ParseAttributesList>("DefinedBy");
            }

            set
            {
                base.SetPropertyValue("DefinedBy", value);
            }
        }


        /// <summary>
        /// Held as a string so a percentage such as the default "100%" can be kept as typed.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get
            {
                return base.GetPropertyValue<string>("ScrollHeight");
            }

            set
            {
                base.SetPropertyValue("ScrollHeight", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DataProvider");
            }

            set
            {
                base.SetPropertyValue("DataProvider", value);
            }
        }

        /// <summary>
        /// Whether this property is shown is decided in IsVisibleProperty, which requires a
        /// DataProvider and non-empty GridAttributes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BaseTrn");
            }

            set
            {
                base.SetPropertyValue("BaseTrn", value);
            }
        }

        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("GridSDT");
            }

            set
            {
                base.SetPropertyValue("GridSDT", value);
            }
        }

        public SDT BasedOnSdtObject
        {
            get
            {
                // Resolved again on every read through the part's KB connection; yields null when
                // GridSDT is unset or the referenced object is not an SDT.
                return this.GridSDT?.GetObject(KBObject.KBConnection(this.Part)) as SDT;
            }
        }

        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get
            {
                return base.GetPropertyValue<string>("LevelGridSDT");
            }

            set
            {
                base.SetPropertyValue("LevelGridSDT", value);
            }
        }

        /// <summary>
        /// Shown only while the node has an AttributesNode child, as checked in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get
            {
                return base.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            }

            set
            {
                base.SetPropertyValue("SummaryLocation", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get
            {
                return base.GetPropertyValue<int>("Lapse");
            }

            set
            {
                base.SetPropertyValue("Lapse", value);
            }
        }

        /// <summary>
        /// Unlike the attributed properties above, this value is stored and read through the
        /// GridPullToRefreshProperty singleton rather than a named key on this node.
        /// </summary>
        public bool PullToRefresh
        {
            get
            {
                return GridPullToRefreshProperty.Instance.GetValue(this.Properties);
            }

            set
            {
                GridPullToRefreshProperty.Instance.SetValue(this.Properties, value);
            }
        }

        public KBObjectReference EmptyGridBackground
        {
            get
            {
                return GridEmptyGridBackground.Instance.GetValue(this.Properties);
            }

            set
            {
                GridEmptyGridBackground.Instance.SetValue(this.Properties, value);
            }
        }

        public ClassType EmptyGridBackgroundClass
        {
            get
            {
                return GridEmptyGridBackgroundClass.Instance.GetValue(this.Properties);
            }

            set
            {
                GridEmptyGridBackgroundClass.Instance.SetValue(this.Properties, value);
            }
        }

        public string EmptyGridText
        {
            get
            {
                return GridEmptyGridText.Instance.GetValue(this.Properties);
            }

            set
            {
                GridEmptyGridText.Instance.SetValue(this.Properties, value);
            }
        }

        public ClassType EmptyGridTextClass
        {
            get
            {
                return GridEmptyGridTextClass.Instance.GetValue(this.Properties);
            }

            set
            {
                GridEmptyGridTextClass.Instance.SetValue(this.Properties, value);
            }
        }

        /// <summary>
        /// Unlisted property names, and a null name after the coalesce to empty, fall to the
        /// default branch and are visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            propertyName = propertyName ?? "";
            switch (propertyName)
            {
                case "BaseTrn":
                    // For example, with a DataProvider set but no grid attributes, BaseTrn is
                    // hidden; with no DataProvider it is hidden whatever the attributes are.
                    if (this.DataProvider != null)
                    {
                        return !this.GridAttributes.IsEmpty();
                    }
                    return false;
                case "SummaryLocation":
                    // Depends only on the presence of an AttributesNode child, not on its
                    // contents.
                    return base.GetChildByType<AttributesNode>() != null;
                default:
                    return true;
            }
        }

        /// <inheritdoc />
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Three outcomes: no filters node or one without designer children gives the bare
            // grid, fixed-position filters give a stacked table, and any other mode also gives the
            // bare grid.
            var filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode == null || filtersNode.GetChildsByType<BaseDesignerNode>().IsEmpty())
            {
                return GetGridLayout(s, layoutRoot);
            }
            else if (filtersNode?.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                // Builds a one-column table named after the qualified GridFilter control: first
                // row holds the filters layout, second row the grid layout, in that order.
                var sb = new StringBuilder();
                sb.AppendLine(SDLayoutHelper.BeginTable(GetQualifiedName("GridFilter")));
                sb.AppendLine(SDLayoutHelper.BeginTR());
                sb.AppendLine(SDLayoutHelper.BeginTD());
                sb.AppendLine(filtersNode.GetLayout(s, layoutRoot));
                sb.AppendLine(SDLayoutHelper.EndTD());
                sb.AppendLine(SDLayoutHelper.EndTR());
                sb.AppendLine(SDLayoutHelper.BeginTR());
                sb.AppendLine(SDLayoutHelper.BeginTD());
                sb.AppendLine(GetGridLayout(s, layoutRoot));
                sb.AppendLine(SDLayoutHelper.EndTD());
                sb.AppendLine(SDLayoutHelper.EndTR());
                sb.AppendLine(SDLayoutHelper.EndTable());
                return sb.ToString();
            }

            // Reached when filters exist but their visualization mode is not FixedPosition
            // (including when it is unset); the filters are then not placed in this layout.
            return GetGridLayout(s, layoutRoot);
        }

        internal string GetSearchButtonLayout()
        {
            // Part must be a FormDesignerPart, since it is cast directly to read the panel
            // settings.
            var panelSettings = ((FormDesignerPart)Part).GetSettingsProperties<SDPanelDesignerSettings>();
            // A FiltersNode child is required here, because filters is dereferenced without a null
            // check when building the visibility expression.
            var filters = base.GetChildByType<FiltersNode>();
            // Visibility comes from the filters' visualization mode when one is set, otherwise
            // from a conditional hide on "ShowFilters"; semantic appearance is used for every
            // design system except Artech.
            return SDLayoutHelper.GetControlLayout(
                    SDLayoutHelper.GetSecondaryActionId(ToolbarActionPriority.High),
                    filters.VisualizationMode != null ?
                        SDLayoutHelper.GetVisibilityWithFiltersMode(filters.VisualizationMode.Value, "ShowFilters") :
                        SDLayoutHelper.GetExpressionToHideConditionally("ShowFilters"),
                    invisibleMode: InvisibleModeEnum.CollapseSpace, useContainer: true,
                    useSemanticAppearance: panelSettings.DesignSystem != DesignSystemEnum.Artech,
                    imagePosition: ImagePositionEnum.AboveText);
        }

        /// <summary>
        /// Returns the string from the three-argument GetLayout overload unchanged when there is no
        /// AttributesNode; otherwise it parses it and appends the attributes layout to the grid
        /// element.
        /// </summary>
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string gridxml = GetLayout(s, DynamicLayout, layoutRoot);
            var attributesNode = base.GetChildByType<AttributesNode>();
            if (attributesNode != null)
            {
                XmlDocument gridLayout = new XmlDocument();
                gridLayout.LoadXml(gridxml);
                // The XPath "//grid" finds the first grid element anywhere in the document, which
                // the gridxml is expected to contain, since a null result would fail on
                // AppendChild.
                XmlNode gridElement = gridLayout.SelectSingleNode("//grid");
                string toolbarLayout = attributesNode.GetLayout(s, layoutRoot);
                // ImportNode copies the toolbar's first node, with its whole subtree, into the
                // grid document, because XmlNode.AppendChild rejects a node owned by a different
                // XmlDocument.
                gridElement.AppendChild(gridElement.OwnerDocument.ImportNode(toolbarLayout.ParseXmlDocument().FirstChild, true));
                return gridLayout.OuterXml;
            }
            return gridxml;
        }

        /// <summary>
        /// Generates an empty body, so this base class contributes no row-variable loading code.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Each GridType has its own generator; an unlisted value yields null rather than an
            // empty string.
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return this.GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return this.GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return this.GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return this.GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return this.GenerateLoadMethodDataProviderGrid();
                default:
                    return null;
            }
        }

        [BaseDesignerNodeMethodImplementer("PrepareDataProvider")]
        public string GeneratePrepareDataProviderMethod()
        {
            // Returns null for every grid type other than DataProviderGrid, the only type that
            // gets this mapping subroutine.
            if (this.GridType != GridType_Enum.DataProviderGrid)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to map data provider filters with grid " + this.GetQualifiedName("Grid") + " filters");
            // Lists the data provider's non-predefined parameter names joined by ", ", e.g.
            // parameters Code and Date give "Variables to map are: Code, Date"; DataProvider must
            // be set and resolve to a DataProvider object for this line to produce the list.
            sb.AppendLine("// Variables to map are: " + String.Join(", ", (this.DataProvider.GetObject(this.KBConnection()) as DataProvider).NotPredefinedParameters().Select(p => p.Name)));
            return sb.ToString();
        }
    }
}
