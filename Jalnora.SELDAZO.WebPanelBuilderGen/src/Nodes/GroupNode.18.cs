/*
 * Defines the Group designer node, which stores a caption, a style class and responsive sizes in
 * its property bag and renders them as group markup. It can render through either of two
 * generators: the classic web form or the abstract responsive layout. Each generator opens a
 * group, appends the child attribute section through a shared StringBuilder passed by ref, then
 * closes the group. The commands it offers and the child node types it accepts both depend on
 * whether an AttributesNode or FiltersNode ancestor encloses it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids declared here are the keys GetAbstractWebForm passes to
    /// GetControlNameFromId, so renaming either id means changing those calls too.
    /// </summary>
    [NodeDefinitionAttribute("Group", false, typeof(LanviRa.Resources.Icons), "Group",
      InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDefAttribute("GroupControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE, "{InternalName}", true)]
    [ControlDefAttribute("GroupMainTabResponsiveTable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.VISIBLE, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode,
                                     IWebFormGenerator,
                                     IAbstractWebFormGenerator,
                                     IGetCommands,
                                     INodeGetDefaultValue,
                                     INodeIsVisibleProperty,
                                     IGetRowsCells
    {
        #region Properties
        //Common
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { this.SetPropertyValue("Caption", value); }
        }

        //Appearance
        [DefaultValue("Group_Tabular")]
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.GROUP)]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Both GetDefaultValue and IsVisibleProperty have a "ResponsiveSizes" case, so any change
        /// to this property must keep those switch cases in step.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region IBaseDesignerNode Members



        #region INodeIsVisibleProperty

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The property is shown only when the root web form uses the abstract
                    // generator, since GetAbstractWebForm is the only render path in this class
                    // that reads ResponsiveSizes.
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ABSTRACTFORM);
                default:
                    // Unknown names throw instead of defaulting to visible, so every property that
                    // gets a visibility resolver needs its own case in this switch.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region INodeGetDefaultValue

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Caption":
                    // The default caption splits the internal name at each lowercase-to-uppercase
                    // boundary, so "OrderLineItems" becomes "Order Line Items", while "ABCDef" has
                    // no such boundary and stays as it is.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                default:
                    value = null;
                    // Any property without a case here is reported as an error rather than being
                    // given no default.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The default counts as resolved only when the resolver produced a non-null value, so
            // a null from the responsive sizes helper reports that there is no default.
            return value != null;
        }
        #endregion

        #region IGetRowsCells
        /// <summary>
        /// Gets the rows and cells that a node is allowed to have.
        /// </summary>
        /// <returns>The allowed node's rows and cells.</returns>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        #endregion

        #region BaseDesignerNode Members

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Caption is null or empty, so a cleared title
                // still shows a name in the designer.
                if (string.IsNullOrEmpty(Caption))
                    return base.InternalCaption;
                else
                    return this.Caption;
            }
        }
        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // The classic generator identifies the group by InternalName and passes an empty class
            // string when Theme is null.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName,
                                                                        (Theme != null) ? Theme.ToString() : string.Empty,
                                                                        Caption));
            // The attribute markup is appended between BeginGroup and EndGroup, so it nests inside
            // the group, and the ref lets the helper write into the same builder.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // Unlike the classic path, this one uses control names resolved from the ControlDef
            // ids, and it places a responsive table with the current ResponsiveSizes inside the
            // group.
            sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"),
                                                 (Theme != null) ? Theme.ToString() : string.Empty,
                                                 Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }
        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // A group nested in an attributes or filters section offers no commands; anywhere else
            // it offers the eight add commands in the fixed order below.
            if (IsInsideParentType<AttributesNode>())
            {
                yield break;
            }
            else if (base.IsInsideParentType<FiltersNode>())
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
        #endregion

        #region BaseDesignerNode
        public override int GetHelpPageId()
        {
            return 19922;
        }

        /// <summary>
        /// Allowed children depend on the nearest context. Under filters, only variables, actions,
        /// action groups and text blocks are allowed. Under attributes, field-level items are added
        /// on top of the general layout list, so TextBlockNode is yielded twice in that case.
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
                if (this.IsInsideSDT())
                {
                    // Structured-data variables are offered only when the group sits inside an
                    // SDT.
                    yield return typeof(SDTVariableNode);
                }
            }
            // Nested groups, columns, tabs and separators are allowed in every context, including
            // inside filters.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion
    }
}
