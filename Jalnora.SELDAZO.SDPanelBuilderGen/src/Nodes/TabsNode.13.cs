/*
 * Represents a tab container in the panel designer and turns it into layout XML. Its caption falls
 * back to the base caption when InternalName is empty, and its default Caption is InternalName
 * split into words. GetLayout copies a template tab element from the layout document, fills in its
 * attributes, and then puts the layout markup of each child TabNode inside it.
 */
using System;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("TabsControl", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Grey, "Tabs_{InternalName}", false)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption.
                return (!string.IsNullOrEmpty(this.InternalName)) ? this.InternalName : base.InternalCaption;
            }
        }
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode { get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { this.SetPropertyValue("InvisibleMode", value); } }
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property stays visible, whatever its name or bag.
            return true;
        }
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            
            if (propertyName == "Caption")
            {
                // A space goes between each lowercase letter and the uppercase letter after it, so
                // "MainTabs" becomes "Main Tabs".
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }                        

            // For any other property, null and false mean no default is supplied.
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The search covers the whole document, and no matching template means no layout can
            // be built.
            XmlNode newNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (newNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

            // The template is cloned so the document's own element stays unchanged.
            newNode = newNode.Clone();
            // A fresh Guid is used on each call, so two generated layouts never share an id.
            SDLayoutHelper.SetProperty(newNode, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(newNode, "controlName", base.GetControlNameFromId("TabsControl"));
            SDLayoutHelper.SetProperty(newNode, "visible", true);
            SDLayoutHelper.SetProperty(newNode, "enabled", true);
            SDLayoutHelper.SetProperty(newNode, "invisibleMode", this.InvisibleMode);
            StringBuilder childrenText = new StringBuilder();
            // Child tabs are appended in the order GetChildrenByType returns them.
            foreach (TabNode tabNode in this.GetChildrenByType<TabNode>())
                childrenText.Append(tabNode.GetLayout(s, layoutRoot));
            // Setting InnerXml replaces any children copied from the template, and it throws if
            // the joined markup is not well-formed.
            newNode.InnerXml = childrenText.ToString();

            return newNode.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19924;
        }
    }
}
