/*
 * Defines the designer node for a single tab in a web form layout, with a Title (Description) and
 * a ResponsiveSizes property. GetDefaultValue and IsVisibleProperty answer per-property queries
 * and throw for any property they do not handle. Markup is built by WebFormHelper into a
 * StringBuilder, either plain or responsive. Which child node types and commands are offered
 * depends on whether the tab lies inside a filters or attributes section.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Core;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Never, "MaintabResponsiveTable_{InternalName}", true)]
	[ControlDef("TabControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Never, "{InternalName}_TabControl", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description { get { return base.GetPropertyValue<string>("Description"); } set { base.SetPropertyValue("Description", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { base.SetPropertyValue("ResponsiveSizes", value); } }

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is shown only when the root WebFormNode generates a web panel.
			if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;

			// Any other property name throws, so a new property with a visible resolver needs its
			// own branch here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			// ResponsiveSizes reports a default only when the helper returned a non-null value
			// (see the final return).
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "Description")
			{
				// Description always reports a default, even when InternalName is null or empty.
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			// Reached only from the ResponsiveSizes branch: true exactly when a value was
			// produced.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
	
			// Responsive markup is emitted under the control name derived from the
			// MainTabResponsiveTable ControlDef.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			TabNode tabNode = this;

			// Filters is checked before attributes, so a tab matching both gets the shorter
			// filters list and skips everything below except the final shared block.
			if (tabNode.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section the field-level nodes come first, then the general
				// set; TextBlockNode is yielded twice in that case.
				if (tabNode.IsInsideParentType<AttributesNode>())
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

				// SDT variable nodes are offered only when the tab sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(tabNode))
					yield return typeof(SDTVariableNode);
			}

			// These layout containers are offered in every case, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			TabNode tabNode = this;

			// Tabs inside attributes or filters sections offer no commands; everywhere else all
			// eight add-commands are offered.
			if (tabNode.IsInsideParentType<AttributesNode>() || tabNode.IsInsideParentType<FiltersNode>())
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

		public override string InternalCaption
		{
			get
			{
				// A null or empty Title falls back to the base caption, so the tab never shows a
				// blank caption from this property.
				if (string.IsNullOrEmpty(this.Description))
					return base.InternalCaption;
				return this.Description;
			}
		}

		public override int GetHelpPageId() => 19978;
	}
}
