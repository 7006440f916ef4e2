/*
 * Models a tab page in a panel designer and turns it into layout XML. Its four properties are read
 * and written by name through the base node's property store, and GetDefaultValue fills Title and
 * ResponsiveSizes when they have no value. GetLayout copies the first TabPage item in the layout
 * document and gives the copy new ids, this node's control names, its caption and its images. It
 * then fills the copy's first child with table content for the requested layout size. GetCommands
 * lists the add-grid and add-attributes commands offered on the node.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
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
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "TabInnerTable_{InternalName}", false)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "Tab_{InternalName}", false)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// GetDefaultValue below supplies Title's default by splitting InternalName wherever a
        /// lowercase letter meets an uppercase one.
        /// </summary>
        [NodePropertyDefinition][BaseDesignerNodeDefaultValueResolver("InternalName")] public string Title { get { return GetPropertyValue<string>("Title"); } set { SetPropertyValue("Title", value); } }
        [NodePropertyDefinition][KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))] public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { SetPropertyValue("Image", value); } }
        [NodePropertyDefinition][KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))] public KBObjectReference UnselectedImage { get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); } set { SetPropertyValue("UnselectedImage", value); } }
        
        [NodePropertyDefinition][BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")][BaseDesignerNodeVisibleResolver("OnParentChange")] public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

        public override string InternalCaption
        {
            get 
            {
                // Falls back from Title to InternalName to the base caption, and an empty string
                // counts as missing at each step.
                if (string.IsNullOrEmpty(Title))
                    return string.IsNullOrEmpty(InternalName)? base.InternalCaption:InternalName;
                else
                    return Title;
            }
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
                // Puts a space where a lowercase ASCII letter is followed by an uppercase one, so
                // "CustomerAddress" becomes "Customer Address" and "URLPath" stays unchanged.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");

            }

            // Any other property name leaves value null and returns false, which means there is no
            // default.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of this node is shown, whatever its name.
            return true;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // As an iterator, this creates new command instances on each enumeration, only as they
            // are consumed.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The leading "//" searches the whole document that layoutRoot belongs to, not only
            // its descendants, and only the first matching TabPage item serves as the template.
            System.Xml.XmlNode layoutItem = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (layoutItem == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            // The clone leaves the template in the layout document unchanged, so repeated calls
            // start from the same markup.
            layoutItem = layoutItem.Clone();

            // A new Guid on each call means two layouts generated for the same node never share an
            // id.
            SDLayoutHelper.SetProperty(layoutItem, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(layoutItem, "itemControlName", GetControlNameFromId("Tab"));
            SDLayoutHelper.SetProperty(layoutItem, "caption", this.Title);
            SDLayoutHelper.SetProperty(layoutItem, "enabled", true);
            SDLayoutHelper.SetProperty(layoutItem, "visible", true);
            SDLayoutHelper.SetProperty(layoutItem, "image", Image);
            SDLayoutHelper.SetProperty(layoutItem, "unselectedImage", UnselectedImage);

            // The first child of the TabPage item is treated as the tab's inner table, and its
            // existing content is replaced in full below.
            var innerTable = layoutItem.FirstChild;
            if (innerTable == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
            SDLayoutHelper.SetProperty(innerTable, "controlName", GetControlNameFromId("TabInnerTable"));

            SDLayoutHelper.SetProperty(innerTable, "id", Guid.NewGuid());
            // The table content depends on size s, this node's ResponsiveSizes and the form root's
            // grid scroll height map.
            innerTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

            return layoutItem.OuterXml;
        }

        public override int GetHelpPageId()
        {
            // This is a constant, so every tab node points to the same help page.
            return 19978;
        }
    }
}
