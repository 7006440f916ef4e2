/*
 * Builds a designer node for a titled separator. It renders as markup for a web form and can
 * collapse the nodes nested under it. IsVisibleProperty and GetDefaultValue drive the property
 * grid: they show different properties depending on whether the form uses the responsive generator
 * and whether the node has children, and they derive the open and closed class names from three
 * base classes. GetWebForm writes a clickable header section followed by a content section.
 * GetAbstractWebForm hands the content to a responsive helper instead. AppendUserControlLoadCode
 * emits statements that register the content control in a list, using the same content control id
 * as the generators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.GXplorer.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Advanced;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, "LineSeparatorContent" and "LineSeparatorHeader", are the keys later
    /// passed to GetControlNameFromId. Renaming one here means changing every lookup below,
    /// including the one in AppendUserControlLoadCode.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
                           InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.HtmlTagPanel, ControlVisibilityType_Enum.DesignOnly, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.HtmlTagPanel, ControlVisibilityType_Enum.DesignOnly, "LineSeparatorHeader_{InternalName}", false)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// Caption text of the separator. When no value is stored, the "Label" case of
        /// GetDefaultValue derives it from InternalName.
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
        /// Sent as the header's title attribute. IsVisibleProperty hides it on responsive forms.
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
        /// Shown only while the node has children. It picks which pair of open or closed classes
        /// GetWebForm applies first, and it is written out in AppendUserControlLoadCode.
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
        /// Shown only on responsive forms. GetAbstractWebForm passes it to the responsive helper,
        /// and its default comes from WebFormHelper in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base label class. LabelOpenTheme and LabelCloseTheme default to this name with "Open" or
        /// "Close" appended. It is also used as-is for the label when the node has no children.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Description("Label Class")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return ((ClassType)GetClassType(this, "LabelTheme")); }
            set { this.SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Has no setter. Its value comes from GetDefaultValue, which appends "Close" to the
        /// LabelTheme name: a LabelTheme that formats as TextBlock_LineSeparator gives
        /// TextBlock_LineSeparatorClose.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelCloseTheme
        {
            get { return ((ClassType)GetClassType(this, "LabelCloseTheme")); }
        }

        /// <summary>
        /// Defaults to the LabelTheme name plus "Open". It is the label class in the expanded
        /// header.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelOpenTheme
        {
            get { return ((ClassType)GetClassType(this, "LabelOpenTheme")); }
            set { this.SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base section class. It is used directly only for the single section written when there
        /// are no children. It is also the source of the section open and closed defaults.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [Description("Section Class")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionTheme")); }
            set { this.SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionTheme name plus "Open". It is the header class when the node does
        /// not start collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionOpenTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionOpenTheme")); }
            set { this.SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionTheme name plus "Close". It is the header class when
        /// StartCollapsed is true.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionCloseTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionCloseTheme")); }
            set { this.SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section. SectionContentOpenTheme and SectionContentCloseTheme
        /// are derived from it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [DefaultValue("Section_LineSeparatorContent")]
        [Description("Section Content Class")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionContentTheme")); }
            set { this.SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionContentTheme name plus "Open". It is used for the content section
        /// when the node starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentOpenTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionContentOpenTheme")); }
            set { this.SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to the SectionContentTheme name plus "Close". It is used for the content
        /// section when the node starts collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentCloseTheme
        {
            get { return ((ClassType)GetClassType(this, "SectionContentCloseTheme")); }
            set { this.SetPropertyValue("SectionContentCloseTheme", value); }
        }

        /// <summary>
        /// Works out property visibility from two facts: whether the root WebFormNode uses the
        /// responsive generator, and whether this node has children. It assumes the root element is
        /// a WebFormNode.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool responsiveDesign = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);
            switch (propertyName)
            {
                // Collapsing only makes sense when there is content to hide.
                case "StartCollapsed":
                    return this.Children.Count > 0;
                // These derived classes are used only by the children branch of GetWebForm, so
                // they need children and a form that is not responsive.
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    return this.Children.Count > 0 && !responsiveDesign;
                // On responsive forms, output goes through GetAbstractWebForm, which uses none of
                // these.
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !responsiveDesign;
                case "ResponsiveSizes":
                    return responsiveDesign;
                // Any property name not listed here throws. A new property with a visible resolver
                // therefore needs its own case.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Fills value for the properties whose defaults are computed and returns whether a value
        /// was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                // Each open or closed default formats the base ClassType into a string and appends
                // a suffix. It then wraps the result in a new ClassType for the same model.
                case "LabelCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                // Inserts a space wherever a lowercase letter is followed directly by an uppercase
                // one. "CustomerInfoSection" becomes "Customer Info Section", while "ABCDef" stays
                // unchanged because no lowercase letter comes before an uppercase one.
                case "Label":
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                // An unlisted property name throws instead of returning false.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Every case except ResponsiveSizes always builds a non-null value, so false can come
            // only from the helper's result.
            return (value != null);
        }

        /// <summary>
        /// Row and cell layout is worked out entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// On a responsive form, a separator with no children is rejected. The error names
        /// InternalName and Label and points at this node. Non-responsive forms accept an empty
        /// separator, which GetWebForm renders as a plain titled section.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The allowed child types depend on the nearest matching ancestor. Inside a FiltersNode
        /// only a small set of input controls is offered. Elsewhere, AttributesNode ancestors add
        /// attribute-level controls before the general list, and SDTVariableNode is offered only
        /// inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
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

                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These four containers are offered in every context, so separators, groups, columns
            // and tabs can be nested in one another.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Offers no commands anywhere inside an AttributesNode or FiltersNode. Elsewhere it offers
        /// the eight commands for adding grids, attributes, SDTs and multiple selection.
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

        /// <summary>
        /// Shows the Label in the designer, and falls back to the base caption when the Label is
        /// null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                return Label;
            }
        }

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Registers the content control name in the form's NonDeletableTables before building the
        /// markup. The responsive helper then writes the children into the builder, sized by
        /// ResponsiveSizes.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
            string attributesTable = (string)GetControlNameFromId("LineSeparatorContent");
            webForm.NonDeletableTables.Add(attributesTable);

            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTable, ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Has three possible outputs. With children, it writes a header section holding the label
        /// followed by a content section holding the children. StartCollapsed chooses the closed
        /// classes instead of the open ones for both sections. Without children, it writes one
        /// section with the base classes and no click handler.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count > 0)
            {
                // This content id is the same control name that AppendUserControlLoadCode
                // attaches.
                string attributesDivName = (string)GetControlNameFromId("LineSeparatorContent");
                if (this.StartCollapsed)
                {
                    Dictionary<string, string> closeHeaderAttributes = new Dictionary<string, string>();
                    closeHeaderAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
                    // A null class is written as an empty attribute rather than omitted.
                    closeHeaderAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    closeHeaderAttributes.Add("title", Tooltip);
                    // The click handler receives the four class names in a fixed order: section
                    // open, section closed, content open, content closed. A null ClassType formats
                    // as an empty string between its quotes. The expanded branch passes the same
                    // order, so the client script can swap classes either way.
                    closeHeaderAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme, SectionCloseTheme, SectionContentOpenTheme, SectionContentCloseTheme));

                    // The header is opened, filled with the label text block, and closed before
                    // the content section begins, so the two sections are siblings rather than
                    // nested.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(closeHeaderAttributes, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(string.Empty, LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesDivName, SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                    // Children are written into the same builder between BeginSection and
                    // EndSection, which places them inside the content section.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // Mirrors the collapsed branch, but uses the open classes for the header,
                    // label and content.
                    Dictionary<string, string> headerAttributes = new Dictionary<string, string>();
                    headerAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme, SectionCloseTheme, SectionContentOpenTheme, SectionContentCloseTheme));
                    headerAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
                    headerAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    headerAttributes.Add("title", Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock(string.Empty, LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesDivName, SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children there is no content section and no toggle. Only the base
                // section and label classes apply.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(WebForm.TextBlock(string.Empty, LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Appends generated statements that create a new list item in a variable shared by the
        /// whole form. The statements set the item's attached control, collapsed state and title,
        /// then add it to the list. Because each call creates the shared variable again with new(),
        /// the Add statement must come last.
        /// </summary>
        internal void AppendUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
            string completeVariableName = (string)webForm.GetVariableNameFromId("LineSeparatorControlsListItem");
            // The variable name is looked up on the root form, not on this node, so every
            // separator reuses the same item variable.
            sb.AppendLine(string.Format("&{0} = new()", completeVariableName));
            // Writes the content control name followed by ".InternalName". This is the same
            // LineSeparatorContent control that the web form generators render.
            sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", completeVariableName, GetControlNameFromId("LineSeparatorContent")));
            // A bool formats as True or False, so a collapsed separator produces
            // "&item.StartCollapsed = True" when the variable is named item.
            sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", completeVariableName, this.StartCollapsed));
            // The label is placed between double quotes as it stands.
            sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", completeVariableName, this.Label));
            // The placeholders are swapped on purpose: {1} is the list variable and {0} is the
            // item, producing "&list.Add(&item)".
            sb.AppendLine(string.Format("&{1}.Add(&{0})", completeVariableName, webForm.GetVariableNameFromId("LineSeparatorControlsList")));
        }

    }
}
