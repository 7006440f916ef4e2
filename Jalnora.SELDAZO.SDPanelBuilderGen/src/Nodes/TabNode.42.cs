/*
 * Describes a tab page in the panel designer and turns it into layout XML. Title, Image,
 * UnselectedImage and ResponsiveSizes are kept in the node's property bag. GetDefaultValue fills
 * Title from InternalName and fills ResponsiveSizes through SDLayoutHelper. GetLayout copies the
 * first TabPage item found in the layout document, applies these properties to the copy, and fills
 * its first child table with content built for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids "Tab" and "TabInnerTable" are the ones GetLayout passes to
    /// GetControlNameFromId when naming the tab item and its inner table.
    /// </summary>
    [NodeDefinition("Tab", false, @"LanviRa.Resources.Icons, Tab",typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription="ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Undefined, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Undefined, "Tab_{InternalName}", false)]
    public class TabNode :BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, ObjectDesigner.Commands.IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
				// Fallback order is Title, then InternalName, then the base caption, and an empty
				// string counts as missing at each step.
				if(string.IsNullOrEmpty(Title))
				{
					return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
				}
				return Title;
			}
        }

		/// <summary>
		/// The resolver attribute names InternalName, and GetDefaultValue derives the default title
		/// from that property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }	

		[KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]        
        public KBObjectReference Image
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Image");
            }
            set
            {
                SetPropertyValue("Image", value);
            }
		}		

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]        
        public KBObjectReference UnselectedImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("UnselectedImage");
            }
            set
            {
                SetPropertyValue("UnselectedImage", value);
            }
        }

		/// <summary>
		/// An unset value is filled in by GetDefaultValue through SDLayoutHelper's default for
		/// attribute sections.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced, so any other property name gives
        /// false with a null value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Title")
            {
				// A space goes between each lowercase letter and the capital that follows it, so
				// "OrderItems" becomes "Order Items"; consecutive capitals are left joined.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}			

			return value != null;
        }

        /// <summary>
        /// Every property of this node is shown, whatever its name.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Commands are yielded lazily in this order, with the three grid commands before the three
        /// attribute commands.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            // The XPath starts with "//", so it searches the whole document and takes the first
            // TabPage item at any depth.
            XmlNode layout = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            // Each pass either throws or returns, so the body runs once.
            while(true)
            {
                if (layout == null)
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
                // The template is cloned so layoutRoot stays unchanged, and new Guid ids keep
                // every generated tab distinct from the template and from other tabs.
                layout = (XmlNode)layout.Clone();
				SDLayoutHelper.SetProperty(layout, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(layout, "itemControlName", this.GetControlNameFromId("Tab"));

				SDLayoutHelper.SetProperty(layout, "caption", this.Title);

                SDLayoutHelper.SetProperty(layout, "enabled", true);
                SDLayoutHelper.SetProperty(layout, "visible", true);

				SDLayoutHelper.SetProperty(layout, "image", this.Image);
				SDLayoutHelper.SetProperty(layout, "unselectedImage", this.UnselectedImage);

                // The tab's first child node is taken as its inner table, and a tab with no
                // children raises the second exception.
                XmlNode innerTable = (XmlNode)layout.FirstChild;
                if (innerTable == null)
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
				SDLayoutHelper.SetProperty(innerTable, "controlName", this.GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(innerTable, "id", Guid.NewGuid());
				// Whatever the template table held is replaced with content generated for this
				// node's ResponsiveSizes at size s.
				innerTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
                return layout.OuterXml;
            }
		}

        /// <summary>
        /// This node always reports the same fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
	}
}
