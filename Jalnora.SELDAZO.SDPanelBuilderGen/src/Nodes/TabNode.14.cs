/*
 * Models a tab in a panel designer and turns it into layout XML. Each property is kept in the
 * node's property bag under its own name. GetDefaultValue fills in Title and ResponsiveSizes when
 * they are not set. GetLayout copies the first TabPage item found in the layout document, stamps
 * the tab's values onto the copy, and rebuilds the copy's first child as the tab's inner table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Extensions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false,
		"LanviRa.Resources.Icons, Tab",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("Tab", ControlType_Enum.Element, ControlVisibilityType_Enum.ChildrenOnly, "Tab_{InternalName}", false), ControlDef("TabInnerTable", ControlType_Enum.Element, ControlVisibilityType_Enum.ChildrenOnly, "TabInnerTable_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back from Title to InternalName and then to the base caption, so an empty
				// Title still shows a readable name.
				return (string.IsNullOrEmpty(this.Title)) ? ((string.IsNullOrEmpty(this.InternalName)) ? (string)base.InternalCaption : (string)this.InternalName) : this.Title;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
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
			value = null;

			// For a Title default, a space goes between each lowercase letter and the uppercase
			// letter after it: InternalName "CustomerData" gives "Customer Data".
			if (propertyName == "Title")
			{
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			// Returns false for any other property name, and when the helper returns null, so the
			// caller knows no default was produced.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property stays visible, whatever its name or the bag's contents.
			return true;
		}

		/// <summary>
		/// Each enumeration builds new command instances, always in this order.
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
		/// Returns the tab's layout as an XML string for one layout size, built from a copy of a
		/// TabPage template item.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading // searches the whole document that layoutRoot belongs to, not just
			// layoutRoot's subtree, and only the first match is used.
			XmlNode layout = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (layout == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}

			// Working on a clone leaves the template item in the document unchanged.
			XmlNode itemElement2 = layout.Clone();

			// Each call creates new ids, so repeated layouts never share an id.
			SDLayoutHelper.SetProperty(itemElement2, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(itemElement2, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(itemElement2, "caption", this.Title);
			SDLayoutHelper.SetProperty(itemElement2, "enabled", true);
			SDLayoutHelper.SetProperty(itemElement2, "visible", true);
			SDLayoutHelper.SetProperty(itemElement2, "image", this.Image);
			SDLayoutHelper.SetProperty(itemElement2, "unselectedImage", this.UnselectedImage);

			// The inner table is taken to be the clone's first child; without one, the layout
			// can't be built.
			XmlNode df1 = itemElement2.FirstChild;
			if (df1 == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
			}

			SDLayoutHelper.SetProperty(df1, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(df1, "id", Guid.NewGuid());
			// Replaces the table's template contents with the content for size s, using this
			// node's ResponsiveSizes and the root form's grid scroll-height map.
			df1.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			return itemElement2.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
