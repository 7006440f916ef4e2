/*
 * Defines a tab node for the panel designer. It stores its title, selected and unselected images,
 * and responsive sizes as node properties. It supplies defaults for Title and ResponsiveSizes and
 * offers commands that add grids or attributes from transactions, data providers or SDTs. Layout
 * generation copies a TabPage template item from the layout document, writes new ids, control
 * names and this node's property values onto the copy, and fills the copy's first child with table
 * markup built for the requested layout size.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Attributes;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator.TypeProvider;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes 
{
	/// <summary>
	/// GetLayout passes the two ControlDef ids, Tab and TabInnerTable, to GetControlNameFromId to
	/// name the tab item and its inner table.
	/// </summary>
	[NodeDefinition("Tab", 
		false,
		"LanviRa.Resources.Icons, Tab", 
		typeof(Icons), 
		InternalNameVisible = true,
		InternalNameDescription  = "ControlName",
		CaptionProperties = "InternalName:Title"
	)]
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisiblePropertyExists, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.VisiblePropertyExists, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode,
		INodeIsVisibleProperty,
		ISDLayoutGenerator,
		INodeGetDefaultValue,
		IGetCommands
	{
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The caption falls back in order from Title to InternalName to the base caption.
				// For example, an empty Title with InternalName "Orders" gives "Orders".
				if (string.IsNullOrEmpty(Title))
				{
					if (string.IsNullOrEmpty(InternalName))
						return base.InternalCaption;
					else
						return InternalName;
				}
				return Title;
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Title"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("UnselectedImage", value); }
		}
		
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		// INodeGetDefaultValue
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Title's default is derived from the InternalName value in the given property bag,
			// not from this node's own Title.
			if (propertyName == "Title")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one. For
				// example, "CustomerOrders" becomes "Customer Orders", and "orders" stays
				// unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);	
			}
			// Returns true only when a default was produced. Any other property name leaves value
			// null and returns false.
			return (value != null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or the bag contents.
			return true;
		}
		
		// IGetCommands
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are yielded lazily in this fixed order, and each enumeration creates
			// new command instances.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		// ISDLayoutGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading "//" makes the XPath search the whole owning document. The first TabPage
			// item in document order becomes the template.
			XmlNode tabNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tabNode != null)
			{
				// The deep clone leaves the template in the layout document untouched, so it can
				// serve every tab that is generated.
				XmlNode xmlRoot = tabNode.Clone();
				
				// id, caption, image, and image settings
				SDLayoutHelper.SetProperty(xmlRoot, "id", Guid.NewGuid());
				// The copy already received a new Guid id above, so repeated calls give different
				// ids. Its control name comes from the Tab control definition.
				SDLayoutHelper.SetProperty(xmlRoot, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(xmlRoot, "caption", this.Title);
				SDLayoutHelper.SetProperty(xmlRoot, "enabled", true);
				SDLayoutHelper.SetProperty(xmlRoot, "visible", true);
				SDLayoutHelper.SetProperty(xmlRoot, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlRoot, "unselectedImage", this.UnselectedImage);

				// content
				XmlNode contentNode = xmlRoot.FirstChild;
				// The template's first child is treated as the tab's content table. A template
				// without any child cannot hold content, so generation stops with a designer
				// exception.
				if (contentNode == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				SDLayoutHelper.SetProperty(contentNode, "controlName", GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(contentNode, "id", Guid.NewGuid());
				// Any content in the template's inner table is replaced by markup generated for
				// this node's ResponsiveSizes at layout size s.
				contentNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
				
				// Only the filled copy's markup is returned. The copy is never inserted into the
				// layout document.
				return xmlRoot.OuterXml;
			}
			else
			{
				// A layout document with no TabPage item cannot produce any tab, so the call fails
				// instead of returning empty markup.
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
