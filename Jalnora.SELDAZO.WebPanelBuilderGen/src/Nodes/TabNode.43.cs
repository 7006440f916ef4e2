/*
 * Models a tab in the web panel designer tree and turns it into web form generation parameters.
 * Its two properties, Description and ResponsiveSizes, live in the node's property bag and are
 * read and written through GetPropertyValue and SetPropertyValue. GetDefaultValue supplies their
 * defaults and IsVisibleProperty decides when ResponsiveSizes is shown. GetWebForm and
 * GetAbstractWebForm pass the node to WebFormHelper for output. The child node types and commands
 * it offers depend on whether the tab sits under a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both ControlDef entries declare HTML code controls whose names are built from the node's
    /// InternalName; GetAbstractWebForm resolves the "MainTabResponsiveTable" id to its concrete
    /// control name.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Always, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The default comes from GetDefaultValue, so an unset title shows the node's InternalName.
        /// </summary>
        [System.ComponentModel.Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Visibility goes through IsVisibleProperty and the default goes through GetDefaultValue,
        /// both keyed on this property's name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is the only property this resolver handles; any other name reaches
            // the throw below.
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root web form is set to the Responsive
                // generator, so it stays hidden for other generators.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true if the property has a default value; and false otherwise.
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <param name="properties">property bag containing the property</param>
        /// <param name="value">value</param>
        /// <returns>true if default value is set; false otherwise</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            // Description always reports a default, even when InternalName is empty or null,
            // because this branch returns true without checking the value.
            if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch does not return at once; a default counts only if the helper gives a
                // non-null value, which is tested at the final return.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                // Names that are not handled fail loudly, which keeps a misspelled resolver name
                // from silently getting no default.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        /// <summary>
        /// Gets the rows and cells for this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Generates the WebForm structure for the given node.
        /// </summary>
        /// <param name="webFormPart">WebForm part being generated.</param>
        /// <returns>the parameters generating the WebForm structure.</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder nameValueParams = new StringBuilder();
            // The helper appends to the builder passed by ref; if it appends nothing, the result
            // is an empty string.
            WebFormHelper.GenerateAttributesInFormSection(this, ref nameValueParams, webFormPart);
            return nameValueParams.ToString();
        }

        /// <summary>
        /// Generates the Abstract WebForm structure for the given node.
        /// </summary>
        /// <param name="webFormPart">WebForm part being generated.</param>
        /// <returns>the parameters generating the WebForm structure.</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder nameValueParams = new StringBuilder();
            // Uses the concrete control name from the MainTabResponsiveTable ControlDef and the
            // current ResponsiveSizes, so responsive output follows whatever size setting the user
            // chose.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref nameValueParams, webFormPart);
            return nameValueParams.ToString();
        }

        public override string InternalCaption
        {
            get
            {
                // An empty or missing Description falls back to the base caption, so the tree
                // never shows a blank label.
                if (string.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;
                return this.Description;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The filters check comes first, so a tab under both a FiltersNode and an
            // AttributesNode gets the narrower filters list.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an AttributesNode, these field-level types are offered in addition to the
                // general list that follows, not instead of it.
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
                // SDTVariableNode is offered only when the tab lies within an SDT, as decided by
                // CommonHelpers.IsInsideSDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These layout containers are allowed in every case, including inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// As an iterator, the ancestor checks run only when the caller enumerates the result, not
        /// when the method is called.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Tabs inside attributes or filters sections offer no commands, because both branches
            // stop enumeration before any command is yielded.
            if (this.IsInsideParentType<AttributesNode>())
            {
                yield break;
            }
            if (this.IsInsideParentType<FiltersNode>())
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

        public override int GetHelpPageId()
        {
            // Returns the same fixed help page id for every tab node, whatever its state.
            return 19978;
        }
    }
}
