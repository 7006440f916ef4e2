/*
 * Builds the layout XML for a tab container node and supplies its default caption. It clones the
 * template's tab element whose controlName is "Tabs", stamps the copy with a new id, this node's
 * control name, visibility flags and the chosen invisible mode, then fills it with the layout
 * strings of its TabNode children in child order.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers;
using System.Text.RegularExpressions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabsControl", ControlType_Enum.NONCONTAINER, ControlVisibilityType_Enum.VISIBLE, "Tabs_{InternalName}", false)]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while no internal name is set.
				if (string.IsNullOrEmpty(InternalName)) return base.InternalCaption;
				else return InternalName;
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Interfaces methods

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Puts a space at each lowercase-to-uppercase boundary, so "MainTabs" becomes
				// "Main Tabs".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" searches the whole document that layoutRoot belongs to, not only
			// its subtree, and takes the first match.
			XmlNode tabNode = layoutRoot.SelectSingleNode(@"//tab[@controlName=""Tabs""]");
			if (tabNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

			// Cloning keeps the template element unchanged for later calls.
			XmlNode controlNode = tabNode.Clone();
			// A fresh Guid is made on each call, so two calls never return the same id.
			SDLayoutHelper.SetProperty(controlNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(controlNode, "controlName", GetControlNameFromId("TabsControl"));

			SDLayoutHelper.SetProperty(controlNode, "visible", true);
			SDLayoutHelper.SetProperty(controlNode, "enabled", true);
			SDLayoutHelper.SetProperty(controlNode, "invisibleMode", InvisibleMode);

			StringBuilder children = new StringBuilder();
			foreach (TabNode item in GetChildrenByType<TabNode>())
			{
				children.Append(item.GetLayout(s, layoutRoot));
			}
			// Assigning InnerXml discards any children the template element had, and the joined
			// child strings must parse as XML here.
			controlNode.InnerXml = children.ToString();

			return controlNode.OuterXml;
		}

		#endregion


		public override int GetHelpPageId()
		{
			return 19924;
		}
	}
}
