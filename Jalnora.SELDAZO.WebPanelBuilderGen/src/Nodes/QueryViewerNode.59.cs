/*
 * Represents a query-viewer user control in a web panel designer and turns the control's property
 * bag into generated output. Each public property reads and writes a named entry through the base
 * class's GetPropertyValue and SetPropertyValue, so each string key must match its property.
 * GetWebForm builds an XML-style gxQueryViewer tag from these values, and GetAbstractWebForm puts
 * the same settings into a dictionary for WebLayoutHelper.UserControl. GetVariables yields typed
 * variables under the ids that the VariableDef attributes list and that both generators pass to
 * GetVariableNameFromId. IsVisibleProperty hides ChartType for table-like output types.
 */
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;


using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The class attributes declare eleven VariableDef ids, and GetVariables yields a variable for
	/// exactly those eleven. Each id is also the string that the generators pass to
	/// GetVariableNameFromId, so renaming one means changing it in all three places. The ControlDef
	/// id QueryViewer is the id that both generators pass to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties = "InternalName")]
	[ControlDef("QueryViewer", ControlType_Enum.User, ControlVisibilityType_Enum.Readonly, "QueryViewer_{InternalName}")]
	[VariableDef("ItemClickData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_ItemClickData")]
	[VariableDef("FilterChangedData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_FilterChangedData")]
	[VariableDef("AggregationChangedData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_AggregationChangedData")]
	[VariableDef("DragAndDropData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DragAndDropData")]
	[VariableDef("ItemCollapseData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_ItemCollapseData")]
	[VariableDef("ItemExpandData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_ItemExpandData")]

	[VariableDef("Axis", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Axis")]
	[VariableDef("Axes", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Axes")]
	[VariableDef("Parameter", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Parameter")]
	[VariableDef("Parameters", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Parameters")]
	[VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_ItemDoubleClickData")]

	public class QueryViewerNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
	{
		
		// If InternalName is null or empty, this falls back to the base caption so an unnamed node
		// still shows something. Otherwise the control name itself is the caption, which fits
		// CaptionProperties naming InternalName.
		public override string InternalCaption
		{
			get
			{
				if(string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
			
		}




		// Free text. GetWebForm XML-escapes it, and the abstract dictionary leaves it out when it
		// is null or empty.
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("General")]
		public string AutoRefreshGroup
		{
			get
			{
				return base.GetPropertyValue<string>("AutoRefreshGroup");
			}
			set
			{
				this.SetPropertyValue("AutoRefreshGroup", value);
			}
		}













		// KBObjectReferenceSettings limits this to QueryObject references. When it is null, both
		// generators skip Object and ObjectName. ObjectName is added only if the reference
		// resolves against the web form part's model.
		[KBObjectReferenceSettings(typeof(Jalnora.GXplorer.Common.Objects.QueryObject))]
		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		[DefaultValue("")]
		public KBObjectReference Object
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Object");
			}
			set
			{
				this.SetPropertyValue("Object", value);
			}
		}

		// Like the other boolean properties here, this reaches both outputs as the capitalised
		// text True or False through a conditional expression.
		[NodePropertyDefinition()]
		[Category("Data Bindings")]
		[DefaultValue("false")]
		public bool UseCache
		{
			get
			{
				return base.GetPropertyValue<bool>("UseCache");
			}
			set
			{
				this.SetPropertyValue("UseCache", value);
			}
		}



		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool ShrinkToFit
		{
			get
			{
				return base.GetPropertyValue<bool>("ShrinkToFit");
			}
			set
			{
				this.SetPropertyValue("ShrinkToFit", value);
			}
		}
		
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AutoResize
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				this.SetPropertyValue("AutoResize", value);
			}
		}

		// This is a string checked by MeasureValidResolver, not a number. Its default of 580 is
		// copied unchanged into both outputs.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("580")]    
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		// Same handling as Width, with a default of 470.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("470")]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}




		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool HideMeasuresPropertiesBox
		{
			get
			{
				return base.GetPropertyValue<bool>("HideMeasuresPropertiesBox");
			}
			set
			{
				this.SetPropertyValue("HideMeasuresPropertiesBox", value);
			}
		}

		// Maps one to one onto ShowAxesSelectors. GetWebForm writes display text (All, Values
		// only, Indicators only, None). The abstract dictionary writes the member name.
		public enum AxesSelectorsEnum
		{
			BothSelectors,
			OnlyValuesSelector,
			OnlyFunctionTypeSelector,
			NoneSelector
		}

		// Each generator reads this once and translates it in a switch. A value outside the four
		// members adds no ShowAxesSelectors entry at all.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public AxesSelectorsEnum AxesSelectors
		{
			get
			{
				return base.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors");
			}
			set
			{
				this.SetPropertyValue("AxesSelectors", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableExpandCollapse
		{
			get
			{
				return base.GetPropertyValue<bool>("DisableExpandCollapse");
			}
			set
			{
				this.SetPropertyValue("DisableExpandCollapse", value);
			}
		}






		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool AllowChangeAxesOrder
		{
			get
			{
				return base.GetPropertyValue<bool>("AllowChangeAxesOrder");
			}
			set
			{
				this.SetPropertyValue("AllowChangeAxesOrder", value);
			}
		}





		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("false")]
		public bool DisableColumnSort
		{
			get
			{
				return base.GetPropertyValue<bool>("DisableColumnSort");
			}
			set
			{
				this.SetPropertyValue("DisableColumnSort", value);
			}
		}






		// Written verbatim into both outputs with no escaping step.
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		[DefaultValue("Verdana")]
		public string FontFamily
		{
			get
			{
				return base.GetPropertyValue<string>("FontFamily");
			}
			set
			{
				this.SetPropertyValue("FontFamily", value);
			}
		}

		// Measure-validated string with a default of 11, passed through unchanged.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Appearance/Font")]
		[DefaultValue("11")]
		public string FontSize
		{
			get
			{
				return base.GetPropertyValue<string>("FontSize");
			}
			set
			{
				this.SetPropertyValue("FontSize", value);
			}
		}

		// Stored as a Color but emitted through Color.Name. The default Black becomes the text
		// Black, while a colour built from ARGB values gives its hexadecimal name instead.
		[NodePropertyDefinition()]
		[Category("Appearance/Font")]
		[DefaultValue("Black")]
		public Color FontColor
		{
			get
			{
				return base.GetPropertyValue<Color>("FontColor");
			}
			set
			{
				this.SetPropertyValue("FontColor", value);
			}
		}






		// GetWebForm escapes this. The abstract dictionary always receives it, even when empty,
		// unlike the axis titles and AutoRefreshGroup.
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue("")]
		public string ExportHeader
		{
			get
			{
				return base.GetPropertyValue<string>("ExportHeader");
			}
			set
			{
				this.SetPropertyValue("ExportHeader", value);
			}
		}

		// Both outputs publish this under the key ExportHeaderHeight, not ExportHeaderSize. The
		// default is 0.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Export")]
		[DefaultValue("0")]
		public string ExportHeaderSize
		{
			get
			{
				return base.GetPropertyValue<string>("ExportHeaderSize");
			}
			set
			{
				this.SetPropertyValue("ExportHeaderSize", value);
			}
		}

		// The five ExportTo flags all default to true, and each is emitted as its own True/False
		// entry.
		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXML
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXML");
			}
			set
			{
				this.SetPropertyValue("ExportToXML", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToHTML
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToHTML");
			}
			set
			{
				this.SetPropertyValue("ExportToHTML", value);
			}
		}

		[NodePropertyDefinition()]

		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLS
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXLS");
			}
			set
			{
				this.SetPropertyValue("ExportToXLS", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToXLSX
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToXLSX");
			}
			set
			{
				this.SetPropertyValue("ExportToXLSX", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Export")]
		[DefaultValue(true)]
		public bool ExportToPDF
		{
			get
			{
				return base.GetPropertyValue<bool>("ExportToPDF");
			}
			set
			{
				this.SetPropertyValue("ExportToPDF", value);
			}
		}

		// Emitted with ToString, so the Type value is the member name, for example
		// ChartPivotTable. IsVisibleProperty compares against PivotTable and Table.
		public enum TypeEnum
		{
	PivotTable,
	Table,
	Chart,
	ChartPivotTable
		}

		[NodePropertyDefinition()]		
		[Category("Output")]
		public TypeEnum Type
		{
			get
			{
				return base.GetPropertyValue<TypeEnum>("Type");
			}
			set
			{
				this.SetPropertyValue("Type", value);
			}
		}

		// GetWebForm maps these to spaced display text and pre-encodes ampersands, so ColumnLine
		// becomes Column &amp; Line. A new member needs a case in both generator switches, or no
		// ChartType entry is written for it.
		public enum ChartTypeEnum
		{
Column,
Column3D,
StackedColumn,
StackedColumn3D,
Bar,
StackedBar,
Area,
StackedArea,
Line,
Timeline,
Pie,
Pie3D,
Doughnut,
Funnel,
ColumnLine,
Column3DLine,
		}

		// Whether the designer shows this is decided in IsVisibleProperty, which hides it when
		// Type is PivotTable or Table.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
		[Category("Output")]
		public ChartTypeEnum  ChartType
		{
			get
			{
				return base.GetPropertyValue<ChartTypeEnum>("ChartType");
			}
			set
			{
				this.SetPropertyValue("ChartType", value);
			}
		}

		// The property key is lower-case xAxisTitle, but both outputs publish it as XAxisTitle. It
		// is escaped in GetWebForm and skipped in the abstract dictionary when null or empty.
		[NodePropertyDefinition()]
		[Category("Output")]
		public string xAxisTitle
		{
			get
			{
				return base.GetPropertyValue<string>("xAxisTitle");
			}
			set
			{
				this.SetPropertyValue("xAxisTitle", value);
			}
		}

		// Same handling as xAxisTitle, published as YAxisTitle.
		[NodePropertyDefinition()]
		[Category("Output")]
		public string yAxisTitle
		{
			get
			{
				return base.GetPropertyValue<string>("yAxisTitle");
			}
			set
			{
				this.SetPropertyValue("yAxisTitle", value);
			}
		}

		// Two helpers translate these values. The first member becomes flash in the abstract form
		// or its own member name in the tag. Any other value becomes htmlandjs or JavaScript.
		public enum QueryRenderEnum
		{
AdobeFlashPlayer,
JavaScriptLibrary
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerCharts
		{
			get
			{
				return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
			}
			set
			{
				this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
		{
			get
			{
				return base.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
			}
			set
			{
				this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
			}
		}

		// PageSize is written whatever this flag says, so turning paging off does not remove the
		// PageSize attribute.
		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool Paging
		{
			get
			{
				return base.GetPropertyValue<bool>("Paging");
			}
			set
			{
				this.SetPropertyValue("Paging", value);
			}
		}

		// Measure-validated string with a default of 10, copied as text into both outputs.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Output")]
		[DefaultValue("10")]
		public string PageSize
		{
			get
			{
				return base.GetPropertyValue<string>("PageSize");
			}
			set
			{
				this.SetPropertyValue("PageSize", value);
			}
		}

		// Emitted with ToString in both outputs, so names such as AutomaticMAXHideOtherwise appear
		// exactly as spelled here.
		public enum XAxisLabelsEnum
		{
AutoRotateAndDisplay,
StaggeredAndDisplay,
Hide,
AutomaticMAXHideOtherwise,
ScrollableBySettings
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public XAxisLabelsEnum XAxisLabels
		{
			get
			{
				return base.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels");
			}
			set
			{
				this.SetPropertyValue("XAxisLabels", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		[DefaultValue(true)]
		public bool ShowValues
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowValues");
			}
			set
			{
				this.SetPropertyValue("ShowValues", value);
			}
		}

		// Written under the key ShowDataLabelsIn as Columns for ColumnsArea and Rows for RowsArea.
		public enum ShowDataLabelsEnum
		{
ColumnsArea,
RowsArea
		}

		[NodePropertyDefinition()]
		[Category("Output")]
		public ShowDataLabelsEnum ShowDataLabels
		{
			get
			{
				return base.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels");
			}
			set
			{
				this.SetPropertyValue("ShowDataLabels", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("State management")]
		public bool RememberLayout {
			get
			{
				return base.GetPropertyValue<bool>("RememberLayout");
			}
			set
			{
				this.SetPropertyValue("RememberLayout", value); 
			}
		}

		// Wraps the attribute list in a self-closing gxQueryViewer tag. Each attribute ends with a
		// space, so the result looks like <gxQueryViewer ControlName="..." Height="470" ... />
		// with a space before the slash.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", this.GetUserControlProperties(webFormPart));
		}

		// Free-text property values are XML-escaped, so a quote or ampersand in a title or header
		// keeps the markup well formed.
		private string GetUserControlProperties(WebFormPart webFormPart)
		{
			// Attributes are appended in a fixed order, each as Name="value" followed by one
			// space. No attribute is checked for duplicates.
			StringBuilder stringBuilder = new StringBuilder();
			// Resolves the control name from the ControlDef id QueryViewer, the same id
			// GetAbstractWebForm uses.
			stringBuilder.AppendFormat("ControlName=\"{0}\" ", base.GetControlNameFromId("QueryViewer"));
			stringBuilder.AppendFormat("Height=\"{0}\" ", this.Height);
			stringBuilder.AppendFormat("Width=\"{0}\" ", this.Width);
			stringBuilder.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
			stringBuilder.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
			// Color.Name gives text such as Black for a named colour, or hexadecimal digits for an
			// ARGB colour.
			stringBuilder.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);
			// If the title is null, SecurityElement.Escape returns null, and AppendFormat writes
			// that as an empty value, giving XAxisTitle="".
			stringBuilder.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
			stringBuilder.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));
			stringBuilder.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));
			stringBuilder.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
			stringBuilder.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
			// Boolean settings are spelled out as True or False with conditional expressions.
			stringBuilder.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
			stringBuilder.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
			stringBuilder.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
			stringBuilder.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
			stringBuilder.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
			stringBuilder.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
			stringBuilder.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
			stringBuilder.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
			stringBuilder.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
			stringBuilder.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");			
			stringBuilder.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
			// The object reference is resolved against webFormPart.Model. If it resolves to null,
			// only Object (the reference's ToString text) is written, with no ObjectName.
			if (this.Object != null)
			{
				KBObject kBObject = this.Object.GetKBObject(webFormPart.Model);
				stringBuilder.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
				if (kBObject != null)
				{
					stringBuilder.AppendFormat("ObjectName=\"{0}\" ", kBObject.Name);
				}
			}
			// Event and data properties are bound to variables rather than literals. The leading
			// "&" marks a variable reference and is written as "&amp;" because it sits inside an
			// XML attribute value.
			stringBuilder.AppendFormat("Axes=\"&amp;{0}\" ", base.GetVariableNameFromId("Axes"));
			stringBuilder.AppendFormat("AggregationChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("AggregationChangedData"));
			stringBuilder.AppendFormat("DragAndDropData=\"&amp;{0}\" ", base.GetVariableNameFromId("DragAndDropData"));
			stringBuilder.AppendFormat("FilterChangedData=\"&amp;{0}\" ", base.GetVariableNameFromId("FilterChangedData"));
			stringBuilder.AppendFormat("ItemClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemClickData"));
			stringBuilder.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemCollapseData"));
			stringBuilder.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemDoubleClickData"));
			stringBuilder.AppendFormat("ItemExpandData=\"&amp;{0}\" ", base.GetVariableNameFromId("ItemExpandData"));
			stringBuilder.AppendFormat("Parameters=\"&amp;{0}\" ", base.GetVariableNameFromId("Parameters"));
			stringBuilder.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
			// The property ExportHeaderSize is emitted under the attribute name
			// ExportHeaderHeight.
			stringBuilder.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);
			// ToString yields the enum member name, so no translation table is needed for this
			// attribute.
			stringBuilder.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
			// Only values with a case below write a ChartType attribute. Any other value leaves it
			// out and the tag has no chart type.
			switch (this.ChartType)
			{
			case ChartTypeEnum.Column:
				stringBuilder.AppendFormat("ChartType=\"Column\" ");
				break;
			case ChartTypeEnum.Column3D:
				stringBuilder.AppendFormat("ChartType=\"Column 3D\" ");
				break;
			case ChartTypeEnum.StackedColumn:
				stringBuilder.AppendFormat("ChartType=\"Stacked column\" ");
				break;
			case ChartTypeEnum.StackedColumn3D:
				stringBuilder.AppendFormat("ChartType=\"Stacked column 3D\" ");
				break;
			case ChartTypeEnum.Bar:
				stringBuilder.AppendFormat("ChartType=\"Bar\" ");
				break;
			case ChartTypeEnum.StackedBar:
				stringBuilder.AppendFormat("ChartType=\"Stacked bar\" ");
				break;
			case ChartTypeEnum.Area:
				stringBuilder.AppendFormat("ChartType=\"Area\" ");
				break;
			case ChartTypeEnum.StackedArea:
				stringBuilder.AppendFormat("ChartType=\"Stacked area\" ");
				break;
			case ChartTypeEnum.Line:
				stringBuilder.AppendFormat("ChartType=\"Line\" ");
				break;
			case ChartTypeEnum.ColumnLine:
				// These literals never go through SecurityElement.Escape, so the ampersand is
				// written as &amp; by hand to keep the attribute well formed.
				stringBuilder.AppendFormat("ChartType=\"Column &amp; Line\" ");
				break;
			case ChartTypeEnum.Timeline:
				stringBuilder.AppendFormat("ChartType=\"Timeline\" ");
				break;
			case ChartTypeEnum.Pie:
				stringBuilder.AppendFormat("ChartType=\"Pie\" ");
				break;
			case ChartTypeEnum.Pie3D:
				// Pie3D is written without a space, while Column 3D and Stacked column 3D carry
				// one.
				stringBuilder.AppendFormat("ChartType=\"Pie3D\" ");
				break;
			case ChartTypeEnum.Doughnut:
				stringBuilder.AppendFormat("ChartType=\"Doughnut\" ");
				break;
			case ChartTypeEnum.Funnel:
				stringBuilder.AppendFormat("ChartType=\"Funnel\" ");
				break;
			case ChartTypeEnum.Column3DLine:
				stringBuilder.AppendFormat("ChartType=\"Column 3D &amp; Line\" ");
				break;
			}
			// The display texts differ from the member names. For example,
			// OnlyFunctionTypeSelector becomes Indicators only, and BothSelectors becomes All.
			AxesSelectorsEnum axesSelectors = this.AxesSelectors;
			switch (axesSelectors)
			{
			case AxesSelectorsEnum.BothSelectors:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"All\" ");
				break;
			case AxesSelectorsEnum.OnlyValuesSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"Values only\" ");
				break;
			case AxesSelectorsEnum.OnlyFunctionTypeSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"Indicators only\" ");
				break;
			case AxesSelectorsEnum.NoneSelector:
				stringBuilder.AppendFormat("ShowAxesSelectors=\"None\" ");
				break;
			}
			// The nested ifs give Columns for ColumnsArea, Rows for RowsArea, and no
			// ShowDataLabelsIn attribute for any other value.
			ShowDataLabelsEnum showDataLabels = this.ShowDataLabels;
			if (showDataLabels != ShowDataLabelsEnum.ColumnsArea)
			{
				if (showDataLabels == ShowDataLabelsEnum.RowsArea)
				{
					stringBuilder.AppendFormat("ShowDataLabelsIn=\"Rows\" ");
				}
			}
			else
			{
				stringBuilder.AppendFormat("ShowDataLabelsIn=\"Columns\" ");
			}
			
			// Type goes out as its member name, for example Chart or PivotTable.
			stringBuilder.AppendFormat("Type=\"{0}\" ", this.Type.ToString());
			// Both renderer settings use the tag vocabulary from GetValueForQueryRenderEnumHTML
			// rather than the abstract one.
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
			stringBuilder.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", this.GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));
			return stringBuilder.ToString();
		}
		
		#region IAbstractWebFormGenerator implementation

		// Packs the settings into a dictionary and passes it to WebLayoutHelper.UserControl,
		// together with the designer part's model, the control name from id QueryViewer, and the
		// control type name QueryViewer. The object reference, by contrast, is resolved against
		// webFormPart.Model.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = this.GetQueryPropertiesAbstract(webFormPart);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.UserControl(this.FormDesignerPart.Model, this.GetControlNameFromId("QueryViewer"), "QueryViewer", properties);
		}

		// Dictionary.Add throws on a duplicate key, so each key may be added only once. Every
		// conditional block and switch here adds its key in a single branch. ControlName is not a
		// key because WebLayoutHelper.UserControl receives it separately.
		private Dictionary<string, object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
		{
			
			Dictionary<string, object> queryProp = new Dictionary<string, object>();

			queryProp.Add("Height", this.Height);
			queryProp.Add("Width", this.Width);
			queryProp.Add("FontFamily", this.FontFamily);
			queryProp.Add("FontSize", this.FontSize);
			queryProp.Add("FontColor", this.FontColor.Name);
			// Empty or null titles are left out entirely. GetWebForm writes them as empty
			// attributes instead.
			if (!string.IsNullOrEmpty(xAxisTitle))
			{
				queryProp.Add("XAxisTitle", this.xAxisTitle);
			}
			if (!string.IsNullOrEmpty(yAxisTitle))
			{
				queryProp.Add("YAxisTitle", this.yAxisTitle);
			}
			if (!string.IsNullOrEmpty(AutoRefreshGroup))
			{
				queryProp.Add("AutoRefreshGroup", this.AutoRefreshGroup);
			}
			queryProp.Add("PageSize", this.PageSize);
			// ExportHeader is added unescaped and even when empty. The dictionary holds raw text.
			queryProp.Add("ExportHeader", this.ExportHeader);
			queryProp.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
			queryProp.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
			queryProp.Add("UseCache", this.UseCache ? "True" : "False");
			queryProp.Add("RememberLayout", this.RememberLayout ? "True" : "False");
			queryProp.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
			queryProp.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
			queryProp.Add("ShowValues", this.ShowValues ? "True" : "False");
			queryProp.Add("AutoResize", this.AutoResize ? "True" : "False");
			queryProp.Add("Paging", this.Paging ? "True" : "False");
			queryProp.Add("ExportToXML", this.ExportToXML ? "True" : "False");
			queryProp.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
			queryProp.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
			queryProp.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
			queryProp.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
			queryProp.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");
			queryProp.Add("ExportHeaderHeight", this.ExportHeaderSize);

			// Same resolution as in GetWebForm: Object is added whenever a reference exists, and
			// ObjectName only when the reference resolves to a KBObject.
			if(this.Object != null)
			{
				KBObject kBObject = this.Object.GetKBObject(webFormPart.Model);
				queryProp.Add("Object", this.Object.ToString());
				if (kBObject != null)
				{
					queryProp.Add("ObjectName", kBObject.Name);
				}
			}
			// Here the variable prefix is a bare & because dictionary values are not encoded. Only
			// Axes, Parameters and the seven event-data ids are bound; Axis and Parameter are not.
			queryProp.Add("Axes", "&" + base.GetVariableNameFromId("Axes"));
			queryProp.Add("AggregationChangedData", "&" + base.GetVariableNameFromId("AggregationChangedData"));
			queryProp.Add("DragAndDropData", "&" + base.GetVariableNameFromId("DragAndDropData"));
			queryProp.Add("FilterChangedData", "&" + base.GetVariableNameFromId("FilterChangedData"));
			queryProp.Add("ItemClickData", "&" + base.GetVariableNameFromId("ItemClickData"));
			queryProp.Add("ItemCollapseData", "&" + base.GetVariableNameFromId("ItemCollapseData"));
			queryProp.Add("ItemDoubleClickData", "&" + base.GetVariableNameFromId("ItemDoubleClickData"));
			queryProp.Add("ItemExpandData", "&" + base.GetVariableNameFromId("ItemExpandData"));
			queryProp.Add("Parameters", "&" + base.GetVariableNameFromId("Parameters"));
			// The abstract form uses the flash/htmlandjs vocabulary, so the two outputs are not
			// interchangeable for these keys.
			queryProp.Add("PreferredRendererForQueryViewerCharts", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
			queryProp.Add("PreferredRendererForQueryViewerPivotsAndTables", this.GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
			// Member name via ToString, identical to the tag output.
			queryProp.Add("XAxisLabels", this.XAxisLabels.ToString());

			// The abstract form uses the enum member names, for example "StackedColumn3D", not the
			// spaced display text used in GetWebForm.
			switch (this.ChartType)
			{
				case ChartTypeEnum.Column:
					queryProp.Add("ChartType", "Column");
					break;
				case ChartTypeEnum.Column3D:
					queryProp.Add("ChartType", "Column3D");
					break;
				case ChartTypeEnum.StackedColumn:
					queryProp.Add("ChartType", "StackedColumn");
					break;
				case ChartTypeEnum.StackedColumn3D:
					queryProp.Add("ChartType", "StackedColumn3D");
					break;
				case ChartTypeEnum.Bar:
					queryProp.Add("ChartType", "Bar");
					break;
				case ChartTypeEnum.StackedBar:
					queryProp.Add("ChartType", "StackedBar");
					break;
				case ChartTypeEnum.Area:
					queryProp.Add("ChartType", "Area");
					break;
				case ChartTypeEnum.StackedArea:
					queryProp.Add("ChartType", "StackedArea");
					break;
				case ChartTypeEnum.Line:
					queryProp.Add("ChartType", "Line");
					break;
				case ChartTypeEnum.Timeline:
					queryProp.Add("ChartType", "Timeline");
					break;
				case ChartTypeEnum.Pie:
					queryProp.Add("ChartType", "Pie");
					break;
				case ChartTypeEnum.Pie3D:
					queryProp.Add("ChartType", "Pie3D");
					break;
				case ChartTypeEnum.Doughnut:
					queryProp.Add("ChartType", "Doughnut");
					break;
				case ChartTypeEnum.Funnel:
					queryProp.Add("ChartType", "Funnel");
					break;
				case ChartTypeEnum.ColumnLine:
					queryProp.Add("ChartType", "ColumnLine");
					break;
				case ChartTypeEnum.Column3DLine:
					queryProp.Add("ChartType", "Column3DLine");
					break;
			}

			// Unlike GetWebForm, the member name itself is stored, so OnlyFunctionTypeSelector
			// stays OnlyFunctionTypeSelector.
			switch (this.AxesSelectors)
			{
				case AxesSelectorsEnum.BothSelectors:
					queryProp.Add("ShowAxesSelectors", "BothSelectors");
					break;
				case AxesSelectorsEnum.OnlyValuesSelector:
					queryProp.Add("ShowAxesSelectors", "OnlyValuesSelector");
					break;
				case AxesSelectorsEnum.OnlyFunctionTypeSelector:
					queryProp.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
					break;
				case AxesSelectorsEnum.NoneSelector:
					queryProp.Add("ShowAxesSelectors", "NoneSelector");
					break;
			}

			// Both outputs use the same Columns and Rows values here. Any other value adds no
			// ShowDataLabelsIn key.
			switch (this.ShowDataLabels)
			{
				case ShowDataLabelsEnum.ColumnsArea:
					queryProp.Add("ShowDataLabelsIn", "Columns");
					break;
				case ShowDataLabelsEnum.RowsArea:
					queryProp.Add("ShowDataLabelsIn", "Rows");
					break;
			}
			
			// Added last. The dictionary is returned without further processing.
			queryProp.Add("Type", this.Type.ToString());
			return queryProp;
		}

		// The first QueryRenderEnum member maps to flash. Every other value, including one outside
		// the declared members, maps to htmlandjs.
		private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer) { return "flash"; }
			return "htmlandjs";
		}

		// Counterpart for the tag output. The first member is written as its own name and any
		// other value as JavaScript.
		private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
		{
			if (render == QueryRenderEnum.AdobeFlashPlayer) { return "AdobeFlashPlayer"; }
			return "JavaScript";
		}

		#endregion

		// Yields variables lazily, so each one is created only as the caller iterates. For each
		// id, a new Variable is built in the web panel's variable collection, typed by
		// DataType.ParseInto from a type name, and wrapped in a FormVariable under the id the
		// VariableDef attributes declare.
		IEnumerable<FormVariable> Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			WebPanel part = varParts.KBObject as WebPanel;

			// A fresh Variable is constructed before every yield, so no two FormVariables share an
			// object even though the local is reused.
			Jalnora.Genexus.Common.Variable variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerDragAndDropData", variable);
			yield return new FormVariable(variable, "DragAndDropData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemExpandData", variable);
			yield return new FormVariable(variable, "ItemExpandData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemCollapseData", variable);
			yield return new FormVariable(variable, "ItemCollapseData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerFilterChangedData", variable);
			yield return new FormVariable(variable, "FilterChangedData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerAggregationChangedData", variable);
			yield return new FormVariable(variable, "AggregationChangedData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemClickData", variable);
			yield return new FormVariable(variable, "ItemClickData");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerItemDoubleClickData", variable);
			yield return new FormVariable(variable, "ItemDoubleClickData");

			// Axes and Axis are typed from QueryViewerAxes and its dotted name
			// QueryViewerAxes.Axis. Only Axes is bound in the generated control properties.
			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerAxes", variable);
			yield return new FormVariable(variable, "Axes");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerAxes.Axis", variable);
			yield return new FormVariable(variable, "Axis");

			// Parameters and Parameter follow the same pattern with the dotted type name
			// QueryViewerParameters.Parameter.
			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerParameters", variable);
			yield return new FormVariable(variable, "Parameters");

			variable = new Variable(part.Variables);
			DataType.ParseInto(part.Model, "QueryViewerParameters.Parameter", variable);
			yield return new FormVariable(variable, "Parameter");
		}

		#region INodeIsVisibleProperty Members

		// Returns true for every property except ChartType. ChartType is visible only when the
		// bag's Type is neither PivotTable nor Table, so Chart or ChartPivotTable shows it. Type
		// is read from the supplied bag, not from this node's own properties.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return propertyName != "ChartType" || (propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != TypeEnum.PivotTable && propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") != TypeEnum.Table);
		}

		#endregion

		// Returns a constant id, the same for every instance of this node type.
		public override int GetHelpPageId()
		{
			return 20183;
		}
	}
}
