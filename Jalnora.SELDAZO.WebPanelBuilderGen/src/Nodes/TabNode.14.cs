/*
 * Represents one tab in a web panel designer tree. Its Description and ResponsiveSizes values live
 * in the node's property bag, and the resolver attributes route default and visibility queries
 * back to GetDefaultValue and IsVisibleProperty. Markup is built by WebFormHelper from this node,
 * in a plain or a responsive form. Which children and commands the tab offers depends on whether
 * it sits under a filters or attributes container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares two hidden controls whose names are built from the node's InternalName;
    /// GetAbstractWebForm looks up the generated name of the "MainTabResponsiveTable" control by
    /// this id.
    /// </summary>
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.BC, ControlVisibilityType_Enum.Hidden, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.BC, ControlVisibilityType_Enum.Hidden, "{InternalName}_TabControl", true)]
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Node Properties

        /// <summary>
        /// Its default comes from GetDefaultValue, which copies InternalName; InternalCaption falls
        /// back to the base caption when this is null or empty.
        /// </summary>
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Whether the property is shown is decided by IsVisibleProperty, and its default by
        /// GetDefaultValue's ResponsiveSizes case.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only "ResponsiveSizes" has a visibility rule; any other property name throws. The
        /// property is shown only when the form's root node uses the GAMExperience generator.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GAMExperience;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    // Returns true even if InternalName is null or empty, so Description always
                    // reports a resolved default.
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                case "ResponsiveSizes":
                    {
                        // The break falls through to the final return, so a null result from the
                        // helper means no default is reported.
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }

                default:
                    // Any property without a default rule is an error rather than a silent miss.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }
        #endregion

        public string[][] GetRowsCells()
        {
            // Passes this node to WebFormHelper, which builds the rows and cells.
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder htmlBlock = new StringBuilder();
            // The helper appends into the builder passed by reference; the method returns whatever
            // it wrote.
            WebFormHelper.GenerateAttributesInFormSection(this, ref htmlBlock, webFormPart);
            return htmlBlock.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder attributesContainer = new StringBuilder();
            // Unlike GetWebForm, this passes the generated name of the responsive table control
            // and the current ResponsiveSizes, so the layout follows the tab's size settings.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref attributesContainer, webFormPart);
            return attributesContainer.ToString();
        }
  
        /// <summary>
        /// The filters check comes first, so a tab with both a filters and an attributes ancestor
        /// gets only the filters set. Under attributes, field-level types are added to the general
        /// set. Outside both, only the general set applies, and SDTVariableNode is added only
        /// inside an SDT.
        /// </summary>
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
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

                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded in every case, after whichever set applied
            // above.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters container the sequence is empty, so no grid or
            // attribute generation commands are offered there.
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
        #region implemented abstract members of BaseDesignerNode
        public override string InternalCaption
        {
            get
            {
                // Shows the user-set title when present, otherwise the base caption.
                if (String.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                else return Description;
            }
        }

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 19978;
        }
        #endregion
    }
}
