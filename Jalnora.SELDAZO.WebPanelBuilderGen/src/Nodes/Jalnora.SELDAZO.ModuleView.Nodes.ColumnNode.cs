/*
 * Represents a column in the web panel designer tree and turns it into web form markup in one of
 * two ways, chosen by the root WebFormNode's WebFormGenerator setting. With a non-Abstract
 * generator, GetWebForm wraps the column's children in a table cell aligned and sized by Align,
 * VerticalAlign, Width and Height. With the Abstract generator, GetAbstractWebForm emits
 * responsive attributes inside a named container table. IsVisibleProperty applies the same switch,
 * so the designer shows only the properties the active generator reads. The child types allowed
 * and the commands offered depend on whether the column sits under a filters or an attributes
 * section.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;

    using Artech.Architecture.UI.Framework.Controls;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.WebForm;
    using Artech.Genexus.Common.Resolvers;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    using LanviRa.Resources;

    /// <summary>
    /// The control id ColumnContainerTable declared here is the key GetAbstractWebForm passes to
    /// GetControlNameFromId to name its container table.
    /// </summary>
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.ContainerComplete, "ColumnContainerTable_{InternalName}", true)]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                // A column whose InternalName is null or empty falls back to the base caption.
                return string.IsNullOrEmpty(this.InternalName)
                           ? base.InternalCaption
                           : this.InternalName;
            }
        }

        /// <summary>
        /// Only this property has a default value resolver, which is why GetDefaultValue handles no
        /// other name.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return this.GetPropertyValue<Align_Enum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return this.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { this.SetPropertyValue("VerticalAlign", value); }
        }

        [DefaultValue("")]
        [Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Answers visibility for the five properties carrying the OnParentChange visible resolver.
        /// The alignment and size properties and ResponsiveSizes are mutually exclusive, so
        /// switching the generator to or from Abstract swaps which set is shown. Any other property
        /// name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Height" || propertyName == "Width")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract);
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Computes the ResponsiveSizes default from the column's context through WebFormHelper.
        /// The return value is true only when the helper produced a non-null value, which tells the
        /// caller whether a default exists.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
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
            StringBuilder result = new StringBuilder();

            // Enum.GetName turns the alignment values into their member names for the cell markup.
            // Children are written between BeginCell and EndCell, so these three calls must run in
            // this order for the cell to enclose its content.
            result.Append(WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
            // result is passed by ref, so the helper appends the children's markup directly into
            // the same builder.
            WebFormHelper.GenerateAttributesInFormSection(this, ref result, webFormPart);
            result.Append(WebFormHelper.EndCell());

            return result.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            // The container table name is added to the root's NonDeletableTables before
            // generation, so the table this column relies on is kept. The name is then passed,
            // with ResponsiveSizes, to the responsive helper.
            string containerTable = (string)GetControlNameFromId("ColumnContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, this.ResponsiveSizes, this, ref result, webFormPart);

            return result.ToString();
        }

        /// <summary>
        /// The filters check runs first, so a column under both a filters and an attributes
        /// ancestor gets the filters list. Under filters the result is eight types: Variable,
        /// Action, Combo and TextBlock, plus the four layout containers at the end.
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
                // Under an attributes section, individual field types, AttributeNode included, are
                // added on top of the general content types.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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

                // SDTVariableNode is offered only when the column is inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four layout containers are allowed in every context, so columns can nest
            // further groups, columns and tabs.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Columns under a filters section offer no commands. Elsewhere, all eight grid,
            // attributes, SDT and multiple-selection commands are listed.
            if (!this.IsInsideParentType<FiltersNode>())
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

        /// <summary>
        /// Returns a fixed id, so every column node opens the same help page whatever its context.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
