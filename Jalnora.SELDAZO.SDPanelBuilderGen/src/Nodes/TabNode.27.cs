/*
 * Represents a tab in a panel designer tree. It stores Title, two image references and responsive
 * sizes as node properties, supplies default values for Title and ResponsiveSizes, and offers
 * commands for adding grids and attributes under the tab. GetLayout turns the node into layout
 * XML. It finds the TabPage item in the layout template, deep-clones it, and fills the clone's
 * identity, caption, state and images from this node. It then replaces the clone's inner table
 * content with content that SDLayoutHelper builds for the requested size. The template node is
 * left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Packages.Patterns.UDM;
using Artech.Common.Framework.Layout;

using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.Properties;
using Artech.Common.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, @"LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
	[ControlDef("TabInnerTable", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.PatternToBeUsed, @"TabInnerTable_{InternalName}", false)]
	[ControlDef("Tab", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.PatternToBeUsed, @"Tab_{InternalName}", false)]
	public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Picks the caption by precedence: Title if it is non-empty, otherwise InternalName,
        /// otherwise the base caption. A node with no Title and InternalName "Orders" shows
        /// "Orders".
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(Title))
                {
                    if (String.IsNullOrEmpty(this.InternalName))
                        return (string)base.InternalCaption;

                    return (string)this.InternalName;
                }
                return Title;
            }
        }
        /// <summary>
        /// When unset, the default is derived from InternalName through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<string>("Title"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Title", value); }
        }
        /// <summary>
        /// Reference to an Image object; GetLayout writes it into the tab page's "image" property.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<KBObjectReference>("Image"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Image", value); }
        }
        /// <summary>
        /// Written into the tab page's "unselectedImage" property, next to Image.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition]
        public KBObjectReference UnselectedImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("UnselectedImage", value); }
        }
		/// <summary>
		/// The attributes tie visibility to parent changes and the default to nodes being added or
		/// removed. GetLayout passes this value to build the tab's inner table.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("ResponsiveSizes", value); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one. For example, "CustomerInfo" becomes "Customer Info", while
                    // "ABC" stays unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>(
                    "InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return value != null;
                case "ResponsiveSizes":
                    // The default is computed from this node by the helper; a null result reports
                    // that no default exists.
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                default:
                    // Any other property has no default here, so callers get false and a null
                    // value.
                    value = null;
                    return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of this node is visible, whatever its name or bag.
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Commands are yielded lazily, so each enumeration creates new command instances.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();         
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The "//" prefix searches the whole document that layoutRoot belongs to, and the
            // first TabPage item in document order is used.
            XmlNode tabPageControl = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (tabPageControl != null)
            {
                // XmlNode.Clone is a deep copy, so the template, children included, can be reused
                // for every tab without being modified.
                XmlNode newTabPageControl = (XmlNode)tabPageControl.Clone();
                // A fresh GUID gives every generated tab page a unique id, even when several tabs
                // are cloned from the same template.
                SDLayoutHelper.SetProperty(newTabPageControl, "id", (object)Guid.NewGuid());
                // Uses the control name registered for the "Tab" ControlDef declared on this
                // class.
                SDLayoutHelper.SetProperty(newTabPageControl, "itemControlName", GetControlNameFromId("Tab"));

                SDLayoutHelper.SetProperty(newTabPageControl, "caption", Title);
                SDLayoutHelper.SetProperty(newTabPageControl, "enabled", (object)(true));
                SDLayoutHelper.SetProperty(newTabPageControl, "visible", (object)(true));

                SDLayoutHelper.SetProperty(newTabPageControl, "image", Image);

                SDLayoutHelper.SetProperty(newTabPageControl, "unselectedImage", UnselectedImage);

                /* Assign the XML of the inner table of the tab page to the layout we are creating. */
                XmlNode tabSkipSectionItem = newTabPageControl.FirstChild;

                // The template's first child must be the inner table; a tab page without children
                // cannot be filled, so generation stops here.
                if (tabSkipSectionItem == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                SDLayoutHelper.SetProperty(tabSkipSectionItem, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tabSkipSectionItem, "id", (object)Guid.NewGuid());

                // Replaces the whole inner table content with the table content built for size s
                // from this node's ResponsiveSizes.
                tabSkipSectionItem.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);

                // The caller receives the filled clone as a serialized XML string.
                return newTabPageControl.OuterXml;
            }
            else
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 19978;
        }
    }
}
