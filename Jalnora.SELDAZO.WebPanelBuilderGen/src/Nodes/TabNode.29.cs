/*
 * Defines the designer node registered under the name "Tab". Its Description and ResponsiveSizes
 * properties are stored in the node's property bag, and their defaults and visibility come from
 * GetDefaultValue and IsVisibleProperty. WebFormHelper turns the node into web form text in either
 * plain or responsive form. Whether the node sits under a FiltersNode or an AttributesNode decides
 * which child node types it accepts and whether it offers any add commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Text;
using LanviRa.Resources;

using Artech.Common.Framework.Command;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both controls are responsive tables whose names are built from the internal name.
    /// GetAbstractWebForm looks up the second one by its id "MainTabResponsiveTable".
    /// </summary>
    [ControlDef("TabControl", ControlType_Enum.FormResponsiveTable, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.FormResponsiveTable, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The designer shows this as "Title". If it has no value, GetDefaultValue fills it with
        /// the node's InternalName.
        /// </summary>
        [NodePropertyDefinition()]
        [System.ComponentModel.Description("Title"), BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, and IsVisibleProperty decides whether it is
        /// shown.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag) 
        {
            // ResponsiveSizes is the only property with a visibility resolver here. It is shown
            // only when the root form uses the Responsive generator. Giving another property a
            // visible resolver also needs a branch here, or the throw below is hit.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true only when a default was produced. For ResponsiveSizes that depends on the
        /// helper returning a non-null value. Description always succeeds: an InternalName of
        /// "Tab1" gives the default "Tab1". Any other property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

                return value != null;
            }
            else if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The helper appends the markup straight into the builder passed by reference. Nothing
            // is added here before or after it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Unlike GetWebForm, this wraps the children in the responsive table named by the
            // second ControlDef and applies the node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(
                GetControlNameFromId("MainTabResponsiveTable"),
                this.ResponsiveSizes,
                this,
                ref sb,
                webFormPart
            );

            return sb.ToString();
        }

        /// <summary>
        /// The FiltersNode check comes first, so a node under both a filters and an attributes
        /// section gets the filters list. That list is four input types plus the four layout types
        /// at the end.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an AttributesNode, five field-level types come before the general list.
                // This means TextBlockNode is yielded twice in that case.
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

                // SDTVariableNode is only offered when the node is inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These layout containers are accepted in every case.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside an attributes or filters section the node offers no commands at all. Everywhere
        /// else it offers the eight add commands below, in this fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>())
                yield break;

            if (this.IsInsideParentType<FiltersNode>())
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

        public override string InternalCaption
        {
            get
            {
                // An empty or null Description falls back to the base caption, so the node never
                // shows a blank caption.
                if (String.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else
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
