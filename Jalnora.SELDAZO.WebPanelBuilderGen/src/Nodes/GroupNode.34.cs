/*
 * Defines a titled container node for a web panel designer. Its property values live in a property
 * bag reached through GetPropertyValue and SetPropertyValue, and the attributes on each property
 * send default and visibility questions to GetDefaultValue and IsVisibleProperty. The node writes
 * its markup in two forms, GetWebForm and GetAbstractWebForm. Each form opens a group, lets
 * WebFormHelper write the contained section, then closes the group. The child types it accepts and
 * the commands it offers depend on whether the node sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm looks up the "GroupControl" and "GroupMainTabResponsiveTable" ids
    /// declared below through GetControlNameFromId, so renaming an id here requires the same change
    /// there.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription="ControlName", InternalNameVisible=true, CaptionProperties ="Caption")]
    [ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Hideable, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Hideable, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Read through GetClassType rather than GetPropertyValue, and declared with a default of
        /// "Group_Tabular"; the generators still guard against a null Theme.
        /// </summary>
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [DefaultValue("Group_Tabular")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The default comes from the "ResponsiveSizes" case of GetDefaultValue, and visibility
        /// comes from the matching case of IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each property name routed here by a visibility attribute needs its own case, because
            // any other name throws.
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The cast assumes the designer's root element is a WebFormNode, and the
                    // property shows only when that root uses the PhoneGap generator.
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.PhoneGap;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "CustomerName" becomes "Customer Name" and "orderID" becomes "order ID",
                    // while "ABC" stays unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // A null value, for example from the responsive-sizes helper, returns false, meaning
            // no default is supplied.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public override string InternalCaption
        {
            get
            {
                // An empty or null Caption falls back to the base caption, so the node still shows
                // a name in the designer.
                return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption;
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The group must be opened before the section content is appended and closed after it,
            // so the contained controls end up inside the group markup; a null Theme is written as
            // an empty class.
            sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

            //ResponsiveSizes
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Uses the resolved control names instead of InternalName, and passes ResponsiveSizes
            // to the helper for the inner responsive table.
            sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

            //ResponsiveSizes
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The FiltersNode check comes first, so a group under both a FiltersNode and an
            // AttributesNode gets only the four filter types plus the common ones at the end.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an AttributesNode, the field-level types are added ahead of the general
                // content types.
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

                // SDTVariableNode is offered only when the node is inside an SDT, and never inside
                // a FiltersNode.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container and separator types are yielded in every case, so groups,
            // columns and tabs can nest in any context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections, the enumeration ends with no commands;
            // anywhere else it yields the eight grid, attribute, SDT and multiple-selection
            // commands.
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
            {
                yield break;
            }

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        //INode
        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type.
            return 19922;
        }
    }
}
