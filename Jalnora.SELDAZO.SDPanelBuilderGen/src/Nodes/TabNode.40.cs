/*
 * Represents a tab in a panel designer and produces its layout XML. Title, Image, UnselectedImage
 * and ResponsiveSizes are stored in the node's property bag, and GetDefaultValue fills in Title
 * and ResponsiveSizes when they are unset. GetLayout finds the first TabPage item anywhere in the
 * layout document and copies it. It then writes this node's caption, images, ids and control names
 * onto the copy and replaces the copy's first child with generated table content for the requested
 * layout size. GetCommands offers the grid and attribute commands that can be run on the tab.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Tab" and "TabInnerTable" declared here are the ones GetLayout passes to
    /// GetControlNameFromId for the tab item and its inner table.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("TabInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Author, "TabInnerTable_{InternalName}")]
    [ControlDef("Tab", ControlType_Enum.Group, ControlVisibilityType_Enum.Author, "Tab_{InternalName}")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Class caption
        /// </summary>
        public override string InternalCaption
        {
            // Falls back in order: Title if non-empty, then InternalName if non-empty, then the
            // base caption.
            get { return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty(InternalName) ? (string)base.InternalCaption : InternalName) : Title; }
        }

        #region Properties

        /// <summary>
        /// Title property 
        /// ctype property
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Image property. 
        /// ctype property
        /// </summary>
        [NodePropertyDefinition(),
         KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// UnselectedImage property. 
        /// ctype property
        /// </summary>
        [NodePropertyDefinition(),
         KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        /// <summary>
        /// ResponsiveSizes property 
        /// ctype property
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange"),
        BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"),
         NodePropertyDefinition]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    // Puts a space between each lowercase letter and the uppercase letter after
                    // it, so "CustomerInfo" becomes "Customer Info".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    break;

            }
            // Reports true only when a default was produced, so unknown property names and null
            // results both return false.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of this node is visible, whatever its name or the bag's contents.
            return true;
        }

        #region IGetCommands Members

        /// <summary>
        /// Yields the six commands lazily, in the same order on each enumeration, creating new
        /// instances each time.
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

        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The leading "//" makes the XPath search the whole document that contains layoutRoot,
            // not only its descendants, and only the first match is used.
            XmlNode tabPageControl = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (tabPageControl != null)
            {
                // Clone copies the node and its children, so the template in the layout document
                // is never modified and each call starts from an untouched copy.
                tabPageControl = tabPageControl.Clone();
                SDLayoutHelper.SetProperty(tabPageControl, "caption", Title);
                SDLayoutHelper.SetProperty(tabPageControl, "image", Image);
                SDLayoutHelper.SetProperty(tabPageControl, "unselectedImage", UnselectedImage);
                SDLayoutHelper.SetProperty(tabPageControl, "visible", true);
                SDLayoutHelper.SetProperty(tabPageControl, "enabled", true);
                SDLayoutHelper.SetProperty(tabPageControl, "itemControlName", GetControlNameFromId("Tab"));
                // A new Guid is generated on every call, so two layouts built from the same node
                // carry different ids.
                SDLayoutHelper.SetProperty(tabPageControl, "id", Guid.NewGuid());

                // The template's first child is taken to be the tab's inner table. A template with
                // no children cannot be filled, so the call throws.
                XmlNode content = tabPageControl.FirstChild;
                if (content == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                SDLayoutHelper.SetProperty(content, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(content, "id", Guid.NewGuid());
                // Replacing InnerXml discards whatever the template's inner table held and
                // substitutes rows built from ResponsiveSizes for layout size s.
                content.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this);

                // Only the modified copy is serialized, and layoutRoot is left as it was.
                return tabPageControl.OuterXml;
            }
            else
            {
                // Without a TabPage template in the layout, no tab markup can be built.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }

        #endregion

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19978;
        }
    }

}
