/*
 * Models a tab page in a panel designer. Its title, images and responsive sizes are kept in the
 * node's property bag, and it supplies default values for the title and sizes. It also offers
 * commands that add grids or attributes from a transaction, data provider or SDT. GetLayout copies
 * a template tab-page item from the layout XML and stamps new ids, control names, caption and
 * images onto the copy. It then fills the copy's first child table with content built for the
 * requested layout size. A missing template or inner table raises SDPanelDesignerException instead
 * of returning partial XML.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Tab" and "TabInnerTable" are the ones GetLayout passes to GetControlNameFromId for
    /// the page and its inner table.
    /// </summary>
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Both, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Both, "Tab_{InternalName}", false)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
       InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = @"InternalName:Title")]                   
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        #region Properties

        public override string InternalCaption
        {
            // Falls back in order: Title if non-empty, else InternalName if non-empty, else the
            // base caption; e.g. Title null and InternalName "Details" gives "Details".
            get { return this.Title == string.Empty || this.Title == null ? (this.InternalName == string.Empty || this.InternalName == null ? base.InternalCaption : this.InternalName) : this.Title; }
        }

        #region Title

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return (string)GetPropertyValue("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        #endregion

        #region Image

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference Image
        {
            get { return (KBObjectReference)GetPropertyValue("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        #endregion

        #region UnselectedImage

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get { return (KBObjectReference)GetPropertyValue("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }

        #endregion

        #region ResponsiveSizes

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return (ResponsiveSizes)GetPropertyValue("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion  

        #endregion

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Title":
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one, so "CustomerInfo" becomes "Customer Info", while "XMLData"
                    // stays unchanged because no lowercase-uppercase pair occurs.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
            }

            // Only the two handled names can yield true; any other name, or a null from the sizes
            // helper, returns false with value left null.
            return value != null;
        }
		
        public bool IsVisibleProperty
            (
                string propertyName,
                IPropertyBag propertyBag
            )
        {
            // Every property is reported visible, whatever its name or bag contents.
            return true;
        }

        /// <summary>
        /// Yields new command instances on each enumeration, in this fixed order.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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
            XmlNode controlNode = null;

            // A path starting with // searches from the document root of layoutRoot, not just
            // below it, and takes the first match in document order.
            controlNode = layoutRoot.SelectSingleNode(@"//item[@itemControlName=""TabPage""]");

            if (controlNode != null)
            {
                // Clone is deep, so the edits below touch only the copy; editing the template in
                // place would carry this tab's values into every later tab built from it.
                controlNode = controlNode.Clone();
                // A fresh Guid per call means two renderings of the same node never share an id.
                SDLayoutHelper.SetProperty(controlNode, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(controlNode, "itemControlName", this.GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(controlNode, "caption", this.Title);

                //SD Enabled and Visible are always True for a TabPage
                SDLayoutHelper.SetProperty(controlNode, "enabled", true);
                SDLayoutHelper.SetProperty(controlNode, "visible", true);
                SDLayoutHelper.SetProperty(controlNode, "image", this.Image);
                SDLayoutHelper.SetProperty(controlNode, "unselectedImage", this.UnselectedImage);

                // The template's first child node is taken to be the page's inner table container.
                XmlNode tableContainer = controlNode.FirstChild;

                if (tableContainer == null)
                {
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                }

                SDLayoutHelper.SetProperty(tableContainer, "controlName", this.GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tableContainer, "id", Guid.NewGuid());
                // Replaces whatever the template table held with content chosen for size s from
                // this node's ResponsiveSizes.
                tableContainer.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }

            // Returns the serialized copy, leaving the template in layoutRoot unchanged for the
            // next tab.
            return controlNode.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
