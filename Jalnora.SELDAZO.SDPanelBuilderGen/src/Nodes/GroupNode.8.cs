/*
 * Represents a titled group in a panel layout, with its settings held in the node's property bag
 * under string keys. It supplies default values for the caption and responsive sizes, and offers
 * commands that add grids or attributes from transactions, SDTs and data providers. It renders
 * itself as layout text: a group wrapper around one responsive table, whose control names are
 * found by the ids that the ControlDef attributes declare.
 */
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes the ControlDef ids Group and GroupInternalTable to GetControlNameFromId, so
	/// renaming an id here also requires changing that call.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("GroupInternalTable", ControlType_Enum.TableResponsive, ControlVisibilityType_Enum.Invisible_, "GroupTable_{InternalName}")]
	[ControlDef("Group", ControlType_Enum.TableResponsive, ControlVisibilityType_Enum.Invisible_, "Group_{InternalName}")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// When no internal name has been set, the base caption is shown, so the tree never
				// displays an empty label.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		#region Properties

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.ControlClass)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			// The string key must match the property name, because defaults and visibility are
			// looked up by that same name.
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			get { return base.GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return base.GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion
		#region INodeGetDefaultValue

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so CustomerInfo becomes Customer Info. XMLData stays unchanged because it
					// has no lowercase-then-uppercase pair.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
			}

			// For any other property, the method reports that it has no computed default and sets
			// the out value to null.
			value = null;
			return false;
		}

		#endregion
		#region INodeIsVisibleProperty

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property of a group is shown, whatever the property bag holds.
			return true;
		}

		#endregion

		#region Commands
		/// <summary>
		/// Because this is an iterator, each enumeration creates new command instances in this
		/// fixed order.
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
		#endregion
		#region Layout
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{

			StringBuilder sb = new StringBuilder();
			// The begin, table and end steps must stay in this order so that the table is nested
			// inside the group markup.
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));
			// The table is built for the requested layout size from ResponsiveSizes, using the
			// grid scroll height map taken from the form's root element.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			sb.Append(SDLayoutHelper.EndGroup());

			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// Row and cell computation is handled entirely by the shared layout helper, with this node
		/// passed in.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
