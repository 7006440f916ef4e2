/*
 * Defines the Tab designer node, which writes its part of a web form, picks which child node types
 * it accepts based on its ancestors, and supplies defaults and visibility for its Description and
 * ResponsiveSizes properties. Both web form methods start an empty StringBuilder, hand it to
 * WebFormHelper with this node, and return the text the helper appended. The abstract variant also
 * passes the responsive table control and the ResponsiveSizes value, so that variant depends on
 * IsVisibleProperty and GetDefaultValue having resolved that property.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first ControlDef names the table after InternalName; the second prefixes
    /// "MaintabResponsiveTable_" to it, and GetAbstractWebForm fetches that second control by its
    /// id "MainTabResponsiveTable".
    /// </summary>
    [NodeDefinition("Tab", false, "Tab", InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.ApplyMacro, "{InternalName}", true, "{InternalName}_TabControl")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ApplyMacro, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty,IGetRowsCells
    {
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        /// <summary>
        /// Only "ResponsiveSizes" has a rule: it is shown only when the root WebFormNode uses the
        /// GeneXus21 generator. Any other name throws, so a new property given a visibility
        /// resolver needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus21 );
            else
                throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            // Description defaults to the node's InternalName, and true is returned even when that
            // value is null or empty.
            if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The helper's result is the default. A null result makes the method return false,
                // meaning no default exists.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            // Only the ResponsiveSizes branch reaches this line, because Description returns early
            // and unknown names throw.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        

        /// <summary>
        /// Get the Web Form code for this Node
        /// </summary>
        /// <param name="webFormPart">from which the method was called. It should be used to know for which part we have to return the evaluated web form part (New or Reporting)</param>
        /// <returns>The Web Form code for this node</returns>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            WebFormHelper.GenerateAttributesInFormSection(this, webForm, webFormPart);

            return webForm.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            // Unlike GetWebForm, this call wraps the output in the MainTabResponsiveTable control
            // and passes the current ResponsiveSizes, which sets the layout.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref webForm, webFormPart);

            return webForm.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a FiltersNode a tab accepts only variables, actions, action groups and text
            // blocks, plus the four layout containers at the end. The attribute-bearing and
            // content node types are not offered.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, attribute-level children are listed in addition to the
                // general content list below. As a result, VariableNode, ActionNode,
                // ActionGroupNode and TextBlockNode all become valid there.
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
                // SDTVariableNode is offered only when the tab lies inside an SDT context, as
                // reported by SDTHandlingHelper.
                if (SDTHandlingHelper.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // Every tab accepts groups, columns, nested tabs and line separators, wherever it is
            // placed.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
            yield break;
        }



        public override string InternalCaption
        {
            // The caption shown is the Description whenever it is non-empty. Otherwise it falls
            // back to the base caption, for example when Description was cleared to "".
            get { return (string.IsNullOrEmpty(Description)) ? base.InternalCaption : Description; }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
