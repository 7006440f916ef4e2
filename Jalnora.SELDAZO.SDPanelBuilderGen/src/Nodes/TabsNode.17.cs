/*
 * Represents a tab container in the panel designer and builds its layout XML. The layout is built
 * by copying the first tab element with controlName "Tabs" found in the given layout, setting a
 * new id, this node's control name, visible, enabled and invisible mode on the copy, and then
 * filling it with the layout XML of each child TabNode. It also supplies a default Caption that is
 * derived from the internal name.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using System.ComponentModel;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;

    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.XPanel, ControlVisibilityType_Enum.ControlAndHidden, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode { get => GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); set => SetPropertyValue(nameof(InvisibleMode), value); }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Puts a space between a lowercase letter and the uppercase letter that follows
                // it, so "MainTabs" becomes "Main Tabs".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }

            value = null;
            // Returning false with a null value means no default is supplied for any other
            // property.
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tabs = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (tabs == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabControls);
            }

            // Working on a clone leaves the template in layoutRoot unchanged, so each call starts
            // from the same element.
            tabs = tabs.Clone();
            // A fresh Guid on every call gives each generated element its own id.
            SDLayoutHelper.SetProperty(tabs, "id", System.Guid.NewGuid());
            var controlName = this.GetControlNameFromId("TabsControl");
            SDLayoutHelper.SetProperty(tabs, "controlName", controlName);
            SDLayoutHelper.SetProperty(tabs, "visible", true);
            SDLayoutHelper.SetProperty(tabs, "enabled", true);
            SDLayoutHelper.SetProperty(tabs, "invisibleMode", this.InvisibleMode);

            StringBuilder xml = new StringBuilder();
            foreach (TabNode child in base.GetChildrenByType<TabNode>())
            {
                xml.Append(child.GetLayout(s, layoutRoot));
            }
            // Setting InnerXml replaces any child content the template carried with the
            // concatenated child layouts.
            tabs.InnerXml = xml.ToString();

            return tabs.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
