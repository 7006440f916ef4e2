/*
 * Models a group control as a designer node whose settings (Class, Title, InvisibleMode, AutoGrow,
 * ResponsiveSizes) are read from and written to the node's property bag by key. GetLayout builds
 * the group's markup as a string for one layout size: it opens the group, adds an inner table
 * chosen from ResponsiveSizes and the root form's grid scroll height map, then closes the group.
 * GetDefaultValue supplies computed defaults for two properties, and GetCommands offers the
 * commands that add grids or attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.SDPanel;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common;

using GarmeLin.WorkWithDevices;
using Artech.Architecture.Patterns;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.MetadataObjectsSearch;
using System.Text.RegularExpressions;
using LanviRa.SDPanelBuilderGen.Controls;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// These two ControlDef ids, "Group" and "GroupInternalTable", are the ids GetLayout passes to
    /// GetControlNameFromId to name the outer group and its inner table.
    /// </summary>
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.GridStyle, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.GridStyle, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class GroupNode : BaseDesignerNode,
                                   INodeIsVisibleProperty,
                                   ISDLayoutGenerator,
                                   INodeGetDefaultValue,
                                   IGetRowsCells,
                                   IGetCommands
    {
        #region Properties
        /// <summary>
        /// The accessor key string must match the property name, as each accessor here reads and
        /// writes the bag entry of the same name.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.NullOption_Page_UserControl)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Title is passed to BeginGroup in GetLayout together with the control name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue through SDLayoutHelper. GetLayout uses this value
        /// to pick the table emitted for each layout size.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region Override Members

        public override string InternalCaption
        {
            get
            {
                // Null or empty InternalName falls back to the base caption, so the caption is
                // never an empty name.
                if (String.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;

                return this.InternalName;
            }
        }

        #endregion

        /// <summary>
        /// Returns true with a computed value for "Caption" and "ResponsiveSizes" only; any other
        /// name yields false with value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Inserts a space wherever a lowercase letter is directly followed by an uppercase
            // one, e.g. "CustomerDataGroup" becomes "Customer Data Group" and "myGroup" becomes
            // "my Group".
            if (propertyName == "Caption") { value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"); return true; }
            if (propertyName == "ResponsiveSizes") { value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); return true; }
            value = null; return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is shown, whatever its name.
            return true;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Yielded lazily in this fixed order, three grid-adding commands followed by three
            // attribute-adding ones.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder builder = new StringBuilder();
            // BeginGroup and EndGroup bracket the table, so the table markup is appended between
            // them and ends up inside the group.
            builder.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, this.AutoGrow, Class, true, this.InvisibleMode, true));


            // The form's root element is expected to be an SDForm. The map holds integer values
            // keyed by string for each layout size and is handed unchanged to the table builder.
            Dictionary<LayoutSize, Dictionary<string, int>> gridScrollHeightMap = (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap();

            // The table gets its own control name from the "GroupInternalTable" id, separate from
            // the group's name.
            builder.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes,
                                                                                s,
                                                                                layoutRoot,
                                                                                this, GetControlNameFromId("GroupInternalTable"),
                                                                                null,
                                                                                gridScrollHeightMap));

            builder.Append(SDLayoutHelper.EndGroup());

            return builder.ToString();
        }

        public string[][] GetRowsCells()
        {
            // Rows and cells come from SDLayoutHelper for this node, the same node GetLayout
            // passes when building the table.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19922; //Group
        }
    }
}
