/*
 * Models a layout column in a web panel designer whose editable properties depend on the root web
 * form's generator. Bootstrap forms use ResponsiveSizes, while other forms use Align,
 * VerticalAlign, Width and Height. GetWebForm emits a table cell that wraps the column's attribute
 * content, and GetAbstractWebForm registers the column's container table on the root WebFormNode
 * before emitting responsive attributes. Which child node types and add-commands are offered
 * depends on whether the column sits inside a FiltersNode, an AttributesNode or an SDT. Property
 * values are read and written through the base class by string key, and the visibility and default
 * resolvers below use those same keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helper;
using Jalnora.Common.Classes.Versions;
using Jalnora.SELDAZO.ObjectDesigner.Designer.UI.GridView;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// The "ColumnContainerTable" id declared here is the one GetAbstractWebForm resolves through
    /// GetControlNameFromId to name the table it registers.
    /// </summary>
    [ControlDef("ColumnContainerTable", ControlType_Enum.LAYOUTPANEL, ControlVisibilityType_Enum.IF_CHILDS, "ColumnContainerTable_{InternalName}", true)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Overridden properties

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption only when InternalName is null or empty;
                // otherwise the column is captioned by its internal name.
                return !string.IsNullOrEmpty((string)InternalName) ? (string)InternalName : (string)base.InternalCaption;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// IsVisibleProperty shows this property only when the root form uses the Bootstrap
        /// generator, and GetDefaultValue supplies its default.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            // The key "ResponsiveSizes" must match the name checked in IsVisibleProperty and
            // GetDefaultValue, or those resolvers will throw for it.
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Align, VerticalAlign, Width and Height are the non-Bootstrap counterparts of
        /// ResponsiveSizes, so IsVisibleProperty shows exactly one of the two sets.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return base.GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Validated by MeasureValidResolver, defaults to an empty string and is passed unchanged
        /// to BeginCell as the cell height.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Size")]
        [DefaultValue("")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Size")]
        [DefaultValue("")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Visibility is decided from the generator on the root WebFormNode. For example, a
        /// Bootstrap root shows ResponsiveSizes and hides Width, while any other generator does the
        /// reverse.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return ((BaseDesignerNode)FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
            }
            else if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Width" || propertyName == "Height")
            {
                return (((BaseDesignerNode)FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) != WebFormGenerators_Enum.Bootstrap;
            }
            // Any property name not listed above is an error rather than defaulting to visible, so
            // each new resolvable property must be added here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion



        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only ResponsiveSizes has a computed default. The method returns true only when the
        /// helper produced a non-null value, and any other name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            return value != null;
        }

        #endregion

        #region IGetRowsCells Members
        /// <summary>
        /// Delegates to the shared helper, which derives the rows and cells from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Gets the web form part of the current column.
        /// </summary>
        /// <param name="webFormPart">WebFormPart returned by the designer.</param>
        /// <returns>The web form part.</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder wf = null;
            wf = new StringBuilder();

            // Alignment enums are passed by their names, and Width and Height as raw strings. The
            // attribute content appended next lands between BeginCell and EndCell, so it is nested
            // inside the cell.
            wf.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref wf, webFormPart);
            wf.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return wf.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder wf = null;
            string tableName = null;

            wf = new StringBuilder();
            // Resolves the actual control name for the "ColumnContainerTable" id declared on the
            // class.
            tableName = (string)GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref wf, webFormPart);

            return wf.ToString();
        }
        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Inside a FiltersNode, only variables, actions, action groups and text blocks are added.
        /// Elsewhere, attribute-level children are added only under an AttributesNode, then the
        /// general content types, plus SDTVariableNode when the column is inside an SDT.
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

                // SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports that this
                // node lies within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four layout types are reached from both branches, so they are allowed as
            // children in every context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside a FiltersNode no commands are offered. Elsewhere, eight add-commands are yielded
        /// in this order: grids, then attributes (each from a transaction, a data provider and an
        /// SDT), then an SDT, then multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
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

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
