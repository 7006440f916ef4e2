/*
 * Defines a designer node for one tab page of a panel, whose title, images and responsive sizes
 * are kept in the node's property bag. Its default-value hook derives a title from InternalName
 * and gets responsive sizes from a layout helper. GetLayout clones the first TabPage item found in
 * the layout XML and stamps it with fresh ids, control names and this node's properties. It then
 * fills the clone's first child table with content built for the requested layout size.
 * GetCommands offers commands that add grids or attributes from transactions, data providers or
 * SDTs.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "Tab" and "TabInnerTable" declared here are the ones GetLayout passes to
	/// GetControlNameFromId.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.Control, ControlVisibilityType_Enum.Table, "Tab_{InternalName}", false)]
	[ControlDef("TabInnerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Table, "TabInnerTable_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// The caption prefers Title, then InternalName, and uses the base caption only
				// when both are null or empty.
				if (string.IsNullOrEmpty(Title))
					if (string.IsNullOrEmpty(InternalName))
						return base.InternalCaption;
					else
						return InternalName;
				else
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

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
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
		
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Title":
					// Inserts a space where a lowercase letter is followed by an uppercase one, so
					// "CustomerInfo" becomes "Customer Info", while a run such as "ABC" stays
					// unsplit.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
            }
			// Only "Title" and a non-null "ResponsiveSizes" yield true, and every other name
			// returns false with value null.
			return (value != null);
		}
        
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is shown, whatever its name or bag.
			return true;
		}
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Being an iterator, this creates new command instances each time the sequence is
            // enumerated.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode node;

            // The "//" path searches the whole document from layoutRoot, so the first TabPage item
            // anywhere serves as the template.
            node = layoutRoot.SelectSingleNode(@"//item[@itemControlName=""TabPage""]");
            if (node != null)
            { 
                // Cloning leaves the template in layoutRoot untouched for later tabs, and each
                // copy gets its own new GUID.
                node = (XmlNode)node.Clone();
                SDLayoutHelper.SetProperty(node, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(node, "itemControlName", GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(node, "caption", Title);
                SDLayoutHelper.SetProperty(node, "enabled", true);
                SDLayoutHelper.SetProperty(node, "visible", true);
                SDLayoutHelper.SetProperty(node, "image", Image);
                SDLayoutHelper.SetProperty(node, "unselectedImage", UnselectedImage);
                
                // The template's first child is treated as the tab's inner table, so a TabPage
                // without children cannot be filled.
                object innerTable = node.FirstChild;
                if (innerTable == null)
                {
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                }
                // The inner table is renamed and given a new id, and then all of its existing
                // content is replaced by the table generated for layout size s.
                SDLayoutHelper.SetProperty(innerTable, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(innerTable, "id", Guid.NewGuid());
				((XmlNode)innerTable).InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this);

                // OuterXml includes the tab item element itself, so the caller gets the whole item
                // markup.
                return ((XmlNode)node).OuterXml;
            }
            else
            {
                // Raised when layoutRoot holds no TabPage item to copy.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
