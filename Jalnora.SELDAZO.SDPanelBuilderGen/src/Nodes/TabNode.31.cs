/*
 * Defines a tab page node for the panel designer, keeping its title, images and responsive sizes
 * in the node's property bag. The caption falls back from Title to InternalName and then to the
 * base caption, and a missing Title defaults to InternalName split into words. GetLayout turns the
 * node into layout XML by cloning the layout's TabPage template item, filling in its properties
 * and replacing the inner table's content with content generated for the requested size.
 * GetCommands offers the grid and attribute commands that can be run on a tab.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "Tab" and "TabInnerTable" declared here are the ones GetLayout passes to
	/// GetControlNameFromId to name the tab item and its inner table.
	/// </summary>
	[NodeDefinition(
		"Tab",
		false,
		"LanviRa.Resources.Icons, Tab",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName:Title")
	]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.HideAndShow, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.HideAndShow, "Tab_{InternalName}", false)]

	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
						return base.InternalCaption;
					else
						return this.InternalName;
				}
				else
					return this.Title;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		public string Title
		{
			get { return GetPropertyValue<string>(nameof(Title)); }
			set { SetPropertyValue(nameof(Title), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(Image)); }
			set { SetPropertyValue(nameof(Image), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(UnselectedImage)); }
			set { SetPropertyValue(nameof(UnselectedImage), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					var defaultCaption = properties.GetPropertyValue<string>("InternalName");

					// For example an InternalName of "OrderDetails" becomes the title "Order
					// Details"; only a lowercase letter followed by an uppercase one gets a space,
					// so "ABCDef" stays as it is.
					defaultCaption = Regex.Replace(defaultCaption, "([a-z])([A-Z])", "$1 $2");
					value = defaultCaption;
					break;

				case nameof(ResponsiveSizes):
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}

			// The result is true only when a default was produced; any other property name yields
			// null and false.
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		/// <summary>
		/// Iterator method: each enumeration creates new command instances, yielded in this order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading // searches the whole document that layoutRoot belongs to and takes the
			// first TabPage item found.
			XmlNode tabControlRootNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
		
			if (tabControlRootNode != null)
			{
				// Cloning leaves the template in layoutRoot unchanged so it can be reused for
				// every tab, and the new GUIDs give each generated item its own id on each call.
				tabControlRootNode = tabControlRootNode.Clone();
				tabControlRootNode.SetProperty("id", Guid.NewGuid());
				tabControlRootNode.SetProperty("itemControlName", this.GetControlNameFromId("Tab"));
				tabControlRootNode.SetProperty("caption", this.Title);
				tabControlRootNode.SetProperty("enabled", true);
				tabControlRootNode.SetProperty("visible", true);
				tabControlRootNode.SetProperty("image", this.Image);
				tabControlRootNode.SetProperty("unselectedImage", this.UnselectedImage);

				// The template's first child must be the inner table; its content is replaced by
				// the XML SDLayoutHelper generates for this node, its ResponsiveSizes and the size
				// s.
				var tabChildrenNode = tabControlRootNode.FirstChild;
				if (tabChildrenNode == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				tabChildrenNode.SetProperty("controlName", this.GetControlNameFromId("TabInnerTable"));
				tabChildrenNode.SetProperty("id", Guid.NewGuid());

				tabChildrenNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);

				return tabControlRootNode.OuterXml;
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
