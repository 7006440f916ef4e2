/*
 * Represents a tab in a panel layout designer and renders it into layout XML. Title, the selected
 * and unselected images and the responsive sizes are read and written through the node's property
 * bag, and GetDefaultValue supplies defaults for the title and sizes. GetLayout deep-clones the
 * first TabPage template item found in the layout root and gives it fresh ids, control names and
 * this node's values. It then replaces the clone's first child table content with content built
 * for the requested layout size.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.IEnumerableSupport;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using GXImage = Jalnora.Genexus.Common.Objects.Image;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// These two ids are the ones GetLayout passes to GetControlNameFromId, for the tab item and
    /// for its inner table.
    /// </summary>
    [ControlDef("Tab", ControlType_Enum.Web, ControlVisibilityType_Enum.AllNoPlaceHolders, "Tab_{InternalName}", false)]
    [ControlDef("TabInnerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.AllNoPlaceHolders, "TabInnerTable_{InternalName}", false)]

    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title", InternalNameVisible = true)]
    public class TabNode : BaseDesignerNode,  INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Falls back in order: Title if non-empty, else InternalName if non-empty, else the base
        /// caption.
        /// </summary>
        override public string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                {
                    if (string.IsNullOrEmpty(InternalName))
                    {
                        return base.InternalCaption;
                    }
                    return InternalName;
                }
                else
                    return Title;
            }
        }

        /// <summary>
        /// When no title is set, the default comes from GetDefaultValue, derived from InternalName.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(GXImage))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(GXImage))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue through the layout helper.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true only when a value was produced, so property names other than the two
        /// handled below report no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Title")
            {
                // Inserts a space wherever a lowercase letter is directly followed by an uppercase
                // one, so "CustomerInfo" becomes "Customer Info", while "ABCDef" has no such pair
                // and stays unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }

            return value != null;
        }

        /// <summary>
        /// Every property of this node is reported visible, whatever its name.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Yields the same six commands, lazily and in this order, on each enumeration.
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
            // The leading "//" searches the whole layout document, and only the first matching
            // item is used as a template.
            XmlNode node = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (node != null)
            {
                // The template is cloned so it stays unchanged and can serve every tab that is
                // rendered.
                node =  node.Clone() ;
                // A new Guid on each call means rendering the same tab twice yields different ids.
                SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(node, "itemControlName", GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(node, "caption", Title);
                SDLayoutHelper.SetProperty(node, "enabled", true);
                SDLayoutHelper.SetProperty(node, "visible", true);               


                SDLayoutHelper.SetProperty(node, "image", Image);
                SDLayoutHelper.SetProperty(node, "unselectedImage", UnselectedImage);

                // The template's first child is taken as the tab's inner table, and a template
                // with no children is rejected below.
                XmlNode tableNode = node.FirstChild ;

                if (tableNode == null)
                {
                    throw new Exception.SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                }

                SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tableNode, "id", Guid.NewGuid());
                // Whatever the template table held is replaced by content generated for layout
                // size s from this node's responsive sizes.
                tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
                return node.OuterXml;
      

            }         


             // Reached only when the layout root has no TabPage template item.
             throw new Exception.SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
