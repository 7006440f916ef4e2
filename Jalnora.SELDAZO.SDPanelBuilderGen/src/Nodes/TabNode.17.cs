/*
 * Defines a tab node for a panel designer. Its properties are kept in the node's property bag
 * under their own names. It supplies defaults for Title and ResponsiveSizes and offers commands
 * that add grids and attributes. GetLayout copies the layout's "TabPage" template item and stamps
 * it with new ids and this tab's values. It then rebuilds that item's first child as the tab's
 * inner table for the requested layout size, and throws if the template item or its child is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the two internal controls, "Tab" and "TabInnerTable", that GetLayout resolves
    /// through GetControlNameFromId; the ids passed there must match these names.
    /// </summary>
    [ControlDef("Tab", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "Tab_{InternalName}", false)]
    [ControlDef("TabInnerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "TabInnerTable_{InternalName}", false)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true
        , InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Falls back from Title to InternalName to the base caption. For example, with an empty
        /// Title and InternalName "CustomerData", the caption is "CustomerData".
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(this.Title) ? string.IsNullOrEmpty(base.InternalName) ? (string)base.InternalCaption : this.InternalName : this.Title;

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            // The bag key "Title" must match the case label in GetDefaultValue, or the default
            // resolver no longer reaches this property.
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference Image
        {
            get { return base.GetPropertyValue<KBObjectReference>("Image"); }
            set { this.SetPropertyValue("Image", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference UnselectedImage
        {
            get { return base.GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { this.SetPropertyValue("UnselectedImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #region INodeGetDefaultValue
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Inserts a space wherever a lowercase ASCII letter is followed by an uppercase
                // one, so "CustomerData" becomes "Customer Data", while "ABCTab" has no such pair
                // and stays unchanged.
                case "Title": value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"); break;
                case "ResponsiveSizes": value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;
                default: value = null; break;
            }
            // Reports true only when a default was produced; any other property name yields false
            // with value null.
            return value != null;
        }
        #endregion

        #region IsVisibleProperty
        /// <summary>
        /// Every property stays visible, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }
        #endregion

        #region IGetCommands
        /// <summary>
        /// Iterator method: each enumeration creates six fresh command instances in this fixed
        /// order.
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

        #region layoutGeneration
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The leading "//" searches the whole document that owns layoutRoot, not only its
            // descendants, and takes the first match in document order.
            XmlNode layoutElement = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (layoutElement != null)
            {
                // Clone is a deep copy, so the template item and its children stay untouched for
                // later calls.
                layoutElement = (XmlNode)layoutElement.Clone();
                // A new Guid on each call keeps ids distinct when several tabs or sizes are
                // generated from the same template.
                SDLayoutHelper.SetProperty(layoutElement, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(layoutElement, "itemControlName", this.GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(layoutElement, "caption", this.Title);
                SDLayoutHelper.SetProperty(layoutElement, "enabled", true);
                SDLayoutHelper.SetProperty(layoutElement, "visible", true);
                SDLayoutHelper.SetProperty(layoutElement, "image", this.Image);
                SDLayoutHelper.SetProperty(layoutElement, "unselectedImage", this.UnselectedImage);

                //TabControl is not completely set up... We must add container table here
                //Search for nested table on tabPage layout and replace it
                XmlNode t = layoutElement.FirstChild;
                // The template's first child is taken to be the tab page's table; without it the
                // tab cannot hold content, so generation stops with an exception.
                if (t != null)
                {
                    SDLayoutHelper.SetProperty(t, "controlName", this.GetControlNameFromId("TabInnerTable"));
                    SDLayoutHelper.SetProperty(t, "id", Guid.NewGuid());
                    // Replaces the table's whole inner markup with content generated from this
                    // node's ResponsiveSizes for size s, passing the grid scroll height map taken
                    // from the form's root element.
                    t.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
                }
                else
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                // Returns only the markup of the detached clone; the layout document itself is not
                // changed.
                return layoutElement.OuterXml;
            }
            else
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
