/*
 * Builds the designer node for a tab container and its layout markup. It supplies a default
 * caption derived from InternalName and exposes an invisible mode. GetLayout copies a template tab
 * element from the layout document and sets its identity and state attributes. It then fills that
 * copy with the markup returned by each child TabNode.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDefAttribute("TabsControl", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Design, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue {

        public override string InternalCaption {
            // Falls back to the base caption when InternalName is null or empty.
            get { return string.IsNullOrEmpty(InternalName) ? (string)base.InternalCaption : InternalName; }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
            switch (propertyName) {

                case "Caption":
                    // Puts a space between a lowercase letter and the uppercase letter after it,
                    // so "MainTabs" becomes "Main Tabs" and "myTabsX" becomes "my Tabs X".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                default:
                    // Other property names get no default, and false tells the caller so.
                    value = null;
                    return false;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot) {

            // The leading "//" searches the whole document, so the first matching tab element
            // anywhere is used as the template.
            XmlNode layoutControl = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");

            if (layoutControl == null) throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabControls);

            // A deep copy keeps the template in layoutRoot unchanged for later calls.
            layoutControl = layoutControl.Clone();

            // A new Guid on each call gives every generated layout its own id.
            SDLayoutHelper.SetProperty(layoutControl, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(layoutControl, "controlName", GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(layoutControl, "visible", true);
            SDLayoutHelper.SetProperty(layoutControl, "enabled", true);
            SDLayoutHelper.SetProperty(layoutControl, "invisibleMode", InvisibleMode);

            StringBuilder sb = new StringBuilder();

            foreach(var tab in GetChildrenByType<TabNode>()) {
                sb.Append(tab.GetLayout(s, layoutRoot));
            }

            // Replaces the copied template's children with the child tabs in child order, leaving
            // it empty when there are none.
            layoutControl.InnerXml = sb.ToString();

            return layoutControl.OuterXml;
        }

        public override int GetHelpPageId() {
            return 19924;
        }
    }
}
