/*
 * Represents a tab page in the panel designer and turns it into layout XML. Its title, images and
 * responsive sizes live in the node's property bag, read and written by name through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue supplies starting values for some of
 * them. GetLayout copies a TabPage item found in the layout tree, stamps this node's values onto
 * the copy, and fills its first child with the content generated for one layout size.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Topics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
#pragma warning disable 1591
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Two controls are declared: the tab itself and the table inside it, each named from
	/// InternalName, which GetLayout resolves through GetControlNameFromId.
	/// </summary>
	[ControlDef("TabInnerTable", ControlType.Table, ControlVisibilityType.Dynamic, "TabInnerTable_{InternalName}")]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType.Table, ControlVisibilityType.Dynamic, "Tab_{InternalName}")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption {
			get {
				// The caption falls back in order: Title if set, else InternalName, else the base
				// caption.
				if (string.IsNullOrEmpty(Title))
				{
					if(string.IsNullOrEmpty(this.InternalName))
					{
						return base.InternalCaption;
					}
					return this.InternalName;
				}
				return Title; ;

			}
			
		}
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference UnselectedImage
		{
			get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { SetPropertyValue("UnselectedImage", value); }
		}
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The default sizes come from the helper that computes attribute-section defaults,
				// applied to this node.
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Title":
					// Puts a space wherever a lowercase letter is followed by an uppercase one, so
					// an InternalName of "CustomerInfo" gives the title "Customer Info".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");//to be a more descriptive name
					break;
				default:
					value = null;
					break;
			}
			// Reports success only when a value was produced; unknown names yield null and false.
			return value != null;
		}
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}
		
		#region IGetCommands Members
		/// <summary>
		/// The commands are produced lazily, and each enumeration creates new command instances.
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

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The leading // searches the whole layout document, and only the first matching
			// TabPage item is used as the template.
			var tabPageNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
			if (tabPageNode != null)
			{
				// Works on a clone so the template item in layoutRoot stays unchanged for later
				// calls.
				tabPageNode = tabPageNode.Clone();
				// A fresh GUID per call gives each generated tab page its own id.
				Guid tabPageId = Guid.NewGuid();
				SDLayoutHelper.SetProperty(tabPageNode, "id", tabPageId);
				SDLayoutHelper.SetProperty(tabPageNode, "itemControlName", this.GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(tabPageNode, "caption", this.Title);
				SDLayoutHelper.SetProperty(tabPageNode, "enabled", true);
				SDLayoutHelper.SetProperty(tabPageNode, "visible", true);
				SDLayoutHelper.SetProperty(tabPageNode, "image", this.Image);
				SDLayoutHelper.SetProperty(tabPageNode, "unselectedImage", this.UnselectedImage);

				// The template's first child is treated as the tab's inner table, and a template
				// without one is rejected.
				var node = tabPageNode.FirstChild;
				if (node == null)
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
				SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
				// Grid scroll heights come from the root SDForm and are passed to the content
				// generator with the other inputs.
				Dictionary<string, int?> gridScrollHeightMap = (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap();
				// Replaces whatever the template table held with this node's content for layout
				// size s.
				node.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, gridScrollHeightMap);
				return tabPageNode.OuterXml;
			}
			// Reached only when the layout has no TabPage item to copy.
			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls); ;

		}
		
		#endregion

		public override int GetHelpPageId()
		{
			return 19978;
		}
		
	}
}
