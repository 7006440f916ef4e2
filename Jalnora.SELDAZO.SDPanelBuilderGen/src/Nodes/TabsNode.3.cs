/*
 * Models a tab container in the panel designer and turns it into layout XML. Its caption falls
 * back from the node's own name to the base caption, and a default "Caption" value is built from
 * the name. GetLayout copies a template tab element from the supplied layout, stamps this node's
 * settings onto the copy, and fills it with the XML returned by each child TabNode.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Enum;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Data;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Repository;
using Jalnora.SELDAZO.ObjectDesigner.Traits;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Resources;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabsControl", ControlType_Enum.Tab, ControlVisibilityType_Enum.AlwaysVisible, "Tabs_{InternalName}", false)]
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties ="InternalName")]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Uses InternalName as the caption when it has text; null or empty falls back to the base
        /// class caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                    return InternalName;
            }
        }
        #region Properties
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }
        #endregion
        #region INodeIsVisibleProperty Members
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Returns true for every property name, so this node hides none of its properties.
            return true;
        }
        #endregion

        #region INodeGetDefaultValue Members
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space only where a lowercase letter is followed by an uppercase one:
                // "MainTabs" becomes "Main Tabs", but "MyHTMLTabs" becomes "My HTMLTabs". A null
                // InternalName makes Regex.Replace throw ArgumentNullException.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            // Any other property reports no default here.
            value = null;
            return false;
        }
        #endregion
        #region ISDLayoutGenerator Members
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tab = null;
            StringBuilder childSb;
            // The leading "//" searches the whole document that owns layoutRoot, and only the
            // first match is used.
            tab = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (tab == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
            }
            // Working on a clone leaves the template untouched, so repeated calls each start from
            // the same element and get a new id.
            tab = tab.Clone();
            SDLayoutHelper.SetProperty(tab, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(tab, "controlName", GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(tab, "visible", true);
            SDLayoutHelper.SetProperty(tab, "enabled", true);
            SDLayoutHelper.SetProperty(tab, "invisibleMode", InvisibleMode);
            childSb = new StringBuilder();
            // Only TabNode children add output, in the order GetChildrenByType returns them.
            foreach (TabNode childTabNode in GetChildrenByType<TabNode>())
            {
                childSb.Append(childTabNode.GetLayout(s, layoutRoot));
            }
            // Replaces any content the template element had; with no TabNode children the element
            // ends up empty.
            tab.InnerXml = childSb.ToString();
            // The clone is never added to the document; only its XML text is returned.
            return tab.OuterXml;
        }
        #endregion

        #region Help
        public override int GetHelpPageId()
        {
            return 19924;
        }
        #endregion
    }
}
