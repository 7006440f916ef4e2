/*
 * Represents a column in the designer tree and builds its web form markup in one of two ways,
 * chosen by the WebFormGenerator setting of the root WebFormNode. The classic path wraps the
 * output of a WebFormHelper call in a cell sized and aligned by this node's properties. The
 * abstract path registers the column's container table with the root as non-deletable, then emits
 * responsive markup keyed by that table name. The same root setting decides which layout
 * properties are visible. Which children may be added, and which commands are offered, depend on
 * whether the column sits under a filters or an attributes section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Column", false,
        "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                // An unnamed column falls back to the base caption, so the tree never shows an
                // empty label.
                if (string.IsNullOrEmpty(InternalName)) 
                {
                    return base.InternalCaption;
                }

                return InternalName;
            }
        }

        /// <summary>
        /// The default value is resolved by GetDefaultValue below, and visibility by
        /// IsVisibleProperty, which shows this property only for abstract web forms.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        public Align_Enum Align
        {
            get { return GetPropertyValue<Align_Enum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        public VerticalAlign_Enum VerticalAlign
        {
            get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
            set { SetPropertyValue("VerticalAlign", value); }
        }

        /// <summary>
        /// Free-text size values, checked by MeasureValidResolver; the empty default is passed to
        /// the cell opening unchanged.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #region INodeIsVisibleProperty Members
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The four classic layout properties and ResponsiveSizes have opposite visibility
            // rules, so for a given root exactly one of the two groups is shown.
            if (propertyName == "Align"
                || propertyName == "VerticalAlign"
                || propertyName == "Height"
                || propertyName == "Width")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;    
            }
            if (propertyName == "ResponsiveSizes")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
            }
            // Any other property name reaching this resolver is reported as an error instead of
            // defaulting to visible.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion

        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The out parameter must be assigned before either the return or the throw below.
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // A null result from the helper is reported as "no default" by returning false.
                return value != null;
            }

            // Only ResponsiveSizes declares a default resolver here, so any other name is treated
            // as an error.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            // Alignment enums are passed by their member names as strings, while Width and Height
            // go through as stored, including an empty string when unset.
            webForm.Append(String.Concat(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height)));
            // The helper appends to the same builder through ref, between BeginCell and EndCell,
            // so its output lands inside this column's cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return webForm.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            // The id matches the ControlDef on this class, whose name pattern is
            // ColumnContainerTable_{InternalName}. The resulting name is added to the root's
            // NonDeletableTables before the markup is generated.
            string gridTable = this.GetControlNameFromId("ColumnContainerTable");

            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(gridTable);

            // The responsive output is tied to the container table name and this node's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(gridTable, ResponsiveSizes, this, ref webForm, webFormPart);

            return webForm.ToString();
        }
        #endregion

        #region BaseDesignerNode Members
        /// <summary>
        /// The filters check runs first, so a column under both a FiltersNode and an AttributesNode
        /// gets the filters list. Counted per branch: under filters there are 4 types plus the 4
        /// container types at the end, for 8 in total. Under attributes the count is 4 + 14 + 4 =
        /// 22. Elsewhere it is 14 + 4 = 18. Being inside an SDT adds SDTVariableNode to either
        /// non-filter case.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Field-level types are only allowed when the column is inside an attributes
                // section, and they are yielded ahead of the general list.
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

                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded in every branch, so any column can nest
            // groups, columns, tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Columns inside a filters section offer no commands. Otherwise the same eight add
        /// commands are offered, created as new instances on each enumeration.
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
        /// A fixed help page id that does not depend on the node's state or position.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
}
