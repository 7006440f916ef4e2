/*
 * Defines a designer node that places a QueryViewer user control on a web panel and turns its
 * settings into generated form markup. Each setting is a designer property that is read and
 * written through the base node's property bag, using a string key equal to the property's own
 * name. The generator interfaces take two paths over the same settings. GetWebForm builds an
 * XML-style tag string with escaped attribute values, while GetAbstractWebForm builds a
 * name-to-value dictionary for WebLayoutHelper. Both paths refer to hidden variables by the ids
 * the class attributes declare, and GetVariables supplies those variables with their QueryViewer
 * data types. IsVisibleProperty hides the chart type when the output is a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.MSBuild;
using Artech.Common.Properties;
using Artech.Core.BaseForms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using KBNavigationEntities = SELDAZO.Packages.Editors.UI.Managers.KBNavigationEntities;
using Jalnora.SELDAZO.Common.Forms;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Packages;
using Jalnora.SELDAZO.ObjectDesigner.UserControls.Table;
using Jalnora.SELDAZO.Common.Components.TableTool;
using Jalnora.SELDAZO.Common.Components.SpecialFunctions;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Components.Conditions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{  
	[VariableDef("Axes", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axes")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemExpandData")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemDoubleClickData")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemClickData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.Hidden, "{InternalName}_ItemCollapseData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.Hidden, "{InternalName}_DragAndDropData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.Hidden, "{InternalName}_FilterChangedData")]
	[ControlDef("QueryViewer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "QueryViewer_{InternalName}")]
	[NodeDefinition("QueryViewer"
		, false, @"LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons)
		, InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties = "InternalName"
	)]
	[VariableDef("Parameter", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameter")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.Hidden, "{InternalName}_Parameters")]
	[VariableDef("Axis", VariableVisibilityType_Enum.Hidden, "{InternalName}_Axis")]
	public partial class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
	{
	    /// <summary>
		/// Sets the caption for the node in the designer windows.
		/// (In this case caption is Control1, like InternalName.)
		/// </summary>
        public override string InternalCaption
        {
            get
            {
		        // Falls back to the base caption only while InternalName is null or empty, so the
		        // node still has a caption before it is given an internal name.
		        return (string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName);
            }
        }

	    #region General

		/// <summary>
		/// Written unescaped into the tag, always, even as an empty string. The abstract form
		/// leaves it out entirely when it is null or empty.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
		    get { return GetPropertyValue<string>("AutoRefreshGroup"); }
		    set { SetPropertyValue("AutoRefreshGroup", value); }
		}

	    #endregion

		#region Data Bindings

		/// <summary>
		/// The settings attribute restricts this reference to QueryObject. When it is null, neither
		/// output path writes Object or ObjectName.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(QueryObject))]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
		    get { return GetPropertyValue<KBObjectReference>("Object"); }
		    set { SetPropertyValue("Object", value); }
		}

		/// <summary>
		/// Flags like this one are stored as bool, and both outputs write them as the explicit
		/// strings "True" or "False".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Data Bindings")]
		public bool UseCache
        {
			 get { return GetPropertyValue<bool>("UseCache"); }
		     set { SetPropertyValue("UseCache", value); }
		}

		#endregion
		
		#region Appearance

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool ShrinkToFit 
        {
			 get { return GetPropertyValue<bool>("ShrinkToFit"); }
		     set { SetPropertyValue("ShrinkToFit", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool AutoResize 
        {
			 get { return GetPropertyValue<bool>("AutoResize"); }
		     set { SetPropertyValue("AutoResize", value); }
		}
		
		/// <summary>
		/// Width and Height are kept as strings checked by MeasureValidResolver, not as numbers,
		/// and are copied verbatim into both outputs. Their defaults are 580 and 470.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("580")]
		[Category("Appearance")]	
		public string Width 
		{
			 get { return GetPropertyValue<string>("Width"); }
		     set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("470")]
		[Category("Appearance")]	
		public string Height 
		{
			 get { return GetPropertyValue<string>("Height"); }
		     set { SetPropertyValue("Height", value); }
		}
		
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool HideMeasuresPropertiesBox 
        {
			 get { return GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
		     set { SetPropertyValue("HideMeasuresPropertiesBox", value); }
		}
		

		/// <summary>
		/// Has no DefaultValue attribute. Only the four members handled in the switches are mapped,
		/// and any other value makes both writers omit ShowAxesSelectors.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]	
		public AxesSelectorsEnum AxesSelectors 
        {
			 get { return GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
		     set { SetPropertyValue("AxesSelectors", value); }
		}
		
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool DisableExpandCollapse 
        {
			 get { return GetPropertyValue<bool>("DisableExpandCollapse"); }
		     set { SetPropertyValue("DisableExpandCollapse", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool AllowChangeAxesOrder 
        {
			 get { return GetPropertyValue<bool>("AllowChangeAxesOrder"); }
		     set { SetPropertyValue("AllowChangeAxesOrder", value); }
		}
	
		[NodePropertyDefinition()]
		[DefaultValue("false")]
		[Category("Appearance")]	
		public bool DisableColumnSort 
        {
			 get { return GetPropertyValue<bool>("DisableColumnSort"); }
		     set { SetPropertyValue("DisableColumnSort", value); }
		}
		#endregion
		
		#region Appearance/Font
		
		[NodePropertyDefinition()]
		[DefaultValue("Verdana")]
		[Category("Appearance/Font")]	
		public string FontFamily 
		{
			 get { return GetPropertyValue<string>("FontFamily"); }
		     set { SetPropertyValue("FontFamily", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("11")]
		[Category("Appearance/Font")]	
		public string FontSize 
		{
			 get { return GetPropertyValue<string>("FontSize"); }
		     set { SetPropertyValue("FontSize", value); }
		}

		/// <summary>
		/// Written out through Color.Name. A named color such as the default Black becomes "Black",
		/// whereas an unnamed color comes out as its ARGB hex name, e.g. "ff336699".
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Black")]
		[Category("Appearance/Font")]	
		public Color FontColor 
		{
			 get { return GetPropertyValue<Color>("FontColor"); }
		     set { SetPropertyValue("FontColor", value); }
		}
		
		#endregion


		#region Export
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Export")]	
		public string ExportHeader 
		{
			 get { return GetPropertyValue<string>("ExportHeader"); }
		     set { SetPropertyValue("ExportHeader", value); }
		}

		/// <summary>
		/// Emitted under the attribute name ExportHeaderHeight in both outputs, not
		/// ExportHeaderSize, so renaming either side must keep that mapping.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("0")]
		[Category("Export")]	
		public string ExportHeaderSize 
		{
			 get { return GetPropertyValue<string>("ExportHeaderSize"); }
		     set { SetPropertyValue("ExportHeaderSize", value); }
		}

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXML
        {
            get { return GetPropertyValue<bool>("ExportToXML"); }
            set { SetPropertyValue("ExportToXML", value); }
        }

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Export")]	
		public bool ExportToHTML 
        {
			 get { return GetPropertyValue<bool>("ExportToHTML"); }
		     set { SetPropertyValue("ExportToHTML", value); }
		}

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLS 
        {
			 get { return GetPropertyValue<bool>("ExportToXLS"); }
		     set { SetPropertyValue("ExportToXLS", value); }
		}

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToXLSX 
        {
			 get { return GetPropertyValue<bool>("ExportToXLSX"); }
		     set { SetPropertyValue("ExportToXLSX", value); }
		}        

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Export")]
        public bool ExportToPDF 
        {
			 get { return GetPropertyValue<bool>("ExportToPDF"); }
		     set { SetPropertyValue("ExportToPDF", value); }
		}
		#endregion

        #region Output

		/// <summary>
		/// Selects the output kind, and its enum name is written verbatim as the Type attribute.
		/// PivotTable or Table hides ChartType through IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]	
		public TypeEnum Type 
        {
			 get { return GetPropertyValue<TypeEnum>("Type"); }
		     set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Visibility is decided by this node's IsVisibleProperty, and the resolver attribute names
		/// Type as the property whose change re-evaluates it.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]	
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		public ChartTypeEnum ChartType 
        {
			 get { return GetPropertyValue<ChartTypeEnum>("ChartType"); }
		     set { SetPropertyValue("ChartType", value); }
		}

		/// <summary>
		/// The axis titles are XML-escaped in the tag, but they go into the abstract dictionary
		/// unchanged and only when non-empty. The lowercase names double as the property-bag keys
		/// in the accessors.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]	
		public string xAxisTitle 
		{
			 get { return GetPropertyValue<string>("xAxisTitle"); }
		     set { SetPropertyValue("xAxisTitle", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]	
		public string yAxisTitle 
		{
			 get { return GetPropertyValue<string>("yAxisTitle"); }
		     set { SetPropertyValue("yAxisTitle", value); }
		}

		/// <summary>
		/// Only AdobeFlashPlayer maps to a Flash value. Every other member is written as the
		/// JavaScript/HTML renderer by both mapping helpers.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]	
		public QueryRenderEnum PreferredRendererForQueryViewerCharts 
        {
			 get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
		     set { SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]	
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables 
        {
			 get { return GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
		     set { SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output")]	
		public bool Paging 
        {
			 get { return GetPropertyValue<bool>("Paging"); }
		     set { SetPropertyValue("Paging", value); }
		}

		/// <summary>
		/// Kept as a string validated by MeasureValidResolver. It is written verbatim as PageSize
		/// in both outputs whether or not Paging is on.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("10")]
		[Category("Output")]	
		public string PageSize 
		{
			 get { return GetPropertyValue<string>("PageSize"); }
		     set { SetPropertyValue("PageSize", value); }
		}

		[NodePropertyDefinition()]
		[Category("Output")]	
		public XAxisLabelsEnum XAxisLabels 
        {
			 get { return GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
		     set { SetPropertyValue("XAxisLabels", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Output")]	
		public bool ShowValues 
        {
			 get { return GetPropertyValue<bool>("ShowValues"); }
		     set { SetPropertyValue("ShowValues", value); }
		}

		/// <summary>
		/// Only ColumnsArea and RowsArea produce a ShowDataLabelsIn value. Any other member leaves
		/// the attribute out of both outputs.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Output")]	
		public ShowDataLabelsEnum ShowDataLabels 
        {
			 get { return GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
		     set { SetPropertyValue("ShowDataLabels", value); }
		}
        #endregion

        #region State management
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("State management")]	
		public bool RememberLayout 
        {
			 get { return GetPropertyValue<bool>("RememberLayout"); }
		     set { SetPropertyValue("RememberLayout", value); }
		}
		#endregion

        /// <summary>
        /// Wraps the attribute list in a self-closing gxQueryViewer element. The list already ends
        /// with a space, so the result ends in `" /&gt;`.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        /// <summary>
        /// Builds the space-separated attribute list for the tag, one name="value" pair per
        /// setting, each followed by a space. Booleans become "True"/"False" and enums go through
        /// fixed mappings. Only the two axis titles and ExportHeader pass through
        /// SecurityElement.Escape; the other strings are inserted as stored.
        /// GetQueryPropertiesAbstract carries the same settings for the abstract path, so the two
        /// lists are kept in step.
        /// </summary>
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sbProperties = new StringBuilder();

            // The id "QueryViewer" matches the ControlDef id on the class, whose name pattern is
            // QueryViewer_{InternalName}.
            sbProperties.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));
            sbProperties.AppendFormat("Height=\"{0}\" ", Height);
            sbProperties.AppendFormat("Width=\"{0}\" ", Width);
            sbProperties.AppendFormat("FontFamily=\"{0}\" ", FontFamily);
            sbProperties.AppendFormat("FontSize=\"{0}\" ", FontSize);
            sbProperties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
            // SecurityElement.Escape replaces &, <, >, double quotes and apostrophes with XML
            // entities. For example, Sales & "Costs" becomes Sales &amp; &quot;Costs&quot;, so the
            // value cannot close the attribute early.
            sbProperties.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(xAxisTitle));
            sbProperties.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(yAxisTitle));
            sbProperties.AppendFormat("AutoRefreshGroup=\"{0}\" ", AutoRefreshGroup);
            sbProperties.AppendFormat("PageSize=\"{0}\" ", PageSize);
	        sbProperties.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(ExportHeader));
            sbProperties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", HideMeasuresPropertiesBox ? "True" : "False");

            sbProperties.AppendFormat("ExportToPDF=\"{0}\" ", ExportToPDF ? "True" : "False");
            sbProperties.AppendFormat("UseCache=\"{0}\" ", UseCache ? "True" : "False");
            sbProperties.AppendFormat("RememberLayout=\"{0}\" ", RememberLayout ? "True" : "False");
            sbProperties.AppendFormat("DisableExpandCollapse=\"{0}\" ", DisableExpandCollapse ? "True" : "False");
            sbProperties.AppendFormat("DisableColumnSort=\"{0}\" ", DisableColumnSort ? "True" : "False");
            sbProperties.AppendFormat("ShowValues=\"{0}\" ", ShowValues ? "True" : "False");
            sbProperties.AppendFormat("AutoResize=\"{0}\" ", AutoResize ? "True" : "False");
            sbProperties.AppendFormat("Paging=\"{0}\" ", Paging ? "True" : "False");
            sbProperties.AppendFormat("ExportToXML=\"{0}\" ", ExportToXML ? "True" : "False");
            sbProperties.AppendFormat("ExportToHTML=\"{0}\" ", ExportToHTML ? "True" : "False");
            sbProperties.AppendFormat("ExportToXLS=\"{0}\" ", ExportToXLS ? "True" : "False");
            sbProperties.AppendFormat("ExportToXLSX=\"{0}\" ", ExportToXLSX ? "True" : "False");
            sbProperties.AppendFormat("ShrinkToFit=\"{0}\" ", ShrinkToFit ? "True" : "False");

            // The reference is resolved against the web form part's model to read the object's
            // Name. The reference's own ToString() is written as Object and that name as
            // ObjectName.
            if (Object != null)
            {
                KBObject curObject = Object.GetKBObject(webFormPart.Model);
                sbProperties.AppendFormat("Object=\"{0}\" ", Object.ToString());
                sbProperties.AppendFormat("ObjectName=\"{0}\" ", curObject.Name);
            }

            // These attributes point at the hidden variables declared by the VariableDef
            // attributes, using the same ids. The leading & marks a variable reference and is
            // written as &amp; because it sits inside markup. With internal name Control1 and the
            // pattern {InternalName}_Axes, this would read Axes="&amp;Control1_Axes".
            sbProperties.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            sbProperties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            sbProperties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            sbProperties.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            sbProperties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            sbProperties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            sbProperties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            sbProperties.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));
            sbProperties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", AllowChangeAxesOrder ? "True" : "False");
            sbProperties.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);
            sbProperties.AppendFormat("XAxisLabels=\"{0}\" ", XAxisLabels.ToString());

			// Chart types are written in their display spelling with spaces, so StackedColumn3D
			// becomes "Stacked column 3D". A value outside these sixteen cases writes no ChartType
			// at all.
			switch (ChartType)
			{
				case ChartTypeEnum.Column: 
					sbProperties.AppendFormat("ChartType=\"Column\" ");
					break;
				case ChartTypeEnum.Column3D: 
					sbProperties.AppendFormat("ChartType=\"Column 3D\" ");
					break;
				case ChartTypeEnum.StackedColumn: 
					sbProperties.AppendFormat("ChartType=\"Stacked column\" ");
					break;
				case ChartTypeEnum.StackedColumn3D: 
					sbProperties.AppendFormat("ChartType=\"Stacked column 3D\" ");
					break;
				case ChartTypeEnum.Bar: 
					sbProperties.AppendFormat("ChartType=\"Bar\" ");
					break;
				case ChartTypeEnum.StackedBar: 
					sbProperties.AppendFormat("ChartType=\"Stacked bar\" ");
					break;
				case ChartTypeEnum.Area: 
					sbProperties.AppendFormat("ChartType=\"Area\" ");
					break;
				case ChartTypeEnum.StackedArea: 
					sbProperties.AppendFormat("ChartType=\"Stacked area\" ");
					break;
				case ChartTypeEnum.Line: 
					sbProperties.AppendFormat("ChartType=\"Line\" ");
					break;
				case ChartTypeEnum.Timeline: 
					sbProperties.AppendFormat("ChartType=\"Timeline\" ");
					break;
				case ChartTypeEnum.Pie: 
					sbProperties.AppendFormat("ChartType=\"Pie\" ");
					break;
				case ChartTypeEnum.Pie3D: 
					sbProperties.AppendFormat("ChartType=\"Pie3D\" ");
					break;
				case ChartTypeEnum.Doughnut: 
					sbProperties.AppendFormat("ChartType=\"Doughnut\" ");
					break;
				case ChartTypeEnum.Funnel: 
					sbProperties.AppendFormat("ChartType=\"Funnel\" ");
					break;
				case ChartTypeEnum.ColumnLine: 
					// The ampersand in the display name is already written as the &amp; entity, so
					// the tag text stays well-formed.
					sbProperties.AppendFormat("ChartType=\"Column &amp; Line\" ");
					break;
				case ChartTypeEnum.Column3DLine: 
					sbProperties.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
					break;
			}

			// The tag uses the viewer's wording (All, Values only, Indicators only, None), not the
			// enum names that the abstract path passes.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors: 
					sbProperties.AppendFormat("ShowAxesSelectors=\"All\" ");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector: 
					sbProperties.AppendFormat("ShowAxesSelectors=\"Values only\" ");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector: 
					sbProperties.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
					break;
				case AxesSelectorsEnum.NoneSelector: 
					sbProperties.AppendFormat("ShowAxesSelectors=\"None\" ");
					break;
			}

			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea: 
					sbProperties.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
					break;
				case ShowDataLabelsEnum.RowsArea: 
					sbProperties.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
					break;
			}

            // Type is the enum's ToString() name. The two renderer settings use the tag spellings
            // from GetValueForQueryRenderEnumHTML.
            sbProperties.AppendFormat("Type=\"{0}\" ", Type.ToString());
            sbProperties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerCharts));
            sbProperties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(PreferredRendererForQueryViewerPivotsAndTables));

            return sbProperties.ToString();
        }

        /// <summary>
        /// Produces the abstract form of the control by handing the control name, the fixed type
        /// name QueryViewer and the property dictionary to WebLayoutHelper.UserControl. The model
        /// there comes from FormDesignerPart, while the query object is resolved against
        /// webFormPart's model.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> propertyValues = GetQueryPropertiesAbstract(webFormPart);
	        return WebLayoutHelper.UserControl(FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", propertyValues);
        }

		/// <summary>
		/// Builds the same settings as GetUserControlProperties, but as a dictionary of raw values.
		/// Variable references get no &amp;amp; escaping, and ChartType and ShowAxesSelectors use
		/// identifier-style names instead of display wording. Dictionary.Add throws on a repeated
		/// key, so each key may be added at most once along any path through this method.
		/// </summary>
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			Dictionary<string, object> propertyValues = new Dictionary<string, object>();
			propertyValues.Add("Height", Height);
			propertyValues.Add("Width", Width);
			propertyValues.Add("FontFamily", FontFamily);
			propertyValues.Add("FontSize", FontSize);
			propertyValues.Add("FontColor", FontColor.Name);
            // Unlike the tag path, the two axis titles and AutoRefreshGroup are left out when null
            // or empty, so the dictionary then has no entry for them.
            if (!string.IsNullOrEmpty(xAxisTitle))
			propertyValues.Add("XAxisTitle", xAxisTitle);
            if (!string.IsNullOrEmpty(yAxisTitle))
			propertyValues.Add("YAxisTitle", yAxisTitle);
            if(!string.IsNullOrEmpty(AutoRefreshGroup))
			propertyValues.Add("AutoRefreshGroup", AutoRefreshGroup);
			propertyValues.Add("PageSize", PageSize);
			// ExportHeader is always added, even when empty, and unlike the tag path it is not
			// escaped here.
			propertyValues.Add("ExportHeader", ExportHeader);
			propertyValues.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
			propertyValues.Add("ExportToPDF", ExportToPDF ? "True" : "False");
			propertyValues.Add("UseCache", UseCache ? "True" : "False");
			propertyValues.Add("RememberLayout", RememberLayout ? "True" : "False");
			propertyValues.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
			propertyValues.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");
			propertyValues.Add("ShowValues", ShowValues ? "True" : "False");
			propertyValues.Add("AutoResize", AutoResize ? "True" : "False");
			propertyValues.Add("Paging", Paging ? "True" : "False");
			propertyValues.Add("ExportToXML", ExportToXML ? "True" : "False");
			propertyValues.Add("ExportToHTML", ExportToHTML ? "True" : "False");
			propertyValues.Add("ExportToXLS", ExportToXLS ? "True" : "False");
			propertyValues.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
			propertyValues.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
			propertyValues.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
			propertyValues.Add("ExportHeaderHeight", ExportHeaderSize);
					
			// Mirrors the tag path: with no reference set, neither Object nor ObjectName is added.
			if (Object!= null)
			{
				KBObject curObject = Object.GetKBObject(webFormPart.Model);
				propertyValues.Add("Object", Object.ToString());
				propertyValues.Add("ObjectName", curObject.Name);				
				
			}
							

			// References use a plain & prefix here, e.g. Axes maps to "&" followed by the resolved
			// Axes variable name, because the dictionary holds values rather than markup text.
			propertyValues.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
			propertyValues.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
			propertyValues.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
			propertyValues.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
			propertyValues.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
			propertyValues.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
			propertyValues.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
			propertyValues.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));			
			propertyValues.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
			propertyValues.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
			propertyValues.Add("XAxisLabels", XAxisLabels.ToString());
			
			
			// Names without spaces are used here, so StackedColumn3D stays "StackedColumn3D". The
			// two combined column-and-line types still carry the &amp; entity, as in the tag path.
			switch (ChartType)
			{
				case ChartTypeEnum.Column: 
					propertyValues.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D: 
					propertyValues.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn: 
					propertyValues.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D: 
					propertyValues.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar: 
					propertyValues.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar: 
					propertyValues.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area: 
					propertyValues.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea: 
					propertyValues.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line: 
					propertyValues.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline: 
					propertyValues.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie: 
					propertyValues.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D: 
					propertyValues.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut: 
					propertyValues.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel: 
					propertyValues.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine: 
					propertyValues.Add("ChartType", "Column &amp; Line");
					break;
				case ChartTypeEnum.Column3DLine: 
					propertyValues.Add("ChartType", "Column 3D &amp; Line");
					break;
			}

			// Enum member names are passed unchanged, so BothSelectors here corresponds to "All"
			// in the tag.
			switch (AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors: 
					propertyValues.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector: 
					propertyValues.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector: 
					propertyValues.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector: 
					propertyValues.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			switch (ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea: 
					propertyValues.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea: 
					propertyValues.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			
			propertyValues.Add("Type", Type.ToString());

			return propertyValues;
		}

        /// <summary>
        /// Maps a renderer choice to the abstract-form value: AdobeFlashPlayer gives "flash", and
        /// any other member gives "htmlandjs".
        /// </summary>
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
        /// Tag-form counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer gives
        /// "AdobeFlashPlayer", and any other member gives "JavaScript".
        /// </summary>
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
		
		#region IVariablesGenerator Members

		/// <summary>
		/// Yields the ten hidden variables the control needs, one per VariableDef attribute on the
		/// class. Each is paired with the same id that GetVariableNameFromId looks up when the
		/// outputs are built. As an iterator, nothing runs until the sequence is enumerated. Each
		/// step then creates a fresh Variable on the panel's collection before its type is set.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The owning KB object is expected to be a WebPanel. For any other object type the
			// cast yields null, and the Variables access below then throws.
			WebPanel webPanel = varParts.KBObject as WebPanel;
			Variable newVariable;

			newVariable = new Variable(webPanel.Variables);
			// DataType.ParseInto sets the variable's type from the given type name, resolved in
			// the panel's model.
			DataType.ParseInto(webPanel.Model, "QueryViewerDragAndDropData", newVariable);
			yield return new FormVariable(newVariable, "DragAndDropData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemExpandData", newVariable);
			yield return new FormVariable(newVariable, "ItemExpandData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemCollapseData", newVariable);
			yield return new FormVariable(newVariable, "ItemCollapseData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerFilterChangedData", newVariable);
			yield return new FormVariable(newVariable, "FilterChangedData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemClickData", newVariable);
			yield return new FormVariable(newVariable, "ItemClickData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerItemDoubleClickData", newVariable);
			yield return new FormVariable(newVariable, "ItemDoubleClickData");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes", newVariable);
			yield return new FormVariable(newVariable, "Axes");
			newVariable = new Variable(webPanel.Variables);
			// The dotted name refers to the Axis item within the QueryViewerAxes type, giving a
			// single-axis variable. QueryViewerParameters.Parameter below follows the same
			// pattern.
			DataType.ParseInto(webPanel.Model, "QueryViewerAxes.Axis", newVariable);
			yield return new FormVariable(newVariable, "Axis");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters", newVariable);
			yield return new FormVariable(newVariable, "Parameters");
			newVariable = new Variable(webPanel.Variables);
			DataType.ParseInto(webPanel.Model, "QueryViewerParameters.Parameter", newVariable);
			yield return new FormVariable(newVariable, "Parameter");
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Only ChartType is ever hidden, and only when the bag's Type is PivotTable or Table.
		/// Every other property and every other Type value returns true. Type is read from the
		/// passed bag rather than from this node, so the answer follows the bag being edited.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ChartType" && (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table))
				return false;
			return true;
		}

		#endregion

        /// <summary>
        /// Returns a fixed help page id for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20183;
        }
	}
}
