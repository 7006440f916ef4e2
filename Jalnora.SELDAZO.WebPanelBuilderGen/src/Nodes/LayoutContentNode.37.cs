/*
 * A designer node for a layout's content section that keeps every setting as a named entry in a
 * property bag through GetPropertyValue and SetPropertyValue. The node points to a web panel
 * layout, to a transaction, data provider or SDT as its data source, and holds paging, scroll bar
 * and per-screen-size column settings. The designer calls IsVisibleProperty to decide which
 * properties to show and GetDefaultValue to fill in their defaults. Both methods hand the paging
 * entries to ContentPagePropertiesBasicFunctions and answer the column entries themselves by
 * reading the referenced layout's source.
 */
using System;
using System.ComponentModel;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using System.Linq.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Common.Interfaces;
using LanviRa.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutGridTableNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The {InternalName} templates name an invisible controls section and an invisible SDT
	/// variable after this node, so a node named X yields X_InvisibleControlsSection and X_SDT.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]

	[ControlDef("InvisibleControlsSection", ControlType_Enum.InLayout, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Rows per page; GetPagingMode treats zero or a negative value as no paging, whatever
		/// PagingMode holds.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Page")]
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}
		/// <summary>
		/// Infinite scrolling needs both a positive page size and that mode, so Page 0 with
		/// InfiniteScrolling still gives "OnePageAtATime".
		/// </summary>
		public string GetPagingMode()
		{
			return Page > 0 && PagingMode == PagingMode.InfiniteScrolling ? "InfiniteScrolling" : "OnePageAtATime";
		}
		/// <summary>
		/// Any value other than Form maps to "Grid".
		/// </summary>
		public string GetScrollBar()
		{
			return ScrollBar == ScrollBar.Form ? "Form" : "Grid";
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinitionAttribute]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}

        public BaseGridNode GetParentBaseGridNode()
        {
            // The as cast gives null instead of throwing when the parent is not a BaseGridNode, so
            // callers must check the result.
            return Parent as BaseGridNode;
        }

        public override string InternalCaption
		{
			get
			{
				// A layout named Orders gives the caption "Content (Orders)"; with no layout the
				// base caption is used.
				return DynamicLayout != null ? "Content (" + DynamicLayout.Name + ")" : base.InternalCaption;
			}
		}

		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Outbound)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Any change of layout reference resets the recorded structure version to -1, so a
				// version number saved for the previous layout is not kept with the new one.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

        [NodePropertyDefinitionAttribute]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
            set
            {
                SetPropertyValue("DefaultSource", value);
            }
        }

        [NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				SetPropertyValue("BaseTrn", value);
			}
		}

		
		/// <summary>
		/// The four column counts get their defaults from GetDefaultValue and are shown only while
		/// the layout's grid is read as responsive.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are hidden by IsVisibleProperty whenever the parent
		/// is a LayoutGridNode.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}


		/// <summary>
		/// Stored for bookkeeping only; IsVisibleProperty always hides it from the designer.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{
				return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			set
			{
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}


		/// <summary>
		/// Names not listed in the switch are visible, so a newly added property shows by default
		/// unless a case is added here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                case "ColumnsLarge":
                case "ColumnsMedium":
                case "ColumnsSmall":
                case "ColumnsExtraSmall":
                    return this.GetDynamicLayoutUsesResponsiveGrid();

                case "BaseTrn":
                case "BasedOnSDT":
                case "DataProvider":
                    // Under a LayoutGridNode parent these data source references are hidden.
                    return !(Parent is LayoutGridNode);

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    // Paging visibility rules are shared with other content pages, so this node
                    // passes itself and lets the helper read its values.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            }
            return true;
        }

        /// <summary>
        /// Loads the layout's web form source as UTF-8 XML and finds the first grid element. It
        /// reads that grid's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, whose value is a second
        /// XML document, and looks there for a Property named SflRender. The result is false only
        /// when that property exists with a value other than "FlexGrid"; every missing piece leads
        /// to true.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            // Get Layout XML source.
            string xmlInfo;
            if (DynamicLayout != null)
            {
                WebFormPart dynamicLayoutObjectPart = DynamicLayout.GetObjectIdentity().Get().Parts.Get<WebFormPart>();
                xmlInfo = Encoding.UTF8.GetString(dynamicLayoutObjectPart.Source);
            }
            else
            {
                // With no layout referenced there is nothing to inspect, so the column properties
                // stay visible.
                return true;
            }

            // Find grid node in the Layout.
            XmlAttribute customProperties = null;
            // An empty source skips parsing; malformed XML makes LoadXml throw an XmlException.
            if (!string.IsNullOrEmpty(xmlInfo))
            {
                XmlDocument docXML = new XmlDocument();
                docXML.LoadXml(xmlInfo);
                // If "//grid" matches nothing, customProperties stays null and falls through
                // to true. A grid without
                // the custom properties attribute leaves customProperties null and falls through
                // to true.
                XmlNode gridNode = docXML.SelectSingleNode("//grid");
                if (gridNode != null)
                {
                    customProperties = (XmlAttribute)gridNode.Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
                }
            }

            // Get the "SflRender" property of the grid node.
            string dynamicLayoutGridPropertyInfo = null;
            if (customProperties != null)
            {
                dynamicLayoutGridPropertyInfo = customProperties.Value;
            }

            if (!string.IsNullOrEmpty(dynamicLayoutGridPropertyInfo))
            {
                XmlDocument doc = new XmlDocument();
                // The attribute value is itself parsed as XML, so a non-XML value also throws
                // here.
                doc.LoadXml(dynamicLayoutGridPropertyInfo);
                XmlNode node = doc.SelectSingleNode("//Property/Name[text()='SflRender']");
                if (node != null)
                {
                    // The comparison is exact and case-sensitive; for example, "flexgrid" returns
                    // false.
                    return node.ParentNode.SelectSingleNode("./Value").InnerText.Equals("FlexGrid");
                }
            }

            // Reached when no SflRender property was found, including an empty attribute value.
            return true;
        }

        /// <summary>
        /// Returns true with a value for the names it handles. For any other name it returns false
        /// with null, so the caller falls back to its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
            {
                case "ColumnsLarge":
                    // The screen-size keys end in lg, md, sm and xs, matching Large, Medium, Small
                    // and ExtraSmall in that order.
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    // Paging defaults come from the same shared helper used for their visibility.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }
            value = null;
            return false;
        }
    }
}
