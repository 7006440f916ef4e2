/*
 * Defines the designer node for a single tab page of a web panel. Its Description serves as the
 * caption, and its ResponsiveSizes value is shown only for the abstract form generator. It answers
 * the designer's default-value and visibility callbacks by property name. The child node types and
 * commands it offers depend on whether the tab sits under a filters section, an attributes
 * section, or elsewhere. Form markup is built through WebFormHelper into a fresh StringBuilder per
 * call.
 */
using System;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both table controls derive their names from InternalName, and GetAbstractWebForm looks up
    /// the second one by its id.
    /// </summary>
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.BeginEnd, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.BeginEnd, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Description")]

    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When unset, GetDefaultValue supplies the node's InternalName, and InternalCaption shows
        /// this text when it is non-empty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [DescriptionAttribute("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// IsVisibleProperty decides its visibility and GetDefaultValue supplies its default from
        /// WebFormHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
        {
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule here, so a new property that declares a
        /// visibility resolver needs its own branch or this throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// The return value tells the caller whether value holds a usable default, and any property
        /// name not handled here throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                // Reports success even if InternalName itself is null.
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            // For ResponsiveSizes, a null result from the helper means no default is reported.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Classic generator path: the helper appends the tab's section markup for this part
			// into sb.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Abstract generator path: the responsive table's generated name and this tab's
			// ResponsiveSizes drive the emitted markup.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"),this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

        /// <summary>
        /// The offered child types depend on ancestors, and the final four container types are
        /// offered in every case.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Checked before the attributes case, so a tab under both kinds of section gets the
            // filter list.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an attributes section, field-level controls come first, followed by the
                // full content list below.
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
                // SDT variables are offered only when the tab sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Tabs nested in attributes or filters sections offer no commands, and elsewhere each
        /// enumeration creates eight new command objects.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

        public override string InternalCaption
        {
            get
            {
                // An empty or null Description falls back to the base caption instead of showing
                // blank text.
                if (string.IsNullOrEmpty(this.Description) )
                {
                    return base.InternalCaption; 
                }
                else
                {
                    return this.Description;
                }
            } 
        }

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
