/*
 * Models one tab page of a web panel layout as a designer node with a title and responsive sizes,
 * resolving their defaults and visibility on demand. The child node types and add-commands it
 * offers depend on whether the tab sits inside a filters section, an attributes section or
 * neither. Form markup is produced by WebFormHelper, which writes into a fresh StringBuilder
 * passed by reference; the abstract (responsive) form additionally wraps the content in the
 * MainTabResponsiveTable control declared on the class.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.JSONConverters;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using LanviRa.Resources;
	using System.ComponentModel;
	using System.Text;
	using Jalnora.Common.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.Genexus.Common.CustomTypes;

    [NodeDefinition("Tab", false, @"LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = @"Description")]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.DesignTimeReal, ControlVisibilityType_Enum.OnlyDynamic, "MaintabResponsiveTable_{InternalName}", true)]
	[ControlDef("TabControl", ControlType_Enum.DesignTimeReal, ControlVisibilityType_Enum.OnlyDynamic, "{InternalName}_TabControl", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty,IGetRowsCells
	{
		[NodePropertyDefinition, Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}


        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// ResponsiveSizes is shown only when the root form element uses the Responsive generator;
        /// any other property name throws, so a new property marked with a visible resolver must be
        /// handled here too.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

		/// <summary>
		/// Description falls back to InternalName and reports true even if that value is null; any
		/// unhandled property name throws after setting value to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Reached only from the ResponsiveSizes branch, so that default counts as resolved
			// only when the helper produced a non-null value.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Non-responsive markup: the helper generates the tab's content directly, without the
		/// responsive table wrapper.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
			return builder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			// The control name comes from the MainTabResponsiveTable definition on the class, so
			// the generated section is bound to that per-tab table.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref builder, webFormPart);
			return builder.ToString();
		}

		/// <summary>
		/// The offered child types are yielded lazily in display order, and re-evaluated on each
		/// call from the tab's current ancestors.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only input-style nodes are offered before the shared
			// containers at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute fields are offered first, followed by
				// the general content list below.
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
				// SDT variables are offered only when the tab lies within an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are offered in every case, so tabs can always hold
			// groups, columns, nested tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections the tab offers no commands at all.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
		}

		/// <summary>
		/// An empty or null Description falls back to the base caption rather than showing a blank
		/// label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(this.Description))
				{
					return base.InternalCaption;
				}
				return this.Description;
			}
		}

		/// <summary>
		/// Fixed help page id, independent of node state.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
