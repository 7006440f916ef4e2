/*
 * Describes a query viewer control placed on a web panel and turns its settings into either markup
 * or a property dictionary for the panel generator. Every setting is stored in the node's property
 * bag under a string key, and both generation paths read the settings back through the typed
 * properties. GetWebForm wraps the attribute string built by GetUserControlProperties in one tag.
 * GetAbstractWebForm hands the dictionary from GetQueryPropertiesAbstract to
 * WebLayoutHelper.UserControl. GetVariables creates the panel variables that both paths reference
 * by id, and IsVisibleProperty hides ChartType in the property grid unless Type is Chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Actions;
using Artech.Architecture.Language.Expressions;
using Artech.Architecture.Language.Expressions.Operators;
using Artech.Common.Properties;
using Artech.Architecture.Language.Actions.Use;
using Artech.Common.Diagnostics;
using Artech.Common.Validation;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structures;
using Artech.Core.GUI.PropertiesEditor;
using Artech.Core.GUI;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Grids;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Actions;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Layers;
using Artech.GXplorer.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Types;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef and VariableDef templates contain an {InternalName} placeholder, so each node
    /// gets its own names once the placeholder is filled; for an internal name Sales the templates
    /// read QueryViewer_Sales and Sales_Axes. The ids in the first argument ("QueryViewer", "Axes",
    /// "Parameters" and so on) are what GetControlNameFromId, GetVariableNameFromId and the
    /// FormVariable constructors pass, so renaming an id here means renaming it in all those calls
    /// too.
    /// </summary>
    [NodeDefinition("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties = "InternalName")]
    [ControlDef("QueryViewer", ControlType_Enum.QueryViewer, ControlVisibilityType_Enum.FORM, "QueryViewer_{InternalName}", false)]
    [VariableDef("Axes", VariableVisibilityType_Enum.NONE, "{InternalName}_Axes", false)]
    [VariableDef("Axis", VariableVisibilityType_Enum.NONE, "{InternalName}_Axis", false)]
    [VariableDef("DragAndDropData", VariableVisibilityType_Enum.NONE, "{InternalName}_DragAndDropData", false)]
    [VariableDef("FilterChangedData", VariableVisibilityType_Enum.NONE, "{InternalName}_FilterChangedData", false)]
    [VariableDef("ItemClickData", VariableVisibilityType_Enum.NONE, "{InternalName}_ItemClickData", false)]
    [VariableDef("ItemCollapseData", VariableVisibilityType_Enum.NONE, "{InternalName}_ItemCollapseData", false)]
    [VariableDef("ItemDoubleClickData", VariableVisibilityType_Enum.NONE, "{InternalName}_ItemDoubleClickData", false)]
    [VariableDef("ItemExpandData", VariableVisibilityType_Enum.NONE, "{InternalName}_ItemExpandData", false)]
    [VariableDef("Parameter", VariableVisibilityType_Enum.NONE, "{InternalName}_Parameter", false)]
    [VariableDef("Parameters", VariableVisibilityType_Enum.NONE, "{InternalName}_Parameters", false)]
    public class QueryViewerNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, INodeIsVisibleProperty
    {
        // Each property stores its value under a key spelled exactly like the property, and
        // IsVisibleProperty and the ChartType visibility resolver read "Type" by that string, so a
        // key and its property must be renamed together. AutoRefreshGroup is always written in
        // markup, as an empty attribute when blank, but the abstract path leaves it out when it is
        // null or empty.
        [NodePropertyDefinition]
        [Category("General")]
        [DefaultValue("")]
        public string AutoRefreshGroup
        {
            get { return this.GetPropertyValue<string>("AutoRefreshGroup"); }
            set { this.SetPropertyValue("AutoRefreshGroup", value); }
        }

        // KBObjectReferenceSettings limits the reference to QueryObject instances. During
        // generation the reference is resolved against the WebFormPart's model. When it is null,
        // neither Object nor ObjectName is emitted.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(QueryObject))]
        [Category("Data Bindings")]
        [DefaultValue("")]
        public KBObjectReference Object
        {
            get { return this.GetPropertyValue<KBObjectReference>("Object"); }
            set { this.SetPropertyValue("Object", value); }
        }

        // This and the other boolean settings are written as the literal strings True or False in
        // both generation paths, so the output does not depend on how the consumer formats a bool.
        [NodePropertyDefinition]
        [Category("Data Bindings")]
        [DefaultValue("false")]
        public bool UseCache
        {
            get { return this.GetPropertyValue<bool>("UseCache"); }
            set { this.SetPropertyValue("UseCache", value); }
        }

        // ShrinkToFit comes last among the boolean attributes in the markup path. The same flag
        // list is repeated in the abstract path, so a new flag must be added in both places.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool ShrinkToFit
        {
            get { return this.GetPropertyValue<bool>("ShrinkToFit"); }
            set { this.SetPropertyValue("ShrinkToFit", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

        // Width and Height are strings checked by MeasureValidResolver and copied into the output
        // unescaped, with defaults of 580 and 470.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("580")]
        public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("470")]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool HideMeasuresPropertiesBox
        {
            get { return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox"); }
            set { this.SetPropertyValue("HideMeasuresPropertiesBox", value); }
        }

        // The generation paths spell these members differently: the markup path writes All, Values
        // only, Indicators only and None, while the abstract path writes the member names
        // themselves, such as OnlyValuesSelector. A new member needs a case in both switches, or
        // no ShowAxesSelectors value is emitted for it.
        public enum AxesSelectorsEnum {
            BothSelectors,
            OnlyValuesSelector,
            OnlyFunctionTypeSelector,
            NoneSelector
        };

        // This property has no DefaultValue attribute, unlike most of the boolean and string
        // settings around it.
        [NodePropertyDefinition]
        [Category("Appearance")]
        public AxesSelectorsEnum AxesSelectors
        {
            get { return this.GetPropertyValue<AxesSelectorsEnum>("AxesSelectors"); }
            set { this.SetPropertyValue("AxesSelectors", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool DisableExpandCollapse
        {
            get { return this.GetPropertyValue<bool>("DisableExpandCollapse"); }
            set { this.SetPropertyValue("DisableExpandCollapse", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool AllowChangeAxesOrder
        {
            get { return this.GetPropertyValue<bool>("AllowChangeAxesOrder"); }
            set { this.SetPropertyValue("AllowChangeAxesOrder", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("false")]
        public bool DisableColumnSort
        {
            get { return this.GetPropertyValue<bool>("DisableColumnSort"); }
            set { this.SetPropertyValue("DisableColumnSort", value); }
        }

        // The font family is copied verbatim into the attribute without escaping, so a value
        // containing a double quote would end the attribute early in the markup path.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Verdana")]
        public string FontFamily
        {
            get { return this.GetPropertyValue<string>("FontFamily"); }
            set { this.SetPropertyValue("FontFamily", value); }
        }

        // FontSize is a measure string checked by MeasureValidResolver. Its default of 11 is
        // written as is, with no unit appended by this code.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance/Font")]
        [DefaultValue("11")]
        public string FontSize
        {
            get { return this.GetPropertyValue<string>("FontSize"); }
            set { this.SetPropertyValue("FontSize", value); }
        }

        // Output uses Color.Name. A named color such as Black yields "Black", while a color built
        // from ARGB components yields its hex form, for example "ff336699" for opaque 0x336699.
        [NodePropertyDefinition]
        [Category("Appearance/Font")]
        [DefaultValue("Black")]
        public System.Drawing.Color FontColor
        {
            get { return this.GetPropertyValue<System.Drawing.Color>("FontColor"); }
            set { this.SetPropertyValue("FontColor", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue("")]
        public string ExportHeader
        {
            get { return this.GetPropertyValue<string>("ExportHeader"); }
            set { this.SetPropertyValue("ExportHeader", value); }
        }

        // This value is emitted under the attribute and key ExportHeaderHeight in both paths, not
        // under its own property name.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Export")]
        [DefaultValue("0")]
        public string ExportHeaderSize
        {
            get { return this.GetPropertyValue<string>("ExportHeaderSize"); }
            set { this.SetPropertyValue("ExportHeaderSize", value); }
        }

        // All five export format flags default to true, so a freshly added node emits
        // ExportToXML="True" through ExportToPDF="True" until a flag is cleared.
        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXML
        {
            get { return this.GetPropertyValue<bool>("ExportToXML"); }
            set { this.SetPropertyValue("ExportToXML", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToHTML
        {
            get { return this.GetPropertyValue<bool>("ExportToHTML"); }
            set { this.SetPropertyValue("ExportToHTML", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXLS
        {
            get { return this.GetPropertyValue<bool>("ExportToXLS"); }
            set { this.SetPropertyValue("ExportToXLS", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToXLSX
        {
            get { return this.GetPropertyValue<bool>("ExportToXLSX"); }
            set { this.SetPropertyValue("ExportToXLSX", value); }
        }

        [NodePropertyDefinition]
        [Category("Export")]
        [DefaultValue(true)]
        public bool ExportToPDF
        {
            get { return this.GetPropertyValue<bool>("ExportToPDF"); }
            set { this.SetPropertyValue("ExportToPDF", value); }
        }

        // Type is written with ToString, so the member names Table, PivotTable and Chart reach the
        // output verbatim, and renaming a member changes the generated value. It also decides
        // whether ChartType is shown in the property grid.
        public enum TypeEnum {
            Table,
            PivotTable,
            Chart
        };

        [NodePropertyDefinition]
        [Category("Output")]
        public TypeEnum Type
        {
            get { return this.GetPropertyValue<TypeEnum>("Type"); }
            set { this.SetPropertyValue("Type", value); }
        }

        // The markup path maps each member to a spaced label such as "Stacked column 3D", and the
        // abstract path maps it to the member name. A new member needs a case in both switches, or
        // the ChartType attribute and key are left out.
        public enum ChartTypeEnum {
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
            Column3DLine
        };

        // The resolver argument names Type as the parent, so the grid re-evaluates this property's
        // visibility when Type changes, and IsVisibleProperty gives the answer.
        [NodePropertyDefinition]
        [Category("Output")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Type")]
        public ChartTypeEnum ChartType
        {
            get { return this.GetPropertyValue<ChartTypeEnum>("ChartType"); }
            set { this.SetPropertyValue("ChartType", value); }
        }

        // The property starts with a lowercase x, but it is emitted as XAxisTitle with a capital X
        // in both paths.
        [NodePropertyDefinition]
        [Category("Output")]
        public string xAxisTitle
        {
            get { return this.GetPropertyValue<string>("xAxisTitle"); }
            set { this.SetPropertyValue("xAxisTitle", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public string yAxisTitle
        {
            get { return this.GetPropertyValue<string>("yAxisTitle"); }
            set { this.SetPropertyValue("yAxisTitle", value); }
        }

        // Two helpers turn this enum into output: the markup path writes AdobeFlashPlayer or
        // JavaScript, and the abstract path writes flash or htmlandjs.
        public enum QueryRenderEnum {
            AdobeFlashPlayer,
            HTML5AndJS
        };

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerCharts
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerCharts"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        public QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables
        {
            get { return this.GetPropertyValue<QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables"); }
            set { this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        [DefaultValue(true)]
        public bool Paging
        {
            get { return this.GetPropertyValue<bool>("Paging"); }
            set { this.SetPropertyValue("Paging", value); }
        }

        // PageSize is a string checked by MeasureValidResolver rather than an int. It is copied
        // unescaped into both outputs regardless of the Paging flag.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Output")]
        [DefaultValue("10")]
        public string PageSize
        {
            get { return this.GetPropertyValue<string>("PageSize"); }
            set { this.SetPropertyValue("PageSize", value); }
        }

        // XAxisLabels is emitted with ToString in both paths, so each member name, including
        // FistWord as it stands, is written exactly as spelled and any rename changes the
        // generated value.
        public enum XAxisLabelsEnum {
            Auto,
            AllCategories,
            FistWord,
            HideAll
        };

        [NodePropertyDefinition]
        [Category("Output")]
        public XAxisLabelsEnum XAxisLabels
        {
            get { return this.GetPropertyValue<XAxisLabelsEnum>("XAxisLabels"); }
            set { this.SetPropertyValue("XAxisLabels", value); }
        }

        [NodePropertyDefinition]
        [Category("Output")]
        [DefaultValue(true)]
        public bool ShowValues
        {
            get { return this.GetPropertyValue<bool>("ShowValues"); }
            set { this.SetPropertyValue("ShowValues", value); }
        }

        // Both paths map ColumnsArea to Columns and RowsArea to Rows under the name
        // ShowDataLabelsIn.
        public enum ShowDataLabelsEnum {
            ColumnsArea,
            RowsArea
        };

        [NodePropertyDefinition]
        [Category("Output")]
        public ShowDataLabelsEnum ShowDataLabels
        {
            get { return this.GetPropertyValue<ShowDataLabelsEnum>("ShowDataLabels"); }
            set { this.SetPropertyValue("ShowDataLabels", value); }
        }

        // RememberLayout defaults to true and is written as the literal True or False, like the
        // other flags.
        [NodePropertyDefinition]
        [Category("State management")]
        [DefaultValue(true)]
        public bool RememberLayout
        {
            get { return this.GetPropertyValue<bool>("RememberLayout"); }
            set { this.SetPropertyValue("RememberLayout", value); }
        }


		// When InternalName is null or empty, the base caption is shown. Otherwise the internal
		// name itself is shown, so a node named Sales is captioned Sales.
		public override string InternalCaption
        {
            get { return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }        

        // Emits the control as a single self-closing gxQueryViewer tag. Text properties such as
        // the titles and export header are XML-escaped before they are written into the markup.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // The attribute string ends with a trailing space, so the tag comes out as
            // <gxQueryViewer ControlName="..." ... /> with a space before the closing slash.
            return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
        }

        // Each attribute is appended as name="value" followed by one space, in a fixed order. Only
        // the two axis titles, AutoRefreshGroup and ExportHeader go through escaping, so every
        // other value is assumed not to contain markup characters.
        private string GetUserControlProperties(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The id QueryViewer matches the ControlDef attribute, and GetAbstractWebForm uses the
            // same call, so both paths name the control alike.
            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("QueryViewer"));

            sb.AppendFormat("Height=\"{0}\" ", this.Height);
            sb.AppendFormat("Width=\"{0}\" ", this.Width);

            sb.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
            sb.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
            sb.AppendFormat("FontColor=\"{0}\" ", this.FontColor.Name);

            // SecurityElement.Escape replaces <, >, &, " and ' with entities, so a title of Sales
            // & "Costs" is written as Sales &amp; &quot;Costs&quot; and the attribute stays well
            // formed.
            sb.AppendFormat("XAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.xAxisTitle));
            sb.AppendFormat("YAxisTitle=\"{0}\" ", System.Security.SecurityElement.Escape(this.yAxisTitle));

            // Unlike the abstract path, this path writes the attribute even when the group is
            // blank, as AutoRefreshGroup="".
            sb.AppendFormat("AutoRefreshGroup=\"{0}\" ", System.Security.SecurityElement.Escape(this.AutoRefreshGroup));
            sb.AppendFormat("PageSize=\"{0}\" ", this.PageSize);
            sb.AppendFormat("ExportHeader=\"{0}\" ", System.Security.SecurityElement.Escape(this.ExportHeader));
            sb.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
            sb.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");
            sb.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");
            sb.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" : "False");
            sb.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            sb.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");
            sb.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");
            sb.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            sb.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");
            sb.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");
            sb.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
            sb.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");
            sb.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
            sb.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");

            // ObjectName is read from the resolved KBObject. When the reference no longer resolves
            // in this model, ObjectName is omitted. The same pattern appears in the abstract path.
            if (this.Object != null)
            {
                // The resolve happens before Object is written. Object always comes from the
                // reference's ToString, and ObjectName is added only when the lookup returns an
                // object.
                KBObject obj = this.Object.GetKBObject(webFormPart.Model);

                sb.AppendFormat("Object=\"{0}\" ", this.Object.ToString());
                if (obj != null)
                    sb.AppendFormat("ObjectName=\"{0}\" ", obj.Name);
            }


            // Event and data properties are bound to panel variables, not literal values. The
            // leading ampersand marks a variable reference and is written as &amp; because this
            // text becomes an attribute inside markup. The variable ids used here must match ids
            // declared in VariableDef and yielded by GetVariables, or the reference resolves to
            // nothing.
            sb.AppendFormat("Axes=\"&amp;{0}\" ", GetVariableNameFromId("Axes"));
            sb.AppendFormat("DragAndDropData=\"&amp;{0}\" ", GetVariableNameFromId("DragAndDropData"));
            sb.AppendFormat("FilterChangedData=\"&amp;{0}\" ", GetVariableNameFromId("FilterChangedData"));
            sb.AppendFormat("ItemClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemClickData"));
            sb.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", GetVariableNameFromId("ItemCollapseData"));
            sb.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", GetVariableNameFromId("ItemDoubleClickData"));
            sb.AppendFormat("ItemExpandData=\"&amp;{0}\" ", GetVariableNameFromId("ItemExpandData"));
            sb.AppendFormat("Parameters=\"&amp;{0}\" ", GetVariableNameFromId("Parameters"));

            sb.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" : "False");
            // ExportHeaderHeight is emitted here in the markup path, not next to ExportHeader as
            // its name might suggest.
            sb.AppendFormat("ExportHeaderHeight=\"{0}\" ", ExportHeaderSize);

            //Ajustes de Enums
            sb.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
                 
            // The labels contain spaces, and the two combined chart types carry an escaped
            // ampersand. For example, ColumnLine is written as Column &amp; Line, which the markup
            // reads as Column & Line. A value outside the enum hits no case, and the attribute is
            // omitted.
            switch (ChartType)
            {
                case ChartTypeEnum.Column:          { sb.Append("ChartType=\"Column\" "); break; }
                case ChartTypeEnum.Column3D:        { sb.Append("ChartType=\"Column 3D\" "); break; }
                case ChartTypeEnum.StackedColumn:   { sb.Append("ChartType=\"Stacked column\" "); break; }
                case ChartTypeEnum.StackedColumn3D: { sb.Append("ChartType=\"Stacked column 3D\" "); break; }
                case ChartTypeEnum.Bar:             { sb.Append("ChartType=\"Bar\" "); break; }
                case ChartTypeEnum.StackedBar:      { sb.Append("ChartType=\"Stacked bar\" "); break; }
                case ChartTypeEnum.Area:            { sb.Append("ChartType=\"Area\" "); break; }
                case ChartTypeEnum.StackedArea:     { sb.Append("ChartType=\"Stacked area\" "); break; }
                case ChartTypeEnum.Line:            { sb.Append("ChartType=\"Line\" "); break; }
                case ChartTypeEnum.Timeline:        { sb.Append("ChartType=\"Timeline\" "); break; }
                case ChartTypeEnum.Pie:             { sb.Append("ChartType=\"Pie\" "); break; }
                case ChartTypeEnum.Pie3D:           { sb.Append("ChartType=\"Pie3D\" "); break; }
                case ChartTypeEnum.Doughnut:        { sb.Append("ChartType=\"Doughnut\" "); break; }
                case ChartTypeEnum.Funnel:          { sb.Append("ChartType=\"Funnel\" "); break; }
                case ChartTypeEnum.ColumnLine:      { sb.Append("ChartType=\"Column &amp; Line\" "); break; }
                case ChartTypeEnum.Column3DLine:    { sb.Append("ChartType=\"Column 3D &amp; Line\" "); break; }
            }

            // The selector labels written here differ from the enum names, for example
            // OnlyFunctionTypeSelector becomes Indicators only. A value with no case adds no
            // ShowAxesSelectors attribute.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    {
                        sb.Append("ShowAxesSelectors=\"All\" "); break;
                    }
                case AxesSelectorsEnum.OnlyValuesSelector:
                    {
                        sb.Append("ShowAxesSelectors=\"Values only\" "); break;
                    }
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    {
                        sb.Append("ShowAxesSelectors=\"Indicators only\" "); break;
                    }
                case AxesSelectorsEnum.NoneSelector:
                    {
                        sb.Append("ShowAxesSelectors=\"None\" "); break;
                    }

            }

            // ShowDataLabelsIn uses the same Columns and Rows values as the abstract path.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    {
                        sb.Append("ShowDataLabelsIn=\"Columns\" "); break;
                    }
                case ShowDataLabelsEnum.RowsArea:
                    {
                        sb.Append("ShowDataLabelsIn=\"Rows\" "); break;
                    }

            }

            // Type comes last among the enum attributes and is written with plain ToString, unlike
            // ChartType and AxesSelectors, which go through label switches.
            sb.AppendFormat("Type=\"{0}\" ", this.Type.ToString());

            // Both renderer attributes go through GetValueForQueryRenderEnumHTML, so a member
            // other than AdobeFlashPlayer is written as JavaScript.
            sb.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            sb.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

            return sb.ToString();

        }

        // The Object reference is resolved against webFormPart.Model inside
        // GetQueryPropertiesAbstract, but the control is built against this.FormDesignerPart.Model
        // here, so the two models are read independently.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> prop = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model, GetControlNameFromId("QueryViewer"), "QueryViewer", prop);
        }

        // Dictionary.Add throws ArgumentException on a repeated key, so each key may be added only
        // once along any path through this method. Values are stored raw and unescaped, and the
        // order of Add calls does not set a meaning the dictionary keeps.
        private Dictionary<String, Object> GetQueryPropertiesAbstract(WebFormPart webFormPart)
        {

            Dictionary<String, Object> properties = new Dictionary<string, object>();

            properties.Add("Height", this.Height);
            properties.Add("Width", this.Width);
            properties.Add("FontFamily", this.FontFamily);
            properties.Add("FontSize", this.FontSize);
            properties.Add("FontColor", this.FontColor.Name);
            // XAxisTitle, YAxisTitle and AutoRefreshGroup are left out when null or empty, while
            // ExportHeader and the other strings are added even when blank.
            if (!String.IsNullOrEmpty(this.xAxisTitle))
            {
                properties.Add("XAxisTitle", this.xAxisTitle);
            }
            if (!String.IsNullOrEmpty(this.yAxisTitle))
            {
                properties.Add("YAxisTitle", this.yAxisTitle);
            }
            if (!String.IsNullOrEmpty(this.AutoRefreshGroup))
            {
                properties.Add("AutoRefreshGroup", this.AutoRefreshGroup);
            }
            properties.Add("PageSize", this.PageSize);
            properties.Add("ExportHeader", this.ExportHeader);
            properties.Add("HideMeasuresPropertiesBox", this.HideMeasuresPropertiesBox ? "True" : "False");
            properties.Add("ExportToPDF", this.ExportToPDF ? "True" : "False");
            properties.Add("UseCache", this.UseCache ? "True" : "False");
            properties.Add("RememberLayout", this.RememberLayout ? "True" : "False");
            properties.Add("DisableExpandCollapse", this.DisableExpandCollapse ? "True" : "False");
            properties.Add("DisableColumnSort", this.DisableColumnSort ? "True" : "False");
            properties.Add("ShowValues", this.ShowValues ? "True" : "False");
            properties.Add("AutoResize", this.AutoResize ? "True" : "False");
            properties.Add("Paging", this.Paging ? "True" : "False");
            properties.Add("ExportToXML", this.ExportToXML ? "True" : "False");
            properties.Add("ExportToHTML", this.ExportToHTML ? "True" : "False");
            properties.Add("ExportToXLS", this.ExportToXLS ? "True" : "False");
            properties.Add("ExportToXLSX", this.ExportToXLSX ? "True" : "False");
            properties.Add("ShrinkToFit", this.ShrinkToFit ? "True" : "False");
            properties.Add("AllowChangeAxesOrder", this.AllowChangeAxesOrder ? "True" : "False");

            // The key ExportHeaderHeight matches the markup path's attribute name, not the
            // property name ExportHeaderSize.
            properties.Add("ExportHeaderHeight", ExportHeaderSize);

            if (this.Object != null)
            {
                KBObject obj = this.Object.GetKBObject(webFormPart.Model);

                properties.Add("Object", this.Object.ToString());
                if (obj != null)
                    properties.Add("ObjectName", obj.Name);
            }


            // In the abstract layout the ampersand is written bare, because the dictionary values
            // are not embedded in markup text at this point. The HTML path writes the same
            // reference as &amp;.
            properties.Add("Axes", string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("DragAndDropData", string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData", string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));

            //Ajustes de Enums
            properties.Add("PreferredRendererForQueryViewerCharts", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(this.PreferredRendererForQueryViewerPivotsAndTables));
            // XAxisLabels uses the same ToString output as the markup path, so both paths agree on
            // these member names.
            properties.Add("XAxisLabels", this.XAxisLabels.ToString());

            // Apart from the two combined types, the abstract values are the enum member names
            // without spaces, for example StackedColumn3D rather than Stacked column 3D. A value
            // outside the enum adds no ChartType key.
            switch (ChartType)
            {
                case ChartTypeEnum.Column: { properties.Add("ChartType", "Column"); break; }
                case ChartTypeEnum.Column3D: { properties.Add("ChartType", "Column3D"); break; }
                case ChartTypeEnum.StackedColumn: { properties.Add("ChartType", "StackedColumn"); break; }
                case ChartTypeEnum.StackedColumn3D: { properties.Add("ChartType", "StackedColumn3D"); break; }
                case ChartTypeEnum.Bar: { properties.Add("ChartType", "Bar"); break; }
                case ChartTypeEnum.StackedBar: { properties.Add("ChartType", "StackedBar"); break; }
                case ChartTypeEnum.Area: { properties.Add("ChartType", "Area"); break; }
                case ChartTypeEnum.StackedArea: { properties.Add("ChartType", "StackedArea"); break; }
                case ChartTypeEnum.Line: { properties.Add("ChartType", "Line"); break; }
                case ChartTypeEnum.Timeline: { properties.Add("ChartType", "Timeline"); break; }
                case ChartTypeEnum.Pie: { properties.Add("ChartType", "Pie"); break; }
                case ChartTypeEnum.Pie3D: { properties.Add("ChartType", "Pie3D"); break; }
                case ChartTypeEnum.Doughnut: { properties.Add("ChartType", "Doughnut"); break; }
                case ChartTypeEnum.Funnel: { properties.Add("ChartType", "Funnel"); break; }
                // These two values keep the escaped &amp; even though the other abstract values
                // are unescaped. Whatever consumes the dictionary receives the literal characters
                // "&amp;" for these two chart types.
                case ChartTypeEnum.ColumnLine: { properties.Add("ChartType", "Column &amp; Line"); break; }
                case ChartTypeEnum.Column3DLine: { properties.Add("ChartType", "Column 3D &amp; Line"); break; }
            }

            // The abstract path uses the enum member names as values, so BothSelectors is stored
            // where the markup path writes All.
            switch (this.AxesSelectors)
            {
                case AxesSelectorsEnum.BothSelectors:
                    {
                        properties.Add("ShowAxesSelectors", "BothSelectors"); break;
                    }
                case AxesSelectorsEnum.OnlyValuesSelector:
                    {
                        properties.Add("ShowAxesSelectors", "OnlyValuesSelector"); break;
                    }
                case AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    {
                        properties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector"); break;
                    }
                case AxesSelectorsEnum.NoneSelector:
                    {
                        properties.Add("ShowAxesSelectors", "NoneSelector"); break;
                    }

            }

            // The abstract and markup paths both store Columns or Rows under ShowDataLabelsIn for
            // the two members.
            switch (ShowDataLabels)
            {
                case ShowDataLabelsEnum.ColumnsArea:
                    {
                        properties.Add("ShowDataLabelsIn", "Columns"); break;
                    }
                case ShowDataLabelsEnum.RowsArea:
                    {
                        properties.Add("ShowDataLabelsIn", "Rows"); break;
                    }

            }

            // Type is the last key added, holding the member name Table, PivotTable or Chart.
            properties.Add("Type", this.Type.ToString());

            return properties;

        }

        // Any value other than AdobeFlashPlayer falls to the default, so HTML5AndJS and any future
        // member both give htmlandjs.
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    {
                        return "flash";
                    }
                default:
                    {
                        return "htmlandjs";
                    }
            }
        }


        // Only AdobeFlashPlayer has its own label. HTML5AndJS and any other member map to
        // JavaScript through the default.
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            switch (render)
            {
                case QueryRenderEnum.AdobeFlashPlayer:
                    {
                        return "AdobeFlashPlayer";
                    }
                default:
                    {
                        return "JavaScript";
                    }
            }
        }

        // An iterator that creates nothing until it is enumerated, and each pass creates fresh
        // Variable objects. The owning object is cast with as, so it must be a WebPanel: for any
        // other object pan is null, and the first move of the enumerator throws
        // NullReferenceException at pan.Variables.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel pan = varParts.KBObject as WebPanel;

            // Each variable is created against the panel's variable collection, typed by
            // DataType.ParseInto from a type name, and paired with the id that VariableDef
            // declares. A type name the model cannot parse leaves that variable without its
            // intended type.
            Variable varDragAndDropData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerDragAndDropData", varDragAndDropData);
            yield return new FormVariable(varDragAndDropData, "DragAndDropData");
            Variable varItemExpandData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerItemExpandData", varItemExpandData);
            yield return new FormVariable(varItemExpandData, "ItemExpandData");
            Variable varItemCollapseData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerItemCollapseData", varItemCollapseData);
            yield return new FormVariable(varItemCollapseData, "ItemCollapseData");
            Variable varFilterChangedData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerFilterChangedData", varFilterChangedData);
            yield return new FormVariable(varFilterChangedData, "FilterChangedData");
            Variable varItemClickData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerItemClickData", varItemClickData);
            yield return new FormVariable(varItemClickData, "ItemClickData");
            Variable varItemDoubleClickData = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerItemDoubleClickData", varItemDoubleClickData);
            yield return new FormVariable(varItemDoubleClickData, "ItemDoubleClickData");
            // The Axes variable is the one the markup binds to the Axes attribute through
            // GetVariableNameFromId("Axes"), so its id must stay Axes.
            Variable varAxes = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerAxes", varAxes);
            yield return new FormVariable(varAxes, "Axes");
            Variable varAxis = new Variable(pan.Variables);
            // The dotted name QueryViewerAxes.Axis pairs the Axis variable with the
            // QueryViewerAxes type used for Axes just above. QueryViewerParameters.Parameter below
            // follows the same pattern for Parameter.
            DataType.ParseInto(pan.Model, "QueryViewerAxes.Axis", varAxis);
            yield return new FormVariable(varAxis, "Axis");
            // The Parameters id is referenced in both generation paths as &Parameters-style
            // bindings, so this FormVariable must keep the id Parameters.
            Variable varParameters = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerParameters", varParameters);
            yield return new FormVariable(varParameters, "Parameters");
            Variable varParameter = new Variable(pan.Variables);
            DataType.ParseInto(pan.Model, "QueryViewerParameters.Parameter", varParameter);
            yield return new FormVariable(varParameter, "Parameter");
        }

        // Only ChartType can be hidden; every other property name returns true. Type is read from
        // the supplied bag rather than from this node, so the answer follows the values held
        // there. For example, Type = Chart shows ChartType, while Table or PivotTable hides it.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ChartType")
            {                
                if (propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.PivotTable || propertyBag.GetPropertyValue<TypeEnum>("Type") == TypeEnum.Table)
                {
                    return false;
                }
            }
            return true;
        }

        // Returns a fixed help page id that does not depend on the node's settings.
        public override int GetHelpPageId()
        {
            return 20183;
        }
    }
}
