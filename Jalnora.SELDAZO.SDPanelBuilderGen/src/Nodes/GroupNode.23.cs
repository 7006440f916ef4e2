/*
 * Defines the designer node for a layout group. Its settings live in the node's property storage
 * under string keys. GetDefaultValue supplies computed defaults for the caption and the responsive
 * sizes. GetCommands offers grid and attribute commands. GetLayout writes the group's layout text
 * as the group's opening, then its internal table for the requested layout size, then its closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Lookups;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework.Handlers.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// These two control definitions supply the "Group" and "GroupInternalTable" keys that
    /// GetLayout passes to GetControlNameFromId when naming the group and its inner table.
    /// </summary>
    [ControlDefAttribute("Group", ControlType_Enum.LAYOUT, ControlVisibilityType_Enum.OnlyNonNativeClient, "Group_{InternalName}", false)]
    [ControlDefAttribute("GroupInternalTable", ControlType_Enum.LAYOUT, ControlVisibilityType_Enum.OnlyNonNativeClient, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption, so the node always
                // shows some caption.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.Group)]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            // Each property reads and writes the node's property storage under a key equal to its
            // own name. GetDefaultValue and IsVisibleProperty receive these same strings.
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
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
        /// GetDefaultValue below has a case for "ResponsiveSizes", which computes this property's
        /// default from the node itself.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space at every lowercase-to-uppercase boundary, so "CustomerInfo"
                    // becomes "Customer Info". Runs of capitals such as "ABCDef" stay unchanged.
                    // Regex.Replace throws if InternalName is null.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "ResponsiveSizes":
                    // The default is computed by SDLayoutHelper from this node, not taken from the
                    // property bag.
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return true;
            }
            // Any other property name gets no default here; the false result reports that nothing
            // was supplied.
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of a group is reported as visible, whatever its name or the property
            // bag's contents.
            return true;
        }

        #region Commands

        /// <summary>
        /// An iterator, so a fresh set of command objects is created, in this fixed order, each
        /// time the result is enumerated.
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

        /// <summary>
        /// The same builder output is produced for each layout size passed in; only the inner table
        /// depends on s.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
            // The table text is appended between the group's opening and closing output, so these
            // three appends must keep this order for the table to be nested inside the group.
            sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
            sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
        }

        public string[][] GetRowsCells()
        {
            // The row and cell structure is computed entirely by SDLayoutHelper from this node.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}
