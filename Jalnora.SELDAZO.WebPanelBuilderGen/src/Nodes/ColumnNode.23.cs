/*
 * Acts as a layout column in the web panel designer. Its visible properties and output depend on
 * the generator chosen on the root web form. GetWebForm wraps the column's attribute content in a
 * cell built from the alignment and size values. GetAbstractWebForm instead marks the column's
 * container table as non-deletable on the root form and emits responsive output for it. The child
 * types and commands it offers change when the column sits under a filters or attributes ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;  
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDefAttribute("ColumnContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleAtDesignTime, "ColumnContainerTable_{InternalName}", true)]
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
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }
        }

        /// <summary>
        /// The resolver attributes route this property's default through GetDefaultValue and its
        /// visibility through IsVisibleProperty, both in this class.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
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
        /// Validated by MeasureValidResolver and empty by default; GetWebForm passes the string
        /// unchanged to BeginCell.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }


        /// <summary>
        /// Assumes the root element is a WebFormNode; otherwise the as-cast yields null and reading
        /// WebFormGenerator throws. The two groups are mutually exclusive: under BootstrapV4 only
        /// ResponsiveSizes shows, under any other generator only Align, VerticalAlign, Width and
        /// Height show.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapV4;
            if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Width" || propertyName == "Height")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapV4;
            
            // Any other property name is an error, so each property given a visible resolver
            // attribute needs a branch above.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default; the result is true just when the helper
        /// returns a non-null value, and value stays null otherwise.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            // Any other property name throws rather than returning false, so callers see
            // unsupported names immediately.
            if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// The order matters: the cell is opened with the enum names of Align and VerticalAlign,
        /// then the attribute section is appended into the same builder by ref, then the cell is
        /// closed. Moving the middle step would place content outside the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebFormHelper.EndCell());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Resolves the control name of the ColumnContainerTable control declared on this class
            // and registers it as a non-deletable table on the root form before generating output
            // for it.
            string tableId = GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableId);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableId, this.ResponsiveSizes, this, ref sb, webFormPart);

            return sb.ToString();
        }

        /// <summary>
        /// Children depend on ancestors. Under a FiltersNode the column takes only Variable,
        /// Action, ActionGroup and TextBlock nodes plus the four layout types at the end. Elsewhere
        /// it takes the fourteen general types, plus SDTVariableNode inside an SDT. Under an
        /// AttributesNode it also takes Variable, Attribute, Action and ActionGroup nodes. For
        /// example, a column under AttributesNode and outside any SDT yields 4 + 14 + 4 = 22 types.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Checked first, so a FiltersNode ancestor takes precedence even if an AttributesNode
            // ancestor also exists.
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
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // Yielded in every case, so group, columns, tabs and separator nodes can always be
            // nested.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside a filters section no commands are offered. Elsewhere eight grid, attribute, SDT
        /// and multiple-selection commands are offered, with new instances created on each
        /// enumeration.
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
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {   
            return 19990;
        }
    }
}
