/*
 * Models one column of a web panel layout in the designer and turns it into generated form markup.
 * Its alignment and size properties and its ResponsiveSizes property are shown or hidden depending
 * on whether the root WebFormNode targets the SmartDevices generator. GetWebForm writes a cell
 * around the column's contents, while GetAbstractWebForm writes responsive attributes for the
 * column's container table and records that table on the root node. The child node types and
 * commands it offers depend on which ancestor nodes (filters, attributes, SDT) enclose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.ComponentModel;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Categories;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "ColumnContainerTable" control id declared in ControlDef is the one GetAbstractWebForm
    /// looks up through GetControlNameFromId, and its name pattern carries the {InternalName}
    /// placeholder.
    /// </summary>
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "ColumnContainerTable_{InternalName}", true)]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Falls back to the base caption only while InternalName is null or empty, so a named
        /// column is captioned by its control name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }
        }

        /// <summary>
        /// Visible only under the SmartDevices generator (see IsVisibleProperty), and its default
        /// comes from GetDefaultValue rather than a DefaultValue attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
        /// Height and Width are free-form measure strings checked by MeasureValidResolver; an empty
        /// default is passed unchanged to BeginCell in GetWebForm.
        /// </summary>
        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// The two cases are complementary, so for any generator either the four classic layout
        /// properties or ResponsiveSizes is visible, never both. Any other property name is a
        /// configuration error and throws, so a new property with a visibility resolver must be
        /// added here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Width":
                case "Height":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmartDevices;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }

        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default, and asking for any other property throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        value = null;
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                default:
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                    }
            }
            // Returns false when the helper yields null, telling the caller there is no default
            // rather than a null default.
            return value != null;
        }

        /// <summary>
        /// Row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the classic cell: BeginCell gets the enum member names of Align and VerticalAlign
        /// plus the raw Width and Height strings. The children's markup is appended into the same
        /// builder through the ref argument, so BeginCell must come first and EndCell last to keep
        /// the cell well formed.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();
            str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref str, webFormPart);
            str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return str.ToString();
        }

        /// <summary>
        /// Used for the responsive (abstract) form, where no cell wrapper is written; only the
        /// container table's responsive attributes are generated.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();
            string controlContainer = (string)this.GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlContainer);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlContainer, ResponsiveSizes, this, ref str, webFormPart);
            return str.ToString();
        }

        /// <summary>
        /// FiltersNode is checked first, so a column under a filters section offers only the four
        /// filter controls plus the four structural containers that end every branch, eight types
        /// in all. Otherwise, being inside an AttributesNode adds the four field-level controls
        /// ahead of the general list, and SDTVariableNode is offered only when
        /// CommonHelpers.IsInsideSDT is true. GroupNode, ColumnsNode, TabsNode and
        /// LineSeparatorNode are offered in every case.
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
        /// Inside a FiltersNode the sequence is empty, so no grid, attribute, SDT or
        /// multiple-selection commands are offered there. Elsewhere all eight commands are yielded,
        /// one new instance per enumeration.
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

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
