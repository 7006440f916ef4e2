/*
 * Represents a group block inside a web panel designer tree. It keeps its caption, theme class and
 * responsive sizes in the node's property bag and fills in defaults or visibility when the
 * property attributes ask for them. It emits the group as markup in two forms, a classic web form
 * and an abstract responsive layout. Each form wraps the attribute-section output produced by
 * WebFormHelper between begin-group and end-group markers in one shared StringBuilder. The child
 * types and commands it offers depend on whether an ancestor is a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Artech.Common.Framework;
using Artech.Core.Helpers;
using System.ComponentModel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.UI.Framework.Windows;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids are looked up by GetControlNameFromId in GetAbstractWebForm, so
    /// renaming either id here means changing those calls too.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Editable, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.Editable, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region Public Properties

        /// <summary>
        /// The default-value resolver sends requests for a default Caption to the "Caption" case of
        /// GetDefaultValue below.
        /// </summary>
        [Description("Title")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get
            {
                return this.GetPropertyValue<string>("Caption");
            }
            set
            {
                this.SetPropertyValue("Caption", value);
            }
        }

        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Panel)]
        [NodePropertyDefinitionAttribute]
        public ClassType Theme
        {
            get
            {
                // Reads the stored class through GetClassType, and the declared default is
                // "Group_Tabular".
                return GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// The visibility and default resolvers send requests to IsVisibleProperty and
        /// GetDefaultValue under the "ResponsiveSizes" name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Only "ResponsiveSizes" has a visibility rule, and any other property name throws. The
        /// root element must be a WebFormNode for the generator check to work.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Puts a space between each lowercase letter and a following uppercase letter.
                    // For example, "CustomerData" becomes "Customer Data", while "ABCDef" stays
                    // the same because no lowercase letter comes before an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Reports success only when a non-null default was produced, so a null from the
            // responsive-sizes helper returns false.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region override methods
        public override string InternalCaption
        {
            // A null or empty Caption falls back to the base caption, so the tree always shows
            // some label.
            get { return String.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
        }

        #endregion

        #region Format Methods

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // A null Theme becomes an empty class string rather than failing on ToString.
            sb.Append(
                Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : String.Empty, Caption)
            );

            // The helper appends into the same builder, so the order of begin, content and end is
            // what nests the section inside the group.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(
                WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : String.Empty, Caption)
            );

            // Uses the responsive-table control name and the node's ResponsiveSizes so the section
            // lays out in a responsive grid within the group control.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();

        }

        #endregion

        #region SupportChildsTypes
        /// <summary>
        /// The iterator is lazy, so the ancestor checks run each time the sequence is enumerated,
        /// not when the node is built.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a filters section, only input-style children plus the nesting and layout types
            // at the end are allowed.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, data-bound children are offered first and then the
                // general content types.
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

                // SDTVariableNode is offered only when the node lies inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            //inner groups:
            yield return typeof(GroupNode);

            //Layout types:
            yield return typeof(ColumnsNode);
            // The nested group, columns, tabs and separator types are yielded on every path, so
            // groups can always nest and hold layout.
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region Commands
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // No commands are offered inside an attributes or filters section. Everywhere else the
            // eight grid, attribute, SDT and multiple-selection commands are returned in this
            // order.
            if (this.IsInsideParentType<AttributesNode>())
            {
                yield break;
            }

            if (IsInsideParentType<FiltersNode>())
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

        #region Help

        /// <summary>
        /// Returns a fixed help page id for group nodes in place of the base implementation.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
        #endregion

    }

}
