/*
 * Describes a tab in a designer node tree: its Title property defaults to the node's internal
 * name, and its ResponsiveSizes property is shown only when the root form uses the responsive
 * generator. Markup generation is handed to WebFormHelper, with a plain version and a responsive
 * version that is keyed to the MainTabResponsiveTable control name. Which child types the node
 * accepts and which add-commands it offers depend on whether it sits under a FiltersNode or an
 * AttributesNode ancestor.
 */
using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Markers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both control name templates embed {InternalName}, so each tab gets its own names;
    /// GetAbstractWebForm looks up the MainTabResponsiveTable one through GetControlNameFromId.
    /// </summary>
    [NodeDefinitionAttribute("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = new String[] { "Description" })]
    [ControlDefAttribute("MainTabResponsiveTable", ControlType_Enum.MainTab, ControlVisibilityType_Enum.DynamicEnabled, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDefAttribute("TabControl", ControlType_Enum.MainTab, ControlVisibilityType_Enum.DynamicEnabled, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {

        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }



        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }


        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property is visible only while the root WebFormNode's generator is
                // ResponsiveWebFormGenerator, so switching the generator hides or shows it.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebFormGenerator;

            }
            // ResponsiveSizes is the only property here with a visibility resolver, so any other
            // name raises an error.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    value = properties.GetPropertyValue<string>("InternalName");
                    // Returns true even when InternalName is null or empty, so the Description
                    // default always counts as resolved.
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // ResponsiveSizes counts as defaulted only when the helper produced a value; a null
            // result returns false.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The plain form is emitted through WebFormHelper with no responsive table name or
            // sizes.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The responsive form wraps the content in the MainTabResponsiveTable control and uses
            // the current ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The filter check comes first, so a tab under both a FiltersNode and an
            // AttributesNode gets only the filter field set.
            if (IsInsideParentType<FiltersNode>())
            {
                System.Type[] filterTypes =
                {
                    typeof(VariableNode), typeof(ActionNode), typeof(ComboNode), typeof(TextBlockNode),
                };
                foreach (Type type in filterTypes)
                {
                    yield return type;
                }
            }
            else
            {
                // Under attributes, the field types come ahead of the general container set below,
                // and both are offered.
                if (IsInsideParentType<AttributesNode>())
                {
                    System.Type[] attributeTypes =
                    {
                        typeof(VariableNode), typeof(AttributeNode), typeof(ActionNode), typeof(ComboNode), typeof(TextBlockNode),
                    };
                    foreach (Type type in attributeTypes)
                    {
                        yield return type;
                    }
                }

                System.Type[] supportChildsTypes =
                {
                    typeof(ActionsNode), typeof(AttributesNode), typeof(WebComponentNode), typeof(EmbeddedPageNode), typeof(ImageNode),
                    typeof(TextBlockNode), typeof(GridNode), typeof(LayoutGridNode), typeof(LayoutContentNode), typeof(FreeStyleGridNode),
                    typeof(MultipleSelectionNode), typeof(UserRegionNode), typeof(QueryViewerNode), typeof(WizardMainNode),
                };
                foreach (Type type in supportChildsTypes)
                {
                    yield return type;
                }
                // SDTVariableNode is offered only when the tab lies inside an SDT context, and
                // never under filters.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four layout types are yielded on every path, so any tab can hold groups,
            // column sets, nested tab sets and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            bool isInsideAttributes = this.IsInsideParentType<AttributesNode>();
            // Under attributes or filters no commands are offered; a tab elsewhere gets all eight
            // add-commands in the fixed order below.
            if (isInsideAttributes)
            {
                yield break;
            }
            bool isInsideFilter = this.IsInsideParentType<FiltersNode>();
            if (isInsideFilter)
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
                // An empty or null Description falls back to the base caption; for example, a
                // Description of "" shows the base caption, while "Details" shows "Details".
                if (String.IsNullOrEmpty(this.Description))
                {
                    return base.InternalCaption;
                }
                return this.Description;
            }
        }
        public override int GetHelpPageId()
        {
            return 19978;
        }

    }
}
