/*
 * Defines the designer node for a QueryViewer user control placed on a web panel, and turns its
 * settings into the panel's form and variables. Every setting lives in the node's property bag
 * through GetPropertyValue and SetPropertyValue, except AutoResizeType, which is stored in
 * this.Attributes. GetWebForm writes the settings as attributes of a gxQueryViewer element, while
 * GetAbstractWebForm puts them in a dictionary that WebLayoutHelper.UserControl renders. Both
 * outputs bind event data to variables by the same ids that GetVariables yields and that the
 * VariableDef attributes name with the "{InternalName}_Id" pattern. IsVisibleProperty hides map,
 * chart and size settings in the designer depending on Type, Region and AutoResize.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using Jalnora.Architecture.Common.Attributes;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.Genexus.Common.Variables;
	using Jalnora.Genexus.Common.Objects;
	using KBCommon = Jalnora.Architecture.Common.Objects;
	using CommonProperties = Jalnora.Architecture.Common.Properties;
	using Jalnora.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common.Helpers;
	using Property = LanviRa.Utils.Property<Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.QueryViewerAutoResizeType>;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
	using System.Text;
	using System.Linq;
	using System.Reflection;
	using System.Drawing;
	using Jalnora.SELDAZO.ObjectDesigner;

	[ControlDef("QueryViewer", ControlType_Enum.UDMControl, ControlVisibilityType_Enum.Internal, "QueryViewer_{InternalName}")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Variable, "{InternalName}_Axis")]
	[VariableDef("Axes", VariableVisibilityType_Enum.Variable, "{InternalName}_Axes")]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.Variable, "{InternalName}_DragAndDropData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Variable, "{InternalName}_FilterChangedData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Variable, "{InternalName}_ItemClickData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Variable, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Variable, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Variable, "{InternalName}_ItemExpandData")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Variable, "{InternalName}_Parameter")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Variable, "{InternalName}_Parameters")]
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameDescription = "ControlName",
	CaptionProperties = "InternalName")]
	public partial class QueryViewerNode : BaseDesignerNode,
	IWebFormGenerator, IVariablesGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty
	{
		#region Caption

		/// <summary>
		/// The caption is the control name once one is set. When InternalName is null or empty it
		/// falls back to the base caption, so a new unnamed node still shows a label.
		/// </summary>
		public override string InternalCaption
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

		#endregion

        #region Properties

        /// <summary>
        /// Free-text group name, empty by default. The markup always writes it as an XML-escaped
        /// attribute, even when empty. The abstract form leaves it out when it is null or empty.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.DefaultValue("")]
        public string AutoRefreshGroup
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("AutoRefreshGroup"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AutoRefreshGroup", value); }
        }

        /// <summary>
        /// Reference to the query this viewer shows; KBObjectReferenceSettings limits the choice to
        /// QueryObject. Both generators write it as Object and add ObjectName only when the
        /// reference still resolves in the model.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Data Bindings")]
        [NodePropertyDefinition]
        public KBObjectReference Object
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("Object"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Object", value); }
        }

        /// <summary>
        /// Stored as a bool with the string default "false". Both generators write it as the
        /// literal "True" or "False".
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Data Bindings")]
        public bool UseCache
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("UseCache"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("UseCache", value); }
        }

        /// <summary>
        /// Written as "True" or "False" in both outputs. The node itself does not read it for any
        /// other logic.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool ShrinkToFit
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShrinkToFit"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShrinkToFit", value); }
        }

        /// <summary>
        /// Besides being written out, this flag drives IsVisibleProperty. While it is false, Width
        /// and Height are both shown. While it is true, AutoResizeType decides which of the two
        /// stays visible.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool AutoResize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("AutoResize"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AutoResize", value); }
        }

		/// <summary>
		/// Unlike the other settings, this one has no NodePropertyDefinition and does not go
		/// through GetPropertyValue. It is read and written through the shared
		/// QueryViewerAutoResizeTypeProperty.Instance on this.Attributes. Only the abstract form
		/// emits it, by enum name; the gxQueryViewer markup has no AutoResizeType attribute.
		/// </summary>
		public QueryViewerAutoResizeType AutoResizeType
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return QueryViewerAutoResizeTypeProperty.Instance.GetValue(this.Attributes); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { QueryViewerAutoResizeTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Kept as a string, so it is checked by MeasureValidResolver rather than typed as a
		/// number; the default is "580". It is written unescaped in markup. IsVisibleProperty shows
		/// it when AutoResize is off, or when AutoResize is on with AutoResizeType Vertical; with
		/// Horizontal it is hidden.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("580")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        [System.ComponentModel.Category("Appearance")]
        public string Width
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Width"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set{ SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Kept as a string with default "470" and checked by MeasureValidResolver.
        /// IsVisibleProperty mirrors Width: shown when AutoResize is off or AutoResizeType is
        /// Horizontal, and hidden for Vertical.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("470")]
        [System.ComponentModel.Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize:AutoResizeType")]
        public string Height
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Height"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set{ SetPropertyValue("Height", value); }
        }

        /// <summary>
        /// Written as "True" or "False" under the same name in both outputs.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool HideMeasuresPropertiesBox
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        /// <summary>
        /// Has no DefaultValue attribute, so its initial value comes from the property bag. The two
        /// outputs spell it differently: markup maps BothSelectors to "All" and
        /// OnlyFunctionTypeSelector to "Indicators only", while the abstract form uses the enum
        /// member names. Both write it under the key ShowAxesSelectors.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AxesSelectors", value); }
        }

        /// <summary>
        /// Written as "True" or "False" in both outputs; the node applies no other logic to it.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool DisableExpandCollapse
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DisableExpandCollapse", value); }
        }

        /// <summary>
        /// In the markup it is written after the variable bindings rather than with the other
        /// flags. Attribute order only changes the text produced, not which attributes appear.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool AllowChangeAxesOrder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        /// <summary>
        /// Written as "True" or "False" in both outputs.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool DisableColumnSort
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("DisableColumnSort"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DisableColumnSort", value); }
        }

        /// <summary>
        /// Default "Verdana". It is written as-is without escaping in both outputs, so the name is
        /// expected to contain no quotes.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("Verdana")]
        [System.ComponentModel.Category("Appearance/Font")]
        public string FontFamily
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("FontFamily"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("FontFamily", value); }
        }

        /// <summary>
        /// A string size, default "11", checked by MeasureValidResolver. It is passed through
        /// unchanged, so whatever unit text the resolver accepts reaches the output.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("11")]
        [System.ComponentModel.Category("Appearance/Font")]
        public string FontSize
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("FontSize"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("FontSize", value); }
        }

        /// <summary>
        /// Default "Black". Both outputs use Color.Name: a named color gives its name, such as
        /// "Black", while a color built only from ARGB values gives its hex digits instead.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("Black")]
        [System.ComponentModel.Category("Appearance/Font")]
        public Color FontColor
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Color>("FontColor"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("FontColor", value); }
        }

        /// <summary>
        /// Escaped with SecurityElement.Escape in markup but added raw, and even when empty, in the
        /// abstract form.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Export")]
        public string ExportHeader
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ExportHeader"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportHeader", value); }
        }

        /// <summary>
        /// Stored as ExportHeaderSize but emitted under the key ExportHeaderHeight in both outputs.
        /// Renaming either side changes what the control receives. Default "0".
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("0")]
        [System.ComponentModel.Category("Export")]
        public string ExportHeaderSize
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ExportHeaderSize"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportHeaderSize", value); }
        }

        /// <summary>
        /// The five export flags default to true, written as a bool literal, while the other flags
        /// use the string "false". Each one is written as "True" or "False".
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXML
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ExportToXML"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToHTML
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ExportToHTML"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXLS
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ExportToXLS"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXLSX
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ExportToXLSX"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToPDF
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ExportToPDF"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ExportToPDF", value); }
        }

        /// <summary>
        /// Written by enum name in both outputs. In the abstract form the value Map also adds the
        /// map keys. In IsVisibleProperty it decides whether ChartType, MapType, Region, Country
        /// and Continent are shown.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public TypeEnum Type
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<TypeEnum>("Type"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when the bag's Type is PivotTable, Table or Map. Both
        /// outputs translate it through their own switch, and a value outside those switches emits
        /// no ChartType at all.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        [System.ComponentModel.Category("Output")]
        public ChartTypeEnum ChartType
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ChartType", value); }
        }

        /// <summary>
        /// Escaped in markup as XAxisTitle, with a capital X. The abstract form adds it raw only
        /// when it is not null or empty.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public string xAxisTitle
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("xAxisTitle"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("xAxisTitle", value); }
        }

        /// <summary>
        /// Same handling as xAxisTitle, under the key YAxisTitle.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public string yAxisTitle
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("yAxisTitle"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("yAxisTitle", value); }
        }

        /// <summary>
        /// The two outputs translate this differently: markup gives "AdobeFlashPlayer" or
        /// "JavaScript", and the abstract form gives "flash" or "htmlandjs". Any value other than
        /// AdobeFlashPlayer takes the second form.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        /// <summary>
        /// Translated by the same two helpers as the chart renderer, so pivots and tables follow
        /// the same value rules.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        /// <summary>
        /// Defaults to true and is written as "True" or "False". PageSize is written regardless of
        /// this flag.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Output")]
        public bool Paging
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("Paging"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Paging", value); }
        }

        /// <summary>
        /// A string default "10", checked by MeasureValidResolver and written unchanged in both
        /// outputs.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("10")]
        [System.ComponentModel.Category("Output")]
        public string PageSize
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PageSize"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PageSize", value); }
        }

        /// <summary>
        /// Emitted as the enum member name: AppendFormat calls ToString in markup, and the abstract
        /// form calls it explicitly.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("XAxisLabels", value); }
        }

        /// <summary>
        /// Defaults to true and is written as "True" or "False".
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Output")]
        public bool ShowValues
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowValues"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowValues", value); }
        }

        /// <summary>
        /// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn entry, as "Columns" or "Rows".
        /// Any other value leaves the key out of both outputs.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowDataLabels", value); }
        }

        /// <summary>
        /// Defaults to true and is written as "True" or "False" in both outputs.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("State management")]
        public bool RememberLayout
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("RememberLayout"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("RememberLayout", value); }
        }

        /// <summary>
        /// Shown only when Type is Map, and written only by the abstract form and only for Map; the
        /// markup never includes it. Default World.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Map options")]
        [System.ComponentModel.DefaultValue(QueryObjectPropertiesObject.MapType_Enum.World)]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum MapType
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.MapType_Enum>("MapType"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("MapType", value); }
        }

        /// <summary>
        /// Region selects which further map setting applies: Continent adds Continent, Country adds
        /// Country, and any other region adds neither. It is shown and emitted only when Type is
        /// Map.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Map options")]
        [System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.World)]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum Region
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum>("Region"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Default USA. It is not written by enum name: GetCountryCode converts it to a code first.
        /// It is shown and emitted only when Type is Map and Region is Country.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Map options")]
        [System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum.USA)]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum Country
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum>("Country"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Country", value); }
        }

        /// <summary>
        /// Default SouthAmerica. It is written by enum name, and only when Type is Map and Region
        /// is Continent.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:Region")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Map options")]
        [System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum.SouthAmerica)]
        public Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum Continent
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Continent_Enum>("Continent"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Continent", value); }
        }
		#endregion

		#region GetWebForm
		/// <summary>
		/// The attribute string ends with a space, so the result looks like "&lt;gxQueryViewer
		/// ControlName="x" ... /&gt;" with a space before the closing "/&gt;". The element is
		/// self-closing and has no child content.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

		// Writes each setting as a Name="value" attribute followed by a space. Free-text values
		// are XML-escaped so they stay inside their attribute.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Attributes are appended in a fixed order. Each one carries its own trailing space,
			// so the pieces concatenate without separators.
			StringBuilder properties = new StringBuilder();

            // The control id "QueryViewer" matches the id in the ControlDef attribute, which names
            // the control "QueryViewer_{InternalName}".
            properties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));

            // Size and font values are written unescaped because they are measures or names. A
            // quote inside one of them would end the attribute early.
            properties.AppendFormat("Height=\"{0}\" ", Height);
            properties.AppendFormat("Width=\"{0}\" ", Width);
            properties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            properties.AppendFormat("FontSize=\"{0}\" ", FontSize);
            // Color.Name gives a name such as "Black", or hex digits for an unnamed color. It is
            // not HTML notation such as "#000000".
            properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            // SecurityElement.Escape turns <, >, &, " and ' into entities, so a title such as A&B
            // is written as A&amp;B. A null title ends up as an empty attribute value.
            properties.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
            properties.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(AutoRefreshGroup));
            properties.AppendFormat("PageSize=\"{0}\" ", PageSize);
            properties.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
            // Booleans are spelled out as "True" or "False" instead of relying on bool formatting,
            // so the markup text does not depend on culture or framework formatting.
            properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");
            properties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            properties.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            properties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            properties.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            properties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            properties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            properties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            properties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            properties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            properties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            properties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            properties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            properties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

            // The block runs only when a query reference is set. With no reference, neither Object
            // nor ObjectName is written.
            if (Object != null && Object != default(KBObjectReference))
            {
                // GetKBObject resolves the reference against the current model. If the referenced
                // object can no longer be found, ObjectName is left out.
                KBObject reference = Object.GetKBObject(webFormPart.Model);
                
                // Object is written through its ToString even when it no longer resolves. This
                // line runs before the null check on reference.
                properties.AppendFormat("Object=\"{0}\" ", Object);
                if (reference != null)
                    properties.AppendFormat("ObjectName=\"{0}\" ", reference.Name);
            }

            // Event and data bindings point at the variables declared in GetVariables. "&amp;" is
            // the escaped "&" prefix needed inside an attribute value, so renaming a VariableDef
            // id here breaks the binding.
            properties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
			// Only the collection and event-data variables are bound here. Axis and Parameter,
			// which GetVariables also yields, get no attribute in the markup.
			properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            properties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

            // Written after the bindings. It is the only flag outside the block of booleans above.
            properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            // The property ExportHeaderSize becomes the attribute ExportHeaderHeight, unescaped,
            // the same key the abstract form uses.
            properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
            // AppendFormat formats the enum by member name, so renaming an XAxisLabelsEnum member
            // changes the markup value.
            properties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels);

            // Markup chart names use spaces and "&amp;", for example "Stacked column 3D" and
            // "Column &amp; Line". A ChartType not listed adds no ChartType attribute at all.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    properties.Append("ChartType=\"Column\" ");
                    break;
                case ChartTypeEnum.Column3D:
                    properties.Append("ChartType=\"Column 3D\" ");
                    break;
                case ChartTypeEnum.StackedColumn:
                    properties.Append("ChartType=\"Stacked column\" ");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    properties.Append("ChartType=\"Stacked column 3D\" ");
                    break;
                case ChartTypeEnum.Bar:
                    properties.Append("ChartType=\"Bar\" ");
                    break;
                case ChartTypeEnum.StackedBar:
                    properties.Append("ChartType=\"Stacked bar\" ");
                    break;
                case ChartTypeEnum.Area:
                    properties.Append("ChartType=\"Area\" ");
                    break;
                case ChartTypeEnum.StackedArea:
                    properties.Append("ChartType=\"Stacked area\" ");
                    break;
                case ChartTypeEnum.Line:
                    properties.Append("ChartType=\"Line\" ");
                    break;
                case ChartTypeEnum.Timeline:
                    properties.Append("ChartType=\"Timeline\" ");
                    break;
                case ChartTypeEnum.Pie:
                    properties.Append("ChartType=\"Pie\" ");
                    break;
                case ChartTypeEnum.Pie3D:
                    properties.Append("ChartType=\"Pie3D\" ");
                    break;
                case ChartTypeEnum.Doughnut:
                    properties.Append("ChartType=\"Doughnut\" ");
                    break;
                case ChartTypeEnum.Funnel:
                    properties.Append("ChartType=\"Funnel\" ");
                    break;
                case ChartTypeEnum.ColumnLine:
                    properties.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                case ChartTypeEnum.Column3DLine:
                    properties.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
            }
            // Markup uses display-style values: BothSelectors gives "All", OnlyValuesSelector
            // gives "Values only", OnlyFunctionTypeSelector gives "Indicators only" and
            // NoneSelector gives "None". Any other value adds no ShowAxesSelectors attribute.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    properties.Append("ShowAxesSelectors=\"All\" ");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    properties.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }
            // Only the two listed areas produce ShowDataLabelsIn. Any other value leaves the
            // attribute out.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    properties.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    properties.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }

            // Type is written by enum name. Map options and AutoResizeType are never written in
            // this markup; only the abstract form carries them.
            properties.AppendFormat("Type=\"{0}\" ", Type.ToString());
            // For example, AdobeFlashPlayer gives "AdobeFlashPlayer", and every other value gives
            // "JavaScript".
            properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

            // The returned text keeps the trailing space of the last attribute, which GetWebForm
            // places before "/>".
            return properties.ToString();
        }

		/// <summary>
		/// Finds the public const field of Country_Values whose name equals the enum member name,
		/// and returns its string value with every "id_" removed. For example, a const named Foo
		/// holding "id_AB" would give "AB". It returns null when no const has that name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetCountryCode(Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Country_Enum countryEnum)
		{
            Type type = typeof(QueryObjectPropertiesObject.Country_Values);

            // IsLiteral together with !IsInitOnly keeps only const fields and skips static
            // readonly ones. Cast<string> expects the matching const to be a string and throws
            // InvalidCastException if it is not.
            var field = type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.IsLiteral && !x.IsInitOnly && x.Name == countryEnum.ToString())
                .Select(x => x.GetValue(null)).Cast<string>().FirstOrDefault();
            if (field != null)
            {
                // Replace removes every occurrence of "id_", not only a leading one.
                return field.Replace("id_", "");
            }
            
            return null;
		}
		#endregion

		#region Abstract web form

		/// <summary>
		/// Object references are resolved against webFormPart.Model in the dictionary builder, but
		/// the layout call itself is given FormDesignerPart.Model. The control name comes from the
		/// same "QueryViewer" id that GetWebForm uses.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
            // Dictionary.Add throws ArgumentException on a repeated key. Each key below is added
            // at most once on any path, and a new entry must keep that rule.
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("Height", Height);
            properties.Add("Width", Width);
            properties.Add("FontFamily", FontFamily);
            properties.Add("FontSize", FontSize);
            properties.Add("FontColor", FontColor.Name);

            // Unlike the markup, empty or null titles and groups are left out of the dictionary
            // instead of being written as empty values.
            if (!string.IsNullOrEmpty(xAxisTitle))
            {
                properties.Add("XAxisTitle", xAxisTitle);
            }
            if (!string.IsNullOrEmpty(yAxisTitle))
            {
                properties.Add("YAxisTitle", yAxisTitle);
            }
            if (!string.IsNullOrEmpty(AutoRefreshGroup))
            {
                properties.Add("AutoRefreshGroup", AutoRefreshGroup);
            }

            properties.Add("PageSize", PageSize);
            // ExportHeader is added as-is, even when empty, with no escaping; the markup escapes
            // it.
            properties.Add("ExportHeader", ExportHeader);
            properties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
            properties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
            properties.Add("UseCache", UseCache ? "True" : "False");
            properties.Add("RememberLayout", RememberLayout ? "True" : "False");
            properties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
            properties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
            properties.Add("ShowValues", ShowValues ? "True" : "False");
            properties.Add("AutoResize", AutoResize ? "True" : "False");
            // AutoResizeType appears only in this dictionary, by enum name, whether or not
            // AutoResize is on.
            properties.Add("AutoResizeType", AutoResizeType.ToString());
            properties.Add("Paging", Paging ? "True" : "False");
            properties.Add("ExportToXML", ExportToXML ? "True" : "False");
            properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
            properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
            properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
            properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
            properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
            properties.Add("ExportHeaderHeight", ExportHeaderSize);

            // Same rule as the markup: Object is added whenever a reference is set, and ObjectName
            // only when the reference resolves in webFormPart.Model.
            if (Object != null && Object != default(KBObjectReference))
            {
                KBObject reference = Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", Object.ToString());
                if (reference != null)
                    properties.Add("ObjectName", reference.Name);
            }

            // The prefix here is a plain "&", while the markup writes "&amp;". For example, a
            // variable named QV_Axes gives "&QV_Axes".
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

            // These values are "flash" or "htmlandjs", unlike the markup values "AdobeFlashPlayer"
            // or "JavaScript".
            properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));

            properties.Add("XAxisLabels", XAxisLabels.ToString());

            // The abstract names drop spaces, for example StackedColumn3D instead of "Stacked
            // column 3D". ColumnLine and Column3DLine still carry spaces and "&amp;". A ChartType
            // not listed adds no ChartType key.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:
                    properties.Add("ChartType", "Column");
                    break;
                case ChartTypeEnum.Column3D:
                    properties.Add("ChartType", "Column3D");
                    break;
                case ChartTypeEnum.StackedColumn:
                    properties.Add("ChartType", "StackedColumn");
                    break;
                case ChartTypeEnum.StackedColumn3D:
                    properties.Add("ChartType", "StackedColumn3D");
                    break;
                case ChartTypeEnum.Bar:
                    properties.Add("ChartType", "Bar");
                    break;
                case ChartTypeEnum.StackedBar:
                    properties.Add("ChartType", "StackedBar");
                    break;
                case ChartTypeEnum.Area:
                    properties.Add("ChartType", "Area");
                    break;
                case ChartTypeEnum.StackedArea:
                    properties.Add("ChartType", "StackedArea");
                    break;
                case ChartTypeEnum.Line:
                    properties.Add("ChartType", "Line");
                    break;
                case ChartTypeEnum.Timeline:
                    properties.Add("ChartType", "Timeline");
                    break;
                case ChartTypeEnum.Pie:
                    properties.Add("ChartType", "Pie");
                    break;
                case ChartTypeEnum.Pie3D:
                    properties.Add("ChartType", "Pie3D");
                    break;
                case ChartTypeEnum.Doughnut:
                    properties.Add("ChartType", "Doughnut");
                    break;
                case ChartTypeEnum.Funnel:
                    properties.Add("ChartType", "Funnel");
                    break;
                case ChartTypeEnum.ColumnLine:
                    properties.Add("ChartType", "Column &amp; Line");
                    break;
                case ChartTypeEnum.Column3DLine:
                    properties.Add("ChartType", "Column 3D &amp; Line");
                    break;
            }

            // The abstract form uses the enum member names as values, not the display text written
            // in markup.
            switch (AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    properties.Add("ShowAxesSelectors", "BothSelectors");
                    break;
                case AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
                case AxesSelectorsEnum.NoneSelector:
                    properties.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }

            // This mapping is identical to the markup one; any value other than the two areas adds
            // no key.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    properties.Add("ShowDataLabelsIn", "Columns");
                    break;
                case ShowDataLabelsEnum.RowsArea:
                    properties.Add("ShowDataLabelsIn", "Rows");
                    break;
            }

            properties.Add("Type", Type.ToString());

            // Map keys are added only for Type Map. For example, Type Map with Region Continent
            // adds MapType, Region and Continent. With Region Country it adds MapType, Region and
            // Country. With Region World it adds only MapType and Region.
            if (this.Type == QueryViewerNode.TypeEnum.Map)
            {
                properties.Add("MapType", MapType.ToString());
                properties.Add("Region", Region.ToString());
                if (this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Continent)
                {
                    properties.Add("Continent", Continent.ToString());
                }
                else if (this.Region == Jalnora.Genexus.Common.Properties.QueryObjectPropertiesObject.Region_Enum.Country)
                {
                    // GetCountryCode returns null when Country_Values has no const named after the
                    // enum member. In that case the key Country is still added, with a null value.
                    properties.Add("Country", GetCountryCode(Country));
                }
            }

            return properties;
        }

        /// <summary>
        /// Only AdobeFlashPlayer maps to "flash". Every other QueryRenderEnum value, including any
        /// added later, falls to "htmlandjs".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "flash";
                default:
                    return "htmlandjs";
            }
		}

		/// <summary>
		/// Markup counterpart of the abstract mapping: AdobeFlashPlayer gives "AdobeFlashPlayer",
		/// and every other value gives "JavaScript".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    return "AdobeFlashPlayer";
                default:
                    return "JavaScript";
            }
		}

		#endregion

		#region IVariablesGenerator
		/// <summary>
		/// Yields ten variables, one for each VariableDef id on the class. Each FormVariable pairs
		/// its id with a Variable typed by DataType.ParseInto from a type name. As an iterator it
		/// does nothing until enumerated, and each enumeration builds fresh Variable objects.
		/// varPart.KBObject must be a WebPanel: the cast uses "as", so for any other object
		/// webPanel is null and the first Variable construction fails.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
            WebPanel webPanel = varPart.KBObject as WebPanel;

            Variable variable = new Variable(webPanel.Variables);
			// ParseInto resolves the type name against the panel's model and applies it to the
			// variable passed in. The same variable must not be reused before its FormVariable is
			// yielded.
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			variable = new Variable(webPanel.Variables);
			// The id "Axes" must match both the VariableDef attribute and the Axes binding in the
			// two generators, or the binding names a variable that is never declared.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(webPanel.Variables);
			// The dotted name selects Axis within QueryViewerAxes, giving a variable for a single
			// axis beside the collection above.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			variable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(webPanel.Variables);
			// The same dotted form gives the single-parameter type within QueryViewerParameters.
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}
		#endregion

		#region INodeIsVisibleProperty

		/// <summary>
		/// Some cases read this node's own values, namely Type, Region and AutoResize. Others read
		/// the supplied propertyBag, namely Type for ChartType and AutoResizeType for Height and
		/// Width. Any property not named here is always visible.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Continent":
					// For example, Type Map with Region Continent shows Continent and hides
					// Country. For any Type other than Map both are hidden.
					return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Continent;
				case "Country":
					return this.Type == TypeEnum.Map && this.Region == QueryObjectPropertiesObject.Region_Enum.Country;
				case "MapType":
				case "Region":
					return this.Type == TypeEnum.Map;
				case "ChartType":
					// ChartType is hidden for PivotTable, Table and Map, and shown for every other
					// Type. The bag is read once for each check.
					if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable)
						return false;
					if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
						return false;
					return propertyBag.GetPropertyValue<TypeEnum>("Type") != TypeEnum.Map;
				case "Height":
					// With AutoResize off, Height is always shown. With it on, Height is shown
					// only for AutoResizeType Horizontal, so Vertical hides it.
					return !AutoResize ? true : QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Horizontal;
				case "Width":
					// Mirrors Height: with AutoResize on, Width is shown only for AutoResizeType
					// Vertical and hidden for Horizontal.
					return !AutoResize ? true : QueryViewerAutoResizeTypeProperty.Instance.GetValue(propertyBag) == QueryViewerAutoResizeType.Vertical;
				default:
					return true;
			}
		}
		#endregion

		#region IHelpTopicOwner

		/// <summary>
		/// Overrides the base help lookup so every QueryViewer node opens the same fixed help page.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20183;
		}
		#endregion
	}
}
