/*
 * Defines a designer node for a titled section whose content area can be collapsed and expanded,
 * and generates the markup and event code for it. The property grid asks IsVisibleProperty which
 * properties to show and GetDefaultValue what to fill in. Both depend on two things: whether the
 * root WebFormNode uses the theme-class generator, and whether the node has children. The Open and
 * Close theme classes are derived from three base themes by appending "Open" or "Close".
 * GetWebForm emits theme-class markup with a client-side onclick toggle, and GetAbstractWebForm
 * emits a section layout driven by ResponsiveSizes. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit the event and startup code that keep the content's
 * visibility and classes in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml.XPath;
using Jalnora.Common.Xml.Serialization;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Storage;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Types.MetaData;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.DataAccess;
using Jalnora.SELDAZO.Common.Helpers.Enum;
using System.Windows.Forms;
using LanviRa.Utils;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef declares a div control whose generated name embeds the node's InternalName;
    /// the methods below look these controls up by their ids through GetControlNameFromId. The
    /// MethodDef binds TitleClick to the title control's Click event, and GenerateTitleClickEvent
    /// supplies its body.
    /// </summary>
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Design, GenerateAlwaysName = "LineSeparatorContainer_{InternalName}")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.Design, GenerateAlwaysName = "LineSeparatorTitle_{InternalName}")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Div, ControlVisibilityType_Enum.Design, GenerateAlwaysName = "LineSeparatorHeader_{InternalName}")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Div, ControlVisibilityType_Enum.Design, GenerateAlwaysName = "LineSeparatorContent_{InternalName}")]
    [NodeDefinition("LineSeparator", imageName: "LanviRa.Resources.Icons, LineSeparator", resourceType: typeof(LanviRa.Resources.Icons), 
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "LineSeparatorTitle_{InternalName}.Click", IsProtected = true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator,
                              IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// The default comes from the "Label" case of GetDefaultValue, which splits the camel-cased
        /// InternalName into words; the label is also used as the node caption and as the title
        /// text in both generators.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public String Label { get { return this.GetPropertyValue<String>("Label"); } set { this.SetPropertyValue("Label", value); } }

        /// <summary>
        /// Shown only when the root form is not using the theme-class generator, and written as the
        /// header's title attribute in GetWebForm.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public String Tooltip { get { return this.GetPropertyValue<String>("Tooltip"); } set { this.SetPropertyValue("Tooltip", value); } }

        /// <summary>
        /// Shown only when the node has children; when true, GetWebForm emits the Close classes and
        /// AppendLineSeparatorInitializtionCode emits code that hides the content.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public Boolean StartCollapsed { get { return this.GetPropertyValue<Boolean>("StartCollapsed"); } set { this.SetPropertyValue("StartCollapsed", value); } }

        /// <summary>
        /// Shown only under the theme-class generator; its default comes from a WebFormHelper call,
        /// and GetAbstractWebForm passes it when laying out the content section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { this.SetPropertyValue("ResponsiveSizes", value); } }

        #region Theme Properties

        /// <summary>
        /// Base class of the title text block; LabelOpenTheme and LabelCloseTheme default to this
        /// value with a suffix, and GetWebForm uses it directly only when there are no children.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("TextBlock_LineSeparator")]
        [Category("Theme")]
        [Description("Label Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.TextBlockStyleClass)]
        public ClassType LabelTheme { get { return GetClassType(this, "LabelTheme"); } set { this.SetPropertyValue("LabelTheme", value); } }

        /// <summary>
        /// Defaults to LabelTheme plus "Close", so "TextBlock_LineSeparator" gives
        /// "TextBlock_LineSeparatorClose"; it is used for the title when the section starts
        /// collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Label Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme { get { return GetClassType(this, "LabelCloseTheme"); } }

        /// <summary>
        /// Defaults to LabelTheme plus "Open", for example "TextBlock_LineSeparatorOpen"; it is
        /// used for the title when the section starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme { get { return GetClassType(this, "LabelOpenTheme"); } set { this.SetPropertyValue("LabelOpenTheme", value); } }

        /// <summary>
        /// Class of the outer section when the node has no children, and the base from which the
        /// header's Open and Close classes are derived.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparator")]
        [Category("Theme")]
        [Description("Section Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.DivContainerStyleClass)]
        public ClassType SectionTheme { get { return GetClassType(this, "SectionTheme"); } set { this.SetPropertyValue("SectionTheme", value); } }

        /// <summary>
        /// Defaults to SectionTheme plus "Open", giving "Section_LineSeparatorOpen" with the
        /// default theme; it is the header class while expanded and the first onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Open Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionOpenTheme { get { return GetClassType(this, "SectionOpenTheme"); } set { this.SetPropertyValue("SectionOpenTheme", value); } }

        /// <summary>
        /// Defaults to SectionTheme plus "Close", giving "Section_LineSeparatorClose"; it is the
        /// header class while collapsed and the second onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionCloseTheme { get { return GetClassType(this, "SectionCloseTheme"); } set { this.SetPropertyValue("SectionCloseTheme", value); } }

        /// <summary>
        /// Base class of the content section, from which its Open and Close variants are derived.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparatorContent")]
        [Category("Theme")]
        [Description("Section Content Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.DivContainerStyleClass)]
        public ClassType SectionContentTheme { get { return GetClassType(this, "SectionContentTheme"); } set { this.SetPropertyValue("SectionContentTheme", value); } }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Open"; it is the content class while expanded and
        /// the third onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentOpenTheme { get { return GetClassType(this, "SectionContentOpenTheme"); } set { this.SetPropertyValue("SectionContentOpenTheme", value); } }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Close"; it is the content class while collapsed
        /// and the fourth onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentCloseTheme { get { return GetClassType(this, "SectionContentCloseTheme"); } set { this.SetPropertyValue("SectionContentCloseTheme", value); } }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Theme-class generator forms take the responsive layout path, so the theme and
            // tooltip properties are hidden there and ResponsiveSizes is shown instead.
            bool responsive = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ThemeClassGenerator;

            switch (propertyName)
            {
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !responsive;

                case "ResponsiveSizes":
                    return responsive;

                // Collapsing only applies when there is content below the title, so an empty
                // separator hides this option.
                case "StartCollapsed":
                    return (this.Children.Count > 0);

                // The derived classes are read only in the children branch of GetWebForm, so they
                // are shown only in that case and outside responsive forms.
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    return (this.Children.Count > 0) && !responsive;
            }

            // Any property name without a case ends here, so each property carrying a
            // visible-resolver attribute needs an entry in the switch.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true when a default was produced and passes it out through value; base themes
        /// are read from the supplied property bag, not from this node's own getters.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;

                case "LabelCloseTheme":
                    // String.Format renders the ClassType through ToString, so a null LabelTheme
                    // formats as empty and yields just "Close".
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    return value != null;

                case "Label":
                    value = properties.GetPropertyValue<string>("InternalName");
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one, so "CustomerOrderList" becomes "Customer Order List", while
                    // "HTMLView" stays unchanged because no lowercase letter precedes an uppercase
                    // one.
                    value = System.Text.RegularExpressions.Regex.Replace(((string)(value)), "([a-z])([A-Z])", "$1 $2");
                    return value != null;

                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    return value != null;

                case "SectionCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    return value != null;

                case "LabelOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    return value != null;

                case "SectionOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    return value != null;

                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    return value != null;
            }

            // Unlisted property names throw, mirroring IsVisibleProperty, so each default-resolver
            // attribute must have a matching case.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region IRowsCells Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        /// <summary>
        /// Emits startup statements only when StartCollapsed is set: it hides the content and
        /// applies closed classes so the page opens collapsed. The class names here are fixed
        /// literals that equal the default theme values rather than reading the theme properties.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        #region Intermediate API

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Under the theme-class generator an empty separator is an error; outside it, an empty
            // node is accepted and rendered as a plain titled section by GetWebForm.
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ThemeClassGenerator)
            {
                // The error carries the node's internal name and label and a position pointing at
                // this node, so the designer can locate it.
                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The allowed child types depend on the nearest relevant ancestor. The Filters check runs
        /// first, so a node inside both Filters and Attributes gets the Filters set. The layout
        /// containers yielded at the end are allowed in every case, and they include
        /// LineSeparatorNode so separators can nest.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside Attributes the attribute-level types are added ahead of the general list,
                // and the general list still follows.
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
                // SDT variables are offered only when the node sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside Attributes or Filters no commands are offered; elsewhere the eight grid,
        /// attribute, SDT and multiple-selection commands are returned in a fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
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

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Label is null or empty, so the tree never
                // shows a blank caption.
                if (String.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                return Label;
            }
        }

        /// <summary>
        /// Produces the TitleClick event body, or null when the node has no children, so an empty
        /// separator gets no toggle code.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                // The emitted code tests the content's current visibility and flips it, swapping
                // the content and header between their Close and Open classes; these class names
                // are fixed literals, as in the startup code.
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// TitleClick takes no parameters, so none are generated and any parameters the user wrote
        /// are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }


        #endregion

        public override int GetHelpPageId()
        {
            return 19917;
        }

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds nested sections: an outer container holding a header item with the title text
        /// block, followed by a content item laid out from ResponsiveSizes. The header and title
        /// always start with their Open classes, and StartCollapsed is applied by the startup code.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            string contentName = this.GetControlNameFromId("LineSeparatorContent");
            // Registers the content control name with the root form's NonDeletableTables before
            // any markup is built.
            webFormNode.NonDeletableTables.Add(contentName);
            StringBuilder sb = new StringBuilder();
            // The container section gets no class; only the header and content carry style
            // classes.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper appends the content section and the children's layout to the same
            // builder, which is why sb is passed by reference.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Produces one of three shapes: a collapsed or an expanded header-plus-content pair when
        /// there are children, or a single titled section without toggle when there are none.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
                // The collapsed branch uses the Close classes for the header, the title and the
                // content, so the section first renders closed.
                if (this.StartCollapsed)
                {
                    Dictionary<string, string> parms1 = new Dictionary<string, string>();
                    parms1.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    parms1.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty);
                    parms1.Add("title", this.Tooltip);
                    // Passes the header Open and Close classes, then the content Open and Close
                    // classes, to the client-side toggle. With default themes the arguments are
                    // 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
                    // 'Section_LineSeparatorContentOpen' and 'Section_LineSeparatorContentClose';
                    // a null theme becomes ''.
                    parms1.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                        ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : String.Empty) + "', '" +
                        ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : String.Empty) + "', '" +
                        ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" +
                        ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : String.Empty) + "')");
                    // The header section is built from the attribute dictionary and the form's
                    // model, and it contains only the title text block.
                    sb.Append(WebFormHelper.BeginSection(parms1, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                        (LabelCloseTheme != null) ? LabelCloseTheme.ToString() : String.Empty, Label));
                    sb.Append(WebFormHelper.EndSection());
                    // The content section takes the LineSeparatorContent name, so the generated
                    // event and startup code can address it; the children are generated inside it.
                    sb.Append(WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"),
                        (SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : String.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(WebFormHelper.EndSection());
                }
                else
                {
                    // The expanded branch mirrors the collapsed one, using the Open classes for
                    // the header, the title and the content.
                    Dictionary<string, string> parms = new Dictionary<string, string>();
                    parms.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                        ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : String.Empty) + "', '" +
                        ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : String.Empty) + "', '" +
                        ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" +
                        ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : String.Empty) + "')");
                    parms.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    parms.Add("class", (SectionOpenTheme != null) ? SectionOpenTheme.ToString() : String.Empty);
                    parms.Add("title", this.Tooltip);

                    sb.Append(WebFormHelper.BeginSection(parms, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                        (LabelOpenTheme != null) ? LabelOpenTheme.ToString() : String.Empty, Label));
                    sb.Append(WebFormHelper.EndSection());
                    sb.Append(WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"),
                        (SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : String.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children there is no id, no onclick and no content section, only
                // SectionTheme around the title text block.
                sb.Append(WebFormHelper.BeginSection((SectionTheme != null) ? SectionTheme.ToString() : String.Empty));
                sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                    (LabelTheme != null) ? LabelTheme.ToString() : String.Empty, Label));
                sb.Append(WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        #endregion
    }
}
