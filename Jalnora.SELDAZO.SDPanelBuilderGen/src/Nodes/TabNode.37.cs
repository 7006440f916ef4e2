/*
 * Models a tab page in a panel designer: it holds the tab's title, images and responsive sizes,
 * supplies defaults for some of them, offers commands for adding grids and attributes, and renders
 * itself as layout XML. GetLayout copies a template item whose itemControlName is "TabPage" from
 * the given layout root. It then fills that copy from this node's properties and rebuilds the
 * copy's inner table for the requested layout size through SDLayoutHelper.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Tab" and "TabInnerTable" declared here are the ones GetLayout passes to
    /// GetControlNameFromId when naming the tab item and its inner table.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("TabInnerTable", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}")]
    [ControlDef("Tab", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Both, "Tab_{InternalName}")]

    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption
        {
            // The caption falls back in order: Title, then InternalName, then the base caption.
            // For example, an empty Title with InternalName "Orders" gives "Orders".
            get { return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName) : Title; }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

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
                // one, so "CustomerOrders" becomes "Customer Orders". Runs of capitals such as
                // "ABC" are left unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }

            // Returns false for any property other than the two handled above. It also returns
            // false when the helper yields null, leaving value null.
            return (value != null);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name or the bag's contents.
            return true;
        }

        /// <summary>
        /// Six commands are yielded lazily, in this fixed order.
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
            // The leading "//" searches the whole document that layoutRoot belongs to, not only
            // its children, and the first match is taken.
            XmlNode item = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (item != null)
            {
                // Working on a clone leaves the template in layoutRoot unchanged, so it can be
                // matched again on later calls.
                item = item.Clone();

                // A new GUID is assigned on every call, so rendering the same tab twice gives two
                // different ids.
                SDLayoutHelper.SetProperty(item, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(item, "itemControlName", GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(item, "caption", Title);
                SDLayoutHelper.SetProperty(item, "enabled", true);
                SDLayoutHelper.SetProperty(item, "visible", true);
                SDLayoutHelper.SetProperty(item, "image", Image);
                SDLayoutHelper.SetProperty(item, "unselectedImage", UnselectedImage);

                // The template's first child is treated as the tab's inner table, and the
                // exception below is thrown when it has none.
                XmlNode table = item.FirstChild;

                if (table != null)
                {
                    SDLayoutHelper.SetProperty(table, "controlName", GetControlNameFromId("TabInnerTable"));
                    SDLayoutHelper.SetProperty(table, "id", Guid.NewGuid());

                    // Replaces the table's entire inner content with the helper's output for this
                    // node's ResponsiveSizes at size s.
                    table.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
                }
                else
                {
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                }

                // The rendered item is returned as a string and is not inserted back into
                // layoutRoot.
                return item.OuterXml;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
