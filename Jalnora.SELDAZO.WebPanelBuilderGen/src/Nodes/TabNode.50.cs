/*
 * Represents a tab page in the web panel designer, with a title and responsive sizes stored as
 * property-bag values. It supplies defaults and visibility for those properties. It limits which
 * child node types and commands are offered, based on the enclosing Filters, Attributes or SDT
 * context. It renders its content into web form markup through WebFormHelper, as a classic layout
 * or a responsive one for the Abstract generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.ComponentModel;

using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Comparers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Architecture.UI.Forms;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The {InternalName} token in each control name pattern ties the generated control names to
    /// this node; GetAbstractWebForm looks up the MainTabResponsiveTable control by that id.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.IfNotEmpty, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.IfNotEmpty, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
    {
        /// <summary>
        /// The default is supplied by GetDefaultValue, so an untitled tab shows its InternalName as
        /// its title.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition, Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }
 
        /// <summary>
        /// Visibility comes from IsVisibleProperty and the default from GetDefaultValue, so the
        /// property only appears when the form uses the Abstract generator.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes            
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        
        
        
        #region IPropertyVisibleHelper Members
        /// <summary>
        /// Only ResponsiveSizes has a branch here; giving another property a visible-resolver
        /// attribute without adding a branch makes this throw WebPanelDesignerException with the
        /// property name and node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            
        }
       #endregion
        
        #region INodeGetDefaultValue Members
        /// <summary>
        /// Description reports true even when InternalName is null, while ResponsiveSizes reports
        /// true only if the helper produced a value; any other property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            // Reached only by the ResponsiveSizes branch, since the Description branch returns
            // early and other names throw.
            return (value != null);
        }
        #endregion

        #region IRowsCells Members
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        
        #region IWebFormGenerator Members
        /// <summary>
        /// Classic (non-responsive) output: the helper appends this tab's content to the builder
        /// passed by reference, and the accumulated text is returned.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webform = new StringBuilder();
            WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);
            return webform.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webform = new StringBuilder();
            // Responsive output wraps the content in the control registered under the
            // MainTabResponsiveTable id and sizes it with this tab's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webform, webFormPart);
            return webform.ToString();
        }
        #endregion


        /// <summary>
        /// Allowed child types depend on ancestors. Inside a FiltersNode, only the four input-like
        /// types and the four layout containers at the end are allowed. Otherwise the general
        /// content list is returned; an AttributesNode ancestor adds field-level types in front of
        /// it, and an SDT ancestor adds SDTVariableNode.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
        {
            // Filters is tested first, so a tab under both a FiltersNode and an AttributesNode
            // gets the filters list.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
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
            // These layout containers are yielded in every context, after whichever branch ran.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #region IGetCommands Members
        /// <summary>
        /// Inside an Attributes or Filters section the tab offers no commands; elsewhere it offers
        /// the eight commands for adding grids, attribute sets, SDTs and multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>())
                yield break;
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
        #endregion

        public override string InternalCaption
        {
            get
            {
                // An unset or empty title falls back to the base caption; otherwise the title is
                // the caption.
                if (string.IsNullOrEmpty(this.Description))
                    return base.InternalCaption;
                else
                    return Description;
            }
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19978;
        }
    }
}
