/*
 * Defines the designer node for a group container in a panel layout. The group's properties live
 * in the node's property bag and are read and written by name. The node supplies defaults for
 * Caption and ResponsiveSizes, offers commands that add grids or attributes from a transaction,
 * data provider or SDT, and renders its layout as a group wrapper around an inner table. That
 * table is built per layout size from the responsive sizes and from the root form's grid scroll
 * height map.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two control definitions name the group wrapper and its inner table from InternalName
	/// through the "Group_{InternalName}" and "GroupTable_{InternalName}" templates, and GetLayout
	/// looks both up by their ids.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("Group", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.HasOwnVisibilityCondition, "Group_{InternalName}", false)]
	[ControlDefAttribute("GroupInternalTable", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.HasOwnVisibilityCondition, "GroupTable_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				if (String.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;

				return this.InternalName;
			}
		}

		[NodePropertyDefinition, DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Generic)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { this.SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "CustomerData" becomes "Customer Data". A run like "ABC" stays unchanged because
				// only lowercase-to-uppercase boundaries match.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}

			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}

			// Any other property name yields false with a null value, so its default has to come
			// from elsewhere.
			value = null;
			return false;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible whatever its name or bag contents.
			return true;
		}

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Each enumeration creates fresh command instances, always in this order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// The table has to be appended between BeginGroup and EndGroup so that it ends up
			// nested inside the group wrapper.
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
			// Reads the grid scroll height map from the designer part's root element, which this
			// cast takes to be an SDForm.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Row and cell extraction is left entirely to SDLayoutHelper, which receives this
			// node.
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
