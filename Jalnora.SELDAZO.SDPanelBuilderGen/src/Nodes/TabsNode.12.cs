/*
 * Defines the designer node for a tab container: it keeps an InvisibleMode setting in the node's
 * property bag, supplies a default Caption derived from InternalName, and produces the container's
 * layout XML. GetLayout copies a template tab element found through the layout root and stamps it
 * with a new id, the resolved control name and visibility settings. It then replaces the copy's
 * contents with the joined layouts of each TabNode child, passing each one the same size and
 * layout root.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDefAttribute("TabsControl", ControlType_Enum.TabControl, ControlVisibilityType_Enum.Container, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        //------------------------------------------------------------------------------------------
        #region Properties
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty, so an unnamed
                // node still shows a caption.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }


        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinitionAttribute]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            // The value is stored under the key InvisibleMode, so getter and setter must keep
            // using the same string.
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }
        #endregion

        //------------------------------------------------------------------------------------------
        #region NodeIsVisibleProperty
        /// <summary>
        /// Every property of the node is visible
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }
        #endregion

        //------------------------------------------------------------------------------------------
        #region INodeGetDefaultValue Members
        /// <summary>
        /// Used to provide default values to the node properties
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="properties">The node property bag</param>
        /// <param name="value">The default vaule</param>
        /// <returns>True if there is a default value for the property</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Regex rgx;
            switch (propertyName)
            {
                case "Caption":
                    // Puts a space between each lowercase letter and the uppercase letter after
                    // it, so MainTabs becomes Main Tabs; an uppercase run such as ABCd is left
                    // alone because each match needs a lowercase letter first.
                    rgx = new Regex("([a-z])([A-Z])");
                    // A null InternalName makes Regex.Replace throw ArgumentNullException, while
                    // an empty one gives an empty caption.
                    value = rgx.Replace(properties.GetPropertyValue<string>("InternalName"), "$1 $2");
                    return true;
                default:
                    value = null;
                    return false;
            }
        }
        #endregion

        //------------------------------------------------------------------------------------------
        #region ISDLayoutGenerator Members
        /// <summary>
        /// Builds the layout of the tabs control from the layout template and the layouts of its tabs
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Starting the XPath with // searches the whole document that owns layoutRoot, not
            // only its subtree, and returns the first matching tab element.
            XmlNode tabs = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (tabs != null)
            {
                // Working on a deep copy leaves the template unchanged, so every call starts from
                // the same element.
                tabs = tabs.Clone();
                // A fresh Guid per call gives each generated layout its own id.
                SDLayoutHelper.SetProperty(tabs, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(tabs, "controlName", GetControlNameFromId("TabsControl"));
                SDLayoutHelper.SetProperty(tabs, "visible", true);
                SDLayoutHelper.SetProperty(tabs, "enabled", true);
                SDLayoutHelper.SetProperty(tabs, "invisibleMode", InvisibleMode);

                StringBuilder children = new StringBuilder();
                foreach (TabNode node in GetChildrenByType<TabNode>())
                {
                    children.Append(node.GetLayout(s, layoutRoot));
                }
                // Assigning InnerXml drops whatever children the template had; with no TabNode
                // children the element ends up empty.
                tabs.InnerXml = children.ToString();
                return tabs.OuterXml;
            }

            // Reached only when the layout template has no tab element whose controlName is Tabs.
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
        }
        #endregion

        //------------------------------------------------------------------------------------------
        public override int GetHelpPageId()
        {
            // Returns a fixed page id that does not depend on any node state.
            return 19924;
        }
        //------------------------------------------------------------------------------------------
    }

}
