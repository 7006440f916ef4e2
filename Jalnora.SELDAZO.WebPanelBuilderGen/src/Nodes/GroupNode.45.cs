/*
 * Defines a designer node for a titled group container in a web panel tree. Caption, Theme and
 * ResponsiveSizes are kept in the node's property bag. Their defaults and visibility come back
 * through the resolver callbacks that the property attributes name. The node emits markup in two
 * forms, a classic web form through WebForm and an abstract layout through WebLayoutHelper, each
 * wrapping a section that WebFormHelper writes into the same builder. The child node types and
 * add-commands it offers change with whether IsInsideParentType reports a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Structural = Jalnora.Genexus.Common.Structural;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Stereotypes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Facilities.UndoRedo;
using Jalnora.SELDAZO.Common.Facilities.Clipboard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two control ids declared here are resolved by GetAbstractWebForm through
    /// GetControlNameFromId. With InternalName "Orders", the templates give "Orders" and
    /// "MainGroupResponsiveTable_Orders".
    /// </summary>
    [ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Control, "{InternalName}")]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Control, "MainGroupResponsiveTable_{InternalName}")]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        #region properties

        /// <summary>
        /// The "InternalName" resolver makes the default for this property come from the Caption
        /// case of GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return GetPropertyValue<string>(PropertiesNames.Caption); }
            set { SetPropertyValue(PropertiesNames.Caption, value); }
        }

        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return GetClassType(this, PropertiesNames.Theme); }
            set { this.SetPropertyValue(PropertiesNames.Theme, value); }
        }

		/// <summary>
		/// Both resolvers route back into this class: the default comes from GetDefaultValue and
		/// the visibility from IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(PropertiesNames.ResponsiveSizes); }
            set { SetPropertyValue(PropertiesNames.ResponsiveSizes, value); }
        }

        #endregion

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case PropertiesNames.ResponsiveSizes:
                    {
                        // ResponsiveSizes is shown only when the root web form node uses the
                        // Bootstrap generator.
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
                    }
                default:
                    break;
            }
            // Only ResponsiveSizes has a visibility rule here, so any other property name ends in
            // this exception.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case PropertiesNames.ResponsiveSizes:
                    // The attributes-section helper chooses the responsive sizes default from this
                    // node.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); 
                    break;
                case PropertiesNames.Caption:
                    string internalCaption = properties.GetPropertyValue<string>(PropertiesNames.InternalName);
                    // A space goes between each lowercase letter and the uppercase letter right
                    // after it. "CustomerName" becomes "Customer Name", while "URLList" stays the
                    // same because no lowercase letter comes before an uppercase one.
                    value = Regex.Replace(internalCaption, "([a-z])([A-Z])", "$1 $2");
                    break;
                default:
                    // Only ResponsiveSizes and Caption have defaults; any other name is reported
                    // as an unimplemented resolver.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The result is true only when a value was produced, so a null from either case means
            // there is no default.
            return value != null;
        }



        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region BaseDesignerNode overrides

        /// <summary>
        /// The tree label is the Caption when one is set; an empty or null Caption falls back to
        /// the base caption.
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

        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // A null Theme is passed as an empty class string.
            sb.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));

            // The builder goes by reference so the helper appends the inner attributes section
            // after the group start and before the group end. Changing the order of these three
            // steps would leave the section outside the group.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // Unlike GetWebForm, the group name here comes from the "GroupControl" control id and
            // not from InternalName directly.
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));

            // The inner section is named after the responsive table control and uses this node's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        #endregion

        #region IHelpableNode Members

        public override int GetHelpPageId()
        {
            return 19922;
        }

        #endregion

        #region IGetCommands Members
        
        /// <summary>
        /// Each call builds new command instances lazily.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an AttributesNode or a FiltersNode no commands are yielded, so the
            // enumeration is empty.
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

        #endregion

        #region IGetSuccessorNodes Members

        /// <summary>
        /// The FiltersNode check comes first, so a node that is inside both kinds takes the filters
        /// branch. That branch allows only simple input and text children plus the four container
        /// types at the end.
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
                // Inside an AttributesNode, field-level children are added ahead of the general
                // list that follows.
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
                // SDTVariableNode is offered only when CommonHelpers finds this node inside an
                // SDT.
                if (CommonHelpers.IsInsideSDT(this)) yield return typeof(SDTVariableNode);
            }
            // These four are yielded in every branch, so groups, columns, tabs and separators can
            // always be nested in a group.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion
    }
}
