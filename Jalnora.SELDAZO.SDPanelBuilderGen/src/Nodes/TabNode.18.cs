/*
 * Defines the designer node for one tab page of a panel. It keeps a title, a selected image, an
 * unselected image and responsive sizes as stored properties, and it supplies defaults for the
 * title and the sizes. Layout generation finds a TabPage template in the layout XML and clones it.
 * It then fills in the clone's caption, images and flags, and rebuilds the clone's inner table for
 * the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

using LanviRa.Resources;

using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Tab" and "TabInnerTable" declared here are the ones GetLayout passes to
    /// GetControlNameFromId to name the outer item and its inner table.
    /// </summary>
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Only_Designer_VisualData, "TabInnerTable_{InternalName}", false)]
    [NodeDefinition("Tab", false,
        "LanviRa.Resources.Icons, Tab",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName:Title")]

    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Only_Designer_VisualData, "Tab_{InternalName}", false)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Falls back from Title to InternalName, then to the base caption. For example, an empty
        /// Title with InternalName "Details" shows "Details".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(Title))
                {
                    if (String.IsNullOrEmpty(InternalName))
                        return base.InternalCaption;
                    else
                        return InternalName;
                }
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

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true only when a default was produced. Unlisted property names get null and
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one, so "CustomerDetails" becomes "Customer Details". If
                    // InternalName is null, Regex.Replace throws ArgumentNullException.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Reports every property as visible, whatever the name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Yields the commands lazily in this fixed order, creating new instances on each
        /// enumeration.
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

        /// <summary>
        /// Requires the layout to hold a TabPage item that has a child; otherwise it throws
        /// SDPanelDesignerException. It returns the outer XML of an edited clone, so the template
        /// in layoutRoot is not changed.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The "//" XPath searches the whole owning document, not just below layoutRoot, and
            // takes the first match in document order.
            XmlNode layoutNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            XmlNode instanceRoot;
            if (layoutNode != null)
            {
                // XmlNode.Clone is a deep copy, so the template's children come along and the
                // template stays reusable for other tabs.
                layoutNode = layoutNode.Clone();
                // A new GUID is assigned so that each generated tab gets its own id, even though
                // all tabs share one template.
                SDLayoutHelper.SetProperty(layoutNode, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(layoutNode, "itemControlName", GetControlNameFromId("Tab"));
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }

            SDLayoutHelper.SetProperty(layoutNode, "caption", Title);
            SDLayoutHelper.SetProperty(layoutNode, "enabled", true);
            SDLayoutHelper.SetProperty(layoutNode, "visible", true);
            SDLayoutHelper.SetProperty(layoutNode, "image", Image);
            SDLayoutHelper.SetProperty(layoutNode, "unselectedImage", UnselectedImage);

            // The clone's first child is treated as the tab's inner table.
            instanceRoot = layoutNode.FirstChild;
            if (instanceRoot == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
            }
            else
            {
                SDLayoutHelper.SetProperty(instanceRoot, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(instanceRoot, "id", Guid.NewGuid());
                // Replaces the table's whole inner XML with content built from ResponsiveSizes for
                // size s. FormDesignerPart.RootElement must be an SDForm, or the as-cast yields
                // null and the call throws NullReferenceException.
                instanceRoot.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            }

            return layoutNode.OuterXml;
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
