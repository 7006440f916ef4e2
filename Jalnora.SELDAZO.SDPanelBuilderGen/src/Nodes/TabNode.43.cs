/*
 * Models a tab page node in the panel designer and turns it into layout XML. Its properties are
 * read from and written to the node's property bag by name. Title defaults to a spaced form of
 * InternalName. GetLayout clones the layout's TabPage template item, stamps the copy with fresh
 * ids, control names and this node's values, then fills its first child table with generated
 * content for the requested size.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabInnerTable", ControlType_Enum.GeneXus, ControlVisibilityType_Enum.NeverApplicable, "TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.GeneXus, ControlVisibilityType_Enum.NeverApplicable, "Tab_{InternalName}", false)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		/// <summary>
		/// Caption falls back in order: Title, then InternalName, then the base caption when both
		/// are null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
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

		#region INodeGetDefaultValue
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Title":
					// Inserts a space between each lowercase letter and the uppercase letter after
					// it, e.g. "CustomerInfo" becomes "Customer Info". Runs of capitals such as
					// "ABCDef" have no such pair and stay unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
			}
			// Returns true only when a default was produced, so property names other than the two
			// handled cases report no default.
			return value != null;
		}
		#endregion

		#region INodeIsVisibleProperty
		/// <summary>
		/// Every property is reported visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Yields lazily in a fixed order: the three grid commands first, then the three attribute
		/// commands.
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

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The leading "//" searches the whole document that owns layoutRoot, not just its
			// subtree, and only the first TabPage item found is used as the template.
			XmlNode tabPage = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (tabPage != null)
			{
				// Deep-copies the template so the layout's own TabPage stays untouched, and gives
				// the copy a new id so each tab is distinct.
				tabPage = tabPage.Clone();
                SDLayoutHelper.SetProperty(tabPage, "id", Guid.NewGuid());

				SDLayoutHelper.SetProperty(tabPage, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(tabPage, "caption", Title);
				SDLayoutHelper.SetProperty(tabPage, "enabled", true);
				SDLayoutHelper.SetProperty(tabPage, "visible", true);
				SDLayoutHelper.SetProperty(tabPage, "image", Image);
				SDLayoutHelper.SetProperty(tabPage, "unselectedImage", UnselectedImage);

                // The template's first child is taken as the inner table. A TabPage item with no
                // children cannot be filled, so an exception is thrown.
                XmlNode tableTabInnerTable = tabPage.FirstChild;

				if (tableTabInnerTable == null)
					throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

				SDLayoutHelper.SetProperty(tableTabInnerTable, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tableTabInnerTable, "id", Guid.NewGuid());
				// Replaces everything inside the table with content generated for size s,
				// discarding whatever the template held there.
				tableTabInnerTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(node:this, layout: layoutRoot, size: s, responsiveSizes: ResponsiveSizes);

                // Returns the markup of the detached clone for the caller to place in the panel
                // layout.
                return tabPage.OuterXml;
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
		}
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
