/*
 * Defines the designer node for a group control that holds other controls in a panel layout. Its
 * properties are read from and written to the node's property bag by name. GetDefaultValue fills
 * in Caption and ResponsiveSizes when they are unset. GetLayout builds the group's markup by
 * wrapping the inner table markup from SDLayoutHelper in begin and end group markup. The node also
 * offers commands that add grids or attributes to the group.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries declare the outer group and its inner table, each named from
	/// InternalName. GetLayout looks up both names by these ids.
	/// </summary>
	[NodeDefinition(
		"Group",
		false,
		"LanviRa.Resources.Icons, Group",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName"
		)]
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Always, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Always, "GroupTable_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed group
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.All)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerInfo" becomes "Customer Info". A run such as
					// "ABCDef" is split only before the uppercase letter that follows a lowercase
					// one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
				default:
					// Returning false tells the caller this node supplies no default for other
					// properties.
					value = null;
					return false;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Each enumeration creates new command instances in a fixed order: the three grid
			// commands first, then the three attribute commands.
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromSDT();
			yield return new Commands.CommandAddAttributesFromDataProvider();
		}

		/// <summary> Layout Group </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder html = new StringBuilder();

			// The begin, table and end calls must stay in this order so the inner table sits
			// inside the group markup.
			html.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
			// Passes the grid scroll height map from the form's root element, so the inner table
			// is built with the form's grid heights.
			html.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (((FormDesignerPart)FormDesignerPart).RootElement as SDForm).GetGridScrollHeightMap()));
			html.Append(SDLayoutHelper.EndGroup());

			return html.ToString();
		}

		/// <summary> Returns all the controls in a group as string[][] </summary>
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			// Returns the same constant for every group node, whatever its properties.
			return 19922;
		}

	}
}
