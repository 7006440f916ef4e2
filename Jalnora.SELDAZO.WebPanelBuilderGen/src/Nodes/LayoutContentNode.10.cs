/*
 * Describes a layout-content designer node: its typed properties sit in the base node's bag under
 * string keys, and the designer asks it by the same key strings which properties to show and what
 * their defaults are. IsVisibleProperty and GetDefaultValue pass the four paging keys to
 * ContentPagePropertiesBasicFunctions and handle the column and object-reference keys here. Column
 * visibility comes from reading the referenced web panel's form XML, then a second XML document
 * held in one of its attributes. Writing DynamicLayout also rewrites
 * LastDynamicLayoutStructureVersionNumber, so the two stay linked.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using NodeDefinitionAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;
using ControlDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute;

using VariableDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute;

using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Section, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[MethodDefAttribute("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	public partial class LayoutContentNode : ObjectDesigner.UDM.BaseDesignerNode, ObjectDesigner.Interop.IDynamicMethodsGenerator, ObjectDesigner.Interop.IMethodsGenerator, ObjectDesigner.Interop.IVariablesGenerator, ObjectDesigner.Interop.IDynamicVariablesGenerator, ObjectDesigner.Interop.INodeIsVisibleProperty, ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, ObjectDesigner.Interop.ICanDeleteChildNode, ObjectDesigner.Interop.INodeGetDefaultValue, IContentPageProperties, Jalnora.SELDAZO.Common.IGridElementContent
	{
		/// <summary>
		/// Rows per page, read and written under the key "Page". GetPagingMode treats zero or a
		/// negative value as no paging.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[Description("Rows Per Page")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Page")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}



		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("PagingMode")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Returns "InfiniteScrolling" only when Page is positive and PagingMode is
		/// InfiniteScrolling. For example, Page = 0 with InfiniteScrolling still gives
		/// "OnePageAtATime", as does Page = 10 with any other mode.
		/// </summary>
		public string GetPagingMode()
		{
			if (Page > 0 && this.PagingMode == PagingMode.InfiniteScrolling)
			{
				return "InfiniteScrolling";
			}

			return "OnePageAtATime";
		}

		/// <summary>
		/// Every ScrollBar value other than Form maps to "Grid", so only an explicit Form choice
		/// yields "Form".
		/// </summary>
		public string GetScrollBar()
		{
			if (this.ScrollBar != ScrollBar.Form)
			{
				return "Grid";
			}

			return "Form";
		}


		[ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Gives null when there is no parent or the parent is not a BaseGridNode, so callers
			// must check the result.
			return Parent as BaseGridNode;
		}

		public override string InternalCaption
		{
			get
			{
				// With a layout set, the caption reads "Content (" + the object's name + ")", with
				// the name looked up in this node's KnowledgeBase. With no layout, the base
				// caption is used.
				if (DynamicLayout != null)
				{
					return String.Concat(@"Content (", DynamicLayout.GetName(this.KnowledgeBase), ")");
				}
				
				return base.InternalCaption;
			}
		}
		
		/// <summary>
		/// ReadOnly(true) only affects the property grid; code can still assign it through the
		/// setter below.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Child)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DynamicLayout"); }
			set
			{ 
				// The reference is stored first; then the recorded structure version is reset to
				// -1. This happens on every assignment, including null or the same reference.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		[ObjectDesigner.Interop.NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource 
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}
		
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference BaseTrn
		{
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
		}

        /// <summary>
        /// Column counts get their defaults from GetDefaultValue and are shown only when
        /// GetDynamicLayoutUsesResponsiveGrid returns true. The same rule holds for the next three
        /// sizes.
        /// </summary>
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        public Jalnora.Architecture.Common.Objects.KBObject BasedOnSDTObject 
        { 
            // Resolves the BasedOnSDT reference through this node's KnowledgeBase on each read;
            // nothing is cached.
            get { return KnowledgeBase.GetObjectFromReference(BasedOnSDT); }
        }

        /// <summary>
        /// IsVisibleProperty always reports this property as hidden, so it is only read and written
        /// by code.
        /// </summary>
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

	   /// <summary>
	   /// Decides by key: the paging keys go to the shared helper, the column keys follow the
	   /// responsive-grid check, and the three object references depend on the parent type. This
	   /// key is hidden, and any unknown key is visible.
	   /// </summary>
	   public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
	    {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GetDynamicLayoutUsesResponsiveGrid();

                case "DataProvider":
                case "BaseTrn":
                case "BasedOnSDT":
                    // The references are hidden when the parent is a LayoutGridNode. With no
                    // parent the type test is false, so they stay visible.
                    return (!(Parent is LayoutGridNode));

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                default:
                    return true;
            }
	    }

	    /// <summary>
	    /// Returns false only when the grid's custom properties contain an SflRender entry whose
	    /// Value is not "FlexGrid". A missing layout, no grid element, no custom-properties
	    /// attribute or no SflRender entry all give true.
	    /// </summary>
	    private bool GetDynamicLayoutUsesResponsiveGrid()
	    {
	        if (DynamicLayout != null)
	        {
	            // Reads the raw XML source of the referenced object's web form part; this chain
	            // assumes the reference resolves to an object that has such a part.
	            string source = DynamicLayout.GetObject(this.KnowledgeBase).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().Source;

                XmlDocument doc = new XmlDocument();
                // LoadXml throws XmlException on malformed text; nothing here catches it, so the
                // exception reaches whoever asked for visibility.
                doc.LoadXml(source);
	            // "//grid" picks the first grid element in document order, at any depth; later
	            // grids are ignored.
	            XmlNode grid = doc.SelectSingleNode("//grid");
	            XmlAttribute customProperties = grid == null ? null : grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

	            if (customProperties != null)
	            {
	                // The attribute's value is itself an XML document, so it is parsed separately
	                // below.
	                string elementCustomProperty = (string) customProperties.Value;

                    XmlDocument elementCustomPropertyDoc = new XmlDocument();
                    elementCustomPropertyDoc.LoadXml(elementCustomProperty);
                    // Matches a Name element whose text is exactly 'SflRender', case-sensitive.
                    // The matching Value is read from its parent property element.
                    XmlNode sflRender = elementCustomPropertyDoc.SelectSingleNode("//Property/Name[text()='SflRender']");
                    if (sflRender != null)
                    {
                        // For example, Value "FlexGrid" gives true and shows the column
                        // properties; "Classic" or an empty value gives false and hides them.
                        return XmlUtils.GetInnerText(sflRender.ParentNode.SelectSingleNode("./Value")) == "FlexGrid";
                    }
	            }
	        }

	        return true;
	    }

	    /// <summary>
	    /// Returns true when it supplies a default in value and false when it has none for the key.
	    /// The four column sizes map to the keys multi_columns_xs, _sm, _md and _lg, and always
	    /// report true.
	    /// </summary>
	    public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
	    {
	        // Cleared first so the out parameter is set on every path, including the default
	        // branch.
	        value = null;

	        switch (propertyName)
	        {
	            case "PageOptions":
	            case "PagingMode":
	            case "ScrollBar":
	            case "Page":
	                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
	                return true;

	            case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
	                return true;

                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
	                return true;

                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
	                return true;

                default:
	                // Unknown keys leave value null and return false, so the designer falls back
	                // to its own default handling.
	                return false;
	        }
	    }
	}
}
