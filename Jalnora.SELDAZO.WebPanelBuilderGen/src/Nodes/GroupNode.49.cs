/*
 * Represents a group of controls in a web panel designer and turns it into form markup. Caption,
 * Theme and ResponsiveSizes are kept in the node's property bag through the get and set accessors,
 * and GetDefaultValue and IsVisibleProperty supply their defaults and visibility. GetWebForm and
 * GetAbstractWebForm each write a begin-group string, let WebFormHelper append the group's content
 * into the same builder, and then close the group. Which child node types and commands the group
 * offers depends on whether it sits under a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Images;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interface;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesFilters;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XmlHelper;
using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.ControlGenerator;
using Artech.Common.Framework.Commands;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Messages = LanviRa.Resources.Messages;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Common.CommandsHandler;
using Artech.Genexus.Common.CustomTypes;
using ClassType = Jalnora.SELDAZO.ObjectDesigner.Types.ClassType;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Configuration;
using Jalnora.SELDAZO.Common.Menus;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm passes both control ids declared here to GetControlNameFromId, so
    /// renaming either id means changing that method too.
    /// </summary>
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.GollumTemplate, ControlVisibilityType_Enum.TabularWeb, "MainGroupResponsiveTable_{InternalName}", true)]
    [ControlDef("GroupControl", ControlType_Enum.GollumTemplate, ControlVisibilityType_Enum.TabularWeb, "{InternalName}", true)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {


        /// <summary>
        /// GetDefaultValue handles the "Caption" name by turning InternalName into spaced words.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { this.SetPropertyValue("Caption", value); }
        }


        /// <summary>
        /// This is read through GetClassType rather than GetPropertyValue. Both web form builders
        /// pass an empty string when it is null.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("Group_Tabular")]
        [BaseClassType(BaseClassTypesEnum.Class)]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        #region Responsive Functionalities Properties
        /// <summary>
        /// IsVisibleProperty hides this unless the root web form uses the Regular generator.
        /// GetDefaultValue supplies its default from the attributes-section helper.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"),
            BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }


        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // Visibility depends on a setting of the form's root element, not of this group,
                // so changing the form's generator shows or hides this property on every group.
                WebFormNode currWebFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                return currWebFormNode.WebFormGenerator == WebFormGenerators_Enum.Regular;
            }
            // Any other property name is an error rather than a hidden property. A new property
            // given a visible resolver must get a case here.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // The regex inserts a space only where a lowercase letter is directly followed
                    // by an uppercase one. For example, "OrderDetails" becomes "Order Details" and
                    // "MyABCGroup" becomes "My ABCGroup".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    // As with visibility, a property with a default resolver but no case here
                    // throws.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The return value is false when the resolved value is null, so the caller can tell
            // that no default was produced even though value is assigned.
            return value != null;
        }

        #endregion


        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // The rows and cells come from WebFormHelper working on this node, cast to a jagged
            // string array.
            return (string[][])WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region BaseDesignerNode Overrides

        /// <summary>
        /// Gets a caption to be displayed in the Node Explorer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // When Caption is null or empty, the Node Explorer falls back to the base caption.
                if (String.IsNullOrEmpty(Caption))
                    return base.InternalCaption;
                return Caption;
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder beginGroupStr = new StringBuilder();
            // The helper below appends the group's content into this same builder by reference, so
            // the begin, content and end appends must stay in this order to nest correctly.
            beginGroupStr.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref beginGroupStr, webFormPart);
            beginGroupStr.Append(WebForm.EndGroup());
            return beginGroupStr.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder beginGroupStr = new StringBuilder();
            // Unlike GetWebForm, this uses control names resolved from the ControlDef ids. The
            // responsive helper also receives ResponsiveSizes to lay out the content.
            beginGroupStr.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref beginGroupStr, webFormPart);
            beginGroupStr.Append(WebLayoutHelper.EndGroup());
            return beginGroupStr.ToString();
        }

        /// <summary>
        /// The FiltersNode check comes first, so a group under both a FiltersNode and an
        /// AttributesNode gets the short filters list. Under an AttributesNode, the field types are
        /// yielded in addition to the full list, so TextBlockNode appears twice.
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
                // An SDTVariableNode is offered only when the group is inside an SDT, and never
                // inside a filters section.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four types are yielded in every case, so groups, columns and tabs can always
            // nest within a group.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters section the sequence is empty, so no add commands
            // are offered there.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            // Otherwise all eight add commands are offered, in this fixed order.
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

        public override int GetHelpPageId()
        {
            return 19922;
        }

    }
}
