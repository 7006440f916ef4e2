/*
 * Defines the designer node for a tab, which keeps its Description and ResponsiveSizes in the
 * node's property bag through GetPropertyValue and SetPropertyValue. It answers the designer's
 * questions for those keys: which default value each property takes, and when ResponsiveSizes is
 * shown. Web form output is built by WebFormHelper in one of two ways. GetWebForm uses the plain
 * attributes layout, while GetAbstractWebForm passes the responsive table control name and the
 * sizes. The child node types and commands it offers change with the kind of ancestor the tab sits
 * under.
 */
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both ControlDef patterns contain {InternalName}, so the generated control names follow the
    /// node's internal name; GetAbstractWebForm looks one of them up by its id,
    /// "MainTabResponsiveTable".
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.STYLE, ControlVisibilityType_Enum.NOTGENERATEDWEBPAGE, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.STYLE, ControlVisibilityType_Enum.NOTGENERATEDWEBPAGE, "MaintabResponsiveTable_{InternalName}", true)]

    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// With no stored value, the default resolver leads to GetDefaultValue, which returns the
        /// node's InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("Description");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Description", value);
            }
        }

         
        /// <summary>
        /// Its default and visibility are both worked out by this class, in GetDefaultValue and
        /// IsVisibleProperty, under the key "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        public ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // "ResponsiveSizes" is the only key handled here; any other property name falls
            // through to the exception below.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The sizes are shown only when the root web form node uses the Abstract
                    // generator, the same mode in which GetAbstractWebForm reads them.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract);
            }
            // The message names both the property and this node's Path, so a missing resolver can
            // be traced to its node.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // An out parameter must be assigned on every path that returns, so it starts as null
            // before the switch.
            value = null;
            switch (propertyName)
            {
                case "Description":
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    // A null from the helper makes this return false, telling the caller there is
                    // no default value to apply.
                    return value != null;
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            // Row and cell layout is left entirely to the shared helper, given this node.
            return WebFormHelper.GetRowsCells(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            // The helper appends the markup into the builder it receives by reference, and the
            // builder's text is then returned.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            // The name comes from the "MainTabResponsiveTable" ControlDef on this class and is
            // handed to the helper together with the current ResponsiveSizes.
            String responsiveTabsControlName = this.GetControlNameFromId("MainTabResponsiveTable");
            WebFormHelper.GenerateResponsiveAttributesInFormSection(responsiveTabsControlName, this.ResponsiveSizes, this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a FiltersNode ancestor only input-style children are offered. Otherwise, an
            // AttributesNode ancestor adds field types ahead of the general list of content types.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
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
                // SDTVariableNode is offered only when the tab sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container and separator types are offered in every case, after whichever
            // branch ran.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Under an AttributesNode or FiltersNode ancestor, the sequence is empty and no grid
            // or attribute commands are offered.
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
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
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null or empty Description falls back to the base caption; otherwise the title
                // itself is shown.
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                return Description;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // The help page id is a fixed value for every tab node.
            return 19978;
        }
    }
}
