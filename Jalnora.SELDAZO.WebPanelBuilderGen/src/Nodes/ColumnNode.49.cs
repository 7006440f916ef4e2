/*
 * Describes a designer column whose form output depends on the generator chosen on the root web
 * form. For non-responsive generation, GetWebForm wraps the column's attribute markup in a table
 * cell built from Align, VerticalAlign, Width and Height. For responsive generation,
 * GetAbstractWebForm registers the column's container table on the root form as non-deletable and
 * emits responsive attributes sized by ResponsiveSizes. IsVisibleProperty uses the same generator
 * check to show only the property set that applies. The allowed child types and the offered
 * commands depend on whether the column sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Text;
using System.IO;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.New, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// Shows InternalName when it is set, and falls back to the base caption when it is null or
        /// empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!String.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                else
                    return base.InternalCaption;               
            }
        }

        /// <summary>
        /// GetDefaultValue below handles this property's name, and IsVisibleProperty shows it only
        /// when the root form uses the responsive generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { base.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Used only by GetWebForm, which turns the enum value into its name for the cell markup.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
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
        /// Stored as free text checked by MeasureValidResolver, defaults to empty, and is passed
        /// unchanged to BeginCell in GetWebForm.
        /// </summary>
        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Height
        {
            get { return base.GetPropertyValue<string>("Height"); }
            set { base.SetPropertyValue("Height", value); }
        }

        [Category("Size")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Width
        {
            get { return base.GetPropertyValue<string>("Width"); }
            set { base.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Assumes the root element of the form part is a WebFormNode. The four cell layout
        /// properties and ResponsiveSizes are shown under opposite generator settings, so exactly
        /// one of the two groups is visible at a time.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Width" || propertyName == "Height")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebPanel;
            }
            if (propertyName == "ResponsiveSizes")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel;
            }
            else
            {
                // Any property name not covered above throws, so a new resolver-tagged property
                // must be added here.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }


        /// <summary>
        /// Returns true only when the helper produced a non-null default. Any other property name
        /// throws rather than returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Delegates entirely to the shared helper, passing this column as the container.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// The order of appends matters: the cell is opened, the helper fills it, and then the cell
        /// is closed, producing one balanced cell per column.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();            
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
            // The builder is passed by ref so the helper appends the attribute markup in place
            // between the cell's start and end.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();                       
            // The id matches the ControlDef attribute on this class. The resolved name is added to
            // the root form's NonDeletableTables on every call before the responsive attributes
            // are generated for it.
            string controlName = (string)this.GetControlNameFromId("ColumnContainerTable");            
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the list of node types that may be added under this column. The list depends on
        /// the column's ancestors.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {            
            // FiltersNode is tested first, so a column that is inside both a FiltersNode and an
            // AttributesNode gets only the filter set.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof (VariableNode);
                yield return typeof (ActionNode);
                yield return typeof (ComboNode);
                yield return typeof (TextBlockNode);
            }
            else
            {
                // Field-level children (variables, attributes, actions, combos) are allowed only
                // when the column is inside an attributes section. Outside one, only the container
                // and content types that follow are allowed.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof (VariableNode);
                    yield return typeof (AttributeNode);
                    yield return typeof (ActionNode);
                    yield return typeof (ComboNode);
                }
                yield return typeof (ActionsNode);
                yield return typeof (AttributesNode);
                yield return typeof (WebComponentNode);
                yield return typeof (EmbeddedPageNode);
                yield return typeof (ImageNode);
                yield return typeof (TextBlockNode);
                yield return typeof (GridNode);
                yield return typeof (LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof (FreeStyleGridNode);
                yield return typeof (MultipleSelectionNode);
                yield return typeof (UserRegionNode);
                yield return typeof (QueryViewerNode);
                yield return typeof (WizardMainNode);
                // SDT variables are offered only when the column sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four layout types are yielded in every case, after either branch.
            yield return typeof (GroupNode);
            yield return typeof (ColumnsNode);
            yield return typeof (TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        /// <summary>
        /// Inside a FiltersNode the enumeration is empty. Otherwise it yields the eight add-content
        /// commands, creating fresh instances each time it is enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType <FiltersNode>())
            {
                IBaseDesignerNodeCommand command;                
                command = new CommandAddGridFromTransaction();
                yield return command;
                command = new CommandAddGridFromDataProvider();
                yield return command;
                command = new CommandAddGridFromSDT();
                yield return command;
                command = new CommandAddAttributesFromTransaction();
                yield return command;
                command = new CommandAddAttributesFromDataProvider();
                yield return command;
                command = new CommandAddAttributesFromSDT();
                yield return command;
                command = new CommandAddSDT();
                yield return command;
                command = new CommandAddMultipleSelection();
                yield return command;
            }
        }

        /// <summary>
        /// Returns a fixed help page id that does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
