/*
 * Represents a column in a web panel layout and renders it to web form markup in one of two ways,
 * chosen by the root WebFormNode's generator. The classic path, GetWebForm, emits a cell using
 * Align, VerticalAlign, Width and Height. The responsive path, GetAbstractWebForm, uses
 * ResponsiveSizes instead. IsVisibleProperty hides whichever property set the current generator
 * does not use, so a designer shows only one set. GetSupportChildsTypes limits which child nodes a
 * column may hold, depending on its ancestors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Collections;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Repeated;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ColumnContainerTable", ControlType_Enum.AttributesSection, ControlVisibilityType_Enum.GenerateControlWhenEmptyContent, "{InternalName}", true,
        new string[] { "ColumnContainerTable_{InternalName}" })]
    [NodeDefinition("Column", false, "Column",
        InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        // Falls back to the base caption when InternalName is null or empty, so an unnamed column
        // still shows a caption.
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }
        #region Properties
        /// <summary>
        /// Returns/sets the ResponsiveSizes.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            // Values live in the node's property bag under string keys, and these keys must match
            // the names that IsVisibleProperty and GetDefaultValue switch on.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public Align_Enum Align
        {
            get
            {
                return GetPropertyValue<Align_Enum>("Align");
            }
            set
            {
                SetPropertyValue("Align", value);
            }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public VerticalAlign_Enum VerticalAlign
        {
            get
            {
                return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
            }
            set
            {
                SetPropertyValue("VerticalAlign", value);
            }
        }

        // Stored as free text checked by MeasureValidResolver; the empty-string default leaves the
        // size unset.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("Size")]
        [DefaultValue("")]
        public string Height
        {
            get
            {
                return GetPropertyValue<string>("Height");
            }
            set
            {
                SetPropertyValue("Height", value);
            }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("Size")]
        [DefaultValue("")]
        public string Width
        {
            get
            {
                return GetPropertyValue<string>("Width");
            }
            set
            {
                SetPropertyValue("Width", value);
            }
        }
        #endregion

        // Align, VerticalAlign, Width and Height are visible only when the root generator is not
        // WebPanelResponsive, and ResponsiveSizes only when it is, so the two sets never show
        // together.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Width":
                case "Height":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanelResponsive;
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanelResponsive;
                default:
                    // Any property name not listed above is an error rather than being treated as
                    // visible.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Only ResponsiveSizes has a computed default, which is taken from the attributes-section
        // helper; the method returns true only when that helper yields a non-null value.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    // Any other name throws, so callers must ask only about ResponsiveSizes.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        #region IWebFormGenerator Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The enum values are passed by name, so for example an Align value becomes its
            // identifier string in the cell markup.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));

            // This line must stay between BeginCell and EndCell, because the attribute markup is
            // nested inside the cell they open and close.
            WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The id matches the "ColumnContainerTable" control declared in the ControlDef
            // attribute on this class.
            string deletableTable = this.GetControlNameFromId("ColumnContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(deletableTable);

            // The table name is added to the root's NonDeletableTables before the responsive
            // markup is generated; the builder is then filled through the ref parameter.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(deletableTable, this.ResponsiveSizes, this, ref sb, webFormPart);

            return sb.ToString();
        }

        #endregion

        #region INode Members

        // Child types are produced lazily. The FiltersNode check comes first, so a column under
        // both a FiltersNode and an AttributesNode gets the filter set. Under filters only, eight
        // types are yielded, four here and the four layout types at the end.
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
                // Under an AttributesNode but not a FiltersNode, and outside an SDT, the count is
                // 4 + 14 + 4 = 22 types; TextBlockNode appears in both branches.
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
                // SDTVariableNode is allowed only when the column sits inside an SDT.
                if (SDTHandlingHelper.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout containers are yielded in every case, whatever the ancestors.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
