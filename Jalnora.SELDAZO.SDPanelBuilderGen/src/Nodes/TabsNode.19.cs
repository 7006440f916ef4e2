/*
 * Builds the layout XML and designer defaults for a tab container node. GetLayout copies a
 * template tab element from the layout root and sets a new id, control name, visibility and
 * InvisibleMode on it. It then fills the copy with the layout of each TabNode child, passing the
 * same size and root down to them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("TabsControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Any, "Tabs_{InternalName}", false)]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				if (!String.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
		public Helpers.InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<Helpers.InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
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
				// Inserts a space between a lowercase and an uppercase letter, so "OrderDetails"
				// becomes "Order Details".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			// Other property names report no default.
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode tabsNode = null;
			// An XPath "//" searches the whole document that owns layoutRoot and takes the first
			// match. Without a match, a layout cannot be built.
			tabsNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");

			if (tabsNode == null)
			{
				throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabControls);
			}

			// The clone is deep, so the template in the layout root stays unchanged for later
			// calls.
			tabsNode = tabsNode.Clone();
			Helpers.SDLayoutHelper.SetProperty(tabsNode, "id", Guid.NewGuid());
			Helpers.SDLayoutHelper.SetProperty(tabsNode, "controlName", GetControlNameFromId("TabsControl"));
			Helpers.SDLayoutHelper.SetProperty(tabsNode, "visible", true);
			Helpers.SDLayoutHelper.SetProperty(tabsNode, "enabled", true);
			Helpers.SDLayoutHelper.SetProperty(tabsNode, "invisibleMode", InvisibleMode);
			StringBuilder children = new StringBuilder();

			foreach (TabNode tab in this.GetChildrenByType<TabNode>())
			{
				children.Append(tab.GetLayout(s, layoutRoot));
			}
			// Setting InnerXml replaces the template's own children, so the result contains only
			// the tabs built here.
			tabsNode.InnerXml = children.ToString();

			return tabsNode.OuterXml;
		}

		public override int GetHelpPageId() => 19924;
	}
}
