/*
 * Models a tab page as a panel designer node. It exposes a title, two image references and
 * responsive sizes as node properties, supplies defaults for the title and the sizes, and offers
 * commands that add grids and attributes. GetLayout clones the first item whose itemControlName is
 * TabPage in the layout XML. It stamps fresh ids, control names and this tab's properties on the
 * clone, then fills the clone's first child with table content built for the requested layout
 * size.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using SDLayoutHelper = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetLayout passes the control ids Tab and TabInnerTable declared here to
    /// GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab",typeof(Icons),
                    InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.SD, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Html, ControlVisibilityType_Enum.SD, "Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // The caption falls back from Title to InternalName to the base caption. For
                // example, an empty Title with InternalName MainTab gives MainTab.
                if (string.IsNullOrEmpty(Title))
                {
                    if (string.IsNullOrEmpty(InternalName))
						return (string)base.InternalCaption;
					else
						return (string)InternalName;
                }
                else
                    return Title;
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

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one.
				// GeneralInfo becomes General Info, while ABCTab stays unchanged because no such
				// pair occurs.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else
				if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				value = null;
			
			// Reports success only when a value was produced, so any other property name yields
			// false with a null value.
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name.
			return true;
		}

        /// <summary>
        /// Commands are yielded lazily in this fixed order, and each enumeration creates new
        /// command instances.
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
			XmlNode tabElement = null;

			// The leading // searches the whole owning document rather than only below layoutRoot,
			// and the first match in document order wins.
			tabElement = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (tabElement != null)
            {
				// Working on a clone leaves the matched item in the layout unchanged, so repeated
				// calls start from the same item.
				tabElement = tabElement.Clone();

				// A new Guid is assigned on every call, so two renders of the same tab never share
				// an id.
				SDLayoutHelper.SetProperty(tabElement, "id", Guid.NewGuid());
				SDLayoutHelper.SetProperty(tabElement, "itemControlName", GetControlNameFromId("Tab"));

				SDLayoutHelper.SetProperty(tabElement, "caption", this.Title);
				SDLayoutHelper.SetProperty(tabElement, "enabled", true);
				SDLayoutHelper.SetProperty(tabElement, "visible", true);
				SDLayoutHelper.SetProperty(tabElement, "image", this.Image);
				SDLayoutHelper.SetProperty(tabElement, "unselectedImage", this.UnselectedImage);

				// The first child of the item is treated as the tab's inner table. An item without
				// children is rejected with its own message.
				XmlNode tabContent = tabElement.FirstChild;

				if (tabContent == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

				SDLayoutHelper.SetProperty(tabContent, "controlName", this.GetControlNameFromId("TabInnerTable"));
				SDLayoutHelper.SetProperty(tabContent, "id", Guid.NewGuid());
				// Replaces whatever the inner table held with rows generated for size s from this
				// tab's ResponsiveSizes and the root form's grid scroll height map.
				tabContent.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection((ResponsiveSizes)this.ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

				// The caller receives serialized XML, not a node attached to the layout document.
				return tabElement.OuterXml;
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
