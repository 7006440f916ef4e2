/*
 * Models a tab page in the panel designer and turns it into layout XML for one layout size. Tab
 * settings are read from and written to the node's property bag. Title defaults to a spaced form
 * of InternalName, and ResponsiveSizes gets its default from SDLayoutHelper. GetLayout copies the
 * TabPage template item found in the layout, fills in this tab's values, and replaces the content
 * of the template's inner table with the tab's table for that size.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutEngine;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutEngine.Control;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutEngine.Style;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabInnerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.SkipSection, "TabInnerTable_{InternalName}", false)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab",typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.TABLE, ControlVisibilityType_Enum.SkipSection, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue,IGetCommands
	{
		/// <summary>
		/// Falls back in order: Title if it is non-empty, else InternalName if it is non-empty,
		/// else the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(Title) ? string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName : Title; }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof (Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof (Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// The regex puts a space between a lowercase letter and the uppercase letter that
			// follows it, so "myTabPage" becomes "my Tab Page".
			if (propertyName == "Title")
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

			// Returns true only for Title and ResponsiveSizes when a value was produced; any other
			// property name gives false with a null value.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// No property of this node is ever hidden, whatever the property bag holds.
			return true;
		}

		/// <summary>
		/// Commands are yielded lazily in this fixed order, and each enumeration creates new
		/// command instances.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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
			// A path starting with "//" searches from the root of the whole owning document, so
			// the first TabPage item anywhere in it is used as the template.
			XmlNode ele = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (ele == null)
				throw new SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
			
			// Works on a clone so the template stays unchanged, and each call gets fresh ids.
			ele = ele.Clone();
			SDLayoutHelper.SetProperty(ele, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(ele, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(ele, "caption", Title);
			SDLayoutHelper.SetProperty(ele, "enabled", true);
			SDLayoutHelper.SetProperty(ele, "visible", true);
			SDLayoutHelper.SetProperty(ele, "image", Image);
			SDLayoutHelper.SetProperty(ele, "unselectedImage", UnselectedImage);
			// The template's first child is taken to be the tab's inner table; without it no
			// layout can be built.
			XmlNode layout = ele.FirstChild;
			if (layout == null)
				throw new SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
			
			SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(layout, "id", Guid.NewGuid());
			// Replaces whatever the template table held with the table content generated for this
			// size.
			layout.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this);
			return ele.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
