/*
 * Models a collapsible, titled section in the web panel designer and turns it into form markup and
 * event code. Each property is kept in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide which properties the designer shows and what their defaults are. Whether
 * the node has children drives most choices. With children, GetWebForm emits a clickable header
 * plus a content section. Without children, it emits only a title. In the embedded designer,
 * GetAbstractWebForm builds the layout through the layout helper. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event-language lines that hide or show the content and
 * switch between the Open and Close theme classes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Linq;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers;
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
    using Artech.Genexus.Common.Parts;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Text.RegularExpressions;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Helpers;
    using LanviRa.Resources;

    /// <summary>
    /// These ControlDef ids (container, content, title textblock, header) are the keys later passed
    /// to GetControlNameFromId. The MethodDef binds TitleClick to the title control's Click event,
    /// and GenerateTitleClickEvent supplies its body.
    /// </summary>
    [ControlDef("LineSeparatorContainer", ControlType_Enum.IGDiv, ControlVisibilityType_Enum.NEVER, "LineSeparatorContainer_{InternalName}")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.IGDiv, ControlVisibilityType_Enum.NEVER, "LineSeparatorContent_{InternalName}")]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof (LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.IGDiv, ControlVisibilityType_Enum.NEVER,
        "LineSeparatorTitle_{InternalName}")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.IGDiv, ControlVisibilityType_Enum.NEVER,
        "LineSeparatorHeader_{InternalName}")]
    [MethodDef("TitleClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.VISIBLE, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,
        IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator,IGetRowsCells
    {
        #region "Restricted properties"

        #region Properties

        /// <summary>
        /// Its default comes from the "Label" case of GetDefaultValue, which splits the camel case
        /// of InternalName. InternalCaption shows it as the tree caption whenever it is non-empty.
        /// </summary>
        [Description("Title")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Written as the header's title attribute in GetWebForm. IsVisibleProperty hides it in the
        /// embedded designer.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Shown only when the node has children. When true, GetWebForm uses the Close classes, and
        /// AppendLineSeparatorInitializtionCode emits lines that hide the content.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Shown only in the embedded designer. Its default comes from WebFormHelper, and
        /// GetAbstractWebForm passes it on to the responsive content section.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Theme

        /// <summary>
        /// Base class for the title. The read-only Open and Close label classes are derived from it
        /// by appending a suffix. It is also used directly for the title when the node has no
        /// children.
        /// </summary>
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.AnyTextBlockClass)]
        [Description("Label Class")]
        [Category("Theme")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Read-only and getter-only, so its value always comes from the default resolver:
        /// LabelTheme text plus "Close". For example, TextBlock_LineSeparator gives
        /// TextBlock_LineSeparatorClose.
        /// </summary>
        [Description("Label Closed Class")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType LabelCloseTheme => (ClassType)GetClassType(this, "LabelCloseTheme");

        /// <summary>
        /// Derived as LabelTheme text plus "Open", for example TextBlock_LineSeparatorOpen.
        /// GetWebForm uses it for the title when the section starts expanded.
        /// </summary>
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
        [Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Used on its own only for the childless output of GetWebForm. With children, the Open and
        /// Close variants derived from it are used instead.
        /// </summary>
        [Description("Section Class")]
        [Category("Theme")]
        [NodePropertyDefinition()]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.AnyHtmlContainerClass)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Default is SectionTheme plus "Open", for example Section_LineSeparatorOpen. It is the
        /// header class when StartCollapsed is false and the first class argument of the onclick
        /// call.
        /// </summary>
        [Description("Section Open Class")]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
        public ClassType SectionOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Default is SectionTheme plus "Close". It is the header class when StartCollapsed is true
        /// and the second class argument of the onclick call.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Section Closed Class")]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
        public ClassType SectionCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content block. Its Open and Close variants are derived by suffix, for
        /// example Section_LineSeparatorContentOpen.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.AnyHtmlContainerClass)]
        [NodePropertyDefinition()]
        [Description("Section Content Class")]
        [Category("Theme")]
        public ClassType SectionContentTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Derived from SectionContentTheme plus "Open". It is the content class when the section
        /// starts expanded and the third onclick argument.
        /// </summary>
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
        public ClassType SectionContentOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Derived from SectionContentTheme plus "Close". It is the content class when the section
        /// starts collapsed and the fourth onclick argument.
        /// </summary>
        [Description("Section Content Closed Class")]
        [NodePropertyDefinition()]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
        [ReadOnly(true)]
        public ClassType SectionContentCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion

        #endregion

        #region "Designer methods override"

        /// <summary>
        /// Gets is visible Property, we should return true / false for any properties that are not strictly used 
        /// in the designer.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The root element is read as a WebFormNode. Its generator tells whether the node is
            // being edited in the embedded web panel designer, which flips most of the answers
            // below.
            bool isAddingInEmbeddedWP =
                (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                WebFormGenerators_Enum.Artech_WebPanelEmbeddedDesigner;
            switch (propertyName)
            {
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                    // The derived Open and Close classes only matter when there is content to
                    // collapse, and the embedded designer hides them entirely.
                    return !isAddingInEmbeddedWP && Children.Count > 0;
                case "StartCollapsed":
                    // Collapsing needs children, so this option is hidden on an empty separator in
                    // both designers.
                    return Children.Count > 0;
                case "ResponsiveSizes":
                    return isAddingInEmbeddedWP;
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isAddingInEmbeddedWP;
            }
            // Any property without a case here throws. A new NodePropertyDefinition property on
            // this class therefore needs a case added in this switch.
            throw new WebPanelDesignerException(
                string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Gets Default values for properties that have some.
        /// <para> &#160; </para>
        /// Note that if we need access to other properties that depend on this returning
        /// the new values check first the AccessAllPropertiesOnAddingNode in the attributes of this method.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="properties"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between each lowercase letter and the uppercase letter after
                    // it. For example, CustomerName becomes "Customer Name", while ABCName stays
                    // unchanged because no lowercase letter precedes an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelCloseTheme":
                    // Each derived class is the base class text with a suffix. For example,
                    // LabelTheme TextBlock_LineSeparator yields TextBlock_LineSeparatorClose, and
                    // the next case yields TextBlock_LineSeparatorOpen.
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));                    
                    break;
                case "ResponsiveSizes":
                    // The responsive default is computed by WebFormHelper for this node rather
                    // than stored as a constant.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    // Not implement in the designer
                    value = null;
                    // An unknown name is reported as an exception that carries the property name
                    // and the node path, rather than returning false.
                    throw new WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Every case except ResponsiveSizes builds a new object or a replaced string, so false
            // can only come from the helper returning null.
            return value != null;
        }

        #region IGetRowsCells
        public string[][] GetRowsCells()
        {
            // The row and cell layout is worked out entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        /// <summary>
        /// Allows to include a validation for each node when Validate is called.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // A childless separator is an error only in the embedded designer. Elsewhere it is
            // valid and GetWebForm renders it as a plain titled section.
            if (Children.Count == 0)
            {
                // If the WebPanel is Embedded should be invalid.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                    WebFormGenerators_Enum.Artech_WebPanelEmbeddedDesigner)
                {
                    output.Add(new OutputError(
                        string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label),
                        MessageLevel.Error, new FormDesignerPosition(this)));
                    // The error is attached to this node's designer position, so the designer can
                    // point at the offending separator.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns node types collection allowed to be dropped as childs of this node.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, only these four simple controls and the four container
            // types at the end may be dropped.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof (VariableNode);
                yield return typeof (ActionNode);
                yield return typeof (ComboNode);
                yield return typeof (TextBlockNode);
            }
            else
            {
                // Inside an attributes section, the field-level controls are offered in addition
                // to the general list below.
                if (IsInsideParentType<AttributesNode>())
                {
                    yield return typeof (VariableNode);
                    yield return typeof (AttributeNode);
                    yield return typeof (ActionNode);
                    yield return typeof (ComboNode);
                    yield return typeof (TextBlockNode);
                }
                yield return typeof (ActionsNode);
                yield return typeof (AttributesNode);
                yield return typeof (WebComponentNode);
                yield return typeof (EmbeddedPageNode);
                yield return typeof (ImageNode);
                yield return typeof (TextBlockNode);
                yield return typeof (GridNode);
                yield return typeof (LayoutGridNode);
                yield return typeof (LayoutContentNode);
                yield return typeof (FreeStyleGridNode);
                yield return typeof (MultipleSelectionNode);
                yield return typeof (UserRegionNode);
                yield return typeof (QueryViewerNode);
                yield return typeof (WizardMainNode);
                // SDT variables may be dropped only when the separator sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof (SDTVariableNode);
            }
            // These container types are yielded in every context, so separators, groups, columns
            // and tabs can nest inside each other anywhere.
            yield return typeof (GroupNode);
            yield return typeof (ColumnsNode);
            yield return typeof (TabsNode);
            yield return typeof (LineSeparatorNode);
        }

        /// <summary>
        /// Enumerates all the commands supported for this node.
        /// </summary>
        /// <returns>The node commands.</returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside attributes or filters sections the node offers no commands at all; yield
            // break ends the enumeration empty.
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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
        /// Returns the tree node caption (DO NOT CHANGE this method name).
        /// </summary>
        public override string InternalCaption
        {
            // An empty or null Label falls back to the base caption, so the tree never shows a
            // blank entry.
            get { return (string.IsNullOrEmpty(Label) ? base.InternalCaption : Label); }
        }
        #endregion

        #region "Web functions"

        /// <summary>
        /// Generates the WebForm generator.
        /// <para>&#160; </para>
        /// Note that 'Children' Already call their GenerateWebForm function no have to do it here.
        /// </summary>
        /// <returns>The web form for export.</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode rootWebForm = FormDesignerPart.RootElement as WebFormNode;
            // The content control name is added to the root's NonDeletableTables collection before
            // any markup is built, since the same name identifies the content section below.
            string attrsControlName = GetControlNameFromId("LineSeparatorContent");
            rootWebForm.NonDeletableTables.Add(attrsControlName);
            StringBuilder sb = new StringBuilder();
            // The nesting is: outer container section, then an item holding the header section
            // with its title, then a second item holding the content. Every Begin call must be
            // matched by an End call in reverse order.
            sb.Append(
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            sb.Append(
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(
                    GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen",
                    Label));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            // The content section and the children's fields are written into sb by the helper,
            // using the ResponsiveSizes property for the layout.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attrsControlName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        /// <summary>
        /// Generates the WebForm generator.
        /// <para>&#160; </para>
        /// Note that 'Children' Already call their GenerateWebForm function no have to do it here.
        /// </summary>
        /// <returns>The web form for export.</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Only a separator with children gets a clickable header and a content section.
            // Otherwise the else branch emits a bare title.
            if (Children.Count > 0)
            {
                // Builds the client-side click handler call with four quoted class names in this
                // order: header open, header close, content open, content close. A null theme
                // contributes an empty string, for example ChangeDivClassAndColapseDiv(event, 'A',
                // '', 'C', 'D').
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)
                    + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) 
                    + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) 
                    + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) 
                    + "')";
                // Collapsed start: the header, title and content all begin with their Close
                // classes. Only the class names and the order of header attributes differ from the
                // expanded branch.
                if (StartCollapsed)
                {
                    var divHeaderAttrs = new Dictionary<string, string>();
                    divHeaderAttrs.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    divHeaderAttrs.Add("class", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty));
                    divHeaderAttrs.Add("title", Tooltip);
                    divHeaderAttrs.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divHeaderAttrs, FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
                    // The children's markup is written into sb between the content section's Begin
                    // and End calls.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    var divHeaderAttrs = new Dictionary<string, string>();
                    divHeaderAttrs.Add("onclick", onClick);
                    divHeaderAttrs.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    divHeaderAttrs.Add("class", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty));
                    divHeaderAttrs.Add("title", Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divHeaderAttrs, FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children there is nothing to toggle, so there is no id, tooltip or
                // onclick. The section uses the base SectionTheme and the title uses the base
                // LabelTheme.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        #endregion

        #region "Real implementation"

        public override int GetHelpPageId()
        {
            return 19917;
        }

        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            // Emits nothing unless StartCollapsed is set, which leaves the content in the open
            // state the markup gives it. For a content control named C, the first line emitted is
            // C.Visible = False.
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                // The class names are fixed theme class names, not the derived theme properties,
                // and they match the Close branch of the title click code.
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }
        #endregion

        #region "User control methods"

        #region Method: TitleClick (@control_id + ".Click")
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // With no children the method returns null, so no click event body is produced. This
            // fits GetWebForm, which also gives a childless separator no clickable header.
            if (Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                // The emitted code toggles on the content's current Visible value. Visible content
                // is hidden and both controls get Close classes; hidden content is shown and both
                // get Open classes.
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

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Returning null means the TitleClick handler is generated without parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Returning false means user-supplied parameters are not kept for the generated
            // method.
            return false;
        }
        #endregion

        #endregion
    }
}
