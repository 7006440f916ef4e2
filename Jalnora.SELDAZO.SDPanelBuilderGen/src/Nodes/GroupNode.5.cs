/*
 * Defines the designer node for a group control on a panel, with its properties read from and
 * written to the node's property bag through GetPropertyValue and SetPropertyValue. Defaults for
 * Title and ResponsiveSizes come from GetDefaultValue, which the resolver attributes on those
 * properties point to. GetLayout builds the group's layout text in three steps: it opens the
 * group, writes its inner table for the requested layout size, and closes the group. The node also
 * offers commands for adding grids and attributes, and it gets its rows and cells from
 * SDLayoutHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two control definitions name the group and its inner table from InternalName; GetLayout
	/// looks them up by the ids "Group" and "GroupInternalTable".
	/// </summary>
	[NodeDefinitionAttribute("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
  							 InternalNameVisible = true, InternalNameDescription = "ControlName",
							 CaptionProperties=("InternalName")),
	ControlDefAttribute("GroupInternalTable", ControlType_Enum.None, ControlVisibilityType_Enum.Auto, "GroupTable_{InternalName}"),
	ControlDefAttribute("Group", ControlType_Enum.None, ControlVisibilityType_Enum.Auto, "Group_{InternalName}"),
	]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return !String.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption;
			}
		}

		[NodePropertyDefinitionAttribute, DefaultValueAttribute(""), 
		 Category("Appearance"), 
		 DefaultResolverAttribute(typeof(ControlClassDefaultResolver)),
		 BaseClassTypeAttribute(BaseClassTypesEnum.None)
		]
		public ClassType Class
		{
			get
			{	return GetPropertyValue<ClassType>("Class");	}
			set
			{	SetPropertyValue("Class", value);	}
		}
		
		[
			BaseDesignerNodeDefaultValueResolverAttribute("InternalName"),
			NodePropertyDefinitionAttribute
		]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}	

		[NodePropertyDefinitionAttribute, DefaultValueAttribute(InvisibleModeEnum.KeepSpace), Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		
		[NodePropertyDefinitionAttribute, DefaultValueAttribute(true)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}
		
		[
			NodePropertyDefinitionAttribute,
			BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode"),
			BaseDesignerNodeVisibleResolverAttribute("OnParentChange")
		]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title": 
				{
					// Puts a space wherever a lowercase letter is followed by an uppercase one, so
					// "CustomerInfo" becomes "Customer Info". Text like "ABC" stays as it is. If
					// InternalName is null, Regex.Replace throws ArgumentNullException.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			        break;
				}
				case "ResponsiveSizes":
				{
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				// Returning false tells the caller there is no default for this property; value is
				// still set because it is an out parameter.
				default:
					value = null;
					return false;
			}
			return true;	
        }

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Every property is reported as visible, whatever its name or the contents of the bag.
			return true;
		}

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // This is an iterator, so each enumeration creates six new command instances.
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
            // Opening the group, writing its table and closing it must stay in this order, or the
            // markup will not nest properly.
            sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
            // The form's root element must be an SDForm; otherwise the `as` cast yields null and
            // the GetGridScrollHeightMap call throws.
            sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            sb.Append(SDLayoutHelper.EndGroup());
            return sb.ToString();
		}

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Returns a fixed help page id, the same for every group node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
	}
}
