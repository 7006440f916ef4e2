/*
 * Defines the designer node registered as "Tab", which holds other layout nodes and emits web form
 * markup for its content. The child types it accepts and the commands it offers depend on whether
 * it sits inside a FiltersNode or an AttributesNode. Form generation is delegated to
 * WebFormHelper, in a classic form and a responsive form. Default values and visibility for its
 * Description and ResponsiveSizes properties come from the resolver methods, which throw for any
 * property they do not handle.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ChangeInstructions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Structure.NodeParser;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Captions come from the Description property. The two ControlDef entries declare table
    /// controls whose name patterns contain the {InternalName} placeholder. GetAbstractWebForm
    /// looks one of them up by its id, "MainTabResponsiveTable".
    /// </summary>
    [NodeDefinition("Tab",
                    false,
                    "LanviRa.Resources.Icons, Tab",
                    typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties        

        /// <summary>
        /// The default value comes from GetDefaultValue, which copies the node's InternalName into
        /// this property.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]        
        [Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default is resolved through GetDefaultValue when nodes are added or removed.
        /// Visibility is re-evaluated through IsVisibleProperty when the parent changes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Resolvers

        /// <summary>
        /// The visibility rule depends on the form's root element, so it can change without this
        /// node changing.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property is visible only when the root WebFormNode uses the ResponsiveDesign
                // generator.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
            }
            else
            {
                // Every property name other than ResponsiveSizes reaches this throw, so a new
                // property marked with a visible resolver needs a branch above.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // The default is read from the same property bag, so a Description that was never
                // set follows InternalName.
                value = properties.GetPropertyValue<string>("InternalName");
                // This branch reports success even when InternalName is null or empty.
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch falls through to the final return, so success depends on whether the
                // helper produced a value.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // The value is only checked for null here. For ResponsiveSizes, a null result from the
            // helper yields false, meaning no default.
            return value != null;
        }

        #endregion

        #region IGetRowsCells

        public string[][] GetRowsCells()
        {
            // The row and cell layout is computed entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator implementation
        
        public string GetWebForm(WebFormPart webFormPart)
        {
            // The helper appends to this builder through a ref parameter, and its accumulated text
            // is the method's result.
            StringBuilder sb = new StringBuilder();

            // Generate form section
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Generate form section
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"),this.ResponsiveSizes, this, ref sb, webFormPart);

            return sb.ToString();
        }
        #endregion
        #region Support Childs & Commands

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, only variables, actions, action groups and text blocks are
            // allowed, plus the container types yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, field-level types such as AttributeNode are added
                // on top of the general set below.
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
                // SDTVariableNode is offered only when the node is nested in an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These container and separator types are yielded in every case, so tabs can always
            // hold groups, columns, nested tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // No commands are produced inside an attributes or filters section; the iterator then
            // yields an empty sequence.
            if (!this.IsInsideParentType<AttributesNode>() &&
                !this.IsInsideParentType<FiltersNode>())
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
        #endregion

        public override string InternalCaption
        {
            get { 
                // When Description is null or empty, the caption falls back to the base class
                // caption.
                return (String.IsNullOrEmpty(Description) ? base.InternalCaption : Description);
            }
        }

        #region Contextual help
       
        public override int GetHelpPageId()
        {
            // Returns a fixed contextual help page identifier for this node type.
            return 19978;
        }

        #endregion
    }
}
