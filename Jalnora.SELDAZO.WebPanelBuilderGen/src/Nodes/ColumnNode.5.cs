/*
 * Models a column cell in the web panel designer tree and turns it into web form markup. Whether
 * the root WebFormNode uses the Responsive generator decides which layout properties are shown.
 * Width, Height, Align and VerticalAlign show for other generators, and ResponsiveSizes shows only
 * for Responsive. GetWebForm wraps the child content in a cell, while GetAbstractWebForm registers
 * the column's container table on the root and emits responsive attributes. The allowed child
 * types and designer commands depend on whether the column sits under a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Framework.Storage;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Services;
using Jalnora.Core.UI.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialog;
using System.ComponentModel;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = @"InternalName")]
    [ControlDefAttribute("ColumnContainerTable", ControlType_Enum.table, ControlVisibilityType_Enum.ShowControl, "ColumnContainerTable_{InternalName}", true)]    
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
                return (String.IsNullOrEmpty(this.InternalName))
                    ? base.InternalCaption : this.InternalName;
            }
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty when the parent changes, and the default
        /// comes from GetDefaultValue when nodes are added or removed. The property-bag key
        /// "ResponsiveSizes" must match the case labels in both methods.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
        {
            get
            {
                return this.GetPropertyValue<Align_Enum>("Align");
            }
            set
            {
                this.SetPropertyValue("Align", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get
            {
                return this.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
            }
            set
            {
                this.SetPropertyValue("VerticalAlign", value);
            }
        }

        /// <summary>
        /// Checked by MeasureValidResolver and defaults to an empty string. Like Width, it is
        /// passed unchanged to BeginCell in GetWebForm.
        /// </summary>
        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public String Height
        {
            get
            {
                return this.GetPropertyValue<string>("Height");
            }

            set
            {
                this.SetPropertyValue("Height", value);
            }
        }
        
        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]        
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public String Width
        {
            get
            {
                return this.GetPropertyValue<string>("Width");
            }
            set
            {
                this.SetPropertyValue("Width", value);
            }
        }

        /// <summary>
        /// The two case groups are exact opposites, so for any generator either the four classic
        /// properties or ResponsiveSizes are visible, never both. Any other property name throws. A
        /// new property that carries the visible resolver attribute therefore needs its own case
        /// here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                case "Align":
                case "VerticalAlign":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));    
            }
        }

        /// <summary>
        /// value starts as null, so the method reports success only when the helper returns a
        /// non-null default. ResponsiveSizes is the only property handled, and any other name
        /// throws before the return.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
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
        /// Delegates entirely to WebFormHelper, passing this node as the source of the row and cell
        /// layout.
        /// </summary>
        public String[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the markup used by non-responsive forms. The steps must stay in this order: the
        /// cell is opened, the children are written into it, and then it is closed. Moving EndCell
        /// earlier would leave the child content outside the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder auxWebForm = new StringBuilder();

            // The enum values are turned into their member names before being passed. An empty
            // Width or Height reaches BeginCell as an empty string.
            auxWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
                    this.Width, this.Height));

            WebFormHelper.GenerateAttributesInFormSection(this, ref auxWebForm, webFormPart);

            auxWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return auxWebForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder auxWebForm = new StringBuilder();
            
            // The id matches the ControlDefAttribute on the class, whose name pattern is
            // "ColumnContainerTable_{InternalName}". Each call also adds that name to the root's
            // NonDeletableTables as a side effect.
            string tableName = this.GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            
            // Uses the container table name found above together with ResponsiveSizes and appends
            // the result to auxWebForm by reference.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, this.ResponsiveSizes, this, ref auxWebForm, webFormPart);
            
            return auxWebForm.ToString();
        }

        /// <summary>
        /// Allowed child types come in three tiers. The FiltersNode check comes first, so a column
        /// inside both a FiltersNode and an AttributesNode gets only the filter set. Outside
        /// filters, attribute-level types are added when inside an AttributesNode, followed by the
        /// general content types.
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

                // SDTVariableNode is offered only when CommonHelpers finds this node inside an SDT
                // context.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container and separator types are yielded in every case, including inside
            // filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Yields no commands inside a FiltersNode. Otherwise it creates eight new command
        /// instances on each enumeration, covering grids, attributes, SDT and multiple selection.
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
        /// Returns a fixed help page id for column nodes.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
