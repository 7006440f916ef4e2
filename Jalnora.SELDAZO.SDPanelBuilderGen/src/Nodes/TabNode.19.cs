/*
 * Defines the designer node for one tab page in a panel layout. Its title, images and responsive
 * sizes are kept in the node's property bag, and it supplies defaults for the title and sizes plus
 * commands that add grids or attributes. GetLayout finds a tab page template in the layout XML and
 * clones it. It then stamps new ids, control names, caption and images on the clone, fills the
 * clone's first child with table content for the requested layout size, and returns the result as
 * an XML string. A missing template or inner table raises SDPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Tab control container
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    //Tab page control container...
    [ControlDef("TabInnerTable", ControlType_Enum.Container,
        ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}")]
    [ControlDef("Tab", ControlType_Enum.Container,
        ControlVisibilityType_Enum.Both, "Tab_{InternalName}")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption 
        {
            get 
            {
                // An empty string counts the same as null, so the caption falls back from Title to
                // InternalName and then to the base caption.
                if (string.IsNullOrEmpty(this.Title))
                {
                    if (string.IsNullOrEmpty(this.InternalName))
                        return base.InternalCaption;
                    else
                        return this.InternalName;
                }
                else
                    return this.Title;
            }
        }

        /// <summary>
        /// When unset, the default comes from GetDefaultValue, which derives it from InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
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
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The helper computes the default sizes; the call reports success only when it
            // produced a non-null value.
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return value != null;
            }

            // Cleared here so every path below, including unknown property names, leaves the out
            // value null unless the title rule sets it.
            value = null;
            if (propertyName == "Title")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // "CustomerName" becomes "Customer Name", while "URLPath" stays unchanged because
                // no lowercase letter precedes an uppercase one.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return value != null;
            }
            return false;
        }

        /// <summary>
        /// No property of this node is ever hidden, whatever its name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }


        /// <summary>
        /// Yielded lazily in a fixed order, with new command instances created on each enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // A path starting with "//" searches the whole owning document from its root, not only
            // below layoutRoot, and returns the first match in document order.
            XmlNode tab = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            // The template is cloned before editing so the shared layout document stays untouched
            // and each call gets its own fresh ids.
            if (tab != null)
            {
                XmlNode container = null;

                //Clone Tab...
                tab = tab.Clone();

                //Tab...
                SDLayoutHelper.SetProperty(tab, "id", Guid.NewGuid());
                // The ids "Tab" and "TabInnerTable" match the ControlDef attributes declared on
                // this class.
                SDLayoutHelper.SetProperty(tab, "itemControlName", this.GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(tab, "caption", this.Title);
                SDLayoutHelper.SetProperty(tab, "enabled", true);
                SDLayoutHelper.SetProperty(tab, "visible", true);
                SDLayoutHelper.SetProperty(tab, "image", this.Image);
                SDLayoutHelper.SetProperty(tab, "unselectedImage", this.UnselectedImage);

                //Container...
                container = tab.FirstChild;
                // The template's first child must be the inner table that receives the tab's
                // content.
                if (container == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                // The container gets its own control name and a new id, separate from the tab's.
                SDLayoutHelper.SetProperty(container, "controlName", this.GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(container, "id", Guid.NewGuid());
                //Record...
                container.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
                // Only the modified clone is serialized; the original template node is never
                // changed.
                return tab.OuterXml;
            }
            else
            {
                // Raised when the layout document has no tab page template to clone.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 19978;
        }
    }
}
