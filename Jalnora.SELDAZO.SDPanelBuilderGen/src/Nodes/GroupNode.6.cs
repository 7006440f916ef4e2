/*
 * Describes a group in a panel layout as a designer node. Its appearance and layout settings live
 * in the node's property bag through typed accessors. It supplies computed defaults for the
 * caption and responsive sizes, and offers commands that add grids or attributes into the group.
 * When the layout is generated, it writes the group's opening markup, then an inner table for the
 * requested layout size, then the closing markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("GroupInternalTable", ControlType_Enum.Table, ControlVisibilityType_Enum.DynamicControl, "GroupTable_{InternalName}", false)]
	[ControlDef("Group", ControlType_Enum.Table, ControlVisibilityType_Enum.DynamicControl, "Group_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Uses the internal name whenever it is non-empty; a null or empty name falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				return base.InternalCaption;
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.DataSelector)]
		[DefaultResolver(typeof (ControlClassDefaultResolver))]
		public ClassType Class
		{
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", (object) value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get
			{
				return this.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", (object) value);
			}
		}

		[NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
			get
            {
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
			set
            {
				this.SetPropertyValue("InvisibleMode", value);
            }
        }

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get
			{
				return this.GetPropertyValue<bool>("AutoGrow");
			}
			set
			{
				this.SetPropertyValue("AutoGrow", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", (object) value);
			}
		}

        /// <summary>
        /// Returning false tells the caller that no default is supplied here, and value is set to
        /// null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space between each lowercase letter and a following uppercase letter.
				// For example, "CustomerInfo" becomes "Customer Info" and "myGroupName" becomes
				// "my Group Name". Adjacent capitals such as "ABTest" stay unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			if (propertyName == "ResponsiveSizes")
			{
				// The default is computed from this node by the same helper used for attributes
				// sections.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Reports every property as visible, whatever its name or bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Lazy iterator that creates fresh command instances on each enumeration, in the listed
		/// order.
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
			// The order of the three parts keeps the inner table nested inside the group markup.
			// The outer group and the inner table take control names from the "Group" and
			// "GroupInternalTable" definitions. The form root's grid scroll height map is passed
			// to the table builder.
			return SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true) + SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, (this as BaseDesignerNode), GetControlNameFromId("GroupInternalTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()) + SDLayoutHelper.EndGroup();
		}

		public string[][] GetRowsCells()
		{
			// Delegates to the shared helper, which reads this node's rows and cells.
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for group nodes.
			return 19922;
		}
	}
}
