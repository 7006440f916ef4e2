using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.CodeDom;
using System.IO;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Framework = Artech.Architecture.Common;
using LanviRa.Resources;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDefAttribute("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]	
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition, Description("Title"), BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// ResponsiveSizes is shown only when the root form uses the HTML5 responsive
					// generator, and this cast expects the root element to be a WebFormNode.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGeneratorHTML5Responsive;
				default:
					// Only properties registered with a visible resolver reach here, so any other
					// name is treated as a designer error rather than defaulting to visible.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					// The title defaults to the node's internal name, so a new tab has a caption
					// before anything is typed.
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// Returning false when no default is computed lets the property remain unset
					// instead of storing null.
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();

			WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);

			return webForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();

			// The abstract form wraps the tab's content in the responsive table declared by the
			// MainTabResponsiveTable control definition.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webForm, webFormPart);			

			return webForm.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Filter context takes precedence: a tab under a FiltersNode only accepts filter-style
			// inputs, even if an AttributesNode is also an ancestor.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, single-field children are offered in addition to the
				// general layout children below, so TextBlockNode is yielded twice on this path.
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
				// SDT variables can be placed only when the tab sits inside an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// Layout containers and separators are allowed in every context, including inside
			// filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid and attribute-group commands are hidden inside attributes or filters sections,
			// where nested grids and sections are not among the allowed children.
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();                
			}
		}

		public override string InternalCaption
		{
			// An empty title falls back to the base caption, so the tree never shows a blank
			// label.
			get { return string.IsNullOrEmpty(Description) ? base.InternalCaption : Description; }
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
