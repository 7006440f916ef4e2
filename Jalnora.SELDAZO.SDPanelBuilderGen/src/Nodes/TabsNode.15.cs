/*
 * Describes a tabs container node in the panel designer. Its caption falls back to the base
 * caption when InternalName is empty, and InvisibleMode is read from and written to the node's
 * property bag. The node supplies a default Caption derived from InternalName. It builds layout
 * XML by cloning a template tab element, stamping fresh attributes on it, and filling it with the
 * layouts of its TabNode children.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.Webtab, ControlVisibilityType_Enum.NotExternalNode, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                return base.InternalCaption;
            }
        }

        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name.
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one, so "MainTabsArea" becomes "Main Tabs Area", while "ABCTabs"
                    // stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                default:
                    // False tells the caller this node supplies no default for any other property.
                    value = null;
                    return false;
            }
        }


        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading "//" makes XPath search the whole document, not just below layoutRoot,
            // and only the first matching tab element is used.
            XmlNode tab = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (tab == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
            }
            // Cloning keeps the template in layoutRoot unchanged so repeated calls each start from
            // it.
            tab = tab.Clone();

            SDLayoutHelper.SetProperty(tab, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(tab, "controlName", GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(tab, "visible", true);
            SDLayoutHelper.SetProperty(tab, "enabled", true);
            SDLayoutHelper.SetProperty(tab, "invisibleMode", InvisibleMode);

            StringBuilder strBuider = new StringBuilder();
            foreach (TabNode tabNode in GetChildrenByType<TabNode>())
            {
                strBuider.Append(tabNode.GetLayout(s, layoutRoot));
            }

            // Setting InnerXml replaces whatever children the template had with the concatenated
            // child tab layouts, in the order GetChildrenByType returns them.
            tab.InnerXml = strBuider.ToString();
            return tab.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
