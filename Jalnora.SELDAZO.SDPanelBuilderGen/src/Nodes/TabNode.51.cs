/*
 * Designer node for a tab page in a panel layout. Title, selected and unselected images and
 * responsive sizes are stored as node properties, and GetDefaultValue supplies defaults for the
 * title and sizes. GetCommands offers grid and attribute commands. GetLayout copies the TabPage
 * item found in the layout XML, stamps the copy with fresh ids and this node's properties, and
 * fills its first child with table content built for the requested layout size.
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Tab" and "TabInnerTable" that GetLayout passes to GetControlNameFromId match the
    /// two ControlDef entries declared here.
    /// </summary>
    [ControlDef("TabInnerTable", ControlType_Enum.OtherControl, ControlVisibilityType_Enum.HiddenToUser, "TabInnerTable_{InternalName}", false)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("Tab", ControlType_Enum.OtherControl, ControlVisibilityType_Enum.HiddenToUser, "Tab_{InternalName}", false)]
    public class TabNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
        INodeIsVisibleProperty,
        ISDLayoutGenerator,
        INodeGetDefaultValue,
        IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // The caption falls back in order: Title, then InternalName, then the base
                // caption. An empty string counts as missing at each step.
                if (String.IsNullOrEmpty(Title))
                {
                    if (String.IsNullOrEmpty(InternalName))
                        return base.InternalCaption;
                    else
                        return InternalName;
                }
                else
                {
                    return Title;
                }
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                // Inserts a space wherever a lowercase letter is directly followed by an uppercase
                // one, so "OrderDetails" becomes "Order Details". Runs of capitals such as
                // "ABTest" are left unchanged.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }
            // Only Title and ResponsiveSizes can produce a default. Any other property, or a
            // computed null, reports that no default exists.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is visible, whatever its name or the bag's contents.
            return true;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The iterator runs lazily and creates new command instances on each enumeration. Grid
            // commands come first, then attribute commands.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// Clones the TabPage item of the layout and fills its first child table with the node's content.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Because the XPath starts with "//", it searches the whole document that owns
            // layoutRoot, not just its subtree. The first TabPage item in document order is taken
            // as the template.
            XmlNode layout = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (layout != null)
            {
                // XmlNode.Clone makes a deep copy, so the shared template in layoutRoot is never
                // modified and can be reused for every tab.
                layout = layout.Clone();
                // A new Guid is set here and again on the inner table, so each generated tab and
                // its table get distinct ids.
                SDLayoutHelper.SetProperty(layout, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(layout, "itemControlName", GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(layout, "caption", this.Title);
                SDLayoutHelper.SetProperty(layout, "enabled", true);
                SDLayoutHelper.SetProperty(layout, "visible", true);
                SDLayoutHelper.SetProperty(layout, "image", this.Image);
                SDLayoutHelper.SetProperty(layout, "unselectedImage", this.UnselectedImage);

                // The first child node of the copied item is treated as the tab's inner table. If
                // the item has no children, no inner table exists to fill, so an exception is
                // thrown.
                var well = layout.FirstChild;
                if (well == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables); // Layout does not contain these controls

                SDLayoutHelper.SetProperty(well, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(well, "id", Guid.NewGuid());

                // Replaces all of the template table's inner content with rows generated for this
                // node's responsive sizes at layout size s.
                well.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
                return layout.OuterXml;
            }
            else
            {
                // A layout XML without any TabPage item cannot render a tab, so generation stops
                // here with an exception.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls); // Layout does not contain these controls
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
