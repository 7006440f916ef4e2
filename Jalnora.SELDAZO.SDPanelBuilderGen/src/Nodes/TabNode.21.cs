/*
 * Models a tab page node for a panel designer: its title, selected and unselected images and
 * responsive sizes are stored properties, it supplies defaults for the title and sizes, offers
 * commands that add grids or attributes, and emits the tab's layout XML. GetLayout copies a
 * TabPage template item found under the layout root, stamps it with new ids, this node's control
 * names and property values, then fills its first child table with content built for the requested
 * layout size.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Xml;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Properties;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabInnerTable", ControlType_Enum.SimpleContainer,
		visibility: ControlVisibilityType_Enum.OnlyAsTemplate,
		controlNameMask: "TabInnerTable_{InternalName}")]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
	   InternalNameVisible = true,
	   InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.SimpleContainer,
		visibility: ControlVisibilityType_Enum.OnlyAsTemplate,
		controlNameMask: "Tab_{InternalName}")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back in order: a non-empty Title, then a non-empty InternalName, then the
				// base caption.
				return string.IsNullOrEmpty(Title) ? string.IsNullOrEmpty(InternalName) ? (string)base.InternalCaption : (string)InternalName : Title;
			}
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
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
			if (propertyName == "Title")
			{
				var internalName =properties.GetPropertyValue<string>("InternalName");
						// Inserts a space at each lowercase-to-uppercase boundary, so an
						// InternalName of "CustomerOrders" yields "Customer Orders".
						value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
			}
				else if (propertyName == "ResponsiveSizes")
				{
						value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				}
				else
				{
						value = null;
				}
			

			// Only a non-null value counts as a default, so any other property name yields false;
			// an empty title string still returns true.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name.
			return true;
		}

		/// <summary>
		/// Being an iterator, each enumeration creates new command instances, in this fixed order.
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
			// The leading "//" searches the whole document that holds layoutRoot, and only the
			// first TabPage item found is used as the template.
			XmlNode layout = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (layout != null)
			{
				// Working on a copy leaves the template intact, so later calls and other tabs
				// still find an unmodified TabPage item.
				layout = layout.Clone();
				// A new id on each call keeps tabs generated from the same template distinct.
				layout.SetProperty("id", Guid.NewGuid());
				layout.SetProperty("itemControlName", GetControlNameFromId("Tab"));
				layout.SetProperty("caption", Title);
				layout.SetProperty("enabled", true);
				layout.SetProperty("visible", true);
				layout.SetProperty("image", Image);
				layout.SetProperty("unselectedImage", UnselectedImage);
				// The template's first child is taken to be the tab's inner table; without one no
				// content can be placed, so an exception follows.
				XmlNode table = layout.FirstChild;
				if (table == null)
				{
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				table.SetProperty("controlName", GetControlNameFromId("TabInnerTable"));
				table.SetProperty("id", Guid.NewGuid());
				// Any existing table content is replaced by rows built for size s, using the root
				// form's grid scroll heights.
				table.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

				return layout.OuterXml;
			}
			// Reached only when the layout has no TabPage item to copy.
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
