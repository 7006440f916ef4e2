/*
 * Defines a designer node for a titled, collapsible section of a web panel, whose header text
 * block toggles a content area that holds child nodes. Its properties hold the title, tooltip,
 * start state, responsive sizes and a set of theme classes. The open and closed class variants
 * default to a base class with "Open" or "Close" appended, through GetDefaultValue.
 * IsVisibleProperty decides which properties show, from whether the root WebFormNode uses the
 * WebForm generator and whether the node has children. ResponsiveSizes, read only by
 * GetAbstractWebForm, shows under that generator, while the theme classes read by GetWebForm show
 * otherwise. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit event code that
 * toggles the content control, using the same control ids as the form generators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;                    //For Category and Description
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;      //For ControlDefAttribute
using Jalnora.SELDAZO.ObjectDesigner.Interop;        //For NodeDefinitionAttribute
using Jalnora.SELDAZO.ObjectDesigner.Types;          //For ClassType
using Jalnora.SELDAZO.ObjectDesigner.UDM;            //For BaseDesignerNode
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;		//For MethodDefAttribute
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef pairs an id, which this class later passes to GetControlNameFromId, with a
    /// name pattern built on {InternalName}. The MethodDef binds TitleClick to the title text
    /// block's Click, and GenerateTitleClickEvent carries the matching
    /// BaseDesignerNodeMethodImplementer attribute.
    /// </summary>
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Base, ControlVisibilityType_Enum.FormDesigner, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Base, ControlVisibilityType_Enum.FormDesigner, "LineSeparatorHeader_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Body, MethodVisibilityType_Enum.FormDesigner, "LineSeparatorTitle_{InternalName}.Click", true)]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Base, ControlVisibilityType_Enum.FormDesigner, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Base, ControlVisibilityType_Enum.FormDesigner, "LineSeparatorContent_{InternalName}", false)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region PROPERTIES
        /// <summary>
        /// Title
        /// </summary>
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinitionAttribute]
        public string Label
        {
            // The Label is the text of the title text block in every generated layout, and it
            // replaces InternalCaption when it is not empty. Its default comes from InternalName
            // through the "Label" case of GetDefaultValue.
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Gets or sets the 'Tooltip' property.
        /// Resolvers: OnParentChange
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            // Written as the header section's title attribute, in both GetWebForm branches that
            // have children. It is hidden when the root uses the WebForm generator.
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Shown only once the node has children. In GetWebForm it selects the closed classes, and
        /// AppendLineSeparatorInitializtionCode uses it to emit code that hides the content at
        /// start.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Gets or sets the 'Responsive Sizes' property.
        /// Resolvers: OnAddOrRemoveNode, OnParentChange
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // The default comes from
            // WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection. The value is
            // handed to GenerateResponsiveAttributesInFormSection when the abstract form is built.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Gets or sets the 'Label Class'.
        /// </summary>
        [Description("Label Class")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType LabelTheme
        {
            // The base class from which LabelOpenTheme and LabelCloseTheme derive their defaults.
            // It is also the title class in the childless layout of GetWebForm.
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Closed state Label Class'.
        /// </summary>
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType LabelCloseTheme
        {
            // There is no setter, so the value only ever comes from the default resolver. For
            // example, a LabelTheme that formats as "TextBlock_LineSeparator" yields
            // "TextBlock_LineSeparatorClose".
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Gets or sets the 'Open State Label Class'.
        /// </summary>
        [Description("Label Opoen Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType LabelOpenTheme
        {
            // The title class used when the section starts expanded. Its default is LabelTheme's
            // text with "Open" appended.
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Theme'.
        /// </summary>
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.Item)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionTheme
        {
            // Used directly only when the node has no children. It also seeds the defaults of
            // SectionOpenTheme and SectionCloseTheme.
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Closed state Theme'.
        /// </summary>
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionCloseTheme
        {
            // The header class when StartCollapsed is set. It is also the second class passed to
            // the client-side toggle call.
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Open State Theme'.
        /// </summary>
        [Description("Section Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionOpenTheme
        {
            // The header class when the section starts open. It is also the first class passed to
            // the client-side toggle call.
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Content Theme'.
        /// </summary>
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.Item)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionContentTheme
        {
            // The base class from which the content section's open and closed classes derive. It
            // is not itself written by GetWebForm.
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Content Open Theme'.
        /// </summary>
        [Description("Section Content Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionContentOpenTheme 
        {
            // The content section class when the section starts open. It is the third class in the
            // toggle call.
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Gets or sets the 'Section Content Closed State Theme'.
        /// </summary>
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [CategoryAttribute("Theme")]
        public ClassType SectionContentCloseTheme
        {
            // The content section class when StartCollapsed is set. It is the fourth class in the
            // toggle call.
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion

        /// <summary>
        /// Reads the generator from the root WebFormNode, so it expects the form's root element to
        /// be one.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool IsWeb = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebForm);
            switch (propertyName)
            {
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The derived classes are only used by GetWebForm once children exist, so they
                    // stay hidden for an empty node and under the WebForm generator.
                    return this.Children.Count > 0 && !IsWeb;
                case "StartCollapsed":
                    return this.Children.Count > 0;
                case "ResponsiveSizes":
                    return IsWeb;
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !IsWeb;
                default:
                    // Any property name without a case above ends here and throws, with the
                    // property name and node path in the message.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Reads the base classes from the passed property bag rather than from this node's
        /// getters. Each derived default therefore reflects the bag's current base value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LabelCloseTheme":
                    // string.Format calls the ClassType's ToString, so the derived name is that
                    // text plus the suffix.
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Label":
                    // Inserts a space between a lowercase letter and the uppercase letter after
                    // it. For example, "CustomerData" matches "rD" and becomes "Customer Data".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
			// Only a null result reports that no default was produced. Unknown names never reach
			// this line, because the default case throws.
			return (value != null);
        }

        /// <summary>
        /// The row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Validation fails only under the WebForm generator. There an empty separator adds an
        /// error located at this node and returns false, while in other generators an empty node is
        /// accepted.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            //LineSeparator Node needs to contain other nodes inside to itself container node
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebForm)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, this.Label), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Child types come in tiers. Inside a FiltersNode only four filter-friendly types are
        /// offered. Elsewhere the general set is offered, with attribute-level types added first
        /// inside an AttributesNode. The filters check runs first, so it wins when both ancestors
        /// exist.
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
                // Inside an AttributesNode these are offered in addition to the general list that
                // follows, not instead of it.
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
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These container types are allowed in every tier, including another
            // LineSeparatorNode, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
            yield break;
        }

        #region IGetCommands Members

        /// <summary>
        /// No commands are offered inside attributes or filters. Everywhere else the same eight
        /// commands are yielded, in this order, with a new instance on each enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            else
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();
                yield break;
            }
        }

        #endregion

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption while Label is null or empty.
                if (string.IsNullOrEmpty(this.Label))
                {
                    return base.InternalCaption;
                }
                return this.Label;
            }
        }

        /// <summary>
        /// Generates the web form from the specified node.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Builds an outer container section with two items: a header section holding the
            // title, and the content item. The classes are the fixed "Open" names whatever
            // StartCollapsed holds.
            StringBuilder sb = new StringBuilder();
            string componentName;

            // The content control's name is added to the root's NonDeletableTables before any
            // markup is written.
            componentName = (string)this.GetControlNameFromId("LineSeparatorContent");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(componentName);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            // The second item of the container is filled by the helper, which appends the children
            // to sb through the ref argument, using the content name and the responsive sizes.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            WebFormHelper.GenerateResponsiveAttributesInFormSection((object)componentName, "Section_LineSeparatorContentOpen", (object)this.ResponsiveSizes, (object)this, ref sb, (object)webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

            //Close all content
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

            // By here every BeginSection and BeginSectionItem has a matching end, with the last
            // EndSection closing the container opened first.
            return sb.ToString();
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> sectionProps;
            // With children, a header and a content section are emitted. Without children, only a
            // plain titled section is emitted, with no toggle and no content.
            if (this.Children.Count > 0)
            {
                // The collapsed and open branches differ only in the header, title and content
                // classes. The toggle call and the children are the same in both.
                if (this.StartCollapsed)
                {
                    sectionProps = new Dictionary<string, string>();
                    sectionProps.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    sectionProps.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                    sectionProps.Add("title", this.Tooltip);
                    // The four classes are passed in the order open header, closed header, open
                    // content, closed content, each inside single quotes. A null class becomes an
                    // empty string between the quotes.
                    sectionProps.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionProps, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                    // The children are written by the helper into the same builder, between this
                    // BeginSection and the matching EndSection.
                    WebFormHelper.GenerateAttributesInFormSection((object)this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    sectionProps = new Dictionary<string, string>();
                    sectionProps.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    sectionProps.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    sectionProps.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                    sectionProps.Add("title", this.Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionProps, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection((object)this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // This path uses only the base SectionTheme and LabelTheme, which matches the
                // derived classes being hidden while there are no children.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Appends three lines of event code only when StartCollapsed is set, and nothing
        /// otherwise. They hide the content control and set fixed closed class names, not the theme
        /// properties. These are the same statements as the first branch of
        /// GenerateTitleClickEvent.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }
        #region IMethodsGenerator

        /// <summary>
        /// Returns null when there are no children, so an empty separator gets no click body.
        /// Otherwise it emits an If/Else on the content control's Visible, so each click flips it.
        /// For example, with the content visible, it hides the content and applies
        /// Section_LineSeparatorContentClose and Section_LineSeparatorClose.
        /// </summary>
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

        /// <summary>
        /// The TitleClick event takes no parameters, so null is returned for any method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false for every method means user-supplied parameters are never kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion
    }

}
