/*
 * Represents a tab page in a panel designer. Its title, images and responsive sizes are stored in
 * the node's property bag, and it supplies defaults for them and the content-adding commands it
 * offers. GetLayout copies the first TabPage item from a template layout and overwrites that
 * copy's identity and display attributes from this node. It then fills the copy's first child
 * table with content generated for the requested layout size. Without an explicit title, the
 * internal name is used, split into words at lowercase-to-uppercase boundaries.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Tab", ControlType_Enum.Composite, ControlVisibilityType_Enum.Both, "Tab_{InternalName}")]
	[ControlDef("TabInnerTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Tab", false, @"LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			// The caption uses the first non-empty value among Title and InternalName, and falls
			// back to the base caption when both are empty.
			get { return !string.IsNullOrEmpty(this.Title) ? this.Title : string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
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
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// A space is inserted wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerInfo" becomes "Customer Info", while "ABC" stays
					// unchanged because it has no lowercase-then-uppercase pair.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}

			// Returns true only when a default was produced, so unknown property names and null
			// results both report that no default exists.
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported as visible, whatever the property bag holds.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are yielded lazily, in this order, and fresh instances are created on
			// each enumeration.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		//<item itemControlName="TabPage" caption="Tab Name" enabled="true" visible="true" image="" unselectedImage="">
		//  <table controlName="SDPanelBuilderGen_Tabs" part="Body" internalId="3">
		//    <table controlName="SDPanelBuilderGen_Tabs_Table3" part="Body" internalId="5">
		//      <item itemControlName="Attribute" caption="def Intfield3" internalId="3cf97aba-9985-4123-abbf-83f5a0177649" /></table>
		//  </table>
		//</item>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" makes the XPath search the whole document that layoutRoot belongs
			// to, and only the first match in document order is used as the template.
			XmlNode item = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (item == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// Only this deep copy is edited here, so the template item is left as it was and can
			// be reused on later calls.
			item = item.Clone();
			// A new GUID is assigned on every call, so each generated tab gets a distinct id.
			SDLayoutHelper.SetProperty(item, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(item, "itemControlName", this.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(item, "caption", this.Title);
			SDLayoutHelper.SetProperty(item, "enabled", true);
			SDLayoutHelper.SetProperty(item, "visible", true);
			SDLayoutHelper.SetProperty(item, "image", this.Image);
			SDLayoutHelper.SetProperty(item, "unselectedImage", this.UnselectedImage);

			// <table controlName="SDPanelBuilderGen_Tabs_Table3" part="Body" internalId="5">
			var table = item.FirstChild;
			if (table == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(table, "controlName", this.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(table, "id", Guid.NewGuid());
			// Any existing markup inside the table is replaced entirely. The form's root element
			// must be an SDForm, because the result of the as-cast is dereferenced directly.
			table.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// The markup is returned as a string taken from the edited copy, not as a node
			// attached to the layout.
			return item.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
