using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back from Title to InternalName and then to the base caption. An empty
				// string counts as missing at each step.
				return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName) : Title;
			}
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return base.GetPropertyValue<string>("Title"); }
			set { base.SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }
			set { base.SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference UnselectedImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { base.SetPropertyValue("UnselectedImage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Implement this method to get default value for the specified property exposed by this node.
		/// </summary>
		/// <param name="propertyName">Property name whose default value is being requested.</param>
		/// <param name="properties">Property bag containing the properties exposed by this node. Use this bag to get other properties than might be needed while computing the specified property's default value.</param>
		/// <param name="value">Output value.</param>
		/// <returns>True if value was found.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				// Splits camel case at each lower-to-upper boundary, so "CustomerInfo" gives
				// "Customer Info". Runs of capitals stay joined: "ABCCode" gives "ABCCode".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}
			// Returns false for any other property, and also when the resolver yields null, so the
			// caller falls back to its own default.
			return value != null;
		}

		/// <summary>
		/// Implement this method to indicate whether the specified property should be visible on node properties dialog.
		/// </summary>
		/// <param name="propertyName">Property name being requested.</param>
		/// <param name="propertyBag">Property bag containing the properties exposed by this node. Use this bag to get other properties whose value might be used to compute the requested property's visibility.</param>
		/// <returns>True if the property, specified by <paramref name="propertyName"/>, should be visible. False otherwise.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Commands offered on this node: grids, then attribute groups, from a transaction, a data
		/// provider or an SDT. The order yielded is the order returned.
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

		/// <summary>
		/// Builds the tab's layout markup for size s by cloning the layout's first TabPage item and
		/// filling in this tab's properties and contents. The clone's first child must be the inner
		/// table, or an SDPanelDesignerException is thrown.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode resultNode, container;

			// The "//" path searches the whole document that layoutRoot belongs to, not only its
			// subtree, and takes the first match. With no TabPage item it throws.
			resultNode = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if(resultNode != null){
				container = (XmlNode)resultNode.Clone();
				// The clone would otherwise keep the template's id, so every tab built from the
				// same template would share it. A fresh Guid keeps ids unique on each call.
				SDLayoutHelper.SetProperty(container,"id", Guid.NewGuid());
			}
			else{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
			}

			SDLayoutHelper.SetProperty(container,"itemControlName", this.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(container,"caption", this.Title);
			SDLayoutHelper.SetProperty(container,"enabled", true);
			SDLayoutHelper.SetProperty(container,"visible", true);
			SDLayoutHelper.SetProperty(container,"image", this.Image);
			SDLayoutHelper.SetProperty(container,"unselectedImage", this.UnselectedImage);
			
			// The first child of the cloned item is taken as the tab's inner table. Its content is
			// replaced below, so the template's own children are discarded.
			resultNode = (XmlNode)container.FirstChild;
			
			if(resultNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
			}
			
			SDLayoutHelper.SetProperty(resultNode,"controlName", this.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(resultNode,"id", Guid.NewGuid());
			
			// The inner table's content comes from this tab's ResponsiveSizes for size s, so each
			// screen size gets its own markup.
			resultNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot,this, null);
			
			return container.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
