/*
 * Represents a tab page as a designer node whose settings live in the base node's property bag. A
 * default Title is derived from InternalName, and the tab offers six commands that add grids or
 * attributes. GetLayout copies the first TabPage item template found in the layout XML and fills
 * in this tab's values. It then regenerates the template's first child table for the requested
 * layout size and returns the result as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "Tab" and "TabInnerTable" that GetLayout passes to GetControlNameFromId match the
	/// two ControlDef names declared here.
	/// </summary>
	[NodeDefinition("Tab", false, $@"LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties= "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotGeneratedInDesigner, "TabInnerTable_{InternalName}")]
	[ControlDef("Tab", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotGeneratedInDesigner, "Tab_{InternalName}")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back from Title to InternalName and then to the base caption. For example, an
		/// empty Title with InternalName "Orders" gives "Orders".
		/// </summary>
		public override string InternalCaption { get => string.IsNullOrEmpty(this.Title) ? string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName : this.Title; }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title { get => base.GetPropertyValue<string>("Title"); set => base.SetPropertyValue("Title", value); }
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image { get => base.GetPropertyValue<KBObjectReference>("Image"); set => base.SetPropertyValue("Image", value); }
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage { get => base.GetPropertyValue<KBObjectReference>("UnselectedImage"); set => base.SetPropertyValue("UnselectedImage", value); }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); set => SetPropertyValue("ResponsiveSizes", value); }
		
		/// <summary>
		/// Returns true only when a non-null default was produced. Any property name other than
		/// Title and ResponsiveSizes yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerOrders" becomes "Customer Orders", while "ABC" stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Every property is reported visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Yields new command instances each time the sequence is enumerated.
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
			// The "//" path searches the whole document and takes only the first match. Cloning it
			// leaves the template in layoutRoot unchanged.
			XmlNode node = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]")?.Clone();
			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}
			// A new Guid is generated on every call, so repeated layouts of the same tab get
			// different ids.
			node.SetProperty("id", Guid.NewGuid());
			node.SetProperty("visible", true);
			node.SetProperty("image", this.Image);
			node.SetProperty("unselectedImage", this.UnselectedImage);
			node.SetProperty("caption", this.Title);
			node.SetProperty("enabled", true);
			node.SetProperty("itemControlName", this.GetControlNameFromId("Tab"));
			// The clone's first child is treated as the tab's inner table, and its existing
			// content is replaced below.
			var firstChild = node.FirstChild;
			if (firstChild == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
			}
			firstChild.SetProperty("controlName", this.GetControlNameFromId("TabInnerTable"));
			firstChild.SetProperty("id", Guid.NewGuid());
			// Replaces the inner table's content with markup generated for layout size s.
			firstChild.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);

			// The clone is never inserted into layoutRoot; only its serialized XML is returned.
			return node.OuterXml;
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
