/*
 * Defines a designer node for a group container in a panel layout. Its properties are stored in
 * the node's property bag under string keys that match the property names. GetDefaultValue
 * supplies computed defaults for Caption and ResponsiveSizes. GetCommands offers grid and
 * attribute insertion commands. GetLayout emits group markup that wraps a table built for one
 * layout size. The names passed to GetControlNameFromId match the two ControlDef entries on the
 * class, so the group and its inner table get distinct control names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types.Actions;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Designer;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Core;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.CustomPropertyTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types.Actions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Reorganization;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
    {
    // ------------------------------------------------------------------------------------------------
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("GroupInternalTable", ControlType_Enum.Form, ControlVisibilityType_Enum.MetadataAndLayout, Id = "GroupTable_{InternalName}", UserDefined = false)]
    [ControlDef("Group", ControlType_Enum.Form, ControlVisibilityType_Enum.MetadataAndLayout, Id = "Group_{InternalName}", UserDefined = false)]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
        {
        // ------------------------------------------------------------------------------------------------
        public override string InternalCaption
            {
            get
                {
                // The displayed caption is the InternalName when one is set; a null or empty
                // InternalName falls back to the base node's caption.
                return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
                }
            }

        // ------------------------------------------------------------------------------------------------
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.ControlBasedTypes)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
			{
			get
				{
				// The "Class" key must stay identical to the property name, since the setter
				// writes under the same key the getter reads.
				return GetPropertyValue<ClassType>("Class");
				}
			set
				{
				this.SetPropertyValue("Class", value);
				}
			}

        // ------------------------------------------------------------------------------------------------
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
			{
			get
				{
				return GetPropertyValue<string>("Title");
				}
			set
				{
				this.SetPropertyValue("Title", value);
				}
			}

        // ------------------------------------------------------------------------------------------------
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace)]
		public SDPanelBuilderGen.Helpers.InvisibleModeEnum InvisibleMode
			{
			get
				{
				// When nothing has been stored, the DefaultValue attribute gives KeepSpace as the
				// declared default.
				return GetPropertyValue<SDPanelBuilderGen.Helpers.InvisibleModeEnum>("InvisibleMode");
				}
			set
				{
				this.SetPropertyValue("InvisibleMode", value);
				}
			}

        // ------------------------------------------------------------------------------------------------
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
			{
			get
				{
				// The declared default is true, so a group auto-grows unless this is explicitly
				// turned off.
				return GetPropertyValue<bool>("AutoGrow");
				}
			set
				{
				this.SetPropertyValue("AutoGrow", value);
				}
			}

        // ------------------------------------------------------------------------------------------------
		[NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
			{
			get
				{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
				}
			set
				{
				this.SetPropertyValue("ResponsiveSizes", value);
				}
			}



        // ------------------------------------------------------------------------------------------------
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The caption default splits camel case by inserting a space wherever a lowercase
            // letter is directly followed by an uppercase one, so "CustomerName" becomes "Customer
            // Name". "ABCDef" stays unchanged because it has no lowercase-then-uppercase pair.
            // InternalName is read from the supplied property bag, not from this node.
            if (propertyName == "Caption")
            {
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The responsive sizes default is computed by the helper from this node, which
                // ties it to the resolvers declared on the ResponsiveSizes property.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            // Returning false with a null value tells the caller that this node supplies no
            // default for any other property name.
            value = null;
            return false;
        }


        // ------------------------------------------------------------------------------------------------
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name or the bag's contents.
            return true;
        }

        // ------------------------------------------------------------------------------------------------
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The iterator is lazy, so each enumeration creates fresh instances of the six
            // commands, always in this order.
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
        }

        // ------------------------------------------------------------------------------------------------
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
            {

            StringBuilder sb = new StringBuilder();
            // The group opening has to come first, because the table text appended next must sit
            // between it and EndGroup.
            sb.Append(
                SDLayoutHelper.BeginGroup(
                    this.GetControlNameFromId("Group"),
                    Title,
                    AutoGrow,
                    Class,
                    true,
                    InvisibleMode,
                    true)); //Disabled = False

            // The inner table is generated for the single layout size s. It receives the root
            // form's grid scroll height map, so grids inside the group can use the heights
            // recorded at the form level.
            sb.Append(
                SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this,
                                                                     this.GetControlNameFromId("GroupInternalTable"),
                                                                     null,
                                                                     (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
 			// Closing the group last balances the BeginGroup output. Appending anything after this
 			// would place it outside the group.
 			sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
            }
        
        // ------------------------------------------------------------------------------------------------
        public string[][] GetRowsCells()
            {
            // Row and cell extraction is delegated entirely to the shared layout helper, with this
            // node as the source.
            return SDLayoutHelper.GetRowsCells(this);
            }  

        // ------------------------------------------------------------------------------------------------
        public override int GetHelpPageId()
        {
            // The node returns a fixed help page identifier, which does not depend on any of its
            // properties.
            return 19922;
        }
    }

    // ------------------------------------------------------------------------------------------------
    }
