/*
 * Defines the designer node for one tab page: its title, images and responsive sizes live in the
 * node's property bag, with defaults supplied on demand by GetDefaultValue. GetLayout turns the
 * node into layout XML by copying a tab-page template item found in the layout document. It stamps
 * the node's values onto the copy and rebuilds its first child table from the node's content for
 * the requested layout size. GetCommands lists the add-grid and add-attributes actions offered on
 * the node.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Layouts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("TabInnerTable", ControlType_Enum.None, ControlVisibilityType_Enum.Design, "TabInnerTable_{InternalName}")]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="InternalName:Title")]
	[ControlDef("Tab", ControlType_Enum.None, ControlVisibilityType_Enum.Design, "Tab_{InternalName}")]

	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
	{
        #region Properties

        /// <summary>
        /// Falls back from Title to InternalName to the base caption, so an empty Title with
        /// InternalName "Details" shows "Details".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName) : Title;
            }
        }

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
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

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }



        #endregion

        #region Methods
		/// <summary>
		/// Returns true only when a non-null default was produced, so unknown property names fall
		/// through to null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					// Inserts a space at each lowercase-to-uppercase boundary, e.g. "OrderDetails"
					// becomes "Order Details"; runs of capitals such as "ABC" stay joined.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
				default:
					value = null;
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Every property is reported visible, whatever its name or the bag's contents.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// An iterator, so fresh command instances are created each time the sequence is
		/// enumerated.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand>  GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		/// <summary>
		/// Gets the layout of the TabNodeDef.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tabPage = null;

			// get the new tab item.
			tabPage = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

			if (tabPage != null)
			{
				// XmlNode.Clone is a deep copy, so the template item stays untouched and the copy
				// is detached from the document.
				tabPage = (XmlNode)tabPage.Clone();

				// set properties.
				SDLayoutHelper.SetProperty(tabPage, "id", Guid.NewGuid());
				// The ids "Tab" and "TabInnerTable" match the ControlDef attributes declared on
				// this class.
				SDLayoutHelper.SetProperty(tabPage, "itemControlName", GetControlNameFromId("Tab"));
				SDLayoutHelper.SetProperty(tabPage, "caption", Title);
				SDLayoutHelper.SetProperty(tabPage, "enabled", true);
				SDLayoutHelper.SetProperty(tabPage, "visible", true);
				SDLayoutHelper.SetProperty(tabPage, "image", Image);
				SDLayoutHelper.SetProperty(tabPage, "unselectedImage", UnselectedImage);

                // The template's first child is taken to be the inner table; without one the
                // layout cannot be built.
                XmlNode tabTable = tabPage.FirstChild;
                if (tabTable == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                SDLayoutHelper.SetProperty(tabTable, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tabTable, "id", Guid.NewGuid());

				// Replaces whatever content the template's table had with content built for layout
				// size s from this node's responsive sizes and the form's grid scroll heights.
				tabTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

				// Only the markup string is returned; the copy is never inserted into the layout
				// document.
				return tabPage.OuterXml;
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }


		public override int GetHelpPageId()
		{
			// A fixed id, independent of the node's properties.
			return 19978;
		}

        #endregion
    }
}
