/*
 * Defines a designer node for a group container. Its title, class, invisible mode, auto-grow flag
 * and responsive sizes are read from and written to the node's property bag by name.
 * GetDefaultValue supplies defaults for the caption and the responsive sizes. GetCommands offers
 * commands that add grids and attributes from several sources. GetLayout builds the group's markup
 * around a nested table, using control names for the ids "Group" and "GroupInternalTable", which
 * match the ids in the two ControlDef attributes.
 */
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
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
			CaptionProperties = "InternalName")]
	[ControlDef("GroupInternalTable", ControlType_Enum.Container, ControlVisibilityType_Enum.ControlOnly, "GroupTable_{InternalName}", false)]
	[ControlDef("Group", ControlType_Enum.Container, ControlVisibilityType_Enum.ControlOnly, "Group_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Shows InternalName when it has text; a null or empty name falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption { get { return (String.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName; } }

		[BaseClassType(BaseClassTypesEnum.WebControl)]
		[DefaultValue("")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { this.SetPropertyValue("Class", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title { get { return GetPropertyValue<string>("Title"); } set { this.SetPropertyValue("Title", value); } }
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { this.SetPropertyValue("InvisibleMode", value); } }
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool AutoGrow { get { return GetPropertyValue<bool>("AutoGrow"); } set { this.SetPropertyValue("AutoGrow", value); } }

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Puts a space before each capital letter that follows a lowercase letter, so an
				// InternalName of "CustomerData" gives "Customer Data".
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			if (propertyName == "ResponsiveSizes")
			{
				// The default sizes are computed by the helper from this node.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			// Returning false with a null value means this node supplies no default for any other
			// property name.
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible, whatever its name or the bag's contents.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Commands are yielded lazily in this fixed order, and each enumeration creates new
			// command instances.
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
			// The order of the appends matters: the group opening comes first, then the table for
			// layout size s, then the closing markup, so the table sits inside the group.
			sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}

		public string[][] GetRowsCells()
		{
			// Rows and cells come entirely from the shared helper, computed from this node.
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}

	}
}
