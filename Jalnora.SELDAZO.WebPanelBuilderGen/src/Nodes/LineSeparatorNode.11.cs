/*
 * Defines a designer node that renders a titled section with a content area, which can be toggled
 * open or closed once the node has children. Property values live in the node's property bag.
 * GetDefaultValue derives the label from the internal name and derives each open or close class
 * from its base class plus an Open or Close suffix. IsVisibleProperty shows or hides properties
 * depending on whether the root web form uses the abstract layout generator and whether children
 * exist. GetWebForm builds markup from the theme properties, while GetAbstractWebForm builds a
 * layout with fixed class names and responsive sizing. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit code that toggles the same content and header controls
 * by fixed class names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerOptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Configuration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef pairs an id, passed to GetControlNameFromId below, with a name pattern
    /// embedding the node's InternalName. The MethodDef binds TitleClick to the title textblock's
    /// Click event, and GenerateTitleClickEvent supplies its body.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = new string[] { "Label" })]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.St, ControlVisibilityType_Enum.Statics, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.St, ControlVisibilityType_Enum.Statics, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.St, ControlVisibilityType_Enum.Statics, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.St, ControlVisibilityType_Enum.Statics, "LineSeparatorContent_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.V, MethodVisibilityType_Enum.Statics, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue,
        INodeIsVisibleProperty, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        IAbstractWebFormGenerator, IGetRowsCells
    {
        // Its default comes from GetDefaultValue, which splits the camel-case InternalName into
        // words.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Label
        {
            get { return this.GetPropertyValue<string>("Label"); }
            set { this.SetPropertyValue("Label", value); }
        }

        // Visibility is decided in IsVisibleProperty. GetWebForm writes this value as the header's
        // title attribute in both collapsible branches.
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return this.GetPropertyValue<string>("Tooltip"); }
            set { this.SetPropertyValue("Tooltip", value); }
        }


        // Shown only when the node has children. It picks the closed branch in GetWebForm and
        // makes AppendLineSeparatorInitializtionCode emit its hiding statements.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode"), DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return this.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }


        //Theme
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // Visible only under the abstract layout. Its default comes from WebFormHelper, and
            // GetAbstractWebForm passes it on to size the content section.
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        // Base for the LabelOpenTheme and LabelCloseTheme defaults, and the label class used when
        // the node has no children. For example, if it formats as TextBlock_LineSeparator, the
        // derived defaults become TextBlock_LineSeparatorOpen and TextBlock_LineSeparatorClose.
        [NodePropertyDefinition, Category("Theme"), DefaultValue("TextBlock_LineSeparator"),
        BaseClassType(BaseClassTypesEnum.TextBlock), Description("Label Class"),
        BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { this.SetPropertyValue("LabelTheme", value); }
        }
        // Unlike LabelOpenTheme it has no setter. Its default is LabelTheme with a Close suffix,
        // and the collapsed branch of GetWebForm uses it for the title.
        [NodePropertyDefinition, Category("Theme"), BaseDesignerNodeDefaultValueResolver("LabelTheme"),
        ReadOnly(true), BaseDesignerNodeVisibleResolver(""), Description("Label Closed Class")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }
        [NodePropertyDefinition, Category("Theme"), BaseDesignerNodeDefaultValueResolver("LabelTheme"),
        ReadOnly(true), BaseDesignerNodeVisibleResolver(""), Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { this.SetPropertyValue("LabelOpenTheme", value); }
        }

        // Used as the only section class when the node has no children, and as the base from which
        // the section open and close defaults are derived.
        [NodePropertyDefinition, Description("Section Class"),
        Category("Theme"), DefaultValue("Section_LineSeparator"),
        BaseClassType(BaseClassTypesEnum.Section), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { this.SetPropertyValue("SectionTheme", value); }
        }

        [NodePropertyDefinition, Description("Section Open Class"),
        Category("Theme"), ReadOnly(true),
        BaseDesignerNodeDefaultValueResolver("SectionTheme"), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { this.SetPropertyValue("SectionOpenTheme", value); }
        }

        [NodePropertyDefinition, Description("Section Closed Class"),
        Category("Theme"), ReadOnly(true),
        BaseDesignerNodeDefaultValueResolver("SectionTheme"), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { this.SetPropertyValue("SectionCloseTheme", value); }
        }

        // Base for the content open and close defaults. GetWebForm applies the derived class, not
        // this one, to the content section.
        [NodePropertyDefinition, Description("Section Content Class"),
        Category("Theme"), DefaultValue("Section_LineSeparatorContent"),
        BaseClassType(BaseClassTypesEnum.Section), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { this.SetPropertyValue("SectionContentTheme", value); }
        }

        [NodePropertyDefinition, Description("Section Content Open Class"),
        Category("Theme"), ReadOnly(true),
        BaseDesignerNodeDefaultValueResolver("SectionContentTheme"), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { this.SetPropertyValue("SectionContentOpenTheme", value); }
        }

        [NodePropertyDefinition, Description("Section Content Closed Class"),
        Category("Theme"), ReadOnly(true),
        BaseDesignerNodeDefaultValueResolver("SectionContentTheme"), BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { this.SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #region IPropertyForm propertyName Members

        // Only styling properties apply outside the abstract layout, and only ResponsiveSizes
        // applies inside it. The derived open/close classes also need children, because without
        // children GetWebForm renders only SectionTheme and LabelTheme. Example: under the
        // abstract layout with two children, SectionOpenTheme reaches the break and returns false.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Computed once per call and shared by every case below.
            bool isAbstractLayout = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
            switch (propertyName)
            {
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isAbstractLayout;
                case "ResponsiveSizes":
                    return isAbstractLayout;
                // Collapsing only affects the content section, which exists only when there are
                // children.
                case "StartCollapsed":
                    return Children.Count > 0;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // With no children this falls through the break to the final false.
                    if (Children.Count > 0)
                        return !isAbstractLayout;
                    break;
                // Any property name without a case throws, so each property that uses a visibility
                // resolver needs a case here.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
            return false;
        }

        // Returns true only when a non-null default was produced. Each theme case builds a new
        // ClassType from the current base class formatted with a suffix.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between a lowercase letter and the uppercase letter after
                    // it. Example: CustomerData becomes Customer Data, and myURLField becomes my
                    // URLField because the letters after the U are never preceded by a lowercase
                    // letter.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // Example: a LabelTheme that formats as TextBlock_LineSeparator yields
                    // TextBlock_LineSeparatorOpen.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                // A property mapped to this resolver without a case here throws instead of
                // returning false.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // A helper result of null, such as from the ResponsiveSizes case, makes the caller see
            // no default.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Under the abstract layout, a separator with no children adds one error positioned at
        // this node and fails validation. In every other case validation passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error,
                    new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // The allowed child types depend on the enclosing node. Inside a FiltersNode only
        // variables, actions, action groups and text blocks are added. Otherwise the general set
        // applies, with extra field types inside an AttributesNode. The four container types at
        // the end are allowed everywhere, so separators can nest.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Checked before AttributesNode, so a separator under both kinds of parent takes the
            // filters branch.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside attributes, these field-level types are offered in addition to the
                // general set below.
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
                // SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports an
                // enclosing SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        // Inside attributes or filters, yield break ends the enumeration before any command, so
        // the node offers no commands there.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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

        #endregion

        // Falls back to the base caption when Label is null or empty.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Label))
                    return base.InternalCaption;
                else
                    return this.Label;
            }
        }

        #region Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator Members

        // Registers the content control's name with the root WebFormNode first, then builds a
        // container section with two items. The first is a header holding the title; the second is
        // the content, generated by WebFormHelper with ResponsiveSizes. Each Begin call must stay
        // paired with its End call, or the nesting breaks.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string strDestShortPath = null;

            WebFormNode node = FormDesignerPart.RootElement as WebFormNode;
            strDestShortPath = this.GetControlNameFromId("LineSeparatorContent");
            // Added on every call to this method; the root's NonDeletableTables collection
            // receives the content control name.
            node.NonDeletableTables.Add(strDestShortPath);

            StringBuilder sb = new StringBuilder();

            #region Container
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                {
                    // Fixed class names are used instead of the theme properties. They match the
                    // names that GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode
                    // toggle between.
                    sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        {
                            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
                        }
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                }
                sb.Append(WebLayoutHelper.EndSectionItem());

                sb.Append(WebLayoutHelper.BeginSectionItem());
                {
                    #region Section Content Open
                    // Appends the content section with its children straight into sb through the
                    // ref parameter.
                    WebFormHelper.GenerateResponsiveAttributesInFormSection(strDestShortPath, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
                    #endregion //Section Content Open
                }
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            #endregion //Container

            return sb.ToString();
        }


        // Produces one of three shapes. With children and StartCollapsed, it writes a header and
        // content using the close classes. With children otherwise, it writes the same structure
        // with the open classes. With no children, it writes a plain section holding only the
        // label.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            #region Section
            if (this.Children.Count > 0)
            {
                // Builds a client-side call carrying the four section class names, with a null
                // theme giving an empty string. Example: if only SectionOpenTheme is set and
                // formats as A, the result is ChangeDivClassAndColapseDiv(event, 'A', '', '', '').
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" +
                ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" +
                ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) +
                "')";
                // Created fresh per call, and each key is added once per branch, because
                // Dictionary.Add throws on a duplicate key.
                Dictionary<string, string> divAttributes = new Dictionary<string, string>();

                if (this.StartCollapsed)
                {
                    #region Line Separator Header
                    // The collapsed header starts with the close section and label classes so the
                    // page first renders closed.
                    divAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    divAttributes.Add("class", (this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty);
                    divAttributes.Add("title", this.Tooltip);
                    divAttributes.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttributes, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelCloseTheme != null) ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion //Line Separator Header

                    #region Line Separator Content Closed
                    // The content section uses the LineSeparatorContent id, which the generated
                    // click code refers to.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty));
                    // Children are rendered inside the content section through the ref
                    // StringBuilder.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion //Line Separator Content Close
                }
                else
                {
                    #region Line Separator Header
                    // Same attributes as the collapsed branch but with the open class, so the page
                    // first renders expanded.
                    divAttributes.Add("onclick", onClick);
                    divAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    divAttributes.Add("class", (this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty);
                    divAttributes.Add("title", this.Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttributes, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelOpenTheme != null) ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion //Line Separator Header

                    #region Line Separator Content Open
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), (this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion //Line Separator Content Open
                }
            }
            else
            {
                // No id, onclick or content section is written here, so a childless separator has
                // nothing to toggle.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((this.SectionTheme != null) ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelTheme != null) ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            #endregion //Section

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 0x4DCD;
        }

        // Emits startup code only when StartCollapsed is set. It hides the content and applies the
        // close classes, which are the same three statements the click handler runs when closing,
        // so the initial state matches a closed toggle. Nothing is written otherwise.
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        #endregion //Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator Members

        #region Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator Members

        // Returns null when there are no children, consistent with GetWebForm writing no content
        // section then. Otherwise the generated code checks whether the content is visible.
        // Visible content is hidden and given the Close classes; hidden content is shown and given
        // the Open classes.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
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
            return null;
        }

        // Returns null for any method, so no parameter list is supplied.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for any method, so user-edited parameters are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion //Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator Members
    }
}
