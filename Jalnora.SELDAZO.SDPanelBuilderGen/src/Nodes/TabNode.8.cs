/*
 * A designer node for a tab page that keeps its Title, Image, UnselectedImage and ResponsiveSizes
 * in the node's property store, each accessor reading and writing under its own name.
 * GetDefaultValue supplies defaults for Title and ResponsiveSizes, and GetCommands offers grid and
 * attribute commands. GetLayout builds the tab's layout XML by copying the layout's TabPage
 * template item and giving the copy new ids, control names, caption and images. It then fills the
 * copy's first child table with content for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]

	[ControlDef("TabInnerTable", ControlType_Enum.TYPE_TABLE, ControlVisibilityType_Enum.TABLE_FIXED, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.TYPE_TABLE, ControlVisibilityType_Enum.TABLE_FIXED, "Tab_{InternalName}", false)]
	
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back in order: a non-empty Title, then a non-empty InternalName, then the base
		/// caption.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty(this.Title) ? (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName) : this.Title; } }
		/// <summary>
		/// Gets or sets the Title of this node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}


		/// <summary>
		/// Gets or sets the Image of this node.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}


		/// <summary>
		/// Gets or sets the UnselectedImage of this node.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}


		/// <summary>
		/// Gets or sets the ResponsiveSizes of this node.
		/// </summary>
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
			// The regex puts a space between a lowercase letter and a following uppercase one, so
			// "CustomerInfo" becomes "Customer Info", while "ABCDef" stays unchanged because no
			// lowercase letter precedes an uppercase one.
			if (propertyName == "Title")
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ResponsiveSizes")    // Use the same as the Attributes section
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				value = null;

			// Reports true only when a default was produced; unknown property names set value to
			// null and return false.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is shown, whatever its name.
			return true;
		}


		/// <summary>
		/// Commands are yielded lazily in this fixed order: the three grid commands first, then the
		/// three attribute commands.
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
			// The "//" XPath searches the whole layout document and takes the first TabPage item
			// in document order.
			XmlNode templateNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (templateNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// The copy is edited instead of the template, so layoutRoot stays unchanged and can
			// serve later calls.
			templateNode = templateNode.Clone();
			// A new Guid on each call keeps ids distinct even when the same tab is rendered for
			// several layout sizes.
			SDLayoutHelper.SetProperty(templateNode, "id", Guid.NewGuid()); // IDs should be unique
			SDLayoutHelper.SetProperty(templateNode, "itemControlName", this.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(templateNode, "caption", Title);
			SDLayoutHelper.SetProperty(templateNode, "enabled", true);
			SDLayoutHelper.SetProperty(templateNode, "visible", true);
			SDLayoutHelper.SetProperty(templateNode, "image", Image);
			SDLayoutHelper.SetProperty(templateNode, "unselectedImage", UnselectedImage);

			// The template's first child is taken as the inner table; a template with no children
			// is rejected below.
			XmlNode tabInnerTableNode = templateNode.FirstChild;
			if (tabInnerTableNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(tabInnerTableNode, "controlName", this.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(tabInnerTableNode, "id", Guid.NewGuid());
			// Any markup the template had inside the inner table is replaced by content generated
			// for size s, using the grid scroll height map from the root form.
			tabInnerTableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// Only the edited copy is serialized and returned.
			return templateNode.OuterXml;
		}



		public override int GetHelpPageId()
		{
			// Returns a fixed help page id.
			return 19978;
		}

	}
}
