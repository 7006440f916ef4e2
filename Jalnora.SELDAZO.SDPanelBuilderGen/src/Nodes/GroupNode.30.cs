/*
 * Defines a group section node for a panel designer, whose settings are read and written by name
 * through the base node's property bag. It supplies computed defaults for some of those properties
 * and offers commands that add grids or attributes from a transaction, a data provider or an SDT.
 * To render, it wraps an internal table, built by SDLayoutHelper from the node and the requested
 * layout size, inside group markup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first arguments of the two ControlDef attributes, "Group" and "GroupInternalTable", are
	/// the ids GetLayout passes to GetControlNameFromId, so renaming one needs the matching change
	/// in GetLayout.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Group", ControlType_Enum.Section, ControlVisibilityType_Enum.NoRestrict, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Section, ControlVisibilityType_Enum.NoRestrict, "GroupTable_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{		
		public override string InternalCaption 
		{
			get
			{
				// Falls back to the base caption only when InternalName is null or empty;
				// otherwise the internal name is shown as is.
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;				
			}
		}

		#region Properties

		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return this.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}



		/// <summary>
		/// Gets or sets the title
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool AutoGrow
		{
			get { return this.GetPropertyValue<bool>("AutoGrow"); }
			set { this.SetPropertyValue("AutoGrow", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Override Methods
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					// The default is computed from this node by the helper named for attribute
					// sections, so it can differ from node to node.
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;

				case "Caption":
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerInfo" becomes "Customer Info", while a run of
					// capitals such as "ABCDef" stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				default:
					break;
			}

			// Returning false signals that no default was supplied, and value stays null.
			return false;
		}

		/// <summary>
		/// Returns if it is a visible property
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name or the bag's contents.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Being an iterator, each enumeration creates fresh command instances in this fixed
			// order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
			yield break;
		}
		
		#region SDPanel Generation

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{

			StringBuilder result = new StringBuilder();
			// The begin, table and end steps must stay in this order so the table markup is nested
			// inside the group element.
			result.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
			// The table's layout comes from this node's ResponsiveSizes for the requested size s,
			// and the table is named from the GroupInternalTable control definition.
			result.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
			result.Append(SDLayoutHelper.EndGroup());

			return result.ToString();

		}

		public string[][] GetRowsCells()
		{
			// Delegates entirely to the shared helper, which is given this node.
			return SDLayoutHelper.GetRowsCells(this);
		}
		
		
		public override int GetHelpPageId()
		{
			return 19922;
		}
		#endregion
		#endregion
	}
}
