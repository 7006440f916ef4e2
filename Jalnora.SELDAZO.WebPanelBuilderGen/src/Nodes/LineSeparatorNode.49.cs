/*
 * Models a collapsible, titled section in the web panel designer and turns it into generated form
 * markup and load code. Each property reads and writes a named value through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue pick their result by property name,
 * based on the form's generator and on whether the node has children. The Open and Close theme
 * variants get their default by adding a suffix to a base theme. GetWebForm writes a header
 * section and a content section whose classes follow StartCollapsed. GetAbstractWebForm and
 * AppendUserControlLoadCode refer to the same content control name.
 */
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ControlDef entries declare the controls that GetControlNameFromId later resolves
    /// by id: the title text block, the clickable header and the content section. Each name is
    /// built from its pattern, with the node's InternalName placed in the braces.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.UI, ControlVisibilityType_Enum.UI, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.UI, ControlVisibilityType_Enum.UI, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.UI, ControlVisibilityType_Enum.UI, "LineSeparatorContent_{InternalName}", false)]

    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {

        #region properties

        /// <summary>
        /// When Label is unset, its default comes from the "Label" case of GetDefaultValue, which
        /// builds it from InternalName. InternalCaption also shows Label when it is not empty.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName"), Description("Title")]
        public string Label
        {
            get { return this.GetPropertyValue<string>("Label"); }
            set { this.SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows Tooltip only when the form's generator is not Angular.
        /// GetWebForm writes it into the header's title attribute in both the expanded and the
        /// collapsed layout.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), System.ComponentModel.DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return this.GetPropertyValue<string>("Tooltip"); }
            set { this.SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the node has children. GetWebForm uses it to
        /// choose between the Open and Close class sets, and AppendUserControlLoadCode writes it
        /// into the load code.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode"), System.ComponentModel.DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return this.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only under the Angular generator. Its default comes from
        /// WebFormHelper through GetDefaultValue, and GetAbstractWebForm passes it on when it
        /// builds the responsive content section.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// LabelTheme is the base for LabelOpenTheme and LabelCloseTheme, whose defaults add "Open"
        /// or "Close" to its text. For example, if LabelTheme renders as TextBlock_LineSeparator,
        /// the derived defaults are TextBlock_LineSeparatorOpen and TextBlock_LineSeparatorClose.
        /// GetWebForm uses the base class itself only when the node has no children.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.Web_Style), NodePropertyDefinition, DefaultValue("TextBlock_LineSeparator"), BaseDesignerNodeVisibleResolver(""), Category("Theme")]
        [System.ComponentModel.Description("Label Class")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { this.SetPropertyValue("LabelTheme", value); }

        }

        /// <summary>
        /// The property has no setter, so its value can only come from the "LabelCloseTheme" case
        /// of GetDefaultValue, which is derived from LabelTheme.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("LabelTheme"), BaseDesignerNodeVisibleResolver(""), ReadOnly(true), Category("Theme")]
        [System.ComponentModel.Description("Label Closed Class")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }


        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("LabelTheme"), BaseDesignerNodeVisibleResolver(""), ReadOnly(true), Category("Theme")]
        [System.ComponentModel.Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { this.SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// SectionTheme is the base for SectionOpenTheme and SectionCloseTheme. Used on its own, it
        /// styles the plain section that GetWebForm writes for a node without children.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseClassType(BaseClassTypesEnum.WebPanel_Style), Description("Section Class"), DefaultValue("Section_LineSeparator"), Category("Theme")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { this.SetPropertyValue("SectionTheme", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("SectionTheme"), ReadOnly(true), BaseDesignerNodeVisibleResolver(""), Category("Theme")]
        [System.ComponentModel.Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { this.SetPropertyValue("SectionOpenTheme", value); }

        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), BaseDesignerNodeDefaultValueResolver("SectionTheme"), ReadOnly(true), Category("Theme")]
        [System.ComponentModel.Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
        get { return GetClassType(this, "SectionCloseTheme"); }
        set { this.SetPropertyValue("SectionCloseTheme", value); }

        }

        /// <summary>
        /// SectionContentTheme is the base for the Open and Close content classes. Those classes
        /// style the section that holds the children and are passed to the client toggle script.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.WebPanel_Style), NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), DefaultValue("Section_LineSeparatorContent"), Category("Theme")]
        [System.ComponentModel.Description("Section Content Class")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { this.SetPropertyValue("SectionContentTheme", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme"), BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition, ReadOnly(true), Category("Theme")]
        [System.ComponentModel.Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { this.SetPropertyValue("SectionContentOpenTheme", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), ReadOnly(true), BaseDesignerNodeDefaultValueResolver("SectionContentTheme"), Category("Theme")]
        [System.ComponentModel.Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { this.SetPropertyValue("SectionContentCloseTheme", value); }
        }


        #endregion

        #region methods

        /// <summary>
        /// The Angular flag is worked out once from the root WebFormNode's generator and then
        /// decides most cases. Any property name not listed in the switch throws
        /// WebPanelDesignerException, so a new property that relies on a visibility resolver must
        /// get a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            bool isAngular = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Angular;
            switch (propertyName)
            {

                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isAngular;

                // Under Angular, responsive sizes replace the tooltip and the theme classes, so
                // each visibility rule here is the reverse of the first group.
                case "ResponsiveSizes":
                    return isAngular;

                case "StartCollapsed":
                    return this.Children.Count > 0;

                // The derived open and closed classes matter only when GetWebForm writes the
                // collapsible layout, which it does only when there are children. Angular does not
                // use them either.
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    return this.Children.Count > 0 && !isAngular;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

            }
        }

        /// <summary>
        /// Every case either assigns value or throws, as the out parameter requires, so each
        /// property that relies on a default resolver needs a case here. Each ClassType case builds
        /// its class name by formatting the base theme with string.Format. A null base theme is
        /// formatted as an empty string, which gives just "Open" or "Close".
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {

                case "Label":

                    // The regex puts a space at each point where a lowercase letter is followed by
                    // an uppercase one. For example, CustomerName becomes "Customer Name".
                    // HTMLPage stays as it is, because no lowercase letter comes right before an
                    // uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;

                case "LabelOpenTheme":

                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "LabelCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "SectionContentCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "SectionOpenTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;


                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            }

            // The return value tells the caller whether a usable default was produced. It is false
            // only when the assigned value is null.
            return value != null;

        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region virtual methods
        /// <summary>
        /// Validation fails only when the node has no children and the form uses the Angular
        /// generator. The error is added at Warning level, but the method still returns false.
        /// Without Angular, a node with no children passes, and GetWebForm renders it as a plain
        /// titled section.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (this.Children.Count == 0)//At least one child
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Angular)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The checks run in order, FiltersNode first, so a node inside both a FiltersNode and an
        /// AttributesNode gets the filter list. Inside filters, only field-level types and the
        /// closing containers are allowed. Otherwise, the general layout types are always offered,
        /// the field-level types are added inside an AttributesNode, and SDTVariableNode is added
        /// only inside an SDT.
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
            // Every context ends with these container types, and LineSeparatorNode is among them,
            // so separators can be nested in any placement.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// A separator inside an attributes or filters section offers no commands. Everywhere else
        /// it offers the grid, attributes, SDT and multiple-selection commands, in the order shown.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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

        #endregion

        #region Overrides of BaseDesignerNode

        /// <summary>
        /// The caption shown for the node is its Label whenever the Label is not empty. Otherwise
        /// it uses the base class caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Label))
                {
                    return base.InternalCaption;
                }
                return this.Label;
            }
        }
        #endregion


        /// <summary>
        /// The content control's name is added to the root form's NonDeletableTables before the
        /// markup is built, so each call changes shared root state as well as returning text. The
        /// name comes from the same control id that GetWebForm uses for the content section.
        /// </summary>
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;
            string contentName = this.GetControlNameFromId("LineSeparatorContent");
            root.NonDeletableTables.Add(contentName);
            StringBuilder sb = new StringBuilder();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, this.ResponsiveSizes, this, ref sb, webFormPart);
            return sb.ToString();
        }

        /// <summary>
        /// The method produces one of three shapes: a plain titled section when there are no
        /// children, and otherwise a header section followed by a content section that holds the
        /// children, styled with either the Open or the Close classes depending on StartCollapsed.
        /// </summary>
        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // With no children, there is no header id, no onclick handler and no content section.
            // Only the base SectionTheme and LabelTheme are used, because the derived classes are
            // not needed here.
            if (this.Children.Count <= 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                return sb.ToString();
            }

            // The expanded layout starts the header, title and content with the Open classes. The
            // onclick call passes all four classes in the fixed order section open, section close,
            // content open, content close. Both branches build this string the same way, so the
            // script gets the same arguments whichever state the page starts in.
            if (!this.StartCollapsed)
            {
                Dictionary<string, string> headerAttributes = new Dictionary<string, string>();
                headerAttributes.Add("onclick",
                                                "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) +
                                                "')");
                // The header id is the same control name in both branches.
                headerAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                headerAttributes.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                headerAttributes.Add("title", this.Tooltip);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                // The content section is named after the LineSeparatorContent control. This is the
                // name that AppendUserControlLoadCode attaches and that GetAbstractWebForm marks
                // as non-deletable. The children's markup is added inside it through the shared
                // builder.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // The collapsed layout mirrors the expanded one, but the header, title and content
                // start with the Close classes. The onclick arguments are the same, so toggling
                // works the same way in both states.
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                attributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                attributes.Add("title", this.Tooltip);
                attributes.Add("onclick",
                                                "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) +
                                                "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) +
                                                "')");

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }
        #region Code Generation (basic)

        /// <summary>
        /// The item and list variable names come from the root form, so every separator writes to
        /// the same item variable. Each call therefore starts with new() before setting
        /// AttachedControl, StartCollapsed and Title, and only then adds the item to the list.
        /// Changing this order would set fields on the wrong item or add it before it is filled.
        /// </summary>
        internal void AppendUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;
            string variableName = root.GetVariableNameFromId("LineSeparatorControlsListItem");
            sb.AppendLine("&" + variableName + " = new()");
            // AttachedControl refers to the same LineSeparatorContent control that GetWebForm
            // writes as the content section, which links the load-time item to the rendered
            // markup.
            sb.AppendLine("&" + variableName + ".AttachedControl = " + this.GetControlNameFromId("LineSeparatorContent") + ".InternalName");
            // Converting the bool with ToString writes True or False into the generated code.
            sb.AppendLine("&" + variableName + ".StartCollapsed = " + this.StartCollapsed.ToString());
            // The label is inserted between double quotes, with any double quote in it doubled so
            // the generated string literal stays intact.
            sb.AppendLine("&" + variableName + ".Title = \"" + (this.Label ?? string.Empty).Replace("\"", "\"\"") + "\"");
            sb.AppendLine("&" + root.GetVariableNameFromId("LineSeparatorControlsList") + ".Add(&" + variableName + ")");
        }

        #endregion
    }
}
