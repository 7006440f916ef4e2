/*
 * Defines the designer node for a tab container: it stores an invisible-mode setting, supplies a
 * default caption, and writes layout XML. GetLayout copies a tab template from the layout
 * document, gives it a new id, control name and visibility settings, then fills it with the layout
 * markup of each child TabNode in order.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("TabsControl", ControlType_Enum.Tabs, ControlVisibilityType_Enum.TabOnly, "Tabs_{InternalName}")]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			get
			{
				// With no InternalName set, the caption falls back to the base class value.
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Puts a space between each lowercase letter and the uppercase letter after
                    // it, so "MainTabs" becomes "Main Tabs", while "ABC" stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                default:
                    value = null;
                    return false;
            }             
            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
			// The leading "//" searches the whole owner document rather than only layoutRoot's
			// subtree, and the first matching tab element is used.
			XmlNode node = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

			// Cloning leaves the template in the layout document unchanged, so each call starts
			// from the same markup.
			node = node.Clone();
			SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("TabsControl"));
			SDLayoutHelper.SetProperty(node, "visible", true);
			SDLayoutHelper.SetProperty(node, "enabled", true);
			SDLayoutHelper.SetProperty(node, "invisibleMode", this.InvisibleMode);

			StringBuilder sb = new StringBuilder();
			foreach (TabNode t in base.GetChildrenByType<TabNode>())
			{
				sb.Append(t.GetLayout(s, layoutRoot));
			}
			// Replaces any children the template had with the joined tab markup. The combined
			// string must be well-formed XML, or the assignment throws.
			node.InnerXml = sb.ToString();
			return node.OuterXml;
        }

		public override int GetHelpPageId()
		{
			int HelpPageIndex = 19924;
			return HelpPageIndex;
		}
	}
}
