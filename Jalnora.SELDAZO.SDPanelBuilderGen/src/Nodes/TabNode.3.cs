/*
 * Defines a tab page node for a panel designer. Its caption, images and responsive sizes are
 * stored in the base property bag, with defaults for the title and sizes supplied on demand. It
 * also offers commands to add grids and attributes to the tab. To produce layout XML, it copies a
 * TabPage template item found in the layout document and fills the copy's inner table with content
 * built for the requested layout size.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Tab", ControlType_Enum.GB_UNASSIGNED, ControlVisibilityType_Enum.Empty | ControlVisibilityType_Enum.NotEmpty, "Tab_{InternalName}")]
	[ControlDef("TabInnerTable", ControlType_Enum.GB_UNASSIGNED, ControlVisibilityType_Enum.Empty | ControlVisibilityType_Enum.NotEmpty, "TabInnerTable_{InternalName}")]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// The displayed caption prefers Title, then InternalName, then the base caption, so an
		/// empty Title still yields a usable label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					if (string.IsNullOrEmpty(base.InternalName))
					{
						return base.InternalCaption;
					}
					return base.InternalName;
				}
				return Title;
			}
		}

		/// <summary>
		/// The resolver attribute is keyed on InternalName, and GetDefaultValue derives the default
		/// title from that name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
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

		/// <summary>
		/// The default for this property comes from SDLayoutHelper's attributes-section sizing in
		/// GetDefaultValue.
		/// </summary>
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
			if (propertyName == "Title")
			{
				// This inserts a space wherever a lowercase letter is followed by an uppercase
				// one, so "GeneralInfo" becomes "General Info", while "ABCDef" stays unchanged.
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
			// Returning false tells the caller that no default was supplied, either because the
			// property is unhandled or because the resolved value is null.
			return value != null;
		}

		/// <summary>
		/// Every property of this node is reported as visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// The iterator yields six commands in a fixed order and creates new instances on each
		/// enumeration.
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
			// The leading "//" searches the whole document that contains layoutRoot, not just its
			// subtree, and only the first TabPage item is used.
			XmlNode xmlNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			XmlNode xmlNode2 = xmlNode;
			if (xmlNode2 != null)
			{
				// The template is cloned so that it stays untouched, and each call stamps its own
				// new id and this node's caption and images onto the copy.
				xmlNode2 = (XmlNode)xmlNode2.Clone();
				xmlNode2.SetProperty("id", Guid.NewGuid());
				xmlNode2.SetProperty("itemControlName", GetControlNameFromId("Tab"));
				xmlNode2.SetProperty("caption", Title);
				xmlNode2.SetProperty("enabled", true);
				xmlNode2.SetProperty("visible", true);
				xmlNode2.SetProperty("image", Image);
				xmlNode2.SetProperty("unselectedImage", UnselectedImage);
				// The copy's first child is treated as the tab's inner table. It is renamed, given
				// a new id, and its contents are replaced with table XML built from
				// ResponsiveSizes for size s, using the root form's grid scroll height map.
				object obj = xmlNode2.FirstChild;
				if (obj == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				((XmlNode)obj).SetProperty("controlName", GetControlNameFromId("TabInnerTable"));
				((XmlNode)obj).SetProperty("id", Guid.NewGuid());
				((XmlNode)obj).InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (((FormDesignerPart)base.FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap());
				return xmlNode2.OuterXml;
			}
			// Reached only when the layout has no TabPage template item.
			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id is returned for this node type.
			return 19978;
		}
	}
}
