using System;
using System.Collections.Generic;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.VisibleControl, ControlVisibilityType_Enum.InDesignMode, "Column_{InternalName}", false)]
	[NodeDefinition
	(
		"Column",
		false,
		"Column",
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName"
	)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when the column has no internal name, so an unnamed
		/// column still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// The order of these types is the order the designer offers them; adding or removing a
		/// type here changes what can be dropped into a column.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{			
			// DesignerInterfaces has a list of nodes types
			// in the form: Node Type and Node Parent Type
			// We don't use this because the list is public and other packages can alter the list.
			// We don't want it to happend.
			// Like optionNode that add itself to GroupNode, in its constructor, got as ParentType GroupNode
			// In order to this not happen we will iterate as specefy in BaseGridNode every node:
			// The deepest nodes will be harder to maintain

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
			// ComponentNode is offered only when no ancestor is a BaseGridNode, so a component can
			// never be placed inside any grid, however deeply nested.
			if (!this.IsInsideParentType<BaseGridNode>())
				yield return typeof(ComponentNode);
		}
		
		/// <summary>
		/// The default for this property is resolved again when child nodes are added or removed,
		/// through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get 
			{ 
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); 
			}
			set 
			{ 
				SetPropertyValue("ResponsiveSizes", value); 
			}
		}

		/// <summary>
		/// Only ResponsiveSizes gets a computed default; returning false for any other property
		/// leaves it to the normal default handling.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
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

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
									this.ResponsiveSizes,
									s,
									layoutRoot,
									this,									
									GetControlNameFromId("Column"),
									null,
									(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

		}


		/// <summary>
		/// Get the rows cells information to know if a cell contain a label, the size of the rows
		/// and the size of the cells
		/// The generated table must have the same number of cells in all its rows
		/// </summary>
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
