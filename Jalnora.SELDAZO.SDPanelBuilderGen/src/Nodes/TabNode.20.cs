/*
 * Designer node for a tab page in a panel layout. It keeps Title, Image, UnselectedImage and
 * ResponsiveSizes as stored node properties, supplies defaults for Title and ResponsiveSizes, and
 * offers six commands for adding grids and attributes. GetLayout copies the TabPage item template
 * from the layout XML and stamps it with fresh ids, control names and this node's property values.
 * It then fills the template's first child with table content generated for the requested layout
 * size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.SDModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.TechnicalDesign, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Composite, ControlVisibilityType_Enum.TechnicalDesign, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{

		/// <summary>
		/// The caption prefers Title, then InternalName. It falls back to the base caption only
		/// when both are null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
						return base.InternalCaption;
					return this.InternalName;
				}
				return this.Title;
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Image");
			}
			set
			{
				SetPropertyValue("Image", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference UnselectedImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("UnselectedImage");
			}
			set
			{
				SetPropertyValue("UnselectedImage", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerInfo" becomes "Customer Info". A name without such a pair is
					// returned unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			// A null value means there is no default, so property names not listed above report
			// false.
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or bag.
			return true;
		}

		/// <summary>
		/// Commands are yielded lazily in this fixed order, and each enumeration creates new
		/// command instances.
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
			// Because the XPath starts with "//", it searches the whole document that layoutRoot
			// belongs to, not just its subtree, and takes the first TabPage item found.
			XmlNode tabPageControlTable = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tabPageControlTable == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// Cloning leaves the template in the layout document untouched, so each call starts
			// from the same unmodified template.
			tabPageControlTable = tabPageControlTable.Clone();

			// A new Guid is generated on every call, so each emitted tab gets a distinct id.
			SDLayoutHelper.SetProperty(tabPageControlTable, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(tabPageControlTable, "itemControlName", base.GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(tabPageControlTable, "caption", Title);
			SDLayoutHelper.SetProperty(tabPageControlTable, "enabled", true);
			SDLayoutHelper.SetProperty(tabPageControlTable, "visible", true);
			SDLayoutHelper.SetProperty(tabPageControlTable, "image", this.Image);
			SDLayoutHelper.SetProperty(tabPageControlTable, "unselectedImage", this.UnselectedImage);

			// The template's first child is treated as the tab's inner table. A template with no
			// children makes generation fail with the exception below.
			XmlNode cTable = tabPageControlTable.FirstChild;

			if (cTable == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(cTable, "controlName", base.GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(cTable, "id", Guid.NewGuid());

			// Assigning InnerXml discards whatever content the template's inner table held. It is
			// replaced by content generated for layout size s from ResponsiveSizes, this node, and
			// the root form's grid scroll height map.
			cTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			return tabPageControlTable.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
