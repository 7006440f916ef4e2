/*
 * Represents one tab in a web panel design tree. It holds a title and responsive sizes, and
 * decides which child nodes and commands it offers from whether it sits inside a filters section,
 * an attributes section, or elsewhere. It produces form markup by handing a fresh StringBuilder to
 * WebFormHelper. For the abstract form, it also passes the control name resolved from the
 * MainTabResponsiveTable definition along with ResponsiveSizes. Visibility and default values are
 * resolved by property name, and any name not handled throws.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.WebForm;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Drawing;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Both control definitions build their names from templates containing the {InternalName}
	/// placeholder, so renaming the node changes the generated control names.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false,
		CaptionProperties = "Description")]
	[ControlDef("TabControl", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTimeVariable, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTimeVariable, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition()]
		[Description("Title")]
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
			// generator.
			if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

			// Any other property name throws, so every property carrying a visible resolver
			// attribute must be matched above.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				// Reporting false when the helper yields null tells the caller that no default
				// exists, rather than supplying null as the default.
				return value != null;
			}
			if (propertyName == "Description")
			{
				// Description defaults to the node's InternalName and always reports a default.
				// That is why the title initially matches the internal name.
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only simple field kinds are allowed. Inside an attributes
			// section those kinds plus AttributeNode come first, followed by the general layout
			// kinds that any non-filters tab accepts.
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
				// SDT variables can be added only when the tab sits within an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four container kinds are appended in every case, so tabs can always hold
			// groups, columns, nested tab sets and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid and attribute import commands are not offered when the tab lies inside an
			// attributes or filters section.
			if (this.IsInsideParentType<AttributesNode>()) yield break;
			if (this.IsInsideParentType<FiltersNode>()) yield break;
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
				// Falls back to the base caption when the title is null or empty, so the tree
				// never shows a blank label.
				if(String.IsNullOrEmpty(Description))
					return base.InternalCaption;
				else
					return Description;
			}
		}
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
