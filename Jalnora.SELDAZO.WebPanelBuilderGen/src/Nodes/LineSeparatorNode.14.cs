/*
 * Defines a designer node that renders a collapsible titled section: a header holding a clickable
 * title above a content section that holds the node's children. Every property reads and writes
 * the node's property bag. The Open and Close theme classes default to a base class with "Open" or
 * "Close" appended, and IsVisibleProperty hides them when there are no children or the form uses
 * the abstract generator. GetWebForm emits section markup with an onclick toggle, and
 * GetAbstractWebForm emits nested WebLayoutHelper sections. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that shows or hides the content and swaps
 * its classes, so a collapsed start state needs both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using System.Text.RegularExpressions;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These four controls and the click event take names built from InternalName. The ids passed
    /// to GetControlNameFromId below match each attribute's first argument. The event target
    /// "LineSeparatorTitle_{InternalName}.Click" uses the same name pattern as the title textblock
    /// control.
    /// </summary>
    [ControlDefAttribute("LineSeparatorHeader", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Initial, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorTitleTextblock", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Initial, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorContainer", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Initial, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorContent", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Initial, "LineSeparatorContent_{InternalName}", false)]
    [MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Initial, "LineSeparatorTitle_{InternalName}.Click", true)]
    [NodeDefinitionAttribute("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// The default comes from the "Label" case of GetDefaultValue, which splits InternalName
        /// into words. It is also the caption through CaptionProperties and InternalCaption.
        /// </summary>
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition()]
        new public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { this.SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Visibility is decided by the "Tooltip" case of IsVisibleProperty, which hides it under
        /// the abstract generator. GetWebForm writes it as the header's title attribute, but only
        /// when the node has children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        [NodePropertyDefinition()]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { this.SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only under the abstract generator, which is the only path
        /// that reads it (GetAbstractWebForm). Its default comes from
        /// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// This is the base class from which the LabelOpenTheme and LabelCloseTheme defaults are
        /// derived. It is used as-is on the title of a childless separator.
        /// </summary>
        [Category("Theme")]
        [Description("Label Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        [NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        public ClassType LabelTheme
        {
            get { return GetClassType("LabelTheme"); }
            set { this.SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// This property is read-only and has no setter, so its value comes from the bag or from
        /// GetDefaultValue. With the default LabelTheme it resolves to
        /// "TextBlock_LineSeparatorClose".
        /// </summary>
        [Category("Theme")]
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType("LabelCloseTheme"); }
        }

        /// <summary>
        /// The default is LabelTheme with "Open" appended, for example
        /// "TextBlock_LineSeparatorOpen".
        /// </summary>
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType("LabelOpenTheme"); }
            set { this.SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// This is the base for SectionOpenTheme and SectionCloseTheme. It is applied directly only
        /// to the single section a childless separator renders.
        /// </summary>
        [Category("Theme")]
        [Description("Section Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparator")]
        [NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.Section)]
        public ClassType SectionTheme
        {
            get { return GetClassType("SectionTheme"); }
            set { this.SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// The default is SectionTheme plus "Open", for example "Section_LineSeparatorOpen". It is
        /// the header class when the separator starts expanded, and the first onclick argument.
        /// </summary>
        [Category("Theme")]
        [Description("Section Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType("SectionOpenTheme"); }
            set { this.SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// The default is SectionTheme plus "Close", for example "Section_LineSeparatorClose". It
        /// is the header class when StartCollapsed is true, and the second onclick argument.
        /// </summary>
        [Category("Theme")]
        [Description("Section Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType("SectionCloseTheme"); }
            set { this.SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// This is the base for the two content classes below. It is never applied directly in
        /// GetWebForm, which always picks the Open or Close variant.
        /// </summary>
        [Category("Theme")]
        [Description("Section Content Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparatorContent")]
        [NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.Section)]
        public ClassType SectionContentTheme
        {
            get { return GetClassType("SectionContentTheme"); }
            set { this.SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// The default is SectionContentTheme plus "Open", for example
        /// "Section_LineSeparatorContentOpen".
        /// </summary>
        [Category("Theme")]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType("SectionContentOpenTheme"); }
            set { this.SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// The default is SectionContentTheme plus "Close", for example
        /// "Section_LineSeparatorContentClose".
        /// </summary>
        [Category("Theme")]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType("SectionContentCloseTheme"); }
            set { this.SetPropertyValue("SectionContentCloseTheme", value); }
        }

        /// <summary>
        /// This is visible only when the node has children. It chooses the header, label and
        /// content classes in GetWebForm and whether AppendLineSeparatorInitializtionCode emits
        /// hiding code.
        /// </summary>
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// This decides the visibility of each property named in a visible resolver. Base themes
        /// and Tooltip are shown only outside the abstract generator. Derived themes also need at
        /// least one child, StartCollapsed needs only children, and ResponsiveSizes is shown only
        /// under the abstract generator. Any other name throws WebPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // The root element is cast directly, so a root that is not a WebFormNode throws
            // InvalidCastException here for every property name.
            bool isAbstractLayout = (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Abstract);
            switch (propertyName)
            {
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isAbstractLayout;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // With no children, GetWebForm uses only the base themes, so the Open and
                    // Close variants are hidden.
                    if (this.Children.Count <= 0)
                        return false;
                    return !isAbstractLayout;
                case "StartCollapsed":
                    {
                        return this.Children.Count > 0;
                    }
                case "ResponsiveSizes":
                    {
                        return isAbstractLayout;
                    }
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// This computes defaults for properties tied to a default resolver and returns true when
        /// it produced a non-null value. An unlisted name throws instead of returning false, and
        /// value stays unassigned only on that throwing path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LabelCloseTheme":
                    // string.Format uses the base ClassType's ToString. "TextBlock_LineSeparator"
                    // becomes "TextBlock_LineSeparatorClose", and a null base yields just "Close".
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "Label":
                    // This inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one. "OrderLineItems" becomes "Order Line Items". Runs of capitals
                    // are not split, so "HTMLView" stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // A null result, for example from the ResponsiveSizes helper, reports false so the
            // caller knows no default exists.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// This check applies only under the abstract generator. There a separator with no children
        /// adds an error naming its InternalName and Label, positioned at this node, and fails
        /// validation. Under other generators an empty separator is valid and renders as a plain
        /// title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inside a FiltersNode, only the four filter-level types plus the four container types at
        /// the end are offered. Elsewhere, being inside an AttributesNode adds field-level types,
        /// the general content types follow, and SDTVariableNode is added only inside an SDT.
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
                if (this.IsInsideSDT())
                    yield return typeof(SDTVariableNode);
            }

            // These container types are offered in every case, so separators, groups, columns and
            // tabs can nest inside one another.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside an AttributesNode or a FiltersNode the sequence ends empty. Otherwise it yields
        /// the eight grid, attribute, SDT and multiple-selection commands in a fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>())
            {
                yield break;
            }
            if (this.IsInsideParentType<FiltersNode>())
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

        public override string InternalCaption
        {
            get
            {
                // An empty or null Label falls back to the base caption, so the node always shows
                // some caption.
                if (String.IsNullOrEmpty(this.Label))
                    return base.InternalCaption;
                return this.Label;
            }
        }

        /// <summary>
        /// This builds the abstract layout as an outer container section with two items. The first
        /// item holds a header section wrapping the title textblock, and the second holds the
        /// responsive content. It uses fixed Open class names rather than the theme properties, and
        /// the content starts in the open state.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

            string gridName = GetControlNameFromId("LineSeparatorContent");
            // The name stored here is the same one passed to
            // GenerateResponsiveAttributesInFormSection, so the registered table and the emitted
            // content match.
            webFormNode.NonDeletableTables.Add(gridName);

            StringBuilder sb = new StringBuilder();

            // Each Begin call must be matched by its End call. The container opened here closes
            // last, after the content item.
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The builder is passed by ref so the helper appends the children's layout directly
            // inside the second section item.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(gridName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }


        /// <summary>
        /// This builds the form in one of three shapes. Without children it writes a plain section
        /// with the base themes and no id, tooltip or click handler. With children it writes a
        /// clickable header carrying an id, a class, a title and an onclick handler, and then a
        /// content section with the children.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> htmlAttributes;

            if (this.Children.Count <= 0)
            {
                // A null theme becomes an empty class string here and in every branch below, so
                // rendering never calls ToString on null.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                return sb.ToString();
            }

            // The collapsed and expanded branches differ only in which Close or Open classes the
            // header, title and content get initially. The onclick arguments are identical, always
            // ordered as header open, header close, content open and content close.
            if (this.StartCollapsed)
            {
                htmlAttributes = new Dictionary<string, string>();
                htmlAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                htmlAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                htmlAttributes.Add("title", this.Tooltip);
                // The four class names are embedded in single quotes. With default themes the call
                // reads ChangeDivClassAndColapseDiv(event, 'Section_LineSeparatorOpen',
                // 'Section_LineSeparatorClose', 'Section_LineSeparatorContentOpen',
                // 'Section_LineSeparatorContentClose').
                htmlAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(htmlAttributes, this.FormDesignerPart.Model));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                // Children are rendered inside the content section through the shared builder,
                // passed by ref, before that section is closed.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                htmlAttributes = new Dictionary<string, string>();
                // This holds the same four keys as the collapsed branch in a different insertion
                // order. Only the header class differs.
                htmlAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                htmlAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                htmlAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                htmlAttributes.Add("title", this.Tooltip);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(htmlAttributes, this.FormDesignerPart.Model));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }


        #endregion

        #region Public methods

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// This appends code to the caller's builder only when StartCollapsed is set, and adds
        /// nothing otherwise. It hides the content and sets the same fixed Close classes that
        /// GenerateTitleClickEvent toggles, so the first title click finds the content hidden and
        /// opens it.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// This supplies the body of the TitleClick event declared on the class. It emits an
        /// If/Else block that tests the content's Visible. When visible it hides the content and
        /// applies the Close classes, and otherwise it shows the content and applies the Open
        /// classes. With no children it returns null, so no code is emitted.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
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
            else
            {
                return null;
            }
        }
        #endregion

        #region Implement IMethodsGenerator
        /// <summary>
        /// This returns null for every method, including TitleClick.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// This returns false for every method.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion
    }
}
