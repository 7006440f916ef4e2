/*
 * Defines the designer node for a single tab in a web panel design tree. It holds an editable
 * title and responsive sizes, supplies their defaults and visibility, and turns the tab into web
 * form markup through WebFormHelper. GetWebForm covers classic generation and GetAbstractWebForm
 * covers abstract generation. The child node types it accepts and the commands it offers both
 * depend on whether the tab sits under a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Frames;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The second ControlDef id, "MainTabResponsiveTable", is the id that GetAbstractWebForm
    /// resolves through GetControlNameFromId, so renaming one means renaming the other.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Always, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		[Description("Title")]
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
		/// ResponsiveSizes is shown only when the root web form uses the Abstract generator. The
		/// cast assumes the design root is a WebFormNode. Any other property name throws, so each
		/// new resolver-backed property needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "ResponsiveSizes":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Abstract;

				default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Every branch returns or throws, so the loop body runs only once. The Description default
		/// is the node's InternalName.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			while (true)
			{
				switch (propertyName)
				{
					case "Description":
						value = properties.GetPropertyValue<string>("InternalName");
						return true;
					case "ResponsiveSizes":
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						// Returning false when the helper yields null reports that no default
						// exists, instead of storing null.
						return value != null;

					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
				}
			}
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strResult = new StringBuilder();

			// The helper appends the tab's attribute markup to the builder passed by ref.
			WebFormHelper.GenerateAttributesInFormSection(this, ref strResult, webFormPart);

			return strResult.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder strResult = new StringBuilder();

			// The responsive table name comes from the MainTabResponsiveTable ControlDef pattern,
			// so a tab with InternalName "Tab1" resolves to "MaintabResponsiveTable_Tab1".
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref strResult, webFormPart);

			return strResult.ToString();
		}
	
		/// <summary>
		/// A FiltersNode ancestor is checked first, so under filters the tab accepts its 4 field
		/// types plus the 4 shared containers at the end, 8 in all. Outside filters and attributes
		/// it accepts 14 general types plus the 4 containers, or 19 inside an SDT.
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
				// Under an AttributesNode the field types, including AttributeNode, are added
				// before the general list.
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

				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These container types are offered in every case, so tabs, groups and columns can
			// nest in one another.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside filters or attributes the tab offers no commands. Elsewhere it offers the eight
		/// grid, attribute, SDT and multiple selection generators.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if(this.IsInsideParentType<FiltersNode>())
				yield break;
				
			if(this.IsInsideParentType<AttributesNode>())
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

        /// <summary>
        /// The caption shows the title once it is set and falls back to the base caption while
        /// Description is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;
                else
                    return this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
