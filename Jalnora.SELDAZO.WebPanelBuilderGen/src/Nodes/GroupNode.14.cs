/*
 * Defines a designer node for a titled group on a web panel, with Caption, Theme and
 * ResponsiveSizes values kept in the node's property bag. It writes markup in two ways: a classic
 * web form that wraps the attribute sections between begin and end group tags, and an abstract
 * layout whose group control and inner responsive table take their names from the ControlDef
 * templates on the class. The child node types and designer commands it offers depend on whether
 * it sits under a FiltersNode or AttributesNode ancestor. The default and visibility resolvers
 * each answer only for named properties and throw for any other name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Constants;
using Artech.Genexus.Common;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids must match the strings passed to GetControlNameFromId in
    /// GetAbstractWebForm, which resolve to the InternalName and to "MainGroupResponsiveTable_"
    /// plus the InternalName.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
        InternalNameDescription = "ControlName", InternalNameVisible = true,
         CaptionProperties = "Caption"
    )]

    [ControlDef("GroupControl", ControlType_Enum.XmlConstant, ControlVisibilityType_Enum.HiddenOutsideGrid, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.XmlConstant, ControlVisibilityType_Enum.HiddenOutsideGrid, "MainGroupResponsiveTable_{InternalName}", true)]

    public class GroupNode : BaseDesignerNode,
        IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When unset, the value comes from GetDefaultValue("Caption"), which derives it from
        /// InternalName.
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
        [DefaultValue("Group_Tabular")]
        [BaseClassType(BaseClassTypesEnum.DataSelector)]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            // GetClassType can give null, which is why both form generators check Theme before
            // calling ToString.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty and the default by GetDefaultValue, both
        /// keyed on "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region IGetDefaultValue Members

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Shown only when the root WebFormNode uses the WFDefault generator; any other
            // property name here has no resolver and throws.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WFDefault;
            else
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Puts a space wherever a lowercase letter is followed by an uppercase one, so
                    // "orderLineItems" becomes "order Line Items", while runs of capitals such as
                    // "ABC" are left as they are.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            // A null value reports false, telling the caller that no default is available.
            return (value != null);
        }

        #endregion

        #region IGetRowsCell Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Caption is null or empty, so the node always
                // shows some label.
                if (string.IsNullOrEmpty(this.Caption))
                    return base.InternalCaption;
                else
                    return this.Caption;
            }
        }

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder strBuilder = new StringBuilder();

            // A missing Theme becomes an empty class string rather than a null.
            strBuilder.Append(WebForm.BeginGroup(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
            // The sections are appended between BeginGroup and EndGroup, so they end up inside the
            // group; changing the order would place them outside it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref strBuilder, webFormPart);

            strBuilder.Append(WebForm.EndGroup());
            return strBuilder.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"),this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
            // The responsive table is nested inside the group control and sized by
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this,  ref strBuilder, webFormPart);
            strBuilder.Append(WebLayoutHelper.EndGroup());

            return strBuilder.ToString();
        }

        #endregion

        #region GetSupportChildsTypes

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a filters section only these field-level types plus the four shared containers
            // at the end are allowed; the full container list below is skipped.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, attribute-level types are offered in addition to
                // the general containers that follow.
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

                // SDTVariableNode is offered only when the node lies within an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // Every branch ends with these four layout containers, so groups can always nest
            // further groups, columns and tabs.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections the command list is empty; yield break ends
            // the sequence before any command is produced.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
                yield break;

            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromDataProvider();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddSDT();
            yield return new Commands.CommandAddMultipleSelection();
       }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }

    }
}
