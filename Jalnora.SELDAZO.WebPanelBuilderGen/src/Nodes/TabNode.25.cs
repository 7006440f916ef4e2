/*
 * A designer node for one tab in a web panel layout tree. It keeps its Description and
 * ResponsiveSizes values in the node's property bag and answers default-value and visibility
 * queries for them. Form markup comes from WebFormHelper, using either the plain or the responsive
 * attribute layout. Which child node types and add commands it offers depends on whether it sits
 * inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm passes the MainTabResponsiveTable id to GetControlNameFromId, so renaming
    /// that ControlDef requires changing that call too.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.UniqueControl, ControlVisibilityType_Enum.DesignAndRun, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.UniqueControl, ControlVisibilityType_Enum.DesignAndRun, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {        
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]       
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule: it is visible only when the root element's
        /// generator is WebPanelResponsive. Any other property name throws, so a new property with
        /// a visible resolver needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The cast assumes the designer root is a WebFormNode; any other root type makes
                // it throw.
                return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanelResponsive;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Each supported property gets its own branch, and an unknown name throws rather than
        /// returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // Description defaults to the InternalName read from the given bag, not from this
                // node. It reports true even when that value is null.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch does not return, so it falls through to the null check below.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Reached only from the ResponsiveSizes branch. It reports a default only when the
            // helper produced a non-null value.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region IAbstractWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder generatedCode = new StringBuilder();

            // Each call starts from an empty builder that the helper appends to by reference, so
            // output never carries over between calls.
            WebFormHelper.GenerateAttributesInFormSection(this, ref generatedCode, webFormPart);

            return generatedCode.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder generatedCode = new StringBuilder();

            // The responsive variant also passes the resolved table control name and this node's
            // current ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref generatedCode, webFormPart);

            return generatedCode.ToString();
        }

        #endregion

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {            
            // The FiltersNode check comes first, so a tab nested under both a FiltersNode and an
            // AttributesNode offers only the filter set plus the four container types at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, the field-level types are offered in addition to the
                // general list below. For example, TextBlockNode is yielded both here and in the
                // general list.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
                    yield return typeof(TextBlockNode);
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

                // SDTVariableNode is offered only when this tab lies within an SDT structure.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container types are yielded in every case, including inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside either section the sequence is empty, so the grid and attribute generation
            // commands are offered only at the general layout level.
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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

        #region Abstract Methods

        public override string InternalCaption
        {
            get
            {
                // Null and empty descriptions both fall back to the base caption, so clearing the
                // title never shows a blank caption.
                if (string.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;

                return Description;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a fixed id whatever the node's state or position.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }

        #endregion
    }
}
