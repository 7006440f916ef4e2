/*
 * Represents a tab page in a panel layout designer. The node keeps a title, selected and
 * unselected image references and responsive sizes as stored properties, supplies defaults for the
 * title and sizes, and offers grid and attribute creation commands. GetLayout turns the node into
 * layout XML. It copies a template tab page item found in the layout, stamps the copy with fresh
 * ids, this node's control names and property values, and then fills its first child, the inner
 * table, with content generated for the requested layout size.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.ContextProviders;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids Tab and TabInnerTable are the ones GetLayout passes to
    /// GetControlNameFromId, and both name patterns embed the InternalName.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName:Title")]
    [ControlDef("TabInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "TabInnerTable_{InternalName}")]
    [ControlDef("Tab", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "Tab_{InternalName}")]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetCommands
    {
        /// <summary>
        /// Falls back from Title to InternalName and then to the base caption, so a tab with an
        /// empty title still gets a readable caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                {
                    if (!string.IsNullOrEmpty(InternalName))
                        return InternalName;
                    else
                        return base.InternalCaption;
                }
                return Title;
            }
        }

        /// <summary>
        /// The default is produced by GetDefaultValue from the InternalName.
        /// </summary>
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

        /// <summary>
        /// The default value comes from the shared attributes section helper in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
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
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one, so an InternalName of CustomerData gives the title Customer
                    // Data.
                    value = Regex.Replace((properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
            }

            // Returns true only when a default was produced, so other property names, or a null
            // from the sizes helper, report no default.
            return (value != null);
        }

        /// <summary>
        /// Every property of this node is shown, whatever the property bag holds.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #region IGetCommands Members

        /// <summary>
        /// Yields the commands lazily in this fixed order, with new instances on each enumeration.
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

        #region ISDLayoutGenerator Members
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // A path starting with // searches the whole document that owns layoutRoot, and only
            // the first TabPage item is used as the template.
            XmlNode tabPageControltable = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");

            if (tabPageControltable != null)
            {
                // Working on a clone keeps the template unchanged, so each call starts from the
                // same markup. The clone is never inserted into the document here.
                tabPageControltable = tabPageControltable.Clone();

                // A new GUID is generated on every call, so tabs generated from the same template
                // get distinct ids.
                SDLayoutHelper.SetProperty(tabPageControltable, "id", Guid.NewGuid());
                SDLayoutHelper.SetProperty(tabPageControltable, "itemControlName", GetControlNameFromId("Tab"));
                SDLayoutHelper.SetProperty(tabPageControltable, "caption", Title);
                SDLayoutHelper.SetProperty(tabPageControltable, "enabled", true);
                SDLayoutHelper.SetProperty(tabPageControltable, "visible", true);
                SDLayoutHelper.SetProperty(tabPageControltable, "image", Image);
                SDLayoutHelper.SetProperty(tabPageControltable, "unselectedImage", UnselectedImage);

                // The template's first child is taken as the inner table. A template with no
                // children stops generation with an exception.
                object tabPageControlTablesWithMultipleRows = tabPageControltable.FirstChild; //INNER TABLE
                if (tabPageControlTablesWithMultipleRows == null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                // The inner table gets its own control name and id. Its whole content is then
                // replaced by the table generated for size s from ResponsiveSizes and the form's
                // grid scroll height map, so any rows in the template are dropped.
                SDLayoutHelper.SetProperty(tabPageControlTablesWithMultipleRows, "controlName", GetControlNameFromId("TabInnerTable"));
                SDLayoutHelper.SetProperty(tabPageControlTablesWithMultipleRows, "id", Guid.NewGuid());

                (tabPageControlTablesWithMultipleRows as XmlNode).InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

                // Only the markup string is returned, and callers are left to place it in the
                // layout.
                return tabPageControltable.OuterXml;
            }
            else
            {
                // A layout with no TabPage template item cannot produce a tab.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
            }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
