/*
 * Defines a tab node for a web panel designer tree. It exposes a Description title and a
 * ResponsiveSizes setting, resolves their defaults and their visibility, and builds form markup by
 * handing a fresh StringBuilder to WebFormHelper. The responsive, or abstract, output targets the
 * control resolved from the MainTabResponsiveTable definition. The child node types and commands
 * it offers depend on whether the tab sits under a FiltersNode, under an AttributesNode, or
 * elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries use name templates with an {InternalName} placeholder.
	/// GetAbstractWebForm looks up the MainTabResponsiveTable entry by that id.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible =false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.RuntimeAndDesigner, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.RuntimeAndDesigner, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[System.ComponentModel.Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region IIsVisiblePropertyGenerator implementation
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The Responsive-generator check applies only to ResponsiveSizes. Any other property
			// name that reaches this resolver raises an exception instead of being treated as
			// visible.
			if (propertyName == "ResponsiveSizes")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				// ResponsiveSizes is shown only when the root form's generator is Responsive.
				return (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive);
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region INodeDefaultValue implementation
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The out value is cleared first, so the thrown default case never leaves it
			// unassigned.
			value = null;
			switch (propertyName)
			{

				case "Description":
					// Description falls back to the node's InternalName. It returns true even when
					// that value is null or empty.
					value = properties.GetPropertyValue<string>("InternalName");

					return true;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Only the ResponsiveSizes case reaches this line, so a null helper result reports
			// that no default exists.
			return value != null;
		}

		#endregion

		#region IGetRowsCells implementation
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region IWebFormGenerator implementation


		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			// The helper appends into sb through the ref parameter, and the accumulated text is
			// the whole result.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}
		#endregion


		#region IAbstractWebFormGenerator implementation
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Unlike GetWebForm, this version also passes the resolved table control name and the
			// current ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}
		#endregion

		#region IGetCommands implementation
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode test runs first. If a tab lies under both a FiltersNode and an
			// AttributesNode, it gets the filters list.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else if (this.IsInsideParentType<AttributesNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(AttributeNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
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
				// SDTVariableNode is offered only outside filter and attribute sections, and only
				// when the tab lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four container types follow every branch, so tabs can nest groups, columns and
			// further tabs at any level.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion
		#region IGetCommands implementation
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attribute or filter sections, the enumeration ends with no commands at all.
			if (this.IsInsideParentType<AttributesNode>())
				yield break;

			if (this.IsInsideParentType<FiltersNode>())
				yield break;

			// The grid and attribute commands come first, so this order is the order the commands
			// are enumerated.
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
				// When Description is null or empty, the caption falls back to the base
				// implementation; otherwise the user-entered title is shown.
				if (string.IsNullOrEmpty(Description))
					return base.InternalCaption;
				else return Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
    }
}
