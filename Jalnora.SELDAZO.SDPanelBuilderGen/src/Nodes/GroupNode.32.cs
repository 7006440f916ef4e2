/*
 * Describes a group control for smart-device panel layouts. Its properties are kept in the base
 * node's property bag under string keys that match the property names. It supplies computed
 * defaults for Caption and ResponsiveSizes, offers commands for adding grids and attributes, and
 * builds its layout by wrapping an inner table between group start and end markup from
 * SDLayoutHelper.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region References

    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Resolvers;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Xml;

    using Artech.Common.Properties;
    using System.Text.RegularExpressions;
    using LanviRa.Resources;
    #endregion

    /// <summary>
    /// The ids "Group" and "GroupInternalTable" in the two ControlDef entries are the same strings
    /// that GetLayout passes to GetControlNameFromId, so renaming one side alone breaks the
    /// pairing.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.WithNonEmptyLayout, "GroupTable_{InternalName}", false)]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.WithNonEmptyLayout, "Group_{InternalName}", false)]
    
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed group
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption { get { if (string.IsNullOrEmpty(this.InternalName)) { return base.InternalCaption; } else { return this.InternalName; } } }

        [NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.SmartDevicesWebPanel)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        public ClassType Class
        {
            // The key string must stay equal to the property name, since the getter and setter
            // share it as the bag key.
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }
        
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return base.GetPropertyValue<bool>("AutoGrow"); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue, which builds it from this node through
        /// SDLayoutHelper.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true with a value only for the names it handles, and false with null for any
        /// other name.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is directly followed by an uppercase
                // one, so "CustomerInfo" becomes "Customer Info". Consecutive capitals are not
                // split, so "myURLList" becomes "my URLList".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }

            if (propertyName == "ResponsiveSizes")
            {
                value =  SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Every property is reported visible, whatever its name or bag contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #region IGetCommands
        /// <summary>
        /// Being an iterator, each enumeration creates fresh command instances in this fixed order.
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
        /// <summary>
        /// Order matters: the group is opened with this node's title, class and visibility
        /// settings, then the table for layout size s is added, then the group is closed. Dropping
        /// EndGroup would leave the group markup unterminated.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder b = new StringBuilder();
            b.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
            b.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
            b.Append(SDLayoutHelper.EndGroup());
            return b.ToString();
        }
        #endregion

        #region IGetRowsCells

        /// <summary>
        /// Rows and cells are computed entirely by SDLayoutHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}
