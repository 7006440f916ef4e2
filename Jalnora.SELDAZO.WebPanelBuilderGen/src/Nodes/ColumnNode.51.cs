/*
 * Defines a column node in a web panel designer tree. It exposes layout properties whose
 * visibility depends on which generator the root web form uses, and it emits cell or responsive
 * markup around the content generated for its section. It also decides which child node types and
 * commands are offered, depending on whether the column sits under a filters or attributes node.
 * Property values live in the base node's property bag, keyed by name. Abstract generation also
 * registers the column's container table with the root form as non-deletable before emitting
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Resolvers;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so a column with
            // no control name still shows a caption.
            get { return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName; }
        }

        /// <summary>
        /// The default for this property is produced by GetDefaultValue and its visibility by
        /// IsVisibleProperty. Both handle the name "ResponsiveSizes", so renaming the property
        /// requires updating those switch cases.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            // The string key is the lookup into the property bag, so the getter and setter must
            // use the same key.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { this.SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Width and Height are free-text measures checked by MeasureValidResolver. The empty
        /// default means no size is set.
        /// </summary>
        [Category("Size")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [Category("Size")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The two groups are mutually exclusive. A responsive form shows only ResponsiveSizes,
            // and any other generator shows only Align, Height, VerticalAlign and Width.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "Align":
                case "Height":
                case "VerticalAlign":
                case "Width":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                default:
                    // Any property not listed throws, so a new property carrying a visibility
                    // resolver needs a case here.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only ResponsiveSizes has a computed default. The method reports true only when the
            // helper returned a non-null value, and any other name throws.
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();

            // Align and VerticalAlign are passed by their enum member names, while Width and
            // Height are passed as stored. An empty string therefore reaches the helper unchanged.
            html.Append(WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));

            // The builder is passed by ref so the helper appends the section content between the
            // opening cell from BeginCell and the closing cell from EndCell. Reordering these
            // three calls would break the cell nesting.
            WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);

            html.Append(WebFormHelper.EndCell());

            return html.ToString();
        }
        
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();
            // The id matches the ControlDef attribute on the class, which declares the name
            // pattern ColumnContainerTable_{InternalName}.
            string s_TABLE_NAME_CONTROL_NAME = (string)GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(s_TABLE_NAME_CONTROL_NAME);
            // The table name is registered on the root form before the responsive markup is
            // written, so this method has a side effect on the root even though it only returns a
            // string.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(s_TABLE_NAME_CONTROL_NAME, this.ResponsiveSizes, this, ref html, webFormPart);

            return html.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The filters check comes first, so a column under both a filters node and an
            // attributes node gets the filters list. Inside filters the result is four content
            // types plus the four containers yielded at the end, eight in total.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under attributes (outside filters), the four field-level types come before the
                // general list. Outside both, only the general list and the closing containers are
                // offered.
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
                // SDTVariableNode is added only when the column lies within an SDT. For example,
                // an attributes column outside an SDT offers 4 + 14 + 4 = 22 types.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded on every path.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside filters the sequence is empty. Everywhere else it yields the same eight
            // creation commands, each as a new instance per enumeration.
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
