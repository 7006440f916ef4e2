/*
 * Represents a titled group in the web panel designer tree. Its Caption, Theme and ResponsiveSizes
 * values are kept in the base node's property bag. GetWebForm wraps the plain attribute section in
 * WebForm begin/end group markup. GetAbstractWebForm wraps the responsive attribute section in
 * WebLayoutHelper markup, using control names resolved from the ControlDef ids on the class.
 * Property visibility, default values, allowed child node types and available commands all depend
 * on whether the group sits under a FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using System.ComponentModel;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Tools;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Elderen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, GroupControl and GroupMainTabResponsiveTable, are the keys
    /// GetAbstractWebForm passes to GetControlNameFromId. Their name templates both carry the
    /// {InternalName} placeholder.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.FormControlStart, ControlVisibilityType_Enum.Default, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.FormControlStart, ControlVisibilityType_Enum.Default, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override int GetHelpPageId()
        {
            return 19922;
        }
        #region Properties

        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            // Caption's default comes from GetDefaultValue, which splits the InternalName at
            // lowercase-to-uppercase boundaries.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.WebPanelGroup)]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            // Theme can come back null, so both generators fall back to an empty class string.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visibility is answered by IsVisibleProperty and the default by GetDefaultValue, both
        /// keyed on the name "ResponsiveSizes".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion // Properties

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            // sb is passed by ref so the helper appends the attribute section after BeginGroup.
            // EndGroup must be appended only after this call, or the attributes would fall outside
            // the group.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root WebFormNode uses the DevicesResponsive
                // generator. GetAbstractWebForm reads ResponsiveSizes, while GetWebForm does not
                // use it.
                return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DevicesResponsive);
            }
            // Every other property name throws. A new property given a visible resolver needs its
            // own branch here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion //Is Visible

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only ResponsiveSizes and Caption are resolved. Any other name throws instead of
        /// returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Caption")
            {
                // Inserts a space between each lowercase letter and the uppercase letter after it.
                // For example, "CustomerData" becomes "Customer Data", and "OrderHTMLView" becomes
                // "Order HTMLView", because the uppercase run has no lowercase-to-uppercase
                // boundary inside it.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            // Returns false when the resolved value is null, for example when the responsive sizes
            // helper yields nothing.
            return value != null;
        }

        #endregion //Default Value

        #region IGetCells Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion //IGetCells

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
            // The second control name identifies the responsive table, and the node's
            // ResponsiveSizes drive how the attributes are laid out in it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        #endregion // IAbstractWebFormGenerator Members

        /// <summary>
        /// Caption name for the node inside the tree
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Caption is null or empty, so the tree never
                // shows a blank label for a group with no title.
                return string.IsNullOrEmpty(this.Caption) ? base.InternalCaption : this.Caption;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The FiltersNode check is made first. A group under both a FiltersNode and an
            // AttributesNode therefore gets only the filter-specific children.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under an AttributesNode, the field-level node types are offered before the
                // general content types that follow.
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

                //if it is a SDT set the type supported
                if (CommonHelpers.IsInsideSDT(this))
                {
                    // SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports that
                    // this node is inside one.
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four container types are yielded on every path, so groups, columns and tabs
            // can always nest inside a group.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #region [IGetCommands]

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an AttributesNode or FiltersNode ancestor, the sequence is empty. As an
            // iterator, it creates new command instances each time it is enumerated.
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
    }
}
