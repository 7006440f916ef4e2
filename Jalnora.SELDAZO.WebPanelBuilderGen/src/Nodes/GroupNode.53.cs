/*
 * Defines a designer node for a titled group box in a web panel layout, whose Caption, Theme and
 * ResponsiveSizes values live in the node's property bag. The designer calls GetDefaultValue and
 * IsVisibleProperty to fill in and show or hide those properties. GetWebForm and
 * GetAbstractWebForm each write an opening group tag, let WebFormHelper append the group's
 * contents into the same builder, then close the tag. Which child node types and which commands
 * are offered depends on whether the group sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm passes these two control ids to GetControlNameFromId; both name templates
    /// embed the node's {InternalName}.
    /// </summary>
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.OpenHTMLTag, ControlVisibilityType_Enum.WhenNotEmpty, "MainGroupResponsiveTable_{InternalName}", true)]
    [ControlDef("GroupControl", ControlType_Enum.OpenHTMLTag, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(
        "Group",
        false,
        typeof(LanviRa.Resources.Icons),
        "Group",
        InternalNameDescription = "ControlName",
        InternalNameVisible = true,
        CaptionProperties = "Caption")]
    public class GroupNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Public Properties

        /// <summary>
        /// When unset, the default comes from GetDefaultValue, which splits the internal name at
        /// camel-case boundaries.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WebPanel)]
        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Read through GetClassType and cast, while the setter writes the same "Theme" key as
            // any other property.
            get { return (ClassType)(GetClassType(this, "Theme")); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Both visibility and default are answered by this class: IsVisibleProperty and
        /// GetDefaultValue each handle "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only "ResponsiveSizes" has a visibility rule; any other property name throws
        /// WebPanelDesignerException naming the property and node path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                    // Responsive sizes only matter to the WorkWithForWeb generator, so the
                    // property is shown only when the root form uses it.
                    return webFormNode.WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced; unknown property names throw
        /// rather than returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space between a lowercase letter and a following uppercase one,
                    // e.g. "CustomerName" becomes "Customer Name", while "URLPath" has no
                    // lowercase-uppercase pair and stays unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Falls back to the base caption when Caption is null or empty, so an untitled group still
        /// shows a label in the designer tree.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Caption))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.Caption;
                }
            }
        }
        #endregion

        #region WebFormGeneration

        /// <summary>
        /// Produces the classic form markup; a null Theme is written as an empty class name instead
        /// of failing.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = null;
            sb = new StringBuilder();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, Theme?.ToString() ?? string.Empty, Caption));
            // The builder is passed by ref so the helper appends the group's contents between
            // BeginGroup and EndGroup; reordering these calls would put the contents outside the
            // group.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

            return sb.ToString();
        }

        /// <summary>
        /// Responsive variant: control names come from the ControlDef ids declared on the class,
        /// and the inner responsive table receives this node's ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = null;

            sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme?.ToString() ?? string.Empty, Caption));

            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes,this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        #endregion

        #region Support Childs

        /// <summary>
        /// The filters check comes first, so a group under a FiltersNode gets only the short filter
        /// set even if an AttributesNode is also an ancestor.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, field-level node types are allowed in addition to
                // the general layout types that follow.
                if (IsInsideParentType<AttributesNode>())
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
                // SDT variable nodes are offered only when this group lies within an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // Every branch reaches these container types, so groups, columns, tabs and separators
            // can always be nested in a group.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
            yield break;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Inside attributes or filters sections no commands are offered; elsewhere the eight grid,
        /// attribute, SDT and multiple-selection commands are returned in this order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
            yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
            yield break;
        }

        #endregion

        #region IHelpEnabledNode Members
        /// <summary>
        /// Returns a fixed help page id used for this node's help topic.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
        #endregion
    }
}
