/*
 * Defines the designer node for a single tab page in a web panel layout, keeping its title and
 * responsive sizes in the node's property bag. The designer asks the node which properties to
 * show, their default values, which child node types it accepts and which commands it offers; the
 * answers depend on whether the tab sits under a filters or attributes section. Markup comes from
 * WebFormHelper, with separate paths for the plain web form and the abstract, responsive one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Design, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Design, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "Description")]
	public class TabNode :BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility rule: it is shown only when the root web form
			// node uses the Base generator.
			if (propertyName == "ResponsiveSizes")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Base;}
			// Any other property name reaching this resolver throws, naming the property and the
			// node path.
			throw new WebPanelDesignerException(
					string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			// Description defaults to the node's InternalName and reports true even when that name
			// is null.
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if(propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(
					string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			return value != null;
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder wfString = new System.Text.StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref wfString, webFormPart);
			return wfString.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder wfString = new System.Text.StringBuilder();
			// Unlike GetWebForm, the responsive output is wrapped in the control declared with id
			// MainTabResponsiveTable on this class and uses the node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref wfString, webFormPart);
			return wfString.ToString();
		}
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only simple field and text nodes are offered, besides the
			// four layout containers yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level nodes come first, ahead of the general
				// content nodes offered everywhere outside filters.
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

				// Structured data type variables are offered only when the tab lies within an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These layout containers are yielded in every case, so tabs can always nest groups,
			// columns, further tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Under attributes or filters the tab offers no commands, since these commands build
			// grids, attribute sections and SDT content.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
			// Falls back to the base caption when Description is null or empty.
			get {	return string.IsNullOrEmpty(this.Description) ? base.InternalCaption : Description; }
		}
		public override int GetHelpPageId()
		{ return 19978; }
	}
}
