/*
 * A designer node for a titled group container that can hold atomic fields, composite sections and
 * nested structures such as tabs and columns. GetLayout emits the group as begin-group markup, a
 * table built from its children, then end-group markup. The two control names come from the
 * ControlsId values, which match the ControlDef attributes. GetDefaultValue supplies the defaults
 * for Title and ResponsiveSizes. Component children are allowed only when the group does not sit
 * inside a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// LayoutGridNode and LayoutContentNode are defined with IncludeInDefault = false.
	// GetSupportChildsTypes also allows ActionsNode, ActionNode and nested GroupNode, which have
	// no ChildDefinition here.
	[ChildDefinition(typeof(EmbeddedPageNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(UserRegionNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(AttributesNode), Category = ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(TabsNode), Category = ChildCategoriesId.UIStructure)]
	[ChildDefinition(typeof(ColumnsNode), Category = ChildCategoriesId.UIStructure)]
	[ChildDefinition(typeof(VariableNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(AttributeNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(FreeStyleGridNode), Category = ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(LayoutGridNode), Category = ChildCategoriesId.Composite, IncludeInDefault = false)]
	[ChildDefinition(typeof(LayoutContentNode), Category = ChildCategoriesId.Composite, IncludeInDefault = false)]
	[ChildDefinition(typeof(TextBlockNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(SDTVariableNode), Category = ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(ComponentNode), Category = ChildCategoriesId.UIStructure)]
	[NodeDefinition("Group", false, "Group", InternalNameVisible = true, InternalNameDescription = "ControlName",
		CaptionProperties = nameof(InternalName))]
	[ControlDef(ControlsId.Group, ControlType_Enum.PanelsGroup, ControlVisibilityType_Enum.Group, "Group_{InternalName}", false)]
	[ControlDef(ControlsId.GroupInternalTable, ControlType_Enum.PanelsGroup, ControlVisibilityType_Enum.Group, "GroupTable_{InternalName}", false)]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		#region PROPERTIES
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(nameof(Class)); }
			set { SetPropertyValue(nameof(Class), value); }
		}

		// The default is computed in GetDefaultValue from the InternalName, so renaming the group
		// changes an unset title.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		public string Title
		{
			get { return GetPropertyValue<string>(nameof(Title)); }
			set { SetPropertyValue(nameof(Title), value); }
		}


		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
			set { SetPropertyValue(nameof(InvisibleMode), value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>(nameof(AutoGrow)); }
			set { SetPropertyValue(nameof(AutoGrow), value); }
		}

		// The default is computed in GetDefaultValue by the SDLayoutHelper; the resolver
		// attributes name the OnParentChange and OnAddOrRemoveNode hooks.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		#endregion

		public GroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Internal Captions

		// Falls back to the base caption only when InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				else
					return base.InternalCaption;
			}
		}

		#endregion

		#region Child definition

		// These strings are the Category values used by the ChildDefinition attributes on this
		// class.
		internal static class ChildCategoriesId
		{
			public const string Atomic = "Atomic";
			public const string Composite = "Composite";
			public const string UIStructure = "UIStructure";
		}

		// Each value must equal the first argument of a ControlDef attribute so that
		// GetControlNameFromId can resolve it.
		internal static class ControlsId
		{
			public const string Group = "Group";
			public const string GroupInternalTable = "GroupInternalTable";
		}

		#endregion
		#region Supported childs types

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
			// ComponentNode is offered only when IsInsideParentType<BaseGridNode>() is false.
			if (!IsInsideParentType<BaseGridNode>())
				yield return typeof(ComponentNode);
		}

		#endregion

		#region IGetDefaultValue implementation

		// Returns true only for Title and ResponsiveSizes; any other name yields false with a null
		// value, so a different default source is used.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(Title):
					// Inserts a space only between a lowercase and an uppercase letter, reading
					// InternalName from the bag rather than from this node. For example,
					// "CustomerInfo" becomes "Customer Info", while "ABCGroup" stays unchanged
					// because it has no lowercase-uppercase pair.
					value = Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
					return true;
				case nameof(ResponsiveSizes):
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
				default:
					value = null;
					return false;
			}
		}
		#endregion
		#region IIsVisibleProperty implementation

		// Every property is reported as visible, whatever its name.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#endregion

		#region ISDLayoutGenerator implementation

		// Begin, table and end must be appended in this order so the table nests inside the group
		// markup.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId(ControlsId.Group), Title, AutoGrow, Class, true, InvisibleMode, true));

			// The form root is expected to be an SDForm, whose grid scroll-height map is passed to
			// the table generator.
			sb.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId(ControlsId.GroupInternalTable), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

			sb.Append(SDLayoutHelper.EndGroup());

			return sb.ToString();
		}

		#endregion

		#region IGetRowsCells implementation

		public string[][] GetRowsCells()
		{
			// Rows and cells come from the shared SDLayoutHelper logic rather than from code
			// specific to this node.
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
