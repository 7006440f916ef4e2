/*
 * Models a tab page in a panel designer: it holds title, image and responsive-size properties,
 * supplies default values for some of them, offers commands that add grids and attributes, and
 * renders itself into layout XML. GetLayout copies the first TabPage item template found in the
 * layout document. It then fills in the tab-level values and replaces the content of the
 * template's inner table with what SDLayoutHelper builds for the requested size. Property values
 * are read and stored through the base node's property bag by name.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "TabInnerTable_{InternalName}")]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Tab_{InternalName}")]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName:Title")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// The caption falls back from Title to InternalName to the base caption. For example, an
        /// empty Title with InternalName "Details" shows "Details".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(Title))
                {
                    if (!String.IsNullOrEmpty(InternalName))
                        return InternalName;

                    return base.InternalCaption;
                }
                return Title;
            }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        [NodePropertyDefinition,
         BaseDesignerNodeVisibleResolver("OnParentChange"),
         BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #region Interface implementation
        #region INodeGetDefaultValue

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    // Inserts a space at each lowercase-to-uppercase boundary, so "CustomerInfo"
                    // becomes "Customer Info". Runs of capitals are not split, so "URLList" stays
                    // unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    break;
            }
            // A null result, including any property name not handled above, reports that no
            // default is available.
            return (value != null);
        }

        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// Every property is reported visible, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }
        #endregion

        #region IGetCommands

        /// <summary>
        /// The commands are produced lazily in this fixed order, and each enumeration creates new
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

        #endregion

        #region ISDLayoutGenerator
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The "//" path searches the whole document that layoutRoot belongs to, not only its
            // descendants, and only the first match is used.
            XmlNode node = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (node != null)
            {
                // Working on a clone leaves the template in the layout untouched, so later tabs
                // can copy it again.
                node = node.Clone();

                // A new GUID is generated on every call, so two renderings of the same tab carry
                // different ids.
                node.SetProperty("id", Guid.NewGuid());
                node.SetProperty("itemControlName", GetControlNameFromId("Tab"));
                node.SetProperty("caption", Title);
                node.SetProperty("enabled", true);
                node.SetProperty("visible", true);

                node.SetProperty("image", Image);
                node.SetProperty("unselectedImage", UnselectedImage);

                // The template's first child is taken to be the tab's inner table. If it is
                // missing, an error is raised rather than emitting a tab without content.
                XmlNode tableNode = node.FirstChild;
                if (tableNode == null)
                {
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControlTables);
                }
                tableNode.SetProperty("controlName", GetControlNameFromId("TabInnerTable"));
                tableNode.SetProperty("id", Guid.NewGuid());
                // Any markup the template table already held is discarded and replaced by content
                // generated for size s from ResponsiveSizes.
                tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);

                return node.OuterXml;
            }
            // A layout without any TabPage item cannot render tabs, so this is treated as an error
            // rather than returning an empty string.
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainTabPageControls);
        }
        #endregion
        #endregion
        #region Generator help
        public override int GetHelpPageId()
        {
            return 19978;
        }
        #endregion
    }
}
