/*
 * Defines the designer node for one tab, which sets its layout, the child node types and commands
 * it offers, and the web form text it produces. Its Description and ResponsiveSizes values live in
 * the base property bag under string keys, and GetDefaultValue and IsVisibleProperty must handle
 * exactly those keys. The offered child types and commands depend on whether the tab sits inside a
 * filters section, an attributes section, or neither. WebFormHelper writes both form outputs:
 * GetWebForm builds the plain form, and GetAbstractWebForm builds the responsive form from the
 * MainTabResponsiveTable control and ResponsiveSizes.
 */
using Jalnora.Common.Properties;
using Jalnora.Core.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilder.Common.Node;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first argument is the control id that GetAbstractWebForm passes to GetControlNameFromId,
    /// so renaming it here breaks that lookup.
    /// </summary>
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.WhenNonEmpty, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.WhenNonEmpty, "{InternalName}_TabControl", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        #region properties
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            // The key must match the "Description" case in GetDefaultValue, which supplies
            // InternalName when no value is set.
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        #region ResponsiveSizes
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion
        #endregion

        #region INodeIsVisibleProperty Implementation
        /// <summary>
        /// Only ResponsiveSizes has a visibility rule: it shows only when the root web form uses
        /// the Abstract generator. Any other property name throws, so a new property with a visible
        /// resolver needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract);

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
        }
        #endregion

        #region INodeGetDefaultValue implementation
        /// <summary>
        /// Description always reports a default, even when InternalName is empty. ResponsiveSizes
        /// reports one only if the helper returns a value. Any unknown name throws instead of
        /// returning false.
        /// </summary>
        public Boolean GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
        {
            switch (propertyName)
            {
                #region Name

                case "Description":
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;

                #endregion

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // Break rather than return, so the shared null check below decides the result
                    // for this case.
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
            }
            // Only the ResponsiveSizes case reaches this point, so a null helper result gives
            // false and leaves the property without a default.
            return value != null;
        }

        #endregion

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region IWebFormGenerator Implementation
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The helper appends the section markup to the builder passed by reference, so its
            // content is the return value.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Resolves the generated table name from the ControlDef id before handing it to the
            // helper with the current ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// The filters check runs first, so a tab under both filters and attributes gets the
        /// filters list. Inside attributes, the attribute-level types come before the general
        /// content types, so TextBlockNode is yielded twice.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {      
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else 
            {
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
                // SDTVariableNode is offered only outside filters and only when the tab lies
                // within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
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
            // Inside attributes or filters sections this yields nothing, so the grid, attribute,
            // SDT and multiple-selection commands appear only at the general form level.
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

        public override String InternalCaption
        {
            get
            {
                // A null or empty title falls back to the base caption, so the tree never shows a
                // blank label.
                if (String.IsNullOrEmpty(this.Description))
                {
                    return base.InternalCaption;
                }
                return this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            // Returns the same fixed help page id whatever the tab's state.
            return 19978;
        }
    }
}
