/*
 * Describes one tab page in a form designer tree. Its title and responsive sizes live in the
 * node's property bag, and the designer fills them through the visibility and default resolvers
 * below. The form markup is built by WebFormHelper, on either the classic path or the abstract
 * (responsive) path. The allowed children and the offered commands depend on whether the tab sits
 * inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} placeholder in each ControlDef name ties the generated control to this
    /// node's internal name. GetAbstractWebForm looks up MainTabResponsiveTable by its id.
    /// </summary>
    [NodeDefinition("Tab",
        false,
        "LanviRa.Resources.Icons, Tab",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Description")]

    [ControlDef("TabControl", ControlType_Enum.Html, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.RuntimeOnly, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// An unset title is filled by GetDefaultValue, which copies InternalName.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Visibility goes through IsVisibleProperty, and the default goes through GetDefaultValue,
        /// both under the name "ResponsiveSizes".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule here. It is shown only when the root web form
        /// uses the Abstract generator, so classic forms hide it. Any other property name throws,
        /// so a newly resolved property must be added here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns whether a default was produced. For ResponsiveSizes the helper may find nothing,
        /// and then this returns false with value null. For Description it reads InternalName from
        /// the bag passed in, not from this node, and returns true even if that name is empty.
        /// Unknown names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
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

        /// <summary>
        /// Used for classic forms. The helper appends this tab's section into the builder, which is
        /// passed by ref.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        /// <summary>
        /// Used for the Abstract generator. The sizes and the resolved MainTabResponsiveTable
        /// control name are passed through so the helper can emit the responsive layout.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The Filters check comes first, so a tab nested under both a FiltersNode and an
            // AttributesNode gets only the filter-level children.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, field-level children such as AttributeNode are added
                // on top of the general list that follows.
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

                // SDTVariableNode is offered only when the tab lies within an SDT context.
                if (this.IsInsideSDT())
                    yield return typeof(SDTVariableNode);
            }

            // These layout containers are allowed in every context, including filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {

            // Generation commands are offered only outside attribute and filter sections.
            // Elsewhere the sequence is empty.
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
            get
            {
                // Falls back to the base caption when the title is null or empty. For example, an
                // empty Description shows the base caption, while "Orders" shows "Orders".
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else
                    return Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }
    }
}
