/*
 * Defines a tab node for the web panel designer. It exposes a Description title and
 * ResponsiveSizes, resolves their default values and visibility, and renders its contents into web
 * form markup through WebFormHelper. The child node types it accepts and the commands it offers
 * both depend on whether the tab lies inside a FiltersNode or an AttributesNode ancestor. Its
 * caption falls back to the base caption whenever Description is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Resources = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control name templates substitute the node's InternalName; GetAbstractWebForm looks up
	/// the MainTabResponsiveTable control by its id.
	/// </summary>
	[ControlDef("TabControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTime, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTime, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), CaptionProperties = "Description", InternalNameVisible = false)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[Description("Title")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is shown only when the root WebFormNode uses the Responsive
			// generator. Any other property name throws, so each property marked with a visible
			// resolver must be handled here.
			if (propertyName == "ResponsiveSizes")
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);

			throw new WebPanelDesignerException(String.Format(Resources.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns whether a default was produced. Description always reports true, even when
		/// InternalName is null. ResponsiveSizes reports true only when the helper returns a
		/// non-null value. Unhandled names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(String.Format(Resources.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			// The final null check only decides the ResponsiveSizes case, because the Description
			// branch has already returned.
			return (value != null);
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Fills a fresh builder with the attribute section markup for this node and returns it as
		/// a string.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The responsive variant wraps the same contents in the table control named from the
			// MainTabResponsiveTable definition, sized by this node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Inside a FiltersNode, only four field-like types are allowed, plus the four containers
		/// at the end. Inside an AttributesNode, the field types are offered in addition to the
		/// general content list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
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
				// SDTVariableNode is offered only when the tab sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These layout containers are allowed in every context, so tabs can nest groups,
			// columns and further tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Tabs inside an attributes or filters section offer no commands. Elsewhere they offer
			// eight add commands for grids, attributes, SDTs and multiple selection.
			if (this.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}
			else if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}

			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
			yield break;
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty Description falls back to the base caption, so the tree never
				// shows a blank label.
				if (string.IsNullOrEmpty(Description))
				{
					return base.InternalCaption;
				}
				return Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
