/*
 * Defines the designer node for a group container in a panel layout. Its properties are stored in
 * the base node's property bag, and GetDefaultValue fills in the caption and responsive sizes when
 * no value is set. GetCommands offers commands that add grids or attributes to the group.
 * GetLayout renders the group's markup for one layout size by wrapping the helper-built internal
 * table in begin and end group markup, naming both controls from the two ControlDef patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.SD;
using Artech.Genexus.Common.Resolvers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Appearance, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Appearance, "GroupTable_{InternalName}", false)]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Uses InternalName as the caption, falling back to the base caption when InternalName is
        /// null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        /// <summary>
        /// Each property below reads and writes the property bag under a key equal to its own name,
        /// so renaming a property means changing its string key as well.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseClassType(BaseClassTypesEnum.SDControl)]
        [DefaultValue("")]
        [Category("Appearance")]
        public ClassType Class
        {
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

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Supplies computed defaults only for Caption and ResponsiveSizes and returns true for
        /// those two; for any other name it sets value to null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // an InternalName of "CustomerData" gives the caption "Customer Data".
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Every property is reported visible, whatever its name.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// The commands are yielded lazily in a fixed order: the three grid commands first, then
        /// the three attribute commands.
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
            StringBuilder sb = new StringBuilder();
            // The group control name comes from the "Group" ControlDef, so the id passed here must
            // match that attribute's name.
            sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, this.AutoGrow, Class, true, InvisibleMode, true));

            // The internal table is built for the requested layout size and gets the root form's
            // grid scroll height map. It must be appended between BeginGroup and EndGroup so that
            // the table is nested inside the group.
            sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            
            sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
        }

        public string[][] GetRowsCells()
        {
            // Rows and cells are computed by SDLayoutHelper from this node.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId() { return 19922; }
    }
}
