/*
 * Builds the layout XML for a tab-control designer node. Its layout step copies a template tab
 * element from the supplied layout root and stamps the copy with a fresh id, its control name,
 * visibility, enabled state and invisible mode. It then fills the copy with the layouts of its
 * TabNode children, in child order.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "Tabs", InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.Control, ControlVisibilityType_Enum.GenuinelyHidden, "Tabs_{InternalName}", false)]

	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return !string.IsNullOrEmpty(this.InternalName) ? this.InternalName : base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space only between a lowercase letter and the uppercase letter after
				// it, so "MainTabs" becomes "Main Tabs".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			// Returning false tells the caller that no default is supplied for any other property.
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{               
			// The "//" prefix searches the whole document, and only the first matching tab element
			// is used.
			XmlNode xmlNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");

			if (xmlNode != null)
			{
				// Cloning leaves the template in layoutRoot untouched, so repeated calls each
				// start from the same element.
				xmlNode = xmlNode.Clone();

				xmlNode.SetProperty("id", Guid.NewGuid());
				xmlNode.SetProperty("controlName", GetControlNameFromId("TabsControl"));
				xmlNode.SetProperty("visible", true);
				xmlNode.SetProperty("enabled", true);
				xmlNode.SetProperty("invisibleMode", InvisibleMode);

				StringBuilder tabsContent = new StringBuilder();

				foreach (TabNode tab in GetChildrenByType<TabNode>())
				{
					tabsContent.Append(tab.GetLayout(s, layoutRoot));
				}
				// This replaces any content the template had; with no TabNode children the element
				// ends up empty.
				xmlNode.InnerXml = tabsContent.ToString();


				return xmlNode.OuterXml;
			}

			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
		}

		public override int GetHelpPageId()
		{
			return  19924;
		}
	}
}
