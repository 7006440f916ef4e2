/*
 * Models a tab in a web panel designer tree, keeping its Description and ResponsiveSizes in the
 * node's property bag and supplying their default values and visibility from methods of this
 * class. Which children and commands the tab offers depends on whether it sits under a FiltersNode
 * or an AttributesNode ancestor. Form markup is built by WebFormHelper into a StringBuilder: the
 * plain form lays the tab out as an attributes section, and the abstract form wraps it in the
 * responsive table control declared on the class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;


using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Architecture.Common;


using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonItems;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both ControlDef templates embed {InternalName}, so each tab instance gets its own responsive
    /// table and tab control names.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.AutoCode, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.AutoCode, "{InternalName}_TabControl", true)]

    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinitionAttribute()]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility rule here, and any other property name throws,
            // so a new property that uses the visible resolver needs a branch here.
            if (propertyName == "ResponsiveSizes")
            {
                // Visibility follows the root form's generator: with the Responsive generator the
                // property shows, and with any other generator it is hidden.
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                return webForm.WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returning true means value holds a usable default, and the two properties differ in how
        /// they report this.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // Description always reports success, even when InternalName is null or empty, so
                // an unnamed tab yields a null or empty title.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The success flag comes from the result here: if the helper returns null, the
                // method returns false and the caller gets no default.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                // Unknown property names fail loudly instead of silently returning no default.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }


        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The plain web form renders the tab's content the same way as an attributes section,
            // with this node as the root.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The responsive variant needs the tab's generated MainTabResponsiveTable control name
            // and the current ResponsiveSizes to lay out its cells.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Exactly one of the first two cases applies, and the FiltersNode check runs first, so a
        /// tab nested under both ancestors offers only the filter set.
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
                // Inside an AttributesNode the field-level types are offered in addition to the
                // general layout types that follow, so TextBlockNode is yielded twice in that
                // case.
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
                // SDTVariableNode is offered only when the tab lies inside an SDT context and not
                // under filters.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These container types are yielded in every case, so tabs can always hold groups,
            // columns, nested tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections no commands are yielded, and the sequence is
            // empty there.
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
            get {
                // An empty or null Description falls back to the base caption, so an untitled tab
                // still shows a label in the tree.
                if (String.IsNullOrEmpty(Description))
                {
                    return base.InternalCaption;
                }
                else 
                {
                    return Description;
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
