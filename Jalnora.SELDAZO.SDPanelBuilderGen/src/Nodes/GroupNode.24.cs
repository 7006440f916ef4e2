/*
 * Represents a group in a panel designer and turns it into layout text. Each property reads and
 * writes a named entry in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue supplies computed defaults for the caption and the responsive sizes. GetLayout
 * writes a group opening, then a table built from the responsive sizes for the requested layout
 * size, then a group closing. The node also offers commands that add grids or attributes from
 * transactions, data providers or SDTs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.CustomProperties.Components;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common;
using System.Xml;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "Group" and "GroupInternalTable", are the ids GetLayout passes to
    /// GetControlNameFromId for the group and its inner table, so renaming one means changing both
    /// places.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), CaptionProperties = "InternalName", InternalNameDescription = "ControlName", InternalNameVisible = true)]
    [ControlDef("Group", ControlType_Enum.Control, ControlVisibilityType_Enum.Button, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Button, "GroupTable_{InternalName}", false)]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption, so the caption is
                // never left blank just because no name was set.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Panels)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// The default resolver is keyed on "InternalName", so the default title is tied to the
        /// node's internal name.
        /// </summary>
        [NodePropertyDefinition()]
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
        /// The default resolver is keyed "OnAddOrRemoveNode", and the visibility resolver is keyed
        /// "OnParentChange"; GetDefaultValue handles the "ResponsiveSizes" name.
        /// </summary>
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
            // The regex puts a space wherever a lowercase letter is followed by an uppercase one,
            // so "CustomerInfo" becomes "Customer Info". In "myHTMLPage" only the "yH" boundary
            // matches, giving "my HTMLPage".
            if (propertyName == "Caption")
            {
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch assigns no return value itself; it falls through to the return true
                // at the end of the method.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                // Returning false with a null value tells the caller that this node supplies no
                // default for the property.
                value = null;
                return false;
            }
            return true;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of this node is reported visible, whatever its name or bag.
            return true;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Commands are produced lazily, one per iteration, in this fixed order.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder genStr = new StringBuilder();
            // The three appends must stay in this order, because the output is concatenated text.
            // The table has to sit between the group opening and its closing.
            genStr.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
            genStr.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));
            genStr.Append(SDLayoutHelper.EndGroup());
            return genStr.ToString();
        }
        public string[][] GetRowsCells()
        {
            // The helper's result is cast to a jagged string array of rows and cells, so it has to
            // be of that type at runtime or the cast throws.
            return (string[][])SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for group nodes.
            return 19922;
        }
    }
}
