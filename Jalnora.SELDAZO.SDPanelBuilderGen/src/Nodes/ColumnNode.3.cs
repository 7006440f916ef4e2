/*
 * Defines a column in a panel layout designer. Its ResponsiveSizes property gets its default from
 * SDLayoutHelper, based on this node. For each layout size, it builds layout output through
 * SDLayoutHelper. It also limits which node types can be placed inside it. Layout generation reads
 * a grid scroll height map from the designer's root element, so that root must be an SDForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.Column, ControlVisibilityType_Enum.InDesigner, "Column_{InternalName}", false)]
	[NodeDefinition("Column", false, "Column", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes { get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); set => SetPropertyValue("ResponsiveSizes", value); }

		/// <summary>
		/// Supplies a computed default only for "ResponsiveSizes" and returns true. Any other
		/// property name gets null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Builds the layout for one layout size from the current ResponsiveSizes.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public override String InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption.
				return (!String.IsNullOrEmpty(InternalName)) ? InternalName : base.InternalCaption;
			}
		}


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
			// ComponentNode is offered only while this column is not inside a BaseGridNode. The
			// other listed types are offered in every case.
			if (!this.IsInsideParentType<BaseGridNode>())
			{
				yield return typeof(ComponentNode);
			}
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId() => 19990;
	}
}
