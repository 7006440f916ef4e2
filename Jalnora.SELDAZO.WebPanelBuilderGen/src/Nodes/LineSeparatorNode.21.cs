/*
 * Defines a designer node for a collapsible line separator: a titled header section above a
 * content section that holds the node's children. Property values live in the node's property bag.
 * GetDefaultValue derives each Open/Close class name from one of three base theme classes, and
 * IsVisibleProperty hides properties by child count and by the root form's generator. GetWebForm
 * emits sections with an inline onclick that swaps classes in the page. GetAbstractWebForm emits a
 * layout whose collapse state is driven by generated event code:
 * AppendLineSeparatorInitializtionCode sets the collapsed start, and GenerateTitleClickEvent
 * toggles it, so both must use the same control names and class literals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef id here is the key the generators pass to GetControlNameFromId, and its
    /// template embeds InternalName. The MethodDef binds TitleClick to the title control's Click,
    /// and GenerateTitleClickEvent supplies its body through
    /// BaseDesignerNodeMethodImplementer("TitleClick").
    /// </summary>
    [ControlDef("LineSeparatorContainer", ControlType_Enum.PanelTransparent, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorContainer_{InternalName}")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.PanelTransparent, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorTitle_{InternalName}")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.PanelTransparent, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorHeader_{InternalName}")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.PanelTransparent, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorContent_{InternalName}")]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="Label")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysVisible, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties
        /// <summary>
        /// With no stored value, the default comes from GetDefaultValue, which splits InternalName
        /// into words. InternalCaption also shows this text when it is non-empty.
        /// </summary>
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Rendered as the header's title attribute in GetWebForm. IsVisibleProperty shows it only
        /// when the root form's generator is not DVelop.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the node has children. When true, GetWebForm renders the closed branch,
        /// and AppendLineSeparatorInitializtionCode emits code that hides the content at start.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only for the DVelop generator. GetAbstractWebForm passes it to the responsive
        /// helper that lays out the children.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Base class for the title. Used directly only when there are no children; the Open and
        /// Close variants are derived from it by suffix.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.ControlClass)]
        [DefaultValue("TextBlock_LineSeparator")]
        [Category("Theme")]
        [Description("Label Class")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }
        
        /// <summary>
        /// There is no setter, so the value always comes from GetDefaultValue as LabelTheme plus
        /// "Close". For example, the default "TextBlock_LineSeparator" gives
        /// "TextBlock_LineSeparatorClose".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base class for the header section. GetDefaultValue derives SectionOpenTheme and
        /// SectionCloseTheme from it, and it is used as-is for the section of a separator with no
        /// children.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [DefaultValue("Section_LineSeparator")]
        [Description("Section Class")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section. The content's Open and Close classes are derived
        /// from it with the same suffix rule.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [DefaultValue("Section_LineSeparatorContent")]
        [Category("Theme")]
        [Description("Section Content Class")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        [Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        #endregion Properties

        #region Handle Visibility
        /// <summary>
        /// Decides property-grid visibility from two inputs: whether the node has children, and
        /// whether the root WebFormNode uses the DVelop generator.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Assumes the root element is a WebFormNode; the cast yields null for any other root
            // type.
            bool forWeb = ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DVelop);

            switch (propertyName)
            {
                case "StartCollapsed":
                    return (Children.Count() > 0);
                case "ResponsiveSizes":
                    return forWeb;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The open/close variants only matter when there is content to collapse. They
                    // are also hidden for DVelop, whose layout uses fixed class literals instead.
                    return (Children.Count() > 0) && !forWeb;
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !forWeb;
            }

            // Any property that declares a visible resolver but has no case above ends up here.
            // Adding such a property requires adding a case.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion Handle Visibility

        #region Handle Default Values

        /// <summary>
        /// Called for properties that declare BaseDesignerNodeDefaultValueResolver. Each Open/Close
        /// variant is recomputed from the current base class, so changing a base theme changes
        /// every variant that has no stored value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out Object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space only between a lowercase letter and the uppercase letter
                    // after it. For example, "CustomerInfo" becomes "Customer Info", while
                    // "HTTPServer" stays unchanged. A null InternalName makes Regex.Replace throw.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "LabelOpenTheme":
                    // The ClassType is formatted through its string form. With the default
                    // LabelTheme this yields "TextBlock_LineSeparatorOpen", the same literal that
                    // GetAbstractWebForm hard-codes.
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
                default:
                    // A property without a case here cannot get a default, and asking for one
                    // throws.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Reports whether a default was produced. Only a null from the responsive-sizes helper
            // can make this false, since every other case builds a new object or string.
            return (value != null);
        }
        #endregion Handle Default Values

        #region Function

        /// <summary>
        /// Delegates to the shared helper, which reads the layout from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion Function

        #region Validations

        /// <summary>
        /// A separator with children always passes. Without children it fails only under the DVelop
        /// generator; other generators render a childless separator as a plain title in GetWebForm.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (Children.Count() != 0)
                return true;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DVelop)
                return true;

            output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }
        #endregion Validations

        #region Support childs nodes
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, only filter-style controls plus the four container types
            // at the end are allowed.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, attribute-level items are added on top of the
                // general list below.
                if (IsInsideParentType<AttributesNode>())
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

                // SDT variable children are offered only when some ancestor is an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These container types are allowed in every context, including a nested
            // LineSeparatorNode.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion Support childs nodes

        #region Product Commands
        /// <summary>
        /// The grid, attribute and SDT creation commands are offered only when the separator is
        /// outside both attributes and filters sections; otherwise the sequence is empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
            {
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
                yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
            }
        }
        #endregion

        #region Appearence properties
        /// <summary>
        /// Falls back to the base caption only when Label is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Label))
                    return base.InternalCaption;

                return Label;
            }
        }
        #endregion

        #region Inner Web Forms
        /// <summary>
        /// Builds the DVelop layout: a container section with one item holding the header and its
        /// title, and a second item holding the content. The classes are the fixed Open literals
        /// whatever StartCollapsed says; the collapsed state is applied by the generated
        /// initialization code instead.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            string contentName = GetControlNameFromId("LineSeparatorContent");
            // Registers the content section's control name in the root form's NonDeletableTables
            // each time the layout is generated.
            webFormNode.NonDeletableTables.Add(contentName);

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            // These literal class names must match those written by GenerateTitleClickEvent and
            // AppendLineSeparatorInitializtionCode, which swap between the Open and Close pairs.
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // Lays the children out inside the content section using ResponsiveSizes. The
            // StringBuilder is passed by ref so the helper appends in place.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Chooses among three renderings. With children and StartCollapsed, it uses the Close
        /// classes; with children otherwise, it uses the Open classes; with no children, it renders
        /// a single section holding only the title.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> dictHeader;

            if (Children.Count() > 0)
            {
                if (StartCollapsed)
                {
                    #region Close Label
                    dictHeader = new Dictionary<string, string>();
                    dictHeader.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    // A null theme becomes an empty class rather than throwing, and the same null
                    // check is applied to every theme read below.
                    dictHeader.Add("class", ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty));
                    dictHeader.Add("title", Tooltip);
                    // Passes four class names in a fixed order: section open, section close,
                    // content open, content close. The open branch builds the same string, so the
                    // order must stay the same in both.
                    dictHeader.Add("onclick", string.Concat("ChangeDivClassAndColapseDiv(event, '", ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty), "', '", ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty), "', '", ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty), "', '", ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty), "')"));

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictHeader, FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), ((LabelCloseTheme != null) ? LabelCloseTheme.ToString() : string.Empty), Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion Close Label

                    #region Content
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty)));
                    // Children are rendered inside the content section between its begin and end
                    // markers.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion Content
                }
                else
                {
                    #region Open Label
                    dictHeader = new Dictionary<string, string>();
                    dictHeader.Add("onclick", string.Concat("ChangeDivClassAndColapseDiv(event, '", ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty), "', '", ((SectionCloseTheme != null) ? SectionCloseTheme.ToString() : string.Empty), "', '", ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty), "', '", ((SectionContentCloseTheme != null) ? SectionContentCloseTheme.ToString() : string.Empty), "')"));
                    dictHeader.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    dictHeader.Add("class", ((SectionOpenTheme != null) ? SectionOpenTheme.ToString() : string.Empty));
                    dictHeader.Add("title", Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictHeader, FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), ((LabelOpenTheme != null) ? LabelOpenTheme.ToString() : string.Empty), Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion Open Label

                    #region Content
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), ((SectionContentOpenTheme != null) ? SectionContentOpenTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    #endregion Content
                }
            }
            else
            {
                // With no children there is no header id, no tooltip and no onclick, because there
                // is nothing to collapse.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(((SectionTheme != null) ? SectionTheme.ToString() : string.Empty)));
                sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), ((LabelTheme != null) ? LabelTheme.ToString() : string.Empty), Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }
        #endregion Inner Web Forms

        #region Methods

        public override int GetHelpPageId()
        {
            return 19917;
        }

        #endregion Methods

        #region Parser

        /// <summary>
        /// Emits start-up code only when StartCollapsed is true. The three lines match the collapse
        /// branch of the TitleClick event, so the first click opens the content.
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
        #endregion Parser

        #region TitleClick Event

        /// <summary>
        /// Returns null when there are no children, so no click handler body is produced for an
        /// empty separator.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]        
        public string GenerateTitleClickEvent()
        {
            if (Children.Any())
            {
                StringBuilder sb = new StringBuilder();

                // The content's Visible flag is the toggle state. The collapse branch hides the
                // content and applies the Close classes; the Else branch shows it and applies the
                // Open classes.
                sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");

                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");

                sb.AppendLine("Else");

                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");

                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns null for every method, including TitleClick.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion TitleClick Event
    }
}
