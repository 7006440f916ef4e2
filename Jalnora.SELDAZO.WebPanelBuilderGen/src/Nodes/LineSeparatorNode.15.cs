/*
 * Defines a collapsible, titled separator node for a web panel designer. It declares design-time
 * properties (title, tooltip, collapsed start, responsive sizes and theme classes), decides when
 * each one is visible, supplies derived defaults and limits which child node types it may hold. It
 * also emits output: GetAbstractWebForm builds a nested responsive section, and GetWebForm builds
 * a header section and a content section whose classes depend on StartCollapsed. When the node has
 * children, the header's onclick swaps Open and Close classes in the browser.
 * GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit matching Visible and Class
 * statements, and they refer to the same control ids that the ControlDef attributes declare.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;
using System.Linq;
using Jalnora.SELDAZO.Common;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region "ControlDefs"
    // Each ControlDef's first argument is the id that GetControlNameFromId is called with below,
    // and each name pattern embeds {InternalName}, so two separators on one panel get distinct
    // control names. The title textblock's pattern LineSeparatorTitle_{InternalName} is the
    // control whose Click event the TitleClick MethodDef binds to.
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.FLOW, ControlVisibilityType_Enum.CONTROL_VISIBILITY_DYNAMIC, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.FLOW, ControlVisibilityType_Enum.CONTROL_VISIBILITY_DYNAMIC, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.FLOW, ControlVisibilityType_Enum.CONTROL_VISIBILITY_DYNAMIC, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.FLOW, ControlVisibilityType_Enum.CONTROL_VISIBILITY_DYNAMIC, "LineSeparatorContent_{InternalName}", false)]
    #endregion

    /// <summary>
    /// LineSeparator node
    /// </summary>
    [MethodDef("TitleClick", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PUBLIC_METHOD, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// The default comes from the "Label" case of GetDefaultValue, which splits the internal
        /// name into words. InternalCaption shows this value in the tree whenever it is not empty.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label
        {
            // Stored in the node's property bag under the literal key "Label", which must match
            // the case labels in GetDefaultValue and IsVisibleProperty.
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Shown only for the non-abstract generator, per IsVisibleProperty. GetWebForm writes it
        /// as the header's title attribute, but only in the two collapsible branches that are used
        /// when children exist.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Shown only when the node has children, because a childless separator has nothing to
        /// collapse. When it is true, GetWebForm starts the header and content with their Close
        /// classes, and AppendLineSeparatorInitializtionCode emits code that hides the content at
        /// startup.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Gets or sets the responsive sizes for the current item
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // Shown only for the abstract generator. The default is computed by
            // WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection, and
            // GetAbstractWebForm passes this value when it lays out the content section.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region Theme

        /// <summary>
        /// Base class for the title textblock. A childless node uses it directly in GetWebForm, and
        /// the read-only LabelOpenTheme and LabelCloseTheme default to this name with "Open" or
        /// "Close" appended.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        [BaseClassType(BaseClassTypesEnum.LABELSECTION | BaseClassTypesEnum.LABEL | BaseClassTypesEnum.LINESEPARATOR_LABEL)]
        public ClassType LabelTheme
        {
            // GetClassType resolves the stored value for this property name, and the result is
            // cast to ClassType. GetWebForm checks every theme for null before calling ToString,
            // and emits an empty class when it is null.
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Read-only and getter-only here, so the grid cannot edit it. Its value comes from
        /// GetDefaultValue's "LabelCloseTheme" case as LabelTheme plus "Close". It is used for the
        /// title when StartCollapsed is true.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        public ClassType LabelCloseTheme
        {
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Read-only and derived as LabelTheme plus "Open" in GetDefaultValue. It is used for the
        /// title when the node has children and starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme
        {
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base class for the outer section. Only the childless branch of GetWebForm uses it
        /// directly, while the Open and Close header classes below derive from it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        [BaseClassType(BaseClassTypesEnum.SECTIONITEM)]
        public ClassType SectionTheme
        {
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Derived as SectionTheme plus "Open". It is the header class in the expanded branch and
        /// the first class argument of the onclick call.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        public ClassType SectionOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Derived as SectionTheme plus "Close". It is the header class in the collapsed branch and
        /// the second class argument of the onclick call.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        public ClassType SectionCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section that wraps the children. Its Open and Close variants
        /// are what the content section actually receives.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        [BaseClassType(BaseClassTypesEnum.SECTIONITEM)]
        public ClassType SectionContentTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Derived as SectionContentTheme plus "Open". It is the content class when the node starts
        /// expanded and the third onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        public ClassType SectionContentOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Derived as SectionContentTheme plus "Close". It is the content class when StartCollapsed
        /// is true and the fourth onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver(Constants.BaseResolvers.WPB_HAS_THEME)]
        public ClassType SectionContentCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion

        /// <summary>
        /// Determines if a property should be visible in the properties grid or not.
        /// </summary>
        /// <param name="propertyName">the name of the property to verify its visibility</param>
        /// <param name="propertyBag">The property bag</param>
        /// <returns>true if the property should be visible at this moment</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The generator kind is read from the root WebFormNode on every call, so the grid
            // follows changes to the form's generator setting without caching.
            bool generatorIsAbstract = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ABSTRACT;

            switch (propertyName)
            {
                // Responsive sizing only applies to the abstract layout, so this property is
                // hidden for the other generator and the theme properties below are hidden for the
                // abstract one.
                case "ResponsiveSizes":
                    return generatorIsAbstract;
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !generatorIsAbstract;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The Open and Close variants only matter when the collapsible markup is
                    // emitted. That happens when there are children and the non-abstract generator
                    // is active.
                    return Children.Count > 0 && !generatorIsAbstract;
                case "StartCollapsed":
                    // StartCollapsed is visible under either generator, but only when there are
                    // children to hide.
                    return Children.Count > 0;
            }

            // Reached for any property name that has a visible-resolver attribute but no case
            // above. Adding such an attribute without adding a case here makes the grid throw.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Gets the value for the default resolver.
        /// </summary>
        /// <param name="propertyName">the property name.</param>
        /// <param name="properties">the property bag for the node.</param>
        /// <param name="value">the default value for the property.</param>
        /// <returns>true if the property has a content, false otherwise.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between each lowercase letter and the uppercase letter that
                    // follows it. For example, "CustomerInfo" becomes "Customer Info", while
                    // "ABTest" stays unchanged because no lowercase letter comes before an
                    // uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // Formats the base class with a suffix. If LabelTheme renders as its default
                    // TextBlock_LineSeparator, this gives TextBlock_LineSeparatorOpen, and the
                    // Close case gives TextBlock_LineSeparatorClose.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    // Same pattern applied to the section themes. The default
                    // Section_LineSeparator yields Section_LineSeparatorOpen and
                    // Section_LineSeparatorClose, which are the literal class names that
                    // GenerateTitleClickEvent writes.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    // The default Section_LineSeparatorContent yields
                    // Section_LineSeparatorContentOpen and Section_LineSeparatorContentClose,
                    // which match the literals in the initialization and click code.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                // Any property name with a default-resolver attribute but no case here is reported
                // as a designer exception instead of silently returning no value.
                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Returns false only when a case produced null, which tells the caller that no default
            // is available for that property.
            return value != null;
        }

        /// <summary>
        /// Gets the rows - cells that are a part of the current element
        /// </summary>
        /// <returns>String array where the first level represents the rows, and the second level the cells that are in that row</returns>
        public string[][] GetRowsCells()
        {
            // Row and cell extraction is fully delegated to the shared helper, which receives this
            // node.
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Validates the node internal data
        /// </summary>
        /// <param name="output">the output to use if a validationn message is generated</param>
        /// <returns>true if data is valid, false otherwise</returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // An empty separator is only reported for the abstract generator, and only as a
            // warning. Under the other generator, a childless node is valid and GetWebForm renders
            // just its title.
            if (Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ABSTRACT)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the list of node types allowed as children, and the list depends on where this
        /// separator sits in the tree.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The Filters check comes first, so a separator with both a Filters and an Attributes
            // ancestor gets this short list and never the general set.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an Attributes section, field-level nodes are allowed in addition to the
                // general set that follows.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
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

                // SDT variables are offered only when the node sits inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // Layout containers are allowed in every context, including LineSeparatorNode itself,
            // so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Gets the list of commands for the current node.
        /// </summary>
        /// <returns>An enumerable of the available commands.</returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside Attributes or Filters sections, the node offers no commands at all, so the
            // grid and attribute wizards are not shown there.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
                yield break;

            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        /// <summary>
        /// Gets the caption for this node.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Label is null or empty, so the tree never
                // shows a blank node.
                return string.IsNullOrEmpty(Label) ? base.InternalCaption : Label;
            }
        }

        /// <summary>
        /// Gets the webform to show
        /// </summary>
        /// <param name="webFormPart">the webform part to be used</param>
        /// <returns>the webform</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string contentControlName;

            var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            // Resolved once because the same content name is registered on the root node and then
            // passed to the responsive generator.
            contentControlName = GetControlNameFromId("LineSeparatorContent");
            // Marks the content table as non-deletable on the root WebFormNode.
            webFormNode.NonDeletableTables.Add(contentControlName);

            StringBuilder sb = new StringBuilder();
            // The output nests as follows: an outer container section, then an item holding the
            // header section with the title, then an item holding the content. Each Begin call
            // must be matched by its End call in this exact order, or the layout will not close
            // properly.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            // The abstract layout always uses the Open classes and ignores the theme properties,
            // which are hidden for this generator anyway.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(
                                        GetControlNameFromId("LineSeparatorTitleTextblock"),
                                        "TextBlock_LineSeparatorOpen",
                                        Label));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            // Writes the child nodes into sb inside the content section, applying ResponsiveSizes.
            // The builder is passed by ref so the helper can append to it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(
                contentControlName,
                "Section_LineSeparatorContentOpen",
                ResponsiveSizes,
                this,
                ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            return sb.ToString();
        }



        /// <summary>
        /// Gets the webform to show
        /// </summary>
        /// <param name="webFormPart">the webform part to be used</param>
        /// <returns>the webform</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {       
            StringBuilder sb = new StringBuilder();

            // Three layouts are possible: collapsed or expanded when there are children, and a
            // plain titled section when there are none.
            if (Children.Count > 0)
            {
                if (StartCollapsed)
                {
                    Dictionary<string, string> attributes = new Dictionary<string, string>();
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    // In the collapsed branch, the header starts with the Close class, while its
                    // onclick still lists all four classes so the script can switch between them.
                    attributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    attributes.Add("title", Tooltip);
                    // The four quoted arguments are, in order: header Open, header Close, content
                    // Open and content Close. A null theme becomes '', so with the defaults the
                    // call reads ChangeDivClassAndColapseDiv(event, 'Section_LineSeparatorOpen',
                    // 'Section_LineSeparatorClose', 'Section_LineSeparatorContentOpen',
                    // 'Section_LineSeparatorContentClose').
                    attributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                        (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
                        (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
                        (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                        (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, FormDesignerPart.Model));

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
                                                LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty,
                                                Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // The content section starts with the content Close class. The init code from
                    // AppendLineSeparatorInitializtionCode also hides it at runtime.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
                    // Children are rendered between the content Begin and End calls, so they end
                    // up inside the part that collapses.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // The expanded branch builds the same four attributes as the collapsed one,
                    // but in a different insertion order. Only the header, title and content
                    // classes change to their Open variants.
                    Dictionary<string, string> attributes = new Dictionary<string, string>();
                    attributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                        (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
                        (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
                        (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                        (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    attributes.Add("title", Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, FormDesignerPart.Model));

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
                                                LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty,
                                                Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children, there is no header, no tooltip, no onclick and no content
                // section, only the base SectionTheme and LabelTheme around the title.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
                                            LabelTheme != null ? LabelTheme.ToString() : string.Empty,
                                            Label));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Tell IDE the page where the help lies
        /// </summary>
        /// <returns></returns>
        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Emits startup statements only when StartCollapsed is true. It hides the content and
        /// applies the Close classes by their default-derived names, and appends nothing otherwise.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Implements the TitleClick method declared on the class. Its body toggles the same
        /// controls that the client-side onclick handler changes.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // Checks only that at least one child exists. A childless separator returns null, so
            // no click handler body is generated for it.
            var first = Children.Any<BaseDesignerNode>();
            if (first)
            {
                StringBuilder lines = new StringBuilder();
                // The branch is chosen by the current runtime Visible state rather than by
                // StartCollapsed, so each click flips the content between hidden with Close
                // classes and shown with Open classes.
                lines.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
                lines.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                lines.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                lines.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");

                lines.AppendLine("Else");

                lines.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                lines.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                lines.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                lines.AppendLine("EndIf");
                return lines.ToString();
            }
            return null;
        }

        /// <summary>
        /// Gets the parameters for the given method
        /// </summary>
        /// <param name="method">the method to get the parameters for</param>
        /// <returns>the method parameters in the Step (*) Variable/Attribute/Structure syntax</returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Returns null for every method, including TitleClick, which is emitted without
            // parameters.
            return null;
        }

        /// <summary>
        /// Verifies if the method listed as User parameters (in method annotation) are supported by the method
        /// </summary>
        /// <param name="methodDef">the method to verify</param>
        /// <returns>true if the method was found, false otherwise</returns>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Always returns false for any method, so no user parameters are kept.
            return false;
        }
    }
}
