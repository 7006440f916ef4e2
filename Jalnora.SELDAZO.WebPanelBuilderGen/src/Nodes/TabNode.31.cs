/*
 * Describes a tab node in a web panel designer and turns it into web form markup. Property values
 * are read and written through the base node's property bag. The Description and ResponsiveSizes
 * properties get their defaults from GetDefaultValue, and ResponsiveSizes gets its visibility from
 * IsVisibleProperty. Which child node types and add-commands the tab offers depends on whether it
 * sits inside a FiltersNode or an AttributesNode. Markup and row/cell layout are produced by
 * passing this node to WebFormHelper, through either the standard or the abstract (responsive)
 * path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "MainTabResponsiveTable" id must match the string GetAbstractWebForm passes to
    /// GetControlNameFromId, so renaming one without the other breaks that lookup.
    /// </summary>
    [ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Container, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Container, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The resolver names InternalName, and GetDefaultValue below supplies that same value, so
        /// an unset Description shows the node's internal name.
        /// </summary>
        [NodePropertyDefinition, Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }
        /// <summary>
        /// Both resolvers route back into this class: visibility through IsVisibleProperty and the
        /// default through GetDefaultValue, each keyed on the "ResponsiveSizes" name.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
        /// Only "ResponsiveSizes" is handled, and it is shown only when the root web form uses the
        /// Abstract generator; any other property name throws, so a new visibility resolver needs a
        /// branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (string.Equals(propertyName, "ResponsiveSizes"))
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Handles the two property names declared with default resolvers; any other name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (string.Equals(propertyName, "ResponsiveSizes"))
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // Returns false when the helper gives no value, so the caller gets no default
                // rather than a null one.
                return value != null;
            }
            else if (string.Equals(propertyName, "Description"))
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else
            {
                // The out parameter must be assigned before the method can exit, even by the throw
                // that follows.
                value = null;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        /// <summary>
        /// Used for the standard generator; GetAbstractWebForm is the responsive counterpart that
        /// also passes ResponsiveSizes.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder response = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref response, webFormPart);
            return response.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder response = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref response, webFormPart);
            return response.ToString();
        }

        /// <summary>
        /// Builds the allowed child types in three cases: inside a FiltersNode, inside an
        /// AttributesNode, or elsewhere. The four layout containers at the end are added in every
        /// case.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // FiltersNode is checked first, so a tab that has both ancestors gets the filter set
            // and never the AttributesNode or general list.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode the field-level types are added on top of the general
                // list that follows, not in place of it.
                if (IsInsideParentType<AttributesNode>())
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

                // SDTVariableNode is offered only outside a FiltersNode and only when the tab is
                // within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attribute or filter sections the tab offers no commands; elsewhere it offers
            // all eight grid, attribute, SDT and multiple-selection commands.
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
                // Uses Description as the caption, but falls back to the base caption when
                // Description is null or empty.
                return string.IsNullOrEmpty(this.Description) ? base.InternalCaption : this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
