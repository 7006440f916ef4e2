/*
 * Defines a tab in a panel designer. It stores its title, images and responsive sizes as node
 * properties, supplies defaults for some of them, and offers commands that add grids and
 * attributes. GetLayout finds the first TabPage item in the layout document and clones it. It
 * stamps fresh ids and this node's values on the clone and on the clone's first child, then fills
 * that child with table content built for the requested layout size. The clone's XML is returned
 * as text, and the source document is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using System.Xml.Serialization;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using System.Text.RegularExpressions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetLayout passes the names "Tab" and "TabInnerTable" declared here to GetControlNameFromId,
    /// for the page item and for its inner table.
    /// </summary>
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Tab_{InternalName}",false)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]

    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // The caption falls back from Title to InternalName and then to the base caption.
                // An empty string counts as missing at each step.
                if (string.IsNullOrEmpty(Title))
                    return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
                return Title;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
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
        
        /// <summary>
        /// GetDefaultValue supplies the default through SDLayoutHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                case "Title":
                    {
                        // Puts a space between each lowercase letter and the capital that follows
                        // it, so "CustomerInfo" becomes "Customer Info". Runs of capitals are not
                        // split: "ABCTab" stays as it is. A null InternalName makes Regex.Replace
                        // throw.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        break;
                    }
                default:
                    {
                        value = null;
                        break;
                    }
            }

            // Returns true only when a default was produced. Unknown names, or a null from the
            // helper, give false with value set to null.
            return (value != null);
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            // Every property is reported visible, whatever its name.
            return true;
        }

        #endregion

        #region IGetCommands Members
        /// <summary>
        /// The commands are yielded lazily in this fixed order, and each enumeration creates new
        /// command instances.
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

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading "//" searches the whole owner document, not just the nodes under
            // layoutRoot. Only the first matching item is used as the template.
            XmlNode tabPage = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (tabPage != null)
            {
                // XmlNode.Clone copies the item and its children, so the shared template is not
                // changed and can be reused for other tabs.
                XmlNode tabPageClone = (XmlNode)tabPage.Clone();
                // A new Guid keeps this tab's id distinct from the template's id and from other
                // generated tabs.
                tabPageClone.SetProperty("id", Guid.NewGuid());
                tabPageClone.SetProperty("itemControlName", this.GetControlNameFromId("Tab"));
                tabPageClone.SetProperty("caption", Title);
                tabPageClone.SetProperty("enabled", true);
                tabPageClone.SetProperty("visible", true);
                tabPageClone.SetProperty("image", Image);
                tabPageClone.SetProperty("unselectedImage", UnselectedImage);

                // The template's first child is taken as the container for the tab's inner table.
                XmlNode firstChild = tabPageClone.FirstChild;
                if (firstChild != null)
                {
                    firstChild.SetProperty("controlName", this.GetControlNameFromId("TabInnerTable"));
                    firstChild.SetProperty("id", Guid.NewGuid());
                    // Setting InnerXml discards whatever the template table held and replaces it
                    // with content for layout size s.
                    firstChild.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);
                    return tabPageClone.OuterXml;
                }
                else
                {
                    // A TabPage item with no child cannot hold the tab's table, so layout fails.
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                }
            }

            // Reached only when the layout has no TabPage item at all.
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int  GetHelpPageId()
        {
 	         return 19978;
        }
    }
}
