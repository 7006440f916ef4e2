/*
 * Describes a tabs control on smart-device panels and renders it into layout XML. GetLayout copies
 * a template tab element from the layout document, sets a fresh id, the control name, visibility
 * and the invisible mode, then fills it with the markup from each child TabNode in order. The
 * default Caption is built from the internal name.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof (Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[ControlDef("TabsControl", ControlType_Enum.NONE, ControlVisibilityType_Enum.SMARTDEVICE_PANEL, "Tabs_{InternalName}", false)]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Stored in the property bag under the key "InvisibleMode" and written to the layout as
		/// the invisibleMode attribute.
		/// </summary>
		[DefaultValue(InvisibleModeEnum.KeepSpace)] 
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode 
		{ 
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } 
			set { SetPropertyValue("InvisibleMode", value); } 
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// No property of this node is ever hidden.
			return true;
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Adds a space between a lowercase letter and the uppercase letter after it, so
				// "MainTabs" becomes "Main Tabs". A name like "ABC" has no such pair and stays as
				// it is.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
				return true;
			}

			// Any property other than Caption gets no default, and false tells the caller so.
			value = null;
			return false;			
		}

		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" path searches the whole layout document and takes the first match.
			XmlNode tabsNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			if (tabsNode != null)
			{
				// Works on a copy so the template in layoutRoot stays as it was for later calls.
				tabsNode = tabsNode.Clone();

				// Each call gets a new Guid, so two renders of the same node have different ids.
				SDLayoutHelper.SetProperty(tabsNode, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(tabsNode, "controlName", this.GetControlNameFromId("TabsControl"));
				SDLayoutHelper.SetProperty(tabsNode, "visible", true);
				SDLayoutHelper.SetProperty(tabsNode, "enabled", true);

				SDLayoutHelper.SetProperty(tabsNode, "invisibleMode", this.InvisibleMode);
				
				StringBuilder inner = new StringBuilder();
				foreach (TabNode tabNode in GetChildrenByType<TabNode>())
				{
					inner.Append(tabNode.GetLayout(s, layoutRoot));
				}

				// Setting InnerXml replaces any children copied from the template.
				tabsNode.InnerXml = inner.ToString();
				return tabsNode.OuterXml;
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
		}
		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
