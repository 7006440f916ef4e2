/*
 * Defines a column in a web panel designer tree and the markup it generates. Its sizing and
 * alignment properties are shown or hidden according to the root web form's generator: classic
 * forms use Width, Height, Align and VerticalAlign, while responsive forms use ResponsiveSizes.
 * GetWebForm wraps the attribute section in a table cell for classic output. GetAbstractWebForm
 * emits responsive attributes for the column's container table and records that table on the root
 * node. Which child nodes and commands are offered depends on whether the column sits under a
 * FiltersNode, an AttributesNode or an SDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;

using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Common;
using Artech.Common.Diagnostics;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control id "ColumnContainerTable" declared here is the one GetAbstractWebForm looks up
    /// to get the concrete table name.
    /// </summary>
    [ControlDef("ColumnContainerTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.VisibleAtDesignTime, "ColumnContainerTable_{InternalName}", true)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed column
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption { get { return string.IsNullOrEmpty((string)InternalName) ? (string)base.InternalCaption : (string)InternalName; } }

        /// <summary>
        /// Whether Height is shown is decided by IsVisibleProperty, and MeasureValidResolver checks
        /// its value.
        /// </summary>
        [DefaultValue("")]
        [Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }

        [DefaultValue("")]
        [Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Align_Enum Align { get { return GetPropertyValue<Align_Enum>("Align"); } set { SetPropertyValue("Align", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign { get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); } set { SetPropertyValue("VerticalAlign", value); } }


        /// <summary>
        /// Both visibility and default come from this node, through IsVisibleProperty and
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

        /// <summary>
        /// Each case either returns or throws, so the loop body runs only once. The four classic
        /// properties and ResponsiveSizes are mutually exclusive: exactly one group is visible for
        /// a given root generator.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            while (true)
            {
                switch (propertyName)
                {
                    case "Width":
                    case "Height":
                    case "Align":
                    case "VerticalAlign":
                        // The root element is cast directly, so this throws an
                        // InvalidCastException if the root is not a WebFormNode.
                        return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                    case "ResponsiveSizes":
                        return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                    default:
                        // A property name with no case here throws rather than defaulting to
                        // visible, and the message includes the node path.
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                }
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a resolver. The method returns true only when the helper
        /// produces a non-null value for this node.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            while (true)
            {
                switch (propertyName)
                {
                    case "ResponsiveSizes":
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        return value != null;
                }

                // The out parameter must be assigned before the exception leaves the method.
                value = null;
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// The order matters: the cell is opened with the enum names of Align and VerticalAlign and
        /// the raw Width and Height strings, then the attribute section is appended into the same
        /// builder, and only then is the cell closed.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            while (true)
            {
                StringBuilder stringBuilder = new StringBuilder();
                
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), Width, Height));
                
                // The builder is passed by ref so the helper appends directly into the cell's
                // content.
                WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
                
                stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
                
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Produces responsive output only; the classic alignment and size properties are not used
        /// here.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string tableName = (string)GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            StringBuilder stringBuilder = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref stringBuilder, webFormPart);
            return stringBuilder.ToString();
        }


        /// <summary>
        /// The allowed types form layers. Under a FiltersNode the column allows its four filter
        /// types plus the four structural types at the end, eight in all. Otherwise it allows the
        /// general list, preceded by attribute-specific types when inside an AttributesNode.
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
                    // TextBlockNode is already in the general list, so the types added here are
                    // only those not offered elsewhere.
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
                // SDTVariableNode is offered only when the column lies inside an SDT.
                bool internalContainerInSDT = CommonHelpers.IsInsideSDT(this);
                if (internalContainerInSDT)
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container and separator types are allowed in every context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }


        /// <summary>
        /// Inside a FiltersNode this yields an empty sequence, so no grid or attribute creation
        /// commands are offered there.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<FiltersNode>())
            {
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
            }
        }

        /// <summary>
        /// A fixed help page id for the column node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }

    }
}
