/*
 * Models one column of a web form designer layout and produces its markup. Its alignment, size and
 * responsive-size properties are read from and written to the node's property bag. Which of these
 * properties the designer shows depends on the generator chosen on the root WebFormNode.
 * GetWebForm emits a fixed cell around the contained attributes, while GetAbstractWebForm emits
 * responsive attributes and records the column's container table in the root's NonDeletableTables.
 * The allowed child node types and the commands offered both narrow when the column sits inside a
 * FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Configurable, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode: BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty. For example,
        /// InternalName "Col1" shows as "Col1", and an empty name shows the base caption.
        /// </summary>
        public override string InternalCaption 
        { 
            get 
            {
                if (string.IsNullOrEmpty((string)this.InternalName))
                {
                    return (string)base.InternalCaption;
                }
                return (string)this.InternalName; 
            } 
        }
        
        /// <summary>
        /// Its default comes from GetDefaultValue, and its visibility from IsVisibleProperty. It is
        /// shown only when the root form uses the WebPanel generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")] 
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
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


        /// <summary>
        /// Align, VerticalAlign, Width and Height form the other visibility group. They are shown
        /// only when the generator is not WebPanel, so the designer shows either this group or
        /// ResponsiveSizes, never both.
        /// </summary>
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
        /// Height and Width are free text checked by MeasureValidResolver, and both default to an
        /// empty string.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [Category("Size")]
        public string Height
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


        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [Category("Size")]
        public string Width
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
        
        #endregion

        #region Methods

        /// <summary>
        /// The two cases test the same generator value with opposite results. Any property name not
        /// listed throws WebPanelDesignerException with the name and node path. A property given
        /// the visibility resolver attribute must therefore also be added here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;
                    }
                case "Align":
                case "VerticalAlign":
                case "Width":
                case "Height":
                {
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel;
                }
                default:
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                }
            }

        }

        /// <summary>
        /// Only ResponsiveSizes has a computed default, supplied by the attributes-section helper.
        /// Any other name throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                {
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                }
                default:
                {
                    value = null;
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                }
            }
            // True only when the helper produced a non-null value, so a null default is reported
            // as no default.
            return value != null;
        }

        /// <summary>
        /// Delegates the row and cell layout for this column to the shared helper.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the non-responsive cell in three steps: open a cell, write the contained
        /// attributes, close the cell. The order matters because the attributes must land inside
        /// the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            // Enum.GetName turns the alignment values into their member names, for example a
            // VerticalAlign value into its identifier text. It yields null for a value that is not
            // a defined member.
            html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));

            // The builder is passed by ref, so the helper appends directly between BeginCell and
            // EndCell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);

            html.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return html.ToString();
        }

        /// <summary>
        /// Responsive variant that relies on the table control declared by the ControlDef attribute
        /// on the class, with name pattern "ColumnContainerTable_{InternalName}". That table's name
        /// is registered as non-deletable on the root form before the responsive attributes are
        /// written against it. Each call adds the name again.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder html= new StringBuilder();
            string controlName = null;

            controlName = (string)GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref html, webFormPart);

            return html.ToString();

        }

        #endregion

        #region Tree

        /// <summary>
        /// Inside a FiltersNode, only variables, actions, action groups and text blocks are offered
        /// as content. Otherwise the general content types are offered. The FiltersNode check wins
        /// even if an AttributesNode is also an ancestor.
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
                // Variables, attributes, actions and action groups are added ahead of the general
                // list only when an AttributesNode is an ancestor.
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

                // SDT variables are allowed only when the column lies inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // Layout containers and separators are offered in every branch, including inside
            // filters.
            yield return typeof(GroupNode);

            yield return typeof(ColumnsNode);

            yield return typeof(TabsNode);

            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Inside a FiltersNode, the column offers no commands. yield break ends the sequence
        /// empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
                yield break;

            // Each command is a new instance per enumeration, so callers never share command
            // objects across calls.
            yield return new Commands.CommandAddGridFromTransaction();

            yield return new Commands.CommandAddGridFromDataProvider();

            yield return new Commands.CommandAddGridFromSDT();

            yield return new Commands.CommandAddAttributesFromTransaction();

            yield return new Commands.CommandAddAttributesFromDataProvider();

            yield return new Commands.CommandAddAttributesFromSDT();

            yield return new Commands.CommandAddSDT();

            yield return new Commands.CommandAddMultipleSelection();
        }

        #endregion

        #region Help
        /// <summary>
        /// Fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
        #endregion
    }
}
