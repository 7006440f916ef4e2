/*
 * A designer node that stands for one tab page in a panel layout. Its Title, Image,
 * UnselectedImage and ResponsiveSizes values are kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills in Title from InternalName and
 * ResponsiveSizes from SDLayoutHelper. GetLayout renders the node by copying the layout's TabPage
 * template item, stamping new ids, control names and the node's properties onto it, and filling
 * its first child table with content for the requested layout size.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using System.Xml;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Converters.Properties;
using Jalnora.Common.Converters.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "Tab" and "TabInnerTable", are the ones GetLayout resolves through
    /// GetControlNameFromId. Their name patterns embed InternalName, so the generated control names
    /// follow that name.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleNoEnable, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleNoEnable, "Tab_{InternalName}", false)]
    public class TabNode : BaseDesignerNode,
        INodeGetDefaultValue,
        INodeIsVisibleProperty,
        ISDLayoutGenerator,
        IGetCommands
    {
        public override string InternalCaption
        {
            // Fallback chain: a non-empty Title wins, then a non-empty InternalName, then the base
            // caption. For example, an empty Title with InternalName "MainTab" gives "MainTab".
            get { return (string.IsNullOrEmpty(this.Title)) ? ((string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName) : Title; }
        }

       
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>("UnselectedImage"); }
            set { SetPropertyValue("UnselectedImage", value); }
        }
        
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }



        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    {
                        // Inserts a space wherever a lowercase letter is directly followed by an
                        // uppercase one. "CustomerInfo" becomes "Customer Info", while "ABCTab"
                        // stays unchanged because no lowercase-uppercase pair occurs.
                        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                        break;
                    }

                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }

                default:
                    value = null;
                    break;
            }

            // Reports success only when a non-null value was produced, so unknown property names
            // and null results both return false.
            return ((value != null) ? true : false);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Each enumeration creates new command instances and yields them in this fixed order.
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
            //Insert my node
            XmlNode tabPageNode = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (tabPageNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);

            // The template is deep-cloned so it stays untouched and each call works on its own
            // copy.
            tabPageNode = tabPageNode.Clone();
            // A fresh Guid per call means repeated renders of the same node never share an id.
            SDLayoutHelper.SetProperty(tabPageNode, "id", Guid.NewGuid());
            SDLayoutHelper.SetProperty(tabPageNode, "itemControlName", GetControlNameFromId("Tab"));
            SDLayoutHelper.SetProperty(tabPageNode, "caption", this.Title);
            SDLayoutHelper.SetProperty(tabPageNode, "enabled", true);
            SDLayoutHelper.SetProperty(tabPageNode, "visible", true);
            SDLayoutHelper.SetProperty(tabPageNode, "image", this.Image);
            SDLayoutHelper.SetProperty(tabPageNode, "unselectedImage", this.UnselectedImage);

            // The first child of the cloned item is taken to be the inner table that holds the
            // tab's content.
            XmlNode innerTableNode = tabPageNode.FirstChild;
            if (innerTableNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

            SDLayoutHelper.SetProperty(innerTableNode, "controlName", GetControlNameFromId("TabInnerTable"));
            SDLayoutHelper.SetProperty(innerTableNode, "id", Guid.NewGuid());
            // Assigning InnerXml replaces whatever children the template's inner table had with
            // the content generated for layout size s.
            innerTableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, null);

            // The clone is never inserted into the document, so the caller receives only its
            // serialized XML.
            return tabPageNode.OuterXml;
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id, the same for every tab node.
            return 19978;
        }

    }
}
