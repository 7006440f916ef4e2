/*
 * Defines a column in the web panel designer tree: it keeps size, alignment and responsive-size
 * values in a string-keyed property bag, answers the designer's visibility and default-value
 * queries for them, and emits form markup. GetWebForm wraps the column's contents in a cell built
 * from Align, VerticalAlign, Width and Height. GetAbstractWebForm records the column's container
 * table on the root WebFormNode and renders responsive attributes instead. Which children and
 * commands are offered depends on whether the column sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Framework.Resolvers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.AlwaysVisibleButNotDrawable, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {

        /// <summary>
        /// Shows the control name when one is set; a null or empty InternalName falls back to the
        /// base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return (string)base.InternalCaption;
                }
                else
                {
                    return this.InternalName;
                }
            }
        }

        /// <summary>
        /// Stored under the key "Height", which must match the case label in IsVisibleProperty or
        /// the visibility query throws.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); ; }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); ; }
            set { SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Its default comes from the ResponsiveSizes case of GetDefaultValue, and
        /// IsVisibleProperty shows it only for the ArtechDefault generator.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Casts the root element to WebFormNode and reads its generator. ResponsiveSizes is shown
        /// only for ArtechDefault, while the four layout properties are shown for any generator
        /// whose enum value is nonzero. Any other property name raises WebPanelDesignerException
        /// naming the property and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ArtechDefault;
                case "Width":
                case "Height":
                case "Align":
                case "VerticalAlign":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != 0;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default. The method returns false when the helper
        /// yields null, so the caller knows no default applies. Other names throw instead of
        /// returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Delegates the row and cell layout for this node entirely to WebFormHelper.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }		
		
		/// <summary>
		/// Enum.GetName passes Align and VerticalAlign as their member names, and it gives null for
		/// a value not defined in the enum. BeginCell and EndCell bracket the attribute markup, so
		/// both must stay in place for the cell to be balanced.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
            // Attribute markup is appended into the same builder, between the cell open and the
            // cell close.
            WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);
            html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return html.ToString();
        }
		
		
		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();
            
            // Resolves the control declared by this class's ColumnContainerTable ControlDef, whose
            // name pattern is ColumnContainerTable_{InternalName}. That name is then added to the
            // root node's NonDeletableTables before any markup is produced.
            string ResponsiveSizesTableName = (string)GetControlNameFromId("ColumnContainerTable");
            
            ((this.FormDesignerPart.RootElement) as WebFormNode).NonDeletableTables.Add(ResponsiveSizesTableName);

            // The responsive markup is keyed by that table name and driven by ResponsiveSizes, not
            // by the cell properties used in GetWebForm.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(ResponsiveSizesTableName, this.ResponsiveSizes, this, ref html, webFormPart);

            return html.ToString();
            
        }
        
        /// <summary>
        /// The FiltersNode check runs first, so a column that is inside both kinds of parent gets
        /// the filter set. Inside attributes, variables, attributes, actions and combos come before
        /// the general list, and SDT variables are offered only within an SDT. Group, Columns, Tabs
        /// and LineSeparator are yielded in every case.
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
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        
        /// <summary>
        /// Inside filters the iterator ends at once and yields no commands. Elsewhere it offers the
        /// eight grid, attribute, SDT and multiple-selection commands in a fixed order.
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
        
        /// <summary>
        /// Fixed help topic identifier returned for every column node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
