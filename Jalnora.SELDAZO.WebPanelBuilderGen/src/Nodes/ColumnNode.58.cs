/*
 * Defines the designer node for one column of a web panel form. Its layout properties are read
 * from and written to the node's property bag. Which of them the designer shows depends on whether
 * the root WebFormNode uses the Auto generator: fixed-layout settings appear otherwise, and
 * responsive sizes appear only under Auto. GetWebForm emits a table cell wrapping the column's
 * attribute markup, while GetAbstractWebForm registers a container table and emits responsive
 * markup. Allowed child types and commands narrow when the column sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.NodeCommands;
using Jalnora.SELDAZO.WebPanelBuilderGen.DDMs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnContainerTable", ControlType_Enum.Complex, ControlVisibilityType_Enum.Composite, "ColumnContainerTable_{InternalName}", true)]
    public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed
                // column still shows a label.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        /// <summary>
        /// The default comes from GetDefaultValue when the node is added or removed, and visibility
        /// is rechecked through IsVisibleProperty when the parent changes.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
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

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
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

        /// <summary>
        /// Values are checked by MeasureValidResolver, and an empty string is the declared default.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        [System.ComponentModel.DefaultValue("")]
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

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Size")]
        [System.ComponentModel.DefaultValue("")]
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

        /// <summary>
        /// The two property groups exclude each other: under the Auto generator only
        /// ResponsiveSizes is visible, otherwise only Align, VerticalAlign, Width and Height.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                case "VerticalAlign":
                case "Width":
                case "Height":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Auto;

                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Auto;

                // Any property name not listed here throws, so a new property carrying a visible
                // resolver attribute needs a case added.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Only ResponsiveSizes has a default resolver, and every other name throws. The return
        /// value is true only when the helper produced a non-null value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // An out parameter must be assigned on every path, and starting at null makes the
            // method return false if the helper yields nothing.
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

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Emits the non-responsive form: cell opening markup built from the alignment enum names
        /// and the raw Width and Height strings, then the attributes, then the cell close.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = null;
            webForm = new StringBuilder();
            // The enums are passed as their member names, for example Align's current member name
            // rather than its numeric value.
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
            // The builder is passed by ref so the helper appends into the same buffer, between
            // BeginCell and EndCell, keeping the cell well formed.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
            return webForm.ToString();
        }

        /// <summary>
        /// Produces the responsive form used under the Auto generator. The id matches the
        /// ColumnContainerTable control declared in the ControlDef attribute on this class.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();
            // The container name is added to the root node's NonDeletableTables before markup is
            // generated, and the same name is then passed to the responsive helper.
            string container = GetControlNameFromId("ColumnContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(container);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(container, ResponsiveSizes, this, ref webForm, webFormPart);
            return webForm.ToString();
        }

        /// <summary>
        /// FiltersNode is tested first, so a column inside both a filters and an attributes section
        /// gets the restricted filter list. The last four types are allowed in every case.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                // Inside filters only these four leaf controls are allowed, plus the shared layout
                // types below.
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section these field-level controls are offered in addition
                // to the general list that follows.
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
                // SDTVariableNode is offered only when the column lies within an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Columns inside filters offer no commands at all. Elsewhere the eight commands are
        /// yielded as new instances on each enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<FiltersNode>())
                yield break;
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        public override int GetHelpPageId()
        {
            // The id is a fixed value, so every column node opens the same help page.
            return 19990;
        }
    }
}
