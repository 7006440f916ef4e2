/*
 * Defines the designer node for one tab in a web form. It keeps its Description and
 * ResponsiveSizes in the node's property bag, and it answers default-value and visibility queries
 * by property name. It tells the designer which child node types and commands to offer, and that
 * depends on whether the tab sits under a FiltersNode or an AttributesNode ancestor. It renders
 * form markup through WebFormHelper. The class attributes declare two controls whose names are
 * templated on InternalName, and the abstract form rendering looks one of them up by id.
 */
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Products;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebFormGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils.UI.Libraries;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Nodo Www.Form.Tab
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
             CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.Control, ControlVisibilityType_Enum.VisibilityIgnored, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.VisibilityIgnored, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Description
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Description
        {
            // The value is read from and written to the property bag. When it is unset, the
            // default resolver named on the property is answered by GetDefaultValue.
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Both resolvers named here are answered by this class: visibility by IsVisibleProperty
        /// and the default by GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility rule here, and any other property name throws.
            // A new visibility resolver attribute on another property therefore needs its own
            // branch.
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the form's root WebFormNode uses the Bootstrap
                // generator. Under any other generator it is hidden.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// GetDefaultValue
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The default comes from the same helper used for attribute sections. This branch
            // reports success only when that helper returns a non-null value.
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
                // Description defaults to the node's InternalName read from the property bag. This
                // branch returns true even when that name is null. Any other unknown property name
                // throws below.
                if (propertyName == "Description")
                {
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                }
                else
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Only the ResponsiveSizes branch reaches this line. A null helper result yields
            // false, meaning there is no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by the shared helper for this node.
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// GetWebForm
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The helper appends the tab's section markup to the builder passed by reference. The
            // builder's text is returned as it stands.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            return sb.ToString();
        }
        /// <summary>
        /// GetAbstractWebForm
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The name comes from the MainTabResponsiveTable control declared on the class, with
            // the template "MaintabResponsiveTable_{InternalName}". The helper then writes
            // responsive markup for that table using the current ResponsiveSizes.
            string mainTabResponsiveTableControlName = GetControlNameFromId("MainTabResponsiveTable");
            WebFormHelper.GenerateResponsiveAttributesInFormSection(mainTabResponsiveTableControlName, ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// GetSupportChildsTypes
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, the tab accepts variables, actions, action groups and text
            // blocks, plus the layout containers yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, attribute-level types are added first and the
                // general list below still follows. In that case TextBlockNode is yielded twice.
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

                // SDT variables are offered only when the tab lies inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout containers are yielded on every path, whatever the tab's ancestry.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        /// <summary>
        /// GetCommands
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Tabs under an attributes section or a filters section offer no commands. Everywhere
            // else, all eight add-commands below are returned in this order.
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
                // The caption falls back to the base caption when Description is null or empty.
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else
                    return Description;
            }
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type.
            return 19978;
        }
    }
}
