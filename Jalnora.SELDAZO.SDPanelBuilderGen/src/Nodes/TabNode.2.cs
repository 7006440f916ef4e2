/*
 * Models a single tab page in the panel designer and turns it into layout XML. Title, Image,
 * UnselectedImage and ResponsiveSizes are kept in the node's property bag, and GetDefaultValue
 * fills in Title and ResponsiveSizes when they are unset. GetSupportChildsTypes limits which child
 * nodes the tab may hold. GetLayout copies the first TabPage template item in the layout and
 * writes fresh ids, control names and these property values into the copy. It then rebuilds the
 * copy's inner table from the tab's children for the requested layout size.
 */
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Model;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetLayout looks up the control ids "Tab" and "TabInnerTable" through GetControlNameFromId to
    /// name the tab item and its inner table.
    /// </summary>
    [ControlDef("Tab", ControlType_Enum.None, ControlVisibilityType_Enum.Both, "Tab_{InternalName}")]
    [ControlDef("TabInnerTable", ControlType_Enum.None, ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}")]
    [NodeDefinition("Tab", false, "Tab", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public override string InternalCaption
        {
            get
            {
                // The caption is Title if set, then InternalName, then the base caption. With an
                // empty Title and InternalName "Main", it is "Main".
                return string.IsNullOrEmpty(Title) ? (string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName) : Title;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(EmbeddedPageNode);
            yield return typeof(AttributesNode);
            yield return typeof(ActionsNode);
            yield return typeof(UserRegionNode);
            yield return typeof(TextBlockNode);
            yield return typeof(ActionNode);
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(FreeStyleGridNode);
            yield return typeof(LayoutGridNode);
            yield return typeof(LayoutContentNode);
            yield return typeof(VariableNode);
            yield return typeof(AttributeNode);
            // The yield break ends the sequence before ComponentNode, so a tab with any
            // BaseGridNode ancestor cannot hold components.
            if (this.IsInsideParentType<BaseGridNode>())
            {
                yield break;
            }
            yield return typeof(ComponentNode);
        }

        /// <summary>
        /// The default value is filled in by GetDefaultValue from the InternalName property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Image");
            }
            set
            {
                SetPropertyValue("Image", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("UnselectedImage");
            }
            set
            {
                SetPropertyValue("UnselectedImage", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Returns true only when it produced a non-null default; any other property name gives
        /// null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                // Puts a space between a lowercase letter and the uppercase letter after it, so
                // "CustomerInfo" becomes "Customer Info". A name with no such pair, like "Main",
                // stays the same.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", @"$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }
            return value != null;
        }

        /// <summary>
        /// Every property is reported as visible, whatever its name or the bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The XPath starts with "//", so it searches the whole owning document for the first
            // TabPage item, not just the nodes below layoutRoot.
            XmlNode newChild = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (newChild == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
            }
            else 
            {
                // XmlNode.Clone makes a deep copy, so the edits below leave the template in the
                // layout unchanged.
                newChild = newChild.Clone();
            }
            // A new Guid on each call gives every rendered tab a distinct id, even when the same
            // template is copied many times.
            SDLayoutHelper.SetProperty(newChild, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(newChild, "itemControlName", GetControlNameFromId("Tab"));
            SDLayoutHelper.SetProperty(newChild, "caption", Title);
            SDLayoutHelper.SetProperty(newChild, "enabled", true);
            SDLayoutHelper.SetProperty(newChild, "visible", true);
            SDLayoutHelper.SetProperty(newChild, "image", Image);
            SDLayoutHelper.SetProperty(newChild, "unselectedImage", UnselectedImage);
            // The first child of the copied item is taken to be the tab's inner table.
            XmlNode childTable = newChild.FirstChild;
            if (childTable == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
            }
            SDLayoutHelper.SetProperty(childTable, "controlName", GetControlNameFromId("TabInnerTable"));
            SDLayoutHelper.SetProperty(childTable, "id", Guid.NewGuid());
            // InnerXml replaces whatever content the template table had with cells built from this
            // tab's ResponsiveSizes for size s, using the root form's grid scroll height map.
            childTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
            // The copy is not added to layoutRoot; the caller receives only its XML text.
            return newChild.OuterXml;
        }


        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
