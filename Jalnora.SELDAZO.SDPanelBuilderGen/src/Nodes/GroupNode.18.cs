/*
 * Describes a group container node for the panel designer, whose properties are read from and
 * written to the node's property bag through the base class helpers. GetDefaultValue supplies
 * computed defaults for the caption and the responsive sizes. GetCommands offers six commands that
 * add grids or attributes from other objects. GetLayout produces the group's layout text by
 * nesting a table for one layout size inside a group begin and end, with row and cell data taken
 * from SDLayoutHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Properties;
using Artech.Common.Helpers.Reflection;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms.DesignerProviders.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Forms.DesignerProviders.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "Group" and "GroupInternalTable", are the ids GetLayout passes to
    /// GetControlNameFromId. Their name templates embed InternalName, so renaming the node changes
    /// both control names.
    /// </summary>
    [NodeDefinition(
        "Group",
        false,
        "LanviRa.Resources.Icons, Group",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    [ControlDef("Group", ControlType_Enum.Base, ControlVisibilityType_Enum.Composite, "Group_{InternalName}")]
    [ControlDef("GroupInternalTable", ControlType_Enum.Base, ControlVisibilityType_Enum.Composite, "GroupTable_{InternalName}")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
        , IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Uses the base caption only while InternalName is null or empty; otherwise the node is
        /// captioned by its InternalName.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SmartDevicePanel)]
        [DefaultValue("")]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public Types.ClassType Class
        {
            get { return base.GetPropertyValue<Types.ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// The default is resolved through the "InternalName" resolver key rather than a fixed
        /// DefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }


        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return base.GetPropertyValue<bool>("AutoGrow"); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue below, and its visibility is tied to the
        /// "OnParentChange" resolver key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true with a value only for "Caption" and "ResponsiveSizes"; any other name
        /// yields false and a null value, so the caller falls back to its own handling.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                // Inserts a space at each lowercase-to-uppercase boundary, so "CustomerName"
                // becomes "Customer Name" and "myHTTPCode" becomes "my HTTPCode"; runs of capitals
                // are not split.
                value = Regex.Replace((string)value, "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every property is reported as visible, whatever its name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Being an iterator, each enumeration creates six fresh command instances in this fixed
        /// order.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// The pieces are appended in order: group opening, then the inner table for size s, then
        /// the group closing. The table must sit between the two so that it is emitted inside the
        /// group.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class
                , true, this.InvisibleMode, true));

            // The root element is cast to SDForm to obtain the grid scroll height map that the
            // table generation receives.
            sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this,
                this.GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
        }

        /// <summary>
        /// Row and cell layout is computed entirely by SDLayoutHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// A fixed help page id for group nodes.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}
