/*
 * Produces a tab container's layout markup for the panel designer. It deep-clones the first tab
 * template whose controlName is "Tabs" from the given layout document and stamps the clone with a
 * new id, this node's control name, visible and enabled flags, and the chosen invisible mode. The
 * clone's contents are then replaced by the concatenated layouts of the TabNode children, which
 * receive the same size and layout root. It also supplies a default caption and reports every
 * property as visible.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Location;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Client, "Tabs_{InternalName}", false)]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty.
            get { return string.IsNullOrEmpty((string)InternalName) ? (string)base.InternalCaption : (string)InternalName; }
        }

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }
        
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) { return true; }

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space at each lowercase-to-uppercase boundary, so an internal name
					// of "MainTabs" yields the caption "Main Tabs".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
			}
			// Any property other than Caption has no default here, so the caller gets null and
			// false.
			value = null;
			return false;
		}

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" prefix searches the whole layout document, not just the layoutRoot subtree,
			// and takes the first match.
			XmlNode tabsNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			if (tabsNode == null) throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

			// Cloning keeps the template unchanged for later calls, and each call receives a fresh
			// Guid.
			XmlNode tabNode = tabsNode.Clone();
			SDLayoutHelper.SetProperty(tabNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(tabNode, "controlName", GetControlNameFromId("TabsControl"));
			SDLayoutHelper.SetProperty(tabNode, "visible", true);
			SDLayoutHelper.SetProperty(tabNode, "enabled", true);
			SDLayoutHelper.SetProperty(tabNode, "invisibleMode", InvisibleMode);

			StringBuilder sb = new StringBuilder();
			foreach (TabNode tab in GetChildrenByType<TabNode>())
			{
				sb.Append(tab.GetLayout(s, layoutRoot));
			}
			// Setting InnerXml discards whatever children the template held. With no TabNode
			// children, the container is emitted empty, and children appear in the order returned.
			tabNode.InnerXml = sb.ToString();

			return tabNode.OuterXml;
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
