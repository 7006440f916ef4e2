/*
 * Describes one column in a web panel designer tree and turns it into web form markup. Its layout
 * properties are kept in the node's property bag. Which of them the designer shows depends on the
 * root WebFormNode's generator. The AbstractLayout generator uses ResponsiveSizes, and any other
 * generator uses Align, VerticalAlign, Width and Height. The child types and commands the column
 * allows depend on whether it sits under a FiltersNode, an AttributesNode or an SDT. There are two
 * ways to render it. GetWebForm wraps the column's content in a table cell, while
 * GetAbstractWebForm writes responsive markup around a named container table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDefAttribute("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Uses InternalName as the caption when it is set, and otherwise falls back to the base
        /// caption.
        /// </summary>
        public override string InternalCaption
        {
            get	{ return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// Gets its default from GetDefaultValue and its visibility from IsVisibleProperty, which
        /// both handle "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Height and Width are free-form strings that MeasureValidResolver checks, and both
        /// default to empty.
        /// </summary>
        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Exactly one of the two groups is visible at a time. A case and its property are decided
        /// by the same root generator value, so the two return statements are opposite tests of the
        /// same condition.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Align":
                case "VerticalAlign":
                case "Height":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                default:
                    // Any property name not listed above throws. A new property that gets a
                    // visible resolver needs its own case here.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Returns true only when the helper produced a non-null default. Otherwise it returns
        /// false and value stays null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    // A name without a default resolver throws instead of returning false.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return value != null;
        }

        #region Overrides

        /// <summary>
        /// Lists the node types allowed as children, based on the ancestors. The FiltersNode test
        /// runs first, so a column under both a FiltersNode and an AttributesNode takes the filters
        /// list. For example, inside filters the column accepts VariableNode, ActionNode,
        /// ActionGroupNode and TextBlockNode, plus the four layout types yielded at the end.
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
                // Inside an AttributesNode the field-level types are added before the general
                // content types, and TextBlockNode is still offered further down.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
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
                // SDTVariableNode is offered only when the column lies within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These layout containers are allowed in every context, including filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// A column inside filters offers no commands at all. Anywhere else it offers the same
        /// eight commands, always in this order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
        }
        #endregion

        #region WebFormGeneration

        /// <summary>
        /// Writes the classic layout. The enum names of Align and VerticalAlign and the raw Width
        /// and Height strings open a cell. The helper then appends the child content into the same
        /// builder through ref, and the cell is closed last, so BeginCell and EndCell always come
        /// in pairs around the content.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return webForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            // The id matches the ColumnContainerTable control that the ControlDef attribute
            // declares on this class.
            string controlName = GetControlNameFromId("ColumnContainerTable") as string;
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
            // Before the markup is built, each call adds the container table's name to the root's
            // NonDeletableTables. The responsive markup is then written using this node's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
}
