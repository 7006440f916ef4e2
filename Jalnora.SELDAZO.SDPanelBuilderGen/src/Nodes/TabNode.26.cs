/*
 * Describes a tab within a panel layout. It keeps its title, images and responsive sizes in the
 * node's property bag and supplies their defaults and visibility to the designer. It lists the
 * commands that add grids or attribute sets under the tab. When the layout is built, GetLayout
 * copies the first TabPage item found in the layout XML as a template, fills in this tab's values
 * and inner table, and returns the result as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.NodeDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes the ids "Tab" and "TabInnerTable" to GetControlNameFromId, matching these
	/// two ControlDef entries.
	/// </summary>
	[ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "TabInnerTable_{InternalName}", false)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Fallback order: Title first, then InternalName, then the base caption.
				return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName) : Title;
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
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

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":

					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerInfo" becomes "Customer Info", while "ABCDef" has no such pair
					// and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");

					break;
				case "ResponsiveSizes":

					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

					break;
				default:

					value = null;
					break;
			}

			// Reports a default only when one was produced; unknown property names yield null and
			// false.
			return value != null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or bag.
			return true;
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// An iterator, so new command instances are created on each enumeration.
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
			// The leading "//" searches the whole document that layoutRoot belongs to, and the
			// first matching TabPage item serves as the template.
			XmlNode node = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
			}

			// A deep copy, so filling in this tab's values leaves the template inside layoutRoot
			// unchanged.
			XmlNode result = node.Clone();

			// A fresh Guid on every call keeps the ids of generated tabs distinct.
			SDLayoutHelper.SetProperty(result, "id", Guid.NewGuid());
			SDLayoutHelper.SetProperty(result, "itemControlName", GetControlNameFromId("Tab"));
			SDLayoutHelper.SetProperty(result, "caption", this.Title);
			SDLayoutHelper.SetProperty(result, "enabled", true);
			SDLayoutHelper.SetProperty(result, "visible", true);
			SDLayoutHelper.SetProperty(result, "image", this.Image);
			SDLayoutHelper.SetProperty(result, "unselectedImage", this.UnselectedImage);

			// The template's first child is taken as the tab's inner table.
			XmlNode grid = result.FirstChild;

			if (grid == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
			}

			SDLayoutHelper.SetProperty(grid, "controlName", GetControlNameFromId("TabInnerTable"));
			SDLayoutHelper.SetProperty(grid, "id", Guid.NewGuid());
			// Replaces the table's contents with this tab's children laid out for size s.
			grid.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// The clone is never inserted into layoutRoot; the caller receives only its serialized
			// XML.
			return result.OuterXml;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
