/*
 * Defines the designer node for a group control in a panel layout. Its properties live in the
 * node's property bag through GetPropertyValue and SetPropertyValue. GetDefaultValue supplies
 * computed defaults for the caption and responsive sizes. GetCommands offers commands that add
 * grids or attributes. GetLayout emits markup by placing an inner table between SDLayoutHelper's
 * begin-group and end-group output. The control names come from GetControlNameFromId with the same
 * identifiers that the two ControlDef attributes declare.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.HiddenWhenInvisible, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.Group,ControlVisibilityType_Enum.HiddenWhenInvisible, "GroupTable_{InternalName}", false)] 
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get 
			{
				// Uses the base caption when InternalName is null or empty.
				return !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Group)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", (object)value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return this.GetPropertyValue<bool>("AutoGrow"); }
			set { this.SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space only where a lowercase letter is followed by an uppercase
					// one. For example, "CustomerInfo" becomes "Customer Info", while "ABCTest"
					// stays unchanged because it has no such pair.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				case "ResponsiveSizes":
					// The default responsive sizes depend on this node, not only on the property
					// bag passed in.
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;  
			}
			// Any other property name, Title included, gets a null value and false, meaning this
			// node supplies no default for it.
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported as visible, whatever its name.
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Iterator: each enumeration creates six new command instances, always in this order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder content = new StringBuilder();

			// The group must be opened before the table is appended and closed afterwards, so
			// these three appends cannot be reordered.
			content.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"),this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));

			// The inner table is built for the requested layout size from ResponsiveSizes, with
			// the layout root passed through.
			content.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));

			content.Append(SDLayoutHelper.EndGroup());

			return content.ToString();
		}
		public string[][] GetRowsCells()
		{
			// Row and cell data come entirely from the shared helper for this node.
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId() { return 19922; }
	}
}
