/*
 * Builds the layout XML for a tab-container node in the panel designer. GetLayout copies a tab
 * template element from the layout, sets its id, control name, visibility and invisible mode, then
 * fills it with the layouts of its TabNode children. Those children receive the same layout size
 * and root. The default caption is derived from the internal name.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Tab control
	/// </summary>
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Invisible, "Tabs_{InternalName}", false)]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public override string InternalCaption
		{
			// With no internal name set, the base caption is used instead.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		[NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace), Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, regardless of name or bag contents.
			return true;
		}
		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space at each lowercase-to-uppercase boundary, e.g. "MainTabs" becomes
				// "Main Tabs"; "ABTabs" has no such boundary and stays unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			// Properties other than Caption report no default.
			value = null;
			return false;
		}

		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tabElement;
			// The leading "//" searches the whole document that holds layoutRoot, not just its
			// subtree. The first match is used.
			tabElement = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			if (tabElement == null){
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabControls);
			}else{
				//Clone the tab template element
				tabElement = tabElement.Clone();
			}

			// A new Guid on each call, so repeated layouts get distinct ids.
			SDLayoutHelper.SetProperty(tabElement, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(tabElement, "controlName", GetControlNameFromId("TabsControl"));

			SDLayoutHelper.SetProperty(tabElement, "visible", true);
			SDLayoutHelper.SetProperty(tabElement, "enabled", true);
			
			SDLayoutHelper.SetProperty(tabElement, "invisibleMode", InvisibleMode);

			StringBuilder children = new StringBuilder();

			foreach (TabNode child in GetChildrenByType<TabNode>())
			{
				children.Append(child.GetLayout(s, layoutRoot));
			}
			// Replaces all of the template's cloned content; only TabNode children contribute.
			tabElement.InnerXml = children.ToString();

			return tabElement.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
