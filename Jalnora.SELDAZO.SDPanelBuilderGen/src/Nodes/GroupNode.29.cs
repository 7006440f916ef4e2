/*
 * Describes a designer node for a group control whose inner table lays out its child content. Its
 * settings are read from and written to the base node's property bag, under keys that match the
 * property names. GetDefaultValue supplies computed defaults for the caption and responsive sizes.
 * GetLayout turns the node into layout text in three steps: it opens a group, emits the inner
 * table for the requested size, and closes the group. The two control names it uses come from the
 * Group and GroupInternalTable definitions on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.ComponentModel;

using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;

using Jalnora.Common.Helpers;
using System.Text.RegularExpressions;
using System.Xml;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Group", ControlType_Enum.GRID_AND_OTHER, ControlVisibilityType_Enum.CONTROL_VISIBLE_PROPERTY, "Group_{InternalName}", false)]
	[ControlDef("GroupInternalTable", ControlType_Enum.GRID_AND_OTHER, ControlVisibilityType_Enum.CONTROL_VISIBLE_PROPERTY, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
        public override string InternalCaption
        {
            get
            {
				// A null or empty InternalName falls back to the base caption, so the tree never
				// shows a blank label.
				if (string.IsNullOrEmpty (InternalName))
					return base.InternalCaption;
				else
					return InternalName;
            }
        }
		
        [NodePropertyDefinition]
		[Category("Appearance"), DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseClassType(BaseClassTypesEnum.SD_CONTROL)]
		public ClassType Class
		{
			// The key string must match the property name, or the getter and setter would address
			// different bag entries.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

        [BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace)]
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

	
		/// <summary>
		/// Returns true only when it supplied a value; for every other name it returns false with
		/// value null, leaving the default to other resolvers.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name"; runs of capitals such as "ID"
					// stay joined.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ResponsiveSizes":
					// The responsive sizes default is computed by the shared helper from this
					// node.
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;

                default:
					value = null;
					return false;
			}
		}


        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property of a group stays visible, whatever its name or the bag's contents.
            return true;
        }
		
		/// <summary>
		/// As an iterator, this builds fresh command instances on each enumeration and yields them
		/// in the order written.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();		
		}

		#region Implementation of ISDLayoutGenerator

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();

			// The names passed here and below resolve through GetControlNameFromId using the ids
			// of the two ControlDef attributes.
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));	
			
			// The table's rows come from ResponsiveSizes for the given size, so each layout size
			// can arrange the contents differently.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));					      
			
			// Must come after the table so the group closes what BeginGroup opened; dropping it
			// would leave the group unbalanced in the output.
			sb.Append(SDLayoutHelper.EndGroup());

            return sb.ToString();
        }

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Delegates to the shared helper, which computes the row and cell grid from this node.
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		public override Int32 GetHelpPageId()
		{
			return 19922;
		}
	}
}
