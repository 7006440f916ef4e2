/*
 * Defines the web panel designer node for a titled line separator that can collapse the controls
 * nested under it. Its attributes declare four generated controls and a TitleClick handler. Its
 * properties carry theme classes, and the Open and Close variants of each class are derived from a
 * base class by adding a suffix. IsVisibleProperty and InternalValidateData change behaviour
 * depending on whether the root WebFormNode uses the KB2 generator and whether the node has
 * children. GetAbstractWebForm writes the KB2 layout. GetWebForm writes sections with a
 * client-side onclick. The generated event and initialization code flip content visibility and
 * classes at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.RepositoryObjectsTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.WebForm.HelperDialogs;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Worksheet;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options.TypesEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Serialization;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Types.PropertyEditors;
using Jalnora.SELDAZO.Common.Serialization;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Types.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.BatchPalette;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Serializers.CDATASerializers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Worksheet.TypesEditors;
using LanviRa.Utils.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids later passed to GetControlNameFromId ("LineSeparatorContent", "LineSeparatorHeader",
    /// "LineSeparatorContainer", "LineSeparatorTitleTextblock") match the first argument of these
    /// control declarations, and each name pattern embeds {InternalName} so that separators on one
    /// form get distinct control names.
    /// </summary>
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_VISIBLE, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_VISIBLE, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_VISIBLE, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_VISIBLE, "LineSeparatorContent_{InternalName}", false)]

    [NodeDefinition("LineSeparator",
             false,
             "LanviRa.Resources.Icons, LineSeparator",
             typeof(LanviRa.Resources.Icons),
             InternalNameVisible = true,
             InternalNameDescription = "ControlName",
             CaptionProperties = "Label")]

    [MethodDef("TitleClick", MethodType_Enum.HANDLES_EVENT, MethodVisibilityType_Enum.PUBLIC_METHOD, "LineSeparatorTitle_{InternalName}.Click", true)]


    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// With no explicit value, GetDefaultValue builds the label from InternalName by putting a
        /// space between each lowercase letter and a following uppercase letter. For example
        /// "OrderDetailsPanel" becomes "Order Details Panel", while "HTMLView" stays unchanged
        /// because no lowercase letter comes before its capitals.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition()]
        [Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Shown only outside KB2. It is written as the header's title attribute, and only in the
        /// GetWebForm branches that have children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        [NodePropertyDefinition()]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Shown only when the node has children. GetWebForm reads it to choose the Close or Open
        /// class set. AppendLineSeparatorInitializtionCode reads it to emit the hide-on-start
        /// statements.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }
        /// <summary>
        /// Shown only under KB2, where GetAbstractWebForm passes it to the responsive layout
        /// helper. Its default comes from WebFormHelper's attributes-section defaults for this
        /// node.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

		/// <summary>
		/// Base class for the title text block. LabelOpenTheme and LabelCloseTheme get their
		/// defaults from this value.
		/// </summary>
		[Category("Theme")]
        [NodePropertyDefinition()]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.THEME_CLASS)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Has no setter. Its default is LabelTheme followed by "Close", so the default
        /// "TextBlock_LineSeparator" gives "TextBlock_LineSeparatorClose". GetWebForm uses it for
        /// the title when StartCollapsed is set.
        /// </summary>
        [NodePropertyDefinition()]        
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Its default is LabelTheme followed by "Open". GetWebForm applies it to the title when
        /// the separator starts expanded.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Header section class used when the node has no children. It is also the base that
        /// SectionOpenTheme and SectionCloseTheme are derived from.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.SECTION_CLASS)]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Its default is SectionTheme followed by "Open". It becomes the header class when the
        /// separator is expanded, and it is the second argument of the generated onclick call.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Category("Theme")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Its default is SectionTheme followed by "Close". It becomes the header class when
        /// StartCollapsed is set, and it is the third argument of the onclick call.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [Category("Theme")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

		/// <summary>
		/// Base class for the content section that wraps the children. The Open and Close content
		/// variants are derived from it.
		/// </summary>
		[NodePropertyDefinition()] 
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.SECTION_CLASS)]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Its default is SectionContentTheme followed by "Open", which gives
        /// "Section_LineSeparatorContentOpen" when the default is used.
        /// </summary>
        [NodePropertyDefinition()] 
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Category("Theme")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

		/// <summary>
		/// Its default is SectionContentTheme followed by "Close". It is applied to the content
		/// section when StartCollapsed is set.
		/// </summary>
		[NodePropertyDefinition()] 
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [Category("Theme")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }


        #region Override

        /// <summary>
        /// Throws for any property name that has no case below, so a new property that declares a
        /// visible resolver must be added here. Label has no visible resolver and is not listed.
        /// The root element must be a WebFormNode, or the as-cast yields null and the member access
        /// throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isKB2 = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB2;

            switch (propertyName)
            {
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The Open and Close variants matter only when there are children, because
                    // GetWebForm uses them only in the collapsible branch. They are hidden under
                    // KB2 because the abstract form writes fixed class names.
                    return this.Children.Count > 0 && !isKB2;
                case "StartCollapsed":
                    return this.Children.Count > 0;
                case "ResponsiveSizes":
                    return isKB2;
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isKB2;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Returns true only when a non-null default was produced, and throws for names it does not
        /// handle. Each derived class is built by formatting the base ClassType with a suffix. If
        /// the base is null, string.Format writes it as empty, so the result is just "Close" or
        /// "Open".
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Label":
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    // This helper may return null, in which case the method reports false and no
                    // default is applied.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Under KB2, a separator without children is reported as an error located at this node.
        /// Other generators accept an empty separator, which GetWebForm then renders as a plain
        /// titled section. The method returns true when no error was added.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool withError = false;
            if (this.Children.Count == 0 && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB2)
            {
                withError = true;
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
                                    MessageLevel.Error, new FormDesignerPosition(this)));
            }

            return !withError;
        }

        /// <summary>
        /// Which children are allowed depends on the nearest relevant ancestor. The Filters check
        /// runs first, so a separator inside a FiltersNode gets only the filter control types.
        /// Inside an AttributesNode, the attribute-level types are yielded before the general set.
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
                yield return typeof (QueryViewerNode);
                yield return typeof(WizardMainNode);

                // SDTVariableNode is offered only when the separator sits inside an SDT structure.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These layout containers are allowed in every context, including LineSeparatorNode
            // itself, so separators can be nested.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Offers no commands inside Attributes or Filters nodes. Elsewhere it yields the eight
        /// add-grid, add-attributes, add-SDT and multiple-selection commands in a fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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

        #endregion

        /// <summary>
        /// Shows the Label in the designer tree, and falls back to the base caption when Label is
        /// null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(Label) ? base.InternalCaption : Label;
            }
        }

        /// <summary>
        /// Builds the KB2 layout as a container section holding two items. The first item holds a
        /// header section with the title text block; the second holds the responsive content
        /// section. The class names here are always the Open variants. A collapsed start comes only
        /// from the runtime statements written by AppendLineSeparatorInitializtionCode.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
            string id = GetControlNameFromId("LineSeparatorContent");
            // The content section id is added to the root form's NonDeletableTables before any
            // markup is written, and each call adds it again.
            webFormNode.NonDeletableTables.Add(id);

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());

            // The helper receives sb by reference and appends the content section with the given
            // id and Open class, laying out the children according to ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(id, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Produces one of three shapes. With children and StartCollapsed set, the header, title
        /// and content get their Close classes. With children and StartCollapsed not set, they get
        /// their Open classes. With no children, only a plain section holding the title is written.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            
            if (this.Children.Count > 0)
            {
                // A null theme is written as an empty quoted argument, so the script call stays
                // well formed. With the default themes the call reads
                // ChangeDivClassAndColapseDiv(event, 'Section_LineSeparatorOpen',
                // 'Section_LineSeparatorClose', 'Section_LineSeparatorContentOpen',
                // 'Section_LineSeparatorContentClose'). Both branches attach the same string to
                // the header.
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')";

                // Only the classes differ between the two branches. The content section is still
                // written here, with the children inside it, and it carries the Close content
                // class.
                if (this.StartCollapsed)
                {
                    Dictionary<string, string> dicC = new Dictionary<string, string>();
                    dicC.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    dicC.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
                    dicC.Add("title", this.Tooltip);
                    dicC.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dicC, ((FormDesignerPart)FormDesignerPart).Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    Dictionary<string, string> dicCD = new Dictionary<string, string>();
                    dicCD.Add("onclick", onClick);
                    dicCD.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    dicCD.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
                    dicCD.Add("title", this.Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dicCD, ((FormDesignerPart)FormDesignerPart).Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // A separator with no children gets no id, no onclick and no content section, just
                // a section with SectionTheme around the title in LabelTheme.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }
        #region Events
        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Writes nothing unless StartCollapsed is set. When it is set, it hides the content and
        /// assigns the same fixed Close theme classes that the first branch of
        /// GenerateTitleClickEvent uses, so the first title click finds the content hidden and
        /// opens it.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }

        #endregion

        /// <summary>
        /// Implements the TitleClick method declared on the class, bound to the title text block's
        /// Click event. It returns null when there are no children. Otherwise it returns code that
        /// checks the content's Visible flag, hides the content and switches both sections to their
        /// Close classes, or else shows the content and switches them to their Open classes. The
        /// class names here are fixed and do not follow the configurable theme properties.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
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
            return null;
        }

        /// <summary>
        /// The TitleClick handler takes no parameters, so null is returned for every method
        /// definition.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means parameters edited by the user are not kept for this node's
        /// methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
    }
}
