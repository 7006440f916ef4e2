/*
 * Models one tab page in a panel designer: it holds the tab's title, its two images and its
 * responsive sizes, supplies default values for some of them, and offers commands for adding grids
 * and attributes. GetLayout renders the tab by cloning the first "TabPage" item found in the
 * layout document. It stamps the copy with fresh ids, control names and property values, then
 * fills the copy's first child with table content for the requested layout size. The caption falls
 * back from Title to InternalName to the base caption.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetLayout passes "Tab" and "TabInnerTable" to GetControlNameFromId, which match the first
    /// arguments of the two control definitions below.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),InternalNameVisible = true, 
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]

    [ControlDefAttribute("TabInnerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Default, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Default, "Tab_{InternalName}", false)]

    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The caption falls back in steps: a non-empty Title wins, then a non-empty
                // InternalName, then the base caption.
                if (string.IsNullOrEmpty(Title))
                {
                    if (string.IsNullOrEmpty((string)this.InternalName))
                    {
                        return base.InternalCaption;
                    }
                    return (string)this.InternalName;
                }
                return Title;
            }
        }

        /// <summary>
        /// GetDefaultValue below handles the "Title" case by deriving a spaced-out form of
        /// InternalName.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("Title");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("Image");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Image", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("UnselectedImage");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("UnselectedImage", value);
            }
        }

        /// <summary>
        /// GetDefaultValue handles the "ResponsiveSizes" case through SDLayoutHelper.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Any property name other than "Title" or "ResponsiveSizes" yields a null value and
            // false, which reports that no default exists.
            if ((string)propertyName != "Title")
            {
                if ((string)propertyName != "ResponsiveSizes")
                {
                    value = null;
                    return false;
                }
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // When the helper returns null, false is reported instead of a null default.
                return value != null;
            }
            // A space is inserted only between a lowercase letter and a following uppercase
            // letter. For example, "CustomerInfo" becomes "Customer Info", while "URLPage" stays
            // unchanged because it has no lowercase-then-uppercase pair.
            value = Regex.Replace((string)properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            return value != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // This is an iterator, so each enumeration creates new command instances, always in
            // this fixed order of three grid commands followed by three attribute commands.
            yield return (IBaseDesignerNodeCommand)new CommandAddGridFromTransaction();
            yield return (IBaseDesignerNodeCommand)new CommandAddGridFromDataProvider();
            yield return (IBaseDesignerNodeCommand)new CommandAddGridFromSDT();
            yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromTransaction();
            yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromSDT();
            yield return (IBaseDesignerNodeCommand)new CommandAddAttributesFromDataProvider();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // A leading "//" in XPath searches the whole document that contains layoutRoot, and
            // SelectSingleNode returns the first match in document order.
            XmlNode item = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (item == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
            // Clone makes a deep, detached copy, so the template item in the layout document stays
            // unchanged and can be reused on later calls.
            item = item.Clone();
            // A new Guid is created on every call, so rendering the same tab twice gives two
            // different ids.
            SDLayoutHelper.SetProperty(item, "id", (object)Guid.NewGuid());
            SDLayoutHelper.SetProperty(item, "itemControlName", (object)this.GetControlNameFromId("Tab"));
            SDLayoutHelper.SetProperty(item, "caption", (object)Title);
            SDLayoutHelper.SetProperty(item, "enabled", (object)true);
            SDLayoutHelper.SetProperty(item, "visible", (object)true);
            SDLayoutHelper.SetProperty(item, "image", (object)Image);
            SDLayoutHelper.SetProperty(item, "unselectedImage", (object)UnselectedImage);
            // The first child of the cloned item is treated as the tab's inner table, and its
            // control name and id are overwritten next.
            XmlNode innerTable = item.FirstChild;
            if (innerTable == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
            }
            SDLayoutHelper.SetProperty(innerTable, "controlName", (object)this.GetControlNameFromId("TabInnerTable"));
            SDLayoutHelper.SetProperty(innerTable, "id", (object)Guid.NewGuid());
            // Setting InnerXml replaces all existing children of the inner table with the content
            // generated for layout size s. This uses the node's responsive sizes and the grid
            // scroll height map of the form's root element.
            innerTable.InnerXml = (string)SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            // Only the markup string is returned, and the clone is never inserted into layoutRoot.
            return (string)item.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
