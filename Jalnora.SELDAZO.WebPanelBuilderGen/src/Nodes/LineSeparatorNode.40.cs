/*
 * Defines a web panel designer node that draws a titled separator. When it has children, the title
 * becomes a clickable header that shows or hides a content section beneath it. Settings are kept
 * through GetPropertyValue/SetPropertyValue. The Open and Close theme classes are derived from a
 * base theme by GetDefaultValue, and IsVisibleProperty shows or hides settings depending on
 * whether the root WebFormNode uses the AbstractLayout generator. GetWebForm writes classic markup
 * whose client-side onclick switches the themes. GetAbstractWebForm writes a layout that starts
 * open, so AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent emit event code that
 * sets the collapsed state and toggles it at run time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares four controls (outer container, header, title text block, content section) that the
    /// generators look up with GetControlNameFromId, and a TitleClick event bound to the title's
    /// Click, whose body comes from GenerateTitleClickEvent.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "LineSeparatorTitle_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "LineSeparatorTitle_{InternalName}.Click", true)]

    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region NodeProperties
        #region Layout
        /// <summary>
        /// Shown as the separator title. When unset, GetDefaultValue builds it from InternalName,
        /// and InternalCaption shows it in the designer.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Written as the header's title attribute in GetWebForm. IsVisibleProperty hides it under
        /// AbstractLayout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Chooses whether the content section is first rendered hidden, in GetWebForm's class
        /// choice and in AppendLineSeparatorInitializtionCode. It is only offered when the node has
        /// children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Only offered under AbstractLayout, where GetAbstractWebForm passes it on to lay out the
        /// children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region Theme
        /// <summary>
        /// Base theme for the title text block. It is used as is when the node has no children, and
        /// its text seeds LabelOpenTheme and LabelCloseTheme.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Class")]
        [Category("Theme")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }
        /// <summary>
        /// Read-only and derived from LabelTheme plus "Open". It is used for the title when the
        /// separator starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Opoen Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme
        {
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }
        /// <summary>
        /// Has no setter, so its value can only come from GetDefaultValue: the LabelTheme text
        /// followed by "Close". It is used for the title when StartCollapsed is set.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme
        {
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }
        /// <summary>
        /// Header class used only when there are no children. With children, the Open/Close
        /// variants derived from it replace it.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Class")]
        [Category("Theme")]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }
        /// <summary>
        /// Header class when expanded, and the first class name passed to the onclick handler.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Open Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }
        /// <summary>
        /// Header class when collapsed, and the second class name passed to the onclick handler.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }
        /// <summary>
        /// Base class for the content section, from which the Open/Close content classes are
        /// derived.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Class")]
        [Category("Theme")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }
        /// <summary>
        /// Content section class when expanded, and the third onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Open Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }
        /// <summary>
        /// Content section class when collapsed, and the fourth onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Closed Class")]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        #endregion
        #endregion

        #region Methods/Conditions
        /// <summary>
        /// Decides which settings the property grid shows. The collapse-related themes need
        /// children, the classic-markup themes need the classic generator, and ResponsiveSizes
        /// needs AbstractLayout. Any other property name throws, naming this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The generator choice on the root WebFormNode drives both branches below.
            bool abstractLayout = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
            switch (propertyName)
            {
                case "StartCollapsed":
                    return Children.Count > 0;
                case "Tooltip":
                case "SectionContentTheme":
                case "SectionTheme":
                case "LabelTheme":
                    return !abstractLayout;
                case "SectionCloseTheme":
                case "SectionOpenTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                    // Open/Close themes only matter for the collapsible form, which GetWebForm
                    // only writes when there are children, and AbstractLayout ignores them.
                    return Children.Count > 0 && !abstractLayout;
                case "ResponsiveSizes":
                    return abstractLayout;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        /// <summary>
        /// Supplies defaults for properties marked with a default resolver. It returns true when a
        /// non-null value was produced, and throws for any property name not handled here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Splits camel case by putting a space between a lowercase letter and the
                    // uppercase letter after it. For example, "orderLineItems" becomes "order Line
                    // Items", while "ABCDef" is left unchanged because no lowercase letter comes
                    // before an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // Appends "Open" to the LabelTheme text. If LabelTheme renders as
                    // TextBlock_LineSeparator, the derived class is TextBlock_LineSeparatorOpen.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "ResponsiveSizes":
                    // Defers to the same responsive-size default as an attributes section.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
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
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            return value != null;
        }
        /// <summary>
        /// Delegates row and cell layout entirely to WebFormHelper for this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        /// <summary>
        /// Under AbstractLayout a separator must contain children. It reports an error positioned
        /// on this node and fails validation otherwise. The classic generator accepts an empty
        /// separator and renders it as a plain title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lists the node types that may be added as children, depending on where the separator
        /// sits. The FiltersNode check runs first, so a separator inside both a filters and an
        /// attributes parent gets the short filter list. The grouping types at the end are allowed
        /// in every case, including nested separators.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, field-level controls are allowed in addition to
                // the general list below.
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
                // SDT variables are only offered when the node sits inside an SDT.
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

        #region Commands
        /// <summary>
        /// Offers the grid and attribute creation commands only outside attributes and filters
        /// sections. Inside either of them the sequence is empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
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

        #region Generator
        /// <summary>
        /// The designer shows the title when one is set, and falls back to the base caption for a
        /// null or empty Label.
        /// </summary>
        public override string InternalCaption
        {
            get 
            {
                if (string.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                else
                    return Label;
            }
        }
        /// <summary>
        /// Writes the AbstractLayout form: an outer section with two items, a header holding the
        /// title, then the content section holding the children. Open class names are fixed here,
        /// so any collapsed start state has to come from AppendLineSeparatorInitializtionCode at
        /// run time.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The content section's name is added to the root's NonDeletableTables before anything
            // is written, so it is registered even though the children are laid out inside it
            // later.
            string container = GetControlNameFromId("LineSeparatorContent");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(container);

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());

            // Lays out the children inside the content section using ResponsiveSizes, appending to
            // the same builder through ref.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(container, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }
        /// <summary>
        /// Writes the classic form. With children, it writes a clickable header section holding the
        /// title, then a content section holding the children, choosing Close or Open classes from
        /// StartCollapsed. Without children, it writes only a section with the title using the base
        /// themes, with no onclick and no content section.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count > 0)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                // The client handler is passed the four class names in the order header open,
                // header close, content open, content close. A null theme is passed as an empty
                // string, so the handler is always called with four arguments.
                string onclick = "ChangeDivClassAndColapseDiv(event, '" +
                    (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
                    (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
                    (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                    (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')";

                // Collapsed start: header, title and content all take their Close classes, so the
                // page first renders with the content in its closed style.
                if (StartCollapsed)
                {
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    attributes.Add("title", Tooltip);
                    attributes.Add("onclick", onclick);

                    sb.Append(CommonWebFormHelper.BeginSection(attributes, FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(CommonWebFormHelper.EndSection());
                    sb.Append(CommonWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    attributes.Add("onclick", onclick);
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    attributes.Add("title", Tooltip);

                    sb.Append(CommonWebFormHelper.BeginSection(attributes, FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(CommonWebFormHelper.EndSection());
                    sb.Append(CommonWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                }

                // Children are generated between the content section's begin and end, so this call
                // has to stay before the EndSection that follows.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(CommonWebFormHelper.EndSection());
            }
            else
            {
                // No children, so there is nothing to collapse. Only the base SectionTheme and
                // LabelTheme are used.
                sb.Append(CommonWebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(CommonWebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19917;
        }

        #region AppendLineSeparatorInitializtionCode_Method
        /// <summary>
        /// Appends event-code lines that start the separator collapsed. It hides the content and
        /// sets the Close theme classes by fixed names rather than from this node's theme
        /// properties. Nothing is appended when StartCollapsed is false.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }
        #endregion

        #endregion

        #region Methods/Events
        /// <summary>
        /// Builds the TitleClick body, which toggles the content's visibility and swaps header and
        /// content between the fixed Open and Close theme classes. It returns null when there are
        /// no children, since there is then no content section to toggle.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
                return null;
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// The TitleClick event takes no generated parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Parameters the user may have typed for these methods are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion
    }
}
