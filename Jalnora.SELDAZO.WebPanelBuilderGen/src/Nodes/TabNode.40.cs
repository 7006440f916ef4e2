/*
 * Defines the designer tree node for a tab. Its two editable properties live in a property bag and
 * get their defaults and visibility from the callbacks below. Form generation passes the node to
 * WebFormHelper twice: once for the plain attributes section, and once for the responsive layout,
 * which is keyed to the MainTabResponsiveTable control name. The tab's ancestors decide which
 * child node types and add-commands it offers. Inside a FiltersNode or AttributesNode it is
 * limited to field-like children and offers no commands; elsewhere it can also hold whole panel
 * sections.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both ControlDef entries build the generated table names from the node's InternalName.
    /// GetAbstractWebForm looks up the responsive table by the MainTabResponsiveTable id.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MainTabResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Render, "MaintabResponsiveTable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TabControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Render, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty, both
        /// matched by the literal property name.
        /// </summary>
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
                // The property is shown only when the root web form uses the Bootstrap generator;
                // any other generator hides it.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
            }

            // Any other property name that reaches this resolver throws. A new property given a
            // visible resolver attribute therefore needs its own branch above.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #region IGetDefaultValue Members
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                // The helper computes the default from this node's position in the tree.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // Returning false when the helper yields null tells the caller that no default
                // applies.
                return value != null;
            }
            else if (propertyName == "Description")
            {
                // A tab whose InternalName is "Tab1" shows "Tab1" as its title until Description
                // is set. This branch reports success even if the bag's value is null.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        #endregion

        #region IGetRowsCells Members
        public string[][] GetRowsCells()
        {
            return (string[][])WebFormHelper.GetRowsCells(this);
        }
        #endregion

        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder webFormText = new System.Text.StringBuilder();
            // The helper appends to the builder passed by ref, so the returned text is whatever it
            // wrote for this node.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webFormText, webFormPart);
            return webFormText.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder webFormText = new System.Text.StringBuilder();
            // Uses the generated responsive table name and the current ResponsiveSizes value.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webFormText, webFormPart);
            return webFormText.ToString();
        }

        #region Supported childs
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            // Inside filters only the four input-like children are offered here, plus the four
            // layout types common to every case at the end.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside attributes the field children are added and the code then continues into
                // the general section types. In that case TextBlockNode is yielded twice.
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

                // SDTVariableNode is allowed only when the tab sits within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These four layout containers are yielded on every path, so a tab can always nest
            // groups, columns, tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        #region INodeWithCommands Members
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Tabs under attributes or filters return an empty command list, so no generation
            // commands appear for them.
            if (IsInsideParentType<AttributesNode>())
                yield break;
            if (IsInsideParentType<FiltersNode>())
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
        #endregion

        #region INodeWithDisplayName Members
        public override string InternalCaption
        {
            get
            {
                // An empty or null Description falls back to the base caption, so the tree never
                // shows a blank label.
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else
                    return Description;
            }
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
