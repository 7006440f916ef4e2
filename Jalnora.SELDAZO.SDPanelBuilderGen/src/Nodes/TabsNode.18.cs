/*
 * Defines the designer node for a tabs layout control. It falls back to the base caption when no
 * internal name is set, and derives a default Caption by spacing the internal name. It builds its
 * layout XML by copying the first "Tabs" tab element found in the layout document. It then sets
 * that copy's attributes and fills it with the layouts of its TabNode children.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.TypeLayout, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name or bag.
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter meets an uppercase one, so
                // "MainTabs" becomes "Main Tabs", while "ABTest" stays unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                return true;
            }
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The "//" path searches the whole document and takes the first matching tab element.
            XmlNode xmlNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"" + "Tabs" + "\"]");

            if (xmlNode != null)
            {
                // Works on a copy, so the template inside layoutRoot stays unchanged for later
                // calls.
                xmlNode = xmlNode.Clone();

                // Each call stamps a new Guid, so repeated layouts get distinct ids.
                SDLayoutHelper.SetProperty(xmlNode, "id", Guid.NewGuid());

                SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("TabsControl"));

                SDLayoutHelper.SetProperty(xmlNode, "visible", true);

                SDLayoutHelper.SetProperty(xmlNode, "enabled", true);

                SDLayoutHelper.SetProperty(xmlNode, "invisibleMode", InvisibleMode);

                StringBuilder sbTabs = new StringBuilder();

                // Children are appended in the order returned, each given the same size and layout
                // root.
                foreach (var node in GetChildrenByType<TabNode>())
                {
                    sbTabs.Append(node.GetLayout(s, layoutRoot));
                }

                // Replaces any child content copied from the template, so the joined child layouts
                // must form valid XML.
                xmlNode.InnerXml = sbTabs.ToString();

                return xmlNode.OuterXml;
            }
            else
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
