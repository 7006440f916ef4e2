/*
 * A designer node for one tab page inside a Tabs container. It holds the page title (Description)
 * and the responsive sizes used by the Evo1 generator. The child node types it accepts depend on
 * whether it sits inside a FiltersNode, an AttributesNode, or neither. Its content is generated
 * through WebFormHelper in two forms: as a classic form section, or as a responsive layout nested
 * in its MainTabResponsiveTable control. The parent TabsNode adds the tab's own title and wrapper
 * around that content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ChildDefinition(typeof(VariableNode),true,true)]
	[ChildDefinition(typeof(AttributeNode),true,true)]
	[ChildDefinition(typeof(GroupNode),true,true)]
	[ChildDefinition(typeof(ColumnsNode),true,true)]
	[ChildDefinition(typeof(TabsNode),true,true)]
	[ChildDefinition(typeof(LineSeparatorNode),true,true)]
	[ChildDefinition(typeof(ActionNode),true,true)]
	[ChildDefinition(typeof(ActionGroupNode), true, true)]

	[ChildDefinition(typeof(SDTVariableNode),true,true)]
	[ChildDefinition(typeof(ActionsNode), true, true)]
	[ChildDefinition(typeof(AttributesNode), true, true)]
	[ChildDefinition(typeof(WebComponentNode), true, true)]
	[ChildDefinition(typeof(EmbeddedPageNode), true, true)]
	[ChildDefinition(typeof(ImageNode), true, true)]
	[ChildDefinition(typeof(TextBlockNode), true, true)]
	[ChildDefinition(typeof(GridNode), true, true)]
	[ChildDefinition(typeof(FreeStyleGridNode), true, true)]
	[ChildDefinition(typeof(LayoutGridNode), true, true)]
	[ChildDefinition(typeof(LayoutContentNode), true, true)]
	[ChildDefinition(typeof(MultipleSelectionNode), true, true)]
	[ChildDefinition(typeof(UserRegionNode), true, true)]
	[ChildDefinition(typeof(QueryViewerNode), true, true)]
	[ChildDefinition(typeof(WizardMainNode), false, true)]
	[ChildDefinition(typeof(CollectionViewNode), true, true)]
	[ControlDef( "TabControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Always, "{InternalName}", true, new string[] { "{InternalName}_TabControl" }) ]
	[ControlDef( "MainTabResponsiveTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab", false, "Tab", InternalNameVisible = true, CaptionProperties = "Description")]
	public partial class TabNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		// These ids match the names in the ControlDef attributes above and are passed to
		// GetControlNameFromId to get the actual control names.
		internal static class ControlsInternalId
		{
			public const string TabControl = "TabControl";
			public const string MainTabResponsiveTable = "MainTabResponsiveTable";
		}
		#region Constructors

		public TabNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		#endregion

		#region Properties

		// Used as the tab title by the parent TabsNode; it falls back to InternalName through
		// GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region INodeIsVisibleProperty members		
		// ResponsiveSizes is shown only when the root web form uses the Evo1 generator, the only
		// path that reads it, through GetAbstractWebForm. Any other property name throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Evo1;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region INodeGetDefaultValue members

		// value starts as null so the ResponsiveSizes branch reports "no default" when the helper
		// returns null. The Description branch returns true directly, even when InternalName is
		// null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Description":
					// Reads InternalName from the property bag passed in, not from this node, so
					// the default follows the values being edited.
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion
		#region IWebFormGenerator Members

		// Classic generator: the attribute-section helper writes this tab's children into a fresh
		// builder; the parent TabsNode wraps the result in its own tab markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, builder, webFormPart);
			return builder.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// The responsive content is generated under this tab's MainTabResponsiveTable control,
			// so the rows it emits belong to that table.
			string parentName = GetControlNameFromId("MainTabResponsiveTable");
			WebFormHelper.GenerateResponsiveAttributesInFormSection(parentName, this.ResponsiveSizes, this, ref builder, webFormPart);
			return builder.ToString();
		}
		#endregion

		#region Base Class Override

		// Three cases decide the allowed children. Inside a FiltersNode only variables, actions,
		// action groups and text blocks are added. Inside an AttributesNode attributes are also
		// allowed and the general list follows. Anywhere else only the general list is used. The
		// layout types at the end (group, columns, tabs, line separator) are allowed in every
		// case.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
					yield return typeof(TextBlockNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDT variable children are offered only when the node lies inside an SDT.
				if (SDTHandlingHelper.IsInsideSDT(this)) yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		/// <summary>
		/// Gets the InternalCaption.
		/// </summary>
		/// <value>The InternalCaption.</value>
		public override string InternalCaption
		{
			get
			{				
				// An empty or null Description falls back to the base caption, so an untitled tab
				// still shows a name in the tree.
				return string.IsNullOrEmpty(Description) ? base.InternalCaption : Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
