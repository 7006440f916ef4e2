/*
 * Describes a tab container in the panel designer: it supplies its caption, a default caption
 * built from its internal name, and its layout XML. GetLayout copies a tab template from the
 * layout document and sets its id, control name, visibility, enabled flag and invisible mode. It
 * then fills the copy with markup from each TabNode child, in child order.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabsControl", ControlType_Enum.NonVisual, ControlVisibilityType_Enum.Layout, "Tabs_{InternalName}")]
	[NodeDefinition("Tabs", false, "LanviRa.Resources.Icons, Tabs", typeof(Icons),
							InternalNameVisible = true,
							InternalNameDescription = "ControlName",
							CaptionProperties = "InternalName")]
	public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty
																						, ISDLayoutGenerator
																						, INodeGetDefaultValue																						
	{
		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#endregion

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name is set.
				if (string.IsNullOrEmpty((string)InternalName))
				{
					return (string)base.InternalCaption;
				}
				else
				{
					return (string)InternalName;	
				}
			}
		}

		#region Properties

		[Category("Appearance")]
		[NodePropertyDefinitionAttribute]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Puts a space at each lowercase-to-uppercase boundary, so "MainTabs" becomes
				// "Main Tabs". Only Caption gets a default; any other property returns false with
				// a null value.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}

			value = null;
			return false;
		}

		#endregion		

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" path searches the whole document, not just below layoutRoot.
			XmlNode panelNode = layoutRoot.SelectSingleNode("//tab[@controlName=\"Tabs\"]");
			
			if (panelNode == null)
				throw new Exception.SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);

			// Cloning leaves the template in layoutRoot unchanged, so each call starts from the
			// same template.
			panelNode = panelNode.Clone();
			// A new Guid on every call, so repeated layouts never share an id.
			SDLayoutHelper.SetProperty(panelNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(panelNode, "controlName", GetControlNameFromId("TabsControl"));
			SDLayoutHelper.SetProperty(panelNode, "visible", true);
			SDLayoutHelper.SetProperty(panelNode, "enabled", true);									

			SDLayoutHelper.SetProperty(panelNode, "invisibleMode", InvisibleMode);

			StringBuilder builderChild = new StringBuilder();

			foreach (TabNode tab in this.GetChildrenByType<TabNode>())
			{
				builderChild.Append(tab.GetLayout(s, layoutRoot));
			}

			// Replaces any children the template had; with no TabNode children the element ends up
			// empty.
			panelNode.InnerXml = builderChild.ToString();
			
			return panelNode.OuterXml;
		}
		#endregion		

		#region NodeHelper Members

		public override int GetHelpPageId()
		{
			return 19924;	
		}

		#endregion		
	}
}
