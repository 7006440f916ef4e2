/*
 * Models a tab in a panel designer that holds a title, two image references and responsive sizes.
 * It supplies defaults for the title and sizes, offers commands for adding grids and attributes,
 * and renders itself as layout XML. GetLayout copies the first TabPage item in the layout template
 * and stamps it with fresh ids, control names and property values. It then fills the copy's first
 * child table with content built for the requested layout size. All properties are stored by name
 * in the base class property bag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two control ids declared here, "Tab" and "TabInnerTable", are the ones GetLayout passes
	/// to GetControlNameFromId.
	/// </summary>
	[ControlDef("Tab", ControlType_Enum.Container, ControlVisibilityType_Enum.FormLayout, "Tab_{InternalName}")]
	[ControlDef("TabInnerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.FormLayout, "TabInnerTable_{InternalName}")]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Uses the first non-empty value among Title and InternalName, and falls back to
				// the base caption when both are empty.
				return string.IsNullOrEmpty(Title)
					? (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName)
					: Title;
			}
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition()]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Title")
			{
				// Inserts a space wherever a lowercase ASCII letter is followed by an uppercase
				// one, so an InternalName of "CustomerData" gives the title "Customer Data".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
					"([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}

			// Returns false when the name matched neither case or the resolved value was null, so
			// the caller gets no default.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever name is passed.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// New command instances are created on each enumeration and always come in this order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// A leading "//" searches from the document root, so the first TabPage item in
			// document order becomes the template.
			XmlNode selectNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (selectNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

			// Clone copies the template deeply and leaves the copy detached, so the template in
			// the layout document is not changed.
			XmlNode newNode = selectNode.Clone();

			// A new Guid is made on every call, so each generated tab gets a distinct id even when
			// GetLayout runs once per layout size.
			SDLayoutHelper.SetProperty(newNode, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(newNode, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(newNode, "caption", Title);
			SDLayoutHelper.SetProperty(newNode, "enabled", true);
			SDLayoutHelper.SetProperty(newNode, "visible", true);
			SDLayoutHelper.SetProperty(newNode, "image", Image);
			SDLayoutHelper.SetProperty(newNode, "unselectedImage", UnselectedImage);

			// The cloned item's first child is treated as the tab's inner table.
			XmlNode children = newNode.FirstChild;
			if (children == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

			SDLayoutHelper.SetProperty(children, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(children, "id", Guid.NewGuid());
			// Replaces the table's whole inner content with rows built for size s, using the grid
			// scroll height map taken from the form at the designer part's root.
			children.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// Returns the serialized item as text rather than a node.
			return newNode.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
