/*
 * Defines a column node for the web form designer. It holds layout settings (alignment, width,
 * height and responsive sizes) in the node's property bag. Which of these settings are shown
 * depends on the root WebFormNode's generator: ResponsiveSizes appears only for the GeneXus
 * generator, and the other four appear only for other generators. GetWebForm emits a cell that
 * wraps the column's attributes. GetAbstractWebForm instead emits responsive attributes under a
 * container table, whose id it registers as non-deletable on the root node. Allowed child types
 * and offered commands depend on whether the column sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
     [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Always, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Overrides
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }
        #endregion

        #region Properties  
        /// <summary>
        /// Stored in the property bag under its own name; its default comes from GetDefaultValue
        /// and its visibility from IsVisibleProperty below.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }          

        /// <summary>
        /// Only shown when the root generator is not GeneXus, as decided in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
        {
            get
            {
                return GetPropertyValue<Align_Enum>("Align");
            }
            set
            {
                SetPropertyValue("Align", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get
            {
                return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
            }
            set
            {
                SetPropertyValue("VerticalAlign", value);
            }
        }

        /// <summary>
        /// Free-text measure checked by MeasureValidResolver; an empty string is the default.
        /// </summary>
        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        public string Height
        {
            get
            {
                return GetPropertyValue<string>("Height");
            }
            set
            {
                SetPropertyValue("Height", value);
            }
        }

        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        public string Width
        {
            get
            {
                return GetPropertyValue<string>("Width");
            }
            set
            {
                SetPropertyValue("Width", value);
            }
        }
        #endregion

        #region Interface implementation
        /// <summary>
        /// The answer is read from the root WebFormNode each time, so switching the generator flips
        /// visibility between the two groups. For example, with the GeneXus generator,
        /// ResponsiveSizes is visible and Width is hidden. Every property carrying a visibility
        /// resolver must be listed here, because any other name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                case "Align":
                case "VerticalAlign":
                    // Classic layout settings apply only when the generator is not GeneXus.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus;
                case "ResponsiveSizes":
                    // Responsive sizes are the exact complement of the four classic settings
                    // above.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
                default:
                    // An unlisted property name is treated as an error rather than defaulting to
                    // visible.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default; any other property name throws. The method
        /// returns true only when the helper produced a non-null value, so a null result leaves the
        /// property without a default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The default is computed from this node by the attributes-section helper.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the markup in a fixed order: cell start, then the attributes section, then cell
        /// end. The attributes must be written between the start and end calls so they land inside
        /// the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Align and VerticalAlign are passed as their enum member names, while Width and
            // Height are passed as raw strings, which may be empty.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(System.Enum.GetName(typeof(Align_Enum), Align),
                            System.Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign),
                            Width,
                            Height
                            ));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The control name is derived from the ColumnContainerTable control declared on this
            // class, whose name pattern includes InternalName.
            string tableControlId = GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableControlId);
            // Responsive attributes are generated under the registered table, using this column's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableControlId, this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inside a FiltersNode, only variables, actions, action groups and text blocks are allowed
        /// before the four shared container types. Elsewhere, the general content list applies. An
        /// AttributesNode ancestor first adds variables, attributes, actions and action groups to
        /// that list.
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
                // SDTVariableNode is offered only when the column lies within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four container types are allowed in every context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// A column inside a FiltersNode offers no commands. Everywhere else, it offers the same
        /// eight commands for adding grids, attributes, SDTs and multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            else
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

        public override int GetHelpPageId()
        {
            // A fixed help page id that is returned for every column node.
            return 19990;
        }

        #endregion
    }
}
