/*
 * Defines a designer node for a titled, collapsible section of a web panel: when it has children,
 * clicking its header toggles between open and closed style classes. The node exposes a label, a
 * tooltip, a start-collapsed flag, responsive sizes and a set of theme classes; IsVisibleProperty
 * and GetDefaultValue decide which of these the property grid shows and what they default to. Each
 * Open/Close theme defaults to its base theme with a suffix appended. Generation takes one of
 * three paths: GetWebForm builds the header and content sections, GetAbstractWebForm emits
 * responsive attributes for the native UI generator, and AppendUserControlLoadCode writes code
 * lines that register the section in a list variable of the parent form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.ItemSelector;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Attributes.SystemFormatAttributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Templates;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Common.Collections.Generic.Extensions;
using Artech.Common.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef ids, LineSeparatorHeader and LineSeparatorContent, are the ids later
    /// passed to GetControlNameFromId, and their name patterns embed the node's internal name.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDefAttribute("LineSeparatorHeader", ControlType_Enum.IsPattern, ControlVisibilityType_Enum.IsNotVar,
         "LineSeparatorHeader_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorContent", ControlType_Enum.IsPattern, ControlVisibilityType_Enum.IsNotVar,
         "LineSeparatorContent_{InternalName}", false)]

    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {

        #region Properties

        /// <summary>
        /// With no value set, GetDefaultValue builds the label from InternalName by spacing out
        /// camel case, and InternalCaption shows this label in the designer tree.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Rendered as the header div's title attribute; IsVisibleProperty hides it when the form
        /// uses the native UI generator.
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
        /// Offered only once the node has children; it picks the Close or Open theme set in
        /// GetWebForm and is also written into the load code by AppendUserControlLoadCode.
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
        /// Shown only for the native UI generator, where GetAbstractWebForm passes it to the
        /// responsive section helper; its default comes from WebFormHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base class for the label text block; LabelOpenTheme and LabelCloseTheme default to this
        /// name plus a suffix, and the empty-separator branch of GetWebForm uses it directly.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Label Class")]
        [Category("Theme")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.P)]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Has no setter, so its value only ever comes from GetDefaultValue: LabelTheme plus
        /// "Close", so a base of TextBlock_LineSeparator gives TextBlock_LineSeparatorClose.
        /// </summary>
        [Description("Label Closed Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Read-only in the grid even though a setter exists; it defaults to LabelTheme plus "Open"
        /// and styles the label when the section starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base class for the outer section; the header's Open/Close classes derive from it, and a
        /// childless separator renders with it directly.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparator")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Class")]
        [Category("Theme")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.DIV)]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }
        /// <summary>
        /// Defaults to SectionTheme plus "Open"; it is the header class when the section starts
        /// expanded, and it is the first class name passed to the client-side toggle.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }
        /// <summary>
        /// Defaults to SectionTheme plus "Close"; it is the header class when StartCollapsed is
        /// true, and it is the second class name passed to the toggle.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base class for the content section that wraps the children; its Open/Close variants
        /// derive from it.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Section Content Class")]
        [Category("Theme")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.DIV)]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }
        /// <summary>
        /// Defaults to SectionContentTheme plus "Open"; it is applied to the content section when
        /// the separator starts expanded.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }
        /// <summary>
        /// Defaults to SectionContentTheme plus "Close"; it is applied to the content section when
        /// StartCollapsed is true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion

        #region Custom Properties Visibility

        /// <summary>
        /// Called for every property whose resolver attribute names a visibility rule. It returns
        /// whether the property grid shows that property, based on the form's generator and on
        /// whether the node has children.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The native UI flag flips most answers below: the responsive sizes appear only under
            // native UI, and the tooltip and theme classes appear only without it.
            bool isNativeUI = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum._GXWorkWithNativeUI;

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return isNativeUI;

                case "Tooltip":
                    return !isNativeUI;

                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The Open/Close variants only matter when there is content to collapse,
                    // because a childless separator renders with the base themes alone.
                    return Children.Count > 0 && !isNativeUI;

                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isNativeUI;

                case "StartCollapsed":
                    // Collapsing needs children, so the flag stays hidden on an empty separator
                    // whatever the generator.
                    return Children.Count > 0;

                default:
                    // Any property routed here but not listed above raises an exception naming the
                    // property and the node path, so a new resolver-tagged property must get a
                    // case here.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }

        }

        /// <summary>
        /// Computes the default for properties tagged with a default-value resolver. It reads the
        /// base values from the given property bag rather than from this node, and it reports
        /// success only when a value was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {

                case "LabelCloseTheme":
                    // The ClassType is concatenated as a string, so the suffix is appended to the
                    // base class's string form; the Open and Close cases below follow the same
                    // pattern.
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("LabelTheme") + "Close");
                    break;

                case "LabelOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("LabelTheme") + "Open");
                    break;

                case "SectionOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("SectionTheme") + "Open");
                    break;

                case "SectionCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("SectionTheme") + "Close");
                    break;

                case "SectionContentOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("SectionContentTheme") + "Open");
                    break;

                case "SectionContentCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, properties.GetPropertyValue<ClassType>("SectionContentTheme") + "Close");
                    break;

                case "Label":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "OrderLines" becomes "Order Lines". A run of capitals such as "ABCDef"
                    // has no such pair and is left unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    // As with visibility, every property that names a default resolver must have a
                    // case here, or an exception is raised.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }


            // A null result, for example from the responsive sizes helper, makes this return
            // false.
            return value != null;
        }

        #endregion

        #region ILineSeparator Members

        /// <summary>
        /// Delegates to the shared helper, so the row and cell layout is computed the same way as
        /// for other form nodes.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// An empty separator is an error only under the native UI generator; otherwise it is
        /// accepted and rendered as a plain titled section.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum._GXWorkWithNativeUI)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }


        /// <summary>
        /// The allowed child types depend on where the separator sits: inside a filters node only
        /// filter-style controls are allowed, and inside an attributes node field-level controls
        /// are added to the general list.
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
                // The attributes-node types are added on top of the general list that follows, not
                // instead of it.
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

                // SDT variable children are offered only when the separator lies inside an SDT
                // structure.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These container types are allowed in every context, including another line
            // separator, so separators can be nested.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// The generation commands are offered only outside attributes and filters nodes; in those
        /// contexts the sequence is empty.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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

        #region IHeadingBand Members

        /// <summary>
        /// Falls back to the base caption when the label is null or empty, so the tree never shows
        /// a blank entry.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(Label))
                {
                    return base.InternalCaption;
                }
                return Label;
            }
        }

        #endregion
        #region IAbstractWebFormGenerator members
        /// <summary>
        /// Used for the native UI generator. It registers the content control name as non-deletable
        /// on the parent form and then writes the responsive attributes for the children into the
        /// same builder.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var parentForm = this.FormDesignerPart.RootElement as WebFormNode;
            string controlName = this.GetControlNameFromId("LineSeparatorContent");
            // This runs before the markup is built, so the content table is protected as soon as
            // this separator is generated.
            parentForm.NonDeletableTables.Add(controlName);

            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sb, webFormPart);

            return sb.ToString();
        }
        #endregion

        #region IWizard Members

        /// <summary>
        /// Builds the markup for the separator. Without children it is a single styled section
        /// holding the label; with children it is a clickable header section followed by a content
        /// section that wraps the generated children.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // This branch emits no id, title or onclick, so nothing on the page can be toggled.
            if (this.Children.Count <= 0) //If there aren't children we win one level
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                Dictionary<string, string> divAttributes = new Dictionary<string, string>();
                // In both branches the onclick passes the four class names in the same order
                // (section open, section close, content open, content close), so the client
                // function can swap them either way. Only the initial header, label and content
                // classes differ between the branches.
                if (this.StartCollapsed)
                {
                    divAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    divAttributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                    divAttributes.Add("title", this.Tooltip);
                    divAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty, this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty,
                        this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty, this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));

                    // BeginSection receives the model, apparently to resolve the attribute values
                    // against it. The header is closed right after the label, so the content
                    // section is its sibling rather than its child.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttributes, this.FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    // The content section uses the control name from the LineSeparatorContent id,
                    // which is the same name that GetAbstractWebForm and AppendUserControlLoadCode
                    // refer to.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    divAttributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty, this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty,
                        this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty, this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                    divAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    divAttributes.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                    divAttributes.Add("title", this.Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divAttributes, this.FormDesignerPart.Model));
                    sb.Append(Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
                }
                // The children are generated inside the still-open content section, and the
                // EndSection that follows closes that section.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        #endregion

        #region IHelpableNode Members

        public override int GetHelpPageId()
        {
            return 19917;
        }

        #endregion

        /// <summary>
        /// Appends generated code lines that describe this separator to a list variable on the
        /// parent form. The new() call must come first so that each separator fills a fresh item,
        /// and Add is called last so the item is added only after its fields are set.
        /// </summary>
        internal void AppendUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode parentForm = this.FormDesignerPart.RootElement as WebFormNode;
            string tmpVar = (string)parentForm.GetVariableNameFromId("LineSeparatorControlsListItem");

            sb.AppendLine(String.Format("&{0} = new()", tmpVar));
            // Links the item to the content section's control, the one that receives the open and
            // close content classes, so the collapse acts on the children.
            sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", tmpVar, this.GetControlNameFromId("LineSeparatorContent")));
            // The bool is formatted with its default string conversion, giving True or False in
            // the generated line.
            sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", tmpVar, this.StartCollapsed));
            sb.AppendLine(String.Format("&{0}.Title = \"{1}\"", tmpVar, this.Label));
            // The argument order is swapped in the format string, so {1} is the list variable and
            // {0} the item being added.
            sb.AppendLine(string.Format("&{1}.Add(&{0})", tmpVar, parentForm.GetVariableNameFromId("LineSeparatorControlsList")));
        }


    }
}
