/*
 * Defines a designer node for a titled separator that can collapse, and generates its web-form
 * markup and event code. Class-level attributes declare four panel controls and a TitleClick
 * event. Properties live in the node's property bag, and two resolvers decide per property name
 * whether it is visible and what its default is; each Open/Close theme class defaults to its base
 * theme plus a suffix. GetWebForm writes nested sections with a client-side collapse handler,
 * while GetAbstractWebForm writes a responsive layout. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit matching visibility and class statements for the same
 * named controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.UI.Managers;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each control id ("LineSeparatorContent" and the others) is what the generation methods pass
    /// to GetControlNameFromId; the name pattern carries an {InternalName} placeholder, so
    /// separators with different internal names get different control names.
    /// </summary>
    [ControlDef("LineSeparatorContainer", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Default, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Default, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Default, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.HtmlPanel, ControlVisibilityType_Enum.Default, "LineSeparatorContent_{InternalName}", false)]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// With no value set, GetDefaultValue derives the title from InternalName. A non-empty
        /// Label also becomes the node's caption through InternalCaption.
        /// </summary>
        [Description("Title"), BaseDesignerNodeDefaultValueResolver("InternalName"), NodePropertyDefinition]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Written as the header's title attribute in GetWebForm; IsVisibleProperty hides it when
        /// the form uses the HtmlPanels generator.
        /// </summary>
        [DefaultValue("Maximize/Minimize"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Only read when the node has children: GetWebForm then picks the Close theme classes, and
        /// AppendLineSeparatorInitializtionCode emits hide statements. GetAbstractWebForm does not
        /// read it.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Default comes from WebFormHelper through GetDefaultValue. It is shown only under
        /// HtmlPanels, and GetAbstractWebForm passes it to the responsive section helper.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base class for the title text block; used directly only when the node has no children,
        /// and the source of the LabelOpenTheme and LabelCloseTheme defaults.
        /// </summary>
        [Description("Label Class"), DefaultValue("TextBlock_LineSeparator"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseClassType(BaseClassTypesEnum.Label), Category("Theme")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Has no setter, so the value always comes from the default resolver: LabelTheme plus
        /// "Close", e.g. "TextBlock_LineSeparator" becomes "TextBlock_LineSeparatorClose".
        /// </summary>
        [Description("Label Closed Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Defaults to LabelTheme plus "Open", e.g. "TextBlock_LineSeparatorOpen"; used for the
        /// title when the node has children and is not collapsed.
        /// </summary>
        [Description("Label Opoen Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }
        
        /// <summary>
        /// Used for the single section written when the node has no children, and the base of the
        /// SectionOpenTheme and SectionCloseTheme defaults.
        /// </summary>
        [Description("Section Class"), DefaultValue("Section_LineSeparator"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseClassType(BaseClassTypesEnum.Section), Category("Theme")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }
        
        /// <summary>
        /// Defaults to SectionTheme plus "Open". It is the expanded header class, and it is also
        /// the first class passed to the client-side onclick handler.
        /// </summary>
        [Description("Section Open Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }
        
        /// <summary>
        /// Defaults to SectionTheme plus "Close". It is the collapsed header class, and the second
        /// argument of the onclick handler.
        /// </summary>
        [Description("Section Closed Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section that wraps the children; its Open and Close variants
        /// derive from it.
        /// </summary>
        [Description("Section Content Class"), DefaultValue("Section_LineSeparatorContent"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseClassType(BaseClassTypesEnum.Section), Category("Theme")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Open", e.g. "Section_LineSeparatorContentOpen"; it
        /// is the third onclick argument.
        /// </summary>
        [Description("Section Content Open Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Close"; it is the fourth onclick argument and the
        /// content class when the node starts collapsed.
        /// </summary>
        [Description("Section Content Closed Class"), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Theme"), BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Reads the generator type from the root WebFormNode on each call, so the answers follow
        /// the form's current generator setting.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isHtmlPanels = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HtmlPanels;
            switch (propertyName)
            {
                // The collapse setting only matters when there is content to hide, because
                // GetWebForm only reads it in the branch with children.
                case "StartCollapsed":
                    return Children.Count > 0;

                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !isHtmlPanels;

                // The Open/Close classes are only used in GetWebForm's branch with children, so
                // they are hidden for an empty separator and under HtmlPanels.
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    return Children.Count > 0 && !isHtmlPanels;

                // Only the responsive layout uses ResponsiveSizes, so it is the one property shown
                // exclusively under HtmlPanels.
                case "ResponsiveSizes":
                    return isHtmlPanels;
                
                // Any property with a visibility resolver that is not listed above makes this
                // throw, naming the property and the node path.
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Sets value from the property name and returns whether it is non-null. Unknown names
        /// throw instead of returning false, so every property with a default resolver must have a
        /// case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                #region Default Value
                #region Resposive Class
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                #endregion

                #region Label

                case "Label":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one:
                    // "CustomerAddressInfo" becomes "Customer Address Info", while "HTMLView"
                    // stays unchanged because no lowercase letter comes before an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;


                #endregion

                #region Section
                case "SectionOpenTheme":
                    // Formatting the ClassType uses its string form, so the default
                    // "Section_LineSeparator" gives "Section_LineSeparatorOpen". A null base
                    // formats as an empty string, which gives just "Open".
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "SectionCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                #endregion Section

                #region Section Content
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                #endregion

                case "LabelOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                case "LabelCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                #endregion
            }
            // Every case except ResponsiveSizes always builds a new object, so false can only come
            // from the helper returning null.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// An empty separator is rejected only under HtmlPanels. The error carries a position on
        /// this node, and returning false marks the node invalid.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HtmlPanels)
            {
                output.Add(new OutputError(
                    String.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label),
                    MessageLevel.Error,
                    new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }


        /// <summary>
        /// The allowed children depend on ancestors. FiltersNode is checked first, so a separator
        /// inside both filters and attributes gets the filter list. The four container types at the
        /// end, including LineSeparatorNode itself, are allowed in every context, which lets
        /// separators nest.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, variables, attributes and actions are added on top
                // of the general content types listed next.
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

                // SDT variables are offered only when the node is inside an SDT, as CommonHelpers
                // reports.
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

        /// <summary>
        /// Falls back to the base caption when Label is null or empty, so the tree never shows a
        /// blank caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Label))
                {
                    return base.InternalCaption;
                }
                return Label;
            }
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        #endregion
        #region IGetCommands Members

        /// <summary>
        /// No commands are offered inside attributes or filters sections. Everywhere else the same
        /// eight add-content commands are yielded in a fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (IsInsideParentType<AttributesNode>()
                || IsInsideParentType<FiltersNode>())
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

        #region Methods
        /// <summary>
        /// Returns null for an empty separator, so no event code is produced. Otherwise it emits an
        /// If/Else that hides or shows the content control and swaps header and content classes.
        /// The class names here are fixed strings, equal to the defaults derived from the default
        /// themes, not the node's theme properties.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (Children.Any())
            {

                StringBuilder sb = new StringBuilder();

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
        /// TitleClick takes no parameters, so null is returned for any method definition.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-written parameters are not kept for the generated event.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region Generation

        /// <summary>
        /// Appends to the caller's builder only when StartCollapsed is set. The three statements
        /// match the collapse branch of GenerateTitleClickEvent, so the initial state is the same
        /// one a click on an expanded separator produces.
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
        /// With children, writes a header section holding the title, then a content section
        /// wrapping the children's markup. Without children, writes only a themed section with the
        /// title, with no id, tooltip or click handler.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder generatedCode = new StringBuilder();

            if (Children.Count > 0)
            {
                Dictionary<string, string> attributesBeginSection;

                // Collapsed and expanded differ only in which classes are written: the Close
                // variants for the header, label and content, or the Open variants. The onclick
                // arguments are the same in both.
                if (StartCollapsed)
                {
                    attributesBeginSection = new Dictionary<string, string>();
                    attributesBeginSection.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributesBeginSection.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    attributesBeginSection.Add("title", Tooltip);
                    // The handler receives four class names in a fixed order: header open, header
                    // close, content open, content close. Any null theme becomes an empty string
                    // inside the quotes.
                    attributesBeginSection.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesBeginSection, FormDesignerPart.Model));

                    // Add control header (Title)
                    generatedCode.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // This content section is left open so that the children's markup below lands
                    // inside it; it is closed after GenerateAttributesInFormSection.
                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    attributesBeginSection = new Dictionary<string, string>();
                    attributesBeginSection.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attributesBeginSection.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributesBeginSection.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    attributesBeginSection.Add("title", Tooltip);
                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesBeginSection, FormDesignerPart.Model));

                    // Add control header (Title)
                    generatedCode.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                }

                // Passes the builder by ref so the helper appends the children's markup at the
                // current position, between the content section's begin and end.
                WebFormHelper.GenerateAttributesInFormSection(this, ref generatedCode, webFormPart);

                generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // An empty separator falls back to the base SectionTheme and LabelTheme, because
                // with no content there is no open or closed state.
                generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));

                // Add control header (Title)
                generatedCode.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));

                generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return generatedCode.ToString();
        }

        #endregion

        #region Abstract Web Form Generation
        
        /// <summary>
        /// Writes a container section with two items: the first holds a header section with the
        /// title, the second the responsive content section with the children. The classes are
        /// fixed Open names, and StartCollapsed and the theme properties are not read.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            string sectionName = GetControlNameFromId("LineSeparatorContent");
            // Registers the content section's name on the shared root WebFormNode before any
            // markup is written, marking that table as one that must not be deleted.
            webFormNode.NonDeletableTables.Add(sectionName);

            StringBuilder generatedCode = new StringBuilder();

            generatedCode.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            generatedCode.Append(WebLayoutHelper.BeginSectionItem());

            generatedCode.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            generatedCode.Append(WebLayoutHelper.BeginSectionItem());
            generatedCode.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            generatedCode.Append(WebLayoutHelper.EndSectionItem());
            generatedCode.Append(WebLayoutHelper.EndSection());

            generatedCode.Append(WebLayoutHelper.EndSectionItem());
            generatedCode.Append(WebLayoutHelper.BeginSectionItem());

            // Writes the named content section with the fixed open class and the children's
            // markup, passing ResponsiveSizes, and appends to the same builder by ref.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(sectionName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref generatedCode, webFormPart);

            generatedCode.Append(WebLayoutHelper.EndSectionItem());
            generatedCode.Append(WebLayoutHelper.EndSection());

            return generatedCode.ToString();
        }

        #endregion
    }
}
