/*
 * Defines the designer node for one column in a web panel layout tree. Its layout properties live
 * in the node's property bag, and the root web form's generator decides which of them are shown:
 * responsive sizes for the main web form, alignment and size otherwise. It renders either classic
 * cell markup wrapped around the attribute content, or responsive markup for a container table
 * that it registers as non-deletable on the root. The child node types and commands it offers
 * depend on whether it sits inside a filters section, an attributes section or a structured data
 * type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using UDMFramework = Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InWebForm, "ColumnContainerTable_{InternalName}", true)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a label.
        /// </summary>
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// The property-bag key must match the case label in IsVisibleProperty and GetDefaultValue.
        /// A key either switch does not list makes it throw WebPanelDesignerException.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Visible only when the root generator is not MainWebForm, together with VerticalAlign,
        /// Height and Width.
        /// </summary>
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
        /// Checked by MeasureValidResolver. The empty default leaves the size unset, and it is
        /// passed unchanged to BeginCell in GetWebForm.
        /// </summary>
        [Category("Size")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #region INodeIsVisibleProperty
        /// <summary>
        /// Each call casts the root element to WebFormNode, so a root of any other type fails with
        /// an invalid cast. For a given generator, ResponsiveSizes and the four classic layout
        /// properties are never visible at the same time.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                   // For example, with WebFormGenerator set to MainWebForm this returns true here
                   // and false for Align, VerticalAlign, Height and Width.
                   return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.MainWebForm;

                case "Align":
                case "VerticalAlign":
                case "Height":
                case "Width":
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.MainWebForm;
            }
            // Reached for any property name not handled above, reporting the name and this node's
            // Path.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion

        #region INodeGetDefaultValueMethod
        /// <summary>
        /// Only ResponsiveSizes has a computed default, taken from the attributes-section helper;
        /// any other name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // A null default from the helper reports false, with value set to null.
            return (value != null);
        }
        #endregion

        #region Interfase  IGetRowsCells
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region WebFormGenerator

        /// <summary>
        /// The steps run in a fixed order (open cell, attribute content, close cell) so the
        /// generated attributes end up inside the cell. Align and VerticalAlign are passed as their
        /// enum member names.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
            builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return builder.ToString();
        }
        #endregion            

        #region WebFormAbstractGenerator
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();
            string controlName;
            
                // The id matches the ControlDef declared on this class. The resolved name is then
                // added to the root's NonDeletableTables before the responsive markup is built for
                // that name.
                controlName = (string)GetControlNameFromId("ColumnContainerTable");
                ((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(controlName);
                WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref builder, webFormPart);
            
            return builder.ToString();
        }
        #endregion

        #region SupportedChilds
        #region GetSupportChildsTypes()
        /// <summary>
        /// Inside a filters section only variables, actions, action groups and text blocks are
        /// offered, plus the four layout types at the end. Elsewhere the general content list
        /// applies, with attribute-related types added first when inside an attributes section.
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
                // Only reached outside filters, so attribute and variable children are offered in
                // the attributes context and not under filters.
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

                // SDTVariableNode is offered only when the column is nested inside a structured
                // data type.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout container types are offered in every context, filters included.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion
        #endregion

        #region Commands
        #region GetCommands()
        /// <summary>
        /// Inside a filters section this yields no commands at all. Otherwise it offers the
        /// commands for adding grids and attributes from a transaction, data provider or SDT, for
        /// adding an SDT, and for adding a multiple selection.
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
        #endregion

        /// <summary>
        /// A fixed help page id, independent of context.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
