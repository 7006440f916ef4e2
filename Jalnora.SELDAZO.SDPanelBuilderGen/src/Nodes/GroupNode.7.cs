/*
 * Defines the group node of the panel layout designer. Its properties are read from and written to
 * the node's property bag by name. It computes defaults for ResponsiveSizes and Caption, lists the
 * add-content commands it offers, and writes layout markup. GetLayout wraps the internal table for
 * one layout size between a group opening and a matching group closing.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Transactions;
using Artech.Genexus.Common.Output;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.ToolBox;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Navigation.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first argument of each ControlDef ("GroupInternalTable", "Group") is the key later
    /// passed to GetControlNameFromId in GetLayout.
    /// </summary>
    [ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyClass, "GroupTable_{InternalName}", false)]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyClass, "Group_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {

        public override string InternalCaption
        {
            get
            {
                // When InternalName is null or empty, the base class caption is used instead.
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                return base.InternalCaption;
            }
        }

        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.Flow)]
        [NodePropertyDefinition]
        public ClassType Class
        {
            // Each accessor passes its property name as a string key to the property bag, so the
            // key must match the property name exactly.
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum>("InvisibleMode"); }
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
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true with a computed value for "ResponsiveSizes" and "Caption" only. For any
        /// other name it returns false and sets value to null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            else if (propertyName == "Caption")
            {
                string internalName = properties.GetPropertyValue<string>("InternalName");
                // Inserts a space only where a lowercase letter is directly followed by an
                // uppercase one. For example, "CustomerInfo" becomes "Customer Info", and
                // "myHTMLGroup" becomes "my HTMLGroup" because no other lowercase-to-uppercase
                // boundary occurs.
                value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Reports every property as visible, whatever the name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }


        /// <summary>
        /// Yields six commands lazily in this fixed order, creating new instances on each
        /// enumeration.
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
            // Opens the group using the control name built from the "Group" key together with the
            // current Title, AutoGrow, Class and InvisibleMode values.
            sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
         

            // Builds the table for size s from ResponsiveSizes and layoutRoot. The table takes its
            // name from the "GroupInternalTable" key and uses the grid scroll height map of the
            // form at the root of the designer part.
            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Closes the group opened above, so the table markup ends up nested inside it.
            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGroup());
            return sb.ToString();
        }

        public string[][] GetRowsCells()
        {
            // Delegates the row and cell arrangement of this node to the shared layout helper.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type, overriding the base implementation.
            return 19922;
        }

    }
}
