/*
 * Defines a designer node for a titled, themed group container on a web panel. Its Caption, Theme
 * and ResponsiveSizes properties are stored in the base node's property bag, and this node's
 * resolvers supply their defaults and visibility. GetWebForm and GetAbstractWebForm open a group,
 * let WebFormHelper append the contained content, and then close the group. The child types and
 * commands offered depend on whether the group sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Core;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef identifiers, GroupControl and GroupMainTabResponsiveTable, are the ids
    /// GetAbstractWebForm passes to GetControlNameFromId, so renaming one here means renaming it
    /// there too.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
         InternalNameDescription = "ControlName",
         InternalNameVisible = true,
         CaptionProperties = "Caption"
         )]
    [ControlDef("GroupControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.InternalVisibility, @"{InternalName}", AllowMultiple = true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.InternalVisibility, @"MainGroupResponsiveTable_{InternalName}", AllowMultiple = true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells

    {
        #region Internal override properties
        /// <summary>
        /// When no title is set, the default comes from the Caption case of GetDefaultValue, which
        /// derives it from InternalName.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption { get { return base.GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }


        [NodePropertyDefinition()]
        [BaseClassTypeAttribute(BaseClassTypesEnum.style)]
        [Description("Class")]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        public ClassType Theme { get { return BaseDesignerNode.GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

        /// <summary>
        /// The default is computed by the ResponsiveSizes case of GetDefaultValue, and visibility
        /// is decided by IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        { get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }
        #endregion

        #region IPropertyVisible Members

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule here; asking about any other property name
        /// throws a WebPanelDesignerException that includes the name and this node's path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // Responsive sizes only matter for the GXdesign generator, so the property is
                // shown only when the root web form uses it.
                WebFormNode webform = this.FormDesignerPart.RootElement as WebFormNode;
                return webform.WebFormGenerator == WebFormGenerators_Enum.GXdesign;
            }
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a non-null value was resolved. Property names without a case
        /// throw instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // A space is inserted wherever a lowercase letter is directly followed by an
                    // uppercase one. For example, "CustomerData" becomes "Customer Data" and
                    // "ShowHTMLView" becomes "Show HTMLView", because the uppercase run "HTMLV" is
                    // never split.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // A null result from the responsive-sizes helper makes this return false.
            return (value != null);
        }

        #endregion
        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // Delegates entirely to WebFormHelper, which computes the row and cell layout for this
            // node.
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion
        #region Internal share methods
        public override string InternalCaption
        {
            // Falls back to the base caption when Caption is null or empty, so a group with no
            // title still shows a label in the designer.
            get { return string.IsNullOrEmpty(Caption) ? (base.InternalCaption) : Caption; }
        }
        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder strBuilder;

            strBuilder = new StringBuilder();
            // A null Theme becomes an empty class string rather than failing in ToString.
            strBuilder.Append(WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            // The helper appends the contained controls directly into the shared builder, so it
            // must run after BeginGroup and before EndGroup to keep the markup nested.
            WebFormHelper.GenerateAttributesInFormSection(this, ref strBuilder, webFormPart);
            strBuilder.Append(WebForm.EndGroup());

            return strBuilder.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder strBuilder;
            strBuilder = new StringBuilder();
            // Uses the control name resolved from the GroupControl definition instead of the raw
            // InternalName used by GetWebForm.
            strBuilder.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

            // Child content is wrapped in a responsive table named from the second ControlDef and
            // sized by ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref strBuilder, webFormPart);
            strBuilder.Append(WebLayoutHelper.EndGroup());
            return strBuilder.ToString();
        }
        #endregion

        #region Protected overrides


        /// <summary>
        /// The FiltersNode check runs first, so a group inside filters gets only the filter field
        /// types even if an AttributesNode is also an ancestor. Inside an AttributesNode, the field
        /// types are added on top of the full layout list. Every branch ends with the four
        /// container types at the bottom.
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

                // SDT variables can be added only when this group is nested inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Groups nested in attribute or filter sections offer no commands; everywhere else all
            // eight grid and attribute commands below are returned.
            if ((this.IsInsideParentType<AttributesNode>()) || (this.IsInsideParentType<FiltersNode>()))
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
        #region Overrides of BaseDesignerNode

        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for every group node.
            return 19922;
        }
        #endregion
    }
}
