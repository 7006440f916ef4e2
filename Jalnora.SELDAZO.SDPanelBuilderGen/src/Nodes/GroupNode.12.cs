/*
 * Defines the designer node for a titled group container in a panel layout. Its properties are
 * stored by name in the base node's property bag, with defaults coming from attributes or from
 * GetDefaultValue. GetLayout builds the group's markup by putting a responsive table from
 * SDLayoutHelper between the group's opening and closing fragments. The table's control names come
 * from the two ControlDef ids. The node also offers commands that add grids or attributes from
 * several sources, and it hands row and cell layout off to the helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Converters;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Data;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Packages.Patterns.Aux;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef attributes declare the ids "Group" and "GroupInternalTable", each with a
    /// name pattern built from InternalName. GetLayout resolves both ids through
    /// GetControlNameFromId, so renaming an id here breaks that lookup.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Group", ControlType_Enum.Panel, ControlVisibilityType_Enum.SecurityApi, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.SecurityApi, "GroupTable_{InternalName}", false)]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {

        #region BaseDesignerNode members

        /// <summary>
        /// When InternalName is null or empty, the caption falls back to the base node's caption.
        /// </summary>
        public override string InternalCaption => (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
        #endregion

        #region Properties


        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WebPanel)]
        [Category("Appearance")]
        [DefaultValue("")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        { 
            // Each accessor uses its property name as the bag key, so the string must stay in step
            // with the property name.
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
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

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            // The key "ResponsiveSizes" must also match the case label in GetDefaultValue, which
            // computes this property's default.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        /// <summary>
        /// Returns true and sets value when it can supply a default for the named property, reading
        /// other values from the given bag. Otherwise it returns false with value set to null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "Caption":
                    {
                        // Inserts a space wherever a lowercase letter is followed by an uppercase
                        // one, so an InternalName of "CustomerName" yields "Customer Name".
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                case "ResponsiveSizes":
                    {
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        return true;
                    }
                // Any other property name gets no default from this node.
                default:
                    value = null;
                    break;
            }
            return false;
        }
        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported as visible, whatever name is passed.
            return true;
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Each enumeration creates six new command objects, in this fixed order.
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

        #region ISDLayoutGenerator members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();

            // The group's opening fragment uses the control name resolved from the "Group" id,
            // along with the title, auto-grow, class and invisible mode.
            sb.Append(SDLayoutHelper.BeginGroup
                (
                    GetControlNameFromId("Group"), 
                    this.Title, 
                    this.AutoGrow,
                    this.Class,
                    true,
                    this.InvisibleMode,
                    true
                ));

            // Generates the inner table for the requested layout size from ResponsiveSizes. This
            // step requires the form's root element to be an SDForm, because its grid scroll
            // height map is passed along.
            sb.Append(
                SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(   this.ResponsiveSizes, s, layoutRoot, this,
                                                                        GetControlNameFromId("GroupInternalTable"),
                                                                        null,
                                                                        (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Appended last so the table sits inside the group that BeginGroup opened.
            sb.Append(SDLayoutHelper.EndGroup());
                        
            return sb.ToString();


        }

        #endregion
        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // Row and cell layout is derived entirely by the helper from this node.
            return SDLayoutHelper.GetRowsCells(this);
        }


        #endregion

        #region IGetHelpPageId Members
        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19922;
        }

        #endregion


    }
}
