/*
 * Represents a tab in a panel designer and turns it into layout XML. Each property is read from
 * and written to the node's property bag by name. GetDefaultValue fills Title from InternalName
 * and ResponsiveSizes from a helper. GetLayout copies a TabPage template item found in the layout
 * document, stamps this tab's values onto the copy, and fills its first child table with content
 * built for the requested layout size.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Patterns.Common;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabInnerTable", ControlType.Multiple, ControlVisibilityType.Advanced, "TabInnerTable_{InternalName}", false)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
		InternalNameVisible = true, 
		InternalNameDescription = "ControlName", 
		CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType.Multiple, ControlVisibilityType.Advanced, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Falls back from Title to InternalName to the base caption, treating an empty string the
		/// same as null at each step.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					if (string.IsNullOrEmpty(this.InternalName))
						return base.InternalCaption;

					return this.InternalName;
				}
				else
					return this.Title;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return this.GetPropertyValue<KBObjectReference>("Image"); }
			set { this.SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference UnselectedImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("UnselectedImage"); }
			set { this.SetPropertyValue("UnselectedImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			// The regex puts a space between a lowercase letter and the uppercase letter after it,
			// so an InternalName of "CustomerInfo" gives the title "Customer Info".
			if (propertyName == "Title")
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ResponsiveSizes")
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

			// True only when a default was produced; any other property name leaves value null and
			// returns false.
			return value != null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is shown whatever its name.
			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Yields the commands lazily in this fixed order, creating new command instances on each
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
			// A leading "//" searches the whole document that owns layoutRoot, and only the first
			// TabPage item is used as the template.
			XmlNode tabPageNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (tabPageNode != null)
			{
				// XmlNode.Clone is a deep copy, so the template in the layout document stays
				// unchanged and can be cloned again for other tabs.
				XmlNode resultNode = tabPageNode.Clone();

				// A fresh Guid is assigned on every call, so two tabs built from the same template
				// get different ids.
				SDLayoutHelper.SetProperty(resultNode, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(resultNode, "itemControlName", this.GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(resultNode, "caption", this.Title);
				SDLayoutHelper.SetProperty(resultNode, "enabled", true);
				SDLayoutHelper.SetProperty(resultNode, "visible", true);
				SDLayoutHelper.SetProperty(resultNode, "image", this.Image);
				SDLayoutHelper.SetProperty(resultNode, "unselectedImage", this.UnselectedImage);

				// The copy's first child is taken as the tab's inner table; a template with no
				// children cannot be filled.
				XmlNode tabPageTable = resultNode.FirstChild;

				if (tabPageTable == null)
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

				SDLayoutHelper.SetProperty(tabPageTable, "controlName", this.GetControlNameFromId("TabInnerTable"));

				SDLayoutHelper.SetProperty(tabPageTable, "id", Guid.NewGuid());

				// Replaces whatever the template table held with the content generated for this
				// tab's ResponsiveSizes at size s.
				tabPageTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);

				return resultNode.OuterXml;
			}

			// Reached only when the layout has no item whose itemControlName is TabPage.
			throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
