/*
 * Defines a tabs layout designer node. It exposes an invisible-mode property and derives a default
 * caption from the internal name. It renders layout by cloning a tab template from the layout
 * document and giving the copy new id, name and state attributes. The copy is then filled with the
 * markup of its tab children. Layout generation throws when the document has no such template.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers.Reflection;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.LayoutManager, visibilityType: ControlVisibilityType_Enum.None, visibilityFuncDefault: "Tabs_{InternalName}")]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")] 
    public class TabsNode : BaseDesignerNode, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null internal name falls back to the base caption.
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }


        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }


        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Every property is shown, whatever its name or the bag's contents.
            return true;              
        }

        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Only "Caption" gets a default; any other name yields false with a null value.
            switch (propertyName)
            {
                case "Caption":
                    // Splits each lowercase-then-uppercase pair with a space, so "MainTabs"
                    // becomes "Main Tabs" while "ABTabs" stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                default:
                    break;
            }
            value = null;
            return false;
        }
        #endregion


        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading "//" searches the whole document and takes only the first tab whose
            // controlName is exactly "Tabs".
            XmlNode tabsNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (tabsNode != null)
            {
                // Working on a clone leaves the template intact, so every call starts from the
                // same element.
                tabsNode = tabsNode.Clone();

                // A fresh GUID per call keeps separately generated layouts from sharing an id.
                SDLayoutHelper.SetProperty(tabsNode, "id", System.Guid.NewGuid());
                SDLayoutHelper.SetProperty(tabsNode, "controlName", this.GetControlNameFromId("TabsControl"));
                SDLayoutHelper.SetProperty(tabsNode, "visible", true);
                SDLayoutHelper.SetProperty(tabsNode, "enabled", true);
                SDLayoutHelper.SetProperty(tabsNode, "invisibleMode", this.InvisibleMode);

                StringBuilder sb = new StringBuilder();


                foreach (TabNode n in this.GetChildrenByType<TabNode>())
                {
                    sb.Append(n.GetLayout(s, layoutRoot));
                }

                
                // Assigning InnerXml replaces any children the template carried; the joined
                // fragments must parse as XML content or this throws.
                tabsNode.InnerXml = sb.ToString();

                return tabsNode.OuterXml;
            }
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
        }
        public override int GetHelpPageId()
        {
            return 19924;
        }

        #endregion
    }
}
