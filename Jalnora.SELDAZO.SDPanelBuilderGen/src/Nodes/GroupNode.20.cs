/*
 * Defines a designer node for a titled group whose contents are laid out through an inner table.
 * Its properties are stored in the base node's property bag, and GetDefaultValue fills in a
 * caption and responsive sizes when none are set. GetLayout combines the stored values with the
 * layout helper to emit the group's opening text, the table for the requested layout size, and the
 * closing text, in that order. The node also offers commands that add grids or attributes built
 * from other objects.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "Group" and "GroupInternalTable" declared here are the same strings GetLayout passes
    /// to GetControlNameFromId, so renaming one side means renaming the other.
    /// </summary>
    [ControlDef("Group", ControlType_Enum.Control, ControlVisibilityType_Enum.Design, "Group_{InternalName}")]
    [ControlDef("GroupInternalTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Design, "GroupTable_{InternalName}")]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only Caption and ResponsiveSizes get computed defaults; every other property name
            // falls through to the false result below.
            if (propertyName == "Caption")
            {
                // The pattern inserts a space wherever a lowercase letter is directly followed by
                // an uppercase one, so "CustomerData" becomes "Customer Data", while "ABCDef"
                // stays unchanged. Regex.Replace throws when InternalName is null.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            // No default exists for other properties, so the out value is null and false tells the
            // caller nothing was supplied.
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property stays visible, whatever its name or the bag's contents.
            return true;
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;

        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.SDPanel)]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public Helpers.InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<Helpers.InvisibleModeEnum>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The order of the appends matters: the inner table text must sit between the group's
            // begin and end text to be nested inside it.
            var res = new StringBuilder();
            res.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
            // The table is chosen from ResponsiveSizes for the requested size s, and it is named
            // through the "GroupInternalTable" id.
            res.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable")));
            res.Append(SDLayoutHelper.EndGroup());
            return res.ToString();
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Each enumeration yields new command instances, always these six and in this order, three
        /// for grids and then three for attributes.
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

        public override int GetHelpPageId()
        {
            return 19922;
        }

    }
}
