/*
 * Defines a column in a web panel layout whose editable properties depend on the root web form's
 * generator setting. Width, Height, Align and VerticalAlign are shown only when that generator is
 * not WebFormGen_ColumnContainerTable, and ResponsiveSizes only when it is. GetWebForm wraps the
 * column's attributes section in a cell built from the alignment and size values.
 * GetAbstractWebForm resolves the column's container table name, records it in the root node's
 * NonDeletableTables, and emits responsive attributes for it. GetSupportChildsTypes decides which
 * child nodes are allowed from the column's ancestors.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using WebFormPartElement = Artech.Genexus.Common.Parts.WebFormPart.WebFormPartElement;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ColumnContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleAtDesignTime, "{InternalName}",
        true, new string[] { "ColumnContainerTable_{InternalName}" })]
    [NodeDefinition("Column", false, "Column", InternalNameVisible = true, InternalNameDescription = "ControlName",
            CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // column still shows a caption.
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        // The visible and default resolver attributes tie this property to the ResponsiveSizes
        // cases of IsVisibleProperty and GetDefaultValue below.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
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

        // Free-form measure string checked by MeasureValidResolver; the empty default is passed
        // unchanged to BeginCell.
        [System.ComponentModel.Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [System.ComponentModel.Category("Size")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #region ...Methods...

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Starts false, but every handled case overwrites it, and unhandled names throw
            // instead of returning it.
            bool visible = false;

            switch (propertyName)
            {
                #region ...cases...
                case "VerticalAlign":
                case "Align":
                case "Width":
                case "Height":
                    {
                        // These four properties are the exact complement of ResponsiveSizes; for
                        // example, with WebFormGen_ColumnContainerTable selected, Width is hidden
                        // and ResponsiveSizes is shown.
                        WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                        visible = webForm.WebFormGenerator != WebFormGenerators_Enum.WebFormGen_ColumnContainerTable;
                        break;
                    }

                case "ResponsiveSizes":
                    {
                        WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                        visible = webForm.WebFormGenerator == WebFormGenerators_Enum.WebFormGen_ColumnContainerTable;
                        break;
                    }
                #endregion cases...
                default:
                    // Any property name routed here without a case throws, so a property given a
                    // visible resolver must also get a case in this switch.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }

            return visible;
        }
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Null is the "no default" marker checked by the return statement.
            value = null;

            switch (propertyName)
            {
                #region ...cases...

                case "ResponsiveSizes":
                    {
                        // The default is computed from this node by the helper, so it can differ
                        // with the node's position in the form.
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                #endregion cases...

                default:
                    // Unknown names throw rather than returning false, so false is returned only
                    // when a known case yields null.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbSource = new StringBuilder();
            // Enum.GetName turns Align_Enum.Center into "Center" and VerticalAlign_Enum.Top into
            // "Top"; those names and the raw Width and Height strings open the cell.
            sbSource.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), this.Width, this.Height));

            // Runs between BeginCell and EndCell so the generated attributes land inside the cell
            // markup.
            WebFormHelper.GenerateAttributesInFormSection(this, sbSource, webFormPart);

            sbSource.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return sbSource.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder abstractWfSb = new StringBuilder();
            // The id matches the ControlDef on this class, whose control name follows
            // "ColumnContainerTable_{InternalName}". The resolved name is added to the root node's
            // NonDeletableTables so it is kept.
            string currentContainerTable = (string)GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(currentContainerTable);

            // The builder goes by ref; the helper appends the responsive markup for the container
            // table using this column's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(currentContainerTable, this.ResponsiveSizes, this, ref abstractWfSb, webFormPart);

            return abstractWfSb.ToString();
        }

        #endregion ...Methods...

        #region ...Enumerators...

        // Member names are used as text by GetWebForm, so renaming a member changes the generated
        // alignment value.
        public enum Align_Enum
        {
            Left,
            Center,
            Right,
            Justify,
        }

        public enum VerticalAlign_Enum
        {
            Middle,
            Top,
            Bottom,
        }

        #endregion ...Enumerators...

        #region ...Overrides...

        // Group, Columns, Tabs and LineSeparator children are yielded in every case; the earlier
        // yields depend on the enclosing nodes.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Checked first, so when this succeeds the Attributes check and the general child list
            // are never reached.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an Attributes ancestor, attribute and variable editing children are added
                // ahead of the general list.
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

                // SDT variable children are only offered when the column sits inside an SDT.
                if (SDTHandlingHelper.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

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
