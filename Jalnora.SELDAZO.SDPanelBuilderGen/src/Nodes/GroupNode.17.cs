/*
 * Models a group container node in a panel layout designer and turns it into layout markup. Its
 * properties live in the node's property bag, keyed by the property name. GetDefaultValue supplies
 * computed defaults for the caption and responsive sizes. GetLayout wraps the group's internal
 * table between a group opening and closing. GetCommands lists the commands that add grids or
 * attributes into the group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Nodes;

using Artech.Core.FindUsages;

using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.Structure;

using Artech.Genexus.Common.Resolvers ;
using Artech.Genexus.Common.Objects.Properties ;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes register the "Group" and "GroupInternalTable" ids, which GetLayout passes
    /// to GetControlNameFromId to name the group and its inner table.
    /// </summary>
    [ControlDef("Group", ControlType_Enum.WorkWithContainer, ControlVisibilityType_Enum.Optional, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.WorkWithContainer, ControlVisibilityType_Enum.Optional, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "InternalName", InternalNameDescription = "ControlName")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get 
            {
                // A null or empty InternalName falls back to the base caption.
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                else
                {
                    return base.InternalCaption;
                }
            }
        }

        [BaseClassType(BaseClassTypesEnum.Group)]
        [Category("Appearance")]
        [DefaultValue("")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            // Each accessor reads and writes the property bag under a key equal to the property's
            // name, so a key and its property name must stay identical.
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

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]		
        [BaseDesignerNodeVisibleResolver("OnParentChange")]		
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Returns true only when it supplies a value. For any other property name it sets value to
        /// null and returns false, so the caller uses its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch(propertyName)
            {
                case "Caption":
                    string internalName = properties.GetPropertyValue<string>("InternalName");
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "OrderItemList" becomes "Order Item List". A null InternalName makes
                    // Regex.Replace throw ArgumentNullException.
                    value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }

		/// <summary>
		/// Every property is reported as visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
            return true;
		}

        /// <summary>
        /// Because this is an iterator, each enumeration creates fresh command instances, always in
        /// this order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// The three appends must stay in this order so that the table markup sits between the
        /// group's opening and closing.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
            // Builds the inner table for the requested layout size s from ResponsiveSizes. It uses
            // the "GroupInternalTable" control name and the root form's grid scroll-height map.
            builder.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), 
                                                                               null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            builder.Append(SDLayoutHelper.EndGroup());
            return builder.ToString();
        }

        public string[][] GetRowsCells()
        {
            // Row and cell extraction is delegated to the shared layout helper, with this node as
            // input.
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19922;
        }
    }
}
