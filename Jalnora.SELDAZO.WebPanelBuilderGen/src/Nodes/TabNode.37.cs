/*
 * Defines the designer node for one tab: its Description and ResponsiveSizes properties, the
 * methods that supply their defaults and visibility, and the markup it emits. GetDefaultValue and
 * IsVisibleProperty each handle a fixed set of property names and throw WebPanelDesignerException
 * for any other name. GetWebForm and GetAbstractWebForm hand the markup work to WebFormHelper; the
 * second goes through the responsive path with the MainTabResponsiveTable control name and
 * ResponsiveSizes. GetSupportChildsTypes and GetCommands decide what can be added under the tab,
 * and both narrow their answer when the tab sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UIControls;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef entries name the tab's containers by putting the node's InternalName into
    /// each pattern, and the tree caption comes from the Description property.
    /// </summary>
    [NodeDefinitionAttribute("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), CaptionProperties = "Description", InternalNameVisible = false)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
    [ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Always, "{InternalName}_TabControl", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Its default is resolved in GetDefaultValue, which copies InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [System.ComponentModel.Description("Title")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default is resolved in GetDefaultValue and visibility in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Methods

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is visible only when the root web form node uses the Responsive web
            // form generator; under any other generator it is hidden.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

            // Any other property name throws, so a new property that relies on a visibility
            // resolver needs a branch here.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Value starts as null, so the ResponsiveSizes branch reports false when WebFormHelper
            // returns null.
            value = null;
            if (propertyName == "ResponsiveSizes")
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            else if (propertyName == "Description")
            {
                // Description returns true even when InternalName is null or empty, so the default
                // is treated as set in every case.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            // Only the ResponsiveSizes branch reaches this line, because Description returns early
            // and unknown names throw.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            var sbHtml = new StringBuilder();
            // The helper appends the tab's markup into sbHtml, which is passed by ref, and the
            // collected text is returned.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sbHtml, webFormPart);
            return sbHtml.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();
            // The container name comes from the MainTabResponsiveTable ControlDef, so it follows
            // the MaintabResponsiveTable_{InternalName} pattern.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The filter check runs first, so a tab inside both a FiltersNode and an
            // AttributesNode gets only the filter list. In that case eight types come back: these
            // four plus the four yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Field-level children are added only when the tab is inside attributes; all of
                // the container types below follow in either case.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
                    yield return typeof(TextBlockNode);
                }

                // These fourteen types are allowed anywhere outside filters. For example, a tab in
                // attributes that is not inside an SDT yields 5 + 14 + 4 = 23 entries; a tab
                // outside both yields 14 + 4 = 18.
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

                // SDTVariableNode is added on top only inside an SDT, which raises the counts
                // above by one.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout types are allowed in every case, filters included.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // A tab inside attributes or filters offers no commands. Because this is an iterator,
            // the check runs when the caller enumerates, not when GetCommands is called.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
                yield break;

            // Each command returned still gates itself through its own GetStatus against the
            // argument it is given.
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

        #region Overridden Properties

        public override string InternalCaption
        {
            get
            {
                // An empty or null Description falls back to the base caption.
                return (String.IsNullOrEmpty(this.Description)) ? base.InternalCaption : this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }

        #endregion
    }
}
