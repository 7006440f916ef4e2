/*
 * Describes a column in a web panel designer tree and turns it into web form markup. Each layout
 * property is kept in the base node's property bag under its own name. IsVisibleProperty and
 * GetDefaultValue answer for those names, and the root WebFormNode's generator decides which of
 * them the designer shows. GetWebForm writes a classic table cell, while GetAbstractWebForm writes
 * responsive markup and records the column's container table on the root node. The child types and
 * commands on offer depend on whether the column sits under a FiltersNode or an AttributesNode.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using LanviRa.Resources;

    using Jalnora.Architecture.Common.Properties;
    using Jalnora.Common.Properties;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common.CustomTypes;
    using Jalnora.Genexus.Common.Resolvers;
    using Jalnora.Composition;
    using Jalnora.Common.Framework.Commands;
    using Jalnora.Common.Framework;

    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties="InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so a column that has
        /// not been named still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        #region Properties
        /// <summary>
        /// The string key passed to the property bag must match the case label in IsVisibleProperty
        /// and GetDefaultValue, or those resolvers throw for this property.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { base.SetPropertyValue("ResponsiveSizes", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return base.GetPropertyValue<Align_Enum>("Align"); }
            set { base.SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { base.SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// An empty string is the declared default, and MeasureValidResolver validates any value
        /// entered. The value goes unchanged into the cell that GetWebForm opens.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        [System.ComponentModel.DefaultValue("")]
        public String Height
        {
            get { return base.GetPropertyValue<String>("Height"); }
            set { base.SetPropertyValue("Height", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        [System.ComponentModel.DefaultValue("")]
        public String Width
        {
            get { return base.GetPropertyValue<String>("Width"); }
            set { base.SetPropertyValue("Width", value); }
        }
        #endregion
        #region Visible Resolvers

        /// <summary>
        /// The settings split into two groups: ResponsiveSizes is visible only when the root form's
        /// generator is Responsive_HTML_60x, and the other four are visible only when it is not.
        /// Any other property name throws a WebPanelDesignerException that includes the node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive_HTML_60x;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive_HTML_60x;
                case "VerticalAlign":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive_HTML_60x;
                case "Height":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive_HTML_60x;
                case "Width":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive_HTML_60x;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion
        #region Default

        /// <summary>
        /// Only ResponsiveSizes has a computed default. The method returns true when the helper
        /// produced a non-null value, and any other property name throws instead of returning
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            }

            return value != null;
        }
        #endregion
        #region GetRowsColls
        /// <summary>
        /// Delegates entirely to WebFormHelper and passes this node as the source of the row and
        /// cell layout.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        #region GetWebForm

        /// <summary>
        /// Used for the non-responsive layout. The enum values are passed as their names, together
        /// with the raw Width and Height strings, to open the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormBuilder = new StringBuilder();

            webFormBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align),
                                                          Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
                                                          this.Width, this.Height));

            // Content must be written between BeginCell and EndCell so that the attribute markup
            // lands inside the cell, and the builder is passed by reference so the helper appends
            // to the same text.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webFormBuilder, webFormPart);

            webFormBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return webFormBuilder.ToString();
        }

        #endregion
        #region GetAbstractWebForm

        /// <summary>
        /// Used for the responsive layout, where ResponsiveSizes applies instead of the alignment
        /// and size properties.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormBuilder = new StringBuilder();
            string controlName;

            // The id refers to the ControlDef attribute on this class, which declares a Table
            // whose name template is built from InternalName.
            controlName = (string)this.GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            // The control name registered above becomes the target of the responsive size
            // attributes that the helper appends.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref webFormBuilder, webFormPart);

            return webFormBuilder.ToString();
        }
        #endregion
        #region GetSupportChildsTypes
        /// <summary>
        /// A FiltersNode ancestor takes precedence over an AttributesNode ancestor. For example, a
        /// column under filters offers 4 + 4 = 8 child types. A column under attributes but not
        /// under filters offers 4 + 14 + 4 = 22, or 23 inside an SDT. A plain column offers 14 + 4
        /// = 18.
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
                // These field-level children are added only under an AttributesNode, on top of the
                // general list below.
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

                // SDTVariableNode is offered only when CommonHelpers finds this node inside an
                // SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container types are yielded on every path, including inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion
        #region GetCommands

        /// <summary>
        /// Outside a FiltersNode this yields the same eight commands each time, and inside one the
        /// sequence is empty. New instances are created on every enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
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
        #endregion
        #region GetHelpPageId
        public override int GetHelpPageId()
        {
            return 19990;
        }
        #endregion
    }
}
