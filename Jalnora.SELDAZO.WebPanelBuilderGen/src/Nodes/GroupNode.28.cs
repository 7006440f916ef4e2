/*
 * Defines a designer node for a titled group section in a web panel design tree. Its Caption,
 * Theme and ResponsiveSizes properties are read and written through the base node's property bag.
 * Resolver attributes send property defaults and visibility to GetDefaultValue and
 * IsVisibleProperty. The node renders in two ways: GetWebForm wraps the section content in a
 * classic group, and GetAbstractWebForm wraps a responsive table in a layout group. The child node
 * types and commands it offers depend on whether the group sits inside a FiltersNode or an
 * AttributesNode ancestor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.UI;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Classes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{    
    /// <summary>
    /// The two ControlDef entries supply the control names that GetAbstractWebForm looks up by id;
    /// the responsive table name is InternalName prefixed with MainGroupResponsiveTable_.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons),
        InternalNameDescription = "ControlName",
        InternalNameVisible = true,
        CaptionProperties = "Caption"
        )]
    [ControlDef("GroupControl", ControlType_Enum.Html, ControlVisibilityType_Enum.VisibleAsHidden, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.VisibleAsHidden, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When Caption is unset, its value comes from the "Caption" case of GetDefaultValue, which
        /// derives it from InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption { get { return this.GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        [BaseClassType(BaseClassTypesEnum.Generic)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme { get { return this.GetClassType("Theme"); } set { SetPropertyValue("Theme", value); } }


        /// <summary>
        /// The default for this property comes from GetDefaultValue, and whether it is shown comes
        /// from IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes { get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }


        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root WebFormNode uses the Flow generator,
                // because only the responsive layout path reads ResponsiveSizes.
                return (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.Flow);
            }
            
            // Any other property name reaches this throw, so each new property bound to the
            // visibility resolver needs its own branch above.
            throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties,
                 out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so an InternalName of "CustomerData" yields the caption "Customer Data".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
                         "([a-z])([A-Z])", "$1 $2");
                    break;

                case "ResponsiveSizes":
                    // The default is computed from this node, so it can differ depending on where
                    // the node sits in the tree.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new Exception.WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Reports false when no value was produced, for example when the helper returns null,
            // so the caller keeps no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// An empty or null Caption falls back to the base caption, so the designer always has a
        /// label to show.
        /// </summary>
        public override string InternalCaption { get { return string.IsNullOrEmpty(Caption) ? (string)base.InternalCaption : Caption; } }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // A null Theme is passed as an empty string, so the group is emitted without a class
            // instead of failing.
            sb.Append(WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : String.Empty, Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }


        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : String.Empty, Caption));
            // The child content is generated inside a responsive table whose size settings come
            // from ResponsiveSizes; the classic path in GetWebForm ignores that property.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The FiltersNode check runs first, so a group that is inside both a filters section
            // and an attributes section gets only the filter field types.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, the group adds AttributeNode and the other field
                // types to the general content types listed below.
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
                // SDTVariableNode is offered only when the group lies within an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These container types are yielded in every context, so groups, columns and tabs can
            // be nested at any depth.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters section the iterator yields nothing, so none of the
            // grid, attribute, SDT or multiple selection commands are offered there.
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

        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type.
            return 19922;
        }



    }
}
