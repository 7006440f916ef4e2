/*
 * Design-time node for a layout's content area. Every property is kept in the node's property bag
 * through GetPropertyValue and SetPropertyValue, keyed by Tokens. IsVisibleProperty decides which
 * of these properties the property grid shows, and GetDefaultValue supplies their defaults. Paging
 * properties are passed to ContentPagePropertiesBasicFunctions, while the four column counts are
 * shown only when the referenced dynamic layout's grid renders as FlexGrid. Assigning
 * DynamicLayout also resets the stored LastDynamicLayoutStructureVersionNumber.
 */
using System;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Navigator;
using Jalnora.SELDAZO.ObjectDesigner.Navigator.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Categories;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Architecture.Common.Services;
using System.Windows.Forms;
using Artech.Common.Util;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Navigator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout",
	ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Both, ControlVisibilityType_Enum.FormProcedure, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.FormProcedure, "{InternalName}_SDT", true)]
    partial class LayoutContentNode : BaseDesignerNode,
										IGetCommands,
										IDynamicMethodsGenerator,
										IMethodsGenerator,
										IVariablesGenerator,
										IDynamicVariablesGenerator,
										INodeIsVisibleProperty,
										IAbstractWebFormGenerator,
										ILayoutContent,
										ICanDeleteChildNode,
										INodeGetDefaultValue,
                                        IContentPageProperties
	{

        #region IContentPageProperties Members

        /// <summary>
        /// Rows per page, stored under Tokens.Page; its visibility and default are both handed to
        /// ContentPagePropertiesBasicFunctions by IsVisibleProperty and GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        public Int32 Page
        {
            get { return GetPropertyValue<Int32>(Tokens.Page); }
            set { SetPropertyValue(Tokens.Page, value); }
        }

        /// <summary>
        /// Stored under Tokens.PagingMode; like Page, its visibility and default come from
        /// ContentPagePropertiesBasicFunctions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver(Tokens.Page)]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>(Tokens.PagingMode); }
            set { SetPropertyValue(Tokens.PagingMode, value); }
        }


        /// <summary>
        /// Stored under Tokens.ScrollBar; it is handled in the same switch cases as Page and
        /// PagingMode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver(Tokens.PagingMode)]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>(Tokens.ScrollBar); }
            set { SetPropertyValue(Tokens.ScrollBar, value); }
        }
        
        /// <summary>
        /// The node itself is passed to the shared helper, so the text is computed from this node's
        /// current property values.
        /// </summary>
        public string GetPagingMode()
        {
            return ContentPagePropertiesBasicFunctions.GetPagingMode(this);
        }

        /// <summary>
        /// Like GetPagingMode, this hands the whole node to the shared helper.
        /// </summary>
        public string GetScrollBar()
        {
            return ContentPagePropertiesBasicFunctions.GetScrollBar(this);
        }
        #endregion


		#region IAbstractLayoutPattern: PageOptions

		/// <summary>
		/// Stored under Tokens.PageOptions; it falls in the same paging group in IsVisibleProperty
		/// and GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:" + Tokens.PagingMode)]
        public string PageOptions
		{
			get { return GetPropertyValue<string>(Tokens.PageOptions); }
			set { SetPropertyValue(Tokens.PageOptions, value); }
		}

        #endregion	
				
		public BaseGridNode GetParentBaseGridNode()
		{
			// The "as" cast yields null when the parent is missing or is not a BaseGridNode, so
			// callers must check for null.
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// return layout content name and dynamic layout reference
		/// </summary>
		public override string InternalCaption
		{
			// With a layout reference set, the caption embeds the referenced object's name; a
			// layout named Orders gives "Content (Orders)". Without one, the base caption is used.
			get
			{
				if (DynamicLayout != null)
				{
					string caption = String.Format("Content ({0})", DynamicLayout.Name);

					return caption;
				}
				return base.InternalCaption;
			}
		}

        #region IDynamicLayout: DynamicLayout

		/// <summary>
		/// Weak reference to a WebPanel whose web form is read by
		/// GetDynamicLayoutUsesResponsiveGrid; it is read-only in the property grid.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak)]
		[ReadOnly(true)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>(Tokens.DynamicLayout); }
			set 
			{ 
				// The reference is stored first, and then the structure version is reset in the
				// same setter.
				SetPropertyValue(Tokens.DynamicLayout, value);
				// Writing -1 means that a version recorded for the previously referenced layout is
				// not carried over to the new one.
				SetPropertyValue(Tokens.LastDynamicLayoutStructureVersionNumber, -1); 
			}
		}

		#endregion

		#region IDynamicLayout: DefaultSource

		/// <summary>
		/// Not listed in IsVisibleProperty or GetDefaultValue, so it is always visible and gets no
		/// default from this node.
		/// </summary>
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(Tokens.DefaultSource); }
			set { SetPropertyValue(Tokens.DefaultSource, value); }
		}

		#endregion

        #region IDynamicLayout: BaseTrn

		/// <summary>
		/// Gets or sets the base trn environment.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver(Tokens.OnParentChange)]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>(Tokens.BaseTrn); }
			set { SetPropertyValue(Tokens.BaseTrn, value); }
		}

		#endregion

        #region IDynamicLayout: ColumnExtraSmall

		/// <summary>
		/// Each column count is visible only when GetDynamicLayoutUsesResponsiveGrid returns true.
		/// Its default comes from GetColumnsForScreenSize with the keyword for its screen size.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(Tokens.ColumnsExtraSmall); }
			set { SetPropertyValue(Tokens.ColumnsExtraSmall, value); }
		}
        #endregion		

        #region IDynamicLayout: ColumnSmall

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(Tokens.ColumnsSmall); }
			set { SetPropertyValue(Tokens.ColumnsSmall, value); }
		}
		#endregion

        #region IDynamicLayout: ColumnsMedium

		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(Tokens.ColumnsMedium); }
			set { SetPropertyValue(Tokens.ColumnsMedium, value); }
		}
		#endregion

        #region IDynamicLayout: ColumnsLarge

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(Tokens.ColumnsLarge); }
			set { SetPropertyValue(Tokens.ColumnsLarge, value); }
		}
        #endregion

        #region IDynamicLayout: DataProvider
        /// <summary>
        /// Hidden under a LayoutGridNode parent, the same as BaseTrn and BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver(Tokens.OnParentChange)]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>(Tokens.DataProvider); }
            set { SetPropertyValue(Tokens.DataProvider, value); }
        }
        #endregion

        #region IDynamicLayout: BasedOnSDT

        /// <summary>
        /// Same visibility and default rules as BaseTrn and DataProvider.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeVisibleResolver(Tokens.OnParentChange)]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(Tokens.BasedOnSDT); }
            set { SetPropertyValue(Tokens.BasedOnSDT, value); }
        }

        #endregion

        #region IDynamicLayout: LastDynamicLayoutStructureVersionNumber

        /// <summary>
        /// Always hidden from the grid and without a default; it is reset to -1 whenever
        /// DynamicLayout is assigned.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(Tokens.LastDynamicLayoutStructureVersionNumber); }
            set { SetPropertyValue(Tokens.LastDynamicLayoutStructureVersionNumber, value); }
        }

        #endregion

        /// <summary>
        /// Any property not named in the switch falls through to the final return and stays
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case Tokens.ColumnsSmall:
                case Tokens.ColumnsMedium:
                case Tokens.ColumnsExtraSmall:
                case Tokens.ColumnsLarge:

                    // The four column counts share one check against the referenced layout's form.
                    return GetDynamicLayoutUsesResponsiveGrid();
                case Tokens.BaseTrn:
                case Tokens.DataProvider:
                case Tokens.BasedOnSDT:
				        // BaseTrn, DataProvider and BasedOnSDT are hidden when the parent is a
				        // LayoutGridNode and shown under any other parent.
				        return !(Parent is LayoutGridNode);

                case Tokens.LastDynamicLayoutStructureVersionNumber:

                    return false;

                case Tokens.Page:
                case Tokens.PagingMode:
                case Tokens.PageOptions:
                case Tokens.ScrollBar:
                    // Paging visibility depends on the other paging values, so the helper receives
                    // both the property name and the node.
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);


            }
            return true;
        }

        /// <summary>
        /// Answers true unless the layout's first grid explicitly declares an SflRender value other
        /// than "FlexGrid". Each missing piece along the way, such as the reference, the grid
        /// element, the attribute or the property, ends with true. A Value of "FlexGrid" gives
        /// true, and any other text gives false.
        /// </summary>
        private bool GetDynamicLayoutUsesResponsiveGrid()
        {
            if (DynamicLayout != null)
            {
                string xml;

                XmlNode sflRenderDynProp;

                // The weak reference is resolved to its KBObject, and that object's WebFormPart
                // supplies the form definition.
                WebFormPart wfp = (WebFormPart)(DynamicLayout.GetWeakBinding().KBObject.Get<WebFormPart>());

                // The expanded form is turned into text and parsed as XML so it can be queried
                // with XPath.
                xml = wfp.Expanded.ToString();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                // Only the first grid element in the expanded form is inspected. If the form has
                // no grid element, the column counts stay visible.
                XmlNode gridNode = doc.SelectSingleNode("//grid");
                if (gridNode == null)
                {
                    return true;
                }
                XmlAttribute att = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (att == null)
                {
                    return true;
                }

                // The attribute's value is itself an XML document, and it is parsed on its own
                // below.
                xml = att.Value;

                XmlDocument doc1 = new XmlDocument();
                doc1.LoadXml(xml);

                // Selects the Name element whose text is exactly SflRender; its parent Property
                // element holds the matching Value.
                sflRenderDynProp = doc1.SelectSingleNode("//Property/Name[text()='SflRender']");

                if (sflRenderDynProp == null)
                {
                    return true;
                }

                // The comparison is an exact, case-sensitive string match on the Value element's
                // text.
                return (sflRenderDynProp.ParentNode.SelectSingleNode("./Value").InnerText == "FlexGrid");
            }
            // With no layout referenced, the column counts stay visible.
            return true;
        }

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returning true means that value holds a default; returning false means the property has
        /// none and value is null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case Tokens.DataProvider:
                case Tokens.BaseTrn:
                case Tokens.BasedOnSDT:
                case Tokens.LastDynamicLayoutStructureVersionNumber:
                    // The object references and the structure version never get a default here.
                    value = null;
                    return false;
                case Tokens.Page:
                case Tokens.PagingMode:
                case Tokens.PageOptions:
                case Tokens.ScrollBar:

                    // The paging defaults come from the helper, which sets both the result and the
                    // value.
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                case Tokens.ColumnsExtraSmall:
                    // Each column count asks GetColumnsForScreenSize with its own keyword, such as
                    // xs for extra small and sm for small; lg and md follow below.
                    value = GetColumnsForScreenSize(Keywords.multi_columns_xs);
                    return true;
                case Tokens.ColumnsSmall:
                    value = GetColumnsForScreenSize(Keywords.multi_columns_sm);
                    return true;
                case Tokens.ColumnsLarge:
                    value = GetColumnsForScreenSize(Keywords.multi_columns_lg);
                    return true;
                case Tokens.ColumnsMedium:
                    value = GetColumnsForScreenSize(Keywords.multi_columns_md);
                    return true;
            }
            // Properties not named in the switch get no default.
            value = null;
            return false;
        }
        #endregion

    }
}
