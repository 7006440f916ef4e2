/*
 * Defines the designer node for a tabs control and turns it into panel layout XML. The caption
 * comes from the internal name and falls back to the base caption. A default caption is derived by
 * splitting the internal name's camel case. GetLayout copies the tab template found in the layout
 * document, sets its properties, and fills it with the layouts of its child TabNode nodes.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.GridBagLayoutBuilder, ControlVisibilityType_Enum.AlwaysVisible, "Tabs_{InternalName}", false)]
	
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			get 
			{ 
				// When the internal name is null or empty, the base caption is used instead.
				return string.IsNullOrEmpty((string)base.InternalName) ? (string)base.InternalCaption : (string)base.InternalName; 
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}

			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// No property is hidden, whatever its name or the bag's values.
			return true;
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// A space is inserted between a lowercase letter and the uppercase letter after
				// it, so "MainTabs" becomes "Main Tabs".
				case "Caption":  value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
																break;
				default:  value = null;
																return false;
			}
			return true;
		}

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The "//" XPath searches the whole owner document, not just below layoutRoot, and the
            // first match is used.
            XmlNode layout = (XmlNode)layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
            if (layout == null)
            {
                throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDLayoutDoesNotContainTabControls);
            }

            // Cloning leaves the template untouched, so each call starts from the same template
            // and gets a new id.
            layout = (XmlNode)layout.Clone();
            SDLayoutHelper.SetProperty(layout, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("TabsControl")); 
            SDLayoutHelper.SetProperty(layout, "visible", true);
            SDLayoutHelper.SetProperty(layout, "enabled", true);
            SDLayoutHelper.SetProperty(layout, "invisibleMode", this.InvisibleMode);

            StringBuilder sb = new StringBuilder();
            foreach (TabNode tab in base.GetChildrenByType<TabNode>())
            {
                sb.Append(tab.GetLayout(s, layoutRoot));
            }
            // Setting InnerXml replaces any children the template had with the child tab layouts,
            // in child order.
            layout.InnerXml = sb.ToString();
            
            return (string)layout.OuterXml;
        }


		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
