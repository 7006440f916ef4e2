/*
 * Describes a tabs container node in the panel designer and renders it into layout XML. GetLayout
 * finds a tab template element in the layout document and clones it. It stamps the clone with a
 * fresh id, a control name, visibility flags and the InvisibleMode setting, then replaces its
 * content with the layouts of its TabNode children. A default Caption comes from InternalName by
 * splitting camel-case words, and the caption falls back to the base caption when InternalName is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Infrastructure;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.Simple, ControlVisibilityType_Enum.ContentType, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode,
        INodeIsVisibleProperty,
        ISDLayoutGenerator,
        INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName defers to the base caption; otherwise the internal
                // name itself is shown.
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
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
            // Every property is reported visible, whatever its name or the bag's contents.
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // A space goes between each lowercase letter and a following uppercase letter, so
                // "MainTabs" becomes "Main Tabs"; digits and runs of capitals stay joined.
                value = string.Concat(Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2"));
                return true;
            }
            // Only Caption has a derived default; false tells the caller there is no default for
            // any other property.
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The // axis searches the whole document that holds layoutRoot, not just its subtree,
            // and takes the first match.
            XmlNode node = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (node == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
            }

            // Working on a clone leaves the template unchanged, so later calls still find it.
            node = node.Clone();

            #region Properties
            // A new Guid on each call means repeated generation gives different ids.
            Guid back = Guid.NewGuid();
            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "id", back);
            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("TabsControl"));
            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "visible", true);
            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "enabled", true);
            Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "invisibleMode", InvisibleMode);
            #endregion Properties

            #region Clone Layout
            StringBuilder builder = new StringBuilder();
            List<TabNode> childrenByType = base.GetChildrenByType<TabNode>();
            foreach (TabNode tab in childrenByType)
            {
                builder.Append(tab.GetLayout(s, layoutRoot));
            }
            // Assigning InnerXml drops any children the template had and parses the joined markup;
            // each TabNode is rendered in the order GetChildrenByType returns, with the same size
            // and layout root.
            node.InnerXml = builder.ToString();

            #endregion Clone Layout

            return node.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
