/*
 * Defines the designer node for a tab and turns it into layout XML. Title, Image, UnselectedImage
 * and ResponsiveSizes are kept in the node's property bag. GetDefaultValue fills in Title and
 * ResponsiveSizes when they are unset. GetLayout takes the TabPage item found in the supplied
 * layout as a template, copies it, stamps it with this node's ids, names, caption and images, and
 * then regenerates the content of its inner table for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Common.Helpers.Classes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using System.Xml.XPath;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using GxImage = Artech.Genexus.Common.Objects.Image;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysReadOnly, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysReadOnly, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back from Title to InternalName and then to the base caption. For example, an
		/// empty Title with InternalName "Customers" yields "Customers".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(this.Title)
						? (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName)
						: this.Title;
			}
		}

		#region NodeProperties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title");}
			set { SetPropertyValue("Title", value);}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GxImage))]
		public KBObjectReference Image 
		{
			get { return GetPropertyValue<KBObjectReference>("Image");}
			set { SetPropertyValue("Image", value);}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GxImage))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes 
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");}
			set { SetPropertyValue("ResponsiveSizes", value);}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a value was produced. Unknown property names leave value null and
		/// return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Title":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerOrders" becomes "Customer Orders". "URLList" has no such pair
					// and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					break;
			}

			return value != null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Every property is reported visible, whatever the propertyName or propertyBag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true; //Always visible
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Commands are yielded lazily in a fixed order, and each enumeration creates new command
		/// instances.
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

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The "//" path searches the whole owning document, not just the subtree under
			// layoutRoot. The first TabPage item in document order becomes the template.
			XmlNode tabPageItem = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tabPageItem == null)
				throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);

			// Working on a clone leaves the template in layoutRoot untouched. The fresh Guid gives
			// each call's output a distinct id.
			tabPageItem = tabPageItem.Clone();
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "id", Guid.NewGuid());
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "itemControlName", this.GetControlNameFromId("Tab"));
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "caption", this.Title);
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "enabled", true);
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "visible", true);
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "image", Image);
			Helpers.SDLayoutHelper.SetProperty(tabPageItem, "unselectedImage", UnselectedImage);

			// The template's first child node is taken as the inner table whose content is
			// replaced below.
			XmlNode innerTable = tabPageItem.FirstChild;
			if (innerTable == null)
				throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);

			Helpers.SDLayoutHelper.SetProperty(innerTable, "controlName", this.GetControlNameFromId("TabInnerTable"));
			Helpers.SDLayoutHelper.SetProperty(innerTable, "id", Guid.NewGuid());
			// Replaces all existing children of the inner table with content generated for size s
			// from this node's ResponsiveSizes. The grid scroll height map of the root form is
			// passed along.
			innerTable.InnerXml = Helpers.SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// Only the serialized clone is returned; the clone itself is never inserted into
			// layoutRoot.
			return tabPageItem.OuterXml;
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page identifier that does not depend on node state.
		/// </summary>
		public override int GetHelpPageId() { return 19978; }
	
	}
}
