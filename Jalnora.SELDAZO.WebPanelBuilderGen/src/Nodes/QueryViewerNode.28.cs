/*
 * Describes a query-viewer control that a user places on a web panel in the designer, and turns
 * its settings into generated output. Each setting is stored in the node's property bag under a
 * string key. GetWebForm reads those settings and writes one gxQueryViewer markup tag.
 * GetAbstractWebForm reads the same settings into a name-to-value map and passes it to
 * WebLayoutHelper.UserControl, spelling chart types, axis selectors and renderers differently from
 * the markup. The class attributes declare one control and ten variables whose names come from
 * InternalName; GetVariables supplies those ten variables with their data types, and both outputs
 * bind eight of them to the control by reference.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.ObjectDesigner.RulesView;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EventHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebUtils.ControlsCreator;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebUtils.HtmlLevel;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared here ("QueryViewer" for the control and ten variable ids such as "Axes")
    // are the same strings that the methods below pass to GetControlNameFromId,
    // GetVariableNameFromId and the FormVariable constructor. Renaming an id in one place without
    // the others leaves a lookup with no matching declaration.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ItemDoubleClickData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_ItemDoubleClickData", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Axes", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_Axes", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Parameters", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_Parameters", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("QueryViewer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(0), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "QueryViewer_{InternalName}", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Parameter", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_Parameter", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Axis", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_Axis", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("QueryViewer", false, "LanviRa.Resources.Icons, QueryViewer", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ItemClickData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_ItemClickData", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ItemExpandData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_ItemExpandData", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("DragAndDropData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_DragAndDropData", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FilterChangedData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_FilterChangedData", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ItemCollapseData", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(0), "{InternalName}_ItemCollapseData", false)]
    public class QueryViewerNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
    {
		// Returns InternalName whenever it has text; a null or empty name falls back to the base
		// class caption. For example, with InternalName "Sales" the caption is "Sales", and with
		// "" it is whatever BaseDesignerNode supplies.
		public override string InternalCaption 
		{ 
			get 
			{ 
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;		
				return this.InternalName;
			} 
		}

        // Every property in this class follows one pattern: the getter and setter call
        // GetPropertyValue/SetPropertyValue with a string key equal to the property's name. The
        // key, not the C# name, is what the property bag stores and what IsVisibleProperty reads.
        // Renaming a property therefore means changing its key string too. The markup always
        // writes this value, even when it is empty; the abstract map includes it only when it is
        // non-empty.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("General")]
        public string AutoRefreshGroup 
        { 
            get
            {
                return this.GetPropertyValue<string>("AutoRefreshGroup");
            } 
            set 
            {
                this.SetPropertyValue("AutoRefreshGroup", value);
            } 
        }
        // Holds a reference to a query object rather than the object itself. The two form builders
        // resolve it against the web form part's model at generation time, so a reference that no
        // longer resolves still writes Object but leaves out ObjectName.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.GXplorer.Common.Objects.QueryObject), new System.Guid[0])]
        [System.ComponentModel.Category("Data Bindings")]
        [System.ComponentModel.DefaultValue("")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference Object 
        { 
            get
            {
                return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Object");
            } 
            set 
            {
                this.SetPropertyValue("Object", value);
            } 
        }
        // Like every bool here, this value is written into both outputs as the literal text "True"
        // or "False".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Data Bindings")]
        public bool UseCache 
        { 
            get
            {
                return this.GetPropertyValue<bool>("UseCache");
            } 
            set 
            {
                this.SetPropertyValue("UseCache", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool ShrinkToFit 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ShrinkToFit");
            } 
            set 
            {
                this.SetPropertyValue("ShrinkToFit", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool AutoResize 
        { 
            get
            {
                return this.GetPropertyValue<bool>("AutoResize");
            } 
            set 
            {
                this.SetPropertyValue("AutoResize", value);
            } 
        }
        // Kept as a string and checked by MeasureValidResolver, then copied into both outputs
        // exactly as entered. No unit or number conversion happens here, so "580" is written as
        // Width="580".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("580")]
        [System.ComponentModel.Category("Appearance")]
        public string Width 
        { 
            get
            {
                return this.GetPropertyValue<string>("Width");
            } 
            set 
            {
                this.SetPropertyValue("Width", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("470")]
        [System.ComponentModel.Category("Appearance")]
        public string Height 
        { 
            get
            {
                return this.GetPropertyValue<string>("Height");
            } 
            set 
            {
                this.SetPropertyValue("Height", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool HideMeasuresPropertiesBox 
        { 
            get
            {
                return this.GetPropertyValue<bool>("HideMeasuresPropertiesBox");
            } 
            set 
            {
                this.SetPropertyValue("HideMeasuresPropertiesBox", value);
            } 
        }
        // This enum has no DefaultValue attribute. Its four handled members become "All",
        // "Indicators only", "Values only" and "None" in the markup, and the member names
        // themselves in the abstract map. Any other value writes no ShowAxesSelectors entry.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Appearance")]
        public QueryViewerNode.AxesSelectorsEnum AxesSelectors 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.AxesSelectorsEnum>("AxesSelectors");
            } 
            set 
            {
                this.SetPropertyValue("AxesSelectors", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool DisableExpandCollapse 
        { 
            get
            {
                return this.GetPropertyValue<bool>("DisableExpandCollapse");
            } 
            set 
            {
                this.SetPropertyValue("DisableExpandCollapse", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool AllowChangeAxesOrder 
        { 
            get
            {
                return this.GetPropertyValue<bool>("AllowChangeAxesOrder");
            } 
            set 
            {
                this.SetPropertyValue("AllowChangeAxesOrder", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("false")]
        [System.ComponentModel.Category("Appearance")]
        public bool DisableColumnSort 
        { 
            get
            {
                return this.GetPropertyValue<bool>("DisableColumnSort");
            } 
            set 
            {
                this.SetPropertyValue("DisableColumnSort", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("Verdana")]
        [System.ComponentModel.Category("Appearance/Font")]
        public string FontFamily 
        { 
            get
            {
                return this.GetPropertyValue<string>("FontFamily");
            } 
            set 
            {
                this.SetPropertyValue("FontFamily", value);
            } 
        }
        // Stored and emitted as text, like Width and Height, so "11" is written as FontSize="11".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("11")]
        [System.ComponentModel.Category("Appearance/Font")]
        public string FontSize 
        { 
            get
            {
                return this.GetPropertyValue<string>("FontSize");
            } 
            set 
            {
                this.SetPropertyValue("FontSize", value);
            } 
        }
        // Both outputs write this colour's Color.Name. That gives a name such as "Black" for a
        // known colour, and an eight-digit ARGB hex string for a colour built from raw components.
        // For example, Color.FromArgb(255, 16, 32, 48) gives "ff102030".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("Black")]
        [System.ComponentModel.Category("Appearance/Font")]
        public System.Drawing.Color FontColor 
        { 
            get
            {
                return this.GetPropertyValue<System.Drawing.Color>("FontColor");
            } 
            set 
            {
                this.SetPropertyValue("FontColor", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Export")]
        public string ExportHeader 
        { 
            get
            {
                return this.GetPropertyValue<string>("ExportHeader");
            } 
            set 
            {
                this.SetPropertyValue("ExportHeader", value);
            } 
        }
        // Both outputs write this value under the name ExportHeaderHeight, not ExportHeaderSize.
        // Code that reads the generated control must use the emitted name.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("0")]
        [System.ComponentModel.Category("Export")]
        public string ExportHeaderSize 
        { 
            get
            {
                return this.GetPropertyValue<string>("ExportHeaderSize");
            } 
            set 
            {
                this.SetPropertyValue("ExportHeaderSize", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXML 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ExportToXML");
            } 
            set 
            {
                this.SetPropertyValue("ExportToXML", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToHTML 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ExportToHTML");
            } 
            set 
            {
                this.SetPropertyValue("ExportToHTML", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXLS 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ExportToXLS");
            } 
            set 
            {
                this.SetPropertyValue("ExportToXLS", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToXLSX 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ExportToXLSX");
            } 
            set 
            {
                this.SetPropertyValue("ExportToXLSX", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Export")]
        public bool ExportToPDF 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ExportToPDF");
            } 
            set 
            {
                this.SetPropertyValue("ExportToPDF", value);
            } 
        }
        // Written with Enum.ToString, so the enum member names are the emitted values; renaming a
        // member changes the generated output. IsVisibleProperty reads this value under the key
        // "Type" to decide whether ChartType is shown.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.TypeEnum Type 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.TypeEnum>("Type");
            } 
            set 
            {
                this.SetPropertyValue("Type", value);
            } 
        }
        // The visibility resolver names Type as the property this one depends on.
        // IsVisibleProperty hides ChartType while Type is PivotTable or Table, and shows it for
        // any other Type.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Type")]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.ChartTypeEnum ChartType 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.ChartTypeEnum>("ChartType");
            } 
            set 
            {
                this.SetPropertyValue("ChartType", value);
            } 
        }
        // The C# name starts with a lower-case x, but the output key is "XAxisTitle" in both the
        // markup and the abstract map. The same holds for yAxisTitle and "YAxisTitle".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public string xAxisTitle 
        { 
            get
            {
                return this.GetPropertyValue<string>("xAxisTitle");
            } 
            set 
            {
                this.SetPropertyValue("xAxisTitle", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public string yAxisTitle 
        { 
            get
            {
                return this.GetPropertyValue<string>("yAxisTitle");
            } 
            set 
            {
                this.SetPropertyValue("yAxisTitle", value);
            } 
        }
        // Only AdobeFlashPlayer is singled out when this is emitted. Every other member of
        // QueryRenderEnum becomes "JavaScript" in the markup and "htmlandjs" in the abstract map.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.QueryRenderEnum PreferredRendererForQueryViewerCharts 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.QueryRenderEnum>("PreferredRendererForQueryViewerCharts");
            } 
            set 
            {
                this.SetPropertyValue("PreferredRendererForQueryViewerCharts", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.QueryRenderEnum PreferredRendererForQueryViewerPivotsAndTables 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.QueryRenderEnum>("PreferredRendererForQueryViewerPivotsAndTables");
            } 
            set 
            {
                this.SetPropertyValue("PreferredRendererForQueryViewerPivotsAndTables", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Output")]
        public bool Paging 
        { 
            get
            {
                return this.GetPropertyValue<bool>("Paging");
            } 
            set 
            {
                this.SetPropertyValue("Paging", value);
            } 
        }
        // Emitted as text whether or not Paging is on; neither output ties the two together.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [System.ComponentModel.DefaultValue("10")]
        [System.ComponentModel.Category("Output")]
        public string PageSize 
        { 
            get
            {
                return this.GetPropertyValue<string>("PageSize");
            } 
            set 
            {
                this.SetPropertyValue("PageSize", value);
            } 
        }
        // Emitted with Enum.ToString in both outputs, so the enum member names are the values the
        // control receives.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.XAxisLabelsEnum XAxisLabels 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.XAxisLabelsEnum>("XAxisLabels");
            } 
            set 
            {
                this.SetPropertyValue("XAxisLabels", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Output")]
        public bool ShowValues 
        { 
            get
            {
                return this.GetPropertyValue<bool>("ShowValues");
            } 
            set 
            {
                this.SetPropertyValue("ShowValues", value);
            } 
        }
        // Only the members ColumnsArea and RowsArea produce output, as "Columns" and "Rows". Any
        // other value leaves ShowDataLabelsIn out of both outputs.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.Category("Output")]
        public QueryViewerNode.ShowDataLabelsEnum ShowDataLabels 
        { 
            get
            {
                return this.GetPropertyValue<QueryViewerNode.ShowDataLabelsEnum>("ShowDataLabels");
            } 
            set 
            {
                this.SetPropertyValue("ShowDataLabels", value);
            } 
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("State management")]
        public bool RememberLayout 
        { 
            get
            {
                return this.GetPropertyValue<bool>("RememberLayout");
            } 
            set 
            {
                this.SetPropertyValue("RememberLayout", value);
            } 
        }
        // Wraps the attribute text in a self-closing tag. Each attribute ends with a space, so the
        // result looks like <gxQueryViewer ControlName="..." Height="470" ... />.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Format("<gxQueryViewer {0} />", GetUserControlProperties(webFormPart));
		}

        // Builds the attribute list in a fixed order, one AppendFormat per setting, and ends each
        // attribute with a trailing space so they can be joined with no separator. Property values
        // go in between double quotes as they stand. Enum settings are translated through the
        // switches further down into the viewer's display spellings. Settings whose enum value has
        // no case write no attribute.
        private string  GetUserControlProperties(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder properties = new StringBuilder();

            // The id "QueryViewer" matches the ControlDef attribute on the class.
            // GetControlNameFromId turns it into this instance's control name.
            properties.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("QueryViewer"));            

            properties.AppendFormat("Height=\"{0}\" ", this.Height);   

            properties.AppendFormat("Width=\"{0}\" ", this.Width);
           
            properties.AppendFormat("FontFamily=\"{0}\" ", this.FontFamily);
          
            properties.AppendFormat("FontSize=\"{0}\" ", this.FontSize);
          
            // Uses Color.Name, so a named colour gives text such as "Black" and an unnamed colour
            // gives its ARGB hex digits.
            properties.AppendFormat("FontColor=\"{0}\" ", FontColor.Name);
                        
            // Always written, even when empty, which gives XAxisTitle="". The abstract map instead
            // leaves out empty titles and an empty AutoRefreshGroup.
            properties.AppendFormat("XAxisTitle=\"{0}\" ", this.xAxisTitle);
                
            properties.AppendFormat("YAxisTitle=\"{0}\" ", this.yAxisTitle);           

            properties.AppendFormat("AutoRefreshGroup=\"{0}\" ", this.AutoRefreshGroup); 

            properties.AppendFormat("PageSize=\"{0}\" ", this.PageSize);

            properties.AppendFormat("ExportHeader=\"{0}\" ", this.ExportHeader);

            // The conditional writes the literal words True and False, so every flag reads the
            // same way in both outputs.
            properties.AppendFormat("HideMeasuresPropertiesBox=\"{0}\" ", this.HideMeasuresPropertiesBox ? "True" : "False");
                
            properties.AppendFormat("ExportToPDF=\"{0}\" ", this.ExportToPDF ? "True" : "False");

            properties.AppendFormat("UseCache=\"{0}\" ", this.UseCache ? "True" : "False");        

            properties.AppendFormat("RememberLayout=\"{0}\" ", this.RememberLayout ? "True" :  "False");

            properties.AppendFormat("DisableExpandCollapse=\"{0}\" ", this.DisableExpandCollapse ? "True" : "False");
            
            properties.AppendFormat("DisableColumnSort=\"{0}\" ", this.DisableColumnSort ? "True" : "False");                 

            properties.AppendFormat("ShowValues=\"{0}\" ", this.ShowValues ? "True" : "False");       
            
            properties.AppendFormat("AutoResize=\"{0}\" ", this.AutoResize ? "True" : "False");
            
            properties.AppendFormat("Paging=\"{0}\" ", this.Paging ? "True" : "False");

            properties.AppendFormat("ExportToXML=\"{0}\" ", this.ExportToXML ? "True" : "False");          

            properties.AppendFormat("ExportToHTML=\"{0}\" ", this.ExportToHTML ? "True" : "False");
           
            properties.AppendFormat("ExportToXLS=\"{0}\" ", this.ExportToXLS ? "True" : "False");

            properties.AppendFormat("ExportToXLSX=\"{0}\" ", this.ExportToXLSX ? "True" : "False");
                       
            properties.AppendFormat("ShrinkToFit=\"{0}\" ", this.ShrinkToFit ? "True" : "False");
            
            // When no query is referenced, neither Object nor ObjectName is written. When one is
            // referenced, Object holds the reference's ToString text. ObjectName is added only if
            // GetKBObject finds the object in the web form part's model, so a reference that
            // cannot be resolved gives Object alone.
            if (Object != null)
            {
                KBObject queryToShow = Object.GetKBObject(webFormPart.Model);                            
                properties.AppendFormat("Object=\"{0}\" ", Object.ToString());
                if (queryToShow != null)
                    properties.AppendFormat("ObjectName=\"{0}\" ", queryToShow.Name);
            }

            // The ampersand is written as &amp; because this text goes into markup. Once read, the
            // value becomes a reference to a variable, such as &Sales_Axes for a node whose
            // InternalName is Sales. The ids passed to GetVariableNameFromId must match the
            // VariableDef ids declared on the class.
            properties.AppendFormat("Axes=\"&amp;{0}\" ", this.GetVariableNameFromId("Axes"));

            properties.AppendFormat("DragAndDropData=\"&amp;{0}\" ", this.GetVariableNameFromId("DragAndDropData"));

            properties.AppendFormat("FilterChangedData=\"&amp;{0}\" ", this.GetVariableNameFromId("FilterChangedData"));

            properties.AppendFormat("ItemClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemClickData"));

            properties.AppendFormat("ItemCollapseData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemCollapseData"));

            properties.AppendFormat("ItemDoubleClickData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemDoubleClickData"));

            properties.AppendFormat("ItemExpandData=\"&amp;{0}\" ", this.GetVariableNameFromId("ItemExpandData"));

            properties.AppendFormat("Parameters=\"&amp;{0}\" ", this.GetVariableNameFromId("Parameters"));

            properties.AppendFormat("AllowChangeAxesOrder=\"{0}\" ", this.AllowChangeAxesOrder ? "True" :  "False");

			// ExportHeaderSize is emitted under the attribute name ExportHeaderHeight; the
			// abstract map uses the same key.
			properties.AppendFormat("ExportHeaderHeight=\"{0}\" ", this.ExportHeaderSize);

            // Enum.ToString gives the member name; a value that is not a defined member would come
            // out as its number.
            properties.AppendFormat("XAxisLabels=\"{0}\" ", this.XAxisLabels.ToString());
           
            // These are the viewer's display names, with spaces and &amp;-escaped ampersands. They
            // differ from the identifiers used by the abstract form. A ChartType value with no
            // case here emits no ChartType attribute at all.
            switch (this.ChartType)
            {
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Pie3D:
                    properties.Append("ChartType=\"Pie3D\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Column3D:
                    properties.Append("ChartType=\"Column 3D\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Funnel:
                    properties.Append("ChartType=\"Funnel\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Timeline:
                    properties.Append("ChartType=\"Timeline\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Line:
                    properties.Append("ChartType=\"Line\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.StackedColumn:
                    properties.Append("ChartType=\"Stacked column\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Column:
                    properties.Append("ChartType=\"Column\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Pie:
                    properties.Append("ChartType=\"Pie\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Bar:
                    properties.Append("ChartType=\"Bar\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.StackedBar:
                    properties.Append("ChartType=\"Stacked bar\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Area:
                    properties.Append("ChartType=\"Area\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.StackedArea:
                    properties.Append("ChartType=\"Stacked area\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Column3DLine:
                    properties.Append("ChartType=\"Column 3D &amp; Line\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.ColumnLine:
                    properties.Append("ChartType=\"Column &amp; Line\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.Doughnut:
                    properties.Append("ChartType=\"Doughnut\" ");
                    break;
                
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ChartTypeEnum.StackedColumn3D:
                    properties.Append("ChartType=\"Stacked column 3D\" ");
                    break;                
            }
            // The value is read once into a local before switching. The four cases map to the
            // viewer's display words, so BothSelectors becomes "All" and OnlyFunctionTypeSelector
            // becomes "Indicators only".
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.AxesSelectorsEnum axesSelectorsValue = this.AxesSelectors;
            switch (axesSelectorsValue)
            {
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.AxesSelectorsEnum.BothSelectors:
                    properties.Append("ShowAxesSelectors=\"All\" ");
                    break;
		        case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Append("ShowAxesSelectors=\"Indicators only\" ");
                    break;
		        case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Append("ShowAxesSelectors=\"Values only\" ");
                    break;
		        case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.AxesSelectorsEnum.NoneSelector:
                    properties.Append("ShowAxesSelectors=\"None\" ");
                    break;
            }

            // Uses the same two cases as the abstract map, so both outputs agree on which values
            // produce ShowDataLabelsIn.
            switch (this.ShowDataLabels)
            {
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
                    properties.Append("ShowDataLabelsIn=\"Columns\" ");
                    break;
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.RowsArea:
                    properties.Append("ShowDataLabelsIn=\"Rows\" ");
                    break;
            }
            
            // Written as the enum member name with no translation, unlike ChartType and
            // AxesSelectors.
            properties.AppendFormat("Type=\"{0}\" ", this.Type.ToString());

            // Both renderer settings go through GetValueForQueryRenderEnumHTML. For example,
            // AdobeFlashPlayer gives "AdobeFlashPlayer" and any other value gives "JavaScript".
            properties.AppendFormat("PreferredRendererForQueryViewerCharts=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerCharts));
            
            properties.AppendFormat("PreferredRendererForQueryViewerPivotsAndTables=\"{0}\" ", GetValueForQueryRenderEnumHTML(this.PreferredRendererForQueryViewerPivotsAndTables));

			return properties.ToString();	 
        }

        // Builds the same settings as a dictionary and hands them to WebLayoutHelper with the
        // model, the control name and the type name "QueryViewer". The dictionary's keys become
        // the control's property names.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> queryProperties = GetQueryPropertiesAbstract(webFormPart);
            return WebLayoutHelper.UserControl(this.FormDesignerPart.Model,(string)this.GetControlNameFromId("QueryViewer"), "QueryViewer", queryProperties);
        }

        // Adds each key at most once. Dictionary.Add throws ArgumentException on a duplicate key,
        // so any new entry must use a name not already present. That also means each switch below
        // must add its key in only one case. Unlike the markup, three text settings are added only
        // when they have text.
        private Dictionary<string, object> GetQueryPropertiesAbstract(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("Height",Height);
            properties.Add("Width", Width);
            properties.Add("FontFamily", FontFamily);
            properties.Add("FontSize", FontSize);
            // Adds the same Color.Name text as the markup, such as "Black" or an ARGB hex string.
            properties.Add("FontColor", FontColor.Name);
            // Skips XAxisTitle, YAxisTitle and AutoRefreshGroup when they are null or empty, so
            // the map never holds an empty value for them. The markup writes them regardless.
            if (!string.IsNullOrEmpty(xAxisTitle))
                properties.Add("XAxisTitle", xAxisTitle);
            if (!string.IsNullOrEmpty(yAxisTitle))
                properties.Add("YAxisTitle", yAxisTitle);          
            if (!string.IsNullOrEmpty(AutoRefreshGroup))  
                properties.Add("AutoRefreshGroup", AutoRefreshGroup);
            properties.Add("PageSize", PageSize);
            properties.Add("ExportHeader", ExportHeader);
            properties.Add("HideMeasuresPropertiesBox", HideMeasuresPropertiesBox ? "True" : "False");
            properties.Add("ExportToPDF", ExportToPDF ? "True" : "False");
            properties.Add("UseCache", UseCache ? "True" : "False");
            properties.Add("RememberLayout", RememberLayout ? "True" : "False");
            properties.Add("DisableExpandCollapse", DisableExpandCollapse ? "True" : "False");
            properties.Add("DisableColumnSort", DisableColumnSort ? "True" : "False");                 
            properties.Add("ShowValues", ShowValues ? "True" : "False");
            properties.Add("AutoResize", AutoResize ? "True" : "False");
            properties.Add("Paging", Paging ? "True" : "False");
            properties.Add("ExportToXML", ExportToXML ? "True" : "False");          
            properties.Add("ExportToHTML", ExportToHTML ? "True" : "False");
            properties.Add("ExportToXLS", ExportToXLS ? "True" : "False");
            properties.Add("ExportToXLSX", ExportToXLSX ? "True" : "False");
            properties.Add("ShrinkToFit", ShrinkToFit ? "True" : "False");
            properties.Add("AllowChangeAxesOrder", AllowChangeAxesOrder ? "True" : "False");
            // Emits ExportHeaderSize under the key ExportHeaderHeight, matching the markup
            // attribute name.
            properties.Add("ExportHeaderHeight", ExportHeaderSize);            
            // Follows the same rule as the markup: add Object whenever a reference exists, and add
            // ObjectName only when the reference resolves in the part's model.
            if (Object != null)
            {
                KBObject queryToShow = Object.GetKBObject(webFormPart.Model);
                properties.Add("Object", Object.ToString());
                if (queryToShow != null)
                    properties.Add("ObjectName", queryToShow.Name);
            }
            // A plain ampersand is used here because the value is not written as markup text by
            // this method, unlike the &amp; form in GetUserControlProperties.
            properties.Add("Axes",string.Format("&{0}", GetVariableNameFromId("Axes")));
            properties.Add("DragAndDropData",string.Format("&{0}", GetVariableNameFromId("DragAndDropData")));
            properties.Add("FilterChangedData", string.Format("&{0}", GetVariableNameFromId("FilterChangedData")));
            properties.Add("ItemClickData",string.Format("&{0}", GetVariableNameFromId("ItemClickData")));
            properties.Add("ItemCollapseData", string.Format("&{0}", GetVariableNameFromId("ItemCollapseData")));
            properties.Add("ItemDoubleClickData", string.Format("&{0}", GetVariableNameFromId("ItemDoubleClickData")));
            properties.Add("ItemExpandData", string.Format("&{0}", GetVariableNameFromId("ItemExpandData")));
            properties.Add("Parameters", string.Format("&{0}", GetVariableNameFromId("Parameters")));
            // Uses the abstract spellings: AdobeFlashPlayer becomes "flash" and every other
            // renderer becomes "htmlandjs".
            properties.Add("PreferredRendererForQueryViewerCharts",GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerCharts));
            properties.Add("PreferredRendererForQueryViewerPivotsAndTables", GetValueForQueryRenderEnumAbstract(PreferredRendererForQueryViewerPivotsAndTables));
            properties.Add("XAxisLabels", XAxisLabels.ToString());

            // Most cases add the enum member name as an identifier, for example StackedColumn3D
            // gives "StackedColumn3D". A ChartType with no case adds no ChartType key.
            switch (ChartType)
            {
                case QueryViewerNode.ChartTypeEnum.Column:
                    properties.Add("ChartType", "Column");
                    break;
                case QueryViewerNode.ChartTypeEnum.Column3D:
                    properties.Add("ChartType", "Column3D");
                    break;
                case QueryViewerNode.ChartTypeEnum.StackedColumn:
                    properties.Add("ChartType", "StackedColumn");
                    break;
                case QueryViewerNode.ChartTypeEnum.StackedColumn3D:
                    properties.Add("ChartType", "StackedColumn3D");
                    break;
                case QueryViewerNode.ChartTypeEnum.Bar:
                    properties.Add("ChartType", "Bar");
                    break;
                case QueryViewerNode.ChartTypeEnum.StackedBar:
                    properties.Add("ChartType", "StackedBar");
                    break;
                case QueryViewerNode.ChartTypeEnum.Area:
                    properties.Add("ChartType", "Area");
                    break;
                case QueryViewerNode.ChartTypeEnum.StackedArea:
                    properties.Add("ChartType", "StackedArea");
                    break;
                case QueryViewerNode.ChartTypeEnum.Line:
                    properties.Add("ChartType", "Line");
                    break;
                case QueryViewerNode.ChartTypeEnum.Timeline:
                    properties.Add("ChartType", "Timeline");
                    break;
                case QueryViewerNode.ChartTypeEnum.Pie:
                    properties.Add("ChartType", "Pie");
                    break;
                case QueryViewerNode.ChartTypeEnum.Pie3D:
                    properties.Add("ChartType", "Pie3D");
                    break;
                case QueryViewerNode.ChartTypeEnum.Doughnut:
                    properties.Add("ChartType", "Doughnut");
                    break;
                case QueryViewerNode.ChartTypeEnum.Funnel:
                    properties.Add("ChartType", "Funnel");
                    break;
                // These two cases add the spaced text with an &amp;-escaped ampersand, the same
                // text the markup writes, rather than an identifier like the other fourteen cases.
                case QueryViewerNode.ChartTypeEnum.ColumnLine:
                    properties.Add("ChartType", "Column &amp; Line");
                    break;
                case QueryViewerNode.ChartTypeEnum.Column3DLine:
                    properties.Add("ChartType", "Column 3D &amp; Line");
                    break;
                
            }
            // Adds the enum member names themselves, unlike the markup's display words "All",
            // "Values only", "Indicators only" and "None".
            switch (AxesSelectors)
            {
                case QueryViewerNode.AxesSelectorsEnum.BothSelectors:
                    properties.Add("ShowAxesSelectors", "BothSelectors");
                    break;
		        case QueryViewerNode.AxesSelectorsEnum.OnlyValuesSelector:
                    properties.Add("ShowAxesSelectors", "OnlyValuesSelector");
                    break;
		        case QueryViewerNode.AxesSelectorsEnum.OnlyFunctionTypeSelector:
                    properties.Add("ShowAxesSelectors", "OnlyFunctionTypeSelector");
                    break;
		        case QueryViewerNode.AxesSelectorsEnum.NoneSelector:
                    properties.Add("ShowAxesSelectors", "NoneSelector");
                    break;
            }
           
            // Adds "Columns" or "Rows" only for ColumnsArea or RowsArea; any other value leaves
            // the key out.
            switch (this.ShowDataLabels)
            {
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.ColumnsArea:
                    properties.Add("ShowDataLabelsIn", "Columns");
                    break;
                case Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.QueryViewerNode.ShowDataLabelsEnum.RowsArea:
                    properties.Add("ShowDataLabelsIn", "Rows");
                    break;

            }
            // The last key added; its value is the Type enum member name, the same text the markup
            // writes.
            properties.Add("Type", Type.ToString());
           
			return properties;
        }

        // Maps the renderer for the abstract map. Only AdobeFlashPlayer gives "flash"; every other
        // value, including members added later, falls through to "htmlandjs".
        private string GetValueForQueryRenderEnumAbstract(QueryRenderEnum render)
        {
            if(render == QueryRenderEnum.AdobeFlashPlayer)
                return "flash";
            return "htmlandjs"; 
        }
        // Markup counterpart of GetValueForQueryRenderEnumAbstract: AdobeFlashPlayer gives
        // "AdobeFlashPlayer", and anything else gives "JavaScript".
        private string GetValueForQueryRenderEnumHTML(QueryRenderEnum render)
        {
            if(render == QueryRenderEnum.AdobeFlashPlayer)
                return "AdobeFlashPlayer";
            return "JavaScript";
        }
	
        // Yields the ten variables declared by the class attributes, each paired with its
        // VariableDef id. Because this is an iterator, nothing runs until the caller enumerates
        // it, and each enumeration builds new Variable objects. The part's KBObject must be a
        // WebPanel, because the as-cast result is used with no null check once enumeration starts.
        IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator.GetVariables(VariablesPart varParts)
		{

            Jalnora.Genexus.Common.Objects.WebPanel webPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
            
            // Each variable is created from the web panel's variable collection, and ParseInto
            // then sets its type from a type name in that panel's model. A fresh instance is made
            // before every yield, so the yielded FormVariables do not share a Variable.
            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerDragAndDropData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"DragAndDropData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerItemExpandData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"ItemExpandData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerItemCollapseData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"ItemCollapseData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerFilterChangedData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"FilterChangedData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerItemClickData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"ItemClickData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerItemDoubleClickData",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"ItemDoubleClickData");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerAxes",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"Axes");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    // The dotted type names here and for Parameter below give the Axis and Parameter
		    // variables the types named "QueryViewerAxes.Axis" and
		    // "QueryViewerParameters.Parameter".
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerAxes.Axis",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"Axis");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
		    Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerParameters",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"Parameters");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model,"QueryViewerParameters.Parameter",variable);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable,"Parameter");
    }

        // Only "ChartType" can be hidden; every other property name returns true. ChartType is
        // hidden when the bag's "Type" value is PivotTable or Table. For example, with Type set to
        // Table, ChartType is reported not visible, and with any other Type it is reported
        // visible.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if(propertyName == "ChartType")
            {
                // Reads "Type" from the bag passed in rather than from this node's own property,
                // so the answer reflects whichever bag the caller supplies.
                if(propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.PivotTable || propertyBag.GetPropertyValue<QueryViewerNode.TypeEnum>("Type") == QueryViewerNode.TypeEnum.Table)
                    return false;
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
