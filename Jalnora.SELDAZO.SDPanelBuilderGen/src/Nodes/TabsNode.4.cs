/*
 * Defines a designer node for a tab container. It builds its layout by cloning a template tab
 * element from the layout XML, giving the copy a fresh id, the control name and visibility
 * settings. It then fills the copy with the concatenated layout XML of its TabNode children. It
 * also derives a default caption from the internal name.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using System.ComponentModel;
	using System;
	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using Artech.Common.Framework;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using System.Xml;
	using Exception = System.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using System.Text;
	using System.Text.RegularExpressions;

	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.VARIABLE_CONTROL, ControlVisibilityType_Enum.VISIBLE_DISABLED, "Tabs_{InternalName}", false)]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space at each lowercase-to-uppercase boundary, so "MainTabs" becomes
				// "Main Tabs".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}

			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" searches the whole document, not only layoutRoot's subtree, and the
			// first matching tab is the template.
			XmlNode tabsNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			XmlNode newTab;
			if (tabsNode != null)
			{
				// Cloning leaves the template in place for later calls, and the new Guid keeps
				// each copy's id distinct.
				newTab = tabsNode.Clone();
				SDLayoutHelper.SetProperty(newTab, "id", Guid.NewGuid());
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
			}

			SDLayoutHelper.SetProperty(newTab, "controlName", this.GetControlNameFromId("TabsControl"));
			SDLayoutHelper.SetProperty(newTab, "visible", true);
			SDLayoutHelper.SetProperty(newTab, "enabled", true);
			SDLayoutHelper.SetProperty(newTab, "invisibleMode", this.InvisibleMode);
			StringBuilder sb = new StringBuilder();
			foreach (TabNode childNode in base.GetChildrenByType<TabNode>())
			{
				sb.Append(childNode.GetLayout(s, layoutRoot));
			}
			// Replacing InnerXml discards any children the template carried. The tabs appear in
			// the order GetChildrenByType yields them.
			newTab.InnerXml = sb.ToString();
			return newTab.OuterXml;
		}
		
		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
