/*
 * Models one tab page of a panel design and turns it into layout XML. Title, Image,
 * UnselectedImage and ResponsiveSizes are kept in the node's property bag through GetPropertyValue
 * and SetPropertyValue. GetDefaultValue supplies the starting Title and ResponsiveSizes. GetLayout
 * reads those values to fill a copy of the TabPage template item found in the layout document. The
 * inner table of that copy is then rebuilt for the requested layout size.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.AutoGen, IDPattern = "TabInnerTable_{InternalName}")]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("Tab", ControlType_Enum.Group, ControlVisibilityType_Enum.AutoGen, IDPattern = "Tab_{InternalName}")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {

        /// <summary>
        /// The caption falls back in order: Title if set, else InternalName, else the base caption,
        /// so a node with neither still shows something.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                {
                    if (string.IsNullOrEmpty(this.InternalName))
                        return base.InternalCaption;

                    return this.InternalName;
                }
                else
                {
                    return this.Title;
                }
            }
        }

 

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return (GetPropertyValue<string>("Title")); }
            set { SetPropertyValue("Title", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference Image
        {
            get { return (GetPropertyValue<KBObjectReference>("Image")); }
            set { SetPropertyValue("Image", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference UnselectedImage
        {
            get { return (GetPropertyValue<KBObjectReference>("UnselectedImage")); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return (GetPropertyValue<ResponsiveSizes>("ResponsiveSizes")); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                // Puts a space wherever a lowercase letter is followed by an uppercase one, so an
                // InternalName of "CustomerInfo" yields the Title "Customer Info".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The default responsive sizes are worked out from this node by the shared layout
                // helper.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }

            // True only when a default was produced, so any property name other than Title and
            // ResponsiveSizes reports no default.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible whatever its name or bag contents.
            return true;
        }

        /// <summary>
        /// Each enumeration yields new command instances, in this fixed order.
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

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // A leading "//" in XPath searches the whole document that layoutRoot belongs to, not
            // just its subtree, and only the first TabPage item found is used.
            XmlNode node = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (node != null)
            {
                // The template is cloned so the shared layout document is never modified and each
                // call starts from the untouched template.
                node = (XmlNode)node.Clone();

                // A new Guid on each call gives every generated tab a distinct id even when the
                // same template is reused.
                SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(node, "itemControlName", this.GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(node, "caption", Title);
                SDLayoutHelper.SetProperty(node, "enabled", true);
                SDLayoutHelper.SetProperty(node, "visible", true);
                SDLayoutHelper.SetProperty(node, "image", Image);
                SDLayoutHelper.SetProperty(node, "unselectedImage", UnselectedImage);

                // The first child of the tab item is taken as its inner table; without it the
                // layout cannot be built and an exception is thrown.
                XmlNode tableNode = node.FirstChild;
                if (tableNode == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tableNode, "id", Guid.NewGuid());
                // Replaces everything inside the inner table with the content generated for layout
                // size s, passing the form's grid scroll-height map.
                tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, 
                    null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

                // Only the markup of the filled clone is returned; the caller must insert it where
                // it is needed.
                return node.OuterXml;
            }
            else
            {
                // Thrown when the layout document has no TabPage item to use as a template.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
