/*
 * Defines a column in the panel layout tree, a container whose allowed children are declared both
 * in its attributes and in GetSupportChildsTypes. Layout generation and the rows-and-cells view
 * are delegated to SDLayoutHelper, which receives this node, its ResponsiveSizes and its column
 * control name. When ResponsiveSizes is unset, GetDefaultValue asks SDLayoutHelper for a value
 * computed from this node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Design;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Category = System.ComponentModel.CategoryAttribute;
using BaseDesignerNodeDefaultValueResolverAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.IO;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Children fall into the Atomic, Composite and UIStructure categories; LayoutGridNode and
	// LayoutContentNode are allowed but marked IncludeInDefault=false. ComponentNode is declared
	// here without condition, while GetSupportChildsTypes withholds it inside a grid.
	[
	ControlDef(ColumnNode.ControlsId.Column, ControlType_Enum.Control, ControlVisibilityType_Enum.DesignAndRenderAndRuntime, "Column_{InternalName}"),
	ChildDefinition(typeof(EmbeddedPageNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(UserRegionNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(TextBlockNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(AttributesNode), true, true, Category = ColumnNode.ChildCategoriesId.Composite),
	ChildDefinition(typeof(GroupNode), true, true, Category = ColumnNode.ChildCategoriesId.UIStructure),
	ChildDefinition(typeof(ActionNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(TabsNode), true, true, Category = ColumnNode.ChildCategoriesId.UIStructure),
	ChildDefinition(typeof(VariableNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(AttributeNode), true, true, Category = ColumnNode.ChildCategoriesId.Atomic),
	ChildDefinition(typeof(FreeStyleGridNode), true, true, Category = ColumnNode.ChildCategoriesId.Composite),
	ChildDefinition(typeof(LayoutGridNode), true, true, Category = ColumnNode.ChildCategoriesId.Composite, IncludeInDefault=false),
	ChildDefinition(typeof(LayoutContentNode), true, true, Category = ColumnNode.ChildCategoriesId.Composite, IncludeInDefault=false),
	ChildDefinition(typeof(ComponentNode), true, true, Category = ColumnNode.ChildCategoriesId.UIStructure),
	NodeDefinition("Column", false, "Column",
	InternalNameVisible = true,
	InternalNameDescription = "ControlName",
	CaptionProperties = "InternalName")
	]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator
	, INodeGetDefaultValue
		, IGetRowsCells
		{

		internal static class ChildCategoriesId
		{
			public const string Atomic = "Atomic";
			public const string Composite = "Composite";
			public const string UIStructure = "UIStructure";
		}

		internal static class ControlsId
		{
			public const string Column = "Column";
		}

		public ColumnNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Overrides

		// Shows InternalName when it is set and falls back to the base caption when it is null or
		// empty.
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(InternalName))
					return InternalName;

				return base.InternalCaption;
			}
		}

		// Yields the same thirteen types as the ChildDefinition attributes, in a different order;
		// ComponentNode is added only when IsInsideParentType<BaseGridNode>() is false.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(EmbeddedPageNode);
			yield return typeof(AttributesNode);
			yield return typeof(UserRegionNode);
			yield return typeof(TextBlockNode);
			yield return typeof(ActionNode);
			yield return typeof(GroupNode);
			yield return typeof(TabsNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);

			if (!this.IsInsideParentType<BaseGridNode>())
				yield return typeof(ComponentNode);
		}
		#endregion


	#region Node properties

		// Resolved under the OnAddOrRemoveNode key; when no value is stored, GetDefaultValue below
		// supplies one.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
	#endregion Node properties

		#region Node methods

		// Only ResponsiveSizes has a default, the helper's attributes-section rule applied to this
		// column; any other name returns false with value null.
		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}
		#endregion Node methods

		#region ISDLayoutGenerator Members

		// Builds this column's table for one layout size, passing the grid scroll height map of
		// the root form; the cast requires the designer's root element to be an SDForm.
		public string GetLayout(LayoutSize layoutSize, XmlNode layoutRoot)
		{
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, layoutSize, layoutRoot, this, GetControlNameFromId(ControlsId.Column), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());
		}
		#endregion ISDLayoutGenerator Members
		#region IGetRowsCells Members

		// Delegates entirely to SDLayoutHelper, which derives the rows and cells from this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion


		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
