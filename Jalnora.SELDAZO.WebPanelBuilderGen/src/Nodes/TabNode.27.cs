/*
 * Defines a designer node for one tab page. Its properties are stored in the node's property bag
 * and read and written by key. When the designer asks for a default value or for visibility, the
 * node switches on the property name: responsive sizing goes to WebFormHelper, and the title
 * defaults to the internal name. Form output is built by passing a StringBuilder to WebFormHelper,
 * either as a plain attributes section or, in the abstract variant, as a responsive table. The
 * child types and commands offered depend on whether the tab sits inside a filters or attributes
 * container.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both control name templates put the node's internal name in place of the placeholder. The
    /// second is registered under the same id string that GetAbstractWebForm passes to
    /// GetControlNameFromId.
    /// </summary>
    [ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.NotCode, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.NotCode, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition(
"Tab",
false,
"LanviRa.Resources.Icons, Tab",
typeof(Icons),
InternalNameVisible = false,
CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// GetDefaultValue resolves the default to the InternalName value from the bag, so a tab
        /// with no title takes its internal name as its title.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The "ResponsiveSizes" cases in IsVisibleProperty and GetDefaultValue answer both the
        /// visibility question and the default value for this property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The property is shown only when the root form's generator is AbstractPanel,
                    // so forms using other generators hide responsive sizing.
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractPanel;
                default:
                    // Any property name without a case throws. A resolver attribute added to
                    // another property therefore needs a matching case here.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // When the helper yields null, this returns false and no default is reported.
                    return value != null;
                case "Description":
                    // Reports success even when InternalName is null or empty.
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The builder is passed by ref and the helper appends the section markup to it. If
            // nothing is appended, the result is an empty string.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Wraps the output in a responsive table named from the MainTabResponsiveTable
            // template and sized by this node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside filters, only the four input-style types are offered, plus the four
            // containers at the end. Elsewhere the full list applies, with field-level types added
            // first when inside attributes. For example, a tab under an AttributesNode yields
            // TextBlockNode both in the first block and in the common list.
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

                // SDT variable children are offered only when the tab lies within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container types are offered in every case.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Creation commands for grids, attributes and SDTs are offered only outside attributes
            // and filters. Inside either, the sequence is empty.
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
            get
            {
                // Falls back to the base caption when Description is null or empty.
                if (string.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;

                return this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
