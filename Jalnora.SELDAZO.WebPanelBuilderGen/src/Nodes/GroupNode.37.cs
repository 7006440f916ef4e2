/*
 * Models a designer node for a group that wraps child content in a captioned, themed block when a
 * web form is generated. Caption, Theme and ResponsiveSizes live in the node's property bag; this
 * class supplies their defaults and the visibility of ResponsiveSizes. The form is produced in one
 * of two ways: a classic form through WebForm, or a responsive abstract layout through
 * WebLayoutHelper. In both cases WebFormHelper fills the inner content. The child types the node
 * accepts and the commands it offers depend on whether it sits inside a FiltersNode or an
 * AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanel.Designer.TypeConverter.Standard;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef templates build control names from InternalName. GetAbstractWebForm looks
    /// them up by the ids "GroupControl" and "GroupMainTabResponsiveTable", so renaming an id here
    /// means changing those lookups too. For example, internal name Customer gives the table
    /// control MainGroupResponsiveTable_Customer.
    /// </summary>
    [NodeDefinition("Group",
        false,
        "LanviRa.Resources.Icons, Group",
        typeof(Icons),
        InternalNameDescription = DescriptionResolvers.CONTROL_NAME,
        InternalNameVisible = true,
        CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.NoSection, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.NoSection, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// Both generators pass Caption as the group title. InternalCaption also reads it and falls
        /// back to the base caption when it is empty.
        /// </summary>
        [NodePropertyDefinition]
	    [BaseDesignerNodeDefaultValueResolver(DefaultValueResolvers.NODE_INTERNALNAME)]
        [Description(PropertyConstants.TITLE)]
        public string Caption
        {
            get { return GetPropertyValue<string>(PropertyConstants.CAPTION_PROPERTY); }
            set { SetPropertyValue(PropertyConstants.CAPTION_PROPERTY, value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [Description(PropertyConstants.CLASS)]
        [Category(PropertyConstants.APPEARANCE_CATEGORY)]
        [DefaultValue("Group_Tabular")]
        public ClassType Theme
        {
            // Theme is read through GetClassType rather than GetPropertyValue. Both generators
            // turn a null Theme into an empty class string.
            get { return GetClassType(this, PropertyConstants.THEME_PROPERTY); }
            set { SetPropertyValue(PropertyConstants.THEME_PROPERTY, value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this property only when the root form uses the Responsive
        /// generator. Its default comes from WebFormHelper through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(DefaultValueResolvers.ON_ADD_OR_REMOVE_NODE)]
        [BaseDesignerNodeVisibleResolver(VisibleResolversName.ON_PARENT_CHANGE)]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(PropertyConstants.RESPONSIVE_SIZES_PROPERTY); }
            set { SetPropertyValue(PropertyConstants.RESPONSIVE_SIZES_PROPERTY, value); }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Only RESPONSIVE_SIZES_PROPERTY is handled; any other name throws. Adding a visible
        /// resolver to another property therefore needs a new branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == PropertyConstants.RESPONSIVE_SIZES_PROPERTY)
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        
        /// <summary>
        /// Returns true only when the resolved value is non-null. An unsupported property name
        /// throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case PropertyConstants.RESPONSIVE_SIZES_PROPERTY:
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                case PropertyConstants.CAPTION_PROPERTY:
                    // The regex inserts a space wherever a lowercase letter is followed by an
                    // uppercase one. "CustomerName" becomes "Customer Name", while "URLPath" stays
                    // unchanged because no lowercase letter precedes an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>(PropertyConstants.INTERNALNAME_PROPERTY), "([a-z])([A-Z])", "$1 $2");
                    break;

                default:
                    value = null;
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }


        /// <summary>
        /// Null and empty captions are treated alike, so clearing Caption restores the base caption
        /// in the designer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(this.Caption))
                    return base.InternalCaption;
                else
                    return this.Caption;
            }
        }

        /// <summary>
        /// The attribute content is appended into the same builder, passed by ref, between
        /// BeginGroup and EndGroup. That order is what places it inside the group markup.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string themeClass = this.Theme != null ? this.Theme.ToString() : string.Empty;
            sb.Append(WebForm.BeginGroup(InternalName, themeClass, this.Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        /// <summary>
        /// Unlike GetWebForm, this version names the group and its inner table through the
        /// ControlDef ids rather than the raw InternalName. ResponsiveSizes drives the responsive
        /// table it builds.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            string themeClass = this.Theme != null ? this.Theme.ToString() : string.Empty;
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), themeClass, this.Caption));

            WebFormHelper.GenerateResponsiveAttributesInFormSection(
                this.GetControlNameFromId("GroupMainTabResponsiveTable"),
                this.ResponsiveSizes, this,
                ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        /// <summary>
        /// Yields the child node types the designer allows under this group, and the order is the
        /// order of yield. Inside a FiltersNode, only four field-style types plus the final four
        /// layout types are allowed.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            var node = this;
            if (node.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, field types such as AttributeNode are added ahead of
                // the general content types.
                if (node.IsInsideParentType<AttributesNode>())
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

                // SDTVariableNode is allowed only when the group sits within an SDT.
                if (CommonHelpers.IsInsideSDT(node))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout types are yielded in every case, so groups, columns, tabs and
            // separators can always nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        /// <summary>
        /// The grid, attribute, SDT and multiple-selection commands are offered only outside
        /// attributes and filters sections. Inside them the sequence is empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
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

        /// <summary>
        /// A fixed id, the same for every group node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}
