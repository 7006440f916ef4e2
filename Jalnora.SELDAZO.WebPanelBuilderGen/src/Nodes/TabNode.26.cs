/*
 * TabNode is a designer node for one tab page of a web panel layout tree. Description and
 * ResponsiveSizes are stored in the base node's property bag. Their defaults and visibility are
 * resolved here, through the resolver names in their attributes. The child node types and commands
 * on offer depend on whether the tab sits inside a Filters or Attributes section. Markup
 * generation goes to WebFormHelper: one method writes the classic form and the other writes the
 * responsive form for the abstract generator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;

using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control names are templates in which {InternalName} is replaced. GetAbstractWebForm
    /// finds the "MainTabResponsiveTable" control again by this id.
    /// </summary>
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.MainTable, ControlVisibilityType_Enum.Both, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.MainTable, ControlVisibilityType_Enum.Both, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition]
        [System.ComponentModel.Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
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
            if (propertyName == "ResponsiveSizes")
            {
                // ResponsiveSizes is shown only when the root WebFormNode uses the
                // ABSTRACTWEBPANEL generator, because only the responsive output reads it.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ABSTRACTWEBPANEL;
            }
            // Any property other than ResponsiveSizes has no visibility rule here, so it throws.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// The return value tells the caller whether value holds a usable default. Property names
        /// without a resolver throw instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Description")
            {
                // The tab title falls back to the node's InternalName. This branch returns true
                // even when that name is null.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The helper computes sizes suited to an attributes section. The result counts as
                // a default only if it is not null, as the final return checks.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            // The row and cell layout is computed entirely by the helper from this node.
            return WebFormHelper.GetRowsCells(this);
        }
        
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder s = new StringBuilder();

            // The helper appends the tab's contents to the builder passed by ref, so the method
            // returns only what the helper wrote.
            WebFormHelper.GenerateAttributesInFormSection(this, ref s, webFormPart);

            return s.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder s = new StringBuilder();

            // The responsive table control is resolved by its ControlDef id, and the node's
            // current ResponsiveSizes are passed so the output honours the configured breakpoints.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref s, webFormPart);

            return s.ToString();
        }

        protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
        {
            // Filters is checked before Attributes. A tab nested in both is treated as a filters
            // tab and gets only the short field-level list.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, AttributeNode is added to the field types. The
                // general content types below are still offered as well.
                if (this.IsInsideParentType<AttributesNode>())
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
                // SDTVariableNode is offered only when the tab lies within an SDT structure.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // The layout containers are allowed in every context, including inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections the tab offers no commands at all, because the
            // grid and attribute generators below only make sense at the top layout level.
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

        public override string InternalCaption
        {
            get
            {
                // An empty or null Description makes the tree show the base caption instead of a
                // blank label.
                return string.IsNullOrEmpty(Description) ? base.InternalCaption : Description;
            }
        }

        public override int GetHelpPageId()
        {
            // The help page id is fixed for every tab node.
            return 19978;
        }
    }
}
