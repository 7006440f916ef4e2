/*
 * Defines the designer node for a group control in a panel layout. Its properties are read and
 * written by name through GetPropertyValue and SetPropertyValue, while GetDefaultValue computes
 * defaults for Caption and ResponsiveSizes. GetLayout writes the group's markup by placing a
 * table, built from ResponsiveSizes for the requested layout size, between BeginGroup and
 * EndGroup. The group and its table are named from the ids "Group" and "GroupInternalTable"
 * declared in the ControlDef attributes. GetCommands offers commands that add grids or attributes
 * from transactions, data providers or SDTs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
        // Generator attributes
	[ControlDef("Group", ControlType_Enum.VISUAL, ControlVisibilityType_Enum.ALWAYSVISIBLE, "Group_{InternalName}", false)]
        [ControlDef("GroupInternalTable", ControlType_Enum.VISUAL, ControlVisibilityType_Enum.ALWAYSVISIBLE, "GroupTable_{InternalName}", false)]
        // Designer nodes attributes
        [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
                CaptionProperties = "InternalName")]
	public class GroupNode: BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		#region Overridden properties
		public override string InternalCaption
		{
			get 
			{ 
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// node still shows a caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}
		#endregion
		
		#region Properties
		[ Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.DataPanel)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValueAttribute("")]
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
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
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
        #endregion

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			
			if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one:
				// "CustomerInfo" becomes "Customer Info", while "ABC" stays unchanged because it
				// has no lowercase-uppercase pair.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The helper computes the default from this node, using the same defaults as an
				// attributes section.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}

			// For any other property name, null with false tells the caller that no default is
			// computed here.
			value = null;
			return false;
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// No property of this node is ever hidden.
			return true;
		}
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The commands are yielded lazily, in this order, each time the sequence is
            // enumerated.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
			
		#region ISDLayoutGenerator
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// Begin, table and end must be appended in this order so that the table is nested
			// inside the group markup.
			sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, AutoGrow, this.Class, true, this.InvisibleMode, true));
			// The table rows come from ResponsiveSizes for the size s, and this node is passed so
			// its children fill the cells.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable"), null));
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}
        #endregion
        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by the helper from this node.
            return SDLayoutHelper.GetRowsCells(this);
        }
        public override int GetHelpPageId()
        {
            // A fixed help page id is returned for every group node.
            return 19922;
        }
	}
}
