/*
 * Defines a designer node for one column of a web panel layout and produces its form markup.
 * Property values are read and written by name through GetPropertyValue and SetPropertyValue.
 * Which properties are shown depends on whether the root WebFormNode uses the ResponsiveDesign
 * generator. GetWebForm emits a classic table cell sized by Align, VerticalAlign, Width and
 * Height, while GetAbstractWebForm emits responsive markup keyed on a container table name. The
 * allowed child node types and the offered commands both depend on whether the column sits under a
 * FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
 		[ControlDef("ColumnContainerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.INTABLECELL, "ColumnContainerTable_{InternalName}", true)]  
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the root form uses the responsive generator, and
        /// GetDefaultValue supplies its default from WebFormHelper.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Align, VerticalAlign, Height and Width are shown only for the non-responsive generator,
        /// and their values feed BeginCell in GetWebForm.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { this.SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Height and Width are free-form strings checked by MeasureValidResolver, and they default
        /// to an empty string.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Each case string must match the name used in the property's accessor. Any other name
        /// throws, so a new property that declares a visibility resolver needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
                case "Align":
                case "Height":
                case "Width":
                case "VerticalAlign":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a default. Any other name throws rather than returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The method returns false when the helper yields null, meaning no default was
            // produced.
            return value != null;
        }

        /// <summary>
        /// Cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Steps must run in order: open the cell, append this node's section markup, then close
        /// the cell. Enum.GetName yields null for a value that is not a defined member.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();

            //<td>
            code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(
                Enum.GetName(typeof(Align_Enum), this.Align),
                Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
                this.Width,
                this.Height));

            // The builder is passed by ref, so the helper appends its markup directly between the
            // opening and closing cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref code, webFormPart);

            code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return code.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();
            // The id matches the ControlDef declared on this class.
            string tableName = this.GetControlNameFromId("ColumnContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            // The table name is registered on the root's NonDeletableTables before the responsive
            // markup is generated for it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, this.ResponsiveSizes, this, ref code, webFormPart);

            return code.ToString();
        }

        /// <summary>
        /// The FiltersNode check runs first, so a column under both kinds of parent gets the filter
        /// set. For example, under a FiltersNode the result is eight types: VariableNode,
        /// ActionNode, ComboNode and TextBlockNode, then GroupNode, ColumnsNode, TabsNode and
        /// LineSeparatorNode. Elsewhere, AttributesNode parents add four input types ahead of the
        /// general list, and SDTVariableNode is offered only inside an SDT.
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
                    yield return typeof(SDTVariableNode);
            }
            // These four container types are returned in every case.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Columns under a FiltersNode offer no commands. Everywhere else the same eight commands
        /// are returned in a fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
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

        /// <summary>
        /// This is a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
