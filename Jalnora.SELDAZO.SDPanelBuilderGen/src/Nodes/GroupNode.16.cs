/*
 * Defines a designer node for a titled group control whose child controls are laid out as an inner
 * table. Each property is read and written through a name-keyed property bag. GetDefaultValue
 * fills in ResponsiveSizes and Caption when they have no value set. GetLayout writes the group's
 * opening markup, then the table for one layout size, then the closing markup. GetCommands offers
 * six commands that add grids or attributes from a transaction, a data provider or an SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "Group" and "GroupInternalTable" registered here are the same ids GetLayout passes
	/// to GetControlNameFromId to name the outer group and its inner table.
	/// </summary>
	[ControlDef("Group", ControlType_Enum.SupportsAll, ControlVisibilityType_Enum.IsNotAContainerOrPanel, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.SupportsAll, ControlVisibilityType_Enum.IsNotAContainerOrPanel,
		"GroupTable_{InternalName}",
				false)]

	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// When InternalName is null or empty, the base caption is used instead.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; } }
		#region Properties

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			// The bag key is the literal property name, and GetDefaultValue matches on these same
			// strings, so a key and its check there must be changed together.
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
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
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
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// The default is computed from this node's own state by the helper, not taken from
				// a constant.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}

			else if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "CustomerName" becomes "Customer Name", while "ABCDef" stays unchanged.
				// Regex.Replace throws if InternalName is null.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", @"$1 $2");
				return true;
			}

			// Returning false with a null value tells the caller this node supplies no default for
			// that property.
			value = null;
			return false;
		}

		#endregion

        #region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported as visible, whatever its name or the bag's contents.
			return true;
		}
        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // This is an iterator, so a new instance of each of the six commands is created every
            // time the sequence is enumerated.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
        #endregion

        #region ISDLayoutGenerator Members

		public string GetLayout(ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// The group is opened before the table is appended and closed afterwards, so the table
			// markup is nested inside the group.
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, this.InvisibleMode, true));

			//Layout of the controls.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

			// This must follow the table append; moving it earlier would leave the controls
			// outside the group.
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}
		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Row and cell data is taken from this node by the shared layout helper.
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion

        public override int GetHelpPageId()
        {
            // A fixed help page id is returned for every group node.
            return 19922;
        }
    }
}
