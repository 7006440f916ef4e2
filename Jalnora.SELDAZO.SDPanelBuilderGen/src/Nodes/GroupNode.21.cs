/*
 * Represents a group container in the panel designer. Its settings live in the node's property bag
 * and are read and written by name through GetPropertyValue and SetPropertyValue. It supplies
 * computed defaults for Caption and ResponsiveSizes, and offers commands that add grids or
 * attributes from a transaction, data provider or SDT. Layout generation wraps the group's
 * internal table between a begin-group and an end-group fragment.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Visible, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Visible, "GroupTable_{InternalName}", false)]
	[NodeDefinition("Group",
		false,
			"LanviRa.Resources.Icons, Group", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty; otherwise the control
		/// name is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

		#region Properties
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.SD)]
		[DefaultValue("")]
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
		#region InvisibleMode
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion InvisibleMode

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		/// <summary>
		/// The default value comes from the "OnAddOrRemoveNode" resolver and visibility from the
		/// "OnParentChange" resolver, so the value can follow structural changes to the tree.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}
		#endregion

		/// <summary>
		/// Resolves defaults only for Caption and ResponsiveSizes; any other name returns false
		/// with value left null. Caption is built from the InternalName in the supplied bag, not
		/// from this node, by inserting a space wherever a lowercase letter is directly followed by
		/// an uppercase one: "OrderDetails" becomes "Order Details", while "ABCName" stays
		/// unchanged.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			bool resolved = false;
			value = null;

			if (propertyName == "Caption")
			{
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				resolved = true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// Computed from this node itself, using the same helper default as an attributes
				// section.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				resolved = true;
			}
			return resolved;
		}

		/// <summary>
		/// Every property is reported visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool visible = true;
			return visible;
		}

		/// <summary>
		/// An iterator, so each enumeration creates new command instances in this fixed order: the
		/// three grid commands first, then the three attribute commands.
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
		#region Generation

		/// <summary>
		/// The fragments are appended in order, so the end-group fragment closes the group opened
		/// first. The "Group" and "GroupInternalTable" ids match the two ControlDef attributes on
		/// this class.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{

			StringBuilder result = new StringBuilder();
			result.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"),
			Title, AutoGrow, Class, true, InvisibleMode,
				true));
			// Rows for the requested layout size are derived from ResponsiveSizes and the layout
			// root; the final argument is passed as null.
			result.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
			result.Append(SDLayoutHelper.EndGroup());
			return result.ToString();
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
