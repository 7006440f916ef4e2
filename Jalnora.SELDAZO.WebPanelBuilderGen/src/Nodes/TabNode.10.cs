/*
 * Defines the designer tree node for a single tab in a web panel layout. Its two editable
 * properties, Description and ResponsiveSizes, are kept in the node's property bag, and their
 * defaults and visibility come from the resolver methods in this class. When the form is
 * generated, the markup itself is produced by WebFormHelper. The node decides which child node
 * types it accepts and which commands it offers by checking whether it sits under an
 * AttributesNode or a FiltersNode.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects.Base;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts;
using MeX = Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using LanviRa.Resources;
using LanviRa.Resources.VisualStudio.Icons;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids declared here are what GetControlNameFromId looks up, so renaming
    /// "MainTabResponsiveTable" would break GetAbstractWebForm.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons),
        InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Empty, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Node properties

        #region Description

        /// <summary>
        /// When no value is stored, GetDefaultValue supplies the node's InternalName, and
        /// InternalCaption then shows this text.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }
        #endregion

        #region ResponsiveSizes

        /// <summary>
        /// IsVisibleProperty shows this only for the GX_NSE generator, and GetDefaultValue computes
        /// its default through WebFormHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public MeX.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<MeX.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #endregion

        #region IBaseDesignerNodeVisibleProperty

        /// <summary>
        /// Only ResponsiveSizes is handled, so any other property name throws. A visibility
        /// resolver added to another property needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The decision depends on the form's root node and not on this tab, so it is the
                // same for every tab in the form.
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX_NSE;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion

        #region IBaseDesignerNodeDefaultProperty

        /// <summary>
        /// A true result means value holds a usable default. Unknown property names throw rather
        /// than return false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Description")
            {
                // The name is read from the supplied property bag, so the default follows
                // whichever bag the caller passes in.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }

            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // If the helper finds no default, this returns false with value left null.
                return value != null;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        #region IGetRowsCells

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// The whole regular form output is written by the helper into the builder. If the helper
        /// writes nothing, the result is an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);


            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The abstract form is wrapped in the responsive table control named by the
            // MainTabResponsiveTable id, using this tab's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

            return sb.ToString();
        }
        #endregion

        #region Support Childs


        /// <summary>
        /// Which child types are allowed depends on the tab's ancestors. Under a FiltersNode, four
        /// leaf types plus the four containers at the end are allowed. Otherwise the general list
        /// is used, and the attribute-level types are added first when the tab is inside an
        /// AttributesNode.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // These five types are added in front of the general list below, not in place of
                // it.
                if (IsInsideParentType<AttributesNode>())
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
                // SDTVariableNode is offered only when the tab sits within an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container types are yielded in every branch, so a tab can always hold
            // groups, columns, nested tabs and separators.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        #region IGetCommands Members

        /// <summary>
        /// No commands are offered inside an AttributesNode or a FiltersNode. Elsewhere there are
        /// eight commands, and each enumeration creates new command instances.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

        #region Internal Caption

        public override string InternalCaption
        {
            get
            {
                // A null or empty Description falls back to the base caption, so the tab never
                // shows a blank caption.
                if (string.IsNullOrEmpty(Description))
                {
                    return base.InternalCaption;
                }

                return Description;
            }
        }
        #endregion

        #region GetHelpPageId
        /// <summary>
        /// Gets the help page ID.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }
        #endregion
    }
}
