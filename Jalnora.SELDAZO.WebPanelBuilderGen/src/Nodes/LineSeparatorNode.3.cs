/*
 * Describes a collapsible line separator in the web panel designer: a titled header section plus a
 * content section that holds child nodes. Each property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue derives the Open and Close theme classes
 * from three base theme classes. IsVisibleProperty shows or hides properties depending on whether
 * the root WebFormNode uses the Grid generator and whether the node has children.
 * GetAbstractWebForm and GetWebForm render the markup. AppendLineSeparatorInitializtionCode and
 * GenerateTitleClickEvent emit event code that toggles the content section's visibility and
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Jalnora.Common.Helpers.Reflection;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Bridge;
using Jalnora.SELDAZO.ObjectDesigner.WeakUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using LanviRa.Resources;

using Jalnora.Architecture.Common.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using GXplorer.Editors.Forms;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.Common.Tasks;
using Jalnora.SELDAZO.WizardAPI.Generator;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids here are the same ids passed to GetControlNameFromId in the rendering and
    /// event code. The TitleClick method definition is implemented by GenerateTitleClickEvent,
    /// which is tied to it through BaseDesignerNodeMethodImplementer with the same name.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LineSeparator",
                    InternalNameVisible = true, 
                    InternalNameDescription = "ControlName",
                    CaptionProperties =  new String[] { "Label" })]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Generator, ControlVisibilityType_Enum.AlwaysInForm, "LineSeparatorTitle_{InternalName}"),
    ControlDef("LineSeparatorHeader", ControlType_Enum.Generator, ControlVisibilityType_Enum.AlwaysInForm, "LineSeparatorHeader_{InternalName}"),
    ControlDef("LineSeparatorContainer", ControlType_Enum.Generator, ControlVisibilityType_Enum.AlwaysInForm, "LineSeparatorContainer_{InternalName}"),
    ControlDef("LineSeparatorContent", ControlType_Enum.Generator, ControlVisibilityType_Enum.AlwaysInForm, "LineSeparatorContent_{InternalName}")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysInForm,
        "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IAbstractWebFormGenerator, IGetRowsCells
    {
        // The default comes from the "Label" case of GetDefaultValue, which splits the camel-case
        // InternalName into words. GetWebForm and GetAbstractWebForm render it as the title text
        // block, and InternalCaption uses it when it is not empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        // GetWebForm emits it as the header section's title attribute in both child-bearing
        // branches. IsVisibleProperty hides it when the root form uses the Grid generator.
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
        // Visible only while the node has children. It chooses the collapsed or expanded branch of
        // GetWebForm, and it gates the collapse lines appended by
        // AppendLineSeparatorInitializtionCode.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }
        // The default comes from WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection.
        // IsVisibleProperty shows it only under the Grid generator, and GetAbstractWebForm passes
        // it when it generates the content section.
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #region Theme

        // Base class for the title text block. GetDefaultValue derives LabelOpenTheme and
        // LabelCloseTheme by appending "Open" and "Close" to its string form. For example, if it
        // prints as TextBlock_LineSeparator, the open variant becomes TextBlock_LineSeparatorOpen.
        [NodePropertyDefinition]
        [Description("Label Class")]
        [BaseClassType(BaseClassTypesEnum.LineSeparatorTextBox)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        [Category("Theme")]
        public ClassType LabelTheme
        {
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        // Has only a getter, so its value comes solely from the default resolver: LabelTheme's
        // text followed by "Close". GetWebForm uses it for the title when StartCollapsed is true.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
        public ClassType LabelCloseTheme
        {
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }
        // Marked read-only, so the grid normally shows the derived default: LabelTheme's text
        // followed by "Open". GetWebForm uses it for the title in the expanded branch.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
        public ClassType LabelOpenTheme
        {
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }
        // Used as the single section's class when the separator has no children. It is also the
        // base for SectionOpenTheme and SectionCloseTheme.
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.SectionContainer)]
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        public ClassType SectionTheme
        {
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        // Derived as SectionTheme plus "Open". It is the header class in the expanded branch and
        // the first class argument of the onclick handler.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Description("Section Open Class")]
        [Category("Theme")]
        public ClassType SectionOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }
        // Derived as SectionTheme plus "Close". It is the header class when StartCollapsed is true
        // and the second onclick argument.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Description("Section Closed Class")]
        [Category("Theme")]
        public ClassType SectionCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        // Base class for the content section. The content Open and Close variants are derived from
        // it and are used only when there are children.
        [NodePropertyDefinition]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.SectionContainer)]
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        public ClassType SectionContentTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        // Derived as SectionContentTheme plus "Open". It is the content class in the expanded
        // branch and the third onclick argument.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Description("Section Content Open Class")]
        [Category("Theme")]
        public ClassType SectionContentOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }
        // Derived as SectionContentTheme plus "Close". It is the content class when StartCollapsed
        // is true and the fourth onclick argument.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Description("Section Content Closed Class")]
        [Category("Theme")]
        public ClassType SectionContentCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        #endregion
        // Expects the form's root element to be a WebFormNode. Under the Grid generator, only
        // ResponsiveSizes among the theme, tooltip and sizing properties is shown. Under other
        // generators the themes and tooltip are shown instead. StartCollapsed and every Open/Close
        // variant also require at least one child. Any property name not listed throws, so each
        // property tagged with BaseDesignerNodeVisibleResolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool areEventsActivated = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid;
            switch (propertyName)
            {
                case "StartCollapsed":
                    return (this.Children.Count > 0);

                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !areEventsActivated;

                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                    return (this.Children.Count > 0) && !areEventsActivated;

                case "ResponsiveSizes":
                    return areEventsActivated;

                default:
                    {
                        throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                    }
            }
        }
        // Returns true only when a non-null value was produced; a property name with no case
        // throws. The Open/Close cases read the current base theme from the supplied property bag,
        // so they follow whatever base class is set at the time of the call.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between each lowercase letter and the uppercase letter after
                    // it. For example, "CustomerDataSection" becomes "Customer Data Section". Runs
                    // of capitals such as "ABCDef" contain no lowercase-to-uppercase pair and stay
                    // unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // string.Format takes the ClassType's string form. The result is wrapped in a
                    // new ClassType bound to this node's Model.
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
                    // Computed by the helper from this node rather than from the property bag.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented,
                        propertyName, this.Path));
            };

            return value != null;
        }

        // Delegates entirely to WebFormHelper.GetRowsCells with this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        // An empty separator is an error only under the Grid generator. Other generators accept it
        // and render it as a plain titled section in the no-children branch of GetWebForm.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }                
            return true;
        }
        // Inside a FiltersNode, only variables, actions, action groups and text blocks are
        // offered; the AttributesNode check is skipped even if both ancestors exist. Otherwise,
        // attribute-level types are added only inside an AttributesNode, followed by the general
        // content types. SDTVariableNode is added only when SDTHandlingHelper reports an SDT
        // context. The four layout containers at the end are offered in every case, so separators
        // can nest inside each other.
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
                if (SDTHandlingHelper.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        // An empty or null Label falls back to the base caption.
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
        // First records the content control's name in the root form's NonDeletableTables. It then
        // builds nested sections: an outer container with two items. The first item holds the
        // header section wrapping the title text block; the second holds the content section. The
        // class names are fixed Open literals rather than the theme properties, and StartCollapsed
        // is not consulted.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(GetControlNameFromId("LineSeparatorContent"));
            StringBuilder builder = new StringBuilder();
            builder.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            builder.Append(WebLayoutHelper.BeginSectionItem());
            builder.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            builder.Append(WebLayoutHelper.BeginSectionItem());
            builder.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            builder.Append(WebLayoutHelper.EndSectionItem());
            builder.Append(WebLayoutHelper.EndSection());
            builder.Append(WebLayoutHelper.EndSectionItem());
            builder.Append(WebLayoutHelper.BeginSectionItem());
            // The builder is passed by ref so the helper can append the content section and the
            // children's responsive layout into the same output.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("LineSeparatorContent"), "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref builder, webFormPart);
            builder.Append(WebLayoutHelper.EndSectionItem());
            builder.Append(WebLayoutHelper.EndSection());

            return builder.ToString();

        }

        // Three shapes are possible. With children and StartCollapsed, the header, title and
        // content use the Close classes. With children and expanded, they use the Open classes.
        // Without children, a single section uses SectionTheme and LabelTheme and has no id,
        // tooltip, click handler or content section.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder;
            Dictionary<string, string> propertyDictionary;
            Dictionary<string, string> propertyDictionary2;
            builder = new StringBuilder();
            if (this.Children.Count > 0)
            {
                if (this.StartCollapsed)
                {
                    propertyDictionary = new Dictionary<string, string>();
                    propertyDictionary.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    propertyDictionary.Add("class", (SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString()));
                    propertyDictionary.Add("title", Tooltip);
                    // The handler receives the four classes in a fixed order: section open,
                    // section close, content open, content close. A null theme becomes an empty
                    // string, so the quoted argument positions stay aligned.
                    propertyDictionary.Add("onclick", String.Concat(new string[] { "ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString(), "', '", SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString(), "', '", SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString(), "', '", SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString(), "')" }));
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(propertyDictionary, this.FormDesignerPart.Model));
                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme == null ? string.Empty : LabelCloseTheme.ToString()), Label));
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    // Only the class reflects the collapsed state here. Hiding the content is done
                    // by the Visible = False line that AppendLineSeparatorInitializtionCode emits.
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString())));
                    // The children are rendered between this BeginSection and the EndSection that
                    // follows, so the content section wraps them.
                    WebFormHelper.GenerateAttributesInFormSection(this, builder, webFormPart);
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    propertyDictionary2 = new Dictionary<string, string>();
                    // This is the same handler string as in the collapsed branch; only the header
                    // and content classes differ.
                    propertyDictionary2.Add("onclick", String.Concat(new string[] { "ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString(), "', '", SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString(), "', '", SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString(), "', '", SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString(), "')" }));
                    propertyDictionary2.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    propertyDictionary2.Add("class", (SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString()));
                    propertyDictionary2.Add("title", Tooltip);
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(propertyDictionary2, this.FormDesignerPart.Model));
                    builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme == null ? string.Empty : LabelOpenTheme.ToString()), Label));
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString())));
                    WebFormHelper.GenerateAttributesInFormSection(this, builder, webFormPart); 
                    builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Open/Close variants are hidden in the grid when there are no children, and this
                // branch uses only the base themes.
                builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme == null ? string.Empty : SectionTheme.ToString())));
                builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelTheme == null ? string.Empty : LabelTheme.ToString()), Label));
                builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return builder.ToString();
        }
        public override int GetHelpPageId()
        {
            return 19917;
        }
        // Appends nothing unless StartCollapsed is true. It then emits three lines that hide the
        // content control and give the content and header the fixed Close style classes. These
        // match the Close names used by the Else-less half of GenerateTitleClickEvent.
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        // Returns null when there are no children, so no click event body is generated for an
        // empty separator. Otherwise it emits an If/Else toggle on the content control's Visible.
        // A visible content is hidden and switched to the Close classes; a hidden content is shown
        // and switched to the Open classes. The style class names are fixed literals, not the
        // theme properties.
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
            else
                return null;
        }
        // The TitleClick event gets no parameter list from this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        // Returning false tells the caller not to keep user-edited parameters for this method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
    }


}
