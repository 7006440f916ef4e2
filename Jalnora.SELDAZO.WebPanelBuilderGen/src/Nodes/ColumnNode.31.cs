/*
 * Defines the designer node for one column of a web panel form, with its layout properties, its
 * allowed children, its context commands and its output in both form generators. Which properties
 * show depends on the generator chosen on the root `WebFormNode`: classic output uses Align,
 * VerticalAlign, Width and Height, and responsive output uses ResponsiveSizes. Classic generation
 * wraps the attributes-section content in a table cell built from those layout values. Responsive
 * generation instead registers the column's container table as non-deletable on the root node and
 * emits responsive markup for it. The ancestors of the node decide both which child node types it
 * accepts and whether it offers any add commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Others;
using Jalnora.SELDAZO.WebPanelBuilderGen.Others.KBObjectsExtended;
using Jalnora.SELDAZO.WebPanelBuilderGen.Others.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = new string[] { "InternalName" })]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.AlwaysVisible, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        public override string InternalCaption
        {
            get
            {
                // Shows the control name as the caption once one is set, and otherwise falls back
                // to the base caption.
                if (!String.IsNullOrEmpty(InternalName)) { return InternalName; }
                return base.InternalCaption;
            }
        }

        // Whether this property is visible is answered by `IsVisibleProperty`, and its default
        // value is supplied by `GetDefaultValue` under the same property name.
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
        
        // Stored as free text checked by `MeasureValidResolver` rather than as a number, with an
        // empty default, so an unset height reaches `BeginCell` as an empty string.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
        [Category("Size")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
        [Category("Size")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #endregion

        #region Business Methods

        // The four classic layout properties and ResponsiveSizes are shown under opposite
        // conditions, so only one of the two groups is visible at a time. For example, with a
        // Responsive root generator, Height is hidden and ResponsiveSizes is shown. Any other
        // property name throws instead of returning false, so a new property carrying a visibility
        // resolver attribute must be added here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "VerticalAlign":
                case "Width":
                case "Align":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default: throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        // Only ResponsiveSizes has a default. The method reports success only when the helper
        // produced a non-null value, and any other property name throws.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
                default: throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region Generator

        // Builds the classic output in three steps: it opens a cell, appends the
        // attributes-section content to the same builder, and then closes the cell. The cell's
        // Align and VerticalAlign arguments are the enum member names from `Enum.GetName`, so an
        // undefined numeric value would pass null.
        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), this.Width, this.Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref result, webFormPart);
            result.Append(Common.Helpers.WebFormHelper.EndCell());
            return result.ToString();
        }

        // The container control name is derived from the `ColumnContainerTable` id declared in the
        // `ControlDef` attribute on this class. Registering it in `NonDeletableTables` is a side
        // effect of generating output, and it happens again on every call, before the responsive
        // markup is produced.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            string controlName = GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref result, webFormPart);

            return result.ToString();
        }

        #endregion


        #region Virtual Base Methods
        /// <summary>
        /// Override this method to limit the types of children for this node
        /// </summary>
        /// <returns>List of node types supported</returns>
        protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
        {
            // The Filters check comes first, so a column that is inside both a FiltersNode and an
            // AttributesNode gets the filter set. Inside filters the node accepts 8 types: four
            // input types plus the four containers added at the end. Outside both, and not inside
            // an SDT, it accepts 14 general types plus the four containers, 18 in all. Inside
            // attributes it also gains VariableNode, AttributeNode, ActionNode and ComboNode, for
            // 22 types, and 23 when inside an SDT.
            List<Type> supportedTypes = new List<Type>();
            BaseDesignerNode node = this;
            if (node.IsInsideParentType<FiltersNode>())
            {
                supportedTypes.Add(typeof(VariableNode));
                supportedTypes.Add(typeof(ActionNode));
                supportedTypes.Add(typeof(ComboNode));
                supportedTypes.Add(typeof(TextBlockNode));
            }
            else
            {
                if (node.IsInsideParentType<AttributesNode>())
                {
                    supportedTypes.Add(typeof(VariableNode));
                    supportedTypes.Add(typeof(AttributeNode));
                    supportedTypes.Add(typeof(ActionNode));
                    supportedTypes.Add(typeof(ComboNode));
                }

                supportedTypes.Add(typeof(ActionsNode));
                supportedTypes.Add(typeof(AttributesNode));
                supportedTypes.Add(typeof(WebComponentNode));
                supportedTypes.Add(typeof(EmbeddedPageNode));
                supportedTypes.Add(typeof(ImageNode));
                supportedTypes.Add(typeof(TextBlockNode));
                supportedTypes.Add(typeof(GridNode));
                supportedTypes.Add(typeof(LayoutGridNode));
                supportedTypes.Add(typeof(LayoutContentNode));
                supportedTypes.Add(typeof(FreeStyleGridNode));
                supportedTypes.Add(typeof(MultipleSelectionNode));
                supportedTypes.Add(typeof(UserRegionNode));
                supportedTypes.Add(typeof(QueryViewerNode));
                supportedTypes.Add(typeof(WizardMainNode));
                if (CommonHelpers.IsInsideSDT(node))
                    supportedTypes.Add(typeof(SDTVariableNode));
            }
            // The group, columns, tabs and separator containers are accepted in every context,
            // which lets columns nest inside other layout containers.
            supportedTypes.Add(typeof(GroupNode));
            supportedTypes.Add(typeof(ColumnsNode));
            supportedTypes.Add(typeof(TabsNode));
            supportedTypes.Add(typeof(LineSeparatorNode));
            return supportedTypes;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Description of the IGetCommands interface.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Because this is an iterator, the ancestor check runs only when enumeration starts,
            // not when `GetCommands` is called. Inside filters the sequence is empty; elsewhere
            // the eight add commands are produced in this fixed order.
            BaseDesignerNode parent = this;

            if (parent.IsInsideParentType<FiltersNode>())
            { yield break; }

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        #endregion

        // Returns a fixed help page id that does not depend on the node's state or context.
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
