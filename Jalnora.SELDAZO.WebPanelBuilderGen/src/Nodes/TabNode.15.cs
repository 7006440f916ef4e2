/*
 * Represents a tab in the web panel designer tree, with an editable title (Description) and
 * responsive sizes. GetDefaultValue supplies defaults for these two properties, and
 * IsVisibleProperty decides when ResponsiveSizes is shown. The allowed child node types and the
 * offered commands depend on whether the tab sits under a FiltersNode, under an AttributesNode, or
 * elsewhere. Both form generators write into a StringBuilder through WebFormHelper and return the
 * text. The tree caption shows the title, or falls back to the base caption when the title is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Helpers.Structure.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.XmlSerialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef name templates expand {InternalName}, and GetAbstractWebForm looks up the
    /// "MainTabResponsiveTable" id to get the table's control name.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Design, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Design, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only "ResponsiveSizes" has a rule: it is shown only when the root WebFormNode uses the
        /// responsive web form generator. Any other name throws, so a new property tied to this
        /// resolver needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm);
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }

        /// <summary>
        /// Unknown property names throw rather than returning false, so each property with a
        /// default resolver must be listed here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    // Returns true even when InternalName is null, so a Description default is
                    // always reported as resolved.
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;

                case "ResponsiveSizes":
                    // Falls through to the final check, so a null helper result reports that no
                    // default exists.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder currentStructure = new StringBuilder();

            // Fills the builder through the non-responsive attributes-section helper, and neither
            // ResponsiveSizes nor the table control name is passed.
            WebFormHelper.GenerateAttributesInFormSection(this, ref currentStructure, webFormPart);

            return currentStructure.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder currentStructure = new StringBuilder();

            // The responsive variant needs the table's control name and this tab's
            // ResponsiveSizes, unlike GetWebForm.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref currentStructure, webFormPart);

            return currentStructure.ToString();
        }

        /// <summary>
        /// The filter check runs first, so a tab under both a FiltersNode and an AttributesNode
        /// gets the filter list. For example, a tab under AttributesNode alone yields its five
        /// field types, then the general list, then the four layout types at the end.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (IsInsideParentType<AttributesNode>())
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
                // SDTVariableNode is offered only outside filters and only when the tab is inside
                // an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded in every case, including inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Tabs under an AttributesNode or a FiltersNode offer no commands. Everywhere else, eight
        /// commands for adding grids, attributes, SDTs and multiple selection are yielded in a
        /// fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>())
            {
                yield break;
            }
            else if (IsInsideParentType<FiltersNode>())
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
                // A null or empty title falls back to the base caption, so the tree never shows a
                // blank label.
                if (string.IsNullOrEmpty(Description))
                {
                    return base.InternalCaption;
                }

                return Description;
            }
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
