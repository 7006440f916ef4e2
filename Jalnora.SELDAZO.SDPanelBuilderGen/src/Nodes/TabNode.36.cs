/*
 * Describes a tab in the panel designer and turns it into layout XML. Title, Image,
 * UnselectedImage and ResponsiveSizes live in the node's property bag, and GetDefaultValue fills
 * in Title and ResponsiveSizes when they are not set. GetLayout copies the first TabPage item from
 * the layout template and stamps it with fresh ids, this node's control names, its caption and its
 * images. It then fills the copy's first child table with content for the requested layout size.
 * GetCommands offers the grid and attribute commands for tab contents.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Layout;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Windows.Forms.Design;
using LanviRa.Resources;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDefAttribute("Tab", ControlType_Enum.Layout, ControlVisibilityType_Enum.SDLevelVisible, "Tab_{InternalName}", false)]
    [ControlDefAttribute("TabInnerTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.SDLevelVisible, "TabInnerTable_{InternalName}", false)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Falls back in order: a non-empty Title, then a non-empty InternalName, then the base
        /// caption. For example, an empty Title with InternalName "Details" gives "Details".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                {
                    if (string.IsNullOrEmpty(this.InternalName))
                    {
                        return (base.InternalCaption);
                    }

                    return this.InternalName;
                }

                return this.Title;
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { this.SetPropertyValue("Image", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { this.SetPropertyValue("UnselectedImage", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true only when a default was produced. Any property other than Title or
        /// ResponsiveSizes leaves value null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Title")
            {
                // Splits camel case only where a lowercase letter is followed by an uppercase one.
                // "OrderDetails" becomes "Order Details", but "HTMLView" stays unchanged.
                // Regex.Replace throws on a null InternalName.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }

            return (value != null);
        }

        /// <summary>
        /// Every property is reported visible, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// As an iterator, this builds new command instances on each enumeration.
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
            // The "//" prefix searches the whole owning document, not just below layoutRoot. Only
            // the first TabPage item in document order is used.
            XmlNode n = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (n == null)
            {
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
            }

            // The edits below go to this copy, so the template item in layoutRoot is left as it
            // was.
            n = (XmlNode)n.Clone();

            // En esta tabla defino los enabled y visible, el Id, y el itemControlName
            XmlNode tabInnerTableNode = n;
            // A new Guid is generated on each call, so every generated tab gets a distinct id.
            SDLayoutHelper.SetProperty(tabInnerTableNode, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(tabInnerTableNode, "itemControlName", this.GetControlNameFromId("Tab"));

            // Aqui es donde se modifica el caption y la imagen
            SDLayoutHelper.SetProperty(tabInnerTableNode, "caption", this.Title);

            SDLayoutHelper.SetProperty(tabInnerTableNode, "enabled", true);
            SDLayoutHelper.SetProperty(tabInnerTableNode, "visible", true);

            // The Image and UnselectedImage references are passed as they are, even when unset.
            SDLayoutHelper.SetProperty(tabInnerTableNode, "image", Image);
            SDLayoutHelper.SetProperty(tabInnerTableNode, "unselectedImage", UnselectedImage);

            // The tab page's first child node is treated as its inner table. A template without
            // one is rejected.
            XmlNode n2 = n.FirstChild;

            if (n2 == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
            }

            SDLayoutHelper.SetProperty(n2, "controlName", this.GetControlNameFromId("TabInnerTable"));
            SDLayoutHelper.SetProperty(n2, "id", Guid.NewGuid());
            // Replacing InnerXml discards whatever the template table held. Only the content
            // generated for ResponsiveSizes and this layout size remains.
            n2.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this);
            // The result is the whole edited copy, as a string.
            return n.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
