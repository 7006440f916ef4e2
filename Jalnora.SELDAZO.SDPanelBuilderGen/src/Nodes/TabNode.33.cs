/*
 * Models one tab page of a panel designer, keeping its title, images and responsive sizes in the
 * node's property bag and turning them into layout XML. GetLayout finds the first item named
 * TabPage anywhere in the layout document and deep-copies it. It stamps the copy with fresh ids,
 * this node's control names and its properties. It then replaces the copy's first child, the inner
 * table, with content built for the requested layout size and returns the copy as a string. The
 * defaults resolver derives Title from InternalName and ResponsiveSizes from a shared helper.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Dependencies;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Tab",false,"LanviRa.Resources.Icons, Tab",typeof(LanviRa.Resources.Icons),InternalNameVisible=true,InternalNameDescription="ControlName",CaptionProperties = "InternalName:Title")]
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "TabInnerTable_{InternalName}", false)]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "Tab_{InternalName}", false)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        public override string InternalCaption
        {
            // Falls back in order Title, then InternalName, then the base caption; with an empty
            // Title and InternalName "MainTab", the caption is "MainTab".
            get { return String.IsNullOrEmpty(this.Title) ? String.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName : Title; }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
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
            switch (propertyName)
            {
                case "Title":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "CustomerInfo" becomes "Customer Info", while "ABCInfo" stays unchanged
                    // because it has no lowercase-to-uppercase pair.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    break;
            }

            // Reports success only when a value was produced, so unknown property names, or a null
            // helper result, yield false with value set to null.
            return value != null;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is shown, whatever its name.
            return true;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Yields fresh command instances on each enumeration, in a fixed order: the three grid
            // commands, then the three attribute commands.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode clone;
            XmlNode clonedTabInnerTable;
            // The "//" path searches the whole document, so the first TabPage item anywhere serves
            // as the template, whatever node layoutRoot points to.
            clone = (XmlNode)layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (clone != null)
            {
                // A deep clone leaves the template in layoutRoot untouched, and the new Guid gives
                // each generated tab its own id.
                clone = clone.Clone();
                SDLayoutHelper.SetProperty(clone, "id", Guid.NewGuid());
                // "Tab" and "TabInnerTable" are the ids declared by the ControlDef attributes on
                // this class.
                SDLayoutHelper.SetProperty(clone, "itemControlName", this.GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(clone, "caption", Title);
                SDLayoutHelper.SetProperty(clone, "enabled", true); 
                SDLayoutHelper.SetProperty(clone, "visible", true);
                SDLayoutHelper.SetProperty(clone, "image", Image);
                SDLayoutHelper.SetProperty(clone, "unselectedImage", UnselectedImage);

                // The template's first child is taken as the inner table without checking its
                // element type, so child order in the template matters.
                clonedTabInnerTable = clone.FirstChild;
                if (clonedTabInnerTable == null) throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);
                
                SDLayoutHelper.SetProperty(clonedTabInnerTable, "controlName", this.GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(clonedTabInnerTable, "id", Guid.NewGuid());
                // Setting InnerXml discards whatever the template's inner table held and replaces
                // it with the rows generated for layout size s.
                clonedTabInnerTable.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null);
            }
            else throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            // The clone has no parent, so the document is not changed; callers receive the markup
            // only as a string.
            return clone.OuterXml;
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }

    }
}
