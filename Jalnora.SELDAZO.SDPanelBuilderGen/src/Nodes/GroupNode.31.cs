/*
 * Defines a designer node for a group control that wraps other layout content in a titled group
 * holding an inner table. Each property is read and written through the node's property bag under
 * a string key. GetDefaultValue supplies defaults for two of those keys. GetLayout builds its
 * markup by appending three fragments to one string in a fixed order: the group opening, a table
 * for the requested layout size, and the group closing. Row and cell extraction is left entirely
 * to SDLayoutHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Group", ControlType_Enum.Any, ControlVisibilityType_Enum.Editable, "Group_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GroupInternalTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Editable, "GroupTable_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// The cast lets a null or empty InternalName fall back to the base caption, so a
				// new, unnamed node still shows some caption.
				return (String.IsNullOrEmpty((string)this.InternalName)) ?
					base.InternalCaption :
					this.InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Group)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
        public ClassType Class
        {
			// These string keys are also the names GetDefaultValue switches on, for example
			// "ResponsiveSizes", so they have to stay in step.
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
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// This inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "CustomerInfoGroup" becomes "Customer Info Group".
					// "ABCgroup" is left unchanged because it has no lowercase-to-uppercase
					// boundary. Regex.Replace throws if InternalName is null.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
				// Returning false with a null value means this node offers no default for that
				// property.
				default:
					value = null;
					return false;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported visible, whatever its name.
			return true;
		}

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The commands are yielded lazily in this order, and each enumeration creates new
            // command instances.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();   
            yield return new CommandAddGridFromSDT();  
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();  
            yield return new CommandAddAttributesFromDataProvider();
        }

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// The table fragment is appended between the opening and closing group fragments;
			// changing the order would leave it outside the group.
			sb.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), this.Title, this.AutoGrow, this.Class, true, this.InvisibleMode, true));
			// The table is chosen from ResponsiveSizes for size s, and its control name comes from
			// the "GroupInternalTable" id declared in the class attributes.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("GroupInternalTable")));
			sb.Append(SDLayoutHelper.EndGroup());
			return sb.ToString();
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id is returned for every group node.
			return 19922;
		}
	}
}
