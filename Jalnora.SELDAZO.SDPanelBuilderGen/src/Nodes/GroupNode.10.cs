/*
 * A designer node for a group in panel layouts. Its appearance settings live in the node's
 * property bag, and it supplies defaults for the caption and responsive sizes. It offers commands
 * to add grids and attributes from transactions, data providers and SDTs, and renders its layout
 * as a group that wraps an internal table. GetLayout expects the form's root element to be an
 * SDForm.
 */
using Jalnora.Architecture.UI.Framework.Selectors.Options;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Udm.Framework;
using System.Collections.Generic;
using Jalnora.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.InteropAttributes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "Group" and "GroupInternalTable", are the keys GetLayout passes to
    /// GetControlNameFromId. Their name patterns embed InternalName, so a group named Info yields
    /// controls like Group_Info and GroupTable_Info.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Group", ControlType_Enum.Void, ControlVisibilityType_Enum.UseInLayout, "Group_{InternalName}")]
    [ControlDef("GroupInternalTable", ControlType_Enum.Void, ControlVisibilityType_Enum.UseInLayout, "GroupTable_{InternalName}")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator,
        INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        #region Business Methods
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.NoControl)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            // Each property stores its value in the property bag under a key equal to its own
            // name, so renaming a property also means changing its string key.
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return base.GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space at each lowercase-to-uppercase boundary, so "CustomerInfo"
                // becomes "Customer Info". Runs of capitals such as "ABCDef" stay unchanged
                // because only a lowercase letter followed by an uppercase one matches.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                return true;
            }
            if (propertyName == "ResponsiveSizes")
            {
                // The default responsive sizes are computed by the layout helper from this node.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            // Returning false with a null value tells the caller that this node supplies no
            // default for the property.
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is visible, whatever its name.
            return true;
        }

        /// <summary>
        /// Commands are yielded lazily in this fixed order: the three grid sources first, then the
        /// three attribute sources.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            //Add Datasources
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            //Add Attributes
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            // BeginGroup and EndGroup bracket the table markup, so the table must be appended
            // between them to nest inside the group.
            sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
            // The table is built for layout size s from this node's responsive sizes. It is named
            // through the GroupInternalTable definition and uses the grid scroll heights taken
            // from the root SDForm.
            sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
        }

        public string[][] GetRowsCells()
        {
            // Delegates entirely to the shared layout helper, passing this node.
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        public override int GetHelpPageId()
        {
            // A fixed help page id for group nodes.
            return 19922;
        }
    }
}
