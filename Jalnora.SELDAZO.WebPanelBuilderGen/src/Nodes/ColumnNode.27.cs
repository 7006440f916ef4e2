/*
 * Models a column inside a web panel design tree and turns it into web form markup. Its layout
 * values are kept in the node's property bag through GetPropertyValue and SetPropertyValue. The
 * root WebFormNode's generator setting decides which of those values the designer shows: the fixed
 * cell properties or the responsive sizes. GetWebForm wraps the column's content in a cell sized
 * and aligned by the fixed properties. GetAbstractWebForm instead emits responsive attributes for
 * a container table. Which child node types and commands are offered depends on whether the column
 * sits under a filters or attributes section.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Reflection;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;


using LanviRa.Resources;
using LanviRa.Resources.Attributes;

using Jalnora.SELDAZO.Common.Definitions;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable",
                    ControlType_Enum.Table, ControlVisibilityType_Enum.ContainerOnly, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode,
                              IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The caption shown for the node is its internal name when one is set, so a renamed column
        /// is listed by that name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption instead of showing
                // a blank label.
                if (!String.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                else
                {
                    return base.InternalCaption;
                }
            }
        }

        /// <summary>
        /// The default for ResponsiveSizes comes from GetDefaultValue, and its visibility comes
        /// from IsVisibleProperty, which is driven by the root form's generator.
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
        /// Height and Width are free text strings checked by MeasureValidResolver, and both default
        /// to an empty string.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Size")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }


        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Size")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Decides per property whether the designer lists it, based on the root WebFormNode's
        /// WebFormGenerator value. The fixed layout properties and ResponsiveSizes are mutually
        /// exclusive, so exactly one group is visible for a given generator.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Height" ||
                propertyName == "Width" ||
                propertyName == "Align" ||
                propertyName == "VerticalAlign")
            {
                // Height, Width, Align and VerticalAlign are shown for every generator except V2.
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.V2);
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // ResponsiveSizes is shown only under V2, which is the inverse of the rule above.
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2);
            }
            else
            {
                // Any property name other than the five handled here raises a designer exception
                // that carries the property name and the node path.
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default, which is taken from the attributes section
        /// helper. Asking for any other property throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Returns true only when the helper produced a non-null default, so a null result lets
            // the caller keep its own default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }


        /// <summary>
        /// Produces the column markup for the non-responsive form. It opens a cell from the enum
        /// names of Align and VerticalAlign plus the raw Width and Height strings, appends the
        /// child attributes, and then closes the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();
            result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align),
                                                             Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
                                                             this.Width,
                                                             this.Height));

            // The helper appends to the same builder through ref, so the child content lands
            // between BeginCell and EndCell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref result, webFormPart);

            result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return result.ToString();
        }


        /// <summary>
        /// Produces the responsive form of the column, using ResponsiveSizes rather than the fixed
        /// cell properties.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            // Looks up the control name for the ColumnContainerTable id declared in this class's
            // ControlDef attribute. That name is then added to the root form's NonDeletableTables,
            // and this registration happens before any responsive output is generated.
            string colContainerTable = (string)GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(colContainerTable);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(colContainerTable, this.ResponsiveSizes, this, ref result, webFormPart);

            return result.ToString();
        }

        /// <summary>
        /// Lists the node types that may be added under this column. The last four types (group,
        /// columns, tabs and line separator) are allowed in every context.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, only variables, actions, combos and text blocks are added
            // on top of the common four.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, variables, attributes, actions and combos are
                // added before the general content types.
                if (IsInsideParentType<AttributesNode>())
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
                // SDTVariableNode is offered only when the column is nested within an SDT.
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
        /// Offers commands for adding grids, attributes, SDTs and multiple selection. When the
        /// column is inside a filters section, it yields none.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!IsInsideParentType<FiltersNode>())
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

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
