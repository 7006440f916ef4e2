/*
 * Defines a designer node for a titled separator that can collapse and expand the child nodes
 * placed under it in a web panel layout. Property defaults come from GetDefaultValue: the Label is
 * split from InternalName, and each Open/Close theme is its base theme name plus a suffix.
 * IsVisibleProperty shows or hides properties depending on whether the root form uses the
 * WorkWithPlus generator and whether the node has children. The node emits markup in two ways:
 * GetAbstractWebForm builds nested layout sections, and GetWebForm builds an HTML header with a
 * click handler and a content section. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that toggles the content's visibility and
 * classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first argument of each ControlDef is the id that later code passes to
    /// GetControlNameFromId to get the control name for the container, header, title and content.
    /// </summary>
    [NodeDefinition("LineSeparator", false, typeof(Icons), "LineSeparator", CaptionProperties = "Label", InternalNameVisible = true, InternalNameDescription = "ControlName")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "LineSeparatorContainer_{InternalName}")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "LineSeparatorHeader_{InternalName}")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "LineSeparatorContent_{InternalName}")]
   

    [MethodDef("TitleClick", MethodType_Enum.CodeBlockVisible, MethodVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
         /// <summary>
         /// When no value has been set, the default comes from the "Label" case of GetDefaultValue,
         /// which is derived from InternalName.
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
        /// Shown only when the root form does not use WorkWithPlus, and emitted as the header's
        /// title attribute in GetWebForm.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(@"Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
 
        /// <summary>
        /// Shown only when the node has children, because a separator without children renders no
        /// collapsible content.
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
        /// Shown only for WorkWithPlus forms, where GetAbstractWebForm passes these sizes to the
        /// responsive content section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Themes

        /// <summary>
        /// Base label class; LabelOpenTheme and LabelCloseTheme default to this name plus "Open" or
        /// "Close".
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.LineSeparator)]
        [DefaultValue(@"TextBlock_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"),Description("Label Class")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Read-only, so its value normally comes from GetDefaultValue as LabelTheme plus "Open".
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme"), Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Has no setter, so this value is only ever the resolved default of LabelTheme plus
        /// "Close".
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
         [Category("Theme"), Description("Label Closed Class")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }


        /// <summary>
        /// Base header section class; GetWebForm uses it directly only when the node has no
        /// children.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [DefaultValue(@"Section_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Class")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Header class while expanded; it is also the first argument of the onclick handler.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Category("Theme"), Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

         /// <summary>
         /// Header class while collapsed; it is also the header's initial class when StartCollapsed
         /// is set.
         /// </summary>
         [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Category("Theme"), Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        #region Section Content Themes

        /// <summary>
        /// Base class for the content section, from which the Open and Close content classes are
        /// derived.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [DefaultValue(@"Section_LineSeparatorContent")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Content Class")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Content section class while expanded; it is the third argument of the onclick handler.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Category("Theme"), Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

         /// <summary>
         /// Content section class while collapsed; it is the fourth argument of the onclick
         /// handler.
         /// </summary>
         [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Category("Theme"), Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        #endregion

        #endregion
        #region Overriden methods

        /// <summary>
        /// Decides property-grid visibility from two facts: whether the root form uses
        /// WorkWithPlus, and whether this node has children.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Requires the designer root to be a WebFormNode; any other root makes the cast yield
            // null and the property access throw.
            bool isWorkWithPlus = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus;
            switch (propertyName)
            {
                case "SectionTheme":
                case "SectionContentTheme":
                case "LabelTheme":
                case "Tooltip":
                    return !isWorkWithPlus;
                case "SectionOpenTheme":
                case "LabelOpenTheme":
                case "SectionContentOpenTheme":
                case "SectionCloseTheme":
                case "LabelCloseTheme":
                case "SectionContentCloseTheme":
                    // The Open/Close variants only matter when there is content to collapse, and
                    // are hidden for WorkWithPlus.
                    return this.Children.Count > 0 && !isWorkWithPlus;
                case "ResponsiveSizes":
                    return isWorkWithPlus;
                case "StartCollapsed":
                    return this.Children.Count > 0;
                // Every property that has a visibility resolver must appear in this switch, or the
                // query throws.
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

            }
        }

        
        /// <summary>
        /// Resolves the default for one property into value and returns true only when a non-null
        /// value was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            value = null;
            switch (propertyName)
            {
                // Inserts a space between a lowercase letter and the uppercase letter after it, so
                // "CustomerData" becomes "Customer Data" while "ABCDef" stays unchanged.
                case "Label": value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                // Formats the resolved base ClassType with a suffix, so "TextBlock_LineSeparator"
                // becomes "TextBlock_LineSeparatorOpen"; a null base formats as just "Open".
                case "LabelOpenTheme": value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme": value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme": value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme": value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme": value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme": value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                // Delegates to the same helper that computes responsive defaults for attribute
                // sections.
                case "ResponsiveSizes": value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                // As in IsVisibleProperty, any property without a case here makes the resolution
                // throw instead of silently returning no default.
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // The Label and theme cases always assign a non-null value, so false can only come
            // from the ResponsiveSizes helper.
            return value != null;

        }

        public string[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by the shared helper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // On WorkWithPlus forms a separator must contain children; other generators accept an
            // empty separator, which then renders as a plain title.
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus)
            {
                // The message is built from InternalName and Label and positioned on this node so
                // the designer can point to it.
                output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The allowed child types depend on the enclosing container: inside FiltersNode, inside
        /// AttributesNode, or elsewhere.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters container only simple input and display nodes are allowed, plus the
            // nesting containers listed at the end.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes container, attribute-level nodes are added on top of the
                // general list below.
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
                    yield return typeof(TextBlockNode);
                }
                // These layout and data nodes are offered in every context except inside
                // FiltersNode.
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
                // SDT variable nodes are offered only when the separator sits inside an SDT
                // structure.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // Grouping containers, including another separator, are allowed in every context, so
            // separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Offers the grid and attribute creation commands only outside attributes and filters
        /// containers; inside them the sequence is empty.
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

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Label is null or empty, so the tree never
                // shows a blank name.
                return (String.IsNullOrEmpty(Label) ? base.InternalCaption : Label);
            }
        }

        /// <summary>
        /// Builds layout markup as a container section with two items: a header section holding the
        /// title text block, and a content section filled by the responsive helper.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string lineSeparatorContent;
            StringBuilder sb;
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            lineSeparatorContent = this.GetControlNameFromId("LineSeparatorContent");
            // Registers the content control name with the root form's NonDeletableTables before
            // any markup is built.
            webFormNode.NonDeletableTables.Add(lineSeparatorContent);
            sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The header and title use fixed "Open" class names here, not the theme properties.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper appends the child content straight into sb (passed by ref) inside the
            // currently open section item, so every Begin call before it must match an End call
            // after it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(lineSeparatorContent, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Produces one of three shapes: collapsed header plus content, expanded header plus
        /// content, or, when there are no children, a plain section with only the title.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count > 0)
            {
                // The collapsed and expanded branches differ only in which class set starts on the
                // header, title and content.
                if (StartCollapsed)
                {
                    Dictionary<string, string> attributesHeader = new Dictionary<string, string>();
                    attributesHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    // A null theme becomes an empty class rather than the text "null".
                    attributesHeader.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    attributesHeader.Add("title", Tooltip);
                    // The handler receives four classes in the order header open, header close,
                    // content open, content close; with default themes these are
                    // 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
                    // 'Section_LineSeparatorContentOpen' and 'Section_LineSeparatorContentClose'.
                    attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) +
                            "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) +
                            "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesHeader, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // The content section starts with the closed content class, matching the
                    // collapsed header.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                    // Children are rendered inside the content section, between its Begin and End
                    // calls.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // Same keys as the collapsed branch; only the initial classes differ.
                    Dictionary<string, string> attributesHeader = new Dictionary<string, string>();
                    attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) +
                            "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) +
                            "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attributesHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    attributesHeader.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    attributesHeader.Add("title", Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesHeader, this.FormDesignerPart.Model));
                    // The title starts with the open label class so it matches the expanded
                    // header.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children, no header id, tooltip, click handler or content section is
                // emitted; only the title inside the base section class.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Appends startup event code only when StartCollapsed is set: it hides the content and
        /// gives the content and header their closed classes.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                // Uses fixed ThemeClass names, not the theme properties, so these lines must stay
                // consistent with the class names in GenerateTitleClickEvent.
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Implements the TitleClick method declared on the class, whose event is bound to the
        /// title control's Click.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // Returns null when there are no children, since there is then no content to toggle.
            if(this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                // Emits an If/Else that toggles the content's Visible flag and swaps the content
                // and header classes between the Close and Open names.
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                sb.AppendLine( this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // The TitleClick code takes no parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Parameters the user edited are not kept; TitleClick has none to keep.
            return false;
        }
                
    }
}
