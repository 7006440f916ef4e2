/*
 * Represents one tab page in an SD panel design and renders it as layout XML. Title, images and
 * responsive sizes are stored as node properties, and defaults are supplied for the title and the
 * responsive sizes. GetLayout copies the TabPage template item found in the layout document,
 * stamps new ids, control names and property values on the copy, and fills the copy's first child
 * with table content built for the requested layout size. The node also offers commands that add
 * grids and attributes from transactions, data providers or SDTs.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers.Reflection;
	using Artech.Common.Helpers.Serializer;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.CustomTypes;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Artech.Genexus.Common;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using System.Xml;

	/// <summary>
	/// The two ControlDef entries declare the ids "Tab" and "TabInnerTable" that GetLayout passes
	/// to GetControlNameFromId for the outer item and the inner table.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription =  "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.table, ControlVisibilityType_Enum.Dynamic, @"TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.table, ControlVisibilityType_Enum.Dynamic, @"Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back in order: a non-empty Title, then a non-empty InternalName, then the base
			// caption.
			get { return (string.IsNullOrEmpty(Title))? ((string.IsNullOrEmpty(InternalName))? (string)base.InternalCaption: (string)InternalName) : (string)Title; }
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
			switch(propertyName)
			{
				
				case "Title":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerInfo" becomes "Customer Info", while "ABCTab" has no such pair
					// and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					// The default for the responsive sizes is the one SDLayoutHelper gives for an
					// attributes section, computed from this node.
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			// Returns false both for property names without a default and when the chosen default
			// came back null.
			return (value != null);
		}	
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or bag.
			return true;
		}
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
			// An XPath starting with "//" searches the whole owner document rather than only below
			// layoutRoot, and the first TabPage item in document order is taken.
			XmlNode layout = layoutRoot.SelectSingleNode(@"//item[@itemControlName=""TabPage""]");

			if (layout != null)
			{				
				// Works on a deep copy, so the shared template is left unchanged and each call
				// produces a separate item with its own new Guid.
				layout = layout.Clone();
				SDLayoutHelper.SetProperty(layout, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(layout, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(layout, "caption", Title);
				SDLayoutHelper.SetProperty(layout, "enabled", true);
				SDLayoutHelper.SetProperty(layout, "visible", true);
				SDLayoutHelper.SetProperty(layout, "image", Image);
				SDLayoutHelper.SetProperty(layout, "unselectedImage", UnselectedImage);
				// The template's first child is treated as the tab's inner table, and a template
				// without children is rejected.
				XmlNode innerTableLayoutRoot = layout.FirstChild;
				if (innerTableLayoutRoot == null)
				{
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				}
				SDLayoutHelper.SetProperty(innerTableLayoutRoot, "controlName", GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(innerTableLayoutRoot, "id", Guid.NewGuid());
				// Replaces whatever the template's inner table held with the rows generated from
				// ResponsiveSizes for size s.
				innerTableLayoutRoot.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
				
				return layout.OuterXml;
			}
			// Reached only when the layout document has no TabPage item to copy.
			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
