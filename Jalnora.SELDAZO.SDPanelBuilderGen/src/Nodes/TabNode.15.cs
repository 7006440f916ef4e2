/*
 * Defines a tab page node for a panel designer that stores its title, selected and unselected
 * images and responsive sizes in the base property bag, and renders itself as layout XML.
 * GetDefaultValue derives the title from the internal name and asks a layout helper for the
 * responsive sizes. GetLayout copies a TabPage template item from the given layout document, gives
 * it fresh ids, control names and property values, then fills its first child table with content
 * built for the requested layout size. The node also offers a fixed set of commands for adding
 * grids and attributes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Instrumentation;
using Jalnora.Common.Framework.UDM;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Structure;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parsers.UI.ReverseEngineering.SD;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), CaptionProperties="InternalName:Title", InternalNameVisible=true, InternalNameDescription="ControlName")]
	[ControlDef("TabInnerTable", ControlType_Enum.Block, ControlVisibilityType_Enum.Hidden, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Block, ControlVisibilityType_Enum.Hidden, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return (string)GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}
		/// <summary>
		/// Falls back in order: Title if non-empty, else InternalName, else the base caption. For
		/// example, an empty Title with InternalName "Tab1" gives "Tab1".
		/// </summary>
		public override string InternalCaption
		{ get { return (string.IsNullOrEmpty(Title)) ? (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : (string)InternalName) : Title; } }
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get
			{
				return (KBObjectReference)GetPropertyValue<KBObjectReference>("Image");
			}
			set
			{
				SetPropertyValue("Image", value);
			}
		}
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference UnselectedImage
		{
			get
			{
				return (KBObjectReference)GetPropertyValue<KBObjectReference>("UnselectedImage");
			}
			set
			{
				SetPropertyValue("UnselectedImage", value);
			}
		}
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
			get
			{
				return (ResponsiveSizes)GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Title":
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerDetails" becomes "Customer Details". "HTMLPage"
					// stays unchanged because no lowercase letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
			}
			// Reports false for any other property name, and for a known name whose computed value
			// is null, so the caller gets no default.
			return value != null;
		}


		#region INodeIsVisibleProperty implementation

		/// <summary>
		/// Every property is shown, whatever its name or the state of the bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region IGetCommands implementation

		/// <summary>
		/// Yields new command instances on each enumeration, in this fixed order.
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

		#region ISDLayoutGenerator implementation

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" searches the whole document that owns layoutRoot, not only its
			// descendants. The first TabPage item in document order becomes the template.
			XmlNode layoutItem = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (layoutItem != null)
			{
				// Works on a copy so the template in the source document is left unchanged. New
				// GUIDs keep each generated tab's ids distinct across calls.
				layoutItem = layoutItem.Clone();
				SDLayoutHelper.SetProperty(layoutItem, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(layoutItem, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(layoutItem, "caption", Title);
				SDLayoutHelper.SetProperty(layoutItem, "enabled", true);
				SDLayoutHelper.SetProperty(layoutItem, "visible", true);
				SDLayoutHelper.SetProperty(layoutItem, "image", Image);
				SDLayoutHelper.SetProperty(layoutItem, "unselectedImage", UnselectedImage);
				// The template's first child must be the tab's inner table. Its content is
				// replaced below, and without it the layout cannot be built.
				XmlNode rootNode = layoutItem.FirstChild;
				if (rootNode == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				SDLayoutHelper.SetProperty(rootNode, "controlName", GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(rootNode, "id", Guid.NewGuid());
				// Overwrites the copied table's content with rows generated from this node's
				// children for layout size s, using the form's grid scroll height map.
				rootNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}

			// The copy is never attached to the layout document. The caller receives only its XML
			// text.
			return layoutItem.OuterXml;
		}

		#endregion

		#region IDesignerNode Members
		public override int GetHelpPageId()
		{
			return 19978;
		}

	}

	#endregion
}
