using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Sections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.StructureCommand;
using Jalnora.SELDAZO.SDPanelBuilderGen.Design;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the underlying data for a Group UI element.
	/// </summary>
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Both, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Both, "GroupTable_{InternalName}", false)]

	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so a node without
			// a name still shows a caption.
			get { return (string.IsNullOrEmpty((string)InternalName)) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// Gets or sets the base class of the user control.
		/// </summary>
		/// <value>The user control component base class.</value>
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Gets or sets invisible mode.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Gets or sets if it's going to change the width to fit the cells.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		/// <summary>
		/// Gets or sets the Group Title.
		/// </summary>
		/// <value>The Group Title</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Gets or sets the column sizes for responsive designs.
		/// </summary>
		/// <value>The column sizes for responsive designs</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Gets a default value for the specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property to get a default value for.</param>
		/// <param name="properties">A view of the object that contains the specified property.</param>
		/// <param name="value">A default value for the specified property.</param>
		/// <returns>A value indicating whether default value.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// The Caption default splits camel case by inserting a space between a lowercase
				// letter and the uppercase letter after it, so "CustomerName" becomes "Customer
				// Name". A run of capitals such as "ID" is left joined because the pattern needs a
				// lowercase letter before each capital.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes uses the same default as an attributes section, worked out for
				// this node.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;

			}
			else
			{
				// Any other property gets no default here; returning false leaves it to the
				// property's other default sources.
				value = null;
				return false;
			}

		}

		/// <summary>
		/// Returns if the property is visible or not.
		/// </summary>
		/// <param name="propertyName">The name of the node property</param>
		/// <returns>A value indicating whether the property should be visible.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property of a group is always reported as visible, whatever its name or the
			// property bag.
			return true;
		}

		/// <summary>
		/// Return the commands for this node
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are produced lazily and in this order, so the grid commands come before
			// the attribute commands wherever the list is shown.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		/// <summary>
		/// Get this node layout based on a Layout Size and a XmlNode.
		/// </summary>
		/// <param name="s">The Layout Size of the control.</param>
		/// <param name="layoutRoot">The XmlNode.</param>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();

			// The group is opened before the table and closed after it, so the table markup is
			// nested inside the group. Changing this order would leave the table outside the
			// group.
			layout.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
			// The internal table is named from the "GroupInternalTable" control definition and the
			// group from "Group", so the two get separate generated names. The root element is
			// cast with "as", so if the form root is not an SDForm this line throws a null
			// reference instead of an invalid cast.
			layout.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			layout.Append(SDLayoutHelper.EndGroup());
			return layout.ToString();
		}

		/// <summary>
		/// Returns the rows and cells of this node.
		/// </summary>
		/// <returns>the rows and cells.</returns>
		public string[][] GetRowsCells()
		{
			// The rows and cells come from the shared layout helper, so a group reports its
			// contents the same way as other containers handled there.
			return SDLayoutHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Gets the context help ID for this node.
		/// </summary>
		/// <returns>
		/// The ID of the help page for this node.
		/// </returns>
		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
