/*
 * Defines a designer node for a panel group that holds nested layout children, keeps its
 * appearance and sizing settings in the node's property bag, and renders its layout text.
 * GetLayout writes the group opening, then a table built from ResponsiveSizes for the requested
 * layout size, then the group closing, so the table text always sits between the two group
 * markers. GetDefaultValue supplies defaults for Caption and ResponsiveSizes.
 * GetSupportChildsTypes limits which child node types the group accepts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries are looked up by their ids "Group" and "GroupInternalTable" in
	/// GetLayout, giving one control named from InternalName for the group and one for its inner
	/// table.
	/// </summary>
	[NodeDefinition("Group", false, "Group", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("GroupInternalTable", ControlType_Enum.GenexusSDPControl, ControlVisibilityType_Enum.VisibleWhenExpression, "GroupTable_{InternalName}", false)]
	[ControlDef("Group", ControlType_Enum.GenexusSDPControl, ControlVisibilityType_Enum.VisibleWhenExpression, "Group_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		/// <summary>
		/// Shows InternalName when it is set; a null or empty name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}
		#region Children

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(EmbeddedPageNode);
			yield return typeof(AttributesNode);
			yield return typeof(ActionsNode);
			yield return typeof(UserRegionNode);
			yield return typeof(TextBlockNode);
			yield return typeof(ActionNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
			yield return typeof(VariableNode);
			yield return typeof(SDTVariableNode);
			yield return typeof(AttributeNode);
			// ComponentNode is offered only when IsInsideParentType<BaseGridNode>() returns false,
			// so a group placed under a grid node cannot take components, while every other listed
			// type is always allowed.
			if (!IsInsideParentType<BaseGridNode>())
			{
				yield return typeof(ComponentNode);
			}
		}

		#endregion
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.FlatWithoutClasses)]
		[DefaultValue("")]
        [NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "CustomerInfo" becomes "Customer Info", while "ABC" stays unchanged because it
				// has no lowercase-to-uppercase pair.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			if (propertyName == "ResponsiveSizes")
			{
				// The default responsive sizes are computed from this node by the same helper used
				// for attribute sections.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			// Any other property reports no default by returning false with a null value.
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// No property of this node is hidden, whatever its name or the bag's contents.
			return true;
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			
			layout.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"),this.Title, this.AutoGrow,this.Class, true, this.InvisibleMode, true));
			// The table is built for the layout size s from ResponsiveSizes, named by the
			// GroupInternalTable control, and given the root form's grid scroll height map.
			layout.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, (String)this.GetControlNameFromId("GroupInternalTable"),null,(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			layout.Append(SDLayoutHelper.EndGroup());
			
			return layout.ToString();
		}
		public string[][] GetRowsCells()
		{
			// Row and cell names are worked out entirely by the shared layout helper from this
			// node.
			return SDLayoutHelper.GetRowsCells(this);
		}
		public override int GetHelpPageId()
		{
			return 19922;
		}

	}
}
