/*
 * Models a tab page as a node in a web panel designer tree, keeping its settings in a property bag
 * through GetPropertyValue and SetPropertyValue. The title defaults to the node's internal name.
 * The responsive sizes setting shows only when the root form uses the responsive generator. Which
 * child node types and designer commands the tab offers depends on whether it sits under a filters
 * or attributes section. Form markup generation, both plain and responsive, is handed to
 * WebFormHelper, with each call writing into a fresh StringBuilder.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control name templates declared here fill in the node's internal name;
	/// GetAbstractWebForm looks up "MainTabResponsiveTable" by this id.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Multiple, "MaintabResponsiveTable_{InternalName}", true)]
	[ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Multiple, "{InternalName}_TabControl", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Visibility is decided by IsVisibleProperty and the default by GetDefaultValue, both
		/// matched on the property name "ResponsiveSizes".
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// Visibility follows the root form's generator setting, so changing that
					// generator shows or hides this property for every tab.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

				default:
					// Any other property name throws, so only properties tagged with a visible
					// resolver may be routed here.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// Reports success even when the internal name is null, unlike the
					// ResponsiveSizes branch below.
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				case "ResponsiveSizes":
					// The default is computed from this node's position by the helper; breaking
					// out lets the null check below decide success.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// A null default from the helper is reported as no default available.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The helper writes this tab's form section into the builder passed by reference.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Uses the resolved name of the responsive table control together with the tab's
			// current ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a filters section a tab accepts only variables, actions, action groups and
			// text blocks, plus the layout containers yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an attributes section, attribute fields are offered in addition to the
				// general content list that follows.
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
				// SDT variables are offered only when the tab lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These layout containers are allowed in every placement, so tabs can nest groups,
			// columns and further tab sets.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region Get Commands

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Tabs inside attributes or filters sections expose no commands; the grid and
			// attribute generators are offered only elsewhere.
			if (this.IsInsideParentType<AttributesNode>())
				yield break;
			if (this.IsInsideParentType<FiltersNode>())
				yield break;
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
		#endregion

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no title is set, so a tab with an empty
				// Description still shows a caption.
				if (String.IsNullOrEmpty(this.Description))
					return base.InternalCaption;
				return this.Description;
			}
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id regardless of the node's state.
			return 19978;
		}
	}
}
