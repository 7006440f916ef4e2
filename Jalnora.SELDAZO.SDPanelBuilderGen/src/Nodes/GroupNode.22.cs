/*
 * Defines a group container node for the panel designer. Its settings are read and written through
 * the base property bag under string keys that match the property names. GetDefaultValue supplies
 * defaults for Caption and ResponsiveSizes, and GetCommands offers commands for adding grids and
 * attributes. GetLayout emits the group's layout text as an inner table wrapped in begin and end
 * group markers.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes the two control ids declared here, Group and GroupInternalTable, to
	/// GetControlNameFromId to name the outer group and its inner table.
	/// </summary>
	[ControlDef("Group", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyInSD, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyInSD, "GroupTable_{InternalName}", false)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption, so the node never
				// shows a blank caption.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;

				return this.InternalName;
			}
		}
		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Panel)]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				base.SetPropertyValue("Title", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoGrow");
			}
			set
			{
				base.SetPropertyValue("AutoGrow", value);
			}
		}

		/// <summary>
		/// When no value is stored, the default comes from the ResponsiveSizes case in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Only Caption and ResponsiveSizes get a default and return true. Any other name yields
		/// null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
						// Inserts a space wherever a lowercase letter is followed by an uppercase
						// one, so CustomerInfo becomes Customer Info, while XMLData stays
						// unchanged.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ResponsiveSizes":
						value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
			}
			value = null;
			return false;
		}


		/// <summary>
		/// Every property is reported visible, whatever its name.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// The six commands come back in this fixed order, with new instances created on each
		/// enumeration.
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
		
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// Order matters because the pieces are concatenated. Begin must come first so that the
			// table produced next is nested inside the group, and EndGroup closes it.
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
			// The requested layout size and layout root pass straight through, so the inner table
			// follows this node's ResponsiveSizes for that size.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id, the same for every group node.
			return 19922;
		}

	}
}
